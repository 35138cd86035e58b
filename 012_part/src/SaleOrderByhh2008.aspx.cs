/*
 * Drives a mobile sales-order entry page by switching ActiveForm between a header form (customer,
 * employee, stock, dates), a body form where one product line is edited, list forms for choosing
 * among several search matches, and small calendar, price and quantity forms. Each lookup stores
 * the chosen customer, employee, stock and product in Session under "btype", "etype", "ktype" and
 * "ptype", and product search, price tracking, line building and saving read them back from there.
 * Product lines collect in ptypeDt, whose last row CommandConfirm_Click reads as the bill totals.
 * HiddenVariables "Modify" and "RowNow" decide whether CommandAdd_Click appends a line or replaces
 * the one DisplayPtype loaded. In two-unit mode, per-line unit counts and prices are kept in a
 * Hashtable in ViewState["hsTable"] keyed by line number, so an edited line can restore its unit
 * boxes. CommandConfirm_Click validates, turns every row but the last into a BillBody and passes
 * the bill to BLLByHH2008.SaveOrder.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;

using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Web.UI.MobileControls;
using MobileClassLibrary;
using System.Web.SessionState;
using Model;

public partial class MobileWeb_Sale_SaleOrderByhh2008 : GoodsBill, IRequiresSessionState
{
    private const int digits = 2;

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // OnLoad runs on every request, postbacks included, so TBCode is refreshed from
        // BLLByHH2008.GetOrderID each time; a code that an event handler such as ClearBill sets
        // later in a request lasts only until the next request.
        TBCode.Text = BLLByHH2008.GetOrderID("M-SHD", "DlyNdxOrder");

    }
    /// <summary>
    /// Switching ActiveForm is the page's only navigation; these small handlers change nothing
    /// else.
    /// </summary>
    protected void ActiveFormhead(object sender, EventArgs e)
    {
        ActiveForm = FormHead;
    }

    protected void ConvertFormbody(object sender, EventArgs e)
    {
        ActiveForm = FormBody;
    }

    protected void CommandDate_Click(object sender, EventArgs e)
    {
        ActiveForm = FormDate;
    }

    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // SetPtypeCondition parses TBDate back with Convert.ToDateTime, which follows the current
        // culture just as ToShortDateString does; text that does not parse throws FormatException
        // there.
        TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        ActiveForm = FormHead;
    }

    protected void CommandArrive_Click(object sender, EventArgs e)
    {
        ActiveForm = FormArrDate;
    }

    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        // The arrival date stays text and is copied unparsed into bill.ReachDate when the order is
        // saved.
        TBArriveDate.Text = Calendar2.SelectedDate.ToShortDateString();
        ActiveForm = FormHead;
    }

    protected void TBBar_TextChanged(object sender, EventArgs e)
    {
        // Editing the barcode box runs the same lookup as pressing the entry-code button.
        CommandEntryCode_Click(sender, e);
    }

    /// <summary>
    /// Looks up products by the barcode or entry code in TBBar and binds the matches to PtypeList.
    /// No match shows a message, and one match fills the product line on FormBody at once. Several
    /// matches switch to FormPtype, and the pick made there comes back through BaseSelEd.
    /// </summary>
    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {
        string strEntryCode = TBBar.Text.Trim();

        // SetPtypeCondition casts the Session customer, stock and employee and parses TBDate, so
        // the search runs only after this header check passes; on failure the user is sent back to
        // the header form.
        if (!CheckInfoBeforeSelP())
        {
            ActiveForm = FormHead;
            return;
        }

        // Mode 0 is used for entry-code lookups; the name search in SelBase_Click passes 2
        // instead.
        dt = SelBaseInfo.GetPtype(SetPtypeCondition(strEntryCode, 0));

        PtypeList.DataSource = dt;
        DataFormat.LiteDt(dt);
        PtypeList.DataBind();

        // dt is a member rather than a local, so the table found here is also what SetUnitByHH
        // reads when it takes the first unit name.
        if (dt == null || dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
        }
        else if (dt.Rows.Count == 1)
        {
            
            // The product is kept in Session so that GetDetails, GetUnitNum, jsNumber and
            // CmdSetPrice_Click can later read its id, names and unit rates.
            Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.PType);
            TBPtype.Text = dt.Rows[0]["FullName"].ToString();

            Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.PType);
            // The 牵牛星 account type starts each line at discount 1. Other types start from the
            // customer discount that the customer lookup put into LabelDiscount.
            TBDiscount.Text = App.LoginAccountTtype == AccountTtype.牵牛星 ? "1" : DataFormat.CutZero(this.LabelDiscount.Text).ToString();

            // The price must be in TBPrice before SetUnitByHH runs, because the two-unit price
            // list uses TBPrice as the first unit's price.
            ProductCommonByHH.SetSalePrice2008ByCtr(TBPrice, dt);

            SetUnitByHH(dt);
            // The tracked price and then the sales discount may overwrite the defaults just set.
            // Each replaces its box only when its lookup returns a nonzero value and
            // HiddenVariables["vip"] is unset. Session["btype"] must already hold the customer, or
            // reading its TypeId throws NullReferenceException.
            if (((MBConfig)App.LoginUser).HasPriceTrack)
            {
                string strPtypeId = dt.Rows[0]["TypeId"].ToString();
                string strBtypeId = ((BaseObject)Session["btype"]).TypeId;
                SetPriceTrack(strPtypeId, strBtypeId);
            }

            if (((MBConfig)App.LoginUser).HasDiscount)
            {
                string strPtypeId = dt.Rows[0]["TypeId"].ToString();
                string strBtypeId = ((BaseObject)Session["btype"]).TypeId;
                SaleDiscount(strPtypeId, strBtypeId);
            }

            // TBBar is rewritten with the matched product's own EntryCode, so the box shows that
            // code rather than the text that was searched.
            TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
        }
        else if (dt.Rows.Count > 1)
        {
            // With several matches PtypeList stays bound, and the user chooses on FormPtype.
            ActiveForm = FormPtype;
        }
    }

    /// <summary>
    /// Packs the search inputs for SelBaseInfo.GetPtype: account type, the fixed bill type "销售订单",
    /// the Session customer, stock and employee, the bill date parsed from TBDate, the trimmed VIP
    /// card text and the mode. barCode is always TBBar's text, even when oldData is the name
    /// keyword from TBPtype. A missing Session entry reaches the condition as null through the
    /// casts, and unparsable date text throws FormatException.
    /// </summary>
    private PtypeCondition SetPtypeCondition(string oldData, int mode)
    {
        return new PtypeCondition()
        {
            ztType = App.LoginAccountTtype,
            billtype = "销售订单",
            oldData = oldData,
            btype = (BaseObject)((BType)Session.Contents["btype"]),
            ktype = (BaseObject)((KType)Session.Contents["ktype"]),
            etype = (BaseObject)((EType)Session.Contents["etype"]),
            billDate = Convert.ToDateTime(TBDate.Text),
            vipCardCode = TBVip.Text.Trim(),
            mode = mode,
            barCode = this.TBBar.Text
        };
    }

    /// <summary>
    /// Follows the same flow as CommandEntryCode_Click, but calls SelBaseInfo._GetPtype with each
    /// search value and the connection string passed separately instead of as a PtypeCondition. The
    /// message returned through strError is not shown, and the outcome is judged by the row count
    /// alone.
    /// </summary>
    protected void _CommandEntryCode_Click(object sender, EventArgs e)
    {
        string strError = "";
        string strEntryCode = TBBar.Text.Trim();

        if (!CheckInfoBeforeSelP())
        {
            ActiveForm = FormHead;
            return;
        }
        dt = SelBaseInfo._GetPtype(
            App.LoginAccountTtype,
            "销售订单",
            App.GetConStr(),
            strEntryCode,
            (BaseObject)((BType)Session.Contents["btype"]),
            (BaseObject)((KType)Session.Contents["ktype"]),
            (BaseObject)((EType)Session.Contents["etype"]),
            Convert.ToDateTime(TBDate.Text),
            TBVip.Text.Trim(),
            0,
            TBBar.Text,
            ref strError);

        PtypeList.DataSource = dt;
        DataFormat.LiteDt(dt);
        PtypeList.DataBind();

        if (dt == null || dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
        }
        else if (dt.Rows.Count == 1)
        {
            Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.PType);
            TBPtype.Text = dt.Rows[0]["FullName"].ToString();

            Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.PType);
            TBDiscount.Text = App.LoginAccountTtype == AccountTtype.牵牛星 ? "1" : DataFormat.CutZero(this.LabelDiscount.Text).ToString();

            ProductCommonByHH.SetSalePrice2008ByCtr(TBPrice, dt);
            SetUnitByHH(dt);
            if (((MBConfig)App.LoginUser).HasPriceTrack)
            {
                string strPtypeId = dt.Rows[0]["TypeId"].ToString();
                string strBtypeId = ((BaseObject)Session["btype"]).TypeId;
                SetPriceTrack(strPtypeId, strBtypeId);
            }

            if (((MBConfig)App.LoginUser).HasDiscount)
            {
                string strPtypeId = dt.Rows[0]["TypeId"].ToString();
                string strBtypeId = ((BaseObject)Session["btype"]).TypeId;
                SaleDiscount(strPtypeId, strBtypeId);
            }

            TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
        }
        else if (dt.Rows.Count > 1)
        {
            this.ActiveForm = this.FormPtype;
        }
    }

    /// <summary>
    /// Runs the search for whichever search button raised the event, told apart by the Command's
    /// ID: employee, customer, stock or product. Each branch takes its keyword from its own text
    /// box and binds the result to its own list. One result then fills the matching box and Session
    /// entry directly, while several switch to that kind's list form so the choice comes back
    /// through BaseSelEd.
    /// </summary>
    protected void SelBase_Click(object sender, EventArgs e)
    {
        string strError = "";
        BaseType baseType = BaseType.Stock;
        string strKeyWord = "";
        // The cast throws InvalidCastException if the sender is not a Command. An ID outside the
        // four cases leaves dt as it was and baseType at Stock, so the count checks below act on
        // the previous result.
        switch (((Command)sender).ID)
        {
            case "CommandE":
                baseType = BaseType.EType;
                strKeyWord = this.TBE.Text.Trim();
                // Employee, customer and stock searches pass the logged-in user's TypeId from
                // Session["CurUser"]; a missing entry makes that read throw
                // NullReferenceException.
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, baseType,
                    strKeyWord, (((Model.User)Session.Contents["CurUser"]).TypeId), ref strError);
                DataFormat.LiteDt(dt);
                this.EList.DataSource = dt;
                this.EList.DataBind();
                break;

            case "CommandBtype":
                baseType = BaseType.BType;
                strKeyWord = this.TBBtype.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, baseType,
                    strKeyWord, (((Model.User)Session.Contents["CurUser"]).TypeId), ref strError);
                DataFormat.LiteDt(dt);
                this.BtypeList.DataSource = dt;
                this.BtypeList.DataBind();
                break;

            case "CommandK":
                baseType = BaseType.Stock;
                strKeyWord = this.TBStock.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, baseType,
                    strKeyWord, (((Model.User)Session.Contents["CurUser"]).TypeId), ref strError);
                this.StockList.DataSource = dt;
                this.StockList.DataBind();
                break;

            case "CommandP":
                baseType = BaseType.PType;
                strKeyWord = this.TBPtype.Text.Trim();
                // Product search needs the header values that SetPtypeCondition reads, so when the
                // check fails it is refused and the header form is shown.
                if (!CheckInfoBeforeSelP())
                {
                    ActiveForm = FormHead;
                    return;
                }
                // Mode 2 goes with the product-name keyword; the entry-code lookup uses mode 0.
                PtypeCondition condition = SetPtypeCondition(strKeyWord, 2);
                dt = SelBaseInfo.GetPtype(condition);
                DataFormat.LiteDt(dt);
                this.PtypeList.DataSource = dt;
                this.PtypeList.DataBind();
                break;
        }

        // The switches below work on baseType, which each case above set, rather than on the
        // button ID.
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
        }
        else if (dt.Rows.Count == 1)
        {
            // A single match is taken without showing a list: its name goes into the search box
            // and its object into the matching Session key.
            switch (baseType)
            {
                case BaseType.Class1:
                    break;
                case BaseType.EType:
                    TBE.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["etype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.EType);
                    break;
                case BaseType.BType:
                    TBBtype.Text = dt.Rows[0]["FullName"].ToString();
                    BaseObject obj = BaseConvert.GetBase(dt.Rows[0], BaseType.BType);
                    Session.Contents["btype"] = obj;
                    // LabelDiscount keeps the customer's discount because product lookups copy it
                    // into TBDiscount as the starting discount, and BaseSelEd passes it on for 牵牛星
                    // accounts.
                    LabelDiscount.Text = DataFormat.CutZero(((BType)obj).Discount).ToString();
                    // Only for 微商版 accounts, the customer row's price column is stored in
                    // HiddenVariables["PriceType"].
                    if (App.LoginAccountTtype == AccountTtype.微商版)
                    {
                        HiddenVariables["PriceType"] = dt.Rows[0]["price"].ToString();
                    }
                    break;
                case BaseType.Stock:
                    TBStock.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["ktype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.Stock);
                    break;
                case BaseType.PType:
                    // Matches the single-result branch of CommandEntryCode_Click, except that
                    // TBDiscount is not set from LabelDiscount here, so only SaleDiscount can
                    // change it.
                    TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
                    TBPtype.Text = dt.Rows[0]["FullName"].ToString();
                    
                    Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.PType);
                    ProductCommonByHH.SetSalePrice2008ByCtr(TBPrice, dt);
                    SetUnitByHH(dt);
                    if (((MBConfig)App.LoginUser).HasPriceTrack)
                    {
                        string strPtypeId = dt.Rows[0]["TypeId"].ToString();
                        string strBtypeId = ((BaseObject)Session["btype"]).TypeId;
                        SetPriceTrack(strPtypeId, strBtypeId);
                    }

                    if (((MBConfig)App.LoginUser).HasDiscount)
                    {
                        string strPtypeId = dt.Rows[0]["TypeId"].ToString();
                        string strBtypeId = ((BaseObject)Session["btype"]).TypeId;
                        SaleDiscount(strPtypeId, strBtypeId);
                    }

                    break;
                default:
                    break;
            }
        }
        else if (dt.Rows.Count > 1)
        {
            // Several matches switch to that kind's list form; BaseSelEd handles the pick and then
            // returns to the header or body form.
            switch (baseType)
            {
                case BaseType.Class1:
                    break;
                case BaseType.EType:
                    ActiveForm = FormE;
                    break;
                case BaseType.BType:
                    ActiveForm = FormBtype;
                    break;
                case BaseType.Stock:
                    ActiveForm = FormStock;
                    break;
                case BaseType.PType:
                    ActiveForm = FormPtype;
                    break;
                default:
                    break;
            }

        }
    }

    /// <summary>
    /// Variant of SelBase_Click whose product branch calls SelBaseInfo._GetPtype with separate
    /// arguments and mode 2, passing the VIP card text untrimmed.
    /// </summary>
    protected void _SelBase_Click(object sender, EventArgs e)
    {
        string strError = "";
        BaseType baseType = BaseType.Stock;
        string strKeyWord = "";
        string strVipCardId;
        switch (((Command)sender).ID)
        {
            case "CommandE":
                baseType = BaseType.EType;
                strKeyWord = this.TBE.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, baseType,
                    strKeyWord, (((Model.User)Session.Contents["CurUser"]).TypeId), ref strError);
                DataFormat.LiteDt(dt);
                this.EList.DataSource = dt;
                this.EList.DataBind();
                break;

            case "CommandBtype":
                baseType = BaseType.BType;
                strKeyWord = this.TBBtype.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, baseType,
                   strKeyWord, (((Model.User)Session.Contents["CurUser"]).TypeId), ref strError);
                DataFormat.LiteDt(dt);
                this.BtypeList.DataSource = dt;
                this.BtypeList.DataBind();
                break;

            case "CommandK":
                baseType = BaseType.Stock;
                strKeyWord = this.TBStock.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, baseType,
                    strKeyWord, (((Model.User)Session.Contents["CurUser"]).TypeId), ref strError);
                this.StockList.DataSource = dt;
                this.StockList.DataBind();
                break;

            case "CommandP":
                baseType = BaseType.PType;
                strKeyWord = this.TBPtype.Text.Trim();
                if (!CheckInfoBeforeSelP())
                {
                    ActiveForm = FormHead;
                    return;
                }
                strVipCardId = this.TBVip.Text.ToString();
                dt = SelBaseInfo._GetPtype(
                    App.LoginAccountTtype,
                    "销售订单",
                    App.GetConStr(),
                    strKeyWord,
                    (BaseObject)((BType)Session.Contents["btype"]),
                    (BaseObject)((KType)Session.Contents["ktype"]),
                    (BaseObject)((EType)Session.Contents["etype"]),
                    Convert.ToDateTime(TBDate.Text),
                    strVipCardId,
                    2,
                    TBBar.Text,
                    ref strError);
                DataFormat.LiteDt(dt);
                this.PtypeList.DataSource = dt;
                this.PtypeList.DataBind();
                break;
        }

        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
        }
        else if (dt.Rows.Count == 1)
        {
            switch (baseType)
            {
                case BaseType.Class1:
                    break;
                case BaseType.EType:
                    TBE.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["etype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.EType);
                    break;
                case BaseType.BType:
                    TBBtype.Text = dt.Rows[0]["FullName"].ToString();
                    BaseObject obj = BaseConvert.GetBase(dt.Rows[0], BaseType.BType);
                    Session.Contents["btype"] = obj;
                    LabelDiscount.Text = DataFormat.CutZero(((BType)obj).Discount).ToString();
                    if (App.LoginAccountTtype == AccountTtype.微商版)
                    {
                        HiddenVariables["PriceType"] = dt.Rows[0]["price"].ToString();
                    }
                    break;
                case BaseType.Stock:
                    TBStock.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["ktype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.Stock);
                    break;
                case BaseType.PType:
                    TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
                    TBPtype.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.PType);
                    ProductCommonByHH.SetSalePrice2008ByCtr(TBPrice, dt);
                    SetUnitByHH(dt);
                    if (((MBConfig)App.LoginUser).HasPriceTrack)
                    {
                        string strPtypeId = dt.Rows[0]["TypeId"].ToString();
                        string strBtypeId = ((BaseObject)Session["btype"]).TypeId;
                        SetPriceTrack(strPtypeId, strBtypeId);
                    }

                    if (((MBConfig)App.LoginUser).HasDiscount)
                    {
                        string strPtypeId = dt.Rows[0]["TypeId"].ToString();
                        string strBtypeId = ((BaseObject)Session["btype"]).TypeId;
                        SaleDiscount(strPtypeId, strBtypeId);
                    }
                    break;
                default:
                    return;
            }
        }
        else if (dt.Rows.Count > 1)
        {
            switch (baseType)
            {
                case BaseType.Class1:
                    break;
                case BaseType.EType:
                    ActiveForm = FormE;
                    break;
                case BaseType.BType:
                    ActiveForm = FormBtype;
                    break;
                case BaseType.Stock:
                    ActiveForm = FormStock;
                    break;
                case BaseType.PType:
                    ActiveForm = FormPtype;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Handles a pick from one of the four list forms. The employee, customer and stock lists carry
    /// the name in field 3, which is looked up again with BaseConvert.GetBaseByName to fill the
    /// Session key. The product list carries the entry code in field 2 and the name in field 4.
    /// Afterwards a product pick lands on FormBody and every other pick on FormHead.
    /// </summary>
    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e)
    {
        string strError = "";
        BaseObject baseObject;

        // The cast throws if the sender is not an ObjectList; an unknown list ID changes nothing
        // and still switches to FormHead.
        switch (((ObjectList)sender).ID)
        {
            case "EList":
                TBE.Text = e.ListItem[3].ToString();
                Session.Contents["etype"] = BaseConvert.GetBaseByName(e.ListItem[3], BaseType.EType, App.GetConStr(), ref strError);
                break;

            case "BtypeList":
                TBBtype.Text = e.ListItem[3].ToString();
                baseObject = BaseConvert.GetBaseByName(e.ListItem[3], BaseType.BType, App.GetConStr(), ref strError);
                Session.Contents["btype"] = baseObject;
                LabelDiscount.Text = DataFormat.CutZero(((BType)baseObject).Discount).ToString();
                break;

            case "StockList":
                TBStock.Text = e.ListItem[3].ToString();
                Session.Contents["ktype"] = BaseConvert.GetBaseByName(e.ListItem[3], BaseType.Stock, App.GetConStr(), ref strError);
                break;

            case "PtypeList":
                TBBar.Text = e.ListItem[2].ToString();
                TBPtype.Text = e.ListItem[4].ToString();

                PType ptype = new PType();

                // Session["ptype"] receives the by-name lookup only for 牵牛星 accounts; for other
                // types it receives the PType created just above. Convert.ToInt32 rounds a decimal
                // to the nearest integer, with ties going to the even one, so a label of 0.95
                // becomes 1 and 0.4 becomes 0. An empty label makes Convert.ToDecimal throw.
                if (App.LoginAccountTtype == AccountTtype.牵牛星)
                {
                    // 折扣可带小数（如 0.95），先按 decimal 读入再转为整数
                    ptype = (PType)(BaseConvert.GetBaseByName(
                        e.ListItem[4], BaseType.PType, App.GetConStr(),
                        Convert.ToInt32(Convert.ToDecimal(this.LabelDiscount.Text)),
                        ref strError)
                        );
                }
                Session.Contents["ptype"] = ptype;
                // The price is read from the picked list item. It must be set before SetUnitByHH,
                // because useUnitTow uses TBPrice as the first unit's price.
                ProductCommonByHH.SetSalePrice2008ByCtr(TBPrice, e);

                // Units are rebuilt from the pick only for 牵牛星 accounts; other account types keep
                // whatever unit controls were already showing.
                if (App.LoginAccountTtype == AccountTtype.牵牛星)
                {
                    SetUnitByHH(e);
                }
                if (((MBConfig)App.LoginUser).HasPriceTrack)
                {
                    string strPtypeId = e.ListItem["TypeId"].ToString();
                    string strBtypeId = ((BaseObject)Session["btype"]).TypeId;
                    SetPriceTrack(strPtypeId, strBtypeId);
                }

                if (((MBConfig)App.LoginUser).HasDiscount)
                {
                    string strPtypeId = e.ListItem["TypeId"].ToString();
                    string strBtypeId = ((BaseObject)Session["btype"]).TypeId;
                    SaleDiscount(strPtypeId, strBtypeId);
                }
                break;
            default:
                break;
        }
        // A product pick returns to the body form to go on with the line; any other pick returns
        // to the header.
        if (((ObjectList)sender).ID != "PtypeList")
        {
            ActiveForm = FormHead;
        }
        else
        {
            ActiveForm = FormBody;
        }
    }

    /// <summary>
    /// Adds the line being edited on FormBody to ptypeDt or, when DisplayPtype has put the page
    /// into modify mode, replaces the row it loaded. GetDetails builds the row, and
    /// MobileTable.AddTotalInfo receives it with the append-or-replace flag and the row index. The
    /// list is then rebound and the body fields are cleared.
    /// </summary>
    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        if (!ValidateTableBody())
        {
            return;
        }

        int k = 0;

        // GetDetails must run while Modify and RowNow still describe the current edit, because it
        // numbers the row from them and stores the two-unit snapshot under that number.
        DataRow dr = GetDetails();

        if (HiddenVariables["Modify"].ToString() == "F")
        {
            k = ((DataTable)ptypeDt).Rows.Count;

            MobileTable.AddTotalInfo((DataTable)ptypeDt, dr, false, 0);
            PtypeLists.DataBind();
           


        }
        else
        {
            // RowNow holds the zero-based index of the row DisplayPtype loaded. Setting Modify
            // back to "F" makes the next add append again.
            k = Convert.ToInt32(HiddenVariables["RowNow"]);
            MobileTable.AddTotalInfo((DataTable)ptypeDt, dr, true, k);
            PtypeLists.DataBind();
            HiddenVariables["Modify"] = "F";
        }


        ClearPtype();
        // Recomputed after the add, so RowNow again points at the last product row, the one just
        // before the totals row.
        HiddenVariables["RowNow"] = (((DataTable)ptypeDt).Rows.Count - 2).ToString();
    }

    /// <summary>
    /// Loads the tapped line of PtypeLists back into the body fields and switches to modify mode,
    /// so that CommandAdd_Click will overwrite that row. In two-unit mode, the unit boxes and price
    /// list are restored from the snapshot stored for the line's No in ViewState["hsTable"].
    /// Session["ptype"] is looked up again by the line's full name.
    /// </summary>
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {
        ClearPtype();
        string strError = "";
        int k = PtypeLists.SelectedIndex;

        // The last item is the totals row; tapping it leaves only the cleared body fields, since
        // ClearPtype has already run.
        if (k == PtypeLists.Items.Count - 1)
        {
            return;
        }

        TBBar.Text = ((DataTable)ptypeDt).Rows[k]["EntryCode"].ToString();
        TBPtype.Text = ((DataTable)ptypeDt).Rows[k]["FullName"].ToString();
        TBPrice.Text = ((DataTable)ptypeDt).Rows[k]["recPrice"].ToString();
        TBQty.Text = ((DataTable)ptypeDt).Rows[k]["Qty"].ToString();
        TBDiscount.Text = ((DataTable)ptypeDt).Rows[k]["Discount"].ToString();
        TBTotal.Text = ((DataTable)ptypeDt).Rows[k]["Total"].ToString();

        HiddenVariables["RowNow"] = k.ToString();
        HiddenVariables["Modify"] = "T";

        // drpUnit is reduced to a single entry holding the line's saved unit, with value "1".
        MobileListItem _ddl = new MobileListItem();
        _ddl.Text = ((DataTable)ptypeDt).Rows[k]["unit"].ToString();
        _ddl.Value = "1";
        drpUnit.Items.Clear();
        drpUnit.Items.Add(_ddl);
        drpUnit.SelectedIndex = 0;
        if (((MBConfig)App.LoginUser).HasTwoUnits)
        {
            Hashtable hs;
            if (this.ViewState["hsTable"] == null)
            {
                hs = new Hashtable();
                this.ViewState["hsTable"] = hs;
            }
            else
            {
                hs = (Hashtable)this.ViewState["hsTable"];
            }
            // The snapshot is looked up by the row's No value, the key GetDetails used when it
            // stored it.
            GetUnitPrice ptnum = (GetUnitPrice)hs[((DataTable)ptypeDt).Rows[k]["No"]];
            SetUnitHH(ptnum);
            // Selects the price-list entry whose text equals the tapped item's unit, so lblUnit
            // starts from the unit the line was saved in; when unit names repeat, the last match
            // wins.
            for (int i = 0; i < this.SelectionListPrice.Items.Count; i++)
            {
                if (this.SelectionListPrice.Items[i].Text.ToString().Equals(e.ListItem["unit"].ToString()))
                {
                    SelectionListPrice.SelectedIndex = i;
                    this.lblUnit.Text = SelectionListPrice.Selection.Text;
                }
            }
            // In two-unit mode Qty was saved in the selected unit, so it goes back into txtNum,
            // which CmdNum_Click later splits into the unit boxes.
            txtNum.Text = ((System.Data.DataTable)this.ptypeDt).Rows[k]["Qty"].ToString();
        }
        // Re-reading the product by name makes a following CommandAdd_Click build the row from
        // this line's product rather than from the last one searched.
        Session.Contents["ptype"] = BaseConvert.GetBaseByName(((DataTable)ptypeDt).Rows[k]["FullName"].ToString(), BaseType.PType, App.GetConStr(), ref strError);

    }

    /// <summary>
    /// Deletes the row RowNow points at, then rebuilds ViewState["hsTable"] so the snapshot keys
    /// again match the line numbers.
    /// </summary>
    protected void CommandDel_Click(object sender, EventArgs e)
    {
        MobileTable.DelRowInfo((DataTable)ptypeDt, Convert.ToInt32(HiddenVariables["RowNow"]));
        if (this.ViewState["hsTable"] != null)
        {
            Hashtable hs = (Hashtable)this.ViewState["hsTable"];
            // Line numbers are one more than the row index, so row index 1 owns key "2". Keys must
            // be numeric text, because the loop below orders them with Convert.ToInt32.
            hs.Remove(Convert.ToString(Convert.ToInt32(HiddenVariables["RowNow"]) + 1));
            int i = 1;
            // The remaining entries get new keys 1, 2, 3… in the order of their old line numbers.
            Hashtable newhs = new Hashtable();
            // Example: with keys "1", "2", "3" and RowNow 1, key "2" is removed; then "1" stays
            // "1" and "3" becomes "2", matching the rows left after the deletion.
            foreach (DictionaryEntry item in hs.Cast<DictionaryEntry>().OrderBy(d => Convert.ToInt32(d.Key)))
            {
                if (hs.ContainsKey(item.Key.ToString()))
                {
                    GetUnitPrice temp = (GetUnitPrice)hs[item.Key.ToString()];
                    newhs.Add(Convert.ToString(i++), temp);
                }
            }
            this.ViewState["hsTable"] = newhs;

        }
        PtypeLists.DataBind();
        this.HiddenVariables["Modify"] = "F";
        // After a delete the page is back in add mode, with RowNow on the last product row.
        this.HiddenVariables["RowNow"] = (((DataTable)ptypeDt).Rows.Count - 2).ToString();

        ClearPtype();
    }

    protected void CommandClear_Click(object sender, EventArgs e)
    {
        ClearPtype();
    }

    /// <summary>
    /// Saves the order. The checks run in this order: header, Validates.IsValidBill, required
    /// fields, at least one product line, then CanSave against the Application["IsReg"] flag. The
    /// header and every product row are then copied into a Bill and a BillBody array and passed to
    /// BLLByHH2008.SaveOrder. On success Session is cleared and the user goes to Main.aspx.
    /// </summary>
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        //验证表头信息
        bool isValidateTable = ValidateTableHeader();
        if (!isValidateTable)
        {
            return;
        }
        //验证是否能保存单据
        bool isValidateBill = Validates.IsValidBill();
        // A true result from Validates.IsValidBill ends the handler without saving.
        if (isValidateBill)
        {
            return;
        }
        //验证必录项是否已录入
        string strError = VidateRequredData();
        if (strError != "")
        {
            Common.MessageBox(strError);
            return;
        }

        // PtypeLists is bound to ptypeDt, whose last row is the totals row, so fewer than two
        // items means no product line was added.
        if (PtypeLists.Items.Count < 2)
        {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }
        else
        {
            //处理日期
            TBDate.Text = BillOperation.DealWithDate(TBDate.Text);

            // When CanSave refuses, the registration message is shown and the user is sent to
            // Default.aspx; CanSave fills strMsg, but it is not displayed.
            string strMsg = "";
            //验证商品明细条数是否超标
            if (!CanSave(Convert.ToBoolean(Application["IsReg"]), ref strMsg))
            {
                Common.MessageBox("超过入单数量，请注册正版软件后再使用！");
                Common.Redirect("~/Default.aspx");
                return;
            }

            // The bill code is the one currently in TBCode, which OnLoad set at the start of this
            // request.
            Bill bill = new Bill();
            bill.BillName = "销售订单";
            bill.BillCode = TBCode.Text;
            // TBDate has just been passed through BillOperation.DealWithDate. DateTime.Parse
            // throws FormatException if the result does not parse, and the date is stored as
            // yyyy-MM-dd text.
            bill.BillDate = DateTime.Parse(TBDate.Text).ToString("yyyy-MM-dd");
            // The customer, employee and stock ids come from Session, and a missing entry makes
            // the TypeId read throw NullReferenceException. CheckE takes the logged-in user's
            // TypeId.
            bill.BtypeId = ((BaseObject)(BType)Session.Contents["btype"]).TypeId;
            bill.CheckE = ((Model.User)Session.Contents["CurUser"]).TypeId;
            bill.EtypeId = ((BaseObject)(EType)Session.Contents["etype"]).TypeId;
            bill.Explain = TBComment.Text;
            bill.KtypeId = ((BaseObject)(KType)Session.Contents["ktype"]).TypeId;
            bill.ReachDate = TBArriveDate.Text;
            // Bill totals are read from the last row of ptypeDt, the totals row, rather than
            // summed here.
            bill.TotalMoney = Convert.ToDecimal((((System.Data.DataTable)(ptypeDt)).Rows[((System.Data.DataTable)(ptypeDt)).Rows.Count - 1]["Total"]));
            bill.TotalQty = Convert.ToDecimal((((System.Data.DataTable)(ptypeDt)).Rows[((System.Data.DataTable)(ptypeDt)).Rows.Count - 1]["Qty"]));
            // There is one detail for each row except the totals row: 3 product lines plus totals
            // make 4 rows and an array of 3.
            Model.BillBody[] details = new Model.BillBody[((System.Data.DataTable)(ptypeDt)).Rows.Count - 1];
            int i;
            for (i = 0; i < ((System.Data.DataTable)(ptypeDt)).Rows.Count - 1; i++)
            {
                details[i] = new Model.BillBody();
                details[i].BillNumberID = bill.BillNumberId;
                details[i].ChvPTypeID = ((System.Data.DataTable)(ptypeDt)).Rows[i]["PTypeId"].ToString();
                details[i].Comment = "";
                details[i].Discount = Convert.ToDecimal((((System.Data.DataTable)(ptypeDt)).Rows[i]["Discount"]));
                details[i].Price = Convert.ToDecimal((((System.Data.DataTable)(ptypeDt)).Rows[i]["recPrice"]));
                details[i].Qty = Convert.ToDecimal((((System.Data.DataTable)(ptypeDt)).Rows[i]["Qty"]));
                details[i].ReachQty = 0;
                details[i].Total = Convert.ToDecimal((((System.Data.DataTable)(ptypeDt)).Rows[i]["Total"]));
                // Each flag says whether the line's saved unit name, after trimming, equals one of
                // the product's three unit names.
                bool unit = ((System.Data.DataTable)(ptypeDt)).Rows[i]["unit1"].ToString().Trim() == ((System.Data.DataTable)(ptypeDt)).Rows[i]["unit"].ToString().Trim();
                bool unit2 = ((System.Data.DataTable)(ptypeDt)).Rows[i]["unit2"].ToString().Trim() == ((System.Data.DataTable)(ptypeDt)).Rows[i]["unit"].ToString().Trim();
                bool unit3 = ((System.Data.DataTable)(ptypeDt)).Rows[i]["unit3"].ToString().Trim() == ((System.Data.DataTable)(ptypeDt)).Rows[i]["unit"].ToString().Trim();

                // IsUnitTow starts at 1, becomes 2 when the saved unit equals unit2 and 3 when it
                // equals unit3, with the later test winning. It returns to 1 only when the saved
                // unit equals all three names. Example: unit1 "piece", unit2 "box", unit3 "" and
                // unit "box" give 2. Without two-unit mode every line is sent as 1.
                if (((MBConfig)App.LoginUser).HasTwoUnits)
                {
                    int IsUnitTow = 1;
                    if (unit2)
                    {
                        IsUnitTow = 2;
                    }
                    if (unit3)
                    {
                        IsUnitTow = 3;
                    }
                    if (unit)
                    {
                        if (unit2)
                        {
                            if (unit3)
                            {
                                IsUnitTow = 1;
                            }
                        }
                    }
                    details[i].IsUnitTow = IsUnitTow;
                }
                else
                {
                    details[i].IsUnitTow = 1;
                }
                // A unit rate is copied only when its cell has text; an empty cell leaves whatever
                // value BillBody already holds.
                if (!string.IsNullOrEmpty(((System.Data.DataTable)(ptypeDt)).Rows[i]["UnitRate1"].ToString()))
                {
                    details[i].UnitRate1 = Convert.ToDecimal((((System.Data.DataTable)(ptypeDt)).Rows[i]["UnitRate1"]));
                }
                if (!string.IsNullOrEmpty(((System.Data.DataTable)(ptypeDt)).Rows[i]["UnitRate2"].ToString()))
                {
                    details[i].UnitRate2 = Convert.ToDecimal((((System.Data.DataTable)(ptypeDt)).Rows[i]["UnitRate2"]));
                }
            }

            // A failed save shows a message and leaves the page and Session unchanged.
            if (!BLLByHH2008.SaveOrder(bill, details))
            {
                Common.MessageBox("表体保存失败！");
                return;
            }
            Common.MessageBox("保存成功！");
            //清空Session
            Common.ClearSession(Session);
            Common.Redirect("../Main.aspx");
        }
    }

    /// <summary>
    /// Empties the detail table and passes a null row to MobileTable.AddTotalInfo before rebinding.
    /// Only the customer text box is blanked; Session["btype"] still holds the earlier customer.
    /// </summary>
    protected void ClearBill()
    {
        ((DataTable)ptypeDt).Clear();

        MobileTable.AddTotalInfo((DataTable)ptypeDt, null, false, 0);
        PtypeLists.DataBind();

        TBBtype.Text = "";
        TBComment.Text = "";
        ((TextBox)this.FindControl("TBCode")).Text = BillOperation.GetBillCode(App.GetConStr(), "销售订单", DateTime.Now, App.LoginAccountTtype);
    }

    /// <summary>
    /// Leaves the page without saving, and clears nothing in Session.
    /// </summary>
    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    /// <summary>
    /// Clears every control on FormBody and leaves modify mode, pointing RowNow at the last product
    /// row.
    /// </summary>
    private void ClearPtype()
    {
        Common.CtrContextClear(FormBody.Controls);
        // Rows.Count - 2 is the index of the row just before the totals row. Two product lines
        // plus totals make 3 rows and RowNow "1"; a table holding only the totals row gives "-1".
        HiddenVariables["RowNow"] = (((DataTable)ptypeDt).Rows.Count - 2).ToString();
        HiddenVariables["Modify"] = "F";
    }

    /// <summary>
    /// Replaces TBPrice with the customer's tracked sale price for this product when one is
    /// returned, and does nothing while HiddenVariables["vip"] holds a value. With HasPriceTrack
    /// off, GetPriceTrackBySale also reports through flag which unit the price belongs to. With it
    /// on, the price for unit code 1 is requested and flag stays 0.
    /// </summary>
    private void SetPriceTrack(string ptypeid, string btypeid)
    {
        if (HiddenVariables["vip"] == null)
        {
            int flag = 0;
            decimal price = 0;
            if (!((MBConfig)App.LoginUser).HasPriceTrack)
            {
                price = BLLByHH2008.GetPriceTrackBySale(btypeid, ptypeid, ref flag);
            }
            else
            {
                price = BLLByHH2008.GetPriceTrackBySale(btypeid, ptypeid, 1);
            }
            // Zero is taken as no tracked price, so the price from the product lookup stays.
            if (price != 0)
            {
                TBPrice.Text = NumberUtils.toRoundTrz(price, 4);
            }
            // flag is a one-based unit position: flag 2 writes the tracked price into price-list
            // item 1 and selects that item.
            if (flag != 0 && this.SelectionListPrice.Items.Count != 0)
            {
                this.SelectionListPrice.Items[flag - 1].Value = TBPrice.Text;
                SelectionListPrice.SelectedIndex = flag - 1;
            }
        }
    }

    /// <summary>
    /// Per-unit form used by CmdSetPrice_Click, where ucode is the selected price-list index plus
    /// one. The same VIP and nonzero rules apply, and the price list is not touched.
    /// </summary>
    private void SetPriceTrack(string ptypeid, string btypeid, int ucode)
    {
        if (HiddenVariables["vip"] == null)
        {
            decimal price = BLLByHH2008.GetPriceTrackBySale(btypeid, ptypeid, ucode);
            if (price != 0)
            {
                TBPrice.Text = NumberUtils.toRoundTrz(price, 4);
            }
        }
    }

    /// <summary>
    /// Replaces TBDiscount with the customer-specific sales discount for the product when it is
    /// nonzero, and does nothing while HiddenVariables["vip"] is set. Callers run it after
    /// SetPriceTrack, so the discount is settled last.
    /// </summary>
    private void SaleDiscount(string ptypeid, string btypeid)
    {
        if (HiddenVariables["vip"] == null)
        {
            decimal discount = BLLByHH2008.GetSalediscount(btypeid, ptypeid);
            if (discount != 0)
            {
                TBDiscount.Text = NumberUtils.toRoundTrz(discount, 4);
            }
        }
    }
    /// <summary>
    /// Per-unit form used by CmdSetPrice_Click, with ucode equal to the selected index plus one.
    /// </summary>
    private void SaleDiscount(string ptypeid, string btypeid, int ucode)
    {
        if (HiddenVariables["vip"] == null)
        {
            decimal discount = BLLByHH2008.GetSalediscount(btypeid, ptypeid, ucode);
            if (discount != 0)
            {
                TBDiscount.Text = NumberUtils.toRoundTrz(discount, 4);
            }
        }
    }

    /// <summary>
    /// Converts the three unit boxes into one quantity in the unit selected in SelectionListPrice.
    /// The boxes are first summed in the first unit as box1 + box2 × UnitRate1 + box3 × UnitRate2,
    /// and the sum is then divided by the selected unit's rate. Example with UnitRate1 12 and
    /// UnitRate2 144: boxes 5, 2 and 1 give 5 + 24 + 144 = 173, which stays 173 with item 0
    /// selected and becomes 173 / 12 ≈ 14.4167 with item 1. With no selection (index -1) the sum
    /// stays in the first unit.
    /// </summary>
    private decimal GetUnitNum()
    {
        decimal Sum = 0;
        // Blank boxes are skipped, so they count as zero; other non-numeric text makes
        // decimal.Parse throw FormatException.
        if (!string.IsNullOrEmpty(txtUnit1.Text.Trim()))
        {
            decimal intUnit1 = decimal.Parse(this.txtUnit1.Text);
            Sum += intUnit1;
        }
        if (!string.IsNullOrEmpty(txtUnit2.Text.Trim()))
        {
            decimal intSum2 = ((PType)Session.Contents["ptype"]).UnitRate1 * decimal.Parse(txtUnit2.Text);
            Sum += intSum2;
        }
        if (!string.IsNullOrEmpty(txtUnit3.Text.Trim()))
        {
            decimal intSun3 = ((PType)Session.Contents["ptype"]).UnitRate2 * decimal.Parse(txtUnit3.Text);
            Sum += intSun3;
        }
        // A zero rate for the selected unit makes the division throw DivideByZeroException.
        switch (SelectionListPrice.SelectedIndex)
        {
            case 0:
                Sum = NumberUtils.RoundTrz(Sum, 4);
                break;
            case 1:
                Sum = NumberUtils.RoundTrz(Sum / ((PType)Session.Contents["ptype"]).UnitRate1, 4);
                break;
            case 2:
                Sum = NumberUtils.RoundTrz(Sum / ((PType)Session.Contents["ptype"]).UnitRate2, 4);
                break;
            default:
                break;
        }
        return Sum;
    }
    /// <summary>
    /// Does the same quantity calculation as GetUnitNum(), and also fills a GetUnitPrice snapshot
    /// with the count typed in each box, the three unit labels and the prices of the first three
    /// price-list items. The counts for boxes 2 and 3 are stored as typed, not multiplied by their
    /// rates. GetDetails stores the snapshot in ViewState["hsTable"] so DisplayPtype can rebuild
    /// the unit boxes and price list through SetUnitHH.
    /// </summary>
    private void GetUnitNum(DataRow dr, out GetUnitPrice ptype, out decimal decSum)
    {
        ptype = new GetUnitPrice();
        decSum = 0;
        if (!string.IsNullOrEmpty(txtUnit1.Text.Trim()))
        {
            decimal intUnit1 = decimal.Parse(this.txtUnit1.Text);
            ptype.IntUnit1 = intUnit1;
            ((UnitNum)ptype).Unit1 = this.lblUnit1.Text;
            decSum = decSum + intUnit1;
        }

        if (!string.IsNullOrEmpty(txtUnit2.Text.Trim()))
        {
            decimal intSum2 = ((PType)Session.Contents["ptype"]).UnitRate1 * decimal.Parse(txtUnit2.Text);
            ptype.IntUnit2 = decimal.Parse(this.txtUnit2.Text);
            ((UnitNum)ptype).Unit2 = this.lblUnit2.Text;
            decSum = decSum + intSum2;
        }

        if (!string.IsNullOrEmpty(txtUnit3.Text.Trim()))
        {
            decimal intSun3 = ((PType)Session.Contents["ptype"]).UnitRate2 * decimal.Parse(txtUnit3.Text);
            ptype.IntUnit3 = decimal.Parse(this.txtUnit3.Text);
            ((UnitNum)ptype).Unit3 = this.lblUnit3.Text;
            decSum = decSum + intSun3;
        }
        switch (SelectionListPrice.SelectedIndex)
        {
            case 0:
                decSum = NumberUtils.RoundTrz(decSum, 4);
                break;
            case 1:
                decSum = NumberUtils.RoundTrz(decSum / ((PType)Session.Contents["ptype"]).UnitRate1, 4);
                break;
            case 2:
                decSum = NumberUtils.RoundTrz(decSum / ((PType)Session.Contents["ptype"]).UnitRate2, 4);
                break;
            default:
                break;
        }
        // Prices are taken from the price-list item values in list order, so Price1 is whatever
        // item 0 holds; an item that does not exist leaves its price unset.
        if (this.SelectionListPrice.Items.Count > 0)
        {
            ptype.Price1 = NumberUtils.RoundTrz(this.SelectionListPrice.Items[0].Value, 4);
        }
        if (this.SelectionListPrice.Items.Count > 1)
        {
            ptype.Price2 = NumberUtils.RoundTrz(this.SelectionListPrice.Items[1].Value, 4);
        }
        if (this.SelectionListPrice.Items.Count > 2)
        {
            ptype.Price3 = NumberUtils.RoundTrz(this.SelectionListPrice.Items[2].Value, 4);
        }
        ((UnitNum)ptype).Unit1 = this.lblUnit1.Text;
        ((UnitNum)ptype).Unit2 = this.lblUnit2.Text;
        ((UnitNum)ptype).Unit3 = this.lblUnit3.Text;
    }
    /// <summary>
    /// For each box that has text, records the unit name from the row and that unit's size in
    /// first-unit terms instead of the typed count: 1 for the first unit, and the row's UnitRate1
    /// and UnitRate2 for the other two.
    /// </summary>
    private void GetUnitNum(DataRow dr, out GetUnitPrice ptype)
    {
        ptype = new GetUnitPrice();
        if (!string.IsNullOrEmpty(txtUnit1.Text.Trim()))
        {
            // txtUnit1 is still parsed, so non-numeric text there throws FormatException, even
            // though the stored value is 1.
            decimal intUnit1 = decimal.Parse(this.txtUnit1.Text);
            ptype.IntUnit1 = 1;
            ((UnitNum)ptype).Unit1 = dr["Unit1"].ToString();
        }

        if (!string.IsNullOrEmpty(txtUnit2.Text.Trim()))
        {
            ptype.IntUnit2 = NumberUtils.toDecimalEZero(dr["UnitRate1"].ToString());
            ((UnitNum)ptype).Unit2 = dr["Unit2"].ToString();

        }

        if (!string.IsNullOrEmpty(txtUnit3.Text.Trim()))
        {
            ptype.IntUnit3 = NumberUtils.toDecimalEZero(dr["UnitRate2"].ToString());
            ((UnitNum)ptype).Unit3 = dr["Unit3"].ToString();

        }

    }
    /// <summary>
    /// Resets drpUnit to the first unit of the found product and, in two-unit mode, rebuilds the
    /// unit boxes and price list. The unit name is read from the member dt and everything else from
    /// Dtemp; every caller passes dt, so both come from the same first row.
    /// </summary>
    private void SetUnitByHH(System.Data.DataTable Dtemp)
    {
        this.drpUnit.Items.Clear();
        System.Web.UI.MobileControls.MobileListItem _ddl = new System.Web.UI.MobileControls.MobileListItem();
        _ddl.Text = dt.Rows[0]["unit1"].ToString();
        _ddl.Value = "1";
        this.drpUnit.Items.Add(_ddl);
        if (((MBConfig)App.LoginUser).HasTwoUnits)
        {
            useUnitTow(Dtemp);
        }
    }

    /// <summary>
    /// Counterpart for a list pick: two-unit mode rebuilds the unit boxes and price list from the
    /// picked item, and otherwise drpUnit gets the item's single unit.
    /// </summary>
    private void SetUnitByHH(ObjectListSelectEventArgs e)
    {
        if (((MBConfig)App.LoginUser).HasTwoUnits)
        {
            useUnitTow(e);
        }
        else
        {
            useUnitOne(e);
        }
    }
    /// <summary>
    /// Restores the unit boxes and price list from a snapshot saved by GetDetails. All six label
    /// and box controls are first made visible, and each pair whose unit name is empty is then
    /// hidden again. Each unit that is present adds a price-list entry carrying its saved price.
    /// </summary>
    private void SetUnitHH(GetUnitPrice punum)
    {
        this.lblUnit1.Visible = true;
        this.txtUnit1.Visible = true;
        this.lblUnit2.Visible = true;
        this.txtUnit2.Visible = true;
        this.lblUnit3.Visible = true;
        this.txtUnit3.Visible = true;
        SelectionListPrice.Items.Clear();
        if (!string.IsNullOrEmpty(((UnitNum)punum).Unit1))
        {
            lblUnit1.Text = ((UnitNum)punum).Unit1;
            this.txtUnit1.Text = (punum.IntUnit1).ToString();
            System.Web.UI.MobileControls.MobileListItem _ddl = new System.Web.UI.MobileControls.MobileListItem();
            _ddl.Text = ((UnitNum)punum).Unit1;
            _ddl.Value = punum.Price1.ToString();
            SelectionListPrice.Items.Add(_ddl);
        }
        else
        {
            this.lblUnit1.Visible = false;
            this.txtUnit1.Visible = false;
        }
        if (!string.IsNullOrEmpty(((UnitNum)punum).Unit2))
        {
            lblUnit2.Text = ((UnitNum)punum).Unit2;
            this.txtUnit2.Text = (punum.IntUnit2).ToString();
            System.Web.UI.MobileControls.MobileListItem _ddl = new System.Web.UI.MobileControls.MobileListItem();
            _ddl.Text = ((UnitNum)punum).Unit2;
            _ddl.Value = NumberUtils.toRoundTrz(punum.Price2, 4);
            SelectionListPrice.Items.Add(_ddl);
        }
        else
        {
            this.lblUnit2.Visible = false;
            this.txtUnit2.Visible = false;
        }
        if (!string.IsNullOrEmpty(((UnitNum)punum).Unit3))
        {
            lblUnit3.Text = ((UnitNum)punum).Unit3;
            this.txtUnit3.Text = (punum.IntUnit3).ToString();
            System.Web.UI.MobileControls.MobileListItem _ddl = new System.Web.UI.MobileControls.MobileListItem();
            _ddl.Text = ((UnitNum)punum).Unit3;
            _ddl.Value = NumberUtils.toRoundTrz(punum.Price3, 4);
            SelectionListPrice.Items.Add(_ddl);
        }
        else
        {
            this.lblUnit3.Visible = false;
            this.txtUnit3.Visible = false;
        }
    }

    /// <summary>
    /// drpUnit is replaced by a single entry with the picked item's unit and value "1".
    /// </summary>
    private void useUnitOne(ObjectListSelectEventArgs e)
    {
        this.drpUnit.Items.Clear();
        System.Web.UI.MobileControls.MobileListItem _ddl = new System.Web.UI.MobileControls.MobileListItem();
        _ddl.Text = e.ListItem["unit"].ToString();
        _ddl.Value = "1";
        this.drpUnit.Items.Add(_ddl);
    }

    /// <summary>
    /// Sets up three-unit entry for a picked product. It clears the boxes, shows a label and box
    /// for each unit name that is present, and fills SelectionListPrice with one entry per unit.
    /// The first unit's price is TBPrice, as the caller has already set it. The second and third
    /// prices are preprice1 times UnitRate1 and UnitRate2; for example, preprice1 10 and UnitRate1
    /// 12 give 120. lblUnit starts on the first unit and the list on item 0.
    /// </summary>
    private void useUnitTow(ObjectListSelectEventArgs e)
    {

        txtUnit1.Text = string.Empty;
        txtUnit2.Text = string.Empty;
        txtUnit3.Text = string.Empty;

        string unit1 = e.ListItem["unit1"].ToString();
        string unit2 = e.ListItem["unit2"].ToString();
        string unit3 = e.ListItem["unit3"].ToString();
        lblUnit.Text = unit1;
        this.SelectionListPrice.Items.Clear();
        if (!string.IsNullOrEmpty(unit1))
        {
            lblUnit1.Text = unit1;
            System.Web.UI.MobileControls.MobileListItem _ddl = new System.Web.UI.MobileControls.MobileListItem();
            _ddl.Text = unit1;
            _ddl.Value = TBPrice.Text;
            this.SelectionListPrice.Items.Add(_ddl);
        }
        this.lblUnit1.Visible = !string.IsNullOrEmpty(unit1);
        this.txtUnit1.Visible = !string.IsNullOrEmpty(unit1);
        if (!string.IsNullOrEmpty(unit2))
        {
            lblUnit2.Text = unit2;
            System.Web.UI.MobileControls.MobileListItem _ddl = new System.Web.UI.MobileControls.MobileListItem();
            _ddl.Text = unit2;
            // decimal.Parse throws if preprice1 or the rate is empty or non-numeric, so a product
            // with a second unit needs both values.
            _ddl.Value = NumberUtils.toRoundTrz(decimal.Parse(e.ListItem["preprice1"].ToString()) * decimal.Parse(e.ListItem["UnitRate1"].ToString()), 4);
            this.SelectionListPrice.Items.Add(_ddl);
        }
        this.lblUnit2.Visible = !string.IsNullOrEmpty(unit2);
        this.txtUnit2.Visible = !string.IsNullOrEmpty(unit2);
        if (!string.IsNullOrEmpty(unit3))
        {
            lblUnit3.Text = unit3;
            System.Web.UI.MobileControls.MobileListItem _ddl = new System.Web.UI.MobileControls.MobileListItem();
            _ddl.Text = unit3;
            _ddl.Value = NumberUtils.toRoundTrz(decimal.Parse(e.ListItem["preprice1"].ToString()) * decimal.Parse(e.ListItem["UnitRate2"].ToString()), 4);
            this.SelectionListPrice.Items.Add(_ddl);
        }
        this.SelectionListPrice.SelectedIndex = 0;
        this.lblUnit3.Visible = !string.IsNullOrEmpty(unit3);
        this.txtUnit3.Visible = !string.IsNullOrEmpty(unit3);
        // When there are no unit names at all, the first box is still shown so a quantity can be
        // entered.
        if (string.IsNullOrEmpty(unit1) && string.IsNullOrEmpty(unit2) && string.IsNullOrEmpty(unit3))
        {
            this.lblUnit1.Visible = true;
            this.txtUnit1.Visible = true;
        }
    }

    /// <summary>
    /// Does the same setup from the first row of a search result table instead of from a list pick.
    /// </summary>
    private void useUnitTow(System.Data.DataTable dtemp)
    {

        txtUnit1.Text = string.Empty;
        txtUnit2.Text = string.Empty;
        txtUnit3.Text = string.Empty;
        string unit1 = dtemp.Rows[0]["unit1"].ToString();
        string unit2 = dtemp.Rows[0]["unit2"].ToString();
        string unit3 = dtemp.Rows[0]["unit3"].ToString();
        lblUnit.Text = unit1;
        this.SelectionListPrice.Items.Clear();
        if (!string.IsNullOrEmpty(unit1))
        {
            lblUnit1.Text = unit1;
            System.Web.UI.MobileControls.MobileListItem _ddl = new System.Web.UI.MobileControls.MobileListItem();
            _ddl.Text = unit1;
            _ddl.Value = TBPrice.Text;
            this.SelectionListPrice.Items.Add(_ddl);
        }
        this.lblUnit1.Visible = !string.IsNullOrEmpty(unit1);
        this.txtUnit1.Visible = !string.IsNullOrEmpty(unit1);
        if (!string.IsNullOrEmpty(unit2))
        {
            lblUnit2.Text = unit2;
            System.Web.UI.MobileControls.MobileListItem _ddl = new System.Web.UI.MobileControls.MobileListItem();
            _ddl.Text = unit2;
            _ddl.Value = NumberUtils.toRoundTrz(decimal.Parse(dtemp.Rows[0]["preprice1"].ToString()) * decimal.Parse(dtemp.Rows[0]["UnitRate1"].ToString()), 4);
            this.SelectionListPrice.Items.Add(_ddl);
        }
        this.lblUnit2.Visible = !string.IsNullOrEmpty(unit2);
        this.txtUnit2.Visible = !string.IsNullOrEmpty(unit2);
        if (!string.IsNullOrEmpty(unit3))
        {
            lblUnit3.Text = unit3;
            System.Web.UI.MobileControls.MobileListItem _ddl = new System.Web.UI.MobileControls.MobileListItem();
            _ddl.Text = unit3;
            _ddl.Value = NumberUtils.toRoundTrz(decimal.Parse(dtemp.Rows[0]["preprice1"].ToString()) * decimal.Parse(dtemp.Rows[0]["UnitRate2"].ToString()), 4);
            this.SelectionListPrice.Items.Add(_ddl);
        }
        if (string.IsNullOrEmpty(unit1) && string.IsNullOrEmpty(unit2) && string.IsNullOrEmpty(unit3))
        {
            this.lblUnit1.Visible = true;
            this.txtUnit1.Visible = true;
        }
        this.SelectionListPrice.SelectedIndex = 0;
        this.lblUnit3.Visible = !string.IsNullOrEmpty(unit3);
        this.txtUnit3.Visible = !string.IsNullOrEmpty(unit3);
    }

    protected void cmdPrice_Click(object sender, EventArgs e)
    {
        ActiveForm = FormSetPrice;
    }
    /// <summary>
    /// Applies the unit price chosen on FormSetPrice. TBPrice and lblUnit take the selected entry,
    /// then the tracked price and discount for that unit (unit code = index + 1) may replace them,
    /// and the line total is recomputed. Session["ptype"] and Session["btype"] must be set, because
    /// their TypeId is read first. With nothing selected, the handler only returns to FormBody.
    /// </summary>
    protected void CmdSetPrice_Click(object sender, EventArgs e)
    {
        if (SelectionListPrice.Selection != null)
        {
            TBPrice.Text = SelectionListPrice.Selection.Value;
            this.lblUnit.Text = SelectionListPrice.Selection.Text;
            string ptypeId = ((BaseObject)Session["ptype"]).TypeId;
            string btypeId = ((BaseObject)Session["btype"]).TypeId;

            if (((MBConfig)App.LoginUser).HasPriceTrack)
            {
                SetPriceTrack(ptypeId, btypeId, SelectionListPrice.SelectedIndex + 1);
            }

            if (((MBConfig)App.LoginUser).HasDiscount)
            {
                SaleDiscount(ptypeId, btypeId, SelectionListPrice.SelectedIndex + 1);
            }

            // An empty or "0" quantity takes the converted quantity in txtNum, as filled by
            // CmdSetNum_Click.
            if (string.IsNullOrEmpty(TBQty.Text.Trim()) || TBQty.Text == "0")
            {
                TBQty.Text = txtNum.Text;
            }
            if (!string.IsNullOrEmpty(TBQty.Text.Trim()))
            {
                // The total is price × quantity × discount passed through DataFormat.GetTotal; for
                // example, price 120, quantity 3 and discount 0.9 give 324. An empty TBPrice or
                // TBDiscount makes Convert.ToDecimal throw FormatException.
                TBTotal.Text =
                    DataFormat.GetTotal(
                    Convert.ToDecimal(TBPrice.Text) * (Convert.ToDecimal(TBQty.Text) * Convert.ToDecimal(TBDiscount.Text))).
                    ToString();
            }
        }
        ActiveForm = FormBody;
    }
    /// <summary>
    /// Before the quantity form is shown, jsNumber splits the current txtNum into the unit boxes,
    /// so the boxes start from the existing amount.
    /// </summary>
    protected void CmdNum_Click(object sender, EventArgs e)
    {
        ActiveForm = FormSetNum;
        jsNumber();
    }
    /// <summary>
    /// Combines the unit boxes back into one quantity in the selected unit and stores it in txtNum,
    /// where GetDetails and CmdSetPrice_Click read it.
    /// </summary>
    protected void CmdSetNum_Click(object sender, EventArgs e)
    {
        this.txtNum.Text = NumberUtils.toRoundTrz(GetUnitNum(), 4);
        ActiveForm = FormBody;
    }

    /// <summary>
    /// Builds, but does not add, the detail row for the line on FormBody from Session["ptype"] and
    /// the body fields; CommandAdd_Click inserts it. Session["ptype"] must hold a product, or the
    /// member reads throw. The unit defaults to the product's first unit. In two-unit mode the unit
    /// becomes the selected price-list unit, Qty comes from txtNum, and a unit snapshot is stored
    /// under the row's No.
    /// </summary>
    private DataRow GetDetails()
    {
        DataRow dr = ((DataTable)ptypeDt).NewRow();
        dr["PTypeId"] = ((BaseObject)(PType)Session.Contents["ptype"]).TypeId;
        dr["UserCode"] = ((BaseObject)(PType)Session.Contents["ptype"]).UserCode;
        dr["FullName"] = ((BaseObject)(PType)Session.Contents["ptype"]).FullName;
        dr["recPrice"] = TBPrice.Text;
        dr["Qty"] = TBQty.Text;
        dr["Discount"] = TBDiscount.Text; ;
        dr["EntryCode"] = TBBar.Text;
        dr["unit"] = ((BaseObject)(PType)Session.Contents["ptype"]).Unit1;
        dr["unit1"] = ((BaseObject)(PType)Session.Contents["ptype"]).Unit1;
        dr["unit2"] = ((BaseObject)(PType)Session.Contents["ptype"]).Unit2;
        dr["unit3"] = ((BaseObject)(PType)Session.Contents["ptype"]).Unit3;
        dr["UnitRate1"] = ((BaseObject)(PType)Session.Contents["ptype"]).UnitRate1;
        dr["UnitRate2"] = ((BaseObject)(PType)Session.Contents["ptype"]).UnitRate2;
        // No is the one-based line number. When adding, Rows.Count already counts the totals row,
        // so 2 product lines plus totals give the new line No 3. When editing, No is RowNow + 1.
        if (HiddenVariables["Modify"].ToString() == "F")
        {
            dr["No"] = ((DataTable)ptypeDt).Rows.Count;
        }
        else
        {
            dr["No"] = Convert.ToInt32(HiddenVariables["RowNow"]) + 1;
        }
        if (((MBConfig)App.LoginUser).HasTwoUnits)
        {
            if (SelectionListPrice.Selection != null)
            {
                dr["unit"] = SelectionListPrice.Selection.Text;
            }

            Hashtable hs;
            if (this.ViewState["hsTable"] == null)
            {
                hs = new Hashtable();
                this.ViewState["hsTable"] = hs;
            }
            else
            {
                hs = (Hashtable)this.ViewState["hsTable"];
            }
            GetUnitPrice ptnum;
            decimal sum;
            GetUnitNum(dr, out ptnum, out sum);
            // Qty is taken from txtNum rounded to 4 places, not from the sum GetUnitNum just
            // computed; txtNum holds what CmdSetNum_Click derived from the same boxes.
            sum = decimal.Round(decimal.Parse(txtNum.Text), 4);
            dr["Qty"] = sum;
            // decimal.Round uses banker's rounding: 14.4167 × 120 × 1 = 1730.004 rounds to
            // 1730.00, and a product of 2.345 rounds to 2.34.
            dr["Total"] = decimal.Round((sum) * decimal.Parse(TBPrice.Text) * Convert.ToDecimal(TBDiscount.Text), 2);

            // The snapshot for this line number is replaced when editing and added when new, so
            // each line keeps one entry.
            if (hs[dr["No"]] != null)
            {
                hs[dr["No"]] = ptnum;
            }
            else
            {
                hs.Add(dr["No"], ptnum);
            }

        }
        else
        {
            // Single-unit lines use TBQty directly, and the total gets the same two-place banker's
            // rounding.
            dr["Total"] = decimal.Round((decimal.Parse(TBQty.Text)) * decimal.Parse(TBPrice.Text) * Convert.ToDecimal(TBDiscount.Text), 2);
        }

        return dr;
    }
    /// <summary>
    /// Splits txtNum, which is in the unit shown by lblUnit, into the three unit boxes, from the
    /// largest unit down. The amount is first turned into a first-unit count using the rate of
    /// lblUnit's unit. Box 3 then gets toCutZero of amount / UnitRate2, and the remainder modulo
    /// UnitRate2 moves on; box 2 gets amount / UnitRate1 with the remainder modulo UnitRate1; box 1
    /// gets what is left. Example with rates 12 and 144 and txtNum 173 in the first unit: the
    /// remainders are 29 after UnitRate2 and 5 after UnitRate1, so box 1 shows 5.
    /// </summary>
    private void jsNumber()
    {
        // An empty txtNum is treated as 0, so decimal.Parse below does not fail.
        if (string.IsNullOrEmpty(txtNum.Text.Trim()))
        {
            txtNum.Text = "0";
        }
        decimal intUnitRate = 1;
        // lblUnit is matched against the price-list item texts. If none match, the rate stays 1
        // and txtNum is taken as a first-unit count; if items 1 and 2 share a name, item 2's rate
        // wins.
        if (this.SelectionListPrice.Items.Count > 1 && this.lblUnit.Text.Equals(this.SelectionListPrice.Items[1].Text))
        {
            intUnitRate = ((BaseObject)Session["ptype"]).UnitRate1;
        }
        if (SelectionListPrice.Items.Count > 2 && this.lblUnit.Text.Equals(this.SelectionListPrice.Items[2].Text))
        {
            intUnitRate = ((BaseObject)Session["ptype"]).UnitRate2;
        }
        decimal strSum = decimal.Parse(txtNum.Text) * intUnitRate;
        // Boxes 3 and 2 are filled only when the list has that many units, and a zero rate makes
        // the division or modulo throw DivideByZeroException.
        if (SelectionListPrice.Items.Count > 2)
        {
            this.txtUnit3.Text = NumberUtils.toCutZero(strSum / ((BaseObject)Session["ptype"]).UnitRate2);
            strSum = strSum % ((BaseObject)Session["ptype"]).UnitRate2;
        }
        if (SelectionListPrice.Items.Count > 1)
        {
            this.txtUnit2.Text = NumberUtils.toCutZero(strSum / ((BaseObject)Session["ptype"]).UnitRate1);
            strSum = strSum % ((BaseObject)Session["ptype"]).UnitRate1;
        }
        if (SelectionListPrice.Items.Count > 0)
        {
            this.txtUnit1.Text = NumberUtils.toRoundTrz(strSum / 1, 4);
            strSum = strSum % 1;
        }
    }
}
