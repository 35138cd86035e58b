/*
 * Lets the user pick one of a product's units and then fetches the traced price and discount for
 * that unit. InitialUnit loads the unit list and keeps the product, bill type and partner ids in
 * labels, which GetTracePrice reads again on a later postback. The set-price command computes
 * CurrentPrice, CurrentDiscount, CurrentUnit and CurrentUnitCode before it raises Config_Click, so
 * handlers can read them. The back command raises Back_Click. Both commands clear the list
 * afterwards.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using DBUtility;

public partial class WebControls_MultiUnitsControl : System.Web.UI.MobileControls.MobileUserControl
{
    //变量
    private string currentunit;
    private int currentUnitCode;
    private decimal currentprice;
    private decimal currentdiscount;

    //属性
    public string CurrentUnit
    {
        get
        {
            return currentunit;
        }
    }
    public int CurrentUnitCode
    {
        get
        {
            return currentUnitCode;
        }
    }

    public decimal CurrentPrice
    {
        get
        {
            return currentprice;
        }
    }

    public decimal CurrentDiscount
    {
        get
        {
            return currentdiscount;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// The ids go into labels rather than fields because fields are not kept across the postback
    /// that later calls GetTracePrice.
    /// </summary>
    public void InitialUnit(string ptypeid, string billtype, string btypeid, int unitcode)
    {
        lbbilltype.Text = billtype;
        lbbilltypeid.Text = btypeid;
        lbPtypeid.Text = ptypeid;
        SelectionListPrice.Items.Clear();
        // The base unit from ptype is given code 1 and unioned with the extra units in UnitPrice,
        // ordered by UCode. A list position is therefore the unit code minus one. Quotes in the id
        // are doubled before the id is placed in the SQL text.
        string sql = string.Format(@"select 1 as UCode,Unit1 as UName,BarCode,1 as URate,preprice1,preprice4 from ptype where pTypeID='{0}'" +
            "union all Select UCode,UName,BarCode,URate,preprice1,preprice4 from UnitPrice where pTypeID='{0}' order by UCode", (lbPtypeid.Text ?? string.Empty).Replace("'", "''"));
        DataTable dt = DbHelperSQL.ProductDbHelper().QueryTable(sql);
        if (dt == null)
            return;
        foreach (DataRow row in dt.Rows)
        {
            MobileListItem item = new MobileListItem();
            item.Text = row["UName"].ToString();
            // The item value holds the preprice4 column, and the item text holds the unit name.
            item.Value = row["preprice4"].ToString();
            SelectionListPrice.Items.Add(item);
        }
        // unitcode is 1-based, so a code of 2 selects Items[1]. A code of 0, or one larger than
        // the item count, leaves nothing selected.
        if (SelectionListPrice.Items.Count != 0&&unitcode!=0 && unitcode <= SelectionListPrice.Items.Count)
        {
            SelectionListPrice.Items[unitcode - 1].Selected = true;
        }
    }
    #region event define
    /*************** ConfigHandle event define *********************/

    public delegate void ConfigHandle(object sender, System.EventArgs e);
    public event ConfigHandle Config_Click;

    private void OnConfig_Click(object sender, System.EventArgs e)
    {
        if (Config_Click != null)
            Config_Click(sender, e);
    }

    public delegate void BackHandle(object sender, System.EventArgs e);
    public event BackHandle Back_Click;

    private void OnBack_Click(object sender, System.EventArgs e)
    {
        if (Back_Click != null)
        {
            Back_Click(sender, e);
        }
    }
    #endregion

    /// <summary>
    /// The price is traced before Config_Click is raised so subscribers see the new values, and the
    /// list is cleared only after they return.
    /// </summary>
    protected void CmdSetPrice_Click(object sender, EventArgs e)
    {
        GetTracePrice();
        Config_Click(sender, e);
        SelectionListPrice.Items.Clear();
    }
    private void GetTracePrice()
    {
        //根据ID获取价格
        int unitindex = SelectionListPrice.SelectedIndex + 1;
        if (unitindex == 0 && SelectionListPrice.Items.Count != 0)
        {
            // Nothing selected: fall back to the base unit, code 1.
            SelectionListPrice.SelectedIndex = 0;
            unitindex = 1;
        }
        MB_p_hh_GetTracePrice.param p = new MB_p_hh_GetTracePrice.param();
        // The bill type label must hold an integer, or Convert.ToInt32 throws here.
        p.Billtype = Convert.ToInt32(lbbilltype.Text);
        p.Btypeid = lbbilltypeid.Text;
        p.Ptypeid = lbPtypeid.Text;
        p.Unitindex = unitindex;
        try
        {
            MB_p_hh_GetTracePrice sp = new MB_p_hh_GetTracePrice(p);
            Hashtable rel = sp.Exec();
            // The raw price and discount from the stored procedure are passed through the
            // DataFormat helpers before they are stored.
            currentprice = MobileClassLibrary.DataFormat.HHPrice(Convert.ToDecimal(rel["price"]));
            currentdiscount = MobileClassLibrary.DataFormat.HHDiscount(Convert.ToDecimal(rel["discount"]));
            // Selection falls back to the base unit above when nothing was selected.
            currentunit = SelectionListPrice.Selection.Text;
            currentUnitCode = unitindex;

        }
        catch (Exception ex)
        {
            // Only the message of the original exception is carried into the new one.
            throw new Exception(ex.Message);
        }
        // A login without HasDiscount always gets a discount of 1, whatever the procedure
        // returned.
        if (((Model.MBConfig)App.LoginUser).HasDiscount == false)
        {
            currentdiscount = 1;
        }
    }

    /// <summary>
    /// Raises Back_Click and then empties the unit list, just as the set-price path does after
    /// Config_Click.
    /// </summary>
    protected void ConvertFormbody(object sender, EventArgs e)
    {
        Back_Click(sender, e);
        SelectionListPrice.Items.Clear();
    }
}
