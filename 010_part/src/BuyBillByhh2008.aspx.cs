/*
 * Runs a mobile-forms bill-entry page: the user fills a header (date, employee, business type,
 * stock, VIP card) and then adds product lines, and the page moves between its forms by setting
 * ActiveForm. Each lookup goes through SelBaseInfo. One match fills the fields straight away,
 * while several matches open a list form whose pick is handled in BaseSelEd; the chosen objects
 * are kept in Session under "etype", "btype", "ktype" and "ptype" for later steps. Entered lines
 * collect in ptypeDt, whose last row holds the totals. HiddenVariables "Modify" and "RowNow"
 * decide whether Add appends a line or rewrites the one being edited, and in two-unit mode each
 * line's per-unit breakdown is kept in ViewState["hsTable"] by row number. CommandConfirm_Click
 * turns the header and every non-total row into a Bill and BillBody array for
 * BLLByHH2008.BuyOrder.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using Model;
using MobileClassLibrary;

public partial class MobileWeb_Buy_BuyBillByhh2008 : GoodsBill
{
    private const int digits = 2;

    /// <summary>
    /// Opens the date-picker form; Calendar1_SelectionChanged writes the chosen day back and
    /// returns to the header.
    /// </summary>
    protected void CommandDate_Click(object sender, EventArgs e)
    {
        ActiveForm = FormDate;
    }
    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // ToShortDateString uses the current culture, and SetPtypeCondition and
        // CommandConfirm_Click parse TBDate with the same culture, so the picked date reads back
        // unchanged.
        TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        ActiveForm = FormHead;
    }

    /// <summary>
    /// Same pattern as the bill date, but for the arrival date, using FormArrDate and Calendar2.
    /// </summary>
    protected void CommandArrive_Click(object sender, EventArgs e)
    {
        ActiveForm = FormArrDate;
    }

    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        // The arrival date is stored as display text only; this page does no parsing of it.
        TBArriveDate.Text = Calendar2.SelectedDate.ToShortDateString();
        ActiveForm = FormHead;
    }

    /// <summary>
    /// Plain navigation handler that returns to the header form.
    /// </summary>
    protected void ActiveFormhead(object sender, EventArgs e)
    {
        ActiveForm = FormHead;
    }

    protected void ConvertFormbody(object sender, EventArgs e)
    {
        ActiveForm = FormBody;
        // Without a "vip" hidden variable the card box is emptied, so SetPtypeCondition sends no
        // card number and CommandConfirm_Click takes the no-card discount path.
        if (!HiddenVariables.Contains("vip"))
        {
            TBVip.Text = "";
        }
    }

    /// <summary>
    /// Sets the captions of the four header/body navigation commands when the form initialises.
    /// </summary>
    protected void FormIni(object sender, EventArgs e)
    {
        Commandhead.Text = "入库单表头";
        Commandbody.Text = "入库单表体";
        Commandhead1.Text = "入库单表头";
        Commandbody1.Text = "入库单表体";
    }

    /// <summary>
    /// Looks a product up by the barcode in TBBar. Zero rows gives a message, exactly one row fills
    /// the body fields directly, and more than one opens FormPtype so BaseSelEd can take the user's
    /// pick.
    /// </summary>
    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {
        string oldData = TBBar.Text.Trim();
        // CheckInfoBeforeSelP guards the header values that SetPtypeCondition casts out of
        // Session; when it fails, the user is sent back to the header to complete it.
        if (!CheckInfoBeforeSelP())
        {
            ActiveForm = FormHead;
            return;
        }

        // Mode 0 marks a barcode lookup; SelBase_Click passes 2 for a search by product name.
        PtypeCondition PT = SetPtypeCondition(oldData, 0);
        dt = SelBaseInfo.GetPtype(PT);
        PtypeList.DataSource = dt;

        DataFormat.LiteDt(dt);
        if (App.LoginAccountTtype == AccountTtype.v3)
        {
            // For v3 accounts, column 6 of the pick list is rebound to "factqty" before DataBind,
            // so that column shows the value from that field.
            PtypeList.Fields[6].DataField = "factqty";        
        }

        PtypeList.DataBind();

        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        if (dt.Rows.Count == 1)
        {
            // The row's own price and discount are the starting values; the steps below may
            // overwrite them.
            if (App.LoginAccountTtype == AccountTtype.v3)
            {
                TBPrice.Text = DataFormat.CutZero(dt.Rows[0]["price"]).ToString();
                TBDiscount.Text = DataFormat.CutZero(dt.Rows[0]["discount"]).ToString();
            }
  
            Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.Ptype);
            // A null "vip" entry means no validated card. In that case SetPriceTrack and
            // SaleDiscount can still replace the price and discount further down; with a card,
            // GetVipPrice runs and those two leave the fields alone.
            if (HiddenVariables["vip"] == null)
            {
                if (App.LoginAccountTtype == AccountTtype.v3)
                {
                    //库存单个需获取价格
                    TBPrice.Text = DataFormat.CutZero(dt.Rows[0]["price"]).ToString();
                    TBDiscount.Text = DataFormat.CutZero(dt.Rows[0]["discount"]).ToString();
                }
            }
            else
            {
                if (App.LoginAccountTtype == AccountTtype.v3)
                {
                    //库存单个需获取价格
                    TBPrice.Text = DataFormat.CutZero(dt.Rows[0]["price"]).ToString();
                    TBDiscount.Text = DataFormat.CutZero(dt.Rows[0]["discount"]).ToString();
                }
                GetVipPrice();
            }

            // The grid row's barcode and full name replace what was typed, so a partial code is
            // shown in full afterwards.
            TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
            TBPtype.Text = dt.Rows[0]["FullName"].ToString();
            Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.Ptype);

            if (App.LoginAccountTtype == AccountTtype.v3)
            {
                // Fills the unit drop-down and, in two-unit mode, the per-unit inputs and price
                // list from the same row.
                SetUnitByHH(dt);
            }

            if (((MBConfig)App.LoginUser).HasPriceTrack)
            {
                string ptypeid = dt.Rows[0]["TypeId"].ToString();
                // Relies on a business type already being in Session["btype"]; the cast and the
                // TypeId read need that object to be present.
                string btypeid = ((BaseObject)this.Session["btype"]).TypeId;
                // A non-zero tracked price for this business-type/product pair overwrites TBPrice;
                // zero keeps the row price.
                SetPriceTrack(ptypeid, btypeid);
            }
            if (((MBConfig)App.LoginUser).HasDiscount)
            {
                string ptypeid = dt.Rows[0]["TypeId"].ToString();
                string btypeid = ((BaseObject)this.Session["btype"]).TypeId;
                // Works the same way for the discount: a non-zero stored discount replaces
                // TBDiscount.
                SaleDiscount(ptypeid, btypeid);
            }
            return;
        }
        if (dt.Rows.Count > 1)
        {
            // Several matches go to the pick list already bound above, and BaseSelEd finishes the
            // selection.
            ActiveForm = FormPtype;
            return;
        }
    }
    /// <summary>
    /// Gathers the lookup filter from the header text boxes and the Session objects chosen earlier.
    /// The casts assume those Session entries hold BType, KType and EType objects.
    /// </summary>
    PtypeCondition SetPtypeCondition(string oldData, int mode)
    {
        PtypeCondition PT = new PtypeCondition();
        PT.ztType = App.LoginAccountTtype;
        PT.billtype = "销售单";
        PT.oldData = oldData; //商品条码或商品名称
        PT.btype = (BType)Session.Contents["btype"];
        PT.ktype = (KType)Session.Contents["ktype"];
        PT.etype = (EType)Session.Contents["etype"];
        // Convert.ToDateTime throws a FormatException if TBDate holds text that isn't a date, so
        // the header date must be valid before any product search.
        PT.billDate = Convert.ToDateTime(TBDate.Text);
        PT.vipCardCode = TBVip.Text.Trim();
        PT.mode = mode;
        PT.barCode = TBBar.Text;
        return PT;
    }

    /// <summary>
    /// Same flow as CommandEntryCode_Click, but the filter values go to SelBaseInfo._GetPtype as
    /// separate arguments, together with the connection string and a message out-parameter.
    /// </summary>
    protected void _CommandEntryCode_Click(object sender, EventArgs e)
    {
        string msg = "";
        string oldData = TBBar.Text.Trim();
        if (!CheckInfoBeforeSelP())
        {
            ActiveForm = FormHead;
            return;
        }
        dt = SelBaseInfo._GetPtype(App.LoginAccountTtype, "销售单", App.GetConStr(), oldData, 
            (BType)Session.Contents["btype"], (KType)Session.Contents["ktype"], (EType)Session.Contents["etype"], 
            Convert.ToDateTime(TBDate.Text), TBVip.Text.Trim(), 0, TBBar.Text, ref msg);
        PtypeList.DataSource = dt;

        DataFormat.LiteDt(dt);
        if (App.LoginAccountTtype == AccountTtype.v3)
        {
            PtypeList.Fields[6].DataField = "factqty";        
        }

        PtypeList.DataBind();

        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        if (dt.Rows.Count == 1)
        {
            if (App.LoginAccountTtype == AccountTtype.v3)
            {
                TBPrice.Text = DataFormat.CutZero(dt.Rows[0]["price"]).ToString();
                TBDiscount.Text = DataFormat.CutZero(dt.Rows[0]["discount"]).ToString();
            }
            Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.Ptype);
            if (HiddenVariables["vip"] == null)
            {
                if (App.LoginAccountTtype == AccountTtype.v3)
                {
                    TBPrice.Text = DataFormat.CutZero(dt.Rows[0]["price"]).ToString();
                    TBDiscount.Text = DataFormat.CutZero(dt.Rows[0]["discount"]).ToString();
                }
            }
            else
            {
                if (App.LoginAccountTtype == AccountTtype.v3)
                {
                    TBPrice.Text = DataFormat.CutZero(dt.Rows[0]["price"]).ToString();
                    TBDiscount.Text = DataFormat.CutZero(dt.Rows[0]["discount"]).ToString();
                }
                GetVipPrice();
            }
            TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
            TBPtype.Text = dt.Rows[0]["FullName"].ToString();
            Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.Ptype);

            if (App.LoginAccountTtype == AccountTtype.v3)
            {
                SetUnitByHH(dt);
            }

            if (((MBConfig)App.LoginUser).HasPriceTrack)
            {
                string ptypeid = dt.Rows[0]["TypeId"].ToString();
                string btypeid = ((BaseObject)this.Session["btype"]).TypeId;
                SetPriceTrack(ptypeid, btypeid);
            }
            if (((MBConfig)App.LoginUser).HasDiscount)
            {
                string ptypeid = dt.Rows[0]["TypeId"].ToString();
                string btypeid = ((BaseObject)this.Session["btype"]).TypeId;
                SaleDiscount(ptypeid, btypeid);
            }
            return;
        }
        if (dt.Rows.Count > 1)
        {
            ActiveForm = FormPtype;
            return;
        }
    }
    /// <summary>
    /// Handles the header and body lookup commands, choosing the entity from the sender's ID. It
    /// searches with the text typed in the matching box, binds the result to that entity's list,
    /// and then applies the same rule: zero rows warns, one row fills in, several rows open the
    /// list form.
    /// </summary>
    protected void SelBase_Click(object sender, EventArgs e)
    {
        string msg = "";
        // Ktype is only the starting value; each case of the switch sets the real type before the
        // row-count checks below use it.
        BaseType type = BaseType.Ktype;
        string oldData = "";
        PtypeCondition PT;
        switch (((Command)sender).ID)
        {
            case "CommandE":
                type = BaseType.Etype;
                oldData = TBE.Text.Trim();
                // Employee, business-type and stock searches are filtered by the logged-in user's
                // TypeId from Session["CurUser"].
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, type,
                      oldData, ((User)Session.Contents["CurUser"]).TypeId, ref msg);
                DataFormat.LiteDt(dt);
                EList.DataSource = dt;
                EList.DataBind();
                break;
            case "CommandBtype":
                type = BaseType.Btype;
                oldData = TBBtype.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, type,
                      oldData, ((User)Session.Contents["CurUser"]).TypeId, ref msg);
                DataFormat.LiteDt(dt);
                BtypeList.DataSource = dt;
                BtypeList.DataBind();
                break;
            case "CommandK":
                type = BaseType.Ktype;
                oldData = TBStock.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, type,
                      oldData, ((User)Session.Contents["CurUser"]).TypeId, ref msg);
                DataFormat.LiteDt(dt);
                StockList.DataSource = dt;
                StockList.DataBind();
                break;
            case "CommandP":
                type = BaseType.Ptype;
                oldData = TBPtype.Text.Trim();
                // A product search needs the header first, because SetPtypeCondition reads the
                // business type, stock, employee and date.
                if (!CheckInfoBeforeSelP())
                {
                    ActiveForm = FormHead;
                    return;

                }
                // Mode 2 searches by the text in TBPtype, not by barcode.
                PT = SetPtypeCondition(oldData, 2);
                dt = SelBaseInfo.GetPtype(PT);
                if (msg != "")
                {
                    Common.MessageBox(msg);
                    ActiveForm = FormBody;
                    return;
                }
                else
                {
                    DataFormat.LiteDt(dt);
                    PtypeList.DataSource = dt;
                    PtypeList.DataBind();
                }
                break;
        }


        // This check and the two below run on whichever table the switch just loaded into dt.
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        if (dt.Rows.Count == 1)
        {
            switch (type)
            {
                case BaseType.Etype:
                    TBE.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["etype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.Etype);
                    break;
                case BaseType.Btype:
                    TBBtype.Text = dt.Rows[0]["FullName"].ToString();
                    // The business type's own discount goes into LabelDiscount; non-v3 product
                    // picks later copy it into TBDiscount.
                    BaseObject bo = BaseConvert.GetBase(dt.Rows[0], BaseType.Btype);
                    Session.Contents["btype"] = bo;
                    LabelDiscount.Text = DataFormat.CutZero(((BType)bo).Discount).ToString();
                    if (App.LoginAccountTtype == AccountTtype.v4)
                    {
                        // On v4 the business type's "price" column gives the price-type number.
                        // Non-v3 product picks pass that number to DealWithV3PriceTypeStr to get
                        // the column they read the price from.
                        HiddenVariables["PriceType"] = dt.Rows[0]["price"].ToString();
                    }
                    break;
                case BaseType.Ktype:
                    TBStock.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["ktype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.Ktype);
                    break;
                case BaseType.Ptype:
                    TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
                    TBPtype.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.Ptype);

                    if (HiddenVariables["vip"] == null)
                    {
                        if (App.LoginAccountTtype == AccountTtype.v3)
                        {
                            TBPrice.Text = DataFormat.CutZero(dt.Rows[0]["price"]).ToString();
                            TBDiscount.Text = DataFormat.CutZero(dt.Rows[0]["discount"]).ToString();
                        }
                        else
                        {
                            // Non-v3 without a card: the price comes from the row column chosen by
                            // PriceType, and the discount from the business type.
                            // HiddenVariables["PriceType"] must already hold an integer string
                            // here, or the conversion fails.
                            TBPrice.Text = DataFormat.CutZero(dt.Rows[0][DealWithV3PriceTypeStr(System.Convert.ToInt32(HiddenVariables["PriceType"].ToString()))].ToString()).ToString();
                            TBDiscount.Text = DataFormat.CutZero(LabelDiscount.Text).ToString();
                        }
                    }
                    else
                    {
                        // Non-v3 accounts take the price from the column named by PriceType; under
                        // v3 the row values are used, and GetVipPrice runs last.
                        if (App.LoginAccountTtype != AccountTtype.v3)
                        {
                            TBPrice.Text = DataFormat.CutZero(dt.Rows[0][DealWithV3PriceTypeStr(System.Convert.ToInt32(HiddenVariables["PriceType"].ToString()))].ToString()).ToString();
                            TBDiscount.Text = DataFormat.CutZero(LabelDiscount.Text).ToString();
                        }
                        if (App.LoginAccountTtype == AccountTtype.v3)
                        {
                            TBPrice.Text = DataFormat.CutZero(dt.Rows[0]["price"]).ToString();
                            TBDiscount.Text = DataFormat.CutZero(dt.Rows[0]["discount"]).ToString();
                        }
                        GetVipPrice();
                    }
                    // Discount and price tracking change different fields, so running them in the
                    // reverse order from CommandEntryCode_Click gives the same result.
                    if (((MBConfig)App.LoginUser).HasDiscount)
                    {
                        string ptypeid = dt.Rows[0]["TypeId"].ToString();
                        string btypeid = ((BaseObject)this.Session["btype"]).TypeId;
                        SaleDiscount(ptypeid, btypeid);
                    }
                    if (((MBConfig)App.LoginUser).HasPriceTrack)
                    {
                        string ptypeid = dt.Rows[0]["TypeId"].ToString();
                        string btypeid = ((BaseObject)this.Session["btype"]).TypeId;
                        SetPriceTrack(ptypeid, btypeid);
                    }
                    if (App.LoginAccountTtype == AccountTtype.v3)
                    {
                        SetUnitByHH(dt);
                    }
                    break;
            }

        }
        
        // Each entity has its own pick-list form; BaseSelEd returns from it to the header or the
        // body.
        if (dt.Rows.Count > 1)
        {

            switch (type)
            {
                case BaseType.Etype:
                    ActiveForm = FormE;
                    break;
                case BaseType.Btype:
                    ActiveForm = FormBtype;
                    break;
                case BaseType.Ktype:
                    ActiveForm = FormStock;
                    break;
                case BaseType.Ptype:
                    ActiveForm = FormPtype;
                    break;
            }
        }
    }

    /// <summary>
    /// Same as SelBase_Click, except that product search uses SelBaseInfo._GetPtype with a message
    /// out-parameter; a non-empty message is shown and the body form stays open.
    /// </summary>
    protected void _SelBase_Click(object sender, EventArgs e)
    {
        string msg = "";
        BaseType type = BaseType.Ktype;
        string oldData = "";
        switch (((Command)sender).ID)
        {
            case "CommandE":
                type = BaseType.Etype;
                oldData = TBE.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, type,
                      oldData, ((User)Session.Contents["CurUser"]).TypeId, ref msg);
                DataFormat.LiteDt(dt);
                EList.DataSource = dt;
                EList.DataBind();
                break;
            case "CommandBtype":
                type = BaseType.Btype;
                oldData = TBBtype.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, type,
                      oldData, ((User)Session.Contents["CurUser"]).TypeId, ref msg);
                DataFormat.LiteDt(dt);
                BtypeList.DataSource = dt;
                BtypeList.DataBind();
                break;
            case "CommandK":
                type = BaseType.Ktype;
                oldData = TBStock.Text.Trim();
                dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, type,
                      oldData, ((User)Session.Contents["CurUser"]).TypeId, ref msg);
                DataFormat.LiteDt(dt);
                StockList.DataSource = dt;
                StockList.DataBind();
                break;
            case "CommandP":
                type = BaseType.Ptype;
                oldData = TBPtype.Text.Trim();
                if (!CheckInfoBeforeSelP())
                {
                    ActiveForm = FormHead;
                    return;

                }
                dt = SelBaseInfo._GetPtype(App.LoginAccountTtype, "销售单", App.GetConStr(), oldData,
                    (BType)Session.Contents["btype"], (KType)Session.Contents["ktype"], (EType)Session.Contents["etype"],
                    Convert.ToDateTime(TBDate.Text), TBVip.Text.Trim(), 2, TBBar.Text, ref msg);
                // _GetPtype fills msg by reference; any text there means the search failed, so its
                // table is not bound.
                if (msg != "")
                {
                    Common.MessageBox(msg);
                    ActiveForm = FormBody;
                    return;
                }
                else
                {
                    DataFormat.LiteDt(dt);
                    PtypeList.DataSource = dt;
                    PtypeList.DataBind();
                }
                break;
        }


        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        if (dt.Rows.Count == 1)
        {
            switch (type)
            {
                case BaseType.Etype:
                    TBE.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["etype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.Etype);
                    break;
                case BaseType.Btype:
                    TBBtype.Text = dt.Rows[0]["FullName"].ToString();
                    BaseObject bo = BaseConvert.GetBase(dt.Rows[0], BaseType.Btype);
                    Session.Contents["btype"] = bo;
                    LabelDiscount.Text = DataFormat.CutZero(((BType)bo).Discount).ToString();
                    if (App.LoginAccountTtype == AccountTtype.v4)
                    { 
                        HiddenVariables["PriceType"] = dt.Rows[0]["price"].ToString();
                    }
                    break;
                case BaseType.Ktype:
                    TBStock.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["ktype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.Ktype);
                    break;

                case BaseType.Ptype:
                    TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
                    TBPtype.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["ptype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.Ptype);

                    if (HiddenVariables["vip"] == null)
                    {
                        if (App.LoginAccountTtype == AccountTtype.v3)
                        {
                            TBPrice.Text = DataFormat.CutZero(dt.Rows[0]["price"]).ToString();
                            TBDiscount.Text = DataFormat.CutZero(dt.Rows[0]["discount"]).ToString();
                        }
                        else
                        {
                            TBPrice.Text = DataFormat.CutZero(dt.Rows[0][DealWithV3PriceTypeStr(System.Convert.ToInt32(HiddenVariables["PriceType"].ToString()))].ToString()).ToString();
                            TBDiscount.Text = DataFormat.CutZero(LabelDiscount.Text).ToString();
                        }
                    }
                    else
                    {
                        if (App.LoginAccountTtype != AccountTtype.v3)
                        {
                            TBPrice.Text = DataFormat.CutZero(dt.Rows[0][DealWithV3PriceTypeStr(System.Convert.ToInt32(HiddenVariables["PriceType"].ToString()))].ToString()).ToString();
                            TBDiscount.Text = DataFormat.CutZero(LabelDiscount.Text).ToString();
                        }
                        if (App.LoginAccountTtype == AccountTtype.v3)
                        {
                            TBPrice.Text = DataFormat.CutZero(dt.Rows[0]["price"]).ToString();
                            TBDiscount.Text = DataFormat.CutZero(dt.Rows[0]["discount"]).ToString();
                        }
                        GetVipPrice();
                    }
                    if (((MBConfig)App.LoginUser).HasDiscount)
                    {
                        string ptypeid = dt.Rows[0]["TypeId"].ToString();
                        string btypeid = ((BaseObject)this.Session["btype"]).TypeId;
                        SaleDiscount(ptypeid, btypeid);
                    }
                    if (((MBConfig)App.LoginUser).HasPriceTrack)
                    {
                        string ptypeid = dt.Rows[0]["TypeId"].ToString();
                        string btypeid = ((BaseObject)this.Session["btype"]).TypeId;
                        SetPriceTrack(ptypeid, btypeid);
                    }
                    if (App.LoginAccountTtype == AccountTtype.v3)
                    {
                        SetUnitByHH(dt);
                    }
                    break;
            }

            // Returning here makes the row-count check below unnecessary for the single-match
            // case.
            return;
        }
        if (dt.Rows.Count > 1)
        {

            switch (type)
            {
                case BaseType.Etype:
                    ActiveForm = FormE;
                    break;
                case BaseType.Btype:
                    ActiveForm = FormBtype;
                    break;
                case BaseType.Ktype:
                    ActiveForm = FormStock;
                    break;
                case BaseType.Ptype:
                    ActiveForm = FormPtype;
                    break;
            }
        }
    }

    /// <summary>
    /// Runs when the user picks a row in one of the list forms. The list's ID decides which header
    /// or body field is filled, and the chosen object is then fetched again by full name through
    /// BaseConvert.GetBaseByName and stored in Session.
    /// </summary>
    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e)
    {
        string msg = "";
        switch (((ObjectList)sender).ID)
        {
            case "EList":
                // Field index 3 of the employee, business-type and stock lists carries the full
                // name used for the by-name lookup.
                TBE.Text = e.ListItem[3];
                this.Session.Contents["etype"] = BaseConvert.GetBaseByName(e.ListItem[3], BaseType.Etype, App.GetConStr(), ref msg);
                break;
            case "BtypeList":
                TBBtype.Text = e.ListItem[3];
                BaseObject bo = BaseConvert.GetBaseByName(e.ListItem[3], BaseType.Btype, App.GetConStr(), ref msg);
                this.Session.Contents["btype"] = bo;
                LabelDiscount.Text = DataFormat.CutZero(((BType)bo).Discount).ToString();
                if (App.LoginAccountTtype == AccountTtype.v4)
                {
                    // For v4, field 4 of the business-type list is the price-type number, matching
                    // the "price" column used in SelBase_Click.
                    HiddenVariables["PriceType"] = e.ListItem[4];
                }
                break;
            case "StockList":
                TBStock.Text = e.ListItem[3];
                this.Session.Contents["ktype"] = BaseConvert.GetBaseByName(e.ListItem[3], BaseType.Ktype, App.GetConStr(), ref msg);
                break;
            case "PtypeList":
                TBBar.Text = e.ListItem["EntryCode"];
                TBPtype.Text = e.ListItem["FullName"];
                // The product object is looked up again by full name, so two products with the
                // same full name cannot be told apart here.
                this.Session.Contents["ptype"] = BaseConvert.GetBaseByName(e.ListItem["FullName"], BaseType.Ptype, App.GetConStr(), ref msg);
                if (HiddenVariables["vip"] == null)
                {
                    if (App.LoginAccountTtype == AccountTtype.v3)
                    {
                        TBPrice.Text = DataFormat.CutZero(e.ListItem["recprice1"]).ToString();
                        // Without a card, only v3 fills price and discount here: the price from
                        // "recprice1" and the discount from field 10. Other account types leave
                        // both fields for tracking or manual entry.
                        TBDiscount.Text = DataFormat.CutZero(e.ListItem[10]).ToString();
                    }
                }
                else
                {
                    // A missing or empty PriceType becomes "0", so the conversion below always has
                    // a number to work on.
                    if (HiddenVariables["PriceType"] == null || string.IsNullOrEmpty(HiddenVariables["PriceType"].ToString()))
                    {
                        HiddenVariables["PriceType"] = "0";
                    }

                    // DealWithV3PriceType turns the price-type number into a field index of the
                    // picked item; v3 then overwrites the result with fields 9 and 10 before
                    // GetVipPrice runs.
                    TBPrice.Text = DataFormat.CutZero(e.ListItem[DealWithV3PriceType(System.Convert.ToInt32(HiddenVariables["PriceType"].ToString()))]).ToString();
                    TBDiscount.Text = DataFormat.CutZero(LabelDiscount.Text).ToString();
                    if (App.LoginAccountTtype == AccountTtype.v3)
                    {
                        TBPrice.Text = DataFormat.CutZero(e.ListItem[9]).ToString();
                        TBDiscount.Text = DataFormat.CutZero(e.ListItem[10]).ToString();
                    }

                    GetVipPrice();
                }

                if (((MBConfig)App.LoginUser).HasPriceTrack)
                {
                    string ptypeid = e.ListItem["TypeId"].ToString();
                    string btypeid = ((BaseObject)this.Session["btype"]).TypeId;
                    SetPriceTrack(ptypeid, btypeid);
                }
                if (((MBConfig)App.LoginUser).HasDiscount)
                {
                    string ptypeid = e.ListItem["TypeId"].ToString();
                    string btypeid = ((BaseObject)this.Session["btype"]).TypeId;
                    SaleDiscount(ptypeid, btypeid);
                }
                if (App.LoginAccountTtype == AccountTtype.v3)
                {
                    // Uses the selected list item rather than a DataTable, so the unit names and
                    // prices come from the item's "unit1".."unit3" and "recprice1".."recprice3"
                    // fields.
                    SetUnitByHH(e);
                }
                break;
        }
        // Header lists return to the header form; the product list returns to the body so the line
        // can be finished.
        if (((System.Web.UI.MobileControls.ObjectList)sender).ID != "PtypeList")
        {
            ActiveForm = FormHead;
        }
        else {
            ActiveForm = FormBody;
        }
        
    }
    /// <summary>
    /// Adds the line being edited to ptypeDt, or replaces an existing line. After validation,
    /// GetDetails builds the row, and "Modify" chooses between appending and rewriting the row at
    /// RowNow.
    /// </summary>
    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        if (!ValidateTableBody())
        {
            return;
        }

        int iRowNow = 0;
        DataRow Dtemp = GetDetails();
        // "F" means a new line. MobileTable.AddTotalInfo gets false and index 0, and also keeps
        // the totals row that CommandConfirm_Click reads from the end of the table.
        if (HiddenVariables["Modify"].ToString() == "F")
        {
            iRowNow = ((DataTable)ptypeDt).Rows.Count;
            MobileTable.AddTotalInfo((DataTable)ptypeDt, Dtemp, false, 0);
            PtypeLists.DataBind();
        }
        else
        {
            // "T" was set by DisplayPtype. RowNow is the 0-based index of the edited row and "No"
            // is 1-based, so row 2 gets No 3.
            iRowNow = Convert.ToInt32(HiddenVariables["RowNow"]);
            Dtemp["No"] = iRowNow + 1;
            MobileTable.AddTotalInfo((DataTable)ptypeDt, Dtemp, true, iRowNow);
            PtypeLists.DataBind();
            HiddenVariables["Modify"] = "F";
        }
        ClearPtype();
        // RowNow points at the last product row, one above the totals row. With three products
        // plus totals (4 rows) it becomes "2".
        HiddenVariables["RowNow"] = (((DataTable)ptypeDt).Rows.Count - 2).ToString();
    }

    /// <summary>
    /// Loads a line from the body grid back into the edit fields and marks it as being modified, so
    /// the next CommandAdd_Click replaces it instead of appending.
    /// </summary>
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {
        ClearPtype();
        string msg = "";
        int iRowNow = PtypeLists.SelectedIndex;
        // The last grid item is the totals row, so selecting it only clears the fields.
        if (iRowNow == PtypeLists.Items.Count - 1)
        {
            return;
        }

        TBBar.Text = ((DataTable)ptypeDt).Rows[iRowNow]["EntryCode"].ToString();
        TBPtype.Text = ((DataTable)ptypeDt).Rows[iRowNow]["FullName"].ToString();
        TBPrice.Text = ((DataTable)ptypeDt).Rows[iRowNow]["recPrice"].ToString();
        TBQty.Text = ((DataTable)ptypeDt).Rows[iRowNow]["Qty"].ToString();
        TBDiscount.Text = ((DataTable)ptypeDt).Rows[iRowNow]["Discount"].ToString();
        TBTotal.Text = ((DataTable)ptypeDt).Rows[iRowNow]["Total"].ToString();
        HiddenVariables["RowNow"] = iRowNow.ToString();
        // From here until CommandAdd_Click or ClearPtype, "T" makes adds write back to this row
        // index.
        HiddenVariables["Modify"] = "T";

        // The unit drop-down is rebuilt with only the unit saved on this line, value "1".
        MobileListItem drplist = new MobileListItem();
        drplist.Text = ((DataTable)ptypeDt).Rows[iRowNow]["unit"].ToString();
        drplist.Value = "1";
        drpUnit.Items.Clear();
        drpUnit.Items.Add(drplist);
        drpUnit.SelectedIndex = 0;
        if (((MBConfig)App.LoginUser).HasTwoUnits)
        {
            Hashtable hsTable;
            if (ViewState["hsTable"] == null)
            {
                hsTable = new Hashtable();
                ViewState["hsTable"] = hsTable;
            }
            else
            {
                hsTable = (Hashtable)ViewState["hsTable"];
            }
            // The saved per-unit breakdown is found by the row's "No" and shown again by
            // SetUnitHH.
            GetUnitPrice ptype = (GetUnitPrice)hsTable[((DataTable)ptypeDt).Rows[iRowNow]["No"]];
            SetUnitHH(ptype);
            // Selects the price-list entry whose text matches the unit saved on the picked grid
            // item, so lblUnit shows the line's unit.
            for (int i = 0; i < SelectionListPrice.Items.Count; i++)
            {
                if (SelectionListPrice.Items[i].Text.ToString().Equals(e.ListItem["unit"].ToString()))
                {
                    SelectionListPrice.SelectedIndex = i;
                    lblUnit.Text = SelectionListPrice.Selection.Text;
                }
            }
            txtNum.Text = ((DataTable)ptypeDt).Rows[iRowNow]["Qty"].ToString();
        }

        // Puts the product object back in Session, because GetDetails and the unit helpers read
        // the product from there.
        this.Session.Contents["ptype"] = BaseConvert.GetBaseByName(((DataTable)ptypeDt).Rows[iRowNow]["FullName"].ToString(), BaseType.Ptype, App.GetConStr(), ref msg);
    }
    /// <summary>
    /// Deletes the row at RowNow and keeps the two-unit store in step with it. The stored breakdown
    /// for that row is removed and the remaining entries are renumbered to match the shifted row
    /// numbers.
    /// </summary>
    protected void CommandDel_Click(object sender, EventArgs e)
    {
        MobileTable.DelRowInfo((DataTable)ptypeDt, Convert.ToInt32(HiddenVariables["RowNow"]));
        if (ViewState["hsTable"] != null)
        {
            Hashtable hsTable = (Hashtable)ViewState["hsTable"];
            // Table rows are 0-based and breakdown keys follow the 1-based "No", so row index 1
            // has key "2".
            hsTable.Remove(Convert.ToString(Convert.ToInt32(HiddenVariables["RowNow"]) + 1));

            int j = 1;
            Hashtable hsNew = new Hashtable();
            // Entries are renumbered 1, 2, 3… in ascending key order, so the new keys follow row
            // order.
            int maxKey = 0;
            // Keys "1","2","3" after deleting row index 1: "2" is removed, maxKey is 3, k=1
            // becomes "1" and k=3 becomes "2", matching the two rows left.
            foreach (DictionaryEntry de in hsTable)
            {
                maxKey = Math.Max(maxKey, Convert.ToInt32(de.Key));
            }
            for (int k = 1; k <= maxKey; k++)
            {
                if (hsTable.ContainsKey(Convert.ToString(k)))
                {
                    GetUnitPrice ptype = (GetUnitPrice)hsTable[Convert.ToString(k)];
                    hsNew.Add(Convert.ToString(j++), ptype);
                }
            }
            ViewState["hsTable"] = hsNew;
        }

        PtypeLists.DataBind();
        HiddenVariables["Modify"] = "F";
        // Resets editing to append mode and points RowNow at the new last product row.
        HiddenVariables["RowNow"] = (((DataTable)ptypeDt).Rows.Count - 2).ToString();
        ClearPtype();
    }
    protected void CommandClear_Click(object sender, EventArgs e)
    {
        ClearPtype();
    }
    /// <summary>
    /// Saves the bill. It checks the header, the bill state, the required fields and that at least
    /// one line exists; it then maps the header and every product row to Bill and BillBody, saves
    /// through BLLByHH2008.BuyOrder, clears the session and goes back to the main page.
    /// </summary>
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        bool valid = ValidateTableHeader();
        if (!valid)
        {
            return;
        }
        // A true result from Validates.IsValidBill stops the save without a message.
        bool isValid = Validates.IsValidBill();
        if (isValid)
        {
            return;
        }
        string required = VidateRequredData();
        if (required != "")
        {
            Common.MessageBox("表头信息输入不完整！");
            return;
        }
        // The grid always shows the totals row, so fewer than two items means no product line was
        // added.
        if (PtypeLists.Items.Count < 2)
        {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }
        // The date text is normalised before parsing, and the bill stores it as "yyyy-MM-dd".
        TBDate.Text = BillOperation.DealWithDate(TBDate.Text);
        Bill model = new Bill();
        model.BillCode = TBCode.Text;
        model.BillDate = DateTime.Parse(TBDate.Text).ToString("yyyy-MM-dd");
        model.BillName = "入库单";
        model.BtypeId = ((BaseObject)(BType)(Session.Contents["btype"])).TypeId;
        model.CheckE = ((User)Session.Contents["CurUser"]).TypeId;
        model.EtypeId = ((BaseObject)(EType)(Session.Contents["etype"])).TypeId;
        model.Explain = TBComment.Text;
        model.KtypeId = ((BaseObject)(KType)(Session.Contents["ktype"])).TypeId;
        // Totals come from the last row of ptypeDt, the totals row kept by
        // MobileTable.AddTotalInfo.
        model.TotalMoney = Convert.ToDecimal(((DataTable)ptypeDt).Rows[((DataTable)ptypeDt).Rows.Count - 1]["Total"]);
        model.TotalQty = Convert.ToDecimal(((DataTable)ptypeDt).Rows[((DataTable)ptypeDt).Rows.Count - 1]["Qty"]);
        if (TBVip.Text == "")
        {
            model.VipCode = "";
            // The no-card discount is a factor of 1 on v4 and a percentage-style 100 on other
            // account types.
            model.VipDisCount = App.LoginAccountTtype == AccountTtype.v4 ? 1 : 100;
        }
        else
        {
            model.VipCode = TBVip.Text;
            if (App.LoginAccountTtype == AccountTtype.v4)
            {
                model.VipDisCount = 1;
            }
            else
            {
                // With a card on other account types the value comes from the hidden "vipdiscount" field.
                model.VipDisCount = Convert.ToDecimal(HiddenVariables["vipdiscount"].ToString());
            }
        }
        // One body entry per product row; the "- 1" leaves out the closing totals row.
        BillBody[] body = new BillBody[((DataTable)ptypeDt).Rows.Count - 1];
        for (int i = 0; i < ((DataTable)ptypeDt).Rows.Count - 1; i++)
        {
            body[i] = new BillBody();
            body[i].BillNumberID = 0;
            body[i].ChvPTypeID = ((DataTable)ptypeDt).Rows[i]["PTypeId"].ToString();
            body[i].Comment = "";
            body[i].Discount = Convert.ToDecimal(((DataTable)ptypeDt).Rows[i]["Discount"]);
            body[i].Flag = 0;
            body[i].Price = Convert.ToDecimal(((DataTable)ptypeDt).Rows[i]["recPrice"]);
            body[i].Qty = Convert.ToDecimal(((DataTable)ptypeDt).Rows[i]["Qty"]);
            body[i].ReachQty = 0;
            body[i].Total = Convert.ToDecimal(((DataTable)ptypeDt).Rows[i]["Total"]);
            //双单位
			//现历史主单位，副单位，两单位匹配
			bool _unit1 = (((DataTable)ptypeDt).Rows[i]["unit1"]).ToString().Trim() == (((DataTable)ptypeDt).Rows[i]["unit"]).ToString().Trim();
			bool _unit2 = (((DataTable)ptypeDt).Rows[i]["unit2"]).ToString().Trim() == (((DataTable)ptypeDt).Rows[i]["unit"]).ToString().Trim();
			bool _unit3 = (((DataTable)ptypeDt).Rows[i]["unit3"]).ToString().Trim() == (((DataTable)ptypeDt).Rows[i]["unit"]).ToString().Trim();

			// Picks which of the three units the line uses: 1 is the default, a match on unit2
			// gives 2, and a match on unit3 gives 3. If all three names equal the line's unit, the
			// result goes back to 1. Example: unit "box", unit1 "pc", unit2 "box", unit3 empty
			// gives 2.
			if (((MBConfig)App.LoginUser).HasTwoUnits)
			{
				int sum = 1;
				if (_unit2)
				{
					sum = 2;
				}
				if (_unit3)
				{
					sum = 3;
				}
				if (_unit1)
				{
					if (_unit2)
					{
						if (_unit3)
						{
							sum = 1;
						}
					}
				}
				body[i].IsUnitTow = sum;
			}
			else
			{
				body[i].IsUnitTow = 1;
			}
            // Empty rate cells (DBNull prints as empty) are skipped, so BillBody keeps its default
            // instead of failing in Convert.ToDecimal.
            if (!string.IsNullOrEmpty(((DataTable)ptypeDt).Rows[i]["UnitRate1"].ToString()))
            {
                body[i].UnitRate1 = Convert.ToDecimal(((DataTable)ptypeDt).Rows[i]["UnitRate1"]);
            }
            if (!string.IsNullOrEmpty(((DataTable)ptypeDt).Rows[i]["UnitRate2"].ToString()))
            {
                body[i].UnitRate2 = Convert.ToDecimal(((DataTable)ptypeDt).Rows[i]["UnitRate2"]);
            }
        }
        // A false result from BuyOrder leaves the session and table untouched, so the user can
        // retry.
        if (!BLLByHH2008.BuyOrder(model, body))
        {
            Common.MessageBox("表体保存失败！");
            return;
        }
        Common.MessageBox("保存成功！");
        // Session is cleared before the redirect, so the next bill starts without the business
        // type, stock, employee or product chosen here.
        Common.ClearSession(Session);
        Common.Redirect("../Main.aspx");
        Common.AddTrialBillNum();
    }
    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }
    protected void FormTemple_Activate(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }
    /// <summary>
    /// Resets the page for a new bill: it empties the lines, adds a fresh totals row, clears the
    /// business type and comment, and asks BillOperation for a new bill code dated now.
    /// </summary>
    protected void ClearBill()
    {
        //清空表格内容
        ((DataTable)ptypeDt).Clear();
        // Passing null adds only the totals row, which the rest of the page expects to be the last
        // row.
        MobileTable.AddTotalInfo((DataTable)ptypeDt, null, false, 0);
        PtypeLists.DataBind();
        //清空表头信息
        TBBtype.Text = "";
        TBComment.Text = "";

        ((System.Web.UI.MobileControls.TextBox)this.FindControl("TBCode")).Text = BillOperation.GetBillCode(App.GetConStr(), "销售单", DateTime.Now, App.LoginAccountTtype);

    }
    /// <summary>
    /// Price tracking for the base unit: without a card, a non-zero cost price stored for this
    /// business type and product replaces TBPrice, rounded to 4 places.
    /// </summary>
    private void SetPriceTrack(string ptypeid, string btypeid)
    {
        if (HiddenVariables["vip"] == null)
        {
            decimal price = BLLByHH2008.GetCostPrice(btypeid, ptypeid);
            if (price != 0)
            {
                TBPrice.Text = NumberUtils.toRoundTrz(price, 4);
            }

        }
    }
    /// <summary>
    /// Same as the two-argument overload, but for one unit; CmdPrice_Click passes SelectedIndex +
    /// 1, so ucode 1 is the first price-list unit.
    /// </summary>
    private void SetPriceTrack(string ptypeid, string btypeid, int ucode)
    {
     
        if (HiddenVariables["vip"] == null)
        {
            decimal price = BLLByHH2008.GetCostPrice(btypeid, ptypeid, ucode);
            if (price != 0)
            {
                TBPrice.Text = NumberUtils.toRoundTrz(price, 4);
            }

        }
    }
    /// <summary>
    /// Without a card, a non-zero stored discount for this business type and product replaces
    /// TBDiscount; zero leaves the current value.
    /// </summary>
    private void SaleDiscount(string ptypeid, string btypeid)
    {
        if (HiddenVariables["vip"] == null)
        {
            decimal discount = BLLByHH2008.GetBuyDiscount(btypeid, ptypeid);
            if (discount != 0)
            {
                TBDiscount.Text = NumberUtils.toRoundTrz(discount, 4);
            }
        }
    }
    /// <summary>
    /// Per-unit version of the discount lookup, with the same unit code that CmdPrice_Click gives
    /// SetPriceTrack.
    /// </summary>
    private void SaleDiscount(string ptypeid, string btypeid, int ucode)
    {


        if (HiddenVariables["vip"] == null)
        {
            decimal discount = BLLByHH2008.GetBuyDiscount(btypeid, ptypeid,ucode);
            if (discount != 0)
            {
                TBDiscount.Text = NumberUtils.toRoundTrz(discount, 4);
            }
        }
    }
    /// <summary>
    /// Opens the unit and price selection form.
    /// </summary>
    protected void CmdSetPrice_Click(object sender, EventArgs e)
    {
        ActiveForm = FormSetPrice;
    }

    /// <summary>
    /// Applies the unit picked in SelectionListPrice: its value becomes the price, and lblUnit
    /// shows the unit name. It then runs price tracking and discount lookup for that unit, fills
    /// the quantity from txtNum if none was entered, and recalculates the line total.
    /// </summary>
    protected void CmdPrice_Click(object sender, EventArgs e)
    {
        if (SelectionListPrice.Selection != null)
        {
            TBPrice.Text = NumberUtils.toRoundTrz(SelectionListPrice.Selection.Value, 4);
            lblUnit.Text = SelectionListPrice.Selection.Text;
            // A zero price on a larger unit is derived from the first unit's price times the
            // product's rate. Example: first-unit price 2 and UnitRate1 12 give 24 for the second
            // unit.
            if (TBPrice.Text == "0" && SelectionListPrice.SelectedIndex > 0)
            {
                if (SelectionListPrice.SelectedIndex == 1)
                {
                    TBPrice.Text = NumberUtils.toRoundTrz((decimal.Parse(SelectionListPrice.Items[0].Value) * ((BaseObject)Session["ptype"]).UnitRate1), 4);
                }

                if (SelectionListPrice.SelectedIndex == 2)
                {
                    TBPrice.Text = NumberUtils.toRoundTrz((decimal.Parse(SelectionListPrice.Items[0].Value) * ((BaseObject)Session["ptype"]).UnitRate2), 4);
                }
            }

            // Needs both the product and the business type in Session; the unit-code lookups below
            // use them.
            string ptypeid = ((BaseObject)Session["ptype"]).TypeId;
            string btypeid = ((BaseObject)Session["btype"]).TypeId;
            if (((MBConfig)App.LoginUser).HasPriceTrack)
            {

                SetPriceTrack(ptypeid, btypeid, SelectionListPrice.SelectedIndex + 1);
            }
            if (((MBConfig)App.LoginUser).HasDiscount)
            {
                SaleDiscount(ptypeid, btypeid, SelectionListPrice.SelectedIndex + 1);
            }
            // An empty or "0" quantity takes the count worked out on the quantity form.
            if (string.IsNullOrEmpty(TBQty.Text.Trim()) || TBQty.Text == "0")
            {
                TBQty.Text = txtNum.Text;
            }
            if (!string.IsNullOrEmpty(TBQty.Text.Trim()))
            {
                // Total = price × qty × discount, so the discount is a factor: 24 × 3 × 0.9 =
                // 64.8.
                TBTotal.Text = DataFormat.GetTotal((Convert.ToDecimal(TBPrice.Text) * (Convert.ToDecimal(TBQty.Text) * Convert.ToDecimal(TBDiscount.Text)))).ToString();
            }
        }
        ActiveForm = FormBody;
    }

    /// <summary>
    /// Turns the counts typed for each unit into one quantity in the unit selected in
    /// SelectionListPrice. Units 2 and 3 are converted to base units with UnitRate1 and UnitRate2,
    /// the results are summed, and the sum is divided by the selected unit's rate.
    /// </summary>
    private decimal GetUnitNum()
    {
        decimal num = 0;

        if (!string.IsNullOrEmpty(txtUnit1.Text.Trim()))
        {
            decimal _qty = decimal.Parse(txtUnit1.Text);
            num += _qty;
        }
        if (!string.IsNullOrEmpty(txtUnit2.Text.Trim()))
        {
            decimal _qty = ((PType)this.Session.Contents["ptype"]).UnitRate1 * decimal.Parse(txtUnit2.Text);
            num += _qty;
        }
        if (!string.IsNullOrEmpty(txtUnit3.Text.Trim()))
        {
            decimal _qty = ((PType)this.Session.Contents["ptype"]).UnitRate2 * decimal.Parse(txtUnit3.Text);
            num += _qty;
        }

        // Example with UnitRate1 12 and UnitRate2 144: counts 5, 1, 2 give 5 + 12 + 288 = 305 base
        // units. With index 1 selected, 305 / 12 rounds to 25.4167. An index outside 0–2 returns
        // the unrounded base sum.
        switch (SelectionListPrice.SelectedIndex)
        {
            case 0:
                num = NumberUtils.RoundTrz(num, 4);
                break;
            case 1:
                num = NumberUtils.RoundTrz(num / ((PType)this.Session.Contents["ptype"]).UnitRate1, 4);
                break;
            case 2:
                num = NumberUtils.RoundTrz(num / ((PType)this.Session.Contents["ptype"]).UnitRate2, 4);
                break;
        }
        return num;
    }

    /// <summary>
    /// Does the same conversion as GetUnitNum. It also records the raw per-unit counts, the unit
    /// labels and up to three price-list values in a GetUnitPrice, which GetDetails stores for
    /// later editing. decimal.Parse throws on non-numeric text in any box.
    /// </summary>
    private void GetUnitNum(DataRow dr, out GetUnitPrice ptype, out decimal decSum)
    {
        ptype = new GetUnitPrice();
        //获取转换数量
        decSum = 0;
        if (!string.IsNullOrEmpty(txtUnit1.Text.Trim()))
        {
            decimal intUnit1 = decimal.Parse(txtUnit1.Text);
            ptype.IntUnit1 = intUnit1;
            ptype.Unit1 = lblUnit1.Text;
            decSum += intUnit1;
        }
        if (!string.IsNullOrEmpty(txtUnit2.Text.Trim()))
        {
            decimal intUnit2 = ((PType)this.Session.Contents["ptype"]).UnitRate1 * decimal.Parse(txtUnit2.Text);
            ptype.IntUnit2 = decimal.Parse(txtUnit2.Text);
            ptype.Unit2 = lblUnit2.Text;
            decSum += intUnit2;
        }
        if (!string.IsNullOrEmpty(txtUnit3.Text.Trim()))
        {
            decimal intUnit3 = ((PType)this.Session.Contents["ptype"]).UnitRate2 * decimal.Parse(txtUnit3.Text);
            ptype.IntUnit3 = decimal.Parse(txtUnit3.Text);
            ptype.Unit3 = lblUnit3.Text;
            decSum += intUnit3;
        }

        switch (SelectionListPrice.SelectedIndex)
        {
            case 0:
                decSum = NumberUtils.RoundTrz(decSum, 4);
                break;
            case 1:
                decSum = NumberUtils.RoundTrz(decSum / ((PType)this.Session.Contents["ptype"]).UnitRate1, 4);
                break;
            case 2:
                decSum = NumberUtils.RoundTrz(decSum / ((PType)this.Session.Contents["ptype"]).UnitRate2, 4);
                break;
        }

        // Prices are taken by list position, so Price1..Price3 match the order in which the unit
        // helpers added items.
        if (SelectionListPrice.Items.Count > 0)
        {
            ptype.Price1 = NumberUtils.RoundTrz(SelectionListPrice.Items[0].Value, 4);;
        }
        if (SelectionListPrice.Items.Count > 1)
        {
            ptype.Price2 = NumberUtils.RoundTrz(SelectionListPrice.Items[1].Value, 4);
        }
        if (SelectionListPrice.Items.Count > 2)
        {
            ptype.Price3 = NumberUtils.RoundTrz(SelectionListPrice.Items[2].Value, 4);
        }
        // Labels are copied again here so a unit with an empty count box still keeps its name in
        // the saved breakdown.
        ptype.Unit1 = lblUnit1.Text;
        ptype.Unit2 = lblUnit2.Text;
        ptype.Unit3 = lblUnit3.Text;
    }

    /// <summary>
    /// Restores the per-unit inputs from a saved GetUnitPrice. Each named unit gets its label, its
    /// saved count and a price-list entry, and units without a name are hidden. Used by
    /// DisplayPtype when a line is opened again.
    /// </summary>
    private void SetUnitHH(GetUnitPrice punum)
    {
        //大单位
        lblUnit1.Visible = true;
        txtUnit1.Visible = true;
        lblUnit2.Visible = true;
        txtUnit2.Visible = true;
        lblUnit3.Visible = true;
        txtUnit3.Visible = true;
        SelectionListPrice.Items.Clear();
        if (!string.IsNullOrEmpty(punum.Unit1))
        {
            lblUnit1.Text = punum.Unit1;
            txtUnit1.Text = punum.IntUnit1.ToString();
            MobileListItem drplist0 = new MobileListItem();
            drplist0.Text = punum.Unit1;
            drplist0.Value = punum.Price1.ToString();
            SelectionListPrice.Items.Add(drplist0);
        }
        else
        {
            lblUnit1.Visible = false;
            txtUnit1.Visible = false;
        }
        //副单位
        if (!string.IsNullOrEmpty(punum.Unit2))
        {
            lblUnit2.Text = punum.Unit2;
            txtUnit2.Text = punum.IntUnit2.ToString();
            MobileListItem drplist1 = new MobileListItem();
            drplist1.Text = punum.Unit2;
            drplist1.Value = punum.Price2.ToString();
            SelectionListPrice.Items.Add(drplist1);
        }
        else
        {
            lblUnit2.Visible = false;
            txtUnit2.Visible = false;
        }
        //副3单位
        if (!string.IsNullOrEmpty(punum.Unit3))
        {
            lblUnit3.Text = punum.Unit3;
            txtUnit3.Text = punum.IntUnit3.ToString();
            MobileListItem drplist2 = new MobileListItem();
            drplist2.Text = punum.Unit3;
            drplist2.Value = punum.Price3.ToString();
            SelectionListPrice.Items.Add(drplist2);
        }
        else
        {
            lblUnit3.Visible = false;
            txtUnit3.Visible = false;
        }
    }

    /// <summary>
    /// Fills the unit drop-down with the first unit from the lookup row (value "1"), and the
    /// two-unit inputs when that mode is on. Callers pass dt, so Dtemp and the dt field are the
    /// same table.
    /// </summary>
    private void SetUnitByHH(DataTable Dtemp)
    {
        drpUnit.Items.Clear();
        MobileListItem drplist = new MobileListItem();
        drplist.Text = dt.Rows[0]["unit1"].ToString();
        drplist.Value = "1";
        drpUnit.Items.Add(drplist);

        if (((MBConfig)App.LoginUser).HasTwoUnits)
        {
            useUnitTow(Dtemp);
        }

    }

    /// <summary>
    /// Version for a list pick: two-unit mode builds the per-unit inputs, and otherwise only the
    /// drop-down gets the item's unit.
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
    /// Single-unit mode: the drop-down holds just the picked item's "unit" with value "1".
    /// </summary>
    private void useUnitOne(ObjectListSelectEventArgs e)
    {
        drpUnit.Items.Clear();
        MobileListItem drplist = new MobileListItem();

        drplist.Text = e.ListItem["unit"].ToString();
        drplist.Value = "1";
        drpUnit.Items.Add(drplist);
    }

    /// <summary>
    /// Prepares the two-unit inputs from a picked list item. It clears the counts, adds one
    /// price-list entry per named unit with its recprice column as value, shows only the boxes for
    /// those units, and selects the first unit.
    /// </summary>
    private void useUnitTow(ObjectListSelectEventArgs e)
    {
        txtUnit1.Text = string.Empty;
        txtUnit2.Text = string.Empty;
        txtUnit3.Text = string.Empty;

        Boolean blunit2 = false;
        Boolean blunit3 = false;
        Boolean blunit1 = false;

        if (!string.IsNullOrEmpty(e.ListItem["unit1"].ToString()))
        {
            blunit1 = true;
        }

        SelectionListPrice.Items.Clear();
        if (blunit1)
        {
            //设置主单位
            lblUnit1.Text = e.ListItem["unit1"].ToString();
            MobileListItem li = new MobileListItem();
            li.Text = e.ListItem["unit1"].ToString();
            li.Value = e.ListItem["recprice1"].ToString();
            SelectionListPrice.Items.Add(li);
        }

        // lblUnit starts as the base unit, which jsNumber uses to decide how txtNum converts to
        // base units.
        lblUnit.Text = e.ListItem["unit1"].ToString();
        lblUnit1.Visible = blunit1;
        txtUnit1.Visible = blunit1;




        if (!string.IsNullOrEmpty(e.ListItem["unit2"].ToString()))
        {
            blunit2 = true;
        }

        if (blunit2)
        {
            //设置副单位
            lblUnit2.Text = e.ListItem["unit2"].ToString();
            MobileListItem li = new MobileListItem();
            li.Text = e.ListItem["unit2"].ToString();
            li.Value = e.ListItem["recprice2"].ToString();
            SelectionListPrice.Items.Add(li);
        }

        lblUnit2.Visible = blunit2;
        txtUnit2.Visible = blunit2;


        if (!string.IsNullOrEmpty(e.ListItem["unit3"].ToString()))
        {
            blunit3 = true;

        }

        if (blunit3)
        {
            //设置副月单位
            lblUnit3.Text = e.ListItem["unit3"].ToString();
            MobileListItem li = new MobileListItem();
            li.Text = e.ListItem["unit3"].ToString();
            li.Value = e.ListItem["recprice3"].ToString();
            SelectionListPrice.Items.Add(li);
        }

        SelectionListPrice.SelectedIndex = 0;
        lblUnit3.Visible = blunit3;
        txtUnit3.Visible = blunit3;

        // If no unit is named, the first box stays visible so a quantity can still be typed.
        if (!blunit1 && !blunit2 && !blunit3)
        {
            lblUnit1.Visible = true;
            txtUnit1.Visible = true;
        }
    }

    /// <summary>
    /// Same as the list-item version, but reads the first row of a lookup table; used when a
    /// barcode or search returns exactly one product.
    /// </summary>
    private void useUnitTow(DataTable dtemp)
    {
        txtUnit1.Text = string.Empty;
        txtUnit2.Text = string.Empty;
        txtUnit3.Text = string.Empty;

        Boolean blunit2 = false;
        Boolean blunit3 = false;
        Boolean blunit1 = false;

        string strUnit1 = dtemp.Rows[0]["unit1"].ToString();
        string strUnit2 = dtemp.Rows[0]["unit2"].ToString();
        string strUnit3 = dtemp.Rows[0]["unit3"].ToString();
        SelectionListPrice.Items.Clear();

        if (!string.IsNullOrEmpty(strUnit1))
        {
            //设置主单位
            blunit1 = true;
            lblUnit1.Text = strUnit1;
            MobileListItem li = new MobileListItem();
            li.Text = strUnit1;
            li.Value = dtemp.Rows[0]["recprice1"].ToString();
            SelectionListPrice.Items.Add(li);
        }

        lblUnit.Text = strUnit1;
        lblUnit1.Visible = blunit1;
        txtUnit1.Visible = blunit1;

        if (!string.IsNullOrEmpty(strUnit2))
        {
            blunit2 = true;
        }

        if (blunit2)
        {
            //设置副单位
            lblUnit2.Text = strUnit2;
            MobileListItem li = new MobileListItem();
            li.Text = strUnit2;
            li.Value = dtemp.Rows[0]["recprice2"].ToString();
            SelectionListPrice.Items.Add(li);
        }

        lblUnit2.Visible = blunit2;
        txtUnit2.Visible = blunit2;


        if (!string.IsNullOrEmpty(strUnit3))
        {
            blunit3 = true;

        }

        if (blunit3)
        {
            //设置副月单位
            lblUnit3.Text = strUnit3;
            MobileListItem li = new MobileListItem();
            li.Text = strUnit3;
            li.Value = dtemp.Rows[0]["recprice3"].ToString();
            SelectionListPrice.Items.Add(li);
        }

        if (!blunit1 && !blunit2 && !blunit3)
        {
            lblUnit1.Visible = true;
            txtUnit1.Visible = true;
        }


        SelectionListPrice.SelectedIndex = 0;
        lblUnit3.Visible = blunit3;
        txtUnit3.Visible = blunit3;
    }

    /// <summary>
    /// Splits the current txtNum into per-unit counts with jsNumber before showing the quantity
    /// form, so the boxes open pre-filled.
    /// </summary>
    protected void CmdNum_Click(object sender, EventArgs e)
    {
        jsNumber();
        ActiveForm = FormSetNum;

    }
    /// <summary>
    /// Combines the per-unit counts back into txtNum, in the selected unit and rounded to 4 places,
    /// then returns to the body.
    /// </summary>
    protected void CmdSetNum_Click(object sender, EventArgs e)
    {
        txtNum.Text = NumberUtils.toRoundTrz(GetUnitNum(), 4); 
        ActiveForm = FormBody;

    }
    /// <summary>
    /// Empties every body input and unit control.
    /// </summary>
    private void ClearPtype()
    {
        SelectionListPrice.Items.Clear();
        lblUnit1.Text = string.Empty;
        lblUnit2.Text = string.Empty;
        lblUnit3.Text = string.Empty;
        txtUnit1.Text = string.Empty;
        txtUnit2.Text = string.Empty;
        txtUnit3.Text = string.Empty;
        TBBar.Text = string.Empty;
        TBPtype.Text = string.Empty;
        TBPrice.Text = string.Empty;
        TBQty.Text = string.Empty;
        TBDiscount.Text = string.Empty;
        TBTotal.Text = string.Empty;
        lblUnit.Text = string.Empty;
        txtNum.Text = string.Empty;

        // Also resets the edit state, so the next CommandAdd_Click appends after the last product
        // row instead of rewriting one.
        HiddenVariables["RowNow"] = (((DataTable)ptypeDt).Rows.Count - 2).ToString();
        HiddenVariables["Modify"] = "F";
    }
    /// <summary>
    /// Builds a new ptypeDt row from the Session product and the body text boxes. It sets the row
    /// number and computes Total = qty × price × discount, rounded to 2 places. In two-unit mode
    /// the quantity comes from txtNum and the per-unit breakdown is stored under the row number.
    /// </summary>
    private DataRow GetDetails()
    {
        DataRow dr;
        dr = ((DataTable)ptypeDt).NewRow();
        dr["PTypeId"] = ((BaseObject)(PType)(Session.Contents["ptype"])).TypeId;
        dr["UserCode"] = ((BaseObject)(PType)(Session.Contents["ptype"])).UserCode;
        dr["FullName"] = ((BaseObject)(PType)(Session.Contents["ptype"])).FullName;
        dr["recPrice"] = TBPrice.Text;
        dr["Qty"] = TBQty.Text;
        dr["Discount"] = TBDiscount.Text;
        dr["EntryCode"] = TBBar.Text;

        dr["unit"] = ((BaseObject)(PType)(Session.Contents["ptype"])).Unit1;
        dr["unit1"] = ((BaseObject)(PType)(Session.Contents["ptype"])).Unit1;
        dr["unit2"] = ((BaseObject)(PType)(Session.Contents["ptype"])).Unit2;
        dr["unit3"] = ((BaseObject)(PType)(Session.Contents["ptype"])).Unit3;
        dr["UnitRate1"] = ((BaseObject)(PType)(Session.Contents["ptype"])).UnitRate1;
        dr["UnitRate2"] = ((BaseObject)(PType)(Session.Contents["ptype"])).UnitRate2;
        // In append mode Rows.Count already includes the totals row, so it is the next 1-based
        // number: 2 products plus totals give No 3.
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

            //需要控制是否为双单位
            if (SelectionListPrice.Selection != null)
            {
                // The line's unit becomes the unit picked in the price list, not the product's
                // first unit.
                dr["unit"] = SelectionListPrice.Selection.Text;
            }
            // The Hashtable object itself is kept in ViewState, so adding or replacing entries
            // here changes what is persisted for the next postback.
            Hashtable hsTable;
            if (ViewState["hsTable"] == null)
            {
                hsTable = new Hashtable();
                ViewState["hsTable"] = hsTable;
            }
            else
            {
                hsTable = (Hashtable)ViewState["hsTable"];
            }
            GetUnitPrice punum;
            decimal decSum;
            GetUnitNum(dr, out punum, out decSum);

            //防止新子窗口修改后值页面的值为0
            decSum = decimal.Round(decimal.Parse(txtNum.Text), 4);
            dr["Qty"] = decSum;
            // Example: quantity 3, price 24, discount 0.9 give 64.80.
            dr["Total"] = decimal.Round(decSum * decimal.Parse(TBPrice.Text) * Convert.ToDecimal(TBDiscount.Text), 2);
            //存放辅单位
            if (hsTable[dr["No"]] != null)
            {
                hsTable[dr["No"]] = punum;
            }
            else
            {
                // Stored by row number so DisplayPtype can show this breakdown again and
                // CommandDel_Click can remove and renumber it.
                hsTable.Add(dr["No"], punum);
            }
        }
        else //是否双单位
        {
            // Single-unit total uses TBQty directly; an empty quantity or price makes
            // decimal.Parse throw.
            dr["Total"] = decimal.Round(decimal.Parse(TBQty.Text) * decimal.Parse(TBPrice.Text) * Convert.ToDecimal(TBDiscount.Text), 2);
        }
        

        return dr;
    }

    /// <summary>
    /// Spreads txtNum over the per-unit boxes. It converts the quantity to base units using the
    /// rate of the unit named in lblUnit, then fills boxes from the largest unit down and passes
    /// each remainder to the next smaller unit.
    /// </summary>
    private void jsNumber()
    {
        if (string.IsNullOrEmpty(txtNum.Text.Trim()))
        {
            txtNum.Text = "0";
        }
        decimal numprice = 1;

        // lblUnit decides the starting unit: the second list entry multiplies by UnitRate1 and the
        // third by UnitRate2; otherwise the factor stays 1.
        if (SelectionListPrice.Items.Count > 1 && lblUnit.Text == SelectionListPrice.Items[1].Text)
        {
            numprice = ((BaseObject)this.Session["ptype"]).UnitRate1;
        }

        if (SelectionListPrice.Items.Count > 2 && lblUnit.Text == SelectionListPrice.Items[2].Text)
        {
            numprice = ((BaseObject)this.Session["ptype"]).UnitRate2;
        }

        decimal ptypeNum = decimal.Parse(txtNum.Text) * numprice;
        // Example with UnitRate1 12 and UnitRate2 144: 300 base units leave 300 % 144 = 12 for the
        // second unit, and 12 % 12 = 0 for the first.
        if (SelectionListPrice.Items.Count > 2)
        {
            txtUnit3.Text = NumberUtils.toCutZero(ptypeNum / ((BaseObject)this.Session["ptype"]).UnitRate2);
            ptypeNum = ptypeNum % ((BaseObject)this.Session["ptype"]).UnitRate2;
        }
        if (SelectionListPrice.Items.Count > 1)
        {
            txtUnit2.Text = NumberUtils.toCutZero(ptypeNum / ((BaseObject)this.Session["ptype"]).UnitRate1);
            ptypeNum = ptypeNum % ((BaseObject)this.Session["ptype"]).UnitRate1;
        }

        // Whatever remains after the larger units is already in base units, so the first box gets
        // it divided by 1 and rounded to 4 places.
        if (SelectionListPrice.Items.Count > 0)
        {
            txtUnit1.Text = NumberUtils.toRoundTrz(ptypeNum / 1, 4);
            ptypeNum = ptypeNum % 1;
        }
    } 
}
