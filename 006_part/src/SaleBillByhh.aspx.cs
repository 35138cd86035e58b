/*
 * Drives a mobile sales bill entry screen made of several forms. A head form holds the bill code,
 * date, handler, client, warehouse and VIP card, and a body form holds the product lines. Lookup,
 * calendar, batch and unit-switch forms each hand back to the head or body form. The handler,
 * client, warehouse, product, unit code, edited row number, VIP details and the line table
 * OrderList are inherited members that handlers set in one postback and read in later ones. Lines
 * are checked, built by GetDetails and appended to OrderList, whose last row the code treats as a
 * totals row. Saving needs a valid head and at least one line, and turns each non-total row into a
 * bill body entry for the business layer.
 */
using System;
using System.Xml.Serialization;
using System.Web;
using System.Web.Caching;
using System.Web.Mail;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.MobileControls;
using MobileClassLibrary;
using AppCodeCommon;

public class MobileWeb_Bill_SaleBillByhh : GoodsBill, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Bill name used in three places: as the bill type in product queries, as the saved bill's
    /// BillName, and when asking the base class for a new bill code.
    /// </summary>
    private const string strOrderType = "销售单";
    /// <summary>
    /// Bill type code that GetArgs passes to the trace-price and unit-switch lookups.
    /// </summary>
    private const string OrderType = "11";

    #region 页面控件
    protected System.Web.UI.MobileControls.Label Label16;
    protected System.Web.UI.MobileControls.Command Commandhead;
    protected System.Web.UI.MobileControls.Label Label2;
    protected System.Web.UI.MobileControls.Command Commandbody;
    protected System.Web.UI.MobileControls.Label Label6;
    protected System.Web.UI.MobileControls.Label TBDate;
    protected System.Web.UI.MobileControls.Command CommandDate;
    protected System.Web.UI.MobileControls.Label Label5;
    protected System.Web.UI.MobileControls.Label TBCode;
    protected System.Web.UI.MobileControls.Label Label4;
    protected System.Web.UI.MobileControls.TextBox TBE;
    protected System.Web.UI.MobileControls.Command CommandE;
    protected System.Web.UI.MobileControls.Label Label3;
    protected System.Web.UI.MobileControls.TextBox TBBtype;
    protected System.Web.UI.MobileControls.Command CommandBtype;
    protected System.Web.UI.MobileControls.Label Labeldate;
    protected System.Web.UI.MobileControls.Label TBArriveDate;
    protected System.Web.UI.MobileControls.Command CommandArrive;
    protected System.Web.UI.MobileControls.Label Label7;
    protected System.Web.UI.MobileControls.TextBox TBStock;
    protected System.Web.UI.MobileControls.Command CommandK;
    protected System.Web.UI.MobileControls.Label Labelvip;
    protected System.Web.UI.MobileControls.TextBox TBVip;
    protected System.Web.UI.MobileControls.Command CommandVip;
    protected System.Web.UI.MobileControls.Label Label9;
    protected System.Web.UI.MobileControls.TextBox TBComment;
    protected System.Web.UI.MobileControls.Command Command4;
    protected System.Web.UI.MobileControls.Label LabelDiscount;
    protected System.Web.UI.MobileControls.Panel Panel1;
    protected System.Web.UI.MobileControls.Form FormHead;
    protected System.Web.UI.MobileControls.Calendar Calendar2;
    protected System.Web.UI.MobileControls.Form FormArrDate;
    protected System.Web.UI.MobileControls.ObjectList BtypeList;
    protected System.Web.UI.MobileControls.Form FormBtype;
    protected System.Web.UI.MobileControls.Form FormTemple;
    protected System.Web.UI.MobileControls.ObjectList PtypeList;
    protected System.Web.UI.MobileControls.Form FormPtype;
    protected System.Web.UI.MobileControls.ObjectList StockList;
    protected System.Web.UI.MobileControls.Form FormStock;
    protected System.Web.UI.MobileControls.ObjectList EList;
    protected System.Web.UI.MobileControls.Form FormE;
    protected System.Web.UI.MobileControls.Calendar Calendar1;
    protected System.Web.UI.MobileControls.Form FormDate;
    protected System.Web.UI.MobileControls.Command Commandhead1;
    protected System.Web.UI.MobileControls.Label Label15;
    protected System.Web.UI.MobileControls.Command Commandbody1;
    protected System.Web.UI.MobileControls.Label band;
    protected System.Web.UI.MobileControls.TextBox TBBar;
    protected System.Web.UI.MobileControls.Command CommandEntryCode;
    protected System.Web.UI.MobileControls.Label Label10;
    protected System.Web.UI.MobileControls.TextBox TBPtype;
    protected System.Web.UI.MobileControls.Command CommandP;
    protected System.Web.UI.MobileControls.Label Label1;
    protected System.Web.UI.MobileControls.Label lblUnit;
    protected System.Web.UI.MobileControls.Command cmdPriceForm;
    protected System.Web.UI.MobileControls.Label Label11;
    protected System.Web.UI.MobileControls.TextBox TBQty;
    protected System.Web.UI.MobileControls.Label Label12;
    protected System.Web.UI.MobileControls.TextBox TBPrice;
    protected System.Web.UI.MobileControls.Label Label13;
    protected System.Web.UI.MobileControls.TextBox TBDiscount;
    protected System.Web.UI.MobileControls.Label Label14;
    protected System.Web.UI.MobileControls.TextBox TBTotal;
    protected System.Web.UI.MobileControls.Command CommandAdd;
    protected System.Web.UI.MobileControls.Command CommandClear;
    protected System.Web.UI.MobileControls.Command CommandDel;
    protected System.Web.UI.MobileControls.Label LError;
    protected System.Web.UI.MobileControls.Label LabelIndex;
    protected System.Web.UI.MobileControls.Panel Panel2;
    protected System.Web.UI.MobileControls.ObjectList PtypeLists;
    protected System.Web.UI.MobileControls.Panel Panel4;
    protected System.Web.UI.MobileControls.Command CommandConfirm;
    protected System.Web.UI.MobileControls.Command Command2;
    protected System.Web.UI.MobileControls.Panel Panel3;
    protected System.Web.UI.MobileControls.Form FormBody;
    protected WebControls_HHBatchControl HHBatchControl;
    protected System.Web.UI.MobileControls.Form BatchForm;
    protected WebControls_MultiUnitsControl2005 MultiUnitsCtr;
    protected System.Web.UI.MobileControls.Form FormMultiUnits;
    #endregion

    /// <summary>
    /// Holds the result of the latest lookup. It is an ordinary page field, so it is only filled
    /// within the request that ran the query. The selection handlers therefore read the chosen item
    /// from the event arguments instead of from this table.
    /// </summary>
    private DataTable CurrentDataTable;

    #region 工厂属性
    protected System.Web.Profile.DefaultProfile Profile
    {
        // Typed access to the current request's profile.
        get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
    }

    protected ASP.global_asax ApplicationInstance
    {
        // Typed access to the application object of the current request.
        get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); }
    }
    #endregion

    #region 检查录入数据
    private bool CheckOrderHead
    {
        get
        {
            // Each PageChecker call throws on the first failed check, so later checks are skipped
            // and only that one message is shown. Both the selected object and its text box are
            // checked, because typing into a box does not by itself set Etype, Btype or Ktype.
            // Those are only set by a lookup or a list selection.
            try
            {
                //校验单据编号			
                PageChecker.CheckTextCtrEmpty(TBCode, "单据编号");
                //校验经手人
                PageChecker.CheckNull(Etype, "经手人");
                PageChecker.CheckTextCtrEmpty(TBE, "经手人");
                //校验往来客户
                PageChecker.CheckNull(Btype, "往来单位");
                PageChecker.CheckTextCtrEmpty(TBBtype, "往来单位");
                //校验仓库
                PageChecker.CheckNull(Ktype, "出货仓库");
                PageChecker.CheckTextCtrEmpty(TBStock, "出货仓库");

                return true;
            }
            catch (Exception err)
            {
                Common.MessageBox(err.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// 检查表体数据
    /// </summary>
    private bool CheckOrderBody
    {
        // Product lines are checked for a selected product and then for valid quantity, name,
        // price and discount boxes. Any exception is shown as a message, and false stops the
        // caller.
        get
        {
            try
            {
                PageChecker.CheckNull(Ptype, "商品");

                PageChecker.CheckOrderQtyControl(TBQty);
                PageChecker.CheckOrderPtypeControl(TBPtype);
                PageChecker.CheckOrderPriceControl(TBPrice);
                PageChecker.CheckOrderDiscountControl(TBDiscount);
                decimal qty = 0;
                // TryParse leaves qty or price at 0 when the text does not parse. Such input then
                // fails the amount check below, unless the control checks above have already
                // thrown.
                decimal.TryParse(TBQty.Text, out qty);
                decimal price = 0;
                decimal.TryParse(TBPrice.Text, out price);
                // A zero value formatted with "#.##" gives an empty string. A line whose rounded
                // quantity times price is zero is therefore rejected; for example, quantity 0 and
                // price 8 give "" and throw.
                PageChecker.ThrowException(string.IsNullOrEmpty(
                    (DataFormat.HHQty(qty) * DataFormat.HHPrice(price)).ToString("#.##")), "无效的计算金额!");
                return true;
            }
            catch (Exception err)
            {
                Common.MessageBox(err.Message);
                return false;
            }
        }
    }
    #endregion

    #region 窗体事件
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Without two units, the unit label ends its line.
        if (!App.LoginUser.HasTwoUnits)//如未开启双单位
        {
            lblUnit.BreakAfter = true;
        }

        base.Page_Load(sender, e);

        // The columns listed here, in this order, are the ones the line list shows for each
        // OrderList row.
        this.PtypeLists.TableFields
            = "No;FullName;unit;recPrice;Qty;Discount;Total;jobNumber";

        // These handlers are attached again on every request, because event subscriptions on the
        // page's controls do not survive a postback. Without them, the batch and unit-switch forms
        // could not hand control back to this page.
        this.HHBatchControl.SelectItem_Click += new WebControls_HHBatchControl.BatchItemSelect_ClickHandle(HHBatchControl_SelectItem_Click);
        this.HHBatchControl.Back_Click += new WebControls_HHBatchControl.BatchBack_ClickHandle(HHBatchControl_Back_Click);

        this.MultiUnitsCtr.Config_Click += new WebControls_MultiUnitsControl2005.ConfigHandle(MultiUnitsCtr_Config_Click);
        this.MultiUnitsCtr.Back_Click += new WebControls_MultiUnitsControl2005.BackHandle(MultiUnitsCtr_Back_Click);
    }

    /// <summary>
    /// 应用多单位返回数据
    /// </summary>
    private void MultiUnitsCtr_Config_Click(object sender, EventArgs e)
    {
        // Runs when the unit-switch form is confirmed. The chosen unit's price and discount go
        // into the body boxes, after the same rounding used by GetDetails.
        decimal price = DataFormat.HHPrice(this.MultiUnitsCtr.CurrentPrice);
        decimal discount = DataFormat.HHDiscount(this.MultiUnitsCtr.CurrentDiscount);

        this.TBPrice.Text = price.ToString();

        // When a VIP card has been applied, the card's discount is shown instead of the unit's own
        // discount. Otherwise the unit's discount is shown.
        if (!string.IsNullOrEmpty(this.VipCode))
        {
            decimal VipDiscount1 = 1.0M;
            if (decimal.TryParse(this.VipDiscount, out VipDiscount1))
            {
                this.TBDiscount.Text = DataFormat.HHDiscount(VipDiscount1).ToString();
            }
        }
        else
        {
            this.TBDiscount.Text = discount.ToString();
        }

        // The unit name and code are kept together: GetDetails stores the name as the line's unit,
        // and GetArgs sends the code with later price lookups.
        this.lblUnit.Text = this.MultiUnitsCtr.CurrentUnit;
        this.UnitCode = this.MultiUnitsCtr.CurrentUnitCode;

        decimal qty = 0;
        decimal.TryParse(this.TBQty.Text, out qty);
        // Total is price × current quantity box × discount, rounded by HHTotal. For example, price
        // 12.5, quantity 4 and discount 1 give 50.
        this.TBTotal.Text = DataFormat.HHTotal((price * qty * discount)).ToString();

        /******************显示表体窗口**********************/
        this.ActiveForm = FormBody;
    }

    private void MultiUnitsCtr_Back_Click(object sender, EventArgs e)
    {
        //back
        this.ActiveForm = FormBody;
    }

    private void HHBatchControl_SelectItem_Click(object sender, EventArgs e)
    {
        // Copies the chosen batch's number, count, cost price and production date onto the current
        // product. GetDetails later writes these into the line's jobNumber, batchs, CostPrice and
        // Prodate columns.
        this.Ptype.Batchnumber = this.HHBatchControl.Batchnumber;
        this.Ptype.Batchs = this.HHBatchControl.Batchs;
        this.Ptype.CostPrice = this.HHBatchControl.Price;
        this.Ptype.Prodate = this.HHBatchControl.Prodate;

        this.ActiveForm = FormBody;
    }

    private void HHBatchControl_Back_Click(object sender, EventArgs e)
    {
        this.ActiveForm = FormBody;
    }

    protected void CommandDate_Click(object sender, EventArgs e){
        this.ActiveForm = FormDate;
    }

    protected void Calendar1_SelectionChanged(object sender, EventArgs e){
        // The date is written as a short date string in the current culture. SetPtypeCondition and
        // the save step parse it back with the same culture.
        this.TBDate.Text = this.Calendar1.SelectedDate.ToShortDateString();
        this.ActiveForm = FormHead;}

    protected void CommandArrive_Click(object sender, EventArgs e){
        this.ActiveForm = FormArrDate;}

    protected void Calendar2_SelectionChanged(object sender, EventArgs e){
        this.TBArriveDate.Text = this.Calendar2.SelectedDate.ToShortDateString();
        this.ActiveForm = FormHead;}

    protected void ActiveFormhead(object sender, EventArgs e){
        this.ActiveForm = FormHead;}

    protected void ConvertFormbody(object sender, EventArgs e){
        this.ActiveForm = FormBody;}


    protected void FormIni(object sender, System.EventArgs e)
    {
        // Agent accounts see a different title on the head and body commands of both forms. Both
        // pairs are set so that the two forms stay consistent.
        this.Commandhead.Text = (App.LoginAccountTtype == AccountTtype.agent ? "销售单表头" : "销售出库单表头");
        this.Commandbody.Text = (App.LoginAccountTtype == AccountTtype.agent ? "销售单表体" : "销售出库单表体");
        this.Commandhead1.Text = (App.LoginAccountTtype == AccountTtype.agent ? "销售单表头" : "销售出库单表头");
        this.Commandbody1.Text = (App.LoginAccountTtype == AccountTtype.agent ? "销售单表体" : "销售出库单表体");
    }
    #endregion

    #region 保存拷贝里程碑功能的商品单价
    private void GetPtypePriceAndDiscount()
    {
        // Looks up the traced price for this product, client, warehouse, unit code and bill type.
        // GetArgs reads Ptype, Btype and Ktype, so callers must have set all three first.
        HH2005UnitArgs args = this.GetArgs();
        DataTable dtPrice = BLLByHH2005.GetOneTrackPrice(args);

        // Only the first traced row is used. When nothing is found, the price and discount boxes
        // keep whatever they held before.
        if (dtPrice.Rows.Count >= 1)
        {
            this.TBPrice.Text = dtPrice.Rows[0]["TracePrice"].ToString();
            decimal discount = 1.0M;
            decimal.TryParse(dtPrice.Rows[0]["TraceDiscoun"].ToString(), out discount);
            this.TBDiscount.Text = DataFormat.HHDiscount(discount).ToString();
        }

        //会员卡折扣
        if (!string.IsNullOrEmpty(this.VipCode))
        {
            decimal VipDiscount1 = 1.0M;
            if (decimal.TryParse(this.VipDiscount, out VipDiscount1))
            {
                this.TBDiscount.Text = DataFormat.HHDiscount(VipDiscount1).ToString();
            }
        }
    }
    #endregion

    #region 商品条码处理
    //输入结束 触发项目资料查询
    //商品资料查询 一条数据则直接绑定 多条让用户选择 选择商品之后
    protected void CommandEntryCode_Click(object sender, System.EventArgs e){
        // The head must be valid before searching, because the product query is built from the
        // client, warehouse, handler and bill date.
        if (!this.CheckOrderHead) {
            return;
        }

        string oldData = this.TBBar.Text.Trim();
        // Mode 0 searches by the scanned or typed barcode.
        PtypeCondition pc = this.SetPtypeCondition(0, oldData);
        CurrentDataTable = SelBaseInfo.GetPtype(pc);
        this.PtypeList.DataSource = CurrentDataTable;
        //行标
        DataFormat.LiteDt(CurrentDataTable);
        // For agent accounts, list column 6 is bound to factqty instead of its default field.
        if (App.LoginAccountTtype == AccountTtype.agent) {
            this.PtypeList.Fields[6].DataField = "factqty";
        }
        PtypeList.DataBind();
        //判断结果集的长度
        if (CurrentDataTable.Rows.Count == 0){
            Common.MessageBox("无记录！");
            return;
        }

        // One exact match fills the line directly. The barcode box is rewritten with the stored
        // entry code, and the unit label starts at the product's first unit.
        if (CurrentDataTable.Rows.Count == 1){
            TBBar.Text = CurrentDataTable.Rows[0]["EntryCode"].ToString();
            TBPtype.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            lblUnit.Text = CurrentDataTable.Rows[0]["unit1"].ToString();
            //赋值 赋值必须用HH2005Common.GetPtypeInfo(DataRow row)方法
            this.Ptype = HH2005Common.GetPtypeInfo(CurrentDataTable.Rows[0]);

            this.GetPtypePriceAndDiscount();

            //批次商品
            if (CurrentDataTable.Rows[0]["COSTMODE"].ToString() == "3")
            {
                HHBatchControl.InitialBatch(CurrentDataTable.Rows[0]["TypeId"].ToString(), CurrentDataTable.Rows[0]["FullName"].ToString(), this.Ktype.TypeId, this.Ktype.FullName);
                this.ActiveForm = this.BatchForm;
            }
            else
            {
                // A non-batch product starts at unit code 1, the same value ClearPtype resets to.
                this.UnitCode = 1;
            }
            return;
        }
        else if (CurrentDataTable.Rows.Count > 1)
        {
            //如果查询到多条符合记录 那么打开项目资料选择界面
            this.ActiveForm = FormPtype;
        }}

    private MobileClassLibrary.PtypeCondition SetPtypeCondition(int mode, string oldData)
    {
        // Mode 0 is used by the barcode search and mode 2 by the name search. oldData carries the
        // search text, while barCode always carries the barcode box. Convert.ToDateTime throws if
        // the date text cannot be parsed.
        PtypeCondition pc = new PtypeCondition();
        pc.ztType = App.LoginAccountTtype;
        pc.billtype = strOrderType;
        pc.oldData = oldData;
        pc.btype = this.Btype;
        pc.ktype = this.Ktype;
        pc.etype = this.Etype;
        pc.billDate = Convert.ToDateTime(TBDate.Text);
        pc.vipCardCode = this.TBVip.Text.Trim();
        pc.mode = mode;
        pc.barCode = TBBar.Text;
        return pc;
    }
    #endregion

    #region ADD
    //Add商品
    protected void CommandAdd_Click(object sender, System.EventArgs e){
        // The head is checked first, so the body check only runs once the client, warehouse and
        // handler are set.
        if (!CheckOrderHead) {
            return;
        }

        if (!CheckOrderBody) {
            return;
        }

        DataRow dr = this.GetDetails();
        // The new line goes into OrderList through MobileTable, and the list is then rebound to
        // show it.
        MobileTable.DataTableAddRow(OrderList, dr);

        //商品数据显示控件与数据控件的数据绑定
        //首先需要将数据表进行默认视图处理
        DataTable tempDt = this.OrderList.DefaultView.ToTable();
        this.PtypeLists.DataSource = tempDt;
        this.PtypeLists.DataBind();
        // Clearing the product afterwards also sets drno back to empty and Ptype to null. Adding
        // again without choosing a product then fails the Ptype check.
        ClearPtype();
    }

    public DataRow GetDetails()
    {
        // Builds one line from the current product and the body boxes. drno is empty for a new
        // entry and holds the No of the row selected in DisplayPtype when an existing line is
        // being edited.
        DataRow dr = this.OrderList.NewRow();
        dr["EntryCode"] = TBBar.Text;
        dr["PTypeId"] = this.Ptype.TypeId;
        dr["UserCode"] = this.Ptype.UserCode;
        dr["FullName"] = this.Ptype.FullName;
        dr["jobNumber"] = this.Ptype.Batchnumber;
        dr["batchs"] = this.Ptype.Batchs;
        dr["unit1"] = this.Ptype.Unit1;
        dr["UnitRate1"] = this.Ptype.UnitRate1;
        dr["unit2"] = this.Ptype.Unit2;
        dr["UnitRate2"] = this.Ptype.UnitRate2;
        dr["Prodate"] = this.Ptype.Prodate;
        dr["CostPrice"] = this.Ptype.CostPrice;
        dr["unit"] = this.lblUnit.Text;
        dr["No"] = this.drno;
        dr["unitCode"] = this.UnitCode;

        // The price parses to 0 on bad text and is then rounded. The quantity and discount are
        // only rounded when they parse, and stay 0 otherwise.
        decimal price = 0;
        decimal.TryParse(TBPrice.Text, out price);
        price = DataFormat.HHPrice(price);
        dr["recPrice"] = price.ToString();

        decimal qty = 0;
        if (decimal.TryParse(TBQty.Text, out qty)) {
            qty = DataFormat.HHQty(qty);
        }
        dr["Qty"] = qty.ToString();

        decimal discount = 0;
        if (decimal.TryParse(TBDiscount.Text, out discount)) {
            discount = DataFormat.HHDiscount(discount);
        }
        dr["Discount"] = discount.ToString();
        // For example, price 10, quantity 3 and discount 0.9 give 27 in both Total and jsTotal.
        // The save step reads Total for each line and jsTotal from the totals row.
        dr["Total"] = DataFormat.HHTotal((price * qty * discount)).ToString();//总额不处理，四舍五入在后台处理
        dr["jsTotal"] = DataFormat.HHTotal((price * qty * discount)).ToString();
        //保存单时 重算金额时使用
        dr["costtotal"] = DataFormat.HHTotal(Ptype.CostPrice * qty).ToString();
        return dr;
    }
        #endregion
    #region 选择某商品
    //选择某商品
    protected void DisplayPtype(object sender, System.Web.UI.MobileControls.ObjectListSelectEventArgs e){
        string message = "";
        // The selected index is used directly as an OrderList row index, so the list items must be
        // in the same order as OrderList rows.
        int index = this.PtypeLists.SelectedIndex;
        // The last list item is the totals row, so selecting it does nothing.
        if ( index == this.PtypeLists.Items.Count - 1) {
            return;
        }
        // The selected line is loaded back into the body boxes. drno receives that row's No, so
        // the next GetDetails carries it into the rebuilt row.
        TBBar.Text = this.OrderList.Rows[index]["EntryCode"].ToString();
        TBPtype.Text = this.OrderList.Rows[index]["FullName"].ToString();
        TBPrice.Text = this.OrderList.Rows[index]["recPrice"].ToString();
        TBQty.Text = this.OrderList.Rows[index]["Qty"].ToString();
        TBDiscount.Text = this.OrderList.Rows[index]["Discount"].ToString();
        TBTotal.Text = this.OrderList.Rows[index]["jsTotal"].ToString();
        lblUnit.Text = this.OrderList.Rows[index]["unit"].ToString();        this.drno = this.OrderList.Rows[index]["no"].ToString();

        int unitCode = 1;
        // When the stored unit code does not parse, TryParse leaves it at 0.
        int.TryParse(this.OrderList.Rows[index]["UnitCode"].ToString(), out unitCode);
        this.UnitCode = unitCode;

        // The product is reloaded by its full name. Its cost price, batch number, batch count and
        // production date are then overwritten with the values saved in the line.
        this.Ptype = (PType)BaseConvert.GetBaseByName(
            this.OrderList.Rows[index]["FullName"].ToString(),
            BaseType.Ptype,
            App.GetConStr(),
            ref message);
        decimal costPrice = 0;
        decimal.TryParse(this.OrderList.Rows[index]["CostPrice"].ToString(), out costPrice);
        this.Ptype.CostPrice = costPrice;

        this.Ptype.Batchnumber = this.OrderList.Rows[index]["jobNumber"].ToString();
        int batchs = 0;
        int.TryParse(this.OrderList.Rows[index]["batchs"].ToString(), out batchs);
        this.Ptype.Batchs = batchs;

        this.Ptype.Prodate = this.OrderList.Rows[index]["prodate"].ToString();
    }

    //Delete 商品
    protected void CommandDel_Click(object sender, System.EventArgs e){
        // The remove step is left to MobileTable. The list is then rebound straight to OrderList
        // and the body boxes and product state are cleared.
        MobileTable.DataTableDelRow(OrderList);
        this.PtypeLists.DataSource = this.OrderList;
        this.PtypeLists.DataBind();
        ClearPtype();}

    //ClearInfo商品
    protected void CommandClear_Click(object sender, System.EventArgs e){
        // Empties the body boxes and resets the current product, unit code and row number without
        // touching OrderList.
        ClearPtype();
    }
    #endregion

    #region 保存单据
    //提交
    protected void CommandConfirm_Click(object sender, System.EventArgs e){
        //检查表头
        if (!CheckOrderHead) {
            // Saving follows a fixed order: head checks, the line count, IsValidBill, date
            // normalising, bill code, header values, line values, save.
            return;
        }

        //少于一个不保存
        if (this.PtypeLists.Items.Count < 2) {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }

        // A true result from IsValidBill stops the save without any message here.
        if (Validates.IsValidBill()){return;}

        // The date text is normalised before it is parsed into the yyyy-MM-dd bill date below.
        TBDate.Text = BillOperation.DealWithDate(TBDate.Text);

        Model.Bill bill = new Model.Bill();
        string messageBillCode = "";

        // When the typed code is already used, a new code is generated. The user is told of the
        // change only after a successful save.
        bool hasBillCode = PageCommon.BillCodeHelper.IsBillCodeAlreadyUsed("销售出库单", TBCode.Text);
        if (hasBillCode)
        {
            string safeBillCode = PageCommon.BillCodeHelper.HH_CreateSale_BillCode();
            bill.BillCode = safeBillCode;
            messageBillCode = string.Format("单据编号{0}已存在，系统自动修改为{1}", TBCode.Text, safeBillCode);
        }
        else {
            bill.BillCode = TBCode.Text;
        }

        bill.BillName = strOrderType;
        bill.BillDate = DateTime.Parse(TBDate.Text).ToString("yyyy-MM-dd");
        bill.BtypeId = this.Btype.TypeId;
        bill.CheckE = App.LoginUser.TypeId;
        bill.EtypeId = this.Etype.TypeId;
        bill.KtypeId = this.Ktype.TypeId;
        bill.Explain = TBComment.Text;
        // Bill totals come from the last OrderList row, which is the totals row, using its jsTotal
        // and Qty columns.
        bill.TotalMoney =Convert.ToDecimal(this.OrderList.Rows[this.OrderList.Rows.Count - 1]["jsTotal"]);
        bill.TotalQty = Convert.ToDecimal(this.OrderList.Rows[this.OrderList.Rows.Count - 1]["Qty"]);

        //会员卡功能,如果启用了会员卡功能.  VipCode为空表示没有启用会员卡
        if (!string.IsNullOrEmpty(this.VipCode))
        {
            bill.VipID = this.VipID;
            bill.VipDisCount = this.VipHHDiscount;//单据折扣
        }

        //对单据列表bill进行赋值 
        Model.BillBody[] body = new Model.BillBody[this.OrderList.Rows.Count - 1];
        for (int i = 0; i < this.OrderList.Rows.Count - 1; i++)
        {
            body[i] = new Model.BillBody();
            body[i].BillNumberID = 0;
            body[i].ChvPTypeID = this.OrderList.Rows[i]["PTypeId"].ToString();
            body[i].Comment = "";
            body[i].Discount = Convert.ToDecimal(this.OrderList.Rows[i]["Discount"]);
            body[i].Flag = 0;
            body[i].Price =Convert.ToDecimal(this.OrderList.Rows[i]["recPrice"]);
            body[i].Qty = Convert.ToDecimal(this.OrderList.Rows[i]["Qty"]);
            body[i].ReachQty = 0;
            body[i].Total = Convert.ToDecimal(this.OrderList.Rows[i]["Total"]);

			body[i].Batchnumber = this.OrderList.Rows[i]["jobNumber"].ToString();
			body[i].Batchs = Convert.ToInt32(this.OrderList.Rows[i]["batchs"]);
			// Batch and cost values are copied from the line as GetDetails stored them. Convert
			// throws if batchs or CostPrice holds text that is not a number.
			body[i].CostPrice = Convert.ToDecimal(this.OrderList.Rows[i]["CostPrice"].ToString());		//成本单价
			body[i].CostTotal = Convert.ToDecimal(this.OrderList.Rows[i]["CostTotal"].ToString()); 	//成本总额
			body[i].Prodate = this.OrderList.Rows[i]["Prodate"].ToString();

            // A line counts as entered in the second unit when its displayed unit differs from the
            // product's first unit.
            bool isUnitTow = (this.OrderList.Rows[i]["unit1"].ToString().Trim() != this.OrderList.Rows[i]["unit"].ToString().Trim());

			if (App.LoginUser.HasTwoUnits)		//如开启双单位
			{
				if (isUnitTow) //根据单据的单位来判断
				{
                    body[i].IsUnitTow = (App.LoginUser.HasTwoUnits ? 1 : 0);
                    //重算 价格
                    body[i].Price = Convert.ToDecimal(this.OrderList.Rows[i]["recPrice"]) / Convert.ToDecimal(this.OrderList.Rows[i]["UnitRate1"]);
				}
			}

            // An empty UnitRate cell, including DBNull, leaves the body entry's default rate.
            if (!string.IsNullOrEmpty(this.OrderList.Rows[i]["UnitRate1"].ToString())) {
                body[i].UnitRate1 = Convert.ToDecimal(this.OrderList.Rows[i]["UnitRate1"]);
            }
            if (!string.IsNullOrEmpty(this.OrderList.Rows[i]["UnitRate2"].ToString())) {
                body[i].UnitRate2 = Convert.ToDecimal(this.OrderList.Rows[i]["UnitRate2"]);
            }
        }

        // On failure only a message is shown, and the bill and lines stay in place for another
        // try.
        if (!BLLByHH2005.SaveBill(bill, body)) {
            Common.MessageBox("保存失败！");
        }
        else
        {
            if (!string.IsNullOrEmpty(messageBillCode))
            {
                Common.MessageBox(messageBillCode);
            }

            // After a successful save the user goes to the main page, the session is cleared so
            // the next bill starts empty, and the bill usage count is increased.
            Common.MessageBox("保存成功！");
            //保存成功跳转到主页面
            Common.Redirect("../Main.aspx");
            Common.ClearSession(Session);

            //使用量统计
            Common.AddTrialBillNum();
        }
    }

    //取消
    protected void Command2_Click(object sender, System.EventArgs e){
        //跳转到主页面
        Common.Redirect("../Main.aspx");
    }
    #endregion

    protected void FormTemple_Activate(object sender, System.EventArgs e){
        // Activating this form sends the user straight to the main page.
        Common.Redirect("../Main.aspx");
    }

    #region 清除信息
    /// <summary>
    /// 清除信息
    /// </summary>
    protected void ClearBill()
    {
        // Clears the line table and adds an empty totals row back. This keeps the rule that the
        // last row is the totals row. A fresh bill code is then fetched for this bill type.
        this.ptypeDt.Clear();
        MobileTable.AddTotalInfo(ptypeDt, null, false, 0);
        this.PtypeLists.DataBind();
        this.TBBtype.Text = "";
        this.TBComment.Text = "";
        this.TBCode.Text = base.HH_GetNewTBCode(strOrderType);
    }
    #endregion

    #region 切换单位
    private HH2005UnitArgs GetArgs()
    {
        // Reads Ptype, Btype and Ktype without null checks, so callers must make sure all three
        // are set.
        HH2005UnitArgs args = new HH2005UnitArgs();
        args.Ptypeid = this.Ptype.TypeId;
        args.Btypeid = this.Btype.TypeId;
        args.Ktypeid = this.Ktype.TypeId;
        args.Unitcode = this.UnitCode;
        args.Billtype = OrderType;
        return args;
    }

    protected void cmdPriceForm_Click(object sender, System.EventArgs e)
    {
        // A product name must be present, the head must be valid and the price box must pass its
        // check before units can be switched.
        if (string.IsNullOrEmpty(this.TBPtype.Text))
        {
            Common.MessageBox("请先选择商品，再进行单位切换！");
            return;
        }

        if (!CheckOrderHead) {
            return;
        }

        try
        {
            PageChecker.CheckOrderPriceControl(TBPrice);
        }
        catch (Exception err)
        {
            Common.MessageBox(err.Message);
            return;
        }

        // The unit form starts from the current price. Its Config handler writes the chosen unit's
        // price, discount and total back into the body form.
        if (this.Ptype != null && this.Btype != null)
        {
            HH2005UnitArgs args = this.GetArgs();
            decimal price = 0;
            decimal.TryParse(this.TBPrice.Text, out price);
            args.Price = price.ToString();

            this.MultiUnitsCtr.InitialUnit(args);
            this.ActiveForm = this.FormMultiUnits;
        }
    }
    #endregion

    #region 清除当前商品
    private void ClearPtype()
    {
        // Resets every control on the body form along with the product state. This stops the next
        // line from taking over the old product, unit code or edited row number.
        Common.CtrContextClear(this.FormBody.Controls);
        this.UnitCode = 1;
        this.drno = string.Empty;
        this.Ptype = null;
    }
        #endregion

    #region 会员卡
        protected void CheckVip_Click(object sender, System.EventArgs e)
        {
            // Checks the card, then applies its discount. Each ThrowException call raises when its
            // condition is true, and the first one that fails stops the method with its message.
            string cardCode = this.TBVip.Text.Trim();
            DataTable dt = new DataTable();

            try
            {
                PageChecker.CheckEmptyField(TBVip, "请输入VIP卡号!");
                dt = BLLByHH2005.GetVipInfo(cardCode);//根据会员卡号查找VIP卡信息
                bool isExist = (dt == null) || (0 == dt.Rows.Count);//该卡是否存在
                PageChecker.ThrowException(isExist, "卡号不存在，请与VIP卡管理中心联系！");
                string cardState = dt.Rows[0]["cardstate"].ToString();
                // The card's cardstate must be exactly "0".
                PageChecker.ThrowException(("0" != cardState), "该卡已经过期停用或不存在，如果有疑问，请与VIP卡管理中心联系！");
                DateTime validDate = DateTime.Now;
                // A ValidDate that does not parse becomes DateTime.MinValue, so the card is
                // treated as expired.
                DateTime.TryParse(dt.Rows[0]["ValidDate"].ToString(), out validDate);
                bool isOverdue = DateTime.Compare(DateTime.Now, validDate) == 1;//已经过期
                PageChecker.ThrowException(isOverdue, "该卡已经过期停用或不存在，如果有疑问，请与VIP卡管理中心联系！");
                int count = 0;
                int.TryParse(dt.Rows[0]["usedcount"].ToString(), out count);
                int SystemCount = 0;
                // A limit of 0 means no usage limit. Otherwise, for example, a limit of 10 rejects
                // a card that has already been used 10 times.
                SystemCount = BLLByHH2005.GetLimitCount(cardCode);
                if (SystemCount != 0)
                {
                    bool isMaxCount = (count >= SystemCount);//已达到使用次数限制
                    string errorString = string.Format("该卡的使用次数超过{0}次的限制，不能再使用。请与会员卡管理中心联系！", SystemCount.ToString());
                    PageChecker.ThrowException(isMaxCount, errorString);
                }
            }
            catch (Exception err)
            {
                Common.MessageBox(err.Message);
                return;
            }

            int cardId = 0;
            int.TryParse(dt.Rows[0]["cardid"].ToString(), out cardId);
            // The discount comes back as text and is divided by 100 for the box. For example, "95"
            // shows 0.95, while the raw 95 is kept for the bill's VIP discount.
            string discount = BLLByHH2005.GetVIPDiscount(cardId.ToString());
            decimal discountNum = 0.0M;
            // When the discount text does not parse, no VIP state is set and no message is shown.
            if (decimal.TryParse(discount, out discountNum))
            {
                this.VipHHDiscount = discountNum;
                this.TBDiscount.Text = MobileClassLibrary.DataFormat.HHDiscount(discountNum / 100).ToString();
                this.VipDiscount = TBDiscount.Text;
                
                this.VipDiscount = this.VipDiscount;
                // VipCode being non-empty is what later switches the discount handling to the card
                // discount in GetPtypePriceAndDiscount, the unit form handler and the save step.
                this.VipCode = cardCode;
                this.VipID = cardId;
                Common.MessageBox("会员卡操作成功。");
            }

        }
    #endregion

    #region 选择往来单位 仓库 职员
 
    /// <summary>
    /// 获取类型数据集
    /// </summary>
    private DataTable GetData(BaseType type, string oldData)
    {
        string message = "";
        string userId = App.LoginUser.TypeId;
        // Searches one kind of base record by text for the logged-in user and account type.
        return SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, type, oldData, userId, ref message);
    }

    //职员条件搜索
    protected void CommandE_Click(object sender, System.EventArgs e)
    {
        // The handler, client and warehouse searches all follow the same pattern. No match shows a
        // message, one match fills the head directly, and several matches open that type's
        // selection form.
        string oldData = this.TBE.Text.Trim();
        this.CurrentDataTable = GetData(BaseType.Etype, oldData);
        //行标
        DataFormat.LiteDt(CurrentDataTable);
        this.EList.DataSource = this.CurrentDataTable;
        this.EList.DataBind();

        if (CurrentDataTable.Rows.Count == 0){
            Common.MessageBox("无记录！");
            return;
        }

        if (CurrentDataTable.Rows.Count == 1){
            this.TBE.Text = this.CurrentDataTable.Rows[0]["FullName"].ToString();
            // Etype is built from the matched row itself.
            this.Etype = (EType)BaseConvert.GetBase(this.CurrentDataTable.Rows[0], BaseType.Etype);
        }
        else{
            this.ActiveForm = this.FormE;
        }
    }

    /// <summary>
    /// 业务员条码返回
    /// </summary>
    protected void EList_ItemSelect(object sender, System.Web.UI.MobileControls.ObjectListSelectEventArgs e){
        string message = "";
        // Field 3 of the selected item is used as the name, and the record is looked up again by
        // that name.
        this.TBE.Text = e.ListItem[3];

        //赋值
        this.Etype = (EType)BaseConvert.GetBaseByName(
            e.ListItem[3],
            BaseType.Etype,
            App.GetConStr(),
            ref message);

        this.ActiveForm = FormHead;
    }

    //往来单位条件搜索
    protected void CommandBtype_Click(object sender, System.EventArgs e){
        //读取数据
        string oldData = this.TBBtype.Text.Trim();
        CurrentDataTable = GetData(BaseType.Btype, oldData);
        //行标
        DataFormat.LiteDt(CurrentDataTable);
        this.BtypeList.DataSource = this.CurrentDataTable;
        BtypeList.DataBind();

        if (CurrentDataTable.Rows.Count == 0){
            Common.MessageBox("无记录！");
            return;
        }

        if (CurrentDataTable.Rows.Count == 1){
            TBBtype.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            this.Btype = (BType)BaseConvert.GetBase(this.CurrentDataTable.Rows[0], BaseType.Btype);

            // Shows the chosen client's discount, passed through CutZero.
            this.LabelDiscount.Text = DataFormat.CutZero(Btype.Discount).ToString();
        }
        else{
            //多条记录 转到选择界面
            this.ActiveForm = FormBtype;
        }
    }

    /// <summary>
    /// 往来单位条码返回
    /// </summary>
    protected void BtypeList_ItemSelect(object sender, System.Web.UI.MobileControls.ObjectListSelectEventArgs e)
    {
        string message = "";
        // Same field-3 name lookup as the handler selection, followed by showing the client's
        // discount.
        this.TBBtype.Text = e.ListItem[3];
        //赋值
        this.Btype = (BType)BaseConvert.GetBaseByName(
            e.ListItem[3], BaseType.Btype, App.GetConStr(), ref message);
        this.LabelDiscount.Text = DataFormat.CutZero(Btype.Discount).ToString();
        this.ActiveForm = FormHead;
    }

    //仓库条件搜索
    protected void CommandK_Click(object sender, System.EventArgs e){
        //读取数据
        string oldData = this.TBStock.Text.Trim();
        this.CurrentDataTable = GetData(BaseType.Ktype, oldData);
        //行标
        DataFormat.LiteDt(CurrentDataTable);
        this.StockList.DataSource = this.CurrentDataTable;
        this.StockList.DataBind();

        if (CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        else if (CurrentDataTable.Rows.Count == 1)
        {
            this.TBStock.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            // Ktype is also used by the batch form and the product queries, so changing the
            // warehouse affects later product lookups.
            this.Ktype = (KType)BaseConvert.GetBase(this.CurrentDataTable.Rows[0], BaseType.Ktype);
        }
        else
        {
            //多条记录 转到选择界面
            this.ActiveForm = this.FormStock;
        }
    }

    /// <summary>
    /// 仓库条码返回
    /// </summary>
    protected void StockList_ItemSelect(object sender, System.Web.UI.MobileControls.ObjectListSelectEventArgs e){
        string message="";
        // Field 3 of the selected item is used as the warehouse name.
        this.TBStock.Text = e.ListItem[3];

        //赋值
        this.Ktype = (KType)BaseConvert.GetBaseByName(
            e.ListItem[3],
            BaseType.Ktype,App.GetConStr(),
            ref message);

        this.ActiveForm = this.FormHead;
    }
        #endregion

        #region 项目资料条件查询
        protected void CommandP_Click(object sender, System.EventArgs e)
        {
            // Searching by name also needs a valid head, because the query uses the head values.
            if (!this.CheckOrderHead)
            {
                return;
            }

            string oldData = this.TBPtype.Text.Trim();
            // Mode 2 searches by the product name box.
            PtypeCondition pc = this.SetPtypeCondition(2, oldData);
            CurrentDataTable = SelBaseInfo.GetPtype(pc);
            //行标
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
                this.TBBar.Text = this.CurrentDataTable.Rows[0]["EntryCode"].ToString();
                this.TBPtype.Text = this.CurrentDataTable.Rows[0]["FullName"].ToString();
                this.lblUnit.Text = this.CurrentDataTable.Rows[0]["unit1"].ToString();
                // One match sets the product, looks up its traced price and discount, and starts
                // at unit code 1.
                this.Ptype = HH2005Common.GetPtypeInfo(this.CurrentDataTable.Rows[0]);
                this.GetPtypePriceAndDiscount();
                this.UnitCode = 1;
            }
            else
            {
                this.ActiveForm = this.FormPtype;
            }
        }

        /// <summary>
        /// 项目资料返回
        /// </summary>
        protected void PtypeList_ItemSelect(object sender, System.Web.UI.MobileControls.ObjectListSelectEventArgs e)
        {
            // Fields are read by name here, unlike the field-3 lookups used for handler, client
            // and warehouse.
            this.TBBar.Text = e.ListItem["EntryCode"];
            this.TBPtype.Text = e.ListItem["FullName"];
            lblUnit.Text = e.ListItem["unit1"];

            // Records in the base class that this product came from a list selection, together
            // with its name.
            base.ChooseCommodityByControl = true; //标志为通过选择，用于给整数控制赋值
            base.CommodityNameByControl = TBPtype.Text;

            this.Ptype = HH2005Common.GetPtypeInfo(e);
            this.GetPtypePriceAndDiscount();

            // A batch product hands over to the batch form and returns early, so the unit code is
            // not reset on this path.
            if (e.ListItem["COSTMODE"].ToString() == "3")
            {
                HHBatchControl.InitialBatch(
                    e.ListItem["TypeId"].ToString(),
                    e.ListItem["FullName"].ToString(),
                    this.Ktype.TypeId, this.Ktype.FullName);

                this.ActiveForm = this.BatchForm;
                return;
            }
            else
            {
                // Batch details from an earlier batch product are cleared, so they do not carry
                // over to this line.
                this.Ptype.Batchnumber = "";
                this.Ptype.Batchs = 0;
            }

            this.UnitCode = 1;
            this.ActiveForm = this.FormBody;
        }
        #endregion
}
