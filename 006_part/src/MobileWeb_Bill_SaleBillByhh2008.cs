/*
 * Runs a mobile sales-bill entry page that switches the active form between a header form,
 * calendar and lookup-list forms, a body form for product lines, and forms for picking a unit
 * price and typing quantities per unit. A lookup puts its result rows into dt. A single match
 * fills the text box and stores a base object in Session under etype, btype, ktype or ptype.
 * Several matches open a list form instead, and BaseSelEd does the same filling when the user
 * picks one. Product lines build up in ptypeDt, whose last row is a totals row. HiddenVariables
 * RowNow and Modify decide whether a line is appended or replaced, and ViewState hsTable keeps
 * each line's per-unit breakdown under its row number. CommandConfirm_Click checks everything,
 * turns every row except the totals row into a BillBody, and saves them with a Bill header through
 * BLLByHH2008.SaveBill.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Linq;
using System.Web.UI.MobileControls;

using Model;
using MobileClassLibrary;

/// <summary>
/// Implements IRequiresSessionState so the handlers can read and write Session, which carries the
/// chosen base objects (btype, ktype, etype, ptype) and CurUser from one postback to the next.
/// </summary>
public class MobileWeb_Bill_SaleBillByhh2008 : GoodsBill, System.Web.SessionState.IRequiresSessionState {
    private const int digits = 2;

    protected global::System.Web.UI.MobileControls.Label Label16;
    
    protected global::System.Web.UI.MobileControls.Command Commandhead;
    
    protected global::System.Web.UI.MobileControls.Label Label2;
    
    protected global::System.Web.UI.MobileControls.Command Commandbody;
    
    protected global::System.Web.UI.MobileControls.Label Label6;
    
    /// <summary>
    /// Bill date text. SetPtypeCondition parses it with Convert.ToDateTime, and
    /// CommandConfirm_Click normalizes it with BillOperation.DealWithDate before parsing it again,
    /// so a text that can't be parsed makes those steps throw FormatException.
    /// </summary>
    protected global::System.Web.UI.MobileControls.TextBox TBDate;
    
    protected global::System.Web.UI.MobileControls.Command CommandDate;
    
    protected global::System.Web.UI.MobileControls.Label Label5;
    
    /// <summary>
    /// Copied unchanged into Bill.BillCode on confirm; ClearBill refills it from
    /// BillOperation.GetBillCode.
    /// </summary>
    protected global::System.Web.UI.MobileControls.TextBox TBCode;
    
    protected global::System.Web.UI.MobileControls.Label Label4;
    
    protected global::System.Web.UI.MobileControls.TextBox TBE;
    
    protected global::System.Web.UI.MobileControls.Command CommandE;
    
    protected global::System.Web.UI.MobileControls.Label Label3;
    
    protected global::System.Web.UI.MobileControls.TextBox TBBtype;
    
    protected global::System.Web.UI.MobileControls.Command CommandBtype;
    
    protected global::System.Web.UI.MobileControls.Label Labeldate;
    
    protected global::System.Web.UI.MobileControls.TextBox TBArriveDate;
    
    protected global::System.Web.UI.MobileControls.Command CommandArrive;
    
    protected global::System.Web.UI.MobileControls.Label Label7;
    
    protected global::System.Web.UI.MobileControls.TextBox TBStock;
    
    protected global::System.Web.UI.MobileControls.Command CommandK;
    
    protected global::System.Web.UI.MobileControls.Label Labelvip;
    
    /// <summary>
    /// VIP card text, passed into the product lookup as vipCardCode. ConvertFormbody empties it
    /// when HiddenVariables has no vip entry.
    /// </summary>
    protected global::System.Web.UI.MobileControls.TextBox TBVip;
    
    protected global::System.Web.UI.MobileControls.Command CommandVip;
    
    protected global::System.Web.UI.MobileControls.Label Label9;
    
    protected global::System.Web.UI.MobileControls.TextBox TBComment;
    
    protected global::System.Web.UI.MobileControls.Command Command4;
    
    /// <summary>
    /// Shows the chosen btype's Discount after CutZero formatting. The VIP pricing branches copy it
    /// into TBDiscount as the line's default discount.
    /// </summary>
    protected global::System.Web.UI.MobileControls.Label LabelDiscount;
    
    protected global::System.Web.UI.MobileControls.Panel Panel1;
    
    protected global::System.Web.UI.MobileControls.Form FormHead;
    
    protected global::System.Web.UI.MobileControls.Calendar Calendar2;
    
    protected global::System.Web.UI.MobileControls.Form FormArrDate;
    
    protected global::System.Web.UI.MobileControls.ObjectList BtypeList;
    
    protected global::System.Web.UI.MobileControls.Command Command8;
    
    protected global::System.Web.UI.MobileControls.Form FormBtype;
    
    protected global::System.Web.UI.MobileControls.Form FormTemple;
    
    /// <summary>
    /// Lookup result list for products. CommandEntryCode_Click rebinds its seventh field to the
    /// factqty column, and BaseSelEd reads its selected item by column name.
    /// </summary>
    protected global::System.Web.UI.MobileControls.ObjectList PtypeList;
    
    protected global::System.Web.UI.MobileControls.Command Command5;
    
    protected global::System.Web.UI.MobileControls.Form FormPtype;
    
    protected global::System.Web.UI.MobileControls.ObjectList StockList;
    
    protected global::System.Web.UI.MobileControls.Command Command6;
    
    protected global::System.Web.UI.MobileControls.Form FormStock;
    
    protected global::System.Web.UI.MobileControls.ObjectList EList;
    
    protected global::System.Web.UI.MobileControls.Command Command7;
    
    protected global::System.Web.UI.MobileControls.Form FormE;
    
    protected global::System.Web.UI.MobileControls.Calendar Calendar1;
    
    protected global::System.Web.UI.MobileControls.Form FormDate;
    
    protected global::System.Web.UI.MobileControls.Command Commandhead1;
    
    protected global::System.Web.UI.MobileControls.Label Label15;
    
    protected global::System.Web.UI.MobileControls.Command Commandbody1;
    
    protected global::System.Web.UI.MobileControls.Label band;
    
    protected global::System.Web.UI.MobileControls.TextBox TBBar;
    
    protected global::System.Web.UI.MobileControls.Command CommandEntryCode;
    
    protected global::System.Web.UI.MobileControls.Label Label10;
    
    protected global::System.Web.UI.MobileControls.TextBox TBPtype;
    
    protected global::System.Web.UI.MobileControls.Command CommandP;
    
    protected global::System.Web.UI.MobileControls.Label Label1;
    
    /// <summary>
    /// Unit list that the handlers always refill with a single item whose value is "1" and whose
    /// text is the product's first unit or the unit stored on the line.
    /// </summary>
    protected global::System.Web.UI.MobileControls.SelectionList drpUnit;
    
    protected global::System.Web.UI.MobileControls.Label Label11;
    
    protected global::System.Web.UI.MobileControls.TextBox TBQty;
    
    protected global::System.Web.UI.MobileControls.Panel PanelUnitL;
    
    protected global::System.Web.UI.MobileControls.Label Label19;
    
    protected global::System.Web.UI.MobileControls.Label lblUnit;
    
    protected global::System.Web.UI.MobileControls.Command cmdPriceForm;
    
    protected global::System.Web.UI.MobileControls.Label Label18;
    
    /// <summary>
    /// Quantity in the unit named by lblUnit. CmdSetNum_Click fills it from the per-unit boxes,
    /// jsNumber splits it back into them, and with HasTwoUnits GetDetails takes the line quantity
    /// from here and not from TBQty.
    /// </summary>
    protected global::System.Web.UI.MobileControls.TextBox txtNum;
    
    protected global::System.Web.UI.MobileControls.Command CmdNum;
    
    protected global::System.Web.UI.MobileControls.Panel PanelUnitD;
    
    protected global::System.Web.UI.MobileControls.Label Label12;
    
    protected global::System.Web.UI.MobileControls.TextBox TBPrice;
    
    protected global::System.Web.UI.MobileControls.Label Label13;
    
    protected global::System.Web.UI.MobileControls.TextBox TBDiscount;
    
    protected global::System.Web.UI.MobileControls.Label Label14;
    
    protected global::System.Web.UI.MobileControls.TextBox TBTotal;
    
    protected global::System.Web.UI.MobileControls.Command CommandAdd;
    
    protected global::System.Web.UI.MobileControls.Command CommandClear;
    
    protected global::System.Web.UI.MobileControls.Command CommandDel;
    
    protected global::System.Web.UI.MobileControls.Label LError;
    
    protected global::System.Web.UI.MobileControls.Label LabelIndex;
    
    protected global::System.Web.UI.MobileControls.Panel Panel2;
    
    /// <summary>
    /// Shows ptypeDt. Its last item is the totals row, so fewer than two items means no product
    /// line has been entered yet.
    /// </summary>
    protected global::System.Web.UI.MobileControls.ObjectList PtypeLists;
    
    protected global::System.Web.UI.MobileControls.Panel Panel4;
    
    protected global::System.Web.UI.MobileControls.Command CommandConfirm;
    
    protected global::System.Web.UI.MobileControls.Command Command2;
    
    protected global::System.Web.UI.MobileControls.Panel Panel3;
    
    protected global::System.Web.UI.MobileControls.Form FormBody;
    
    protected global::System.Web.UI.MobileControls.Label Label17;
    
    /// <summary>
    /// One item per unit the product has: the text is the unit name and the value is that unit's
    /// price. SelectedIndex + 1 is passed on as the unit code for price tracking and discounts.
    /// </summary>
    protected global::System.Web.UI.MobileControls.SelectionList SelectionListPrice;
    
    protected global::System.Web.UI.MobileControls.Command CmdSetPrice;
    
    protected global::System.Web.UI.MobileControls.Command Command1;
    
    protected global::System.Web.UI.MobileControls.Form FormSetPrice;
    
    protected global::System.Web.UI.MobileControls.Label Label8;
    
    protected global::System.Web.UI.MobileControls.Label lblUnit1;
    
    /// <summary>
    /// Count entered in the first unit. txtUnit2 and txtUnit3 hold counts in the second and third
    /// units, which GetUnitNum converts with UnitRate1 and UnitRate2.
    /// </summary>
    protected global::System.Web.UI.MobileControls.TextBox txtUnit1;
    
    protected global::System.Web.UI.MobileControls.Label lblUnit2;
    
    protected global::System.Web.UI.MobileControls.TextBox txtUnit2;
    
    protected global::System.Web.UI.MobileControls.Label lblUnit3;
    
    protected global::System.Web.UI.MobileControls.TextBox txtUnit3;
    
    protected global::System.Web.UI.MobileControls.Command CmdSetNum;
    
    protected global::System.Web.UI.MobileControls.Command Command9;
    
    protected global::System.Web.UI.MobileControls.Form FormSetNum;
    
    /// <summary>
    /// Typed access to the request's profile, cast to DefaultProfile.
    /// </summary>
    protected global::System.Web.Profile.DefaultProfile Profile {
        get {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    /// <summary>
    /// Typed access to the application instance, cast to the site's global_asax class.
    /// </summary>
    protected global::ASP.global_asax ApplicationInstance {
        get {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    
    #region 单据界面切换动作
    /// <summary>
    /// Opens the calendar form; Calendar1_SelectionChanged writes the picked date back and returns
    /// to the header form.
    /// </summary>
    protected void CommandDate_Click(object sender, EventArgs e) {
        ActiveForm = FormDate;
    }
    #region 选择日期
    protected void Calendar1_SelectionChanged(object sender, EventArgs e) {
        // ToShortDateString formats with the current culture, which is why CommandConfirm_Click
        // passes the text through DealWithDate before saving.
        TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        ActiveForm = FormHead;
    }
    #endregion
    protected void CommandArrive_Click(object sender, EventArgs e) {
        ActiveForm = FormArrDate;
    }
    #region 选择到货日期
    protected void Calendar2_SelectionChanged(object sender, EventArgs e) {
        TBArriveDate.Text = Calendar2.SelectedDate.ToShortDateString();
        ActiveForm = FormHead;
    }
    #endregion
    protected void ActiveFormhead(object sender, EventArgs e) {
        ActiveForm = FormHead;
    }
    /// <summary>
    /// Moving to the body form drops any VIP card text that never set the vip hidden variable, so
    /// the lookups don't send an unconfirmed card code in SetPtypeCondition.
    /// </summary>
    protected void ConvertFormbody(object sender, EventArgs e) {
        ActiveForm = FormBody;
        if (!HiddenVariables.Contains("vip")) {
            TBVip.Text = "";
        }
    }
    protected void FormIni(object sender, EventArgs e) {
        // The header and body captions depend only on the account type: V3 accounts get one pair
        // of titles and every other type gets the other pair. Both commands on each form are set
        // the same way.
        this.Commandhead.Text = App.LoginAccountTtype == AccountTtype.V3 ? "销售单表头" : "销售出库单表头";
        this.Commandbody.Text = App.LoginAccountTtype == AccountTtype.V3 ? "销售单表体" : "销售出库单表体";
        this.Commandhead1.Text = App.LoginAccountTtype == AccountTtype.V3 ? "销售单表头" : "销售出库单表头";
        this.Commandbody1.Text = App.LoginAccountTtype == AccountTtype.V3 ? "销售单表体" : "销售出库单表体";
    }
    #endregion
    #region 输入条码检索商品信息
    /// <summary>
    /// Looks up products by the typed code. With no rows it shows a message. With one row it fills
    /// price, code, name and Session ptype. With several rows it opens the product list form. If
    /// CheckInfoBeforeSelP fails, the user is sent back to the header form before any lookup runs.
    /// </summary>
    protected void CommandEntryCode_Click(object sender, EventArgs e) {
        string strEntryCode = this.TBBar.Text.Trim();
        if (!CheckInfoBeforeSelP()) {
            ActiveForm = FormHead;
            return;
        }
        // VagueQuery mode with the trimmed code as oldData. SetPtypeCondition also reads the
        // btype, ktype and etype from Session and the date from TBDate.
        PtypeCondition ptypeCondition = SetPtypeCondition((int)QueryMode.VagueQuery, strEntryCode);
        dt = SelBaseInfo.GetPtype(ptypeCondition);
        DataFormat.LiteDt(dt);
        // The seventh list field is pointed at factqty before binding so the list shows that
        // column for this lookup.
        PtypeList.Fields[6].DataField = "factqty";
        PtypeList.DataSource = dt;
        PtypeList.DataBind();

        if (dt.Rows.Count == 0) {
            Common.MessageBox("无记录！");
            return;
        }
        #region 如果只有一条记录，则将界面中条码、品名、以及没有带出的售价带出来
        else if (dt.Rows.Count == 1) {
            // SetBillPrice2008ByCtr fills TBPrice from the single row first. SetUnitByHH runs
            // afterwards because its first unit's price is copied from TBPrice.
            ProductCommonByHH.SetBillPrice2008ByCtr(TBPrice, dt);
            TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
            TBPtype.Text = dt.Rows[0]["FullName"].ToString();
            // Stores the product as a base object in Session; CmdSetPrice_Click, GetUnitNum and
            // GetDetails read it back as the current product.
            Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.PType);
            //云平台才设置默认单位
            if (App.LoginAccountTtype == AccountTtype.V3) {
                SetUnitByHH(dt);//默认选择的条码中只有一个商品时默认设置单位信息。
            }
            // Price tracking and the sale discount each read Session btype without a null check,
            // so they expect a customer to be chosen already. Both do nothing while
            // HiddenVariables holds vip.
            if (App.LoginUser.HasPriceTrack) {
                string ptypeid = dt.Rows[0]["TypeId"].ToString();
                string btypeid = ((BaseObject)Session["btype"]).TypeId;
                this.SetPriceTrack(ptypeid, btypeid);
            }
            if (App.LoginUser.HasDiscount) {
                string ptypeid = dt.Rows[0]["TypeId"].ToString();
                string btypeid = ((BaseObject)Session["btype"]).TypeId;
                this.SaleDiscount(ptypeid, btypeid);
            }
        }
        #endregion
        #region 如果有多条记录，则直接调出商品选择界面
        else if (dt.Rows.Count > 1) {
            ActiveForm = FormPtype;
        }
        #endregion
    }

    /// <summary>
    /// Builds the product query from the bill state: account type, the bill name 销售单, the Session
    /// btype, ktype and etype objects, the parsed TBDate, the trimmed VIP card text and the query
    /// mode. oldData is the caller's search text, while barCode is the untrimmed TBBar text.
    /// </summary>
    private PtypeCondition SetPtypeCondition(int mode, string oldData) {
        PtypeCondition ptypeCondition = new PtypeCondition();
        ptypeCondition.ztType = App.LoginAccountTtype;
        ptypeCondition.billtype = "销售单";
        ptypeCondition.oldData = oldData;
        ptypeCondition.btype = (BaseObject)Session.Contents["btype"];
        ptypeCondition.ktype = (BaseObject)Session.Contents["ktype"];
        ptypeCondition.etype = (BaseObject)Session.Contents["etype"];
        ptypeCondition.billDate = Convert.ToDateTime(this.TBDate.Text);
        ptypeCondition.vipCardCode = this.TBVip.Text.Trim();
        ptypeCondition.mode = mode;
        ptypeCondition.barCode = TBBar.Text;
        return ptypeCondition;
    }

    /// <summary>
    /// Runs the same code lookup as CommandEntryCode_Click, but calls SelBaseInfo._GetPtype with
    /// the connection string and each condition as a separate argument instead of a PtypeCondition.
    /// </summary>
    protected void _CommandEntryCode_Click(object sender, EventArgs e) {
        string errorMsg = "";
        string strEntryCode = this.TBBar.Text.Trim();
        if (!CheckInfoBeforeSelP()) {
            ActiveForm = FormHead;
            return;
        }
        dt = SelBaseInfo._GetPtype(App.LoginAccountTtype, "销售单", App.GetConStr(), strEntryCode,
                    (BaseObject)Session.Contents["btype"],
                    (BaseObject)Session.Contents["ktype"],
                    (BaseObject)Session.Contents["etype"],
                    Convert.ToDateTime(this.TBDate.Text),
                    this.TBVip.Text.Trim(), (int)QueryMode.VagueQuery, TBBar.Text, ref errorMsg);
        DataFormat.LiteDt(dt);
        PtypeList.Fields[6].DataField = "factqty";
        PtypeList.DataSource = dt;
        PtypeList.DataBind();

        if (dt.Rows.Count == 0) {
            Common.MessageBox("无记录！");
            return;
        }
        #region 如果只有一条记录，则将界面中条码、品名、以及没有带出的售价带出来
        if (dt.Rows.Count == 1) {
            ProductCommonByHH.SetBillPrice2008ByCtr(TBPrice, dt);
            TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
            TBPtype.Text = dt.Rows[0]["FullName"].ToString();
            Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.PType);
            //云平台才设置默认单位
            if (App.LoginAccountTtype == AccountTtype.V3) {
                SetUnitByHH(dt);//默认选择的条码中只有一个商品时默认设置单位信息。
            }

            if (App.LoginUser.HasPriceTrack) {
                string ptypeid = dt.Rows[0]["TypeId"].ToString();
                string btypeid = ((BaseObject)Session["btype"]).TypeId;
                this.SetPriceTrack(ptypeid, btypeid);
            }
            if (App.LoginUser.HasDiscount) {
                string ptypeid = dt.Rows[0]["TypeId"].ToString();
                string btypeid = ((BaseObject)Session["btype"]).TypeId;
                this.SaleDiscount(ptypeid, btypeid);
            }
        }
        #endregion
        #region 如果有多条记录，则直接调出商品选择界面
        else if (dt.Rows.Count > 1) {
            ActiveForm = FormPtype;
        }
        #endregion
    }
    #endregion
    #region 基本资料框内的查询检索功能
    #region 点击检索按钮检索相关资料
    /// <summary>
    /// 点击检索按钮检索相关资料
    /// </summary>
    protected void SelBase_Click(object sender, EventArgs e) {
        // The search command's ID selects which table to query and which list to bind; baseType
        // starts as KType and is reset in each case. The shared tail then treats zero, one or
        // several rows the same way for every type: show a message, fill the field and Session, or
        // open the matching list form.
        string errorMsg = "";
        /**代表当点击商品检索按钮时的检索类*/
        BaseType baseType = BaseType.KType;
        string strExpression = "";
        PtypeCondition ptypeCondition;
        // The etype, btype and ktype searches all call ReturnDt with the current user's TypeId
        // from Session CurUser, so each search runs for that user.
        switch (((Command)sender).ID) {
            case "CommandE":
                baseType = BaseType.EType;
                strExpression = this.TBE.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, baseType, strExpression, ((User)Session.Contents["CurUser"]).TypeId, ref errorMsg);
                DataFormat.LiteDt(dt);
                EList.DataSource = dt;
                EList.DataBind();
                break;
            case "CommandBtype":
                baseType = BaseType.BType;
                strExpression = this.TBBtype.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, baseType, strExpression, ((User)Session.Contents["CurUser"]).TypeId, ref errorMsg);
                DataFormat.LiteDt(dt);
                BtypeList.DataSource = dt;
                BtypeList.DataBind();
                break;
            case "CommandK":
                baseType = BaseType.KType;
                strExpression = this.TBStock.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, baseType, strExpression, ((User)Session.Contents["CurUser"]).TypeId, ref errorMsg);
                DataFormat.LiteDt(dt);
                StockList.DataSource = dt;
                StockList.DataBind();
                break;
            case "CommandP":
                baseType = BaseType.PType;
                strExpression = this.TBPtype.Text.Trim();
                if (!CheckInfoBeforeSelP()) {
                    ActiveForm = FormHead;
                    return;
                }
                // Searching by product name uses MoreAccurateQuery, while the code entry uses
                // VagueQuery.
                ptypeCondition = SetPtypeCondition((int)QueryMode.MoreAccurateQuery, strExpression);
                dt = SelBaseInfo.GetPtype(ptypeCondition);
                // errorMsg is only passed by ref to the ReturnDt branches. In this branch it stays
                // empty, so this check passes.
                if (errorMsg != "") {
                    Common.MessageBox(errorMsg);
                    ActiveForm = FormBody;
                    return;
                }
                DataFormat.LiteDt(dt);
                this.PtypeList.DataSource = dt;
                this.PtypeList.DataBind();
                break;
            default:
                break;
        }

        // dt is whatever the matching case just loaded; for an unknown sender ID the default case
        // leaves it as it was.
        if (dt.Rows.Count == 0) {
            Common.MessageBox("无记录！");   
            return;
        } else if (dt.Rows.Count == 1) {
            switch (baseType) {
                case BaseType.YWY:
                    break;
                case BaseType.EType:
                    this.TBE.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["etype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.EType);
                    break;
                case BaseType.BType:
                    this.TBBtype.Text = dt.Rows[0]["FullName"].ToString();
                    // Picking a customer also shows its discount in LabelDiscount; the VIP pricing
                    // path copies that into TBDiscount.
                    BaseObject baseObject = BaseConvert.GetBase(dt.Rows[0], BaseType.BType);
                    Session.Contents["btype"] = baseObject;
                    this.LabelDiscount.Text = DataFormat.CutZero(((BType)baseObject).Discount).ToString();
                    break;
                case BaseType.KType:
                    this.TBStock.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["ktype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.KType);
                    break;
                case BaseType.PType:
                    this.TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
                    this.TBPtype.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.PType);
                    // Without a vip entry the price comes from SetBillPrice2008ByCtr. With one,
                    // the price column is chosen by the PriceType hidden variable, which is
                    // defaulted to "0" when missing or empty, and GetVipPrice runs last.
                    if (HiddenVariables["vip"] == null) {
                        ProductCommonByHH.SetBillPrice2008ByCtr(TBPrice, dt);
                    } else {
                        if (HiddenVariables["PriceType"] == null || string.IsNullOrEmpty(HiddenVariables["PriceType"].ToString())) {
                            HiddenVariables["PriceType"] = "0";
                        }
                        this.TBPrice.Text = DataFormat.CutZero(dt.Rows[0][GoodsBill.DealWithV3PriceTypeStr(Convert.ToInt32(HiddenVariables["PriceType"].ToString()))].ToString()).ToString();
                        this.TBDiscount.Text = DataFormat.CutZero(this.LabelDiscount.Text).ToString();
                        // V3 accounts override both the price-type column and the customer
                        // discount with the row's own price and discount columns.
                        if (App.LoginAccountTtype == AccountTtype.V3) {
                            this.TBPrice.Text = DataFormat.CutZero(dt.Rows[0]["price"]).ToString();
                            this.TBDiscount.Text = DataFormat.CutZero(dt.Rows[0]["discount"]).ToString();
                        }
                        GetVipPrice();
                    }
                    //云平台才设置默认单位
                    if (App.LoginAccountTtype == AccountTtype.V3) {
                        // Sets up the unit list only for V3 accounts, as in the code lookup.
                        SetUnitByHH(dt);//默认选择的条码中只有一个商品时默认设置单位信息。
                    }

                    // Here the discount is applied before price tracking, which is the reverse of
                    // the code lookup; the two write different boxes, TBDiscount and TBPrice.
                    if (App.LoginUser.HasDiscount) {
                        string ptypeid = dt.Rows[0]["TypeId"].ToString();
                        string btypeid = ((BaseObject)Session["btype"]).TypeId;
                        this.SaleDiscount(ptypeid, btypeid);
                    }
                    if (App.LoginUser.HasPriceTrack) {
                        string ptypeid = dt.Rows[0]["TypeId"].ToString();
                        string btypeid = ((BaseObject)Session["btype"]).TypeId;
                        this.SetPriceTrack(ptypeid, btypeid);
                    }

                    break;
                default:
                    break;
            }
        } else if (dt.Rows.Count > 1) {
            // With several matches the user chooses from a list form, and BaseSelEd then fills the
            // field.
            switch (baseType) {
                case BaseType.YWY:
                    break;
                case BaseType.EType:
                    ActiveForm = FormE;
                    break;
                case BaseType.BType:
                    ActiveForm = FormBtype;
                    break;
                case BaseType.KType:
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
    #endregion

    /// <summary>
    /// Same dispatch as SelBase_Click, but the product case calls SelBaseInfo._GetPtype directly,
    /// which can set errorMsg and trigger the error branch.
    /// </summary>
    protected void _SelBase_Click(object sender, EventArgs e) {
        string errorMsg = "";
        /**代表当点击商品检索按钮时的检索类*/
        BaseType baseType = BaseType.KType;
        string strExpression = "";
        switch (((Command)sender).ID) {
            case "CommandE":
                baseType = BaseType.EType;
                strExpression = this.TBE.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, baseType, strExpression, ((User)Session.Contents["CurUser"]).TypeId, ref errorMsg);
                DataFormat.LiteDt(dt);
                EList.DataSource = dt;
                EList.DataBind();
                break;
            case "CommandBtype":
                baseType = BaseType.BType;
                strExpression = this.TBBtype.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, baseType, strExpression, ((User)Session.Contents["CurUser"]).TypeId, ref errorMsg);
                DataFormat.LiteDt(dt);
                BtypeList.DataSource = dt;
                BtypeList.DataBind();
                break;
            case "CommandK":
                baseType = BaseType.KType;
                strExpression = this.TBStock.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, baseType, strExpression, ((User)Session.Contents["CurUser"]).TypeId, ref errorMsg);
                DataFormat.LiteDt(dt);
                StockList.DataSource = dt;
                StockList.DataBind();
                break;
            case "CommandP":
                baseType = BaseType.PType;
                strExpression = this.TBPtype.Text.Trim();
                if (!CheckInfoBeforeSelP()) {
                    ActiveForm = FormHead;
                    return;
                }
                // Arguments follow the order of the PtypeCondition properties that
                // SetPtypeCondition fills: account type, bill name, connection, search text, the
                // three Session objects, date, VIP card, mode and barcode.
                dt = SelBaseInfo._GetPtype(App.LoginAccountTtype, "销售单", App.GetConStr(), strExpression,
                                (BaseObject)Session.Contents["btype"],
                                (BaseObject)Session.Contents["ktype"],
                                (BaseObject)Session.Contents["etype"],
                                Convert.ToDateTime(this.TBDate.Text),
                                this.TBVip.Text.Trim(), (int)QueryMode.MoreAccurateQuery, TBBar.Text, ref errorMsg);
                if (errorMsg != "") {
                    Common.MessageBox(errorMsg);
                    ActiveForm = FormBody;
                    return;
                }
                DataFormat.LiteDt(dt);
                this.PtypeList.DataSource = dt;
                this.PtypeList.DataBind();
                break;
            default:
                break;
        }

        if (dt.Rows.Count == 0) {
            Common.MessageBox("无记录！");
            return;
        } else if (dt.Rows.Count == 1) {
            switch (baseType) {
                case BaseType.YWY:
                    break;
                case BaseType.EType:
                    this.TBE.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["etype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.EType);
                    break;
                case BaseType.BType:
                    this.TBBtype.Text = dt.Rows[0]["FullName"].ToString();
                    BaseObject baseObject = BaseConvert.GetBase(dt.Rows[0], BaseType.BType);
                    Session.Contents["btype"] = baseObject;
                    this.LabelDiscount.Text = DataFormat.CutZero(((BType)baseObject).Discount).ToString();
                    break;
                case BaseType.KType:
                    this.TBStock.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["ktype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.KType);
                    break;
                case BaseType.PType:
                    this.TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
                    this.TBPtype.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.PType);
                    if (HiddenVariables["vip"] == null) {
                        ProductCommonByHH.SetBillPrice2008ByCtr(TBPrice, dt);
                    } else {
                        if (HiddenVariables["PriceType"] == null || string.IsNullOrEmpty(HiddenVariables["PriceType"].ToString())) {
                            HiddenVariables["PriceType"] = "0";
                        }
                        this.TBPrice.Text = DataFormat.CutZero(dt.Rows[0][GoodsBill.DealWithV3PriceTypeStr(Convert.ToInt32(HiddenVariables["PriceType"].ToString()))].ToString()).ToString();
                        this.TBDiscount.Text = DataFormat.CutZero(this.LabelDiscount.Text).ToString();
                        if (App.LoginAccountTtype == AccountTtype.V3) {
                            this.TBPrice.Text = DataFormat.CutZero(dt.Rows[0]["price"]).ToString();
                            this.TBDiscount.Text = DataFormat.CutZero(dt.Rows[0]["discount"]).ToString();
                        }
                        GetVipPrice();
                    }
                    //云平台才设置默认单位
                    if (App.LoginAccountTtype == AccountTtype.V3) {
                        SetUnitByHH(dt);//默认选择的条码中只有一个商品时默认设置单位信息。
                    }

                    if (App.LoginUser.HasDiscount) {
                        string ptypeid = dt.Rows[0]["TypeId"].ToString();
                        string btypeid = ((BaseObject)Session["btype"]).TypeId;
                        this.SaleDiscount(ptypeid, btypeid);
                    }
                    if (App.LoginUser.HasPriceTrack) {
                        string ptypeid = dt.Rows[0]["TypeId"].ToString();
                        string btypeid = ((BaseObject)Session["btype"]).TypeId;
                        this.SetPriceTrack(ptypeid, btypeid);
                    }
                    break;
                default:
                    break;
            }
        } else if (dt.Rows.Count > 1) {
            switch (baseType) {
                case BaseType.YWY:
                    break;
                case BaseType.EType:
                    ActiveForm = FormE;
                    break;
                case BaseType.BType:
                    ActiveForm = FormBtype;
                    break;
                case BaseType.KType:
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
    #endregion
    #region 资料选择框内选择资料填入的事件
    /// <summary>
    /// 资料选择框内选择资料填入的事件
    /// </summary>
    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e) {
        // Fills the field the user picked from a list form. The etype, btype and ktype lists are
        // read by position, where index 3 holds the full name. The chosen object is then reloaded
        // by that name through GetBaseByName, so two records with the same name resolve to
        // whatever GetBaseByName returns.
        string errorMsg = "";
        switch (((ObjectList)sender).ID) {
            case "EList":
                this.TBE.Text = e.ListItem[3];
                Session.Contents["etype"] = BaseConvert.GetBaseByName(e.ListItem[3], BaseType.EType, App.GetConStr(), ref errorMsg);
                break;
            case "BtypeList":
                TBBtype.Text = e.ListItem[3];
                BaseObject baseObject = BaseConvert.GetBaseByName(e.ListItem[3], BaseType.BType, App.GetConStr(), ref errorMsg);
                Session.Contents["btype"] = baseObject;
                LabelDiscount.Text = DataFormat.CutZero(((BType)baseObject).Discount).ToString();
                // Only Common accounts take the price type from the customer list's fifth field.
                // The VIP pricing branches read it later as the column selector.
                if (App.LoginAccountTtype == AccountTtype.Common) {
                    HiddenVariables["PriceType"] = e.ListItem[4];
                }

                break;
            case "StockList":
                TBStock.Text = e.ListItem[3];
                Session.Contents["ktype"] = BaseConvert.GetBaseByName(e.ListItem[3], BaseType.KType, App.GetConStr(), ref errorMsg);
                break;
            case "PtypeList":
                // Product list items are read by column name. TypeId is kept in ViewState and
                // Session ptype is reloaded by FullName.
                TBBar.Text = e.ListItem["EntryCode"];
                TBPtype.Text = e.ListItem["FullName"];
                Session.Contents["ptype"] = BaseConvert.GetBaseByName(e.ListItem["FullName"], BaseType.PType, App.GetConStr(), ref errorMsg);

                this.ViewState["TypeId"] = e.ListItem["TypeId"].ToString();
                if (HiddenVariables["vip"] == null) {
                    ProductCommonByHH.SetBillPrice2008ByCtr(TBPrice, e);
                } else {
                    // Same pricing order as SelBase_Click. V3 accounts read price and discount
                    // from list fields 9 and 10 instead of the price-type column.
                    if (HiddenVariables["PriceType"] == null || string.IsNullOrEmpty(HiddenVariables["PriceType"].ToString())) {
                        HiddenVariables["PriceType"] = "0";
                    }
                    //设置价格取销售价格1
                    this.TBPrice.Text = DataFormat.CutZero(e.ListItem[GoodsBill.DealWithV3PriceType(Convert.ToInt32(HiddenVariables["PriceType"].ToString()))]).ToString();
                    this.TBDiscount.Text = DataFormat.CutZero(this.LabelDiscount.Text).ToString();
                    //云平台
                    if (App.LoginAccountTtype == AccountTtype.V3) {
                        this.TBPrice.Text = DataFormat.CutZero(e.ListItem[9]).ToString();
                        this.TBDiscount.Text = DataFormat.CutZero(e.ListItem[10]).ToString();
                    }
                    GetVipPrice();
                }

                //云平台才设置默认单位
                if (App.LoginAccountTtype == AccountTtype.V3) {
                    // useUnitTow uses TBPrice for the first unit's price, so it has to run after
                    // the price is set above.
                    SetUnitByHH(e);//默认选择的条码中只有一个商品时默认设置单位信息。
                }
                if (App.LoginUser.HasPriceTrack) {
                    string ptypeid = e.ListItem["TypeId"].ToString();
                    string btypeid = ((BaseObject)Session["btype"]).TypeId;
                    this.SetPriceTrack(ptypeid, btypeid);
                }
                if (App.LoginUser.HasDiscount) {
                    string ptypeid = e.ListItem["TypeId"].ToString();
                    string btypeid = ((BaseObject)Session["btype"]).TypeId;
                    this.SaleDiscount(ptypeid, btypeid);
                }
                break;
            default:
                break;
        }
        // Picking a header value returns to the header form; picking a product returns to the body
        // form.
        if (((ObjectList)sender).ID != "PtypeList") {
            ActiveForm = FormHead;
        } else {
            ActiveForm = FormBody;
        }
    }
    #endregion
    #region 保存商品并将其数据存入DT中
    /// <summary>
    /// 保存商品并将其数据存入DT中
    /// </summary>
    protected void CommandAdd_Click(object sender, EventArgs e) {
        // Adds or replaces a line in ptypeDt. Modify "F" appends, and "T" writes over the row at
        // RowNow. MobileTable.AddTotalInfo does the insert and keeps the totals row. Afterwards
        // the input boxes are cleared and RowNow points at the last product row again.
        if (!ValidateTableBody()) {
            return;
        }
        int j = 0;
        // GetDetails also stores the line's unit breakdown in hsTable under the same No it gives
        // the row.
        DataRow dataRow = GetDetails();
        // Expects Modify to hold "F" or "T", as ClearPtype and DisplayPtype set it; a missing
        // entry would throw on ToString.
        if (HiddenVariables["Modify"].ToString() == "F") {
            j = ptypeDt.Rows.Count;
            MobileTable.AddTotalInfo(ptypeDt, dataRow, false, 0);//将商品信息存入表中
            PtypeLists.DataBind();
        } else {
            // RowNow is the zero-based row being edited, so its No is RowNow + 1. For example,
            // editing the third line gives RowNow 2 and No 3.
            j = Convert.ToInt32(HiddenVariables["RowNow"]);
            dataRow["No"] = j + 1;
            MobileTable.AddTotalInfo(ptypeDt, dataRow, true, j);
            PtypeLists.DataBind();
            HiddenVariables["Modify"] = "F";
        }
        ClearPtype();
        // With the totals row last, Rows.Count - 2 is the index of the last product row: two lines
        // plus totals gives 1, and no lines gives -1.
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
    }
    #endregion
    #region 选择列表中的商品用于修改
    /// <summary>
    /// 选择列表中的商品用于修改
    /// </summary>
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e) {
        // Loads a chosen ptypeDt line into the input boxes for editing and switches to modify
        // mode. ClearPtype runs first, so its reset of RowNow and Modify is replaced by the values
        // set below.
        ClearPtype();
        string errorMsg = "";
        int index = PtypeLists.SelectedIndex;
        // The last list item is the totals row, which can't be edited.
        if (index == PtypeLists.Items.Count - 1) {
            return;
        }
        this.TBBar.Text = ptypeDt.Rows[index]["EntryCode"].ToString();
        this.TBPtype.Text = ptypeDt.Rows[index]["FullName"].ToString();
        this.TBPrice.Text = ptypeDt.Rows[index]["recPrice"].ToString();
        this.TBQty.Text = ptypeDt.Rows[index]["Qty"].ToString();
        this.TBDiscount.Text = ptypeDt.Rows[index]["Discount"].ToString();
        this.TBTotal.Text = ptypeDt.Rows[index]["Total"].ToString();
        HiddenVariables["RowNow"] = index.ToString();
        HiddenVariables["Modify"] = "T";
        //设置输入行的表头信息
        MobileListItem lst = new MobileListItem();
        // The unit list is rebuilt with just the line's stored unit name and value "1".
        lst.Text = ptypeDt.Rows[index]["unit"].ToString();
        lst.Value = "1";
        drpUnit.Items.Clear();
        drpUnit.Items.Add(lst);
        drpUnit.SelectedIndex = 0;

        // With two units the saved breakdown is looked up in hsTable by the row's No. This expects
        // an entry for that No, as GetDetails stores one for each line added while HasTwoUnits
        // holds; without one, SetUnitHH gets null.
        if (App.LoginUser.HasTwoUnits) {
            //把单位设置好
            Hashtable hsTable;
            if (ViewState["hsTable"] == null) {
                hsTable = new Hashtable();
                ViewState["hsTable"] = hsTable;
            } else {
                hsTable = (Hashtable)ViewState["hsTable"];
            }
            GetUnitPrice pTypeUnit = (GetUnitPrice)hsTable[ptypeDt.Rows[index]["No"]];
            SetUnitHH(pTypeUnit);

            // Selects the price item whose text matches the line's unit. If none matches, the
            // selection SetUnitHH left is kept.
            for (int i = 0; i < this.SelectionListPrice.Items.Count; i++) {
                if (SelectionListPrice.Items[i].Text.ToString().Equals(e.ListItem["unit"].ToString())) {
                    SelectionListPrice.SelectedIndex = i;
                    lblUnit.Text = SelectionListPrice.Selection.Text;
                }
            }
            txtNum.Text = ptypeDt.Rows[index]["Qty"].ToString();
        }
        // Session ptype is reloaded by name so later price, unit and add handlers work on this
        // line's product.
        Session.Contents["ptype"] = BaseConvert.GetBaseByName(ptypeDt.Rows[index]["FullName"].ToString(), BaseType.PType, App.GetConStr(), ref errorMsg);
    }
    #endregion
    #region 删除选中的行
    /// <summary>
    /// 删除选中的行
    /// </summary>
    protected void CommandDel_Click(object sender, EventArgs e) {
        // Deletes the row at RowNow through MobileTable.DelRowInfo, then renumbers hsTable and
        // rebinds the list.
        MobileTable.DelRowInfo(ptypeDt, Convert.ToInt32(HiddenVariables["RowNow"]));
        if (ViewState["hsTable"] != null) {
            Hashtable hsTable = (Hashtable)ViewState["hsTable"];
            // hsTable keys are row numbers (No), one more than the zero-based RowNow.
            hsTable.Remove(Convert.ToString(Convert.ToInt32(HiddenVariables["RowNow"]) + 1));
            int i = 1;
            Hashtable newHsTable = new Hashtable();
            // Renumbers the remaining breakdowns from 1 in ascending order of their old keys. For
            // example, keys 1, 3 and 4 become 1, 2 and 3 after row 2 is removed.
            foreach (object key in hsTable.Keys.Cast<object>().OrderBy(k => Convert.ToInt32(k))) {
                GetUnitPrice pTypeUnit = (GetUnitPrice)hsTable[key];
                newHsTable.Add(Convert.ToString(i++), pTypeUnit);
            }
            ViewState["hsTable"] = newHsTable;
        }
        PtypeLists.DataBind();
        HiddenVariables["Modify"] = "F";
        // After the delete, RowNow points at the last product row and the page leaves modify mode.
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
        ClearPtype();
    }
    #endregion
    #region 清空输入行的数据后退回主界面
    /// <summary>
    /// 清空输入行的数据后退回主界面
    /// </summary>
    protected void CommandClear_Click(object sender, EventArgs e) {
        ClearPtype();
    }
    #endregion
    #region 点击确认按钮保存单据并返回主界面
    /// <summary>
    /// 点击确认按钮保存单据并返回主界面
    /// </summary>
    protected void CommandConfirm_Click(object sender, EventArgs e) {
        // Saves the bill after a chain of checks, each of which stops on failure: header,
        // IsValidBill (a true result stops), body, required data, at least one product line, and
        // the registration limit from CanSave.
        bool isMaster = ValidateTableHeader();
        if (!isMaster) {
            return;
        }
        // Unlike the other checks, a true result here means the save stops.
        bool msgValidate = Validates.IsValidBill();
        if (msgValidate) {
            return;
        }
        if (!ValidateTableBody()) {
            return;
        }
        string msg = VidateRequredData();
        if (msg != "") {
            Common.MessageBox("表头信息输入不完整！");
            return;
        }
        // Two items are needed because one is always the totals row.
        if (PtypeLists.Items.Count < 2) {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }
        string infoMsg = "";
        // CanSave gets the application's IsReg flag; when it returns false the user is sent back
        // to the default page.
        if (!GoodsBill.CanSave(Convert.ToBoolean(Application["IsReg"]), ref infoMsg)) {
            Common.MessageBox("超过入单数量，请注册正版软件后再使用！");
            Common.Redirect("~/Default.aspx");
            return;
        }
        // The date is normalized first, then parsed and written as yyyy-MM-dd, so the saved header
        // doesn't depend on the short-date format the calendar used.
        TBDate.Text = BillOperation.DealWithDate(TBDate.Text);//处理日期格式为yyyy-mm-dd的格式
        Bill upBill = new Bill();
        upBill.BillCode = TBCode.Text;
        // btype, etype and ktype are cast to their concrete types from Session, so each must
        // already have been chosen.
        upBill.BillDate = DateTime.Parse(TBDate.Text).ToString("yyyy-MM-dd");
        upBill.BillName = "销售单";
        upBill.BtypeId = ((BType)Session.Contents["btype"]).TypeId;
        upBill.CheckE = ((User)Session.Contents["CurUser"]).TypeId;
        upBill.EtypeId = ((EType)Session.Contents["etype"]).TypeId;
        upBill.Explain = TBComment.Text;
        upBill.KtypeId = ((KType)Session.Contents["ktype"]).TypeId;
        // The bill totals come from the totals row at the end of ptypeDt, not from summing the
        // lines here.
        upBill.TotalMoney = Convert.ToDecimal(ptypeDt.Rows[ptypeDt.Rows.Count - 1]["Total"]);
        upBill.TotalQty = Convert.ToDecimal(ptypeDt.Rows[ptypeDt.Rows.Count - 1]["Qty"]);
        // One body per product row, leaving out the totals row. For example, three lines give four
        // rows and three bodies.
        BillBody[] bodys = new BillBody[ptypeDt.Rows.Count - 1];
        for (int i = 0; i < ptypeDt.Rows.Count - 1; i++) {
            bodys[i] = new BillBody();
            bodys[i].BillNumberID = 0;
            bodys[i].ChvPTypeID = ptypeDt.Rows[i]["PTypeId"].ToString();
            bodys[i].Comment = "";
            bodys[i].Discount = Convert.ToDecimal(ptypeDt.Rows[i]["Discount"]);
            bodys[i].Flag = 0;
            bodys[i].Price = Convert.ToDecimal(ptypeDt.Rows[i]["recPrice"]);
            bodys[i].Qty = Convert.ToDecimal(ptypeDt.Rows[i]["Qty"]);
            bodys[i].ReachQty = 0;
            bodys[i].Total = Convert.ToDecimal(ptypeDt.Rows[i]["Total"]);
            // Each flag checks whether one of the product's unit names, after Trim, equals the
            // unit stored on the line.
            bool isUseUnit = ptypeDt.Rows[i]["unit1"].ToString().Trim() == ptypeDt.Rows[i]["unit"].ToString().Trim();
            bool isUseUnit1 = ptypeDt.Rows[i]["unit2"].ToString().Trim() == ptypeDt.Rows[i]["unit"].ToString().Trim();
            bool isUseUnit2 = ptypeDt.Rows[i]["unit3"].ToString().Trim() == ptypeDt.Rows[i]["unit"].ToString().Trim();

            // IsUnitTow starts at 1 and becomes 2 when unit2 matches or 3 when unit3 matches, with
            // unit3 winning. When all three names equal the line's unit it falls back to 1. For
            // example, units piece/box/carton with unit box give 2. Without HasTwoUnits it is
            // always 1.
            if (App.LoginUser.HasTwoUnits) {
                int num = 1;
                if (isUseUnit1) {
                    num = 2;
                }
                if (isUseUnit2) {
                    num = 3;
                }
                if (isUseUnit) {
                    if (isUseUnit1) {
                        if (isUseUnit2) {
                            num = 1;
                        }
                    }
                }
                bodys[i].IsUnitTow = num;

            } else {
                bodys[i].IsUnitTow = 1;
            }
            // Unit rates are copied only when the column holds text, so blank rates keep the
            // BillBody default.
            if (!string.IsNullOrEmpty(ptypeDt.Rows[i]["UnitRate1"].ToString())) {
                bodys[i].UnitRate1 = Convert.ToDecimal(ptypeDt.Rows[i]["UnitRate1"]);
            }
            if (!string.IsNullOrEmpty(ptypeDt.Rows[i]["UnitRate2"].ToString())) {
                bodys[i].UnitRate2 = Convert.ToDecimal(ptypeDt.Rows[i]["UnitRate2"]);
            }
        }
        // Header and bodies are saved in one call; a false result leaves the page as it was so the
        // user can retry.
        if (!BLLByHH2008.SaveBill(upBill, bodys)) {
            Common.MessageBox("表体保存失败！");
            return;
        }
        // After a save, the user is sent to the main page, the session is cleared, and the trial
        // bill counter is increased.
        Common.MessageBox("保存成功！");
        Common.Redirect("../Main.aspx");
        MobileClassLibrary.Common.ClearSession(this.Session);
        MobileClassLibrary.Common.AddTrialBillNum();//统计商业版的免费数量
    }
    #endregion

    protected void Command2_Click(object sender, EventArgs e) {
        Common.Redirect("../Main.aspx");
    }

    protected void FormTemple_Activate(object sender, EventArgs e) {
        Common.Redirect("../Main.aspx");
    }

    /// <summary>
    /// Resets the bill to an empty line table with only the totals row, clears customer and remark,
    /// and gets a new bill code for today.
    /// </summary>
    protected void ClearBill() {
        ptypeDt.Clear();
        MobileTable.AddTotalInfo(ptypeDt, null, false, 0);
        PtypeLists.DataBind();
        this.TBBtype.Text = "";
        this.TBComment.Text = "";
        ((System.Web.UI.MobileControls.TextBox)FindControl("TBCode")).Text = BillOperation.GetBillCode(App.GetConStr(), "销售单", System.DateTime.Now, App.LoginAccountTtype);
    }

    /// <summary>
    /// Clears the product input area, both the single-unit boxes and the per-unit boxes and price
    /// list, then resets RowNow to the last product row and Modify to "F" so the next add appends.
    /// </summary>
    private void ClearPtype() {
        SelectionListPrice.Items.Clear();
        txtUnit1.Text = String.Empty;
        txtUnit2.Text = String.Empty;
        txtUnit3.Text = String.Empty;
        lblUnit1.Text = String.Empty;
        lblUnit2.Text = String.Empty;
        lblUnit3.Text = String.Empty;
        TBBar.Text = String.Empty;
        TBPtype.Text = String.Empty;
        TBPrice.Text = String.Empty;
        TBQty.Text = String.Empty;
        TBDiscount.Text = String.Empty;
        TBTotal.Text = String.Empty;
        txtNum.Text = String.Empty;
        lblUnit.Text = String.Empty;
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
        HiddenVariables["Modify"] = "F";
    }
    #region 用于设置价格追踪
    /// <summary>
    /// 用于设置价格追踪
    /// </summary>
    private void SetPriceTrack(string ptypeid, string btypeid) {
        // Fills TBPrice with the tracked sale price for this customer and product when one exists,
        // unless VIP pricing is active. A result of 0 means no tracked price, and the current
        // price is kept.
        if (HiddenVariables["vip"] == null) {
            int ucode = 0;
            decimal preprice1 = 0;
            if (!App.LoginUser.HasPriceTrack) {
                preprice1 = BLLByHH2008.GetPriceTrackBySale(btypeid, ptypeid, ref ucode);
            } else {
                preprice1 = BLLByHH2008.GetPriceTrackBySale(btypeid, ptypeid, 1);
            }
            if (preprice1 != 0) {
                this.TBPrice.Text = NumberUtils.toRoundTrz(preprice1, 4);
            }
            //进行下拉框切换
            if (ucode != 0 && SelectionListPrice.Items.Count != 0) {
                // A non-zero ucode is a one-based unit code: that unit's price item takes the
                // tracked price and becomes the selection. For example, ucode 2 updates and
                // selects item 1.
                SelectionListPrice.Items[ucode - 1].Value = this.TBPrice.Text;
                this.SelectionListPrice.SelectedIndex = (ucode - 1);
            }
        }
    }
    /// <summary>
    /// 用于设置价格追踪
    /// </summary>
    private void SetPriceTrack(string ptypeid, string btypeid, int ucode) {
        // Same tracked-price lookup, but for the given one-based unit code; CmdSetPrice_Click
        // passes the selected price item's index + 1.
        if (HiddenVariables["vip"] == null) {
            decimal preprice1 = BLLByHH2008.GetPriceTrackBySale(btypeid, ptypeid, ucode);
            if (preprice1 != 0) {
                this.TBPrice.Text = NumberUtils.toRoundTrz(preprice1, 4);
            }
        }
    }
    #endregion
    #region 用于销售折扣
    /// <summary>
    /// 用于销售折扣
    /// </summary>
    private void SaleDiscount(string ptypeid, string btypeid) {
        // Puts the stored sale discount for this customer and product into TBDiscount, rounded to
        // 4 places, unless VIP pricing is active; a result of 0 keeps the current discount.
        if (HiddenVariables["vip"] == null) {
            decimal preDiscount = BLLByHH2008.GetSalediscount(btypeid, ptypeid);
            if (preDiscount != 0) {
                this.TBDiscount.Text = NumberUtils.toRoundTrz(preDiscount, 4);
            }
        }
    }

    /// <summary>
    /// Unit-specific version of the discount lookup, called with the one-based unit code of the
    /// chosen price item.
    /// </summary>
    private void SaleDiscount(string ptypeid, string btypeid, int ucode) {
        if (HiddenVariables["vip"] == null) {
            decimal preDiscount = BLLByHH2008.GetSalediscount(btypeid, ptypeid, ucode);
            if (preDiscount != 0) {
                this.TBDiscount.Text = NumberUtils.toRoundTrz(preDiscount, 4);
            }
        }
    }
    #endregion
    //添加设置价格
    protected void CmdSetPrice_Click(object sender, EventArgs e) {
        // Takes the chosen unit's price, lets price tracking and discount override it for that
        // unit, fills an empty or zero TBQty from txtNum, and recomputes the total. Without a
        // selection it only returns to the body form.
        if (this.SelectionListPrice.Selection != null) {
            this.TBPrice.Text = this.SelectionListPrice.Selection.Value;
            string ptypeid = ((BaseObject)Session["ptype"]).TypeId;
            string btypeid = ((BaseObject)Session["btype"]).TypeId;
            if (App.LoginUser.HasPriceTrack) {
                //设置价格跟踪
                this.SetPriceTrack(ptypeid, btypeid, (this.SelectionListPrice.SelectedIndex) + 1);
            }
            if (App.LoginUser.HasDiscount) {
                //设置折扣
                this.SaleDiscount(ptypeid, btypeid,(this.SelectionListPrice.SelectedIndex) + 1);
            }
            // If both TBQty and txtNum are empty, the total isn't recomputed, because the next
            // check fails.
            if (string.IsNullOrEmpty(TBQty.Text.Trim()) || TBQty.Text == "0") {
                TBQty.Text = this.txtNum.Text;
            }
            // Total is price × quantity × discount, formatted by DataFormat.GetTotal. For example,
            // price 10, quantity 3 and discount 0.9 give 27.
            if (!string.IsNullOrEmpty(TBQty.Text.Trim())) {
                this.TBTotal.Text = DataFormat.GetTotal(Convert.ToDecimal(this.TBPrice.Text) * (Convert.ToDecimal(this.TBQty.Text) * Convert.ToDecimal(this.TBDiscount.Text))).ToString();
            }
            lblUnit.Text = this.SelectionListPrice.Selection.Text;
        }

        this.ActiveForm = this.FormBody;
    }
    //打开设置价格界面
    protected void cmdPriceForm_Click(object sender, EventArgs e) {
        // The price form lists the units SetUnitHH or useUnitTow put into SelectionListPrice.
        this.ActiveForm = this.FormSetPrice;
    }
    /// <summary>
    /// 计算数量即将其他单位转换为第一单位；
    /// </summary>
    private decimal GetUnitNum() {
        // Adds up the counts typed per unit in first-unit terms (unit2 × UnitRate1, unit3 ×
        // UnitRate2), then expresses the sum in the unit of the selected price item, rounded to 4
        // places. For example, with rates 12 and 144 and counts 3, 2 and 1, the sum is 3 + 24 +
        // 144 = 171, which becomes 14.25 when item 1 is selected.
        decimal num = 0;
        if (!string.IsNullOrEmpty(txtUnit1.Text.Trim())) {
            decimal unit = decimal.Parse(txtUnit1.Text);
            num += unit;
        }
        if (!string.IsNullOrEmpty(txtUnit2.Text.Trim())) {
            decimal unit = ((PType)Session.Contents["ptype"]).UnitRate1 * decimal.Parse(txtUnit2.Text);
            num += unit;
        }
        if (!string.IsNullOrEmpty(txtUnit3.Text.Trim())) {
            decimal unit = ((PType)Session.Contents["ptype"]).UnitRate2 * decimal.Parse(txtUnit3.Text);
            num += unit;
        }

        // Any index other than 0, 1 or 2 returns the sum unrounded. Division by a zero rate would
        // throw DivideByZeroException.
        switch (this.SelectionListPrice.SelectedIndex) {
            case 0:
                num = NumberUtils.RoundTrz(num, 4);
                break;
            case 1:
                num = NumberUtils.RoundTrz(num / ((PType)Session.Contents["ptype"]).UnitRate1, 4);
                break;
            case 2:
                num = NumberUtils.RoundTrz(num / ((PType)Session.Contents["ptype"]).UnitRate2, 4);
                break;
        }
        return num;
    }

    private void GetUnitNum(DataRow dr, out GetUnitPrice ptype, out decimal decSum) {
        // Does the same conversion as GetUnitNum() while recording what was typed: the count and
        // label for each unit, and each price item's value rounded to 4 places. The result is
        // stored in hsTable so DisplayPtype can restore the boxes later.
        ptype = new GetUnitPrice();
        decSum = 0;
        if (!string.IsNullOrEmpty(txtUnit1.Text.Trim())) {
            decimal unit = decimal.Parse(txtUnit1.Text);
            ptype.IntUnit1 = unit;
            ptype.Unit1 = lblUnit1.Text;
            decSum += unit;
        }
        if (!string.IsNullOrEmpty(txtUnit2.Text.Trim())) {
            decimal unit = ((PType)Session.Contents["ptype"]).UnitRate1 * decimal.Parse(txtUnit2.Text);
            ptype.IntUnit2 =decimal.Parse(txtUnit2.Text);
            ptype.Unit2 = lblUnit2.Text;
            decSum += unit;
        }
        if (!string.IsNullOrEmpty(txtUnit3.Text.Trim())) {
            decimal unit = ((PType)Session.Contents["ptype"]).UnitRate2 * decimal.Parse(txtUnit3.Text);
            ptype.IntUnit3 = decimal.Parse(txtUnit3.Text);
            ptype.Unit3 = lblUnit3.Text;
            decSum += unit;
        }
        // As in GetUnitNum(), the sum is expressed in the selected price unit. GetDetails replaces
        // this sum with txtNum afterwards.
        switch (this.SelectionListPrice.SelectedIndex) {
            case 0:
                decSum = NumberUtils.RoundTrz(decSum, 4);
                break;
            case 1:
                decSum = NumberUtils.RoundTrz(decSum / ((PType)Session.Contents["ptype"]).UnitRate1, 4);
                break;
            case 2:
                decSum = NumberUtils.RoundTrz(decSum / ((PType)Session.Contents["ptype"]).UnitRate2, 4);
                break;
        }
        // Prices are taken by list position. If a middle unit has no name, a later unit's price
        // lands in the earlier slot, because SetUnitHH and useUnitTow add only units that have
        // names.
        if (SelectionListPrice.Items.Count > 0) {
            ptype.Price1 = NumberUtils.RoundTrz(SelectionListPrice.Items[0].Value, 4);
        }
        if (SelectionListPrice.Items.Count > 1) {
            ptype.Price2 = NumberUtils.RoundTrz(SelectionListPrice.Items[1].Value, 4);
        }
        if (SelectionListPrice.Items.Count > 2) {
            ptype.Price3 = NumberUtils.RoundTrz(SelectionListPrice.Items[2].Value, 4);
        }
        // Unit names are set again from the labels at the end, so every slot gets the label text
        // even when its count box was empty.
        ptype.Unit1 = lblUnit1.Text;
        ptype.Unit2 = lblUnit2.Text;
        ptype.Unit3 = lblUnit3.Text;
    }
    
    /// <summary>
    /// 记算单位数量转换成首单位
    /// </summary>
    /// <param name="dr"></param>
    /// <returns></returns>
    private void GetUnitNum(DataRow dr, out GetUnitPrice ptype) {
        // Records, for each non-empty count box, the unit name from dr and that unit's rate (1 for
        // the first unit, then UnitRate1 and UnitRate2) in the count fields instead of the typed
        // counts.
        ptype = new GetUnitPrice();
        if (!string.IsNullOrEmpty(txtUnit1.Text.Trim())) {
            // The parsed value is discarded; the call only throws FormatException when the first
            // box isn't a number.
            decimal.Parse(txtUnit1.Text);
            ptype.IntUnit1 = 1;
            ptype.Unit1 = dr["Unit1"].ToString();
        }
        if (!string.IsNullOrEmpty(txtUnit2.Text.Trim())) {
            ptype.IntUnit2 = NumberUtils.toDecimalEZero(dr["UnitRate1"].ToString());
            ptype.Unit2 = dr["Unit2"].ToString();
        }
        if (!string.IsNullOrEmpty(txtUnit3.Text.Trim())) {
            ptype.IntUnit3 = NumberUtils.toDecimalEZero(dr["UnitRate2"].ToString());
            ptype.Unit3 = dr["Unit3"].ToString();
        }
    }

    /// <summary>
    /// Puts the first unit of the single matching product into drpUnit and, with HasTwoUnits,
    /// builds the per-unit boxes and price list.
    /// </summary>
    private void SetUnitByHH(DataTable Dtemp) {
        drpUnit.Items.Clear();
        MobileListItem list = new MobileListItem();
        // The unit name comes from dt's first row; every caller here passes dt as Dtemp, so both
        // refer to the same table.
        list.Text = dt.Rows[0]["unit1"].ToString();//单位一
        list.Value = "1";
        drpUnit.Items.Add(list);

        if (App.LoginUser.HasTwoUnits) {
            //设置其他的单位
            useUnitTow(Dtemp);
        }
    }

    /// <summary>
    /// With HasTwoUnits the whole per-unit setup is built from the selected list item; otherwise
    /// only drpUnit gets the item's unit.
    /// </summary>
    private void SetUnitByHH(ObjectListSelectEventArgs e) {
        if (App.LoginUser.HasTwoUnits) {
            //设置其他的单位
            useUnitTow(e);
        } else {
            useUnitOne(e);
        }

    }

    /// <summary>
    /// 为页面控件赋值；
    /// </summary>
    /// <param name="punum">包含单位的数量</param>
    private void SetUnitHH(GetUnitPrice punum) {
        // Restores the unit area from a saved breakdown. All boxes are first shown, then each unit
        // without a name has its label and box hidden. The price list is rebuilt only from the
        // units that have names, in order 1, 2, 3.
        lblUnit1.Visible = true;
        txtUnit1.Visible = true;
        lblUnit2.Visible = true;
        txtUnit2.Visible = true;
        lblUnit3.Visible = true;
        txtUnit3.Visible = true;
        SelectionListPrice.Items.Clear();
        #region 第一单位
        // A unit with a name gets its saved count in the box and a price item whose value is the
        // saved price for that slot.
        if (!string.IsNullOrEmpty(punum.Unit1)) {
            lblUnit1.Text = punum.Unit1;
            txtUnit1.Text = punum.IntUnit1.ToString();
            MobileListItem list = new MobileListItem();
            list.Text = punum.Unit1;
            list.Value = punum.Price1.ToString();
            SelectionListPrice.Items.Add(list);

        } else {
            lblUnit1.Visible = false;
            txtUnit1.Visible = false;
        }
        #endregion
        #region 次单位
        if (!string.IsNullOrEmpty(punum.Unit2)) {
            lblUnit2.Text = punum.Unit2;
            txtUnit2.Text = punum.IntUnit2.ToString();
            MobileListItem list = new MobileListItem();
            list.Text = punum.Unit2;
            list.Value = punum.Price2.ToString();
            SelectionListPrice.Items.Add(list);

        } else {
            lblUnit2.Visible = false;
            txtUnit2.Visible = false;
        }
        #endregion
        #region 辅助单位
        if (!string.IsNullOrEmpty(punum.Unit3)) {
            lblUnit3.Text = punum.Unit3;
            txtUnit3.Text = punum.IntUnit3.ToString();
            MobileListItem list = new MobileListItem();
            list.Text = punum.Unit3;
            list.Value = punum.Price3.ToString();
            SelectionListPrice.Items.Add(list);

        } else {
            lblUnit3.Visible = false;
            txtUnit3.Visible = false;
        }
        #endregion
    }
    /// <summary>
    /// 选取一个商品的时候对单位的处理；
    /// </summary>
    /// <param name="e"></param>
    private void useUnitOne(ObjectListSelectEventArgs e) {
        // Single-unit setup: the unit list holds just the item's unit with value "1".
        drpUnit.Items.Clear();
        MobileListItem list = new MobileListItem();
        list.Text = e.ListItem["unit"].ToString();//单位一
        list.Value = "1";
        drpUnit.Items.Add(list);
    }

    /// <summary>
    /// 从商品列表选取商品时的赋值
    /// </summary>
    /// <param name="e"></param>
    private void useUnitTow(ObjectListSelectEventArgs e) {
        // Clears the count boxes and builds one price item per unit name the list item has. The
        // first unit's price is the current TBPrice, and each other unit's price is preprice1 ×
        // its rate, rounded to 4 places.
        txtUnit1.Text = String.Empty;
        txtUnit2.Text = String.Empty;
        txtUnit3.Text = String.Empty;
        bool haveUnit1 = !string.IsNullOrEmpty(e.ListItem["unit1"].ToString());
        SelectionListPrice.Items.Clear();
        if (haveUnit1) {
            lblUnit1.Text = e.ListItem["unit1"].ToString();
            MobileListItem list = new MobileListItem();
            list.Text = e.ListItem["unit1"].ToString();
            list.Value = TBPrice.Text;
            SelectionListPrice.Items.Add(list);
        }
        lblUnit.Text = e.ListItem["unit1"].ToString();
        lblUnit1.Visible = haveUnit1;
        txtUnit1.Visible = haveUnit1;
        bool haveUnit2 = !string.IsNullOrEmpty(e.ListItem["unit2"].ToString());
        if (haveUnit2) {
            lblUnit2.Text = e.ListItem["unit2"].ToString();
            MobileListItem list = new MobileListItem();
            list.Text = e.ListItem["unit2"].ToString();
            // For example, preprice1 2.5 and UnitRate1 12 give a second-unit price of 30.
            list.Value = NumberUtils.toRoundTrz(decimal.Parse(e.ListItem["preprice1"].ToString()) * decimal.Parse(e.ListItem["UnitRate1"].ToString()), 4);
            SelectionListPrice.Items.Add(list);
        }
        lblUnit2.Visible = haveUnit2;
        txtUnit2.Visible = haveUnit2;
        bool haveUnit3 = !string.IsNullOrEmpty(e.ListItem["unit3"].ToString());

        if (haveUnit3) {
            lblUnit3.Text = e.ListItem["unit3"].ToString();
            MobileListItem list = new MobileListItem();
            list.Text = e.ListItem["unit3"].ToString();
            list.Value = NumberUtils.toRoundTrz(decimal.Parse(e.ListItem["preprice1"].ToString()) * decimal.Parse(e.ListItem["UnitRate2"].ToString()), 4);
            SelectionListPrice.Items.Add(list);
        }
        lblUnit3.Visible = haveUnit3;
        txtUnit3.Visible = haveUnit3;
        // The first price item is selected. lblUnit already shows unit1, so the chosen unit and
        // the quantity label start in step.
        SelectionListPrice.SelectedIndex = 0;
        // With no unit names at all, the first count box stays visible so a quantity can still be
        // typed.
        if (!haveUnit1 && !haveUnit2 && !haveUnit3) {
            lblUnit1.Visible = true;
            txtUnit1.Visible = true;
        }
    }
    /// <summary>
    /// 从条码或检索结果获取商品时的赋值；
    /// </summary>
    /// <param name="Dtemp"></param>
    private void useUnitTow(DataTable Dtemp) {
        // Same as the list-item version, but reads the names, preprice1 and the rates from the
        // table's first row, for lookups that returned a single product.
        txtUnit1.Text = String.Empty;
        txtUnit2.Text = String.Empty;
        txtUnit3.Text = String.Empty;

        string unit1 = Dtemp.Rows[0]["unit1"].ToString();
        string unit2 = Dtemp.Rows[0]["unit2"].ToString();
        string unit3 = Dtemp.Rows[0]["unit3"].ToString();

        // The quantity label starts on the first unit, matching the price item selected below.
        lblUnit.Text = Dtemp.Rows[0]["unit1"].ToString();
        bool haveUnit1 = !string.IsNullOrEmpty(unit1);
        SelectionListPrice.Items.Clear();
        if (haveUnit1) {
            lblUnit1.Text = unit1;
            MobileListItem list = new MobileListItem();
            list.Text = unit1;
            list.Value = TBPrice.Text;
            SelectionListPrice.Items.Add(list);
        }
        lblUnit1.Visible = haveUnit1;
        txtUnit1.Visible = haveUnit1;
        bool haveUnit2 = !string.IsNullOrEmpty(unit2);
        if (haveUnit2) {
            lblUnit2.Text = unit2;
            MobileListItem list = new MobileListItem();
            list.Text = unit2;
            // Second and third unit prices are derived from preprice1, not from TBPrice, so price
            // tracking changes only the first unit's item.
            list.Value = NumberUtils.toRoundTrz(decimal.Parse(Dtemp.Rows[0]["preprice1"].ToString()) * decimal.Parse(Dtemp.Rows[0]["UnitRate1"].ToString()), 4);
            SelectionListPrice.Items.Add(list);
        }
        lblUnit2.Visible = haveUnit2;
        txtUnit2.Visible = haveUnit2;
        bool haveUnit3 = !string.IsNullOrEmpty(unit3);

        if (haveUnit3) {
            lblUnit3.Text = unit3;
            MobileListItem list = new MobileListItem();
            list.Text = unit3;
            list.Value = NumberUtils.toRoundTrz(decimal.Parse(Dtemp.Rows[0]["preprice1"].ToString()) * decimal.Parse(Dtemp.Rows[0]["UnitRate2"].ToString()), 4);
            SelectionListPrice.Items.Add(list);
        }

        // As in the list-item version, the first count box stays visible when no unit names exist.
        if (!haveUnit1 && !haveUnit2 && !haveUnit3) {
            lblUnit1.Visible = true;
            txtUnit1.Visible = true;
        }
        SelectionListPrice.SelectedIndex = 0;
        lblUnit3.Visible = haveUnit3;
        txtUnit3.Visible = haveUnit3;
    }
    //输入数量
    protected void CmdNum_Click(object sender, EventArgs e) {
        // jsNumber splits the current quantity into the per-unit boxes before the quantity form
        // opens, so the boxes show the existing quantity.
        jsNumber();
        this.ActiveForm = this.FormSetNum;
    }
    //设置数量
    protected void CmdSetNum_Click(object sender, EventArgs e) {
        // Converts the per-unit counts back into a single quantity in the selected price unit,
        // rounded to 4 places.
        txtNum.Text = NumberUtils.toRoundTrz(GetUnitNum(), 4);
        this.ActiveForm = this.FormBody;
    }

    private DataRow GetDetails() {
        // Builds the row for the current input from Session ptype and the text boxes. The unit
        // defaults to Unit1, and No is the new row number or, in modify mode, RowNow + 1. For
        // example, with two lines plus totals, Rows.Count is 3, so a new line gets No 3.
        DataRow dataRow = ptypeDt.NewRow();
        dataRow["PTypeId"] = ((PType)Session.Contents["ptype"]).TypeId;
        dataRow["UserCode"] = ((PType)Session.Contents["ptype"]).UserCode;
        dataRow["FullName"] = ((PType)Session.Contents["ptype"]).FullName;
        dataRow["recPrice"] = TBPrice.Text;
        dataRow["Qty"] = TBQty.Text;
        dataRow["Discount"] = TBDiscount.Text;
        dataRow["EntryCode"] = TBBar.Text;
        dataRow["unit"] = ((PType)Session.Contents["ptype"]).Unit1;
        dataRow["unit1"] = ((PType)Session.Contents["ptype"]).Unit1;
        dataRow["unit2"] = ((PType)Session.Contents["ptype"]).Unit2;
        dataRow["unit3"] = ((PType)Session.Contents["ptype"]).Unit3;
        dataRow["UnitRate1"] = ((PType)Session.Contents["ptype"]).UnitRate1;
        dataRow["UnitRate2"] = ((PType)Session.Contents["ptype"]).UnitRate2;
        // A new row's No equals Rows.Count because the totals row already takes one place.
        if (HiddenVariables["Modify"].ToString() == "F") {
            dataRow["No"] = ptypeDt.Rows.Count;
        } else {
            dataRow["No"] = Convert.ToInt32(HiddenVariables["RowNow"]) + 1;
        }
        // With HasTwoUnits the line's unit becomes the selected price unit, and its breakdown is
        // written to hsTable under No, replacing any earlier entry for an edited row.
        if (App.LoginUser.HasTwoUnits) {
            if (this.SelectionListPrice.Selection != null) {
                dataRow["unit"] = this.SelectionListPrice.Selection.Text;
            }
            Hashtable hsTable;
            if (ViewState["hsTable"] == null) {
                hsTable = new Hashtable();
                ViewState["hsTable"] = hsTable;
            } else {
                hsTable = (Hashtable)ViewState["hsTable"];
            }

            GetUnitPrice pTypeUnit;
            decimal decSum;
            GetUnitNum(dataRow, out pTypeUnit, out decSum);
            // Only pTypeUnit from the call above is kept; the quantity comes from txtNum rounded
            // to 4 places, so txtNum must hold a number.
            decSum = decimal.Round(decimal.Parse(this.txtNum.Text), 4);
            dataRow["Qty"] = decSum;

            // Total is quantity × price × discount, rounded to 2 places. For example, 2.5 × 12 ×
            // 0.9 = 27.00.
            dataRow["Total"] = decimal.Round((decSum * decimal.Parse(this.TBPrice.Text) * Convert.ToDecimal(this.TBDiscount.Text)), 2);
            if (hsTable[dataRow["No"]] != null) {
                hsTable[dataRow["No"]] = pTypeUnit;
            } else {
                hsTable.Add(dataRow["No"], pTypeUnit);
            }
        } else {
            // Without two units, the quantity comes from TBQty and the total uses the same
            // formula; non-numeric text throws FormatException.
            dataRow["Total"] = decimal.Round((decimal.Parse(this.TBQty.Text) * decimal.Parse(this.TBPrice.Text) * Convert.ToDecimal(this.TBDiscount.Text)), 2);
        }
        return dataRow;
    }

    private void jsNumber() {
        // Splits txtNum into the per-unit boxes, largest unit first. The quantity is first
        // converted to first-unit terms using the rate of the unit named in lblUnit. An empty
        // txtNum is treated as 0.
        if (string.IsNullOrEmpty(txtNum.Text.Trim())) {
            this.txtNum.Text = "0";
        }
        decimal orgUnitRate = 1;
        // The rate is picked by matching lblUnit to a price item's text, so the label and list
        // have to agree; if neither matches, the rate stays 1.
        if (SelectionListPrice.Items.Count > 1 && lblUnit.Text == SelectionListPrice.Items[1].Text) {
            orgUnitRate = ((BaseObject)Session["ptype"]).UnitRate1;
        }
        if (SelectionListPrice.Items.Count > 2 && lblUnit.Text == SelectionListPrice.Items[2].Text) {
            orgUnitRate = ((BaseObject)Session["ptype"]).UnitRate2;
        }
        // For example, txtNum 14.25 in the second unit with UnitRate1 12 gives 171 in first-unit
        // terms.
        decimal num = decimal.Parse(txtNum.Text) * orgUnitRate;
        // Continuing the example with UnitRate2 144, the third box gets 171 / 144 formatted by
        // toCutZero and 27 remains; the second box gets 27 / 12 and 3 remains.
        if (SelectionListPrice.Items.Count > 2) {
            txtUnit3.Text = NumberUtils.toCutZero((num / ((BaseObject)Session["ptype"]).UnitRate2));
            num %= ((BaseObject)Session["ptype"]).UnitRate2;
        }
        if (SelectionListPrice.Items.Count > 1) {
            txtUnit2.Text = NumberUtils.toCutZero((num / ((BaseObject)Session["ptype"]).UnitRate1));
            num %= ((BaseObject)Session["ptype"]).UnitRate1;
        }
        // Whatever is left goes into the first-unit box, rounded to 4 places; in the example that
        // is 3.
        if (SelectionListPrice.Items.Count > 0) {
            txtUnit1.Text = NumberUtils.toRoundTrz((num / 1), 4);
            num %= 1;
        }
    }
}
