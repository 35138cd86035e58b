/*
 * Drives a mobile bill-entry page. It keeps the chosen goods, trading partner, employee and stock
 * as objects in Session. It fills the form's unit list, price and discount boxes from them, and
 * turns the form back into a detail row with tax and totals. SetCtrValueByPtype is the main path:
 * it stores the goods in Session, builds the unit list, picks a buy or sale price from the bill
 * type and the partner's price type, then reads the discount. Prices come either from columns of
 * the selected goods or from the price table, looked up by goods and partner ids.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using System.Web.UI.WebControls.WebParts;
using MobileClassLibrary;

using System.Data.Common;
using System.Data.SqlClient;
using System.Text;

/// <summary>
/// 自定义控件
/// </summary>
public class CMPage : GoodsBill
{
    /// <summary>
    /// Decimal places for the rounded totals in GetDetails; SetDUnit and RefreshUnitPrice use their
    /// own local value of 2.
    /// </summary>
    int digits = 2;
    #region 载入
    /// <summary>
    /// 载入
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // Defaults are loaded only on the first request, so a stock or employee picked later on a
        // postback is not replaced by the user's defaults.
        if (!IsPostBack)
        {
            if (Session.Contents["CurUser"] != null)
            {
                Model.User user = (Model.User)Session.Contents["CurUser"];
                //--减少数据库压力
                if (Common.HasValue(user.DefaultStock))
                {
                    // Looks up the user's default stock and stores it in Session["ktype"]; the
                    // DataTable branch of SetKtypeBySession reads the table's first row.
                    SetKtypeBySession(BLLByCM.GetStock(user.DefaultStock));
                }
                if (Common.HasValue(user.DefaultEtype))
                {
                    // The default employee is stored the same way, in Session["etype"].
                    SetEtypeBySession(BLLByCM.GetEmployeeTree(user.DefaultEtype));
                }
            }

        }
    }
    #endregion
    /// <summary>
    /// 获得明细（List）
    /// </summary>
    /// <returns></returns>
    public DataRow GetDetails()
    {
        // Controls are found by id on the page, and Session["ptype"] must hold the goods set by
        // SetPtypeBySession; a missing control or an empty session entry throws
        // NullReferenceException below.
        TextBox TBPrice = (TextBox)this.FindControl("TBPrice");
        TextBox TBQty = (TextBox)this.FindControl("TBQty");
        TextBox txtTax = (TextBox)this.FindControl("txtTax"); // 税率
        TextBox tbEntryCode = (TextBox)this.FindControl("TBBar");

        TextBox TBDiscount = (TextBox)this.FindControl("TBDiscount");
        SelectionList SelectionListPrice = (SelectionList)this.FindControl("SelectionListPrice");
        Label lblUnit = (Label)this.FindControl("lblUnit");

        // NewRow only gives a row with ptypeDt's columns; it is not added to the table here, so
        // the caller decides whether to add it or replace a row with it.
        DataRow dr = ptypeDt.NewRow();
        dr["PTypeId"] = ((PType)Session.Contents["ptype"]).TypeId;
        dr["UserCode"] = ((PType)Session.Contents["ptype"]).UserCode;
        dr["FullName"] = ((PType)Session.Contents["ptype"]).FullName;
        dr["recPrice"] = TBPrice.Text;
        dr["Qty"] = TBQty.Text;
        dr["Tax"] = txtTax.Text;
        dr["EntryCode"] = tbEntryCode.Text;

        dr["unit1"] = ((PType)Session.Contents["ptype"]).Unit1; //基本单位
        dr["unit2"] = ((PType)Session.Contents["ptype"]).Unit2; //扩展单位
        dr["UnitRate1"] = ((PType)Session.Contents["ptype"]).UnitRate1;
        dr["Discount"] = TBDiscount.Text;
        //判断是否是修改
        if (HiddenVariables["Modify"].ToString() == "F")
        {
            // For a new line the number is the count of rows already in the table, so 3 rows give
            // No 3; in edit mode it is the stored RowNow plus 1.
            dr["No"] = ptypeDt.Rows.Count;
        }
        else
        {
            dr["No"] = Convert.ToInt32(HiddenVariables["RowNow"]) + 1;
        }

        //点击单位时记录行号和单位
        Hashtable ht;
        // The Hashtable is put into ViewState as soon as it is created, so the changes made below
        // land in the same object that ViewState holds.
        if (ViewState["hsTable"] == null)
        {
            ht = new Hashtable() ;
            ViewState["hsTable"] = ht;
        }
        else
        {
            ht = (Hashtable)ViewState["hsTable"];
        }
        dr["unit"] = lblUnit.Text; //明细单位
        UnitNumByCM unit = new UnitNumByCM();
        unit.SelectdUnit = lblUnit.Text;
        // Unit1 comes from the first list entry; Unit2 and its rate are set only when the list has
        // a second entry, so goods with one unit store no Unit2.
        unit.Unit1 = SelectionListPrice.Items[0].Text;
        if (SelectionListPrice.Items.Count > 1)
        {
            unit.Unit2 = SelectionListPrice.Items[1].Text;
            unit.UnitRate1 = ((PType)Session.Contents["ptype"]).UnitRate1;
        }
        //key  为 第几列
        if (ht[dr["No"]] != null)
        {
            // Entries are keyed by row number: editing an existing row replaces its saved unit,
            // and a new row adds one.
            ht[dr["No"]] = unit;
        }
        else
        {
            ht.Add(dr["No"], unit);
        }


        // An empty discount is written back as 1 so that the parse succeeds and the total stays
        // undiscounted; price, quantity and tax must still be numeric, or decimal.Parse throws
        // FormatException.
        if (string.IsNullOrEmpty(TBDiscount.Text.Trim()))
        {
            TBDiscount.Text = "1";
        }
        decimal price = decimal.Parse(TBPrice.Text);
        decimal qty = decimal.Parse(TBQty.Text);
        //折扣
        decimal discount = decimal.Parse(TBDiscount.Text);
        //判断当前选择的合计单位，并将单价转换为成与合计单位同
        if (unit.SelectdUnit != unit.Unit1)
        {
            // When the extended unit is selected, quantity and price are moved to the base unit.
            // For example, 2 boxes at 120 with rate 12 give qty 24 and price 10.
            qty *= ((PType)Session.Contents["ptype"]).UnitRate1;
            price = decimal.Parse(TBPrice.Text) / ((PType)Session.Contents["ptype"]).UnitRate1;
        }

        // The tax is applied to the price and the discount is applied to the total, so both
        // totals scale by the discount. Example: price 10, tax 17, discount 0.9
        // gives 10 + 10*0.17 = 11.70 per unit, and 2 units give 2*11.70*0.9 = 21.06.
        decimal tempSumPrice = price + price * (decimal.Parse(txtTax.Text) / 100);//价格中包含税
        // decimal.Round rounds a midpoint to the even digit, so 21.065 becomes 21.06 and 21.075
        // becomes 21.08.
        dr["TaxTotal"] = decimal.Round(qty * tempSumPrice * discount, digits); //含税
        // This total uses the text values, not the converted ones. The rate cancels out, so 2 ×
        // 120 and 24 × 10 both give 240 before the discount.
        dr["Total"] = decimal.Round(decimal.Parse(TBQty.Text) * decimal.Parse(TBPrice.Text) * discount, digits);//不含税
        return dr;
    }
    #region 设计单位数量关系
    /// <summary>
    /// 设置单位数量关系(下拉列表中)
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="drpUnit"></param>
    public static void SetDUnit(object obj, SelectionList drpUnit)
    {
        // Fills the unit list from one of three sources: a goods table's first row, a selected
        // object-list item, or a UnitNumByCM saved for a detail row. Each entry's text is the unit
        // name. Its value is the unit price: the base unit carries the goods price, and the
        // extended unit carries that price times the rate.
        int digits = 2;
        // Without goods in Session the base price is 0; a Session price that is empty or not
        // numeric makes decimal.Parse throw once a second unit is added.
        string price = "0";
        decimal rate = 0;
        if (System.Web.HttpContext.Current.Session["ptype"] != null)
        {
            PType pt = (PType)System.Web.HttpContext.Current.Session["ptype"];
            price = pt.Price;
        }
        // The list is rebuilt on every call, so earlier entries and their prices are dropped.
        drpUnit.Items.Clear();
        if (obj is DataTable)
        {
            DataTable table = (DataTable)obj;
            MobileListItem item = new MobileListItem(table.Rows[0]["unit1"].ToString(), price);
            drpUnit.Items.Add(item);
            if (Common.HasValue(table.Rows[0]["unit2"]))
            {
                rate = decimal.Parse(table.Rows[0]["unitrate1"].ToString());
                // For example, a base price of 10 with rate 12 gives the extended unit a value of
                // 10 × 12 = 120, passed through toRoundTrz with 2 digits.
                MobileListItem item1 = new MobileListItem(table.Rows[0]["unit2"].ToString(), NumberUtils.toRoundTrz(decimal.Parse(price) * rate, digits));
                drpUnit.Items.Add(item1);
            }
        }
        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs Arg = (ObjectListSelectEventArgs)obj;
            MobileListItem item = new MobileListItem(Arg.ListItem["unit1"].ToString(), price);            
            drpUnit.Items.Add(item);
            if (Common.HasValue(Arg.ListItem["unit2"]))
            {
                rate = decimal.Parse(Arg.ListItem["unitrate1"].ToString());
                MobileListItem item1 = new MobileListItem(Arg.ListItem["unit2"].ToString(), NumberUtils.toRoundTrz(decimal.Parse(price) * rate, digits));
                
                drpUnit.Items.Add(item1);
            }
        }
        //使用保存在隐藏字段里的单位
        if (obj is UnitNumByCM)
        {
            // A saved UnitNumByCM restores the unit chosen for a row: index 1 when its selected
            // unit equals Unit2, otherwise index 0.
            UnitNumByCM unit = (UnitNumByCM)obj;
            MobileListItem item = new MobileListItem(unit.Unit1, price);
            drpUnit.Items.Add(item);
            drpUnit.SelectedIndex = 0;
            if (Common.HasValue(unit.Unit2))
            {
                rate = unit.UnitRate1;
                MobileListItem item1 = new MobileListItem(unit.Unit2, NumberUtils.toRoundTrz(decimal.Parse(price) * rate, digits));
                drpUnit.Items.Add(item1);
                if (unit.Unit2 == unit.SelectdUnit)
                {
                    drpUnit.SelectedIndex = 1;
                }
            }
            //显示选中的单位
            if (drpUnit.Parent.FindControl("lblUnit") != null)
            {
                Label lblUnit = (Label)drpUnit.Parent.FindControl("lblUnit");
                if (drpUnit.SelectedIndex != -1)
                {
                    lblUnit.Text = drpUnit.Items[drpUnit.SelectedIndex].Text;
                }
                else
                {
                    lblUnit.Text = drpUnit.Items[0].Text;
                }
            }
        }
        //显示选中的单位
        if (drpUnit.Parent.FindControl("lblUnit") != null)
        {
            // This runs for every source. lblUnit shows the selected unit's name, or the first
            // unit's name when nothing is selected, which requires at least one entry in the list.
            Label lblUnit = (Label)drpUnit.Parent.FindControl("lblUnit");
            if (drpUnit.SelectedIndex != -1)
            {
                lblUnit.Text = drpUnit.Items[drpUnit.SelectedIndex].Text;
            }
            else
            {
                lblUnit.Text = drpUnit.Items[0].Text;
            }
        }

    }
    #endregion
    #region 设置基础资料(session)
   
    /// <summary>
    /// 设置物资的session
    /// </summary>
    public void SetPtypeBySession(object obj)
    {
        // A new PType replaces Session["ptype"] on every call, so any field not set by the
        // matching branch keeps PType's default.
        PType pt = new PType();
        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;
            pt.FullName = dt.Rows[0]["fullname"].ToString();
            // Goods taken from a table or a list carry their price in the price90 column.
            pt.Price = dt.Rows[0]["price90"].ToString();
            pt.UserCode = dt.Rows[0]["usercode"].ToString();
            pt.TypeId = dt.Rows[0]["typeid"].ToString();

            // UnitRate1 must be numeric; an empty value makes decimal.Parse throw.
            pt.UnitRate1 = decimal.Parse(dt.Rows[0]["UnitRate1"].ToString());
            pt.Unit1 = dt.Rows[0]["unit1"].ToString();
            pt.Unit2 = dt.Rows[0]["unit2"].ToString();
        }
        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs Arg = (ObjectListSelectEventArgs)obj;
            pt.FullName = Arg.ListItem["fullname"].ToString();
            pt.Price = Arg.ListItem["price90"].ToString();
            pt.UserCode = Arg.ListItem["usercode"].ToString();
            pt.TypeId = Arg.ListItem["typeid"].ToString();

            pt.UnitRate1 = decimal.Parse(Arg.ListItem["UnitRate1"].ToString());
            pt.Unit1 = Arg.ListItem["unit1"].ToString();
            pt.Unit2 = Arg.ListItem["unit2"].ToString();
        }
        if (obj is DataRow)
        {
            // A DataRow is a detail row of the kind GetDetails builds, so the price comes from
            // recprice and the id from PTypeId.
            DataRow entity = (DataRow)obj;
            pt.FullName = entity["fullname"].ToString();
            pt.Price = entity["recprice"].ToString();
            pt.UserCode = entity["usercode"].ToString();
            pt.TypeId = entity["PTypeId"].ToString();

            pt.UnitRate1 = decimal.Parse(entity["UnitRate1"].ToString());
            pt.Unit1 = entity["unit1"].ToString();
            pt.Unit2 = entity["unit2"].ToString();
			
        }
        System.Web.HttpContext.Current.Session["ptype"] = pt;
    }
    /// <summary>
    /// 设置往来单位的session
    /// </summary>
    /// <param name="obj"></param>
    public void SetBtypeBySession(object obj)
    {
        // Stores the trading partner in Session["btype"]; its PriceType code later chooses the
        // price column in GetPriceType and GetGetSupplierPriceType.
        BType bt = new BType();
        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs Arg = (ObjectListSelectEventArgs)obj;
            bt.TypeId = Arg.ListItem["TypeId"].ToString();
            bt.FullName = Arg.ListItem["FullName"].ToString();
            bt.PriceType = Arg.ListItem["PriceType"];
        }
        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;

            bt.TypeId = dt.Rows[0]["TypeId"].ToString();
            bt.FullName = dt.Rows[0]["FullName"].ToString();
            // A table row carries the price type in the preprice column rather than in PriceType.
            bt.PriceType = dt.Rows[0]["preprice"].ToString();
        }
        System.Web.HttpContext.Current.Session["btype"] = bt;
    }
    /// <summary>
    /// 经手人
    /// </summary>
    /// <param name="obj"></param>
    public void SetEtypeBySession(object obj)
    {
        // Stores the handling employee in Session["etype"], from a list selection or from the
        // first row of a table.
        EType bt = new EType();
        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs Arg = (ObjectListSelectEventArgs)obj;
            bt.TypeId = Arg.ListItem["TypeId"].ToString();
            bt.FullName = Arg.ListItem["FullName"].ToString();
        }
        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;

            bt.TypeId = dt.Rows[0]["TypeId"].ToString();
            bt.FullName = dt.Rows[0]["FullName"].ToString();
        }
        System.Web.HttpContext.Current.Session["etype"] = bt;
    }
    /// <summary>
    /// 仓储库
    /// </summary>
    /// <param name="obj"></param>
    public void SetKtypeBySession(object obj)
    {
        // Stores the stock in Session["ktype"], filled the same way as the employee.
        KType bt = new KType();
        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs Arg = (ObjectListSelectEventArgs)obj;
            bt.TypeId = Arg.ListItem["TypeId"].ToString();
            bt.FullName = Arg.ListItem["FullName"].ToString();
        }
        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;

            bt.TypeId = dt.Rows[0]["TypeId"].ToString();
            bt.FullName = dt.Rows[0]["FullName"].ToString();
        }
        System.Web.HttpContext.Current.Session["ktype"] = bt;
    }

    #endregion
    
    #region 根据往来单位设置价格
    /// <summary>
    /// 获取销价类型
    /// </summary>
    /// <returns></returns>
    private string GetPriceType()
    {
        // Maps the partner's price-type code to a goods column name. Code 1 means a lookup in the
        // price table. Code 8 and any unlisted code give an empty string, which the caller turns
        // into price 0.
        string priceType = "";
        // Session["btype"] must be set, or reading PriceType throws NullReferenceException.
        BType b = (BType)System.Web.HttpContext.Current.Session["btype"];
        switch (b.PriceType)
        {
            case "0":
                priceType = "price90";
                break;
            case "1":
                priceType = "price";
                break;
            case "2":
                priceType = "preprice1";
                break;
            case "3":
                priceType = "preprice2";
                break;
            case "4":
                priceType = "preprice3";
                break;
            case "5":
                priceType = "preprice5";
                break;
            case "6":
                priceType = "preprice6";
                break;
            case "7":
                priceType = "preprice4";
                break;
            case "8":
                return string.Empty;
        }
        return priceType;
    }
    /// <summary>
    /// 按客户类型，物品，查找物品价格
    /// </summary>
    /// <param name="txtPrice"></param>
    /// <param name="obj"></param>
    public void SetSalePriceCtr(TextBox txtPrice, object obj)
    {
        // With no price type the box is set to 0 and the unit list keeps its old values.
        string priceType = this.GetPriceType();
        if (string.IsNullOrEmpty(priceType))
        {
            txtPrice.Text = "0";
            return;
        }
        else
        {
            // Code 1 takes the sale price agreed for this goods and partner pair from the price
            // table instead of from a goods column.
            if (priceType == "price")
            {
                string ptypeid = ((PType)System.Web.HttpContext.Current.Session["ptype"]).TypeId;
                string btypeid = ((BType)System.Web.HttpContext.Current.Session["btype"]).TypeId;
                txtPrice.Text = PriceByBtype(ptypeid, btypeid, "Sale");
                // The unit prices are refreshed here, since the early return skips the refresh below.
                SelectionList drpUnitByBtype = (SelectionList)txtPrice.Parent.FindControl("SelectionListPrice");
                if (drpUnitByBtype != null)
                {
                    RefreshUnitPrice(txtPrice.Text, drpUnitByBtype);
                }
                return;
            }
            // If obj is neither a table nor a list item, the box keeps its previous text, and the
            // unit list is refreshed with that text.
            if (obj is DataTable)
            {
                DataTable dt = (DataTable)obj;
                txtPrice.Text = dt.Rows[0][priceType].ToString();
            }
            if (obj is ObjectListSelectEventArgs)
            {
                ObjectListSelectEventArgs Arg = (ObjectListSelectEventArgs)obj;
                txtPrice.Text = Arg.ListItem[priceType].ToString();
            }
        }
        //刷新单位表中的价格
        SelectionList drpUnit = (SelectionList)txtPrice.Parent.FindControl("SelectionListPrice");
        if (drpUnit != null)
        {
            RefreshUnitPrice(txtPrice.Text, drpUnit);
        }
    }

    #region 获取当前往来单位对应的参照进价类型
    /// <summary>
    /// 获取进价类型
    /// </summary>
    /// <returns></returns>
    private string GetGetSupplierPriceType()
    {
        // The purchase mapping: code 0 uses disrecprice, code 1 the price table, and code 2 or any
        // other code an empty string.
        string priceType = "";
        BType b = (BType)System.Web.HttpContext.Current.Session["btype"];
        switch (b.PriceType)
        {

            case "0":
                priceType = "disrecprice";
                break;
            case "1":
                priceType = "price";
                break;
            case "2":
                return string.Empty;
        }
        return priceType;
    }
    #endregion

    /// <summary>
    /// 设置进价控件
    /// </summary>
    /// <param name="txtPrice"></param>
    /// <param name="obj"></param>
    public void SetBuyPriceCtr(TextBox txtPrice, object obj)
    {
        // Works like SetSalePriceCtr with the purchase mapping, except that here the unit list is
        // refreshed after either price source.
        string priceType = this.GetGetSupplierPriceType();
        if (string.IsNullOrEmpty(priceType))
        {
            txtPrice.Text = "0";
            return;
        }
        else
        {
            if (priceType == "price")
            {
                string ptypeid = ((PType)System.Web.HttpContext.Current.Session["ptype"]).TypeId;
                string btypeid = ((BType)System.Web.HttpContext.Current.Session["btype"]).TypeId;
                txtPrice.Text = PriceByBtype(ptypeid, btypeid, "Buy");
            }
            else
            {
                if (obj is DataTable)
                {
                    DataTable dt = (DataTable)obj;
                    txtPrice.Text = dt.Rows[0][priceType].ToString();
                }
                if (obj is ObjectListSelectEventArgs)
                {
                    ObjectListSelectEventArgs Arg = (ObjectListSelectEventArgs)obj;
                    txtPrice.Text = Arg.ListItem[priceType].ToString();
                }
            }

        }


        //刷新单位表中的价格
        SelectionList drpUnit = (SelectionList)txtPrice.Parent.FindControl("SelectionListPrice");
        if (drpUnit != null)
        {
            RefreshUnitPrice(txtPrice.Text, drpUnit);
        }
    }
    /// <summary>
    /// 转义SQL字符串中的单引号
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private static string SqlText(string value)
    {
        // Doubles each single quote so the value stays inside a quoted SQL literal, e.g. a'b
        // becomes a''b. Null stays null, and concatenating null adds nothing to the query.
        return value == null ? null : value.Replace("'", "''");
    }
    /// <summary>
    /// 从"价格表(Price)"表中获取进价或销价
    /// </summary>
    /// <param name="ptypeid"></param>
    /// <param name="btypeid"></param>
    /// <param name="ordertype"></param>
    /// <returns></returns>
    private string PriceByBtype(string ptypeid, string btypeid, string ordertype)
    {
        // Returns "0" when GetSingle gives null. Any ordertype other than BUY, in any letter case,
        // reads saleprice.
        string retPrice = "0";
        string strFieldCol = "saleprice";
        if (ordertype.ToUpper() == "BUY")
        {
            strFieldCol = "costprice";
        }
        StringBuilder sb = new StringBuilder();
        sb.Append(" select " + strFieldCol + " from price");
        sb.Append(" where ");
        sb.Append(" ptypeid ='" + SqlText(ptypeid) + "'");
        sb.Append(" and ");
        sb.Append(" btypeid ='" + SqlText(btypeid) + "'");
        // The connection string is a static field on DBHelper, so it is set again before each
        // query.
        DBHelper.connectionString = App.GetConStr();
        object obj = DBHelper.GetSingle(sb.ToString());
        if (obj != null)
        {
            return obj.ToString();
        }
        return retPrice;
    }
    /// <summary>
    /// 从"价格表(Price)"表中获取折扣
    /// </summary>
    /// <param name="ptypeid"></param>
    /// <param name="btypeid"></param>
    /// <returns></returns>
    private string DiscountByBtype(string ptypeid, string btypeid)
    {
        // The default of 1 means no discount, matching the multiplier GetDetails applies; a
        // discount that is found is rounded to 4 digits.
        string retPrice = "1";
        StringBuilder sb = new StringBuilder();
        sb.Append(" select discount from price");
        sb.Append(" where ");
        sb.Append(" ptypeid ='" + SqlText(ptypeid) + "'");
        sb.Append(" and ");
        sb.Append(" btypeid ='" + SqlText(btypeid) + "'");
        DBHelper.connectionString = App.GetConStr();
        object obj = DBHelper.GetSingle(sb.ToString());
        if (obj != null)
        {
            return NumberUtils.toRoundTrz(obj.ToString(), 4);
        }
        return retPrice;
    }

    /// <summary>
    /// 填充物料换算单位下的值
    /// </summary>
    /// <param name="firstPrice"></param>
    /// <param name="drpUnit"></param>
    public void RefreshUnitPrice(string firstPrice, SelectionList drpUnit)
    {
        // Treats firstPrice as the base-unit price. It writes it back into Session["ptype"].Price,
        // sets the first entry's value to it and the second entry's value to it times UnitRate1,
        // so 10 with rate 12 gives 10 and 120. Without goods in Session the rate stays 0, so a
        // second entry gets 0.
        int digits = 2;
        string price = firstPrice;
        decimal rate = 0;
        if (System.Web.HttpContext.Current.Session["ptype"] != null)
        {
            PType pt = (PType)System.Web.HttpContext.Current.Session["ptype"];
            rate = pt.UnitRate1;

            //基本单位是单价
            ((PType)System.Web.HttpContext.Current.Session["ptype"]).Price = firstPrice;
        }

        // The list needs at least one entry, and firstPrice must be numeric, or decimal.Parse
        // throws.
        drpUnit.Items[0].Value = NumberUtils.toRoundTrz(decimal.Parse(price), digits);
        if (drpUnit.Items.Count > 1)
        {
            drpUnit.Items[1].Value = NumberUtils.toRoundTrz(decimal.Parse(price) * rate, digits);
        }
        // The price box then shows the selected unit's price, so picking the extended unit shows
        // 120 rather than 10; with no selection the box is left as it is.
        TextBox TBPrice = (TextBox)drpUnit.Parent.FindControl("TBPrice");
        if (TBPrice != null)
        {
            if (drpUnit.SelectedIndex != -1)
            {
                TBPrice.Text = drpUnit.Items[drpUnit.SelectedIndex].Value;
            }
        }
    }
    #endregion
    #region 生成订单单号
    /// <summary>
    /// 生成订单单号
    /// </summary>
    /// <param name="orderType"></param>
    /// <returns></returns>
    public string GetOrderID(string orderType)
    {
        // Numbers take the form M-{orderType}-{today's date}-NNNNN. The latest existing number
        // with today's prefix, ordered by Vchcode, has its suffix raised by 1, so suffix 00042
        // becomes 00043. With no match the suffix is 00001.
        string str = "";
        str = string.Format("M-" + orderType + "-{0}-", DateTime.Now.ToString("yyyy-MM-dd"));


        StringBuilder sbSql = new StringBuilder();
        
        sbSql.Append(" select top 1 number from DlyNdx ");
        sbSql.Append(" where ");
        sbSql.Append(" number like '" + SqlText(str) + "%'");
        sbSql.Append(" order by Vchcode desc ");

        MobileClassLibrary.DBHelper.connectionString = App.GetConStr();
        object objRes = MobileClassLibrary.DBHelper.GetSingle(sbSql.ToString());
        string retValue = "00001";
        if (objRes != null)
        {
            // The prefix is removed, and the rest must parse as an int, or int.Parse throws.
            retValue = objRes.ToString().Replace(str, "");
            retValue = Convert.ToString(int.Parse(retValue) + 1);
        }

        // The format pads the suffix to five digits; above 99999 it prints more digits.
        str = str + string.Format("{0:00000}", int.Parse(retValue));
        return str;
    }
    #endregion
    #region 清空物资List的方法
    /// <summary>
    /// 清空物资List的方法
    /// </summary>
    public void ClearPtype()
    {
        // Empties the inputs inside FormBody and leaves edit mode, so the next GetDetails numbers
        // a new row. RowNow becomes the row count minus 2, so 5 rows give "3".
        Form formBody = (Form)this.FindControl("FormBody");
        Common.CtrContextClear(formBody.Controls);
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
        HiddenVariables["Modify"] = "F";
    }
    #endregion
    #region 设置数据到控件中
    /// <summary>
    ///  设置数据到控件中
    /// </summary>
    /// <param name="obj"></param>
    public void SetCtrValueByPtype(object obj)
    {
        // Loads a chosen goods item into the form, and the order of steps matters.
        // SetPtypeBySession must run before SetDUnit, which reads the price from Session["ptype"],
        // and before the price setters, which read its TypeId.
        SelectionList drpUnit = (SelectionList)this.FindControl("SelectionListPrice");
        TextBox TBPtype = (TextBox)this.FindControl("TBPtype");
        TextBox TBPrice = (TextBox)this.FindControl("TBPrice");
        TextBox TBEntryCode = (TextBox)this.FindControl("TBBar");

        TextBox TBDiscount = (TextBox)this.FindControl("TBDiscount");
        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;
            TBPtype.Text = dt.Rows[0]["fullname"].ToString();
            TBEntryCode.Text = dt.Rows[0]["barCode"].ToString();
        }
        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs Arg = (ObjectListSelectEventArgs)obj;
            TBEntryCode.Text = Arg.ListItem["barCode"];
            TBPtype.Text = Arg.ListItem["fullname"];
        }
        SetPtypeBySession(obj);
        SetDUnit(obj, drpUnit);

        // A missing billtype in the query string makes ToLower throw. "cg" in any letter case
        // selects the purchase price; anything else selects the sale price.
        string billtype = this.Request.QueryString["billtype"];
        if (billtype.ToLower() == "cg")
        {
            SetBuyPriceCtr(TBPrice, obj);
            
        }
        else
        {
            SetSalePriceCtr(TBPrice, obj);
        }
         // Both the goods and the partner must be in Session. The discount from the price table
         // replaces whatever the box held, and it is 1 when no row matches.
         string ptypeid=((PType)Session["ptype"]).TypeId;
        string btypeid=((BType)Session["btype"]).TypeId;
        TBDiscount.Text = DiscountByBtype(ptypeid,btypeid);  

    }
    #endregion
}
