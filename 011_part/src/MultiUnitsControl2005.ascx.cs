/*
 * Lets the user choose between a product's two units and works out the price for the chosen unit.
 * InitialUnit stores the arguments in ViewState, copies bill and product ids into labels and fills
 * the unit list from the product's ptype row. CmdSetPrice_Click reads the selection, fetches the
 * tracked price and discount, and converts the price between units. It then raises Config_Click so
 * the host can read the Current* properties. ConvertFormbody raises Back_Click, and both handlers
 * clear the unit list after raising their event.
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
using DBUtility;
using System.Data.SqlClient;
using MobileClassLibrary;

/// <summary>
///MultiUnitsControl 的摘要说明
/// </summary>
public partial class WebControls_MultiUnitsControl2005 : System.Web.UI.MobileControls.MobileUserControl
{
    /// <summary>
    /// These results are plain fields, filled by GetTracePrice and read by the host during
    /// Config_Click. They are not kept across requests.
    /// </summary>
    private string currentunit;
    private int currentUnitCode = 0;

    private decimal currentprice;
    public string CurrentUnit
    {
        get { return currentunit; }
    }
    public int CurrentUnitCode
    {
        get { return currentUnitCode; }
    }

    public decimal CurrentPrice
    {
        get { return currentprice; }
    }
    public delegate void ConfigHandle(object sender, EventArgs e);
    public delegate void BackHandle(object sender, EventArgs e);

    public event ConfigHandle Config_Click;//缺省输出
    public event BackHandle Back_Click;//缺省输出
    private decimal currentdiscount = 0;
    public decimal CurrentDiscount
    {
        get { return currentdiscount; }
    }

    public HH2005UnitArgs Arsg
    {
        get
        {
            // Created on first read so later code never sees a null Arsg. The value survives
            // postbacks through ViewState.
            if (ViewState["HH2005UnitArgs"] == null)
            {
                ViewState["HH2005UnitArgs"] = new HH2005UnitArgs();
            }
            return (HH2005UnitArgs)ViewState["HH2005UnitArgs"];
        }
        set { ViewState["HH2005UnitArgs"] = value; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {

    }

    public void InitialUnit(HH2005UnitArgs initialUnitArgs)
    {
        Arsg = initialUnitArgs;

        lbbilltype.Text = initialUnitArgs.Billtype;
        lbbilltypeid.Text = initialUnitArgs.Btypeid;
        lbPtypeid.Text = initialUnitArgs.Ptypeid;
        lbktypeid.Text = initialUnitArgs.Ktypeid;
        SelectionListPrice.Items.Clear();
        currentUnitCode = initialUnitArgs.Unitcode;

        // Single quotes in the product id are doubled before the id is placed in the SQL text.
        string str = string.Format("select * from ptype where typeid ='{0}'", (initialUnitArgs.Ptypeid ?? string.Empty).Replace("'", "''"));
        DataTable dt = DbHelperSQL.ProductDbHelper().QueryTable(str);
        if (dt == null) return;
        //---单位方式选择---
        if (dt.Rows.Count >= 1)
        {
            MobileListItem item1 = new MobileListItem();
            item1.Text = dt.Rows[0]["Unit1"].ToString();
            // The first unit carries the value 1. The second unit's value holds UnitRate1, which
            // GetTracePrice reads back from item index 1 as the conversion rate.
            item1.Value = "1";
            this.SelectionListPrice.Items.Add(item1);

            MobileListItem item2 = new MobileListItem();
            item2.Text = dt.Rows[0]["Unit2"].ToString();
            item2.Value = dt.Rows[0]["UnitRate1"].ToString();
            this.SelectionListPrice.Items.Add(item2);
        }
        // Unitcode is 1-based: 1 selects the first unit and 2 the second, while 0 or a code above
        // the item count leaves nothing selected.
        if (SelectionListPrice.Items.Count != 0 && initialUnitArgs.Unitcode != 0 && (initialUnitArgs.Unitcode <= SelectionListPrice.Items.Count))
        {
            this.SelectionListPrice.Items[initialUnitArgs.Unitcode - 1].Selected = true;
        }

    }
    private void OnConfig_Click(object sender, EventArgs e)
    {
        if (Config_Click != null)//检查是否注册事件
            Config_Click(sender, e);
    }
    private void OnBack_Click(object sender, EventArgs e)
    {
        if (Back_Click != null)//检查是否注册事件
            Back_Click(sender, e);
    }

    #region p_hb_hh2005

    protected void CmdSetPrice_Click(object sender, EventArgs e)
    {
        GetTracePrice();
        // GetTracePrice must run first so the host's handler sees the new values. The list is
        // cleared only afterwards because the calculation reads the current selection.
        Config_Click(sender, e);
        this.SelectionListPrice.Items.Clear();
    }

    private void GetTracePrice()
    {
        string sptypeid = lbPtypeid.Text;
        string sbilltypeid = lbbilltypeid.Text;
        string skptypeid = lbktypeid.Text;
        string sbilltype = lbbilltype.Text;

        // 1 for the first unit, 2 for the second, and 0 when nothing is selected.
        int intPriceType = this.SelectionListPrice.SelectedIndex + 1;
        int mySaleTrace = 0; // 0--无销售跟踪

        if (App.LoginUser.HasPriceTrack)
        {  // ---期初是否引入价格跟踪--
            mySaleTrace = 1;   // 1--是否引用价格跟踪(商品属性中控制)
        }
        if (App.LoginUser.HasDiscount)
        {
            mySaleTrace = 2;  // 2--是否引用结算比率（商品属性中控制）
        }
        // The flags map to a mode: price track only gives 1, discount only 2, both 3, and neither
        // 0. With neither flag, the bill type id is also blanked before the lookup.
        if (App.LoginUser.HasPriceTrack && App.LoginUser.HasDiscount)
        {
            mySaleTrace = 3;
        }
        if (!App.LoginUser.HasPriceTrack && !App.LoginUser.HasDiscount)//当价格跟踪，和结算比率都为0时，传值给实体
        {
            mySaleTrace = 0;
            sbilltypeid = "";
        }

        decimal tmpUnitReta = 1;
        if (SelectionListPrice.Items.Count > 1)
        {
            // A missing, unparsable or zero rate falls back to 1, so the conversion below never
            // divides by zero.
            if (!Decimal.TryParse(this.SelectionListPrice.Items[1].Value, out tmpUnitReta) || tmpUnitReta == 0)
                tmpUnitReta = 1;
        }

        DataTable DataPrice = BLLByHH2005.GetOneTrackPrice(sptypeid, skptypeid, sbilltypeid, int.Parse(sbilltype), mySaleTrace);
        if (DataPrice.Rows.Count >= 1)
        {
            currentdiscount = DataFormat.HHPrice(Convert.ToDecimal(DataPrice.Rows[0]["TraceDiscoun"].ToString()));
            currentprice = DataFormat.HHPrice(Convert.ToDecimal(DataPrice.Rows[0]["TracePrice"].ToString()));

            decimal orgPrice = currentprice;
            // A price passed in Arsg replaces the tracked price; when it does not parse, orgPrice
            // keeps the tracked price.
            if (Decimal.TryParse(Arsg.Price, out orgPrice))
            {
                currentprice = orgPrice;
            }
            else
            {
                orgPrice = currentprice;
            }

            // Converts from the unit the price arrived in to the chosen one. A price of 120 with
            // Unitcode 2 and rate 12 becomes 10 when unit 1 is chosen, and 10 with Unitcode 1
            // becomes 120 when unit 2 is chosen. Equal codes keep the price.
            if (Arsg.Unitcode > intPriceType)
            {
                currentprice = DataFormat.HHPrice(orgPrice / tmpUnitReta);
            }
            if (Arsg.Unitcode < intPriceType)
            {
                currentprice = DataFormat.HHPrice(orgPrice * tmpUnitReta);
            }

            currentunit = this.SelectionListPrice.Selection != null ? this.SelectionListPrice.Selection.Text : string.Empty;
            currentUnitCode = intPriceType;
        }
    }
    #endregion

    protected void ConvertFormbody(object sender, EventArgs e)
    {
        Back_Click(sender, e);
        this.SelectionListPrice.Items.Clear();
    }
}
