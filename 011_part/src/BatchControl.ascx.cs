/*
 * Shows the stock batches of one product in one warehouse in a mobile object list and passes the
 * chosen batch back to the host page. The host calls InitialBatch with product and warehouse ids
 * and names, which loads the batches through the API that matches App.softVertion and binds them.
 * When the user picks a row, BatchSelect copies the batch number, order, price, total and
 * production date into fields exposed by properties, then raises SelectItem_Click, so the host
 * should read those properties inside its handler.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.MobileControls;
using MobileClassLibrary;

/// <summary>
///BatchControl 的摘要说明
/// </summary>
public partial class WebControls_HHBatchControl : System.Web.UI.MobileControls.MobileUserControl
{
    /// <summary>
    /// 返回委托
    /// </summary>
    public delegate void BatchBack_ClickHandle(object sender, EventArgs e);
    public event BatchBack_ClickHandle Back_Click;

    /// <summary>
    /// 批次选择委托
    /// </summary>
    public delegate void BatchItemSelect_ClickHandle(object sender, EventArgs e);
    public event BatchItemSelect_ClickHandle SelectItem_Click;

    /// <summary>
    /// Set only by BatchSelect. Plain fields are not kept across postbacks, so these values hold
    /// only for the request in which a row was selected.
    /// </summary>
    private int batchs;
    private string batchnumber;

    protected void Page_Load(object sender, EventArgs e)
    {
    }

    public void InitialBatch(string ptypeid, string pfullname, string ktypeid, string kfullname)
    {

        lblpfullname.Text = pfullname;
        lblkfullname.Text = kfullname;
        lbbatchremind.Text = "";
        DataTable table;

        if (App.softVertion == MobileClassLibrary.SoftVersion.MICSOFT)
        {
            F_ROnePKGoodsStock.param p = new F_ROnePKGoodsStock.param();
            p.Ktypeid = ktypeid;
            p.Ptypeid = ptypeid;
            F_ROnePKGoodsStock api = new F_ROnePKGoodsStock(p);
            table = api.GetBatch();
        }
        else
        { 
            //---V6---
            p_hh_ROnePKGoodsStock.param p = new p_hh_ROnePKGoodsStock.param();
            p.Ptypeid = ptypeid;
            p.Ktypeid = ktypeid;
            p_hh_ROnePKGoodsStock api = new p_hh_ROnePKGoodsStock(p);
            table = api.GetBatch();
        }

        //---批次为空提示
        BatchList.DataSource = null;
        // The data source was cleared just above, so binding here empties the list rather than
        // leaving the previous product's batches on screen.
        if (table == null || table.Rows.Count == 0)
        {
            lbbatchremind.Visible = true;
            lbbatchremind.Text = string.Format("仓库名为{0}的仓库里没有该商品的批次！", kfullname);
            BatchList.DataBind();
            return;
        }

        // Rounding is applied only to non-empty tables, with qty and price in one group and total
        // in the other.
        table = PrecisionHelper.RoundV3(table, new[] { "qty", "price" }, new[] { "total" });

        BatchList.DataSource = MobileTable.GetDataTableNo(table);
        BatchList.DataBind();
    }
    public string Prodate
    {
        get { return prodate; }
        set { prodate = value; }
    }

    public decimal Costtotal
    {
        get { return costtotal; }
        set { costtotal = value; }
    }
    public decimal Price
    {
        get { return costprice; }
        set { costprice = value; }
    }

    public string Batchnumber
    {
        get { return batchnumber; }
        set { batchnumber = value; }
    }
    public int Batchs
    {
        get { return batchs; }
        set { batchs = value; }
    }
    private decimal costprice;
    private decimal costtotal;
    private string prodate;

    protected void BatchSelect(object sender, ObjectListSelectEventArgs e)
    {
        batchnumber = e.ListItem["JobNumber"].ToString();
        batchs = Convert.ToInt32(e.ListItem["GoodsOrder"]);
        // A blank price or total cell becomes 0 rather than failing in Convert.ToDecimal. Both
        // values then pass through the HH price and total formatting before the host sees them.
        costprice = e.ListItem["price"].ToString() == "" ? 0 : Convert.ToDecimal(e.ListItem["price"]);
        costtotal = e.ListItem["total"].ToString() == "" ? 0 : Convert.ToDecimal(e.ListItem["total"]);

        costprice = DataFormat.HHPrice(costprice);
        costtotal = DataFormat.HHTotal(costtotal);
        prodate = e.ListItem["OutFactoryDate"].ToString();

        if (SelectItem_Click != null)
        {
            SelectItem_Click(sender, e);//自动执行主页面的相似event这样的方法
        }
    }

    protected void OnBack_Click(object sender, EventArgs e)
    {
        if (Back_Click != null)
        {
            Back_Click(sender, e);
        }
    }
}
