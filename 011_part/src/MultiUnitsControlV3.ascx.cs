/*
 * Offers a product's main unit and second unit in a selection list and, on confirm, converts the
 * price passed in by the caller to the chosen unit. InitialUnit keeps the caller's arguments in
 * ViewState, copies the ids into hidden labels, lists the two units from the product row and
 * preselects the caller's unit. CmdSetPrice_Click works out CurrentPrice, CurrentUnit and
 * CurrentUnitCode, raises Config_Click so the host can read them, and then empties the list. These
 * values are plain fields, so they hold only during the request that set them.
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
using System.Data.SqlClient;

/// <summary>
///MultiUnitsControlV3 的摘要说明
/// </summary>
public partial class WebControls_MultiUnitsControlV3 : System.Web.UI.MobileControls.MobileUserControl
{
    string currentunit;
    /// <summary>
    /// 当前单位
    /// </summary>
    public string CurrentUnit
    {
        get { return currentunit; }
    }

    int currentUnitCode;
    /// <summary>
    /// 当前单位值
    /// </summary>
    public int CurrentUnitCode
    {
        get { return currentUnitCode; }
    }

    decimal currentprice;
    /// <summary>
    /// 当前价格
    /// </summary>
    public decimal CurrentPrice
    {
        get { return currentprice; }
    }

    decimal currentdiscount;
    /// <summary>
    /// 当前折扣
    /// </summary>
    public decimal CurrentDiscount
    {
        get { return currentdiscount; }
    }

    /// <summary>
    /// Creates an empty argument object on first read, so the getter never returns null; whatever
    /// is stored must be serializable for ViewState to save it.
    /// </summary>
    public V3UnitArgs Arsg
    {
        get
        {
            if (ViewState["V3UnitArgs"] == null)
            {
                ViewState["V3UnitArgs"] = new V3UnitArgs();
            }
            return (V3UnitArgs)ViewState["V3UnitArgs"];
        }
        set
        {
            ViewState["V3UnitArgs"] = value;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
    }

    private static string SqlValue(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    public void InitialUnit(V3UnitArgs initialUnitArgs)
    {
        this.Arsg = initialUnitArgs;
        lbbilltype.Text = initialUnitArgs.Billtype;
        lbbilltypeid.Text = initialUnitArgs.Btypeid;
        lbPtypeid.Text = initialUnitArgs.Ptypeid;
        lbktypeid.Text = initialUnitArgs.Ktypeid;
        // The list is rebuilt on every call, so units from an earlier product never mix with the
        // new product's units.
        SelectionListPrice.Items.Clear();

        currentUnitCode = initialUnitArgs.Unitcode;
        //定义sql的结构！
        string sqlText = string.Format(@"select * from ptype where typeid ='{0}'", SqlValue(initialUnitArgs.Ptypeid));
        DataTable dtPtypeid = DBUtility.DbHelperSQL.ProductDbHelper().QueryTable(sqlText);
        if (dtPtypeid == null) return;
        // The main unit always has the value "1", and the second unit's value is its rate,
        // UnitRate1, which GetTracePrice later reads as the conversion factor.
        if (dtPtypeid.Rows.Count >= 1)
        {
            MobileListItem m1 = new MobileListItem();
            m1.Text = dtPtypeid.Rows[0]["Unit1"].ToString();
            m1.Value = "1";
            SelectionListPrice.Items.Add(m1);
            string MessageBox = "指定商品没有启用双单位!";
            MobileListItem m2 = new MobileListItem();
            m2.Text = dtPtypeid.Rows[0]["Unit2"].ToString();
            m2.Value = dtPtypeid.Rows[0]["UnitRate1"].ToString();
            SelectionListPrice.Items.Add(m2);
            // A blank second unit name with a rate text of exactly "0.0000" means the product has
            // no second unit: a message is shown, Back_Click is raised, and the product table is
            // not stored.
            if (string.IsNullOrEmpty(m2.Text.Trim()) && m2.Value.Trim() == "0.0000")
            {
                MobileClassLibrary.Common.MessageBox(MessageBox);
                Back_Click(null, null);
                return;
            }
            this.ViewState["PtypeTable"] = dtPtypeid;
        }

        // Unitcode is 1-based: a code of 2 with two items selects the second item, while 0 or a
        // code above the count leaves nothing selected.
        if (SelectionListPrice.Items.Count != 0 && initialUnitArgs.Unitcode != 0 && initialUnitArgs.Unitcode <= SelectionListPrice.Items.Count)
            SelectionListPrice.Items[initialUnitArgs.Unitcode - 1].Selected = true;
    }

    public delegate void ConfigHandle(object sender, EventArgs e);
    public event ConfigHandle Config_Click;
    public delegate void BackHandle(object sender, EventArgs e);
    public event BackHandle Back_Click;

    private void OnConfig_Click(object sender, EventArgs e)
    {
        if (Config_Click != null)
        {
            Config_Click(sender, e);
        }
    }

    private void OnBack_Click(object sender, EventArgs e)
    {
        if (Back_Click != null)
        {
            Back_Click(sender, e);
        }
    }
    /// <summary>
    /// 单击配置
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CmdSetPrice_Click(object sender, EventArgs e)
    {
        // The price must be worked out before Config_Click, since the handler reads the current
        // values, and the list is cleared only afterwards.
        GetTracePrice();
        Config_Click(sender, e);
        SelectionListPrice.Items.Clear();
    }

    private void GetTracePrice()
    {
        string ptypeid = lbPtypeid.Text;
        string btypeid = lbbilltypeid.Text;
        string ktypeid = lbktypeid.Text;
        string billtype = lbbilltype.Text;
        #region 取得供应价，以及GJ

        // With nothing selected, the index is 0.
        int index = SelectionListPrice.SelectedIndex + 1;
        decimal bili = 1;
        if (SelectionListPrice.Items.Count>1)
        {
            // The rate is the value of the second item; with one item, or an unparsable or zero
            // value, it stays at 1 and the price is unchanged.
            if (!decimal.TryParse(SelectionListPrice.Items[1].Value, out bili) || bili == 0)
                bili = 1;
        }
        
        // If Arsg.Price does not parse, TryParse sets Ad to 0, so the starting value is lost and a
        // unit change below yields a price of 0.
        decimal Ad = currentprice;
        //供应价----需要判断主单位和辅单位之间的换算，分别取值！
        if (decimal.TryParse(Arsg.Price, out Ad))
        {
            currentprice = Ad;
        }


        // Going from the second unit to the main unit divides by the rate, and going the other way
        // multiplies. With a rate of 12, a price of 24 per second unit becomes 2 per main unit,
        // and 2 becomes 24. When the codes are equal, the parsed price is kept.
        if (this.Arsg.Unitcode > index)
        {
            currentprice = MobileClassLibrary.DataFormat.HHPrice(Ad / bili);
        }
        if (this.Arsg.Unitcode < index)
        {
            currentprice = MobileClassLibrary.DataFormat.HHPrice(Ad * bili);
        }
        //判断单位
        currentunit = SelectionListPrice.Selection != null ? SelectionListPrice.Selection.Text : string.Empty;
        currentUnitCode = index;
        #endregion
    }

    /// <summary>
    /// 计算折扣
    /// </summary>
    /// <param name="ptypeid"></param>
    /// <param name="btypeid"></param>
    /// <returns></returns>
    private decimal GetDiscount(string ptypeid, string btypeid, decimal price)
    {
        // The price must be nonzero for the division.
        decimal GJ = BllByV3.GetPriceTrackBySale(btypeid, ptypeid);
        return MobileClassLibrary.DataFormat.V3Discount(GJ / price);
    }

    /// <summary>
    /// 获取售价
    /// </summary>
    /// <param name="btypeid"></param>
    /// <returns></returns>
    private decimal GetPrice(string btypeid)
    {
        // The business unit's price type picks which Ptype column is read; the Ptype table must
        // already be in ViewState from InitialUnit.
        string remarksSql = string.Format(@" select price from btype where typeid='{0}'", SqlValue(btypeid));

        object price = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(remarksSql);
        string typename = GetPriceType(price.ToString());
        DataTable dtPtype = (DataTable)this.ViewState["PtypeTable"];
        if (dtPtype.Rows.Count >= 1)
        {
            return MobileClassLibrary.DataFormat.V3Price(decimal.Parse(dtPtype.Rows[0][typename].ToString()));
        }
        return 0;
    }
    /// <summary>
    /// 获取价钱类型
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private string GetPriceType(string type)
    {
        // Both "0" and "1" map to preprice1; only the strings 0 to 4 have entries, so any other
        // type finds no value.
        System.Collections.Hashtable ht = new System.Collections.Hashtable();
        ht.Add("0", "preprice1");
        ht.Add("1", "preprice1");
        ht.Add("2", "preprice2");
        ht.Add("3", "preprice3");
        ht.Add("4", "preprice4");
        return ht[type].ToString();
    }




    protected void ConvertFormbody(object sender, EventArgs e)
    {
        // Raises the back event before clearing the list.
        Back_Click(sender, e);
        SelectionListPrice.Items.Clear();
    }
}
