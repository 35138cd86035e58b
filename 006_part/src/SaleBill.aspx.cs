/*
 * Drives a multi-screen mobile page for entering and saving a sales bill. FormHead collects the
 * header fields, and a picker form for each field and for goods runs a search. Each picker's
 * selection event copies the chosen record into a text box and into a typed object (Btype, Ktype,
 * Etype, Ptype), then switches back to a form. FormBody edits one goods line at a time: picking
 * goods fills in price and discount, and Add validates the header and the line before appending a
 * row to OrderList, whose last row holds the totals. Confirm builds a Bill and one BillBody per
 * non-total row, saves them through BllByV3.SaveBill and clears the session on success. The header
 * must pass its checks before goods can be searched, because pricing the picked goods reads the
 * chosen trading party.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Web.UI.MobileControls;
using Model;
using PageCommon;
using AppCodeCommon;
using Procedures;

public partial class MobileWeb_Bill_SaleBill : GoodsBill
{
    /// <summary>
    /// Saved as the bill's BillName and passed to V3_GetNewTBCode when ClearBill fetches a new bill
    /// code.
    /// </summary>
    const string strOrderType = "销售单";
    /// <summary>
    /// Bill type code passed to the goods searches and, through GetArgs, to the multi-unit control.
    /// </summary>
    const string OrderType = "11";
    const int digits = 2;
    #region 控件声明

    protected global::System.Web.UI.MobileControls.Label Label16;
    protected global::System.Web.UI.MobileControls.Command Commandhead;
    protected global::System.Web.UI.MobileControls.Label Label2;
    protected global::System.Web.UI.MobileControls.Command Commandbody;
    protected global::System.Web.UI.MobileControls.Label Label6;
    protected global::System.Web.UI.MobileControls.Label TBDate;
    protected global::System.Web.UI.MobileControls.Command CommandDate;
    protected global::System.Web.UI.MobileControls.Label Label5;
    protected global::System.Web.UI.MobileControls.Label TBCode;
    protected global::System.Web.UI.MobileControls.Label Label4;
    protected global::System.Web.UI.MobileControls.TextBox TBE;
    protected global::System.Web.UI.MobileControls.Command CommandEtype;
    protected global::System.Web.UI.MobileControls.Label Label3;
    protected global::System.Web.UI.MobileControls.TextBox TBBtype;
    protected global::System.Web.UI.MobileControls.Command CommandBtype;
    protected global::System.Web.UI.MobileControls.Label Labeldate;
    protected global::System.Web.UI.MobileControls.Label TBArriveDate;
    protected global::System.Web.UI.MobileControls.Command CommandArrive;
    protected global::System.Web.UI.MobileControls.Label Label7;
    protected global::System.Web.UI.MobileControls.TextBox TBStock;
    protected global::System.Web.UI.MobileControls.Command CommandK;
    protected global::System.Web.UI.MobileControls.Label Labelvip;
    protected global::System.Web.UI.MobileControls.TextBox TBVip;
    protected global::System.Web.UI.MobileControls.Command CommandVip;
    protected global::System.Web.UI.MobileControls.Label Label9;
    protected global::System.Web.UI.MobileControls.TextBox TBComment;
    protected global::System.Web.UI.MobileControls.Command Command4;
    protected global::System.Web.UI.MobileControls.Label LabelDiscount;
    protected global::System.Web.UI.MobileControls.Panel Panel1;
    protected global::System.Web.UI.MobileControls.Form FormHead;
    protected global::System.Web.UI.MobileControls.Calendar Calendar2;
    protected global::System.Web.UI.MobileControls.Form FormArrDate;
    protected global::WebControls_BtypeControl BtypeControl;
    protected global::System.Web.UI.MobileControls.Form FormBtype;
    protected global::System.Web.UI.MobileControls.Form FormTemple;
    protected global::WebUserControl2 PtypeControl;
    protected global::System.Web.UI.MobileControls.Form FormPtype;
    protected global::WebControls_StypeControl StypeControl;
    protected global::System.Web.UI.MobileControls.Form FormStock;
    protected global::WebControls_WebUserControl EtypeControl1;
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
    protected global::System.Web.UI.MobileControls.Label lblUnit;
    protected global::System.Web.UI.MobileControls.Command cmdPriceForm;
    protected global::System.Web.UI.MobileControls.Label Label11;
    protected global::System.Web.UI.MobileControls.TextBox TBQty;
    protected global::System.Web.UI.MobileControls.Label Label12;
    protected global::System.Web.UI.MobileControls.TextBox TBPrice;
    protected global::System.Web.UI.MobileControls.Label Label13;
    protected global::System.Web.UI.MobileControls.TextBox TBDiscount;
    protected global::System.Web.UI.MobileControls.Label Label14;
    protected global::System.Web.UI.MobileControls.Label TBTotal;
    protected global::System.Web.UI.MobileControls.Command CommandAdd;
    protected global::System.Web.UI.MobileControls.Command CommandClear;
    protected global::System.Web.UI.MobileControls.Command CommandDel;
    protected global::System.Web.UI.MobileControls.Label LError;
    protected global::System.Web.UI.MobileControls.Label LabelIndex;
    protected global::System.Web.UI.MobileControls.Panel Panel2;
    protected global::System.Web.UI.MobileControls.ObjectList PtypeLists;
    protected global::System.Web.UI.MobileControls.Panel Panel4;
    protected global::System.Web.UI.MobileControls.Command CommandConfirm;
    protected global::System.Web.UI.MobileControls.Command Command2;
    protected global::System.Web.UI.MobileControls.Panel Panel3;
    protected global::System.Web.UI.MobileControls.Form FormBody;
    protected global::WebControls_MultiUnitsControlV3 MultiUnitsCtr;
    protected global::System.Web.UI.MobileControls.Form FormMultiUnits;
    #endregion

    #region 数据验证方法
    /// <summary>
    /// Checks the header in a fixed order: code, handler, trading party, stock. Each selection must
    /// exist both as an object and as non-empty text, so a name typed without using the picker
    /// fails. The first failing check throws, its message is shown and false is returned, so one
    /// problem is reported per attempt. Reading this property shows a message box as a side effect.
    /// </summary>
    private bool CheckOrderHead
    {
        get
        {
            try
            {
                PageChecker.CheckTextCtrEmpty(TBCode, "单据编号");

                PageChecker.CheckNull(Etype, "经手人");
                PageChecker.CheckTextCtrEmpty(TBE, "经手人");

                PageChecker.CheckNull(Btype, "往来单位");
                PageChecker.CheckTextCtrEmpty(TBBtype, "往来单位");

                PageChecker.CheckNull(Ktype, "出货仓库");
                PageChecker.CheckTextCtrEmpty(TBStock, "出货仓库");
            }
            catch (Exception ex)
            {
                MobileClassLibrary.Common.MessageBox(ex.Message);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Checks the line being edited: a goods selection and valid quantity, name, price and discount
    /// text through PageChecker. It then recomputes the amount from the parsed boxes, and on any
    /// error shows the message and returns false.
    /// </summary>
    private bool CheckOrderBody
    {
        get
        {
            try
            {
                PageChecker.CheckNull(Ptype, "商品");
                PageChecker.CheckOrderQtyControl(TBQty);
                PageChecker.CheckOrderPtypeControl(TBPtype);
                PageChecker.CheckOrderPriceControl(TBPrice);
                PageChecker.CheckOrderDiscountControl(TBDiscount);

                decimal tqty = 0;
                decimal.TryParse(TBQty.Text, out tqty);

                decimal price = 0;
                decimal.TryParse(TBPrice.Text, out price);

                decimal discount = 0;
                decimal.TryParse(TBDiscount.Text, out discount);

                decimal ttotal = MobileClassLibrary.DataFormat.V3Qty(tqty) * MobileClassLibrary.DataFormat.V3Price(price) * MobileClassLibrary.DataFormat.V3Price(discount);

                // "#.##" formats zero as an empty string, so an amount of zero, for example from
                // quantity 0, is rejected here as invalid.
                PageChecker.ThrowException(string.IsNullOrEmpty(ttotal.ToString("#.##")), "无效的计算金额!");
            }
            catch (Exception ex)
            {
                MobileClassLibrary.Common.MessageBox(ex.Message);
                return false;
            }

            return true;
        }
    }
    #endregion

    /// <summary>
    /// The user controls' selection handlers are attached on every request because delegate
    /// subscriptions are not kept across postbacks. Without this, picker selections would never
    /// reach this page.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // Without a second unit, the unit label ends its line (BreakAfter), so the next control
        // starts on a new line.
        if (!App.LoginUser.HasTwoUnits)
        {
            lblUnit.BreakAfter = true;
        }
        PtypeControl.SelectedPtype_Click += new WebUserControl2.SelectedPtypeHandle(PtypeControl_SelectedPtype_Click);
        BtypeControl.SelectedBtype_Click += new WebControls_BtypeControl.SelectedBtypeHandle(BtypeControl_SelectedBtype_Click);
        StypeControl.SelectedStype_Click += new WebControls_StypeControl.SelectedStypeHandle(StypeControl_SelectedStype_Click);
        EtypeControl1.SelectedEtype_Click += new WebControls_WebUserControl.SelectedEtypeHandle(EtypeControl1_SelectedEtype_Click);
        MultiUnitsCtr.Config_Click += new WebControls_MultiUnitsControlV3.ConfigHandle(MultiUnitsCtr_Config_Click);
        MultiUnitsCtr.Back_Click += new WebControls_MultiUnitsControlV3.BackHandle(MultiUnitsCtr_Back_Click);
    }
    /// <summary>
    /// Leaving the multi-unit screen this way returns to the line editor without touching price,
    /// unit or UnitCode.
    /// </summary>
    private void MultiUnitsCtr_Back_Click(object sender, System.EventArgs e)
    {
        ActiveForm = FormBody;
    }

    /// <summary>
    /// Applies the unit chosen on the multi-unit screen. The unit's price goes into the price box,
    /// its name into lblUnit and its code into UnitCode, which GetDetails later stores in the row.
    /// The line total is then recomputed as price × quantity × discount, e.g. 6 × 10 × 0.9 = 54
    /// before V3Total formatting.
    /// </summary>
    private void MultiUnitsCtr_Config_Click(object sender, System.EventArgs e)
    {
        decimal price = MobileClassLibrary.DataFormat.V3Price(MultiUnitsCtr.CurrentPrice);
        TBPrice.Text = price.ToString();
        lblUnit.Text = MultiUnitsCtr.CurrentUnit;
        UnitCode = MultiUnitsCtr.CurrentUnitCode;

        decimal tqty = 0;
        decimal.TryParse(TBQty.Text, out tqty);
        decimal discount = 1;
        decimal.TryParse(TBDiscount.Text, out discount);
        TBTotal.Text = MobileClassLibrary.DataFormat.V3Total(price * tqty * discount).ToString();
        ActiveForm = FormBody;
    }

    /// <summary>
    /// Opens the trading-party picker. Empty text searches with no filter or mode; otherwise the
    /// trimmed text is matched against full name or user code. The search also carries the operator
    /// id.
    /// </summary>
    protected void CommandBtype_Click(object sender, EventArgs e)
    {
        SearchBtype search = new SearchBtype();
        search.SearchType = "Btype";
        search.Btype = "1";
        search.OperatorID = App.LoginUser.TypeId;
        search.Parid = "";
        if (TBBtype.Text != "")
        {
            search.SearchMode = "FullNameOrUserCode";
            search.FullName = TBBtype.Text.Trim();
        }
        else
        {
            search.FullName = "";
            search.SearchMode = "";
        }

        BtypeControl.ExecuteSearch(search);
        ActiveForm = FormBtype;
    }

    /// <summary>
    /// Copies the chosen party into TBBtype and into Btype as a new BType holding name, id and user
    /// code. CheckOrderHead, pricing and the saved bill all read Btype, not the text box.
    /// </summary>
    private void BtypeControl_SelectedBtype_Click(object sender, System.EventArgs e)
    {
        TBBtype.Text = BtypeControl.RetBtypeInfo.FullName;
        MobileClassLibrary.BType btype = new MobileClassLibrary.BType();
        btype.FullName = BtypeControl.RetBtypeInfo.FullName;
        btype.TypeId = BtypeControl.RetBtypeInfo.TypeID;
        btype.UserCode = BtypeControl.RetBtypeInfo.UserCode;
        Btype = btype;
        ActiveForm = FormHead;
    }

    /// <summary>
    /// Opens the stock picker in the same way as the party picker. The search also carries the page
    /// title text from Label16 as BillName, and empty text leaves the search mode empty.
    /// </summary>
    protected void CommandK_Click(object sender, System.EventArgs e)
    {
        SearchStype search = new SearchStype();
        search.SearchType = "stock";
        search.Parid = "";
        search.OperatorID = App.LoginUser.TypeId;//按权限

        string fullName = TBStock.Text.Trim();
        string searchMode = "";
        search.FullName = fullName;
        search.BillName = Label16.Text.Trim();
        if (fullName != "")
        {
            searchMode = "FullNameOrUserCode";
        }
        search.SearchMode = searchMode;
        StypeControl.ExecuteSearch(search);
        ActiveForm = FormStock;
    }

    /// <summary>
    /// Stores the chosen stock in TBStock and in Ktype; CheckOrderHead and the saved bill's KtypeId
    /// rely on Ktype.
    /// </summary>
    private void StypeControl_SelectedStype_Click(object sender, System.EventArgs e)
    {
        string stockname = StypeControl.RetStypeInfo.FullName;
        TBStock.Text = stockname;
        MobileClassLibrary.KType ktype = new MobileClassLibrary.KType();
        ktype.FullName = StypeControl.RetStypeInfo.FullName;
        ktype.TypeId = StypeControl.RetStypeInfo.TypeID;
        ktype.UserCode = StypeControl.RetStypeInfo.UserCode;
        Ktype = ktype;
        ActiveForm = FormHead;
    }

    /// <summary>
    /// Fills the line editor from the chosen goods. Order matters: Ptype must be set before
    /// GetPtypePriceAndDiscount, which reads the Ptype and Btype ids. SetVIP runs after it, so a
    /// card price or discount overwrites the looked-up values. UnitCode is reset to 1, matching the
    /// unit1 name shown in lblUnit.
    /// </summary>
    private void PtypeControl_SelectedPtype_Click(object sender, System.EventArgs e)
    {
        TBBar.Text = PtypeControl.RetPtypeInfo.BarCode;
        TBPtype.Text = PtypeControl.RetPtypeInfo.FullName;
        // The goods picker raises its event with ObjectListSelectEventArgs, whose list item
        // carries the goods columns read below; any other argument type would make this cast
        // throw.
        ObjectListSelectEventArgs para = (ObjectListSelectEventArgs)e;
        Ptype = SetPtypeInfo(para);
        lblUnit.Text = para.ListItem["unit1"].ToString();
        GetPtypePriceAndDiscount();
        SetVIP(para);
        UnitCode = 1;
        ActiveForm = FormBody;
    }

    /// <summary>
    /// Builds a PType from the typeid, FullName, unit1, unit2 and UnitRate1 columns of the chosen
    /// list item. decimal.Parse throws if the UnitRate1 text is not a number.
    /// </summary>
    public MobileClassLibrary.PType SetPtypeInfo(System.Web.UI.MobileControls.ObjectListSelectEventArgs e)
    {
        MobileClassLibrary.PType ptype = new MobileClassLibrary.PType();
        ptype.TypeId = e.ListItem["typeid"].ToString();
        ptype.FullName = e.ListItem["FullName"].ToString();
        ptype.Unit1 = e.ListItem["unit1"].ToString();
        ptype.Unit2 = e.ListItem["unit2"].ToString();
        ptype.UnitRate1 = decimal.Parse(e.ListItem["UnitRate1"].ToString());
        return ptype;
    }

    /// <summary>
    /// Applies card pricing to the line, but only once a card has been registered through
    /// CheckVip_Click. It leaves the line unchanged when the item's card discount plus card price
    /// equals -2 in the Std version or 0 in the Pro version, or when the card's discount type is 0
    /// or less. Type 5 writes the card price into the price box, types 1 to 4 write the card
    /// discount into the discount box, and other types change nothing.
    /// </summary>
    private void SetVIP(ObjectListSelectEventArgs e)
    {
        if (HiddenVariables["vip"] == null)
        {
            return;
        }
        // CheckVIP stores discounttype in ViewState; when it is missing the value counts as 0 and
        // the method stops further down.
        int vipType = Convert.ToInt32(ViewState["discounttype"] ?? 0);
        double discount = Convert.ToDouble(e.ListItem["VipDiscount"]);
        double price = Convert.ToDouble(e.ListItem["VipPrice"]);

        if (MobileClassLibrary.SoftVersion.Std == App.softVertion && (discount + price == -2))
        {
            return;
        }
        if (MobileClassLibrary.SoftVersion.Pro == App.softVertion && (discount + price == 0))
        {
            return;
        }
        if (vipType <= 0)
        {
            return;
        }

        if (vipType == 5)
        {
            TBPrice.Text = price.ToString();
        }
        if (vipType >= 1 
            && vipType < 5)
        {
            TBDiscount.Text = discount.ToString();
        }
    }

    /// <summary>
    /// Stores the chosen handler's name, id and user code in TBE and Etype; CheckOrderHead and the
    /// bill's EtypeId later read Etype.
    /// </summary>
    private void EtypeControl1_SelectedEtype_Click(object sender, System.EventArgs e)
    {
        string etypename = EtypeControl1.RetPtypeInfo.FullName;
        TBE.Text = etypename;
        MobileClassLibrary.EType etype = new MobileClassLibrary.EType();
        etype.FullName = EtypeControl1.RetPtypeInfo.FullName;
        etype.TypeId = EtypeControl1.RetPtypeInfo.TypeID;
        etype.UserCode = EtypeControl1.RetPtypeInfo.UserCode;
        Etype = etype;
        ActiveForm = FormHead;
    }

    protected void CommandDate_Click(object sender, System.EventArgs e)
    {
        ActiveForm = FormDate;
    }

    /// <summary>
    /// The short date string uses the current culture, and CommandConfirm parses it back with
    /// DateTime.Parse under the same culture.
    /// </summary>
    protected void Calendar1_SelectionChanged(object sender, System.EventArgs e)
    {
        TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        ActiveForm = FormHead;
    }

    protected void CommandArrive_Click(object sender, System.EventArgs e)
    {
        ActiveForm = FormArrDate;
    }

    /// <summary>
    /// The arrival date is only displayed here; CommandConfirm does not copy it into the Bill.
    /// </summary>
    protected void Calendar2_SelectionChanged(object sender, System.EventArgs e)
    {
        TBArriveDate.Text = Calendar2.SelectedDate.ToShortDateString();
        ActiveForm = FormHead;
    }

    protected void ActiveFormhead(object sender, System.EventArgs e)
    {
        ActiveForm = FormHead;
    }

    /// <summary>
    /// Clears any card number that was typed but not registered through CheckVip_Click, because
    /// CommandConfirm treats any non-empty TBVip as the bill's card code.
    /// </summary>
    protected void ConvertFormbody(object sender, System.EventArgs e)
    {
        ActiveForm = FormBody;
        if (!HiddenVariables.Contains("vip"))
        {
            TBVip.Text = "";
        }
    }

    /// <summary>
    /// The header and body command titles switch on whether the login account type is PosOrder.
    /// </summary>
    protected void FormIni(object sender, System.EventArgs e)
    {
        Commandhead.Text = App.LoginAccountTtype == MobileClassLibrary.AccountTtype.PosOrder ? "销售单表头" : "销售出库单表头";
        Commandbody.Text = App.LoginAccountTtype == MobileClassLibrary.AccountTtype.PosOrder ? "销售单表体" : "销售出库单表体";
        Commandhead1.Text = App.LoginAccountTtype == MobileClassLibrary.AccountTtype.PosOrder ? "销售单表头" : "销售出库单表头";
        Commandbody1.Text = App.LoginAccountTtype == MobileClassLibrary.AccountTtype.PosOrder ? "销售单表体" : "销售出库单表体";
    }

    /// <summary>
    /// Adds the edited line. Both the header and the line must validate first. GetDetails then
    /// builds a row that MobileTable.DataTableAddRow places in OrderList, the list is rebound from
    /// a copy of the table's default view, and the editor is cleared for the next line.
    /// </summary>
    protected void CommandAdd_Click(object sender, System.EventArgs e)
    {
        if (!CheckOrderHead)
        {
            return;
        }
        if (!CheckOrderBody)
        {
            return;
        }

        DataRow drtemp = GetDetails();
        MobileTable.DataTableAddRow(OrderList, drtemp);
        DataTable dt = OrderList.DefaultView.ToTable();
        PtypeLists.DataSource = dt;
        PtypeLists.DataBind();
        ClearPtype();
    }

    /// <summary>
    /// Turns the editor's contents into a new OrderList row. Price, quantity and discount are
    /// parsed and normalised through the V3 formatters. Total and jsTotal both hold price ×
    /// quantity × discount, e.g. 12.5 × 4 × 0.9 = 45. No carries drno, which ClearPtype empties and
    /// DisplayPtype sets to the number of the row being edited. EntryCode keeps the barcode text.
    /// </summary>
    public DataRow GetDetails()
    {
        DataRow drtemp = OrderList.NewRow();
        drtemp["PTypeId"] = Ptype.TypeId;
        drtemp["UserCode"] = Ptype.UserCode;
        drtemp["FullName"] = Ptype.FullName;
        drtemp["unit"] = lblUnit.Text;
        drtemp["unit1"] = Ptype.Unit1;
        drtemp["unit2"] = Ptype.Unit2;
        drtemp["UnitRate1"] = Ptype.UnitRate1;
        drtemp["unitCode"] = UnitCode;

        drtemp["No"] = drno;

        decimal recprice = 0;
        decimal.TryParse(TBPrice.Text, out recprice);
        recprice = MobileClassLibrary.DataFormat.V3Price(recprice);
        drtemp["recPrice"] = recprice.ToString();

        decimal qty = 0;
        // An unparsable quantity leaves 0, which makes this row's totals 0.
        if (decimal.TryParse(TBQty.Text, out qty))
        {
            qty = MobileClassLibrary.DataFormat.V3Qty(qty);
        }
        drtemp["Qty"] = qty.ToString();

        decimal dis = 0;
        if (decimal.TryParse(TBDiscount.Text, out dis))
        {
            dis = MobileClassLibrary.DataFormat.V3Discount(dis);
        }
        drtemp["Discount"] = dis.ToString();

        drtemp["Total"] = MobileClassLibrary.DataFormat.V3Total(recprice * qty * dis).ToString();
        drtemp["jsTotal"] = MobileClassLibrary.DataFormat.V3Total(recprice * qty * dis).ToString();//为计算折后价
        drtemp["EntryCode"] = TBBar.Text;

        return drtemp;
    }

    /// <summary>
    /// Loads the selected list row back into the editor. Selecting the last item, the totals row,
    /// does nothing. The list index is used directly as the OrderList row index. Ptype is fetched
    /// again from the database by the row's full name through GetBaseByName, rather than rebuilt
    /// from the stored id.
    /// </summary>
    protected void DisplayPtype(object sender, System.Web.UI.MobileControls.ObjectListSelectEventArgs e)
    {
        string temp = "";
        int rowid = PtypeLists.SelectedIndex;
        if (rowid == PtypeLists.Items.Count - 1)
        {
            return;
        }
        TBBar.Text = OrderList.Rows[rowid]["EntryCode"].ToString();
        TBPtype.Text = OrderList.Rows[rowid]["FullName"].ToString();
        TBPrice.Text = OrderList.Rows[rowid]["recPrice"].ToString();
        TBQty.Text = OrderList.Rows[rowid]["Qty"].ToString();
        TBDiscount.Text = OrderList.Rows[rowid]["Discount"].ToString();
        TBTotal.Text = OrderList.Rows[rowid]["jsTotal"].ToString();
        lblUnit.Text = OrderList.Rows[rowid]["unit"].ToString();

        drno = OrderList.Rows[rowid]["no"].ToString();
        int unitCode = 1;
        int.TryParse(OrderList.Rows[rowid]["UnitCode"].ToString(), out unitCode);
        UnitCode = unitCode;

        Ptype = (MobileClassLibrary.PType)MobileClassLibrary.BaseConvert.GetBaseByName(OrderList.Rows[rowid]["FullName"].ToString(), MobileClassLibrary.BaseType.Ptype, App.GetConStr(), ref temp);
    }

    /// <summary>
    /// Removes a row through MobileTable.DataTableDelRow, rebinds the list to OrderList itself and
    /// clears the editor.
    /// </summary>
    protected void CommandDel_Click(object sender, System.EventArgs e)
    {
        MobileTable.DataTableDelRow(OrderList);
        PtypeLists.DataSource = OrderList;
        PtypeLists.DataBind();
        ClearPtype();
    }

    protected void CommandClear_Click(object sender, System.EventArgs e)
    {
        ClearPtype();
    }

    /// <summary>
    /// Checks six header text fields for emptiness in order. Only the first empty one is reported,
    /// and false is returned after its message is shown.
    /// </summary>
    private bool RequireFieldValid()//不能为空验证
    {
        try
        {
            PageChecker.CheckEmptyField(TBDate, "录单日期");
            PageChecker.CheckEmptyField(TBCode, "单据编号");
            PageChecker.CheckEmptyField(TBE, "经手人");
            PageChecker.CheckEmptyField(TBBtype, "往来单位");
            PageChecker.CheckEmptyField(TBArriveDate, "到货日期");
            PageChecker.CheckEmptyField(TBStock, "到货仓库");
        }
        catch (Exception ex)
        {
            MobileClassLibrary.Common.MessageBox(ex.Message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Saves the bill. The checks run in this order: the header, at least one goods row, a bill
    /// date no earlier than the period start ZT.orderDate, IsValidBill, then bill-code uniqueness.
    /// After that the Bill and its bodies are built and saved.
    /// </summary>
    protected void CommandConfirm_Click(object sender, System.EventArgs e)//保存销售单
    {
        if (!CheckOrderHead)
        {
            return;
        }
        // The list's last item is the totals row, so fewer than two items means there are no goods
        // lines.
        if (PtypeLists.Items.Count < 2)
        {
            MobileClassLibrary.Common.MessageBox("请至少选择一种商品！");
            return;
        }

        //确定单据日期与本期开始日期一致性验证
        if (DateTime.Parse(TBDate.Text) < DateTime.Parse(MobileClassLibrary.ZT.orderDate))
        {
            string tempstr = string.Format("录单日期小于本期开始日期，不能保存！本期开始时间为{0}", MobileClassLibrary.ZT.orderDate);
            MobileClassLibrary.Common.MessageBox(tempstr);
            return;
        }
        // A true result from IsValidBill stops the save here without a message from this method.
        bool limitInfo = MobileClassLibrary.Validates.IsValidBill();
        if (limitInfo)
        {
            return;
        }
        //检测单据编号是否已经存在
        Bill bill = new Bill();

        string tip = "";
        // If the entered code is already used, V3_CreateSale_BillCode supplies a replacement. The
        // user learns of the change through tip, but only after a successful save.
        bool billCodeUsed = BillCodeHelper.IsBillCodeAlreadyUsed("销售出库单", TBCode.Text);
        if (billCodeUsed)
        {
            string newbillcode = BillCodeHelper.V3_CreateSale_BillCode();
            bill.BillCode = newbillcode;
            tip = string.Format("单据编号{0}已存在，系统自动修改为{1}", TBCode.Text, newbillcode);
        }
        else
        {
            bill.BillCode = TBCode.Text;
        }

        DateTime tempDate = DateTime.Parse(TBDate.Text);
        // Stored as yyyy-MM-dd, whatever culture the date was displayed in.
        bill.BillDate = tempDate.ToString("yyyy-MM-dd");
        bill.BillName = strOrderType;
        bill.BtypeId = Btype.TypeId;
        // CheckE records the logged-in user's id.
        bill.CheckE = App.LoginUser.TypeId;
        bill.EtypeId = Etype.TypeId;

        bill.KtypeId = Ktype.TypeId;
        bill.Explain = TBComment.Text;

        //外理最后一行合计项
        bill.TotalMoney = Convert.ToDecimal(OrderList.Rows[OrderList.Rows.Count - 1]["jsTotal"]);
        bill.TotalQty = Convert.ToDecimal(OrderList.Rows[OrderList.Rows.Count - 1]["Qty"]);

        // Without a card, VipDisCount is 1 for the default account type and 100 for any other.
        // With a card, non-default accounts take HiddenVariables["vipdiscount"], which
        // CheckVip_Click fills with the card's discounttype.
        if (TBVip.Text == "")
        {
            bill.VipCode = "";
            bill.VipDisCount = App.LoginAccountTtype == default(MobileClassLibrary.AccountTtype) ? 1 : 100;
        }
        else
        {
            bill.VipCode = TBVip.Text;

            if (App.LoginAccountTtype == default(MobileClassLibrary.AccountTtype))
            {
                bill.VipDisCount = 1;
            }
            else
            {
                bill.VipDisCount = Convert.ToDecimal(HiddenVariables["vipdiscount"].ToString());
            }
        }

        // One body per goods row, with the totals row excluded by Count - 1. For example, 3 goods
        // rows plus totals make 4 rows and an array of 3.
        BillBody[] billbody = new BillBody[OrderList.Rows.Count - 1];
        for (int i = 0; i < OrderList.Rows.Count - 1; i++)//最后一行为合计项
        {
            billbody[i] = new BillBody();
            billbody[i].BillNumberID = 0;//需在表头保存后获取
            billbody[i].ChvPTypeID = OrderList.Rows[i]["PTypeId"].ToString();
            billbody[i].Comment = "";
            billbody[i].Discount = Convert.ToDecimal(OrderList.Rows[i]["Discount"]);
            billbody[i].Flag = 0;
            billbody[i].Price = Convert.ToDecimal(OrderList.Rows[i]["recPrice"]);
            billbody[i].Qty = Convert.ToDecimal(OrderList.Rows[i]["Qty"]);
            billbody[i].ReachQty = 0;
            billbody[i].Total = Convert.ToDecimal(OrderList.Rows[i]["Total"]);//含税合计
            // A row counts as being in the second unit when its unit text differs from unit1. Its
            // price is converted only for a login with two units: recPrice 24 with UnitRate1 12
            // becomes 2, and IsUnitTow is set to 1 in that branch.
            bool isUnitTwo = OrderList.Rows[i]["unit1"].ToString().Trim() != OrderList.Rows[i]["unit"].ToString().Trim();
            if (App.LoginUser.HasTwoUnits)
            {
                if (isUnitTwo)
                {
                    billbody[i].IsUnitTow = App.LoginUser.HasTwoUnits ? 1 : 0;
                    billbody[i].Price = Convert.ToDecimal(OrderList.Rows[i]["recPrice"]) / Convert.ToDecimal(OrderList.Rows[i]["UnitRate1"]);
                }
            }
            // Unit rates are copied through NumberUtils.toDecimalEOne only when their text is
            // non-empty.
            if (!string.IsNullOrEmpty(OrderList.Rows[i]["UnitRate1"].ToString()))
            {
                billbody[i].UnitRate1 = NumberUtils.toDecimalEOne(OrderList.Rows[i]["UnitRate1"]);
            }
            if (!string.IsNullOrEmpty(OrderList.Rows[i]["UnitRate2"].ToString()))
            {
                billbody[i].UnitRate2 = NumberUtils.toDecimalEOne(OrderList.Rows[i]["UnitRate2"]);
            }
        }

        // -2 means the bill date is before the period start, -4 means the date must equal
        // today and -1 means nothing was saved. Each stops here without clearing the session.
        int isSuccess = BllByV3.SaveBill(bill, billbody);

        if (isSuccess == -2)
        {
            MobileClassLibrary.Common.MessageBox("录单日期小于本期开始日期，不能保存！");
            return;
        }
        if (isSuccess == -4)
        {
            MobileClassLibrary.Common.MessageBox("录单日期必须与当前日期一致，请确认后重试！");
            return;
        }
        if (isSuccess == -1)
        {
            MobileClassLibrary.Common.MessageBox("保存失败！");
            return;
        }

        // The replacement-code notice appears before the success message. The redirect follows,
        // then the session is cleared and AddTrialBillNum is called.
        if (!string.IsNullOrEmpty(tip))
        {
            MobileClassLibrary.Common.MessageBox(tip);
        }
        MobileClassLibrary.Common.MessageBox("保存成功！");
        MobileClassLibrary.Common.Redirect("../Main.aspx");
        MobileClassLibrary.Common.ClearSession(Session);
        MobileClassLibrary.Common.AddTrialBillNum();//试用统计
    }

    /// <summary>
    /// Goes back to the main page without saving; unlike a successful save, this path leaves the
    /// session alone.
    /// </summary>
    protected void Command2_Click(object sender, System.EventArgs e)
    {
        MobileClassLibrary.Common.Redirect("../Main.aspx");//返回首页
    }

    /// <summary>
    /// Activating FormTemple sends the user straight to the main page.
    /// </summary>
    protected void FormTemple_Activate(object sender, System.EventArgs e)
    {
        MobileClassLibrary.Common.Redirect("../Main.aspx");
    }

    /// <summary>
    /// Resets the whole bill. It empties OrderList, adds a fresh totals row through AddTotalInfo,
    /// rebinds the list, clears the party and comment text and fetches a new code for strOrderType.
    /// </summary>
    protected void ClearBill()
    {
        OrderList.Clear();
        MobileTable.AddTotalInfo(OrderList, null, false, 0);
        PtypeLists.DataBind();
        TBBtype.Text = "";
        TBComment.Text = "";
        TBCode.Text = V3_GetNewTBCode(strOrderType);
    }

    /// <summary>
    /// Adjusts the discount from price tracking only when no card is registered. When
    /// GetPriceTrackBySale returns a value other than 1 and the price text is not "0", the discount
    /// becomes that value ÷ the entered price, rounded to 4 places by toRoundTrz. For example, 9
    /// with price 10 gives 0.9.
    /// </summary>
    private void SetPriceTrack(string ptypeid, string btypeid)
    {
        //vip 不为null的话说明商品是通过vip卡录入的，sql价格跟踪不需要计算价格。
        if (this.HiddenVariables["vip"] == null)
        {

            decimal discount = BllByV3.GetPriceTrackBySale(btypeid, ptypeid);
            if (discount != 1 && TBPrice.Text != "0")//价格跟踪不为1且输入价格不为零时
            {
                TBDiscount.Text = NumberUtils.toRoundTrz(discount / NumberUtils.toDecimalEOne(TBPrice.Text), 4);
            }
        }
    }

    /// <summary>
    /// Opens the multi-unit screen for the current line. It needs goods text, a valid header, a
    /// valid price and non-null Ptype and Btype; otherwise the user stays on the editor. The
    /// control receives the ids from GetArgs and the current price as text, with an unparsable
    /// price sent as 0.
    /// </summary>
    protected void cmdPriceForm_Click(object sender, System.EventArgs e)
    {
        if (string.IsNullOrEmpty(TBPtype.Text))
        {
            MobileClassLibrary.Common.MessageBox("请先选择商品，再进行单位切换！");
            return;
        }

        if (!CheckOrderHead)
        {
            return;
        }

        try
        {
            PageChecker.CheckOrderPriceControl(TBPrice);
        }
        catch (Exception ex)
        {
            MobileClassLibrary.Common.MessageBox(ex.Message);
            return;
        }

        if (null != Ptype && null != Btype)
        {
            ActiveForm = FormMultiUnits;

            V3UnitArgs args = GetArgs();

            decimal price = 0;
            decimal.TryParse(TBPrice.Text, out price);
            args.Price = price.ToString();
            MultiUnitsCtr.InitialUnit(args);
        }
    }

    /// <summary>
    /// Resets the line editor and the line state: UnitCode goes back to 1, drno is emptied and
    /// Ptype is set to null, so CheckOrderBody fails until goods are picked again.
    /// </summary>
    private void ClearPtype()
    {
        TBBar.Text = string.Empty;
        TBPtype.Text = string.Empty;
        TBPrice.Text = string.Empty;
        TBQty.Text = string.Empty;
        TBDiscount.Text = string.Empty;
        TBTotal.Text = string.Empty;
        lblUnit.Text = string.Empty;
        UnitCode = 1;
        drno = string.Empty;
        Ptype = null;
    }

    /// <summary>
    /// Opens the goods picker, searching by full name with the TBPtype text. The header must
    /// validate first so that pricing after the pick has Btype. The search carries the bill type,
    /// the stock, party, date and handler texts, the operator id and the registered card number, or
    /// an empty string when none is registered.
    /// </summary>
    protected void CommandP_Click(object sender, global::System.EventArgs e)
    {
        if (!CheckOrderHead)
        {
            return;
        }
        SearchPtype search = new SearchPtype(OrderType, TBStock.Text, "ptype", TBBtype.Text, TBDate.Text,
                               TBE.Text, "", TBPtype.Text, App.LoginUser.TypeId);
        search.Vipid = (HiddenVariables["vip"] ?? "").ToString();
        search.SearchMode = "fullname";
        PtypeControl.ExecuteSearch(search);
        ActiveForm = FormPtype;
    }

    /// <summary>
    /// Opens the handler picker filtered by the TBE text, after passing the software version to the
    /// control.
    /// </summary>
    protected void CommandEtype_Click(object sender, System.EventArgs e)
    {
        SearchEtype search = new SearchEtype();
        search.SearchType = "etype";
        search.SearchValue = TBE.Text;
        search.OperatorID = App.LoginUser.TypeId;

        EtypeControl1.softVertion = App.softVertion;
        EtypeControl1.EtypeShow(search);

        ActiveForm = FormE;
    }

    /// <summary>
    /// Packs the ids of the goods, party and stock with the current unit code and bill type. All
    /// three selections must be non-null or this throws; cmdPriceForm_Click runs the header check
    /// first.
    /// </summary>
    private V3UnitArgs GetArgs()
    {
        V3UnitArgs args = new V3UnitArgs();
        args.Ptypeid = Ptype.TypeId;
        args.Btypeid = Btype.TypeId;
        args.Ktypeid = Ktype.TypeId;
        args.Unitcode = UnitCode;
        args.Billtype = OrderType;
        return args;
    }

    /// <summary>
    /// Fills the price from BllByV3.GetPrice for the current party and goods and, if the user has
    /// price tracking, adjusts the discount. It then recomputes the total from the boxes, which is
    /// 0 while the quantity box is empty.
    /// </summary>
    private void GetPtypePriceAndDiscount()
    {
        decimal price = BllByV3.GetPrice(Btype.TypeId, Ptype.TypeId);
        TBPrice.Text = price.ToString();
        if (App.LoginUser.HasPriceTrack)
        {
            SetPriceTrack(Ptype.TypeId, Btype.TypeId);
        }

        decimal qty = 0;
        decimal.TryParse(TBQty.Text, out qty);
        decimal discount = 1;
        decimal.TryParse(TBDiscount.Text, out discount);
        decimal ttotal = MobileClassLibrary.DataFormat.V3Price(price) * MobileClassLibrary.DataFormat.V3Qty(qty) * MobileClassLibrary.DataFormat.V3Discount(discount);
        TBTotal.Text = MobileClassLibrary.DataFormat.V3Total(ttotal).ToString();
    }

    /// <summary>
    /// Registers a card. After CheckVIP passes, the card number and discount type go into
    /// HiddenVariables, where SetVIP, SetPriceTrack, the goods searches and CommandConfirm read
    /// them. The editor is then cleared so the next pick uses card pricing. On failure only the
    /// message is shown and nothing is stored.
    /// </summary>
    protected void CheckVip_Click(object sender, System.EventArgs e)
    {
        try
        {
            string discounttype = CheckVIP();
            HiddenVariables["vip"] = TBVip.Text;
            HiddenVariables["vipdiscount"] = discounttype;
            MobileClassLibrary.Common.MessageBox("VIP卡号插入成功！");
            ClearPtype();
        }
        catch (Exception ex)
        {
            MobileClassLibrary.Common.MessageBox(ex.Message);
        }
    }

    /// <summary>
    /// Validates the card: the number must be non-empty, no goods rows may exist yet, the card must
    /// exist through Web_nVipcardExtend.Exec, it must not be expired and its status must be 0. It
    /// returns discounttype and also keeps it in ViewState for SetVIP.
    /// </summary>
    private string CheckVIP()
    {
        string vipNumber = TBVip.Text;
        if (string.IsNullOrEmpty(vipNumber))
        {
            throw new Exception("VIP卡号不能为空！");
        }

        if (OrderList.Rows.Count > 1)
        {
            throw new Exception("已有商品录入，请先删除商品再录入VIP卡号！");
        }

        DataRow drvip = Web_nVipcardExtend.Exec(vipNumber);
        if (drvip == null)
        {
            throw new Exception("VIP卡号不存在！");
        }

        // The end date is compared with today at midnight, so a card ending today passes
        // (CompareTo gives 0) and one that ended yesterday fails. An unparsable EndDate leaves
        // DateTime.MinValue and therefore counts as expired.
        DateTime enddate = DateTime.Now;
        DateTime.TryParse(drvip["EndDate"].ToString(), out enddate);
        DateTime todaydate = DateTime.Now;
        DateTime.TryParse(DateTime.Now.ToString("yyyy-MM-dd"), out todaydate);
        if (enddate.CompareTo(todaydate) == -1)
        {
            throw new Exception("VIP卡号已经到期！");
        }

        // A non-zero status is reported using its label from the table below, e.g. status 2 shows
        // "停用".
        if (Convert.ToInt32(drvip["deleted"]) != 0)
        {
            Hashtable ht = new Hashtable();
            ht.Add("0", "启用");
            ht.Add("1", "删除");
            ht.Add("2", "停用");
            ht.Add("3", "挂失");

            throw new Exception(string.Format("VIP卡号已经{0},不能使用！", ht[drvip["deleted"].ToString()].ToString()));
        }
        ViewState["discounttype"] = drvip["discounttype"];
        return drvip["discounttype"].ToString();
    }

    /// <summary>
    /// Works like CommandP_Click, but searches with the TBBar text in UserCode mode, so goods can
    /// be picked from an entered or scanned code.
    /// </summary>
    protected void CmdBar_Click(object sender, EventArgs e)
    {
        if (!CheckOrderHead)
        {
            return;
        }
        SearchPtype search = new SearchPtype(OrderType, TBStock.Text, "ptype", TBBtype.Text, TBDate.Text,
                               TBE.Text, "", TBBar.Text, App.LoginUser.TypeId);
        search.Vipid = (HiddenVariables["vip"]??"").ToString();
        search.SearchMode = "UserCode";
        PtypeControl.ExecuteSearch(search);
        ActiveForm = FormPtype;
    }
}
