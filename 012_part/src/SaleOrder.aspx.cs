/*
 * Drives a mobile sales-order entry page that moves the user between forms by setting ActiveForm:
 * a head form for bill code, dates, handler, trading unit and stock; picker forms for each of
 * those and for goods; a multi-unit form; and a body form for goods lines. Picker handlers copy
 * the chosen item into the Etype, Btype, Ktype or Ptype property and fill the matching text box.
 * Added lines go into OrderList, a DataTable whose last row holds the totals, which is why loops
 * and index checks stop one row short. CommandConfirm_Click turns the head fields and every detail
 * row into a Bill and a BillBody array and saves them through BllByV3.SaveOrder.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using MobileClassLibrary;
using Model;
using BLL;
using AppCodeCommon;

public partial class MobileWeb_Sale_SaleOrder : GoodsBill, System.Web.SessionState.IRequiresSessionState
{

    /// <summary>
    /// Bill name for a sales order; used as the bill name when saving, as the billtype in product
    /// conditions, and in the bill-code uniqueness check.
    /// </summary>
    private const string strOrderType = "销售订单";
    /// <summary>
    /// Passed as Billtype to the multi-unit control through GetArgs.
    /// </summary>
    private const string OrderType = "11";//单据类型代码

    /// <summary>
    /// Runs every head check in order and shows the message of the first one that throws; returns
    /// false instead of letting the exception escape, so callers just return.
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

                return true;
            }
            catch (Exception ex)
            {
                Common.MessageBox(ex.Message);
                return false;
            }
        }
    }
    /// <summary>
    /// Checks the current goods line; the check calls are expected to throw, and the caught message
    /// is shown.
    /// </summary>
    private bool CheckOrderBody
    {
        get 
        {
            try
            {
                PageChecker.CheckNull(this.Ptype, "商品");
                PageChecker.CheckOrderQtyControl(this.TBQty);
                PageChecker.CheckOrderPtypeControl(this.TBPtype);
                PageChecker.CheckOrderPriceControl(this.TBPrice);
                PageChecker.CheckOrderDiscountControl(this.TBDiscount);

                // A text that does not parse leaves the value at 0, which then makes the amount
                // check below fail.
                decimal _dQty = 0;
                decimal.TryParse(TBQty.Text, out _dQty);

                decimal _dPrice = 0;
                decimal.TryParse(TBPrice.Text, out _dPrice);

                decimal _dDiscount = 0;
                decimal.TryParse(TBDiscount.Text, out _dDiscount);

                // Formatting with "#.##" gives an empty string when the product rounds to zero, so
                // a zero quantity, zero price or zero discount is rejected; for example quantity 2
                // at price 0.001 gives 0.002, which formats to empty.
                PageChecker.ThrowException(
                    string.IsNullOrEmpty(
                    (DataFormat.V3Qty(_dQty) *
                    DataFormat.V3Price(_dPrice) *
                    DataFormat.V3Price(_dDiscount)).ToString("#.##")),
                    "无效的计算金额!");


                return true;
            }
            catch (Exception ex)
            {
                Common.MessageBox(ex.Message);
                return false;
            }
            

        }
    }

    /// <summary>
    /// Event handlers of the user controls are attached on every load, because delegates added in
    /// code are not kept between postbacks.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        // Without second units the unit label ends its own line, since no unit-switch button
        // follows it.
        if (((MBConfig)App.LoginUser).HasTwoUnits == false)
        {
            lblUnit.BreakAfter = true;
        }

        EtypeControl1.SelectedEtype_Click += new WebControls_WebUserControl.SelectedEtypeHandle(EtypeControl1_SelectedEtype_Click);
        BtypeControl.SelectedBtype_Click += new WebControls_BtypeControl.SelectedBtypeHandle(BtypeControl_SelectedBtype_Click);
        StypeControl.SelectedStype_Click += new WebControls_StypeControl.SelectedStypeHandle(StypeControl_SelectedStype_Click);
        PtypeControl.SelectedPtype_Click += new WebUserControl2.SelectedPtypeHandle(PtypeControl_SelectedPtype_Click);
        MultiUnitsCtr.Config_Click += new WebControls_MultiUnitsControlV3.ConfigHandle(MultiUnitsCtr_Config_Click);
        MultiUnitsCtr.Back_Click += new WebControls_MultiUnitsControlV3.BackHandle(MultiUnitsCtr_Back_Click);
    }

    /// <summary>
    /// Leaves the multi-unit form without changing the line.
    /// </summary>
    void MultiUnitsCtr_Back_Click(object sender, EventArgs e)
    {
        ActiveForm = FormBody;
    }


    /// <summary>
    /// Applies the unit and price chosen in the multi-unit form and recomputes the line total; for
    /// example price 10, quantity 3 and discount 0.9 give V3Total(27).
    /// </summary>
    void MultiUnitsCtr_Config_Click(object sender, EventArgs e)
    {

        decimal _dPrice = DataFormat.V3Price(MultiUnitsCtr.CurrentPrice);
        this.TBPrice.Text = _dPrice.ToString();

        lblUnit.Text = MultiUnitsCtr.CurrentUnit;
        // UnitCode is stored in the row by GetDetails and passed back to the multi-unit control by
        // GetArgs.
        this.UnitCode = MultiUnitsCtr.CurrentUnitCode;
        decimal _dQty = 0;
        decimal.TryParse(this.TBQty.Text, out _dQty);
        decimal _dDiscount = 1;
        decimal.TryParse(TBDiscount.Text, out _dDiscount);

        TBTotal.Text = DataFormat.V3Total(_dPrice * _dQty * _dDiscount).ToString();

        ActiveForm = FormBody;
    }

    /// <summary>
    /// Stores the chosen employee as a new EType so later head checks and the saved bill use its
    /// TypeId.
    /// </summary>
    void EtypeControl1_SelectedEtype_Click(object sender, EventArgs e)
    {
        string strEtype = EtypeControl1.RetPtypeInfo.FullName;
        this.TBE.Text = strEtype;

        MobileClassLibrary.EType theEtype = new MobileClassLibrary.EType();
        theEtype.FullName = EtypeControl1.RetPtypeInfo.FullName;
        theEtype.TypeId = EtypeControl1.RetPtypeInfo.TypeID;
        theEtype.UserCode = EtypeControl1.RetPtypeInfo.UserCode;
        this.Etype = theEtype;

        this.ActiveForm = this.FormHead;

    }

    /// <summary>
    /// Searches trading units; non-empty text searches by full name or user code, empty text runs
    /// the search with a blank mode.
    /// </summary>
    protected void CommandBtype_Click(object sender, EventArgs e)
    {
        SearchBtype _searchBtype = new SearchBtype();
        _searchBtype.SearchType = "Btype";
        _searchBtype.Btype = "1";
        _searchBtype.OperatorID = App.LoginUser.TypeId;
        _searchBtype.Parid = "";

        // The untrimmed text is tested, so a text of only spaces still selects the name-or-code
        // mode with an empty name.
        if (this.TBBtype.Text != "")
        {
            _searchBtype.SearchMode = "FullNameOrUserCode";
            _searchBtype.FullName = this.TBBtype.Text.Trim();
        }
        else
        {
            _searchBtype.FullName = "";
            _searchBtype.SearchMode = "";
        }

        BtypeControl.ExecuteSearch(_searchBtype);
        this.ActiveForm = this.FormBtype;
    }

    /// <summary>
    /// Copies the chosen trading unit into Btype, which price lookup, GetArgs and the saved bill
    /// read.
    /// </summary>
    void BtypeControl_SelectedBtype_Click(object sender, EventArgs e)
    {
        string _sBtype = BtypeControl.RetBtypeInfo.FullName;
        this.TBBtype.Text = _sBtype;

        MobileClassLibrary.BType _type = new MobileClassLibrary.BType();
        _type.FullName = BtypeControl.RetBtypeInfo.FullName;
        _type.TypeId = BtypeControl.RetBtypeInfo.TypeID;
        _type.UserCode = BtypeControl.RetBtypeInfo.UserCode;
        this.Btype = _type;

        this.ActiveForm = this.FormHead;


    }
    /// <summary>
    /// Searches stocks; unlike the trading-unit search, the text is trimmed before deciding the
    /// mode.
    /// </summary>
    protected void CommandK_Click(object sender, EventArgs e)
    {
        SearchStype _search = new SearchStype();
        _search.SearchType = "stock";
        _search.Parid = "";
        _search.OperatorID = App.LoginUser.TypeId;

        string _SearchValue = this.TBStock.Text.Trim();
        string _SearchMode = "";

        _search.FullName = _SearchValue;
        _search.BillName = this.Label16.Text.Trim();

        if (_SearchValue != "")
        {
            _SearchMode = "FullNameOrUserCode";
        }

        _search.SearchMode = _SearchMode;

        StypeControl.ExecuteSearch(_search);
        this.ActiveForm = this.FormStock;
    }

    /// <summary>
    /// Copies the chosen stock into Ktype, needed by GetArgs and the saved bill.
    /// </summary>
    void StypeControl_SelectedStype_Click(object sender, EventArgs e)
    {
        string _sStype = StypeControl.RetStypeInfo.FullName;
        this.TBStock.Text = _sStype;

        MobileClassLibrary.KType _type = new MobileClassLibrary.KType();
        _type.FullName = StypeControl.RetStypeInfo.FullName;
        _type.TypeId = StypeControl.RetStypeInfo.TypeID;
        _type.UserCode = StypeControl.RetStypeInfo.UserCode;

        this.Ktype = _type;

        this.ActiveForm = this.FormHead;

    }

    protected void ActiveFormhead(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormHead;
    }

    /// <summary>
    /// Gate between head and body: the body form opens only when the arrival date is not before the
    /// bill date.
    /// </summary>
    protected void ConvertFormbody(object sender, EventArgs e)
    {
        if (!CheckDate())
        {
            Common.MessageBox("发货日期不能小于录单日期");
            return;
        }
        this.ActiveForm = this.FormBody;
    }

    /// <summary>
    /// Both texts must parse as dates; Convert.ToDateTime throws on text it cannot read rather than
    /// returning false. The same day passes, since the test is greater-or-equal.
    /// </summary>
    private bool CheckDate()
    {
        DateTime billDate = Convert.ToDateTime(TBDate.Text);
        DateTime arriveDate = Convert.ToDateTime(TBArriveDate.Text);

        return (arriveDate >= billDate);
    }

    protected void CommandDate_Click(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormDate;
    }
    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // Writes the date in the current culture's short form, which CheckDate and the save step
        // parse back with the same culture.
        TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        this.ActiveForm = this.FormHead;
    }

    protected void CommandArrive_Click(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormArrDate;
    }
    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        TBArriveDate.Text = Calendar2.SelectedDate.ToShortDateString();
        ActiveForm = FormHead;
    }

    // composition condition data of ptype

    private PtypeCondition SetPtypeConditon(string oldData, int mode)
    {
        // Builds a goods-lookup condition from the login account, the session's btype, ktype and
        // etype entries, the bill date and the VIP and barcode boxes; TBDate must hold a parsable
        // date.
        PtypeCondition _condition = new PtypeCondition();

        _condition.ztType = App.LoginAccountTtype;
        _condition.billtype = strOrderType;
        _condition.oldData = oldData;
        _condition.btype = (BaseObject)Session.Contents["btype"];
        _condition.ktype = (BaseObject)Session.Contents["ktype"];
        _condition.etype = (EType)Session.Contents["etype"];
        _condition.billDate = Convert.ToDateTime(TBDate.Text);
        _condition.vipCardCode = TBVip.Text.Trim();
        _condition.mode = mode;
        _condition.barCode = TBBar.Text;

        return _condition;
    }

    /// <summary>
    /// Adds the current line only after both head and body checks pass, then rebinds the list from
    /// a copy of the table and empties the entry fields for the next line.
    /// </summary>
    protected void CommandAdd_Click(object sender, EventArgs e)
    {

        if (!CheckOrderHead) return;
        if (!CheckOrderBody) return;

        DataRow _Detail = GetDetails();
        MobileTable.DataTableAddRow(OrderList, _Detail);

        DataTable _tb = OrderList.DefaultView.ToTable();
        PtypeLists.DataSource = _tb;
        PtypeLists.DataBind();
        this.ClearPtype();
    }

    /// <summary>
    /// Loads a selected list row back into the entry fields; the last list item is the totals row
    /// and is ignored.
    /// </summary>
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {

        string result = "";
        int index = PtypeLists.SelectedIndex;
        if (index == PtypeLists.Items.Count - 1)
        {
            return;
        }
        else
        {
            this.TBBar.Text = OrderList.Rows[index]["EntryCode"].ToString();
            this.TBPtype.Text = OrderList.Rows[index]["FullName"].ToString();
            this.TBPrice.Text = OrderList.Rows[index]["recPrice"].ToString();
            this.TBQty.Text = OrderList.Rows[index]["Qty"].ToString();
            this.TBDiscount.Text = OrderList.Rows[index]["Discount"].ToString();
            this.TBTotal.Text = OrderList.Rows[index]["jsTotal"].ToString();
            this.lblUnit.Text = OrderList.Rows[index]["unit"].ToString();
            // drno keeps the row's "no" value, which GetDetails writes back when the line is added
            // again.
            this.drno = OrderList.Rows[index]["no"].ToString();
            int _unit = 1;
            int.TryParse(OrderList.Rows[index]["UnitCode"].ToString(), out _unit);
            this.UnitCode = _unit;

            // The product is looked up again by its full name, so Ptype gets the stored base data
            // rather than the row values.
            this.Ptype = (PType)(BaseConvert.GetBaseByName(OrderList.Rows[index]["FullName"].ToString(),
                BaseType.PType,
                App.GetConStr(),
                ref result));
        }
    }

    /// <summary>
    /// Deletes the last goods row, the one just above the totals row, not the selected one; with
    /// three goods rows plus totals, RowNow is 2.
    /// </summary>
    protected void CommandDel_Click(object sender, EventArgs e)
    {
        HiddenVariables["Modify"] = "F";
        HiddenVariables["RowNow"] = (OrderList.Rows.Count - 2).ToString();
        MobileTable.DelRowInfo(OrderList, Convert.ToInt32(HiddenVariables["RowNow"]));
        PtypeLists.DataSource = OrderList;
        PtypeLists.DataBind();
        this.ClearPtype();
    }

    protected void CommandClear_Click(object sender, EventArgs e)
    {
        this.ClearPtype();
    }

    /// <summary>
    /// Saves the bill: head checks, at least one goods row, the bill validity check, bill-code
    /// resolution, then building and saving head and bodies.
    /// </summary>
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        if (!CheckOrderHead)
            return;

        // Two items means one goods row plus the totals row.
        if (PtypeLists.Items.Count < 2)
        {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }

        // When IsValidBill returns true, saving stops here.
        if (Validates.IsValidBill())
        {
            return;
        }

        TBDate.Text = BillOperation.DealWithDate(TBDate.Text);
        Bill _Bill = new Bill();
        _Bill.BillName = strOrderType;
        string _Help = "";
        // A code already used by another sales order is replaced with a newly created one, and the
        // user is told after a successful save.
        bool _bIsBillCodeAlreadyUsed = PageCommon.BillCodeHelper.IsBillCodeAlreadyUsed(strOrderType, TBCode.Text);
        if (_bIsBillCodeAlreadyUsed)
        {
            string _sNewBillCode = PageCommon.BillCodeHelper.V3_CreateOrder_BillCode();
            _Bill.BillCode = _sNewBillCode;
            _Help = string.Format("单据编号{0}已存在，系统自动修改为{1}",
               TBCode.Text, _sNewBillCode);
        }
        else
        {
            _Bill.BillCode = TBCode.Text;
        }
        _Bill.BillDate = DateTime.Parse(TBDate.Text).ToString("yyyy-MM-dd");
        _Bill.BtypeId = Btype.TypeId;
        _Bill.CheckE = App.LoginUser.TypeId;
        _Bill.EtypeId = Etype.TypeId;
        _Bill.KtypeId = Ktype.TypeId;
        _Bill.Explain = TBComment.Text;
        _Bill.ReachDate = TBArriveDate.Text;
        // Bill totals come from the trailing totals row, not from summing the bodies here.
        _Bill.TotalMoney = Convert.ToDecimal(OrderList.Rows[OrderList.Rows.Count - 1]["jsTotal"]);
        _Bill.TotalQty = Convert.ToDecimal(OrderList.Rows[OrderList.Rows.Count - 1]["Qty"]);

        // One body per goods row; the totals row is left out.
        BillBody[] _BillBodys = new BillBody[OrderList.Rows.Count - 1];
        for (int i = 0; i < OrderList.Rows.Count - 1; i++)
        {
            _BillBodys[i] = new BillBody();
            _BillBodys[i].BillNumberID = 0;
            _BillBodys[i].ChvPTypeID = OrderList.Rows[i]["PTypeId"].ToString();
            _BillBodys[i].Comment = "";
            _BillBodys[i].Discount = Convert.ToDecimal(OrderList.Rows[i]["Discount"]);
            _BillBodys[i].Price = Convert.ToDecimal(OrderList.Rows[i]["recPrice"]);
            _BillBodys[i].Qty = Convert.ToDecimal(OrderList.Rows[i]["Qty"]);
            _BillBodys[i].ReachQty = 0;
            _BillBodys[i].Total = Convert.ToDecimal(OrderList.Rows[i]["Total"]);


            // A row entered in a unit other than the base unit1 needs its price restated per base
            // unit.
            bool _bIsDifUnit = OrderList.Rows[i]["unit1"].ToString().Trim()
                                != OrderList.Rows[i]["unit"].ToString().Trim();

            if (((MBConfig)App.LoginUser).HasTwoUnits)
            {
                if (_bIsDifUnit)
                {
                    _BillBodys[i].IsUnitTow = ((MBConfig)App.LoginUser).HasTwoUnits ? 1 : 0;
                    // Example: a row priced 120 per larger unit with UnitRate1 of 12 is saved at
                    // 10 per base unit.
                    _BillBodys[i].Price = Convert.ToDecimal(OrderList.Rows[i]["recPrice"])
                                            / Convert.ToDecimal(OrderList.Rows[i]["UnitRate1"]);
                }
            }

            // Unit rates are set only when the row holds a value, so empty cells leave the
            // BillBody defaults.
            if (!string.IsNullOrEmpty(OrderList.Rows[i]["UnitRate1"].ToString()))
            {
                _BillBodys[i].UnitRate1 = NumberUtils.toDecimalEOne(OrderList.Rows[i]["UnitRate1"]);
            }
            if (!string.IsNullOrEmpty(OrderList.Rows[i]["UnitRate2"].ToString()))
            {
                _BillBodys[i].UnitRate2 = NumberUtils.toDecimalEOne(OrderList.Rows[i]["UnitRate2"]);
            }
        }

        if (!BllByV3.SaveOrder(_Bill, _BillBodys))
        {
            Common.MessageBox("保存失败！");
            return;
        }
        if (!string.IsNullOrEmpty(_Help))
        {
            Common.MessageBox(_Help);
        }

        Common.MessageBox("保存成功！");

        // After a save the session is cleared before leaving for the main page, so the next bill
        // starts empty.
        Common.ClearSession(Session);
        Common.Redirect("../Main.aspx");
        Common.AddTrialBillNum();
    }



    /// <summary>
    /// Empties the list and adds back the totals row, keeping the rule that OrderList always ends
    /// with one totals row; a fresh bill code is created.
    /// </summary>
    protected void ClearBill()
    {
        OrderList.Clear();
        MobileTable.AddTotalInfo(OrderList, null, false, 0);

        PtypeLists.DataBind();

        this.TBBtype.Text = "";
        this.TBComment.Text = "";
        this.TBCode.Text = PageCommon.BillCodeHelper.V3_CreateOrder_BillCode();
    }

    //回首页
    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    /// <summary>
    /// Turns the tracked value for this trading unit and product into a discount relative to the
    /// current price, rounded to four places; tracked 9 against price 10 gives 0.9. A returned 1
    /// leaves the discount box as it is, and TBPrice must already be filled.
    /// </summary>
    private void SetPriceTrack(string ptypeid, string btypeid)
    {
        decimal _dDiscount = BllByV3.GetPriceTrackBySaleOrder(btypeid, ptypeid);
        if (_dDiscount != 1)
        {
            TBDiscount.Text = NumberUtils.toRoundTrz(_dDiscount / NumberUtils.toDecimalEOne(TBPrice.Text), 4);
        }
    }

    /// <summary>
    /// Opens the multi-unit form only with a product chosen, a valid head and a valid price;
    /// nothing happens when Ptype or Btype is still null.
    /// </summary>
    protected void cmdPriceForm_Click(object sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(this.TBPtype.Text))
        {
            Common.MessageBox("请先选择商品，再进行单位切换！");
            return;
        }
        if (!CheckOrderHead) return;

        try
        {
            PageChecker.CheckOrderPriceControl(TBPrice);
        }
        catch (Exception ex)
        {
            Common.MessageBox(ex.Message);
            return;
        }

        if ((this.Ptype != null) && (this.Btype != null))
        {
            ActiveForm = FormMultiUnits;
            V3UnitArgs _argsToSend = GetArgs();
            decimal _dPrice = 0;
            decimal.TryParse(TBPrice.Text, out _dPrice);
            // The typed price is sent so the control can work from the price on screen.
            _argsToSend.Price = _dPrice.ToString();
            MultiUnitsCtr.InitialUnit(_argsToSend);
        }
    }

    /// <summary>
    /// Resets only the goods-line fields; head fields and OrderList are untouched. UnitCode returns
    /// to 1, the base unit.
    /// </summary>
    private void ClearPtype()
    {
        this.TBBar.Text = string.Empty;
        this.TBPtype.Text = string.Empty;
        this.TBPrice.Text = string.Empty;
        this.TBQty.Text = string.Empty;
        this.TBDiscount.Text = string.Empty;
        this.TBTotal.Text = string.Empty;
        this.lblUnit.Text = string.Empty;
        this.UnitCode = 1;
        this.drno = string.Empty;

        this.Ptype = null;

    }

    /// <summary>
    /// Fills the line from the chosen product: Ptype must be set before GetPtypePriceAndDiscount,
    /// which reads Ptype.TypeId and Btype.TypeId, and the unit is reset to the base unit1.
    /// </summary>
    void PtypeControl_SelectedPtype_Click(object sender, EventArgs e)
    {
        this.TBBar.Text = PtypeControl.RetPtypeInfo.BarCode;
        this.TBPtype.Text = PtypeControl.RetPtypeInfo.FullName;

        // The event arguments from the goods control carry the selected list item, read by
        // SetPtypeInfo.
        ObjectListSelectEventArgs _ei = (ObjectListSelectEventArgs)e;
        this.Ptype = SetPtypeInfo(_ei);
        this.lblUnit.Text = _ei.ListItem["unit1"].ToString();

        GetPtypePriceAndDiscount();

        this.UnitCode = 1;

        ActiveForm = FormBody;
    }

    /// <summary>
    /// Takes the price from the item's SalePriceTrack column when HasBuyPriceStack is on.
    /// </summary>
    private void SetPriceTrack(ObjectListSelectEventArgs ei)
    {
        if (BLL_ProductV3.HasBuyPriceStack)
        {
            this.TBPrice.Text = ei.ListItem["SalePriceTrack"].ToString();
        }
    }

    protected void CommandP_Click(object sender, EventArgs e)
    {
        // The head must be valid first, since the search uses the stock, trading unit, date and
        // handler texts.
        if (!CheckOrderHead) return;

        SearchPtype searchItem = new SearchPtype(
            "300",//订货开单，此参数固定
            TBStock.Text,
            "ptype",
            TBBtype.Text,
            TBDate.Text,
            TBE.Text,
            "",
            TBPtype.Text,
            App.LoginUser.TypeId);

        // Matches goods by full name, against the text in TBPtype.
        searchItem.SearchMode = "fullname";

        PtypeControl.ExecuteSearch(searchItem);

        this.ActiveForm = this.FormPtype;
    }
    /// <summary>
    /// Opens the employee picker filtered by the handler text; the software version is set on the
    /// control before the list is shown.
    /// </summary>
    protected void CommandEtype_Click(object sender, EventArgs e)
    {
        SearchEtype _search = new SearchEtype();
        _search.SearchType = "etype";
        _search.SearchValue = this.TBE.Text;
        _search.OperatorID = App.LoginUser.TypeId;

        EtypeControl1.softVertion = App.softVertion;
        EtypeControl1.EtypeShow(_search);

        this.ActiveForm = FormE;
    }
    /// <summary>
    /// decimal.Parse throws when the item's UnitRate1 is empty or not a number.
    /// </summary>
    public PType SetPtypeInfo(ObjectListSelectEventArgs e)
    {
        PType theType = new PType();

        theType.TypeId = e.ListItem["typeid"].ToString();
        theType.FullName = e.ListItem["FullName"].ToString();
        theType.Unit1 = e.ListItem["unit1"].ToString();
        theType.Unit2 = e.ListItem["unit2"].ToString();
        theType.UnitRate1 = decimal.Parse(e.ListItem["UnitRate1"].ToString());

        return theType;
    }
    /// <summary>
    /// Needs Ptype, Btype and Ktype to be non-null; cmdPriceForm_Click checks the first two and the
    /// head check covers Ktype.
    /// </summary>
    private V3UnitArgs GetArgs()
    {
        V3UnitArgs _args = new V3UnitArgs();
        _args.Ptypeid = Ptype.TypeId;
        _args.Btypeid = Btype.TypeId;
        _args.Ktypeid = Ktype.TypeId;
        _args.Unitcode = UnitCode;
        _args.Billtype = OrderType;

        return _args;
    }

    /// <summary>
    /// Fills the price for this trading unit and product, may replace the discount from price
    /// tracking, then recomputes the total from price, quantity and discount; an empty quantity
    /// gives a total of 0.
    /// </summary>
    private void GetPtypePriceAndDiscount()
    {
        decimal _dPrice = BllByV3.GetPrice(Btype.TypeId, Ptype.TypeId);
        this.TBPrice.Text = _dPrice.ToString();

        if (((MBConfig)App.LoginUser).HasPriceTrack)
        {
            SetPriceTrack(Ptype.TypeId, Btype.TypeId);
        }

        decimal _dQty = 0;
        decimal.TryParse(TBQty.Text, out _dQty);
        decimal _dDiscount = 1;
        decimal.TryParse(TBDiscount.Text, out _dDiscount);

        decimal _dTotal = DataFormat.V3Price(_dPrice) * DataFormat.V3Qty(_dQty) *
            DataFormat.V3Discount(_dDiscount);

        TBTotal.Text = DataFormat.V3Total(_dTotal).ToString();
    }

    /// <summary>
    /// Builds an OrderList row from Ptype and the entry fields; Total and jsTotal get the same
    /// value, e.g. price 10, quantity 3 and discount 0.9 give V3Total(27).
    /// </summary>
    public DataRow GetDetails()
    {

        DataRow dr = OrderList.NewRow();

        dr["PTypeId"] = Ptype.TypeId;
        dr["UserCode"] = Ptype.UserCode;
        dr["FullName"] = Ptype.FullName;
        dr["unit"] = this.lblUnit.Text;
        dr["unit1"] = Ptype.Unit1;
        dr["unit2"] = Ptype.Unit2;
        dr["UnitRate1"] = Ptype.UnitRate1;
        dr["unitCode"] = this.UnitCode;
        dr["No"] = this.drno;
        decimal _dPrice = 0;
        decimal.TryParse(TBPrice.Text, out _dPrice);
        _dPrice = DataFormat.V3Price(_dPrice);
        dr["recPrice"] = _dPrice.ToString();
        decimal _dQty = 0;
        // Failed parses of quantity or discount keep 0 without formatting, so the row total
        // becomes 0.
        if (decimal.TryParse(this.TBQty.Text, out _dQty))
        {
            _dQty = DataFormat.V3Qty(_dQty);
        }
        dr["Qty"] = _dQty.ToString();
        decimal _dDiscount = 0;
        if (decimal.TryParse(this.TBDiscount.Text, out _dDiscount))
        {
            _dDiscount = DataFormat.V3Discount(_dDiscount);
        }
        dr["Discount"] = _dDiscount.ToString();
        dr["Total"] = DataFormat.V3Total(_dPrice * _dQty * _dDiscount).ToString();
        dr["jsTotal"] = DataFormat.V3Total(_dPrice * _dQty * _dDiscount).ToString();
        dr["EntryCode"] = TBBar.Text;

        return dr;

    }
    /// <summary>
    /// Same goods search as CommandP_Click, but matches the barcode text by user code.
    /// </summary>
    protected void CmdBar_Click(object sender, EventArgs e)
    {
        if (!CheckOrderHead) return;

        SearchPtype _search = new SearchPtype(
            "300",//订货开单，此参数固定
            TBStock.Text,
            "ptype",
            TBBtype.Text,
            TBDate.Text,
            TBE.Text,
            "",
            TBBar.Text,
            App.LoginUser.TypeId);

        _search.SearchMode = "UserCode";


        PtypeControl.ExecuteSearch(_search);

        this.ActiveForm = this.FormPtype;
    }
}
