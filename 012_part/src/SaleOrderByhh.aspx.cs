/*
 * Runs a multi-form mobile page for entering a sales order. The head form sets Etype, Btype, Ktype
 * and the dates. The body form turns each chosen goods line into a row of OrderList, and
 * CommandConfirm_Click converts OrderList into a Bill plus a BillBody array and saves it through
 * BLLByHH2005. Every lookup queries a table and takes the row directly when there is exactly one.
 * Otherwise it switches ActiveForm to a list form whose ItemSelect handler finishes the choice.
 * Goods with COSTMODE "3" detour through HHBatchControl, and unit changes go through
 * MultiUnitsCtr; both report back through events wired in Page_Load. The code treats the last
 * OrderList row as the totals row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.MobileControls;
using Model;
using MobileClassLibrary;
using PageCommon;
using AppCodeCommon;

public partial class MobileWeb_Sale_SaleOrderByhh : GoodsBill, IRequiresSessionState
{
    /// <summary>
    /// Bill type name used in four places: as the billtype of every goods lookup condition, as the
    /// saved bill's BillName, in the bill-code duplicate check and when ClearBill asks for a new
    /// code.
    /// </summary>
    private const string STR_OrderType = "销售订单";
    /// <summary>
    /// Passed as Billtype by GetArgs, so it reaches both the price-track query and the multi-unit
    /// control.
    /// </summary>
    private const string OrderType = "11";
    /// <summary>
    /// An ordinary instance field, so it holds a lookup result only for the current request; the
    /// list ItemSelect handlers read their data from the event arguments instead.
    /// </summary>
    private DataTable CurrentDataTable = null;

   
    /// <summary>
    /// Each PageChecker call throws with the given label when its check fails. The first failure is
    /// shown in a message box and false is returned, so callers simply return. Each of Etype, Btype
    /// and Ktype must be set and its text box non-empty. A name typed into a box but never looked
    /// up therefore still fails, because the object stays null.
    /// </summary>
    private bool CheckOrderHead
    {
        get
        {
            try
            {
                PageChecker.CheckTextCtrEmpty(TBCode, "单据编号");
                PageChecker.CheckNull(this.Etype, "经手人");
                PageChecker.CheckTextCtrEmpty(TBE, "经手人");
                PageChecker.CheckNull(this.Btype, "往来单位");
                PageChecker.CheckTextCtrEmpty(TBBtype, "往来单位");
                PageChecker.CheckNull(this.Ktype, "出货仓库");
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
    /// Uses the same throw-and-catch pattern for the body line. It requires a chosen Ptype, then
    /// runs PageChecker's control checks on quantity, goods name, price and discount before testing
    /// the amount.
    /// </summary>
    private bool CheckOrderBody
    {
        get
        {
            try
            {
                PageChecker.CheckNull(this.Ptype, "商品");
                PageChecker.CheckOrderQtyControl(TBQty);
                PageChecker.CheckOrderPtypeControl(TBPtype);
                PageChecker.CheckOrderPriceControl(TBPrice);
                PageChecker.CheckOrderDiscountControl(TBDiscount);
                //验证金额是否有效
                decimal decQty = 0;
                decimal.TryParse(this.TBQty.Text, out decQty);
                decimal decPrice = 0;
                decimal.TryParse(this.TBPrice.Text, out decPrice);
                // The "#.##" format writes nothing for zero. An amount of 0, or one that rounds to
                // 0.00 such as 0.004, yields an empty string and throws here. A TryParse failure
                // leaves its value at 0 and leads to the same result.
                PageChecker.ThrowException(
                    string.IsNullOrEmpty((DataFormat.HHQty(decQty) * DataFormat.HHPrice(decPrice)).ToString("#.##")),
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
    /// The batch and multi-unit handlers are attached on every request. Handlers added in code are
    /// not kept across postbacks, and they must exist before the controls raise their events.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        #region 适配双单位
      // Without two units, lblUnit gets a line break after it in the mobile rendering.
      if (!( App.LoginUser).HasTwoUnits)
        {
            this.lblUnit.BreakAfter = true;
        }
        #endregion
        if (!IsPostBack)
        {
            // The base page setup and the PtypeLists column list run only on the first request.
            base.Page_Load(sender, e);

            this.PtypeLists.TableFields = "No;FullName;unit;recPrice;Qty;Discount;Total;jobNumber";
            OrderHelper.SetShowObjectListFields(PtypeLists);
        }
        PtypeLists.DataSource = this.OrderList;
        this.HHBatchControl.SelectItem_Click += new WebControls_HHBatchControl.BatchItemSelect_ClickHandle(HHBatchControl_SelectItem_Click);
        this.HHBatchControl.Back_Click += new WebControls_HHBatchControl.BatchBack_ClickHandle(HHBatchControl_Back_Click);

        #region 多单位
        this.MultiUnitsCtr.Config_Click += new WebControls_MultiUnitsControl2005.ConfigHandle(MultiUnitsCtr_Config_Click);
        this.MultiUnitsCtr.Back_Click += new WebControls_MultiUnitsControl2005.BackHandle(MultiUnitsCtr_Back_Click);
        #endregion

    }
    #region 多单位
    private void MultiUnitsCtr_Back_Click(object sender, EventArgs e)
    {
        this.ActiveForm = FormBody;
    }
    private void MultiUnitsCtr_Config_Click(object sender, EventArgs e)
    {
        // Accepts the multi-unit choice. Price and discount are rounded by DataFormat and written
        // back to the body. lblUnit and UnitCode switch to the chosen unit, and GetDetails later
        // stores both in the row.
        decimal price = DataFormat.HHPrice(MultiUnitsCtr.CurrentPrice);
        decimal discount = DataFormat.HHDiscount(MultiUnitsCtr.CurrentDiscount);
        this.TBPrice.Text = price.ToString();
        this.TBDiscount.Text = discount.ToString();
        this.lblUnit.Text = MultiUnitsCtr.CurrentUnit;
        this.UnitCode = MultiUnitsCtr.CurrentUnitCode;

        //计算合计
        decimal decQty = 0;
        // The line total is recomputed as price × quantity × discount. For example, price 12.5,
        // quantity 4 and discount 0.9 give 45 before HHTotal. An unparseable quantity leaves
        // decQty at 0, so the total shows 0.
        decimal.TryParse(TBQty.Text, out decQty);
        this.TBTotal.Text = DataFormat.HHTotal(price * decQty * discount).ToString();

        this.ActiveForm = FormBody;
    }
    #endregion
    #region 批号
    private void HHBatchControl_SelectItem_Click(object sender, EventArgs e)
    {

        // Runs when a batch is picked. It copies batch number, batch count, cost price and
        // production date onto Ptype, which a goods selection must already have set; GetDetails
        // later writes these into the order row.
        this.Ptype.Batchnumber = HHBatchControl.Batchnumber;
        this.Ptype.Batchs = HHBatchControl.Batchs;

        #region 成本价
        this.Ptype.CostPrice = HHBatchControl.Price;
        #endregion
        this.Ptype.Prodate = HHBatchControl.Prodate;


        this.ActiveForm = FormBody;
    }
    private void HHBatchControl_Back_Click(object sender, EventArgs e)
    {
        this.ActiveForm = FormBody;
    }
    #endregion
    #region 表头
    protected void ActiveFormhead(object sender, EventArgs e)
    {
        this.ActiveForm = FormHead;
    }
    protected void ConvertFormbody(object sender, EventArgs e)
    {
        this.ActiveForm = FormBody;
    }
    #region 日期

    protected void CommandDate_Click(object sender, EventArgs e)
    {
        this.ActiveForm = FormDate;
    }
    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // The picked date replaces TBDate as short date text. SetPtypeCondition and
        // CommandConfirm_Click parse it back later, so it must stay parseable.
        TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        this.ActiveForm = FormHead;
    }
    protected void CommandArrive_Click(object sender, EventArgs e)
    {
        this.ActiveForm = FormArrDate;
    }

    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        // TBArriveDate is stored into bill.ReachDate as text, without parsing, when the bill is
        // saved.
        TBArriveDate.Text = Calendar2.SelectedDate.ToShortDateString();
        this.ActiveForm = FormHead;
    }
    #endregion
    #endregion
    #region 条形码
    /// <summary>
    /// Looks up goods by the bar code text with mode 0. The head check runs first because
    /// SetPtypeCondition passes Btype, Ktype and Etype, and the batch path reads Ktype.
    /// </summary>
    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {
        if (!CheckOrderHead)
        {
            return;
        }
        string oldData = TBBar.Text.Trim();
        PtypeCondition param = this.SetPtypeCondition(oldData, 0);
        CurrentDataTable = SelBaseInfo.GetPtype(param);
        PtypeList.DataSource = CurrentDataTable;
        DataFormat.LiteDt(CurrentDataTable);
        PtypeList.DataBind();
        // A null or empty result only shows a message; PtypeList has already been bound to it.
        if (CurrentDataTable == null || CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        // An exact single match fills the body, loads the tracked price and discount, and then
        // either opens the batch form (COSTMODE "3") or sets UnitCode to 1.
        if (CurrentDataTable.Rows.Count == 1)
        {

            TBBar.Text = CurrentDataTable.Rows[0]["EntryCode"].ToString();
            TBPtype.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            lblUnit.Text = CurrentDataTable.Rows[0]["unit1"].ToString();
            Ptype = HH2005Common.GetPtypeInfo(CurrentDataTable.Rows[0]);
            GetPtypePriceAndDiscount();
            if (CurrentDataTable.Rows[0]["COSTMODE"].ToString() == "3")
            {
                HHBatchControl.InitialBatch(CurrentDataTable.Rows[0]["TypeId"].ToString(), CurrentDataTable.Rows[0]["FullName"].ToString(), Ktype.TypeId, Ktype.FullName);
                ActiveForm = BatchForm;
            }
            else
            {
                UnitCode = 1;
            }
            return;
        }
        // Several matches open FormPtype, and PtypeList_ItemSelect completes the choice.
        if (CurrentDataTable.Rows.Count > 1)
        {
            this.ActiveForm = FormPtype;
        }
    }
    /// <summary>
    /// Convert.ToDateTime throws on text that is not a date, so TBDate must hold a date before any
    /// goods lookup. oldData is the search text, and barCode always carries TBBar whatever the
    /// mode.
    /// </summary>
    private PtypeCondition SetPtypeCondition(string oldData, int mode)
    {
        PtypeCondition param = new PtypeCondition();
        param.ztType = App.LoginAccountTtype;
        param.billtype = STR_OrderType;
        param.oldData = oldData;
        param.btype = Btype;
        param.ktype = Ktype;
        param.etype = Etype;
        param.billDate = Convert.ToDateTime(TBDate.Text);
        param.vipCardCode = TBVip.Text.Trim();
        param.mode = mode;
        param.barCode = TBBar.Text;
        return param;
    }
    #endregion
    #region 商品添加删除

    /// <summary>
    /// Both checks run first, so GetDetails can dereference Ptype and read validated fields. The
    /// row goes in through MobileTable.DataTableAddRow. The list is then bound to a copy made by
    /// DefaultView.ToTable, and the body is cleared for the next line.
    /// </summary>
    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        if (!CheckOrderHead)
        {
            return;
        }
        if (!CheckOrderBody)
        {
            return;
        }
        DataRow newRow = GetDetails();

        MobileTable.DataTableAddRow(OrderList, newRow);
        DataTable currentDt = OrderList.DefaultView.ToTable();
        PtypeLists.DataSource = currentDt;
        PtypeLists.DataBind();
        ClearPtype();

    }
    /// <summary>
    /// Loads a chosen order line back into the body for editing. The last list item is the totals
    /// row, so selecting it does nothing. SelectedIndex is used directly as the OrderList row
    /// index.
    /// </summary>
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {
        int index = PtypeLists.SelectedIndex;
        if (index == PtypeLists.Items.Count - 1)
        {
            return;
        }
        TBBar.Text = OrderList.Rows[index]["EntryCode"].ToString();
        TBPtype.Text = OrderList.Rows[index]["FullName"].ToString();
        this.TBPrice.Text = OrderList.Rows[index]["recPrice"].ToString();
        TBQty.Text = OrderList.Rows[index]["Qty"].ToString();
        TBDiscount.Text = OrderList.Rows[index]["Discount"].ToString();
        TBTotal.Text = OrderList.Rows[index]["jsTotal"].ToString();
        lblUnit.Text = OrderList.Rows[index]["unit"].ToString();
        // drno keeps the row's No, and the next GetDetails writes that same No into its new row.
        drno = OrderList.Rows[index]["no"].ToString();

        int unitCode = 1;
        int.TryParse(OrderList.Rows[index]["UnitCode"].ToString(), out unitCode);
        UnitCode = unitCode;

        // Ptype is rebuilt from the row. Cost price and the batch fields are then set from the
        // row's own columns, so a following add carries them over.
        Ptype = HH2005Common.GetPtypeInfo(OrderList.Rows[index]);

        decimal Costprice = 0;
        decimal.TryParse(OrderList.Rows[index]["CostPrice"].ToString(),out Costprice);
        Ptype.CostPrice = Costprice ;

        Ptype.Batchnumber = OrderList.Rows[index]["jobNumber"].ToString();
        int batchs = 0;
        int.TryParse(OrderList.Rows[index]["batchs"].ToString(),out batchs);
        Ptype.Batchs = batchs;
        Ptype.Prodate = OrderList.Rows[index]["prodate"].ToString();



       
    }
    protected void CommandDel_Click(object sender, EventArgs e)
    {
       
        // Which row goes is decided by MobileTable.DataTableDelRow. The list is then rebound to
        // OrderList itself, and the body is cleared.
        MobileTable.DataTableDelRow(OrderList);
        PtypeLists.DataSource = this.OrderList;
        PtypeLists.DataBind();
        ClearPtype();

    }
   
    protected void CommandClear_Click(object sender, EventArgs e)
    {
        ClearPtype();

    }

    #endregion


    #region 保存单据   
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        // The save runs in this order: head check, at least one goods line, Validates.IsValidBill,
        // date normalising, bill-code de-duplication, building the bill and its lines, then
        // SaveOrder. Each failing step returns and leaves the page as it is.
        if (!CheckOrderHead)
        {
            return;
        }
        // A list with fewer than 2 items holds only the totals row, so no goods have been added.
        if (PtypeLists.Items.Count < 2)
        {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }
        //检查是否日期为过账日期
        if (Validates.IsValidBill())
        {
            return;
        }

        // DealWithDate rewrites TBDate before DateTime.Parse reads it into BillDate below.
        TBDate.Text = BillOperation.DealWithDate(this.TBDate.Text);
        Bill bill = new Bill();
        bill.BillName = STR_OrderType;

        #region 单据编号重复了，就自动加上时间
        string message = "";
        // A code already used for this bill type is swapped for a generated one. The explanation
        // waits in message and is shown only after a successful save.
        bool isCodeRep = BillCodeHelper.IsBillCodeAlreadyUsed(STR_OrderType, TBCode.Text);
        string newBillCode;
        if (isCodeRep)
        {
            //自动修改
            newBillCode = BillCodeHelper.HH_CreateOrder_BillCode();
            bill.BillCode = newBillCode;
            message = string.Format("单据编号{0}已存在，系统自动修改为{1}", TBCode.Text, newBillCode);
        }
        else
        {
            bill.BillCode = TBCode.Text;
        }
        #endregion
        
        bill.BillDate = System.DateTime.Parse(this.TBDate.Text).ToString("yyyy-MM-dd");
        bill.BtypeId = Btype.TypeId;

        bill.CheckE = App.LoginUser.TypeId;

        bill.EtypeId = Etype.TypeId;
        bill.KtypeId = Ktype.TypeId;

        bill.Explain = TBComment.Text;

        bill.ReachDate = TBArriveDate.Text;
        // Both bill totals are read from the last OrderList row (jsTotal and Qty), not summed from
        // the lines.
        bill.TotalMoney = Convert.ToDecimal(OrderList.Rows[OrderList.Rows.Count - 1]["jsTotal"]);
        bill.TotalQty = Convert.ToDecimal(OrderList.Rows[OrderList.Rows.Count - 1]["Qty"]);

        // There is one body per goods line, excluding the totals row. With 3 goods Count is 4, so
        // the array and the loop cover indexes 0 to 2.
        BillBody[] billbodyUnderBill = new BillBody[OrderList.Rows.Count - 1];

        for (int i = 0; i < OrderList.Rows.Count - 1; i++)
        {
            billbodyUnderBill[i] = new BillBody();
            billbodyUnderBill[i].BillNumberID = bill.BillNumberId;

            billbodyUnderBill[i].ChvPTypeID = OrderList.Rows[i]["PTypeId"].ToString();
            billbodyUnderBill[i].Comment = "";
            billbodyUnderBill[i].Discount = Convert.ToDecimal(OrderList.Rows[i]["Discount"]);
            billbodyUnderBill[i].Price = Convert.ToDecimal(OrderList.Rows[i]["recPrice"]);
            billbodyUnderBill[i].Qty = Convert.ToDecimal(OrderList.Rows[i]["Qty"]);
            billbodyUnderBill[i].ReachQty = 0;
            billbodyUnderBill[i].Total = Convert.ToDecimal(OrderList.Rows[i]["Total"]);
            #region 适配双单位
            // True when the line's chosen unit text differs from its unit1 text.
            bool isUintTow = OrderList.Rows[i]["unit1"].ToString().Trim() !=
                                 OrderList.Rows[i]["unit"].ToString().Trim();
            // This applies only for two-unit users on a line not in unit1. IsUnitTow becomes 1,
            // since the ternary is always 1 inside this branch. Price becomes recPrice divided by
            // UnitRate1, for example 24 / 12 = 2, while Total keeps the row value.
            if ((App.LoginUser).HasTwoUnits)
            {
                if (isUintTow)
                {
                    billbodyUnderBill[i].IsUnitTow = (App.LoginUser).HasTwoUnits ? 1 : 0;
                    billbodyUnderBill[i].Price = Convert.ToDecimal(OrderList.Rows[i]["recPrice"]) / Convert.ToDecimal(OrderList.Rows[i]["UnitRate1"]);
                }
            }
            #endregion
            billbodyUnderBill[i].Batchnumber = OrderList.Rows[i]["jobNumber"].ToString();
            billbodyUnderBill[i].Batchs = Convert.ToInt32(OrderList.Rows[i]["batchs"]);
            billbodyUnderBill[i].CostPrice = Convert.ToDecimal(OrderList.Rows[i]["CostPrice"].ToString());
            billbodyUnderBill[i].CostTotal = Convert.ToDecimal(OrderList.Rows[i]["CostTotal"].ToString());
            billbodyUnderBill[i].Prodate = OrderList.Rows[i]["Prodate"].ToString();

            // Rates are copied only when the column text is non-empty; otherwise the BillBody
            // keeps its own value.
            if (!string.IsNullOrEmpty(OrderList.Rows[i]["UnitRate1"].ToString()))
            {
                billbodyUnderBill[i].UnitRate1 = Convert.ToDecimal(OrderList.Rows[i]["UnitRate1"]);
            }
            if (!string.IsNullOrEmpty(OrderList.Rows[i]["UnitRate2"].ToString()))
            {
                billbodyUnderBill[i].UnitRate2 = Convert.ToDecimal(OrderList.Rows[i]["UnitRate2"]);
            }
           
        }
        // On failure only a message is shown, and OrderList and the head stay as entered.
        if (!BLLByHH2005.SaveOrder(bill, billbodyUnderBill))
        {
            Common.MessageBox("保存失败！");
            return;

        }
        #region 单据编号重复了提示
        if (!string.IsNullOrEmpty(message))
        {
            Common.MessageBox(message);
        }
        #endregion
        // On success the messages are shown, the browser goes back to the main page, and then the
        // session is cleared and Common.AddTrialBillNum is called.
        Common.MessageBox("保存成功！");
        Common.Redirect("../Main.aspx");

        MobileClassLibrary.Common.ClearSession(this.Session);
  
       
        //统计试用单据
        Common.AddTrialBillNum();


        
    }
    protected void ClearBill()
    {
        // After Clear, MobileTable.AddTotalInfo puts the totals row back, which the save and
        // DisplayPtype expect as the last row. A fresh bill code comes from HH_GetNewTBCode.
        this.OrderList.Clear();
        MobileTable.AddTotalInfo(this.OrderList, null, false, 0);
        PtypeLists.DataBind();

        TBBtype.Text = ""; ;
        TBComment.Text = "";
        TBCode.Text = HH_GetNewTBCode(STR_OrderType);
    }
    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
        
    }
    #endregion
    #region 单位切换
    /// <summary>
    /// Opening the multi-unit form needs a goods name, a valid head and a valid price. The current
    /// price travels in args so the control starts from it. The control answers through
    /// MultiUnitsCtr_Config_Click or MultiUnitsCtr_Back_Click.
    /// </summary>
    protected void CmdSetPrice_Click(object sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(this.TBPtype.Text))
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
            Common.MessageBox(ex.Message);
            return;
        }
        if (this.Ptype != null && this.Btype != null)
        {
            HH2005UnitArgs args = GetArgs();
            //当前价格
            decimal decPrice = 0;
            decimal.TryParse(this.TBPrice.Text, out decPrice);
            args.Price = decPrice.ToString();

            this.MultiUnitsCtr.InitialUnit(args);

            this.ActiveForm = FormMultiUnits;
        }
    }
    #endregion
    #region funcation
    private void ClearPtype()
    {
        // Clears every control on FormBody and resets UnitCode to 1, drno and Ptype.
        // CheckOrderBody then fails until goods are chosen again.
        Common.CtrContextClear(this.FormBody.Controls);
        this.UnitCode = 1;//清空的时候初始化为1

        this.drno = string.Empty;
        this.Ptype = null;

    }
    /// <summary>
    /// Builds a new OrderList row from Ptype and the body fields. Ptype must be non-null, which
    /// CheckOrderBody ensures before CommandAdd_Click calls this.
    /// </summary>
    public DataRow GetDetails()
    {
        DataRow newrow = this.OrderList.NewRow();
        newrow["EntryCode"] = TBBar.Text;
        newrow["PTypeId"] = Ptype.TypeId;
        newrow["UserCode"] = Ptype.UserCode;
        newrow["FullName"] = Ptype.FullName;
        newrow["jobNumber"] = Ptype.Batchnumber;
        newrow["batchs"] = Ptype.Batchs;
        newrow["unit1"] = Ptype.Unit1;
        newrow["UnitRate1"] = Ptype.UnitRate1; ;
        newrow["unit2"] = Ptype.Unit2;
        newrow["UnitRate2"] = Ptype.UnitRate2; ;
        newrow["unit"] = lblUnit.Text;
        newrow["No"] = drno;
        newrow["unitCode"] = UnitCode; 
        newrow["Prodate"] = Ptype.Prodate;
        newrow["CostPrice"] = Ptype.CostPrice;

        // Price, quantity and discount are rounded by DataFormat before the totals use them.
        // Unparseable quantity text stays 0.
        decimal decPrice = 0;
        decimal.TryParse(TBPrice.Text, out decPrice);
        decPrice = DataFormat.HHPrice(decPrice);
        newrow["recPrice"] = decPrice.ToString();

        decimal decQty = 0;
        if (decimal.TryParse(TBQty.Text, out decQty))
        {
            decQty = DataFormat.HHQty(decQty);
        }
        newrow["Qty"] = decQty.ToString();

        decimal decDis = 0;
        if (decimal.TryParse(TBDiscount.Text, out decDis))
        {
            decDis = DataFormat.HHDiscount(decDis);
        }
        newrow["Discount"] = decDis.ToString();
        // Total and jsTotal receive the same value, price × quantity × discount; for example 10 ×
        // 3 × 0.8 = 24 before HHTotal.
        newrow["Total"] = DataFormat.HHTotal(decPrice * decQty * decDis).ToString();
        newrow["jsTotal"] = DataFormat.HHTotal(decPrice * decQty * decDis).ToString();
        // Cost total is cost price times quantity; the sales discount does not apply to cost.
        newrow["costtotal"] = DataFormat.HHTotal(Ptype.CostPrice * decQty).ToString();
        return newrow;
    }
    /// <summary>
    /// Returns Etype, Btype or Ktype records matching oldData, filtered by the logged-in user's
    /// TypeId. The text returned through mes is not read.
    /// </summary>
    private DataTable GetData(BaseType type, string oldData)
    {
        string mes = "";
        string pWhereValue = App.LoginUser.TypeId;


        return SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, type, oldData, pWhereValue, ref mes);
    }
    #endregion
    #region 经手人选择
    /// <summary>
    /// Searches with the typed text. No rows shows a message, one row is taken directly, and more
    /// rows open FormE, where EList_ItemSelect finishes. CommandBtype_Click and CommandK_Click
    /// follow the same pattern.
    /// </summary>
    protected void CommandE_Click(object sender, EventArgs e)
    {
        string oldData = TBE.Text.Trim();
        CurrentDataTable = GetData(BaseType.EType, oldData);
        DataFormat.LiteDt(CurrentDataTable);
        EList.DataSource = CurrentDataTable;
        EList.DataBind();
        if (CurrentDataTable.Rows.Count == 0)
        {
           Common.MessageBox("无记录！");
            return;
        }
        if (CurrentDataTable.Rows.Count == 1)
        {

            TBE.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            this.Etype = (EType)BaseConvert.GetBase(CurrentDataTable.Rows[0], BaseType.EType);
            return;
        }
        ActiveForm = FormE;
    }
    protected void EList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        string mes = "";
        // Field 3 of the selected item is shown in TBE and used as the name for loading the full
        // Etype through BaseConvert.GetBaseByName.
        TBE.Text = e.ListItem[3];
        this.Etype = (EType)BaseConvert.GetBaseByName(e.ListItem[3], BaseType.EType, App.GetConStr(), ref mes);

        ActiveForm = FormHead;
    }
    #endregion
    #region 往来单位
    protected void CommandBtype_Click(object sender, EventArgs e)
    {
        string oldData = TBBtype.Text.Trim();
        CurrentDataTable = GetData(BaseType.BType, oldData);
        DataFormat.LiteDt(CurrentDataTable);
        BtypeList.DataSource = CurrentDataTable;
        BtypeList.DataBind();
        if (CurrentDataTable.Rows.Count == 0)
        {
           Common.MessageBox("无记录！");
            return;
        }
        if (CurrentDataTable.Rows.Count == 1)
        {

            TBBtype.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            this.Btype = (BType)BaseConvert.GetBase(CurrentDataTable.Rows[0], BaseType.BType);

            // Whenever Btype is set, here and in BtypeList_ItemSelect, LabelDiscount shows
            // Btype.Discount through DataFormat.CutZero.
            LabelDiscount.Text = DataFormat.CutZero(this.Btype.Discount).ToString();
            return;
        }

        ActiveForm = FormBtype;
    }
    protected void BtypeList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        string mes = "";
        TBBtype.Text = e.ListItem[3];
        this.Btype = (BType)BaseConvert.GetBaseByName(e.ListItem[3], BaseType.BType, App.GetConStr(), ref mes);

        LabelDiscount.Text = DataFormat.CutZero(this.Btype.Discount).ToString();
        ActiveForm = FormHead;
    }
    #endregion
    #region 出货仓库
    protected void CommandK_Click(object sender, EventArgs e)
    {
        string oldData = TBStock.Text.Trim();
        CurrentDataTable = GetData(BaseType.KType, oldData);
        DataFormat.LiteDt(CurrentDataTable);
        StockList.DataSource = CurrentDataTable;
        StockList.DataBind();
        if (CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        if (CurrentDataTable.Rows.Count == 1)
        {

            this.TBStock.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            this.Ktype = (KType)BaseConvert.GetBase(CurrentDataTable.Rows[0], BaseType.KType);
            return;
        }
        ActiveForm = FormStock;
    }
    protected void StockList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        string mes = "";
        TBStock.Text = e.ListItem[3];
        this.Ktype = (KType)BaseConvert.GetBaseByName(e.ListItem[3], BaseType.KType, App.GetConStr(), ref mes);

        ActiveForm = FormHead;
    }
    #endregion
    #region 选商品
    /// <summary>
    /// Looks up goods by the name text with mode 2, after the head check. A single match fills the
    /// body, loads price and discount, sets UnitCode to 1 and stays on the current form. Several
    /// matches open FormPtype.
    /// </summary>
    protected void CommandP_Click(object sender, EventArgs e)
    {
       if (!CheckOrderHead)
        {
            return;//往来单位、经手人、仓库必须录入
        }
        string oldData = TBPtype.Text.Trim();
        PtypeCondition param = this.SetPtypeCondition(oldData, 2);
        CurrentDataTable = SelBaseInfo.GetPtype(param);
        DataFormat.LiteDt(CurrentDataTable);
        PtypeList.DataSource = CurrentDataTable;
        PtypeList.DataBind();
        if (CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        if (CurrentDataTable.Rows.Count == 1)
        {

            TBBar.Text = CurrentDataTable.Rows[0]["EntryCode"].ToString();
            TBPtype.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            lblUnit.Text = CurrentDataTable.Rows[0]["unit1"].ToString();
            Ptype = HH2005Common.GetPtypeInfo(CurrentDataTable.Rows[0]);
            GetPtypePriceAndDiscount();
            UnitCode = 1;
            return;
        }
        ActiveForm = FormPtype;
    }
    /// <summary>
    /// Finishes a goods choice from the list. It fills the body from the item, marks the choice as
    /// made by control, rebuilds Ptype from the event and loads price and discount. COSTMODE "3"
    /// goods go to the batch form; any other goods get empty batch fields and UnitCode 1, and
    /// return to FormBody.
    /// </summary>
    protected void PtypeList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {

        TBBar.Text = e.ListItem["EntryCode"];
        TBPtype.Text = e.ListItem["FullName"];
        lblUnit.Text = e.ListItem["unit1"];
        this.ChooseCommodityByControl = true;
        this.CommodityNameByControl = TBPtype.Text;
        this.Ptype = HH2005Common.GetPtypeInfo(e);
        GetPtypePriceAndDiscount();
        if (e.ListItem["COSTMODE"].ToString() == "3")
        {
            HHBatchControl.InitialBatch(e.ListItem["TypeId"].ToString(), e.ListItem["FullName"].ToString(), Ktype.TypeId, Ktype.FullName);
            ActiveForm = BatchForm;
        }
        else
        {
            this.Ptype.Batchnumber = "";
            this.Ptype.Batchs = 0;
            this.UnitCode = 1;
            ActiveForm = FormBody;
        }
    }
    #endregion
    #region 获取价格
    /// <summary>
    /// Ptype, Btype and Ktype are all dereferenced, so each must be set. UnitCode is whichever unit
    /// is chosen at the time of the call.
    /// </summary>
    private  HH2005UnitArgs GetArgs()
    {
        HH2005UnitArgs args = new HH2005UnitArgs();
        args.Ptypeid = this.Ptype.TypeId;
        args.Btypeid = Btype.TypeId;
        args.Ktypeid = Ktype.TypeId;
        args.Unitcode = UnitCode;
        args.Billtype = OrderType;


        return args;
    }
    /// <summary>
    /// Reads the first row of the tracked price for this goods, Btype, Ktype and unit. TracePrice
    /// is written as returned, while the discount goes through HHDiscount. With no rows, both
    /// fields keep their current text.
    /// </summary>
    private void GetPtypePriceAndDiscount()
    {
        HH2005UnitArgs args = GetArgs();


        DataTable dttmp = BLLByHH2005.GetOneTrackPrice(args);
        if (dttmp.Rows.Count >= 1)
        {
            this.TBPrice.Text = dttmp.Rows[0]["TracePrice"].ToString();
            decimal dec = 1;
            decimal.TryParse(dttmp.Rows[0]["TraceDiscoun"].ToString(), out dec);
            this.TBDiscount.Text = DataFormat.HHDiscount(dec).ToString();
        }
    }
    #endregion
} 
