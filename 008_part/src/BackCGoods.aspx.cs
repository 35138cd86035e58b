/*
 * Runs a mobile-forms page for entering a goods bill. A header form holds the date, code,
 * employee, supplier, warehouse and comment, and a body form collects product lines into the
 * ptypeDt table, whose last row the code treats as a totals row. Lookups by text or barcode fill a
 * field directly on one match and switch to a list form on several, keeping the chosen objects in
 * session under "etype", "btype", "ktype" and "ptype". Hidden variables "Modify" and "RowNow"
 * decide whether Add appends a line or replaces the edited row, and the ViewState "hsTable" keeps
 * each line's unit setup keyed by its 1-based "No". On confirm, the header and session objects
 * become a Model.Bill, each product row becomes a BillBody (converted from the second unit where
 * needed), and both go to BLLByQF.SaveCGTHOrder.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.MobileControls;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.Profile;
using System.Web.Security;
using System.Data.SqlClient;
using MobileClassLibrary;
using Model;
using BLL;

/// <summary>
/// Marked with IRequiresSessionState so Session is available; the handlers keep the chosen
/// employee, supplier, warehouse and product, and read the current user, through Session.Contents
/// across postbacks.
/// </summary>
public class MobileWeb_Back_BackCGoods : GoodsBill, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Decimal places used when rounding the tax rate read from product rows; prices are rounded to
    /// four places instead.
    /// </summary>
    private const int digits = 2;
    /// <summary>
    /// Tax rate GetDetails writes into txtTax when the box is empty, so the row's tax column and
    /// the decimal.Parse in the tax-price calculation get a number instead of an empty string,
    /// which would throw FormatException.
    /// </summary>
    private const string defaultTax = "0";

    /// <summary>
    /// Controls declared by ID for the page markup; SelBase_Click and BaseSelEd branch on the ID
    /// strings of these commands and lists, so renaming a control also means changing those case
    /// labels.
    /// </summary>
    protected Label Label16;
    protected Command Commandhead;
    protected Label Label2;
    protected Command Commandbody;
    protected Label Label6;
    protected TextBox TBDate;
    protected Command CommandDate;
    protected Label Label5;
    protected TextBox TBCode;
    protected Label Label4;
    protected TextBox TBE;
    protected Command CommandE;
    protected Label Label3;
    protected TextBox TBBtype;
    protected Command CommandBtype;
    protected Label Labeldate;
    protected TextBox TBArriveDate;
    protected Command CommandArrive;
    protected Label Label7;
    protected TextBox TBStock;
    protected Command CommandK;
    protected Label Labelvip;
    protected TextBox TBVip;
    protected Command CommandVip;
    protected Label Label9;
    protected TextBox TBComment;
    protected Command Command4;
    protected Label LabelDiscount;
    protected Panel Panel1;
    protected Form FormHead;
    protected Calendar Calendar2;
    protected Form FormArrDate;
    protected ObjectList BtypeList;
    protected Command Command8;
    protected Form FormBtype;
    protected Form FormTemple;
    protected ObjectList PtypeList;
    protected Command Command5;
    protected Form FormPtype;
    protected ObjectList StockList;
    protected Command Command6;
    protected Form FormStock;
    protected ObjectList EList;
    protected Command Command7;
    protected Form FormE;
    protected Calendar Calendar1;
    protected Form FormDate;
    protected Command Commandhead1;
    protected Label Label15;
    protected Command Commandbody1;
    protected Label band;
    protected TextBox TBBar;
    protected Command CommandEntryCode;
    protected Label Label10;
    protected TextBox TBPtype;
    protected Command CommandP;
    protected Label Label1;
    protected SelectionList drpUnit;
    protected Label lblUnit;
    protected Command cmdPriceForm;
    protected Label Label21;
    protected TextBox txtBH;
    protected Command CmdBH;
    protected Label Label24;
    protected TextBox txtStandard;
    protected Label Label26;
    protected TextBox txtSHHW;
    protected TextBox txtSHHWID;
    protected Command CmdSHHW;
    protected Label Label22;
    protected TextBox txtOutFactoryDate;
    protected Label Label23;
    protected TextBox txtValidityPeriod;
    protected TextBox txtStockUniqueID;
    protected TextBox txtGTypeID;
    protected TextBox txtProviderID;
    protected TextBox txtGoodsOrder;
    protected TextBox txtOperCostPrice;
    protected Panel PanelUnitL;
    protected Label Label19;
    protected Label Label18;
    protected TextBox txtNum;
    protected Command CmdNum;
    protected Panel PanelUnitD;
    protected Label Label12;
    protected TextBox TBPrice;
    protected Label Label11;
    protected TextBox TBQty;
    protected Label Label13;
    protected TextBox TBDiscount;
    protected Label Label25;
    protected TextBox txtTax;
    protected Label Label14;
    protected TextBox TBTotal;
    protected Command CommandAdd;
    protected Command CommandClear;
    protected Command CommandDel;
    protected Label LError;
    protected Label LabelIndex;
    protected Panel Panel2;
    protected ObjectList PtypeLists2;
    protected Panel Panel4;
    protected Command CommandConfirm;
    protected Command Command2;
    protected Panel Panel3;
    protected Form FormBody;
    protected Label Label17;
    protected SelectionList SelectionListPrice;
    protected Command CmdSetPrice;
    protected Command Command1;
    protected Form FormSetPrice;
    protected Label Label8;
    protected Label lblUnit1;
    protected TextBox txtUnit1;
    protected Label lblUnit2;
    protected TextBox txtUnit2;
    protected Label lblUnit3;
    protected TextBox txtUnit3;
    protected Command CmdSetNum;
    protected Command Command9;
    protected Form FormSetNum;
    protected Label Label20;
    protected ObjectList BatchOrderList;
    protected Command Command3;
    protected Form FormBH;
    protected ObjectList SHHWList;
    protected Command Command10;
    protected Form FormSHHW;

    /// <summary>
    /// Typed view of the request's profile; the cast expects Context.Profile to be a
    /// DefaultProfile.
    /// </summary>
    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }

    /// <summary>
    /// Typed view of the running application instance, cast to the class generated for global.asax.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }

    #region 日期/客户/仓库控制
    #region 日期
    /// <summary>
    /// Shows the calendar form for the bill date; Calendar1_SelectionChanged writes the choice back
    /// and returns to the header.
    /// </summary>
    protected void CommandDate_Click(object sender, EventArgs e)
    {
        ActiveForm = FormDate;
    }

    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // ToShortDateString follows the current culture; CommandConfirm_Click later passes this
        // text through BillOperation.DealWithDate before DateTime.Parse.
        TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        ActiveForm = FormHead;
    }

    protected void CommandArrive_Click(object sender, EventArgs e)
    {
        // Same pattern as the bill date, for the arrival date shown on the header.
        ActiveForm = FormArrDate;
    }

    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        TBArriveDate.Text = Calendar2.SelectedDate.ToShortDateString();
        ActiveForm = FormHead;
    }
    #endregion

    /// <summary>
    /// Shared handler for the commands that go back to the header form.
    /// </summary>
    protected void ActiveFormhead(object sender, EventArgs e)
    {
        ActiveForm = FormHead;
    }

    /// <summary>
    /// Moves to the body form; the VIP box keeps its text only while a "vip" hidden variable exists
    /// and is emptied otherwise.
    /// </summary>
    protected void ConvertFormbody(object sender, EventArgs e)
    {
        ActiveForm = FormBody;
        if (!this.HiddenVariables.Contains("vip"))
        {
            TBVip.Text = "";
        }
    }

    #endregion

    protected void FormIni(object sender, EventArgs e)
    {
        // Sets the captions of the head and body navigation commands on both forms from the login
        // account type.
        Commandhead.Text = App.LoginAccountTtype == AccountTtype.B ? "采购退货单表头" : "采购退货单表头";
        Commandbody.Text = App.LoginAccountTtype == AccountTtype.B ? "采购退货单表体" : "采购退货单表体";
        Commandhead1.Text = App.LoginAccountTtype == AccountTtype.B ? "采购退货单表头" : "采购退货单表头";
        Commandbody1.Text = App.LoginAccountTtype == AccountTtype.B ? "采购退货单表体" : "采购退货单表体";
    }

    #region 商品条码
    /// <summary>
    /// Looks up products by the barcode in TBBar and acts on the match count: none shows a message,
    /// one fills the body fields and stores a PType in session, several bind PtypeList and switch
    /// to FormPtype, where BaseSelEd completes the choice.
    /// </summary>
    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {
        string barCode = TBBar.Text.Trim();
        // Product lookup needs CheckInfoBeforeSelP to pass first; if it fails the user is sent
        // back to the header form.
        if (!CheckInfoBeforeSelP())
        {
            ActiveForm = FormHead;
            return;
        }
        dt = BLLByQF.GetPtypeByBarCode(barCode);
        PtypeList.DataSource = dt;
        // LiteDt runs after the data source is set but before DataBind, so the list shows the
        // table as LiteDt leaves it.
        DataFormat.LiteDt(dt);
        PtypeList.DataBind();
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        else if (dt.Rows.Count == 1)
        {
            // Tax is rounded to digits (2) places, the purchase price in recprice to 4.
            txtTax.Text = NumberUtils.toRoundTrz(dt.Rows[0]["ltax"].ToString(), digits);
            TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
            TBPtype.Text = dt.Rows[0]["FullName"].ToString();
            SelectionListPrice.Items.Clear();
            SelectionListPrice.Items.Add(dt.Rows[0]["unit1"].ToString());
            TBPrice.Text = NumberUtils.toRoundTrz(dt.Rows[0]["recprice"].ToString(), 4);
            // The session PType is what GetDetails, CommandAdd and the unit helpers read later;
            // UnitRate1 goes through decimal.Parse, so an empty rate in the row throws
            // FormatException.
            PType ptobj = new PType();
            ptobj.FullName = dt.Rows[0]["FullName"].ToString();
            ptobj.UserCode = dt.Rows[0]["UserCode"].ToString();
            ptobj.TypeId = dt.Rows[0]["TypeId"].ToString();
            ptobj.Price = TBPrice.Text;
            ptobj.UnitRate1 = decimal.Parse(dt.Rows[0]["UnitRate1"].ToString());
            Session.Contents["ptype"] = ptobj;
            txtStandard.Text = dt.Rows[0]["Standard"].ToString();
            // SetDUnit fills SelectionListPrice with the product's units from the found row.
            ProductCommonByQf.SetDUnit(dt, SelectionListPrice);
        }
        else if (dt.Rows.Count > 1)
        {
            ActiveForm = FormPtype;
        }
    }
    #endregion

    #region 客户/商品选择
    /// <summary>
    /// Shared lookup for the employee, supplier, warehouse and product commands, chosen by the
    /// sender's control ID. Each case queries by the typed text and binds its list; afterwards a
    /// single match fills the text box and session entry directly, and more than one switches to
    /// the matching list form so BaseSelEd can finish the choice.
    /// </summary>
    protected void SelBase_Click(object sender, EventArgs e)
    {
        string mes = "";
        // type changes only in the case whose ID matches the sender.
        BaseType type = BaseType.K;
        string chkstr = "";
        switch (((Command)sender).ID)
        {
            case "CommandE":
                type = BaseType.E;
                chkstr = TBE.Text.Trim();
                dt = BLLByQF.GetEmployee(chkstr);
                DataFormat.LiteDt(dt);
                EList.DataSource = dt;
                EList.DataBind();
                break;
            case "CommandBtype":
                type = BaseType.B;
                chkstr = TBBtype.Text.Trim();
                dt = BLLByQF.GetBtype(chkstr);
                DataFormat.LiteDt(dt);
                BtypeList.DataSource = dt;
                BtypeList.DataBind();
                break;
            case "CommandK":
                type = BaseType.K;
                chkstr = TBStock.Text.Trim();
                dt = BLLByQF.GetStock(chkstr);
                DataFormat.LiteDt(dt);
                StockList.DataSource = dt;
                StockList.DataBind();
                break;
            case "CommandP":
                type = BaseType.P;
                chkstr = TBPtype.Text.Trim();
                // Products cannot be looked up until the header passes CheckInfoBeforeSelP.
                if (!CheckInfoBeforeSelP())
                {
                    ActiveForm = FormHead;
                    return;
                }
                dt = BLLByQF.GetPtypeByPYName(chkstr);
                if (mes != "")
                {
                    Common.MessageBox(mes);
                    ActiveForm = FormBody;
                    return;
                }
                DataFormat.LiteDt(dt);
                PtypeList.DataSource = dt;
                PtypeList.DataBind();
                break;
        }
        // dt here holds the rows the matching case just loaded.
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        else if (dt.Rows.Count == 1)
        {
            switch (type)
            {
                case BaseType.E:
                    TBE.Text = dt.Rows[0]["FullName"].ToString();
                    // BaseConvert.GetBase turns the data row into the session object for that kind
                    // of entry.
                    Session.Contents["etype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.E);
                    break;
                case BaseType.B:
                    TBBtype.Text = dt.Rows[0]["FullName"].ToString();
                    BaseObject btobj = BaseConvert.GetBase(dt.Rows[0], BaseType.B);
                    Session.Contents["btype"] = btobj;
                    // The supplier's discount is shown through DataFormat.CutZero.
                    LabelDiscount.Text = DataFormat.CutZero(((MobileClassLibrary.BType)btobj).Discount).ToString();
                    break;
                case BaseType.K:
                    TBStock.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["ktype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.K);
                    break;
                case BaseType.P:
                    TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
                    TBPtype.Text = dt.Rows[0]["FullName"].ToString();
                    // Same product fill as the barcode path: tax at digits places, price at four,
                    // and a PType for the session.
                    txtTax.Text = NumberUtils.toRoundTrz(dt.Rows[0]["ltax"].ToString(), digits);
                    TBPrice.Text = NumberUtils.toRoundTrz(dt.Rows[0]["recprice"].ToString(), 4);
                    txtStandard.Text = dt.Rows[0]["Standard"].ToString();
                    PType ptobj = new PType();
                    ptobj.FullName = dt.Rows[0]["FullName"].ToString();
                    ptobj.UserCode = dt.Rows[0]["UserCode"].ToString();
                    ptobj.TypeId = dt.Rows[0]["TypeId"].ToString();
                    ptobj.Price = TBPrice.Text;
                    ptobj.UnitRate1 = decimal.Parse(dt.Rows[0]["UnitRate1"].ToString());
                    Session.Contents["ptype"] = ptobj;
                    ProductCommonByQf.SetDUnit(dt, SelectionListPrice);
                    break;
            }
        }
        else if (dt.Rows.Count > 1)
        {
            switch (type)
            {
                case BaseType.E:
                    ActiveForm = FormE;
                    break;
                case BaseType.B:
                    ActiveForm = FormBtype;
                    break;
                case BaseType.K:
                    ActiveForm = FormStock;
                    break;
                case BaseType.P:
                    ActiveForm = FormPtype;
                    break;
            }
        }
    }

    /// <summary>
    /// Completes a choice made on one of the list forms, keyed by the list's control ID. Each
    /// branch copies the item into the matching text box and session entry; a product choice
    /// returns to the body form and every other list to the header.
    /// </summary>
    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e)
    {
        switch (((ObjectList)sender).ID)
        {
            case "EList":
                // Item index 3 gives the display text, while the session object takes TypeId and
                // FullName by field name.
                TBE.Text = e.ListItem[3];
                EType etobj = new EType();
                etobj.TypeId = e.ListItem["TypeId"].ToString();
                etobj.FullName = e.ListItem["FullName"].ToString();
                Session.Contents["etype"] = etobj;
                break;
            case "BtypeList":
                TBBtype.Text = e.ListItem[3];
                BType btobj = new BType();
                btobj.TypeId = e.ListItem["TypeId"].ToString();
                btobj.FullName = e.ListItem["FullName"].ToString();
                Session.Contents["btype"] = btobj;
                LabelDiscount.Text = DataFormat.CutZero(btobj.Discount).ToString();
                // For account type A, field 4 of the chosen supplier item is kept in the
                // "PriceType" hidden variable.
                if (App.LoginAccountTtype == AccountTtype.A)
                {
                    HiddenVariables["PriceType"] = e.ListItem[4];
                }
                break;
            case "StockList":
                TBStock.Text = e.ListItem[3];
                KType ktobj = new KType();
                ktobj.FullName = e.ListItem["FullName"].ToString();
                ktobj.TypeId = e.ListItem["TypeId"].ToString();
                Session.Contents["ktype"] = ktobj;
                break;
            case "PtypeList":
                TBBar.Text = e.ListItem["EntryCode"];
                TBPtype.Text = e.ListItem["FullName"];
                txtStandard.Text = e.ListItem["Standard"].ToString();
                TBPrice.Text = NumberUtils.toRoundTrz(e.ListItem["recprice"].ToString(), 4);
                txtTax.Text = NumberUtils.toRoundTrz(e.ListItem["ltax"].ToString(), digits);
                PType ptobj = new PType();
                ptobj.FullName = e.ListItem["FullName"].ToString();
                ptobj.UserCode = e.ListItem["UserCode"].ToString();
                ptobj.TypeId = e.ListItem["TypeId"].ToString();
                ptobj.Price = TBPrice.Text;
                ptobj.UnitRate1 = decimal.Parse(e.ListItem["UnitRate1"].ToString());
                Session.Contents["ptype"] = ptobj;
                // The product's TypeId is also kept in ViewState under "TypeId".
                this.ViewState["TypeId"] = e.ListItem["TypeId"].ToString();
                ProductCommonByQf.SetDUnit(e, SelectionListPrice);
                break;
        }
        if (((ObjectList)sender).ID != "PtypeList")
        {
            ActiveForm = FormHead;
        }
        else
        {
            ActiveForm = FormBody;
        }
    }
    #endregion

    #region 商品销售操作
    /// <summary>
    /// Adds the body fields as a line in ptypeDt or, in edit mode, replaces the edited row.
    /// ValidateTableBody must pass, and the quantity must not exceed the session PType's Total,
    /// which holds the available quantity taken from a batch pick or restored from an edited row.
    /// </summary>
    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        if (!ValidateTableBody())
        {
            return;
        }
        // Example: with Total "10" and TBQty "12" the message names the product and both amounts
        // and nothing is added. Total is parsed as a decimal whenever a PType is in session.
        if (Session["ptype"] != null && decimal.Parse(TBQty.Text) > decimal.Parse(((PType)Session["ptype"]).Total))
        {
            string mes = ((PType)Session["ptype"]).FullName + ",数量" + TBQty.Text + "大于可销售量" + ((PType)Session["ptype"]).Total + "!!!";
            Common.MessageBox(mes);
            return;
        }

        int nowRows = 0;
        // GetDetails also records the line's unit setup in hsTable under the row's No.
        DataRow dr = GetDetails();
        PtypeLists2.DataSource = ptypeDt;

        // Modify "F" is add mode; otherwise RowNow is the 0-based index of the edited product row,
        // so its No becomes RowNow + 1, matching the 1-based numbering GetDetails uses.
        if (HiddenVariables["Modify"].ToString() == "F")
        {
            nowRows = ptypeDt.Rows.Count;
            MobileTable.AddTotalInfo(ptypeDt, dr, false, 0);
            PtypeLists2.DataBind();
        }
        else
        {
            nowRows = Convert.ToInt32(HiddenVariables["RowNow"]);
            dr["No"] = nowRows + 1;
            MobileTable.AddTotalInfo(ptypeDt, dr, true, nowRows);
            PtypeLists2.DataBind();

            HiddenVariables["Modify"] = "F";
        }
        // The bound table is kept in ViewState so CommandDel can rebind it after a delete.
        this.ViewState["PtypeList"] = PtypeLists2.DataSource;
        ClearPtype();
        // RowNow is set to Rows.Count - 2, the index of the last product row once the totals row
        // is left out: 3 products plus totals gives 2.
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
    }

    /// <summary>
    /// Loads a line picked in PtypeLists2 back into the body fields, sets Modify to "T" and RowNow
    /// to that index, so the next Add replaces it. Picking the last item, the totals row, only
    /// clears the fields.
    /// </summary>
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {
        ClearPtype();
        int nowRows = PtypeLists2.SelectedIndex;
        if (nowRows == PtypeLists2.Items.Count - 1)
        {
            return;
        }
        TBBar.Text = ptypeDt.Rows[nowRows]["EntryCode"].ToString();
        TBPtype.Text = ptypeDt.Rows[nowRows]["FullName"].ToString();
        TBPrice.Text = ptypeDt.Rows[nowRows]["recPrice"].ToString();
        TBQty.Text = ptypeDt.Rows[nowRows]["Qty"].ToString();
        TBDiscount.Text = ptypeDt.Rows[nowRows]["Discount"].ToString();
        TBTotal.Text = ptypeDt.Rows[nowRows]["Total"].ToString();
        HiddenVariables["RowNow"] = nowRows.ToString();
        HiddenVariables["Modify"] = "T";
        txtBH.Text = ptypeDt.Rows[nowRows]["jobNumber"].ToString();
        txtStandard.Text = ptypeDt.Rows[nowRows]["Standard"].ToString();
        txtValidityPeriod.Text = ptypeDt.Rows[nowRows]["ValidityPeriod"].ToString();
        txtStockUniqueID.Text = ptypeDt.Rows[nowRows]["StockUniqueID"].ToString();
        txtOutFactoryDate.Text = ptypeDt.Rows[nowRows]["OutFactoryDate"].ToString();
        txtGTypeID.Text = ptypeDt.Rows[nowRows]["GTypeID"].ToString();
        txtTax.Text = ptypeDt.Rows[nowRows]["tax"].ToString();
        txtSHHW.Text = ptypeDt.Rows[nowRows]["shhw"].ToString();
        txtSHHWID.Text = ptypeDt.Rows[nowRows]["shhwID"].ToString();
        Hashtable hsTable;
        if (this.ViewState["hsTable"] == null)
        {
            hsTable = new Hashtable();
            this.ViewState["hsTable"] = hsTable;
        }
        else
        {
            hsTable = (Hashtable)this.ViewState["hsTable"];
        }
        // The unit setup GetDetails saved under this row's No lets SetDUnit rebuild the unit list
        // as it was when the line was added.
        UnitNumByQF st = (UnitNumByQF)hsTable[ptypeDt.Rows[nowRows]["No"]];
        ProductCommonByQf.SetDUnit(st, SelectionListPrice);
        PType ptobj = new PType();
        ptobj.FullName = ptypeDt.Rows[nowRows]["FullName"].ToString();
        ptobj.UserCode = ptypeDt.Rows[nowRows]["UserCode"].ToString();
        ptobj.TypeId = ptypeDt.Rows[nowRows]["PTypeId"].ToString();
        ptobj.TaxPrice = ptypeDt.Rows[nowRows]["TaxPrice"].ToString();
        ptobj.UnitRate1 = decimal.Parse(ptypeDt.Rows[nowRows]["UnitRate1"].ToString());
        // The row's UnitRate2 column carries the PType's Total (see GetDetails), so CommandAdd's
        // quantity check uses the same available quantity again.
        ptobj.Total = ptypeDt.Rows[nowRows]["UnitRate2"].ToString();
        ptobj.Price = TBPrice.Text;
        Session.Contents["ptype"] = ptobj;
    }

    /// <summary>
    /// Deletes the row at RowNow from ptypeDt and renumbers the unit map in hsTable so each
    /// remaining entry keeps matching its row's No.
    /// </summary>
    protected void CommandDel_Click(object sender, EventArgs e)
    {
        MobileTable.DelRowInfo(ptypeDt, Convert.ToInt32(HiddenVariables["RowNow"]));
        if (this.ViewState["hsTable"] != null)
        {
            Hashtable hsTable = (Hashtable)this.ViewState["hsTable"];
            // RowNow is 0-based and No is 1-based, so the deleted line's key is RowNow + 1.
            hsTable.Remove((Convert.ToInt32(HiddenVariables["RowNow"]) + 1).ToString());
            // Entries after the deleted row move down by one, so the keys follow the new row order.
            Hashtable newTable = new Hashtable();
            foreach (DictionaryEntry item in hsTable)
            {
                if (hsTable.ContainsKey(item.Key.ToString()))
                {
                    UnitNumByQF st = (UnitNumByQF)hsTable[item.Key.ToString()];
                    int k = Convert.ToInt32(item.Key);
                    // Example: lines No 1, 2 and 3 with RowNow 1: key 2 is removed, 1 stays as it
                    // is and 3 becomes 2.
                    newTable.Add((k > Convert.ToInt32(HiddenVariables["RowNow"]) + 1 ? k - 1 : k).ToString(), st);
                }
            }
            this.ViewState["hsTable"] = newTable;
        }
        // Rebinds from the table CommandAdd saved in ViewState when there is one.
        if (this.ViewState["PtypeList"] != null)
        {
            PtypeLists2.DataSource = (DataTable)this.ViewState["PtypeList"];
        }
        PtypeLists2.DataBind();
        HiddenVariables["Modify"] = "F";
        // After a delete both edit markers return to add mode on the last product row.
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
        ClearPtype();
    }

    protected void CommandClear_Click(object sender, EventArgs e)
    {
        ClearPtype();
    }
    #endregion

    #region 保存销售单

    /// <summary>
    /// Saves the bill after checks in order: Validates.IsValidBill (a true result stops here),
    /// VidateRequredData for the header, at least one product line, and CanSave against the
    /// Application["IsReg"] flag.
    /// </summary>
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        bool bReturn = Validates.IsValidBill();
        if (bReturn)
        {
            return;
        }
        string strExplain = VidateRequredData();
        //校验
        if (strExplain != "")
        {
            Common.MessageBox("表头信息输入不完整！");
            return;
        }

        // PtypeLists2 also shows the totals row, so fewer than 2 items means no product line has
        // been added.
        if (PtypeLists2.Items.Count < 2)
        {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }
        string strTip = "";
        // When CanSave refuses, the user is told and sent to the default page and nothing is
        // saved.
        if (!CanSave(Convert.ToBoolean(Application["IsReg"]), ref strTip))
        {
            Common.MessageBox("超过录单数量，请注册正版软件后再使用！");
            Common.Redirect("~/Default.aspx");
            return;
        }
        // The date text is normalised first, then parsed and stored as yyyy-MM-dd.
        TBDate.Text = BillOperation.DealWithDate(TBDate.Text);
        Model.Bill bill = new Model.Bill();
        bill.BillCode = TBCode.Text;
        bill.BillDate = DateTime.Parse(TBDate.Text).ToString("yyyy-MM-dd");
        bill.BillName = "销售单";
        // These casts expect supplier, current user, employee and warehouse objects in session; a
        // missing one throws NullReferenceException here.
        bill.BtypeId = ((MobileClassLibrary.BType)Session.Contents["btype"]).TypeId;
        bill.CheckE = ((Model.User)Session.Contents["CurUser"]).TypeId;
        bill.EtypeId = ((MobileClassLibrary.EType)Session.Contents["etype"]).TypeId;
        bill.Explain = "";
        bill.Comment = TBComment.Text;
        bill.KtypeId = ((MobileClassLibrary.KType)Session.Contents["ktype"]).TypeId;
        decimal summoney = new decimal(0);
        // Sums TaxTotal over the product rows only, skipping rows where it has no value; the last
        // row is the totals row, and TotalQty is read from it instead.
        for (int i = 0; i < (ptypeDt.Rows.Count - 1); i++)
        {
            if (Common.HasValue(ptypeDt.Rows[i]["TaxTotal"]))
            {
                summoney += Convert.ToDecimal(ptypeDt.Rows[i]["TaxTotal"]);
            }
        }
        bill.TotalMoney = summoney;
        bill.TotalQty = Convert.ToDecimal(ptypeDt.Rows[ptypeDt.Rows.Count - 1]["Qty"]);

        #region 设置表体
        // One BillBody per product row, leaving out the totals row.
        BillBody[] billBodys = new BillBody[ptypeDt.Rows.Count - 1];
        for (int i = 0; i < ptypeDt.Rows.Count - 1; i++)
        {
            billBodys[i] = new BillBody();
            billBodys[i].BillNumberID = 0;
            billBodys[i].ChvPTypeID = ptypeDt.Rows[i]["PTypeId"].ToString();
            billBodys[i].Comment = "";
            billBodys[i].Discount = Convert.ToDecimal(ptypeDt.Rows[i]["Discount"]);
            billBodys[i].Flag = 0;
            billBodys[i].Price = Convert.ToDecimal(ptypeDt.Rows[i]["recPrice"]);
            billBodys[i].Qty = Convert.ToDecimal(ptypeDt.Rows[i]["Qty"]);
            //存回档成箱单位

            bool IsUnitOne = ptypeDt.Rows[i]["unit1"].ToString().Trim() == ptypeDt.Rows[i]["unit"].ToString().Trim();
            // A line entered in the second unit (unit equals unit2) is saved in the first unit:
            // price is divided and quantity multiplied by UnitRate1. Example: 3 at 24 with
            // UnitRate1 12 becomes 36 at 2. IsUnitTow records 2 for such lines and 1 for the rest.
            bool IsUnitTwo = ptypeDt.Rows[i]["unit2"].ToString().Trim() == ptypeDt.Rows[i]["unit"].ToString().Trim();
            int UnitFlag = 1;
            if (IsUnitTwo)
            {
                UnitFlag = 2;
                billBodys[i].Price = billBodys[i].Price / Convert.ToDecimal(ptypeDt.Rows[i]["UnitRate1"]);
                billBodys[i].Qty = Convert.ToDecimal(ptypeDt.Rows[i]["Qty"]) * Convert.ToDecimal(ptypeDt.Rows[i]["UnitRate1"]);
            }
            billBodys[i].ReachQty = 0;
            // Total is taken from the row unchanged, since quantity times price comes out the same
            // in either unit.
            billBodys[i].Total = Convert.ToDecimal(ptypeDt.Rows[i]["Total"]);

            billBodys[i].StockUniqueID = ptypeDt.Rows[i]["StockUniqueID"].ToString();
            billBodys[i].OutFactoryDate = ptypeDt.Rows[i]["OutFactoryDate"].ToString();
            billBodys[i].JobNumber = ptypeDt.Rows[i]["JobNumber"].ToString();
            billBodys[i].ValidityPeriod = ptypeDt.Rows[i]["ValidityPeriod"].ToString();
            // GTypeID is filled from the row's shhwID column, the location chosen in SHHWList or
            // taken from a batch.
            billBodys[i].GTypeID = ptypeDt.Rows[i]["shhwID"].ToString();
            billBodys[i].Tax = decimal.Parse(ptypeDt.Rows[i]["tax"].ToString());
            // Tax is a percentage: price 2 with tax 13 gives TaxPrice 2.26, and 36 units give
            // TaxTotal 81.36. Both use the converted price and quantity and are not rounded here.
            billBodys[i].TaxPrice = billBodys[i].Price + billBodys[i].Price * (billBodys[i].Tax / 100);
            billBodys[i].TaxTotal = billBodys[i].TaxPrice * billBodys[i].Qty;
            billBodys[i].ProviderID = ptypeDt.Rows[i]["ProviderID"].ToString();
            billBodys[i].GoodsOrder = ptypeDt.Rows[i]["GoodsOrder"].ToString();
            billBodys[i].OperCostPrice = ptypeDt.Rows[i]["OperCostPrice"].ToString();
            billBodys[i].IsUnitTow = UnitFlag;

        }
        #endregion
        // On a false result a failure message is shown and the entered lines stay on the page.
        if (!BLLByQF.SaveCGTHOrder(bill, billBodys))
        {
            Common.MessageBox("表体保存失败！");
            return;
        }
        // On success the user is told, Common.Redirect is called for the main page, and
        // Common.AddTrialBillNum is called.
        Common.MessageBox("保存成功！");
        Common.Redirect("../Main.aspx");
        Common.AddTrialBillNum();
    }

    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    /// <summary>
    /// Activating FormTemple redirects to ../Main.aspx through Common.Redirect.
    /// </summary>
    protected void FormTemple_Activate(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    /// <summary>
    /// Resets the bill: empties ptypeDt, calls MobileTable.AddTotalInfo with a null row before
    /// rebinding, clears supplier and comment, and fetches a new code from
    /// BillOperation.GetBillCode for the current time and account type.
    /// </summary>
    protected void ClearBill()
    {
        ptypeDt.Clear();
        MobileTable.AddTotalInfo(ptypeDt, null, false, 0);
        PtypeLists2.DataBind();
        TBBtype.Text = "";
        TBComment.Text = "";
        ((TextBox)this.FindControl("TBCode")).Text = BillOperation.GetBillCode(App.GetConStr(), "销售单", DateTime.Now, App.LoginAccountTtype);

    }
    #endregion

    /// <summary>
    /// Clears the body form's controls through Common.CtrContextClear and returns to add mode, with
    /// RowNow on the last product row (Rows.Count - 2).
    /// </summary>
    private void ClearPtype()
    {
        Common.CtrContextClear(FormBody.Controls);
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
        HiddenVariables["Modify"] = "F";
    }

    /// <summary>
    /// Looks up a tracked sale price for this product and supplier, skipped entirely when a "vip"
    /// hidden variable exists. Without the user's HasPriceTrack flag the lookup also reports a unit
    /// code through ucode; with it, unit 1 is requested.
    /// </summary>
    private void SetPriceTrack(string ptypeid, string btypeid)
    {
        if (HiddenVariables["vip"] == null)
        {
            int ucode = 0;
            decimal Price = 0;
            if (!App.LoginUser.HasPriceTrack)
            {
                Price = BLLByHH2008.GetPriceTrackBySale(btypeid, ptypeid, ref ucode);
            }
            else
            {
                Price = BLLByHH2008.GetPriceTrackBySale(btypeid, ptypeid, 1);
            }
            // A zero result leaves the current price as it is.
            if (Price != 0)
            {
                TBPrice.Text = NumberUtils.toRoundTrz(Price, 4);
            }
            // ucode is 1-based, so ucode 2 updates the Value of Items[1] and selects it; 0 means
            // no unit was reported.
            if (ucode != 0 && SelectionListPrice.Items.Count != 0)
            {
                SelectionListPrice.Items[ucode - 1].Value = TBPrice.Text;
                SelectionListPrice.SelectedIndex = ucode - 1;
            }
        }
    }

    /// <summary>
    /// Variant for a known unit code: only the price box is updated, not the unit list.
    /// </summary>
    private void SetPriceTrack(string ptypeid, string btypeid, int ucode)
    {
        if (HiddenVariables["vip"] == null)
        {
            decimal Price = BLLByHH2008.GetPriceTrackBySale(btypeid, ptypeid, ucode);

            if (Price != 0)
            {
                TBPrice.Text = NumberUtils.toRoundTrz(Price, 4);
            }
        }
    }

    /// <summary>
    /// Fills the discount box from the supplier and product discount lookup; skipped when "vip"
    /// exists and ignored when the result is zero.
    /// </summary>
    private void SaleDiscount(string ptypeid, string btypeid)
    {
        if (HiddenVariables["vip"] == null)
        {
            decimal Price = BLLByHH2008.GetSalediscount(btypeid, ptypeid);
            if (Price != 0)
            {
                TBDiscount.Text = NumberUtils.toRoundTrz(Price, 4);
            }
        }
    }

    private void SaleDiscount(string ptypeid, string btypeid, int ucode)
    {
        if (HiddenVariables["vip"] == null)
        {
            decimal Price = BLLByHH2008.GetSalediscount(btypeid, ptypeid, ucode);
            if (Price != 0)
            {
                TBDiscount.Text = NumberUtils.toRoundTrz(Price, 4);
            }
        }
    }

    /// <summary>
    /// Applies the unit picked on the price form: the item's Value is that unit's price and its
    /// Text becomes lblUnit, the unit GetDetails saves and jsNumber converts from.
    /// </summary>
    protected void CmdSetPrice_Click(object sender, EventArgs e)
    {
        if (SelectionListPrice.Selection != null)
        {
            TBPrice.Text = SelectionListPrice.Selection.Value;
            string ptypeid = ((BaseObject)Session["ptype"]).TypeId;
            string btypeid = ((BaseObject)Session["btype"]).TypeId;
            lblUnit.Text = SelectionListPrice.Selection.Text;
        }
        ActiveForm = FormBody;
    }

    protected void cmdPriceForm_Click(object sender, EventArgs e)
    {
        ActiveForm = FormSetPrice;

    }

    /// <summary>
    /// Converts the counts in txtUnit1..3 into one quantity of the selected unit. Counts become
    /// base units (unit1 as is, unit2 times UnitRate1, unit3 times UnitRate2), then are divided by
    /// the selected unit's rate. Example: rates 12 and 144 with counts 0, 2 and 1 give 168; with
    /// index 1 selected that is 14. Empty boxes count as zero, non-numeric text throws
    /// FormatException.
    /// </summary>
    private decimal GetUnitNum()
    {
        decimal ReturnValue = new decimal(0);
        if (!string.IsNullOrEmpty(txtUnit1.Text.Trim()))
        {
            decimal unit1 = decimal.Parse(txtUnit1.Text);
            ReturnValue = ReturnValue + (unit1);
        }
        if (!string.IsNullOrEmpty(txtUnit2.Text.Trim()))
        {
            decimal unit2 = ((PType)Session.Contents["ptype"]).UnitRate1 * decimal.Parse(txtUnit2.Text);
            ReturnValue = ReturnValue + (unit2);
        }
        if (!string.IsNullOrEmpty(txtUnit3.Text.Trim()))
        {
            decimal unit3 = ((PType)Session.Contents["ptype"]).UnitRate2 * decimal.Parse(txtUnit3.Text);
            ReturnValue = ReturnValue + (unit3);
        }

        // Indexes 0, 1 and 2 are taken as unit1, unit2 and unit3; any other index returns the
        // base-unit sum without rounding.
        switch (SelectionListPrice.SelectedIndex)
        {
            case 0:
                ReturnValue = NumberUtils.RoundTrz(ReturnValue , 4);
                break;
            case 1:
                ReturnValue = NumberUtils.RoundTrz(ReturnValue / ((PType)Session.Contents["ptype"]).UnitRate1, 4);
                break;
            case 2:
                ReturnValue = NumberUtils.RoundTrz(ReturnValue / ((PType)Session.Contents["ptype"]).UnitRate2, 4);
                break;
        }

        return ReturnValue;

    }
    /// <summary>
    /// 获取商品单位
    /// </summary>
    /// <returns></returns>
    private void GetUnitNum(DataRow dr, out GetUnitPrice ptype, out decimal decSum)
    {
        // Same conversion as the parameterless GetUnitNum, also recording each entered count and
        // unit label in a GetUnitPrice together with up to three list prices, the shape SetUnitHH
        // reads back.
        ptype = new GetUnitPrice();
        decSum = new decimal(0);
        if (!string.IsNullOrEmpty(txtUnit1.Text.Trim()))
        {
            decimal unit1 = decimal.Parse(txtUnit1.Text);
            ptype.IntUnit1 = unit1;
            ptype.Unit1 = lblUnit1.Text;
            decSum = decSum + (unit1);
        }

        if (!string.IsNullOrEmpty(txtUnit2.Text.Trim()))
        {
            decimal unit2 = ((PType)Session.Contents["ptype"]).UnitRate1 * decimal.Parse(txtUnit2.Text);
            ptype.IntUnit2 = decimal.Parse(txtUnit2.Text);
            ptype.Unit2 = lblUnit2.Text;
            decSum = decSum + (unit2);
        }
        if (!string.IsNullOrEmpty(txtUnit3.Text.Trim()))
        {
            decimal unit3 = ((PType)Session.Contents["ptype"]).UnitRate2 * decimal.Parse(txtUnit3.Text);
            ptype.IntUnit3 = decimal.Parse(txtUnit3.Text);
            ptype.Unit3 = lblUnit3.Text;
            decSum = decSum + (unit3);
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
        }
        // Prices come from the list items' Values, which useUnitTow and SetUnitHH set to each
        // unit's price.
        if (SelectionListPrice.Items.Count > 0)
        {
            ptype.Price1 = NumberUtils.RoundTrz(SelectionListPrice.Items[0].Value, 4);
        }
        if (SelectionListPrice.Items.Count > 1)
        {
            ptype.Price2 = NumberUtils.RoundTrz(SelectionListPrice.Items[1].Value, 4);
        }
        if (SelectionListPrice.Items.Count > 2)
        {
            ptype.Price3 = NumberUtils.RoundTrz(SelectionListPrice.Items[2].Value, 4);
        }
        // Unit names are taken from the labels at the end whether or not a count was entered for
        // them.
        ptype.Unit1 = lblUnit1.Text;
        ptype.Unit2 = lblUnit2.Text;
        ptype.Unit3 = lblUnit3.Text;
    }
    /// <summary>
    /// 获取商品单位
    /// </summary>
    /// <returns></returns>
    private void GetUnitNum(DataRow dr, out GetUnitPrice ptype)
    {
        // Describes a row's units rather than counts: IntUnit1 is 1 and IntUnit2 and IntUnit3 take
        // the row's UnitRate1 and UnitRate2, each only when the matching count box has text.
        ptype = new GetUnitPrice();
        if (!string.IsNullOrEmpty(txtUnit1.Text.Trim()))
        {
            decimal unit1 = decimal.Parse(txtUnit1.Text);
            ptype.IntUnit1 = 1;
            ptype.Unit1 = dr["Unit1"].ToString();
        }

        if (!string.IsNullOrEmpty(txtUnit2.Text.Trim()))
        {
            ptype.IntUnit2 = NumberUtils.toDecimalEZero(dr["UnitRate1"].ToString());
            ptype.Unit2 = dr["Unit2"].ToString();
        }
        if (!string.IsNullOrEmpty(txtUnit3.Text.Trim()))
        {
            ptype.IntUnit3 = NumberUtils.toDecimalEZero(dr["UnitRate2"].ToString());
            ptype.Unit3 = dr["Unit3"].ToString();
        }
    }


    /// <summary>
    /// Starts the unit list with one item named from the first row of dt, value "1"; when the user
    /// has HasTwoUnits, useUnitTow rebuilds the list from Dtemp and clears that item first.
    /// </summary>
    private void SetUnitByHH(DataTable Dtemp)
    {
        SelectionListPrice.Items.Clear();
        MobileListItem item = new MobileListItem();
        item.Text = dt.Rows[0]["unit1"].ToString();

        item.Value = "1";
        SelectionListPrice.Items.Add(item);
        if (App.LoginUser.HasTwoUnits)//本商品计量
        {
            useUnitTow(Dtemp);
        }
    }

    /// <summary>
    /// Chooses the multi-unit or single-unit list from the user's HasTwoUnits flag.
    /// </summary>
    private void SetUnitByHH(ObjectListSelectEventArgs e)
    {
        if (App.LoginUser.HasTwoUnits)//本商品计量
        {
            useUnitTow(e);
        }
        else
        {
            useUnitOne(e);
        }

    }

    /// <summary>
    /// Restores unit labels, count boxes and the price list from a GetUnitPrice. Each named unit
    /// shows its count and adds an item whose Value is its price; an unnamed one hides its label
    /// and box. List positions follow the named units in order.
    /// </summary>
    private void SetUnitHH(GetUnitPrice punum)
    {
        #region 本商品计量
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
            MobileListItem item = new MobileListItem();
            item.Text = punum.Unit1;

            item.Value = punum.Price1.ToString();
            SelectionListPrice.Items.Add(item);

        }
        else
        {

            lblUnit1.Visible = false;
            txtUnit1.Visible = false;
        }

        if (!string.IsNullOrEmpty(punum.Unit2))
        {
            lblUnit2.Text = punum.Unit2;
            txtUnit2.Text = punum.IntUnit2.ToString();
            MobileListItem item = new MobileListItem();
            item.Text = punum.Unit2;

            item.Value = punum.Price2.ToString();
            SelectionListPrice.Items.Add(item);
        }
        else
        {

            lblUnit2.Visible = false;
            txtUnit2.Visible = false;
        }

        if (!string.IsNullOrEmpty(punum.Unit3))
        {
            lblUnit3.Text = punum.Unit3;
            txtUnit3.Text = punum.IntUnit3.ToString();

            MobileListItem item = new MobileListItem();
            item.Text = punum.Unit3;
            item.Value = punum.Price3.ToString();
            SelectionListPrice.Items.Add(item);

        }
        else
        {

            lblUnit3.Visible = false;
            txtUnit3.Visible = false;
        } 
        #endregion
    }
    /// <summary>
    /// Single-unit mode: the list holds only the item's unit, with value "1".
    /// </summary>
    private void useUnitOne(ObjectListSelectEventArgs e)
    {
        #region 使用一个计量
        SelectionListPrice.Items.Clear();
        MobileListItem item = new MobileListItem();
        item.Text = e.ListItem["unit"].ToString();

        item.Value = "1";
        SelectionListPrice.Items.Add(item);
        #endregion
    }
    /// <summary>
    /// Multi-unit setup from a picked item: clears the count boxes and rebuilds the price list with
    /// one entry per named unit. Unit1 is priced at the current TBPrice; unit2 and unit3 at
    /// preprice1 times UnitRate1 or UnitRate2, rounded to 4 places, so 2.5 with rate 12 gives 30.
    /// </summary>
    private void useUnitTow(ObjectListSelectEventArgs e)
    {
        #region 使用多计量
        txtUnit1.Text = string.Empty;
        txtUnit2.Text = string.Empty;
        txtUnit3.Text = string.Empty;
        bool flagUnitone = !string.IsNullOrEmpty(e.ListItem["unit1"].ToString());
        SelectionListPrice.Items.Clear();
        if (flagUnitone)
        {
            lblUnit1.Text = e.ListItem["unit1"].ToString();
            MobileListItem item = new MobileListItem();
            item.Text = e.ListItem["unit1"].ToString();
            item.Value = TBPrice.Text;
            SelectionListPrice.Items.Add(item);
        }
        // lblUnit, the unit a line is saved in, starts as unit1 even when unit1 is empty.
        lblUnit.Text = e.ListItem["unit1"].ToString();
        lblUnit1.Visible = flagUnitone;
        txtUnit1.Visible = flagUnitone;
        bool flagUnittwo = !string.IsNullOrEmpty(e.ListItem["unit2"].ToString());
        if (flagUnittwo)
        {
            lblUnit2.Text = e.ListItem["unit2"].ToString();
            MobileListItem item = new MobileListItem();
            item.Text = e.ListItem["unit2"].ToString();
            item.Value = NumberUtils.toRoundTrz(decimal.Parse(e.ListItem["preprice1"].ToString()) * decimal.Parse(e.ListItem["UnitRate1"].ToString()), 4);
            SelectionListPrice.Items.Add(item);
        }
        lblUnit2.Visible = flagUnittwo;
        txtUnit2.Visible = flagUnittwo;

        bool flagUnitThree = !string.IsNullOrEmpty(e.ListItem["unit3"].ToString());
        if (flagUnitThree)
        {
            lblUnit3.Text = e.ListItem["unit3"].ToString();

            MobileListItem item = new MobileListItem();
            item.Text = e.ListItem["unit3"].ToString();
            item.Value = NumberUtils.toRoundTrz(decimal.Parse(e.ListItem["preprice1"].ToString()) * decimal.Parse(e.ListItem["UnitRate2"].ToString()), 4);
            SelectionListPrice.Items.Add(item);

        }
        lblUnit3.Visible = flagUnitThree;
        txtUnit3.Visible = flagUnitThree;
        SelectionListPrice.SelectedIndex = 0;
        // With no unit named at all, the first count row is still shown so a quantity can be
        // entered.
        if (!flagUnitone && !flagUnittwo && !flagUnitThree)
        {
            lblUnit1.Visible = true;
            txtUnit1.Visible = true;
        }
        #endregion
    }
    /// <summary>
    /// Same rebuild driven by the first row of a table, which must hold at least one row.
    /// </summary>
    private void useUnitTow(DataTable dtemp)
    {
        #region  使用多计量
        txtUnit1.Text = string.Empty;
        txtUnit2.Text = string.Empty;
        txtUnit3.Text = string.Empty;
        string Unit1 = dtemp.Rows[0]["unit1"].ToString();
        string Unit2 = dtemp.Rows[0]["unit2"].ToString();
        string Unit3 = dtemp.Rows[0]["unit3"].ToString();
        lblUnit.Text = dtemp.Rows[0]["unit1"].ToString();
        bool flagUnitone = !string.IsNullOrEmpty(Unit1);
        SelectionListPrice.Items.Clear();
        if (flagUnitone)
        {
            lblUnit1.Text = Unit1;
            MobileListItem item = new MobileListItem();
            item.Text = Unit1;
            item.Value = TBPrice.Text;
            SelectionListPrice.Items.Add(item);
        }
        lblUnit1.Visible = flagUnitone;
        txtUnit1.Visible = flagUnitone;
        bool flagUnittwo = !string.IsNullOrEmpty(Unit2);
        if (flagUnittwo)
        {
            lblUnit2.Text = Unit2;
            MobileListItem item = new MobileListItem();
            item.Text = Unit2;
            item.Value = NumberUtils.toRoundTrz(decimal.Parse(dtemp.Rows[0]["preprice1"].ToString()) * decimal.Parse(dtemp.Rows[0]["UnitRate1"].ToString()), 4);

            SelectionListPrice.Items.Add(item);
        }
        lblUnit2.Visible = flagUnittwo;
        txtUnit2.Visible = flagUnittwo;

        bool flagUnitThree = !string.IsNullOrEmpty(Unit3);
        if (flagUnitThree)
        {
            lblUnit3.Text = Unit3;

            MobileListItem item = new MobileListItem();
            item.Text = Unit3;
            item.Value = NumberUtils.toRoundTrz(decimal.Parse(dtemp.Rows[0]["preprice1"].ToString()) * decimal.Parse(dtemp.Rows[0]["UnitRate2"].ToString()), 4);
            SelectionListPrice.Items.Add(item);

        }
        if (!flagUnitone && !flagUnittwo && !flagUnitThree)
        {
            lblUnit1.Visible = true;
            txtUnit1.Visible = true;
        }
        SelectionListPrice.SelectedIndex = 0;
        lblUnit3.Visible = flagUnitThree;
        txtUnit3.Visible = flagUnitThree;
        #endregion
    }

    /// <summary>
    /// Splits the current quantity into the per-unit boxes with jsNumber before showing the count
    /// form.
    /// </summary>
    protected void CmdNum_Click(object sender, EventArgs e)
    {
        jsNumber();
        ActiveForm = FormSetNum;

    }

    /// <summary>
    /// Folds the per-unit counts back into one quantity of the selected unit.
    /// </summary>
    protected void CmdSetNum_Click(object sender, EventArgs e)
    {
        txtNum.Text = NumberUtils.toRoundTrz(GetUnitNum(), 4);
        ActiveForm = FormBody;
    }

    /// <summary>
    /// Builds a new ptypeDt row from the body fields and the session PType and records the line's
    /// unit setup in hsTable under its No. SelectionListPrice must hold at least one item, since
    /// unit1 is read from Items[0].
    /// </summary>
    private DataRow GetDetails()
    {
        DataRow dr = ptypeDt.NewRow();
        dr["PTypeId"] = ((PType)Session.Contents["ptype"]).TypeId;
        dr["UserCode"] = ((PType)Session.Contents["ptype"]).UserCode;
        dr["FullName"] = ((PType)Session.Contents["ptype"]).FullName;
        dr["recPrice"] = TBPrice.Text;
        dr["Qty"] = TBQty.Text;
        // Empty tax and discount boxes get defaults (defaultTax and 1) so the row and the
        // decimal.Parse calls below receive numbers.
        if (string.IsNullOrEmpty(txtTax.Text.Trim()))
        {
            txtTax.Text = defaultTax;
        }
        if (string.IsNullOrEmpty(TBDiscount.Text.Trim()))
        {
            TBDiscount.Text = "1";
        }
        dr["Discount"] = TBDiscount.Text;
        dr["tax"] = txtTax.Text;
        dr["jobNumber"] = txtBH.Text;
        dr["EntryCode"] = TBBar.Text;
        dr["unit"] = lblUnit.Text;
        dr["unit1"] = SelectionListPrice.Items[0].Text;
        if (SelectionListPrice.Items.Count > 1)
        {
            dr["unit2"] = SelectionListPrice.Items[1].Text;
        }
        dr["UnitRate1"] = ((PType)Session.Contents["ptype"]).UnitRate1;
        // The row's UnitRate2 column stores PType.Total, the available quantity; DisplayPtype
        // reads it back into Total.
        dr["UnitRate2"] = ((PType)Session.Contents["ptype"]).Total;
        dr["ValidityPeriod"] = txtValidityPeriod.Text;
        dr["OutFactoryDate"] = txtOutFactoryDate.Text;
        dr["StockUniqueID"] = txtStockUniqueID.Text;
        dr["GTypeID"] = txtGTypeID.Text;
        dr["shhw"] = txtSHHW.Text;
        dr["shhwID"] = txtSHHWID.Text;
        dr["OperCostPrice"] = txtOperCostPrice.Text;
        dr["GoodsOrder"] = txtGoodsOrder.Text;
        dr["ProviderID"] = txtProviderID.Text;
        dr["Standard"] = txtStandard.Text;
        // No is the row's 1-based position: adding with 3 products plus totals (4 rows) gives 4,
        // editing RowNow 1 gives 2.
        if (HiddenVariables["Modify"].ToString() == "F")
        {
            dr["No"] = ptypeDt.Rows.Count;
        }
        else
        {
            dr["No"] = Convert.ToInt32(HiddenVariables["RowNow"]) + 1;
        }
        // hsTable lives in ViewState so DisplayPtype can restore a line's units and CommandDel can
        // renumber them.
        Hashtable hsTable;
        if (this.ViewState["hsTable"] == null)
        {
            hsTable = new Hashtable();
            this.ViewState["hsTable"] = hsTable;
        }
        else
        {
            hsTable = (Hashtable)this.ViewState["hsTable"];
        }
        UnitNumByQF punit = new UnitNumByQF();

        punit.SelectdUnit = lblUnit.Text;
        punit.Unit1 = SelectionListPrice.Items[0].Text;
        if (SelectionListPrice.Items.Count > 1)
        {
            punit.Unit2 = SelectionListPrice.Items[1].Text;
            // The second unit's list Value is parsed as a decimal and stored as the record's
            // UnitRate1.
            punit.UnitRate1 = decimal.Parse(SelectionListPrice.Items[1].Value);
        }
        // Editing a line replaces its stored units; adding stores them under the new No.
        if (hsTable[dr["No"]] != null)
        {
            hsTable[dr["No"]] = punit;
        }
        else
        {
            hsTable.Add(dr["No"], punit);
        }
        // Tax is a percentage added to the price, and both totals are rounded to 2 places by
        // decimal.Round (midpoint to even). Example: price 10, tax 13 and qty 3 give TaxTotal
        // 33.90 and Total 30.00.
        decimal totalprice = decimal.Parse(TBPrice.Text) + decimal.Parse(TBPrice.Text) * (decimal.Parse(txtTax.Text) / 100);
        dr["TaxTotal"] = decimal.Round(decimal.Parse(TBQty.Text) * totalprice, 2);
        dr["Total"] = decimal.Round(decimal.Parse(TBQty.Text) * decimal.Parse(TBPrice.Text), 2);
        return dr;
    }

    /// <summary>
    /// Inverse of GetUnitNum: takes txtNum in the unit named by lblUnit, turns it into base units
    /// with that unit's rate, then fills the largest unit's box first and passes the remainder down
    /// with %. Example: 14 in unit2 with rates 12 and 144 is 168; unit3 gets 168 / 144 through
    /// toCutZero, remainder 24; unit2 gets 24 / 12 = 2, remainder 0; unit1 gets 0.
    /// </summary>
    private void jsNumber()
    {
        // An empty quantity counts as zero.
        if (string.IsNullOrEmpty(txtNum.Text.Trim()))
        {
            txtNum.Text = "0";
        }
        decimal Rate = 1;
        if (SelectionListPrice.Items.Count > 1)
        {
            if (lblUnit.Text == SelectionListPrice.Items[1].Text)
            {
                Rate = ((PType)Session["ptype"]).UnitRate1;
            }
        }
        if (SelectionListPrice.Items.Count > 2)
        {
            if (lblUnit.Text == SelectionListPrice.Items[2].Text)
            {
                Rate = ((PType)Session["ptype"]).UnitRate2;
            }
        }
        decimal sumnum = decimal.Parse(txtNum.Text) * Rate;
        if (SelectionListPrice.Items.Count > 2)
        {

            txtUnit3.Text = NumberUtils.toCutZero(sumnum / ((PType)Session["ptype"]).UnitRate2);
            sumnum = sumnum % (((PType)Session["ptype"]).UnitRate2);
        }
        if (SelectionListPrice.Items.Count > 1)
        {

            txtUnit2.Text = NumberUtils.toCutZero(sumnum / ((PType)Session["ptype"]).UnitRate1);
            sumnum = sumnum % (((PType)Session["ptype"]).UnitRate1);
        }
        if (SelectionListPrice.Items.Count > 0)
        {
            // The unit1 step divides and takes % by 1, so it shows the remaining base quantity
            // rounded to 4 places.
            txtUnit1.Text = NumberUtils.toRoundTrz(sumnum / 1, 4);
            sumnum = sumnum % (1);
        }

     
    }


    /// <summary>
    /// Lists the batches of the session product in the session warehouse and opens the batch form;
    /// with no product chosen only the title is set. A warehouse must be in session, since its
    /// TypeId is read directly.
    /// </summary>
    protected void CmdBH_Click(object sender, EventArgs e)
    {
        Label20.Text = "商品批次选择框(商品:" + TBPtype.Text + ")";
        if (Session["ptype"] != null)
        {
            string ptobj = ((PType)Session["ptype"]).TypeId;
            string ktobj = ((KType)Session["ktype"]).TypeId;
            DataTable dt = BLLByQF.Gp_SelectBatchOrder(ptobj, ktobj);
            // When the second unit is selected, batch quantities are divided by UnitRate1 to match
            // it: 36 with rate 12 shows as 3.
            if (SelectionListPrice.SelectedIndex == 1)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    decimal Rate = 1;
                    if (Session.Contents["ptype"] != null)
                    {
                        Rate = ((PType)Session["ptype"]).UnitRate1;
                    }

                    dt.Rows[i]["qty"] = decimal.Parse(dt.Rows[i]["qty"].ToString()) / Rate;
                    dt.Rows[i]["recqty"] = decimal.Parse(dt.Rows[i]["recqty"].ToString()) / Rate;
                }
            }
            DataFormat.LiteDtcz(dt);
            BatchOrderList.DataSource = dt;
            BatchOrderList.DataBind();
            ActiveForm = FormBH;
        }

    }

    /// <summary>
    /// Copies the chosen batch into the body: batch number, location, dates as short dates when
    /// present, stock ID, supplier and cost fields and price, and puts the batch's recqty into the
    /// PType's Total, which CommandAdd checks quantities against.
    /// </summary>
    protected void BatchOrderList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        txtBH.Text = e.ListItem["JobNumber"].ToString();
        txtGTypeID.Text = e.ListItem["GTypeID"].ToString();
        if (!string.IsNullOrEmpty(e.ListItem["OutFactoryDate"].ToString()))
        {
            txtOutFactoryDate.Text = DateTime.Parse(e.ListItem["OutFactoryDate"].ToString()).ToShortDateString();
        }
        if (!string.IsNullOrEmpty(e.ListItem["ValidityPeriod"].ToString()))
        {
            txtValidityPeriod.Text = DateTime.Parse(e.ListItem["ValidityPeriod"].ToString()).ToShortDateString();
        }
        txtStockUniqueID.Text = e.ListItem["StockUniqueID"].ToString();
        txtGTypeID.Text = e.ListItem["GTypeID"].ToString();
        ((PType)Session["ptype"]).TaxPrice = (e.ListItem["taxprice"]).ToString();
        txtSHHW.Text = e.ListItem["GfullName"].ToString();
        txtSHHWID.Text = e.ListItem["GTypeID"].ToString();
        TBPrice.Text = e.ListItem["price"].ToString();
        if (Session["ptype"] != null)
        {
            ((PType)Session["ptype"]).Total = e.ListItem["recqty"].ToString();
        }
        txtProviderID.Text = e.ListItem["ProviderID"].ToString();
        txtOperCostPrice.Text = e.ListItem["OperCostPrice"].ToString();
        txtGoodsOrder.Text = e.ListItem["GoodsOrder"].ToString();
        // RefreshUnitPrice updates the unit price list from the batch price.
        ProductCommonByQf.RefreshUnitPrice(TBPrice.Text, SelectionListPrice);
        ActiveForm = FormBody;
    }

    /// <summary>
    /// Loads the locations of the session warehouse into SHHWList; a warehouse must be chosen
    /// first.
    /// </summary>
    protected void CmdSHHW_Click(object sender, EventArgs e)
    {
        ActiveForm = FormSHHW;
        string KTid = ((KType)Session.Contents["ktype"]).TypeId;
        DataTable dt = BLLByQF.GetSHHW(KTid);
        SHHWList.DataSource = dt;
        SHHWList.DataBind();

    }


    /// <summary>
    /// The chosen location fills both the name box and the ID box that GetDetails saves as shhwID.
    /// </summary>
    protected void SHHWList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        txtSHHW.Text = e.ListItem["fullname"].ToString();
        txtSHHWID.Text = e.ListItem["typeid"].ToString();
        ActiveForm = FormBody;
    }

}
