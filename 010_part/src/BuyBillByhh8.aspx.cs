/*
 * Code-behind for a mobile page that builds a stock-in bill and saves it through
 * BLLByHH2008.BuyOrder. The bill has a head (code, date, handler, counterparty, warehouse) and a
 * body of product lines. The page holds several forms, and handlers move between them by setting
 * ActiveForm. Lookups for handler, counterparty, warehouse and product fill CurrentDataTable: one
 * match is picked at once, and several matches open a list whose ItemSelect handler makes the
 * pick. The picked objects and the line being edited (Ptype, Btype, Etype, Ktype, UnitCode, drno)
 * stay on page properties for later handlers, so the head must be valid before products can be
 * looked up. OrderList holds the entered lines followed by one totals row, which the save step
 * reads for bill totals and leaves out of the body array.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI.Adapters;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BLL;
using AppCodeCommon;
using MobileClassLibrary;
using Model;
using PageCommon;

public partial class MobileWeb_Buy_BuyBillByhh8 : HHPage
{
    /// <summary>
    /// Passed with the product and counterparty ids to BLL_ProductHH.GetPriceAndDiscount and to
    /// MultiUnitsControl1.InitialUnit, so price, discount and unit choices are looked up for this
    /// bill kind.
    /// </summary>
    private  const  string OrderType = "34";
    /// <summary>
    /// Result of the latest lookup (product, handler, counterparty or warehouse). As an instance
    /// field of the page it starts null on every request, so it only means something inside the
    /// handler that just filled it; the list ItemSelect handlers read their choice from the event
    /// args instead.
    /// </summary>
    DataTable CurrentDataTable;//全局变量


    protected override void OnLoad(EventArgs e)
    {
        // On the first request base.OnLoad runs and the body list columns are configured; on
        // postbacks neither of the two steps runs.
        if (!this.IsPostBack)//控件只执行一次
        {
            base.OnLoad(e);
            OrderHelper.SetShowObjectListFields(this.PtypeLists);//绑定销售单表体
        }
        // Setting the data source and attaching the four helper-control handlers runs on every
        // request, because event subscriptions made in code are not kept across postbacks; without
        // them the helper controls' buttons would raise events nobody handles.
        this.PtypeLists.DataSource = this.OrderList;
        this.HelpWriteUnitControl1.GetCurrentQty_Click += new WebControls_HelpWriteUnitControl.HelpUnitConfigHandle(HelpWriteUnitControl1_GetCurrentQty_Click);
        this.HelpWriteUnitControl1.Back_Click += new WebControls_HelpWriteUnitControl.HelpUnitBackHandle(HelpWriteUnitControl1_Back_Click);
        this.MultiUnitsControl1.Back_Click += new WebControls_MultiUnitsControl.BackHandle(MultiUnitsControl1_Back_Click);
        this.MultiUnitsControl1.Config_Click += new WebControls_MultiUnitsControl.ConfigHandle(MultiUnitsControl1_Config_Click);
    }

    #region

    /// <summary>
    /// 多单位确认
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void MultiUnitsControl1_Config_Click(object sender, EventArgs e)
    {
        // Copies the price, discount and unit picked in the multi-unit form, with price and
        // discount put through the HH formatting, and stores the unit code so GetDetails writes it
        // into the next line; then returns to the body form.
        this.TBPrice.Text = DataFormat.HHPrice(this.MultiUnitsControl1.CurrentPrice).ToString();//单价
        this.TBDiscount.Text = DataFormat.HHDiscount(this.MultiUnitsControl1.CurrentDiscount).ToString();//折扣
        this.lblTwoUnits.Text = this.MultiUnitsControl1.CurrentUnit;//单位
        UnitCode = MultiUnitsControl1.CurrentUnitCode;
        this.ActiveForm = this.FormBody;
    }

    /// <summary>
    /// 退出多单位选择
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void MultiUnitsControl1_Back_Click(object sender, EventArgs e)
    {
        // Leaves unit, price and discount as they were before the unit form opened.
        this.ActiveForm = this.FormBody;
    }

    void HelpWriteUnitControl1_Back_Click(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormBody;
    }
    #endregion

    #region 辅助录入商品数量
    /// <summary>
    /// 辅助录入数量确定按钮
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void HelpWriteUnitControl1_GetCurrentQty_Click(object sender, EventArgs e)
    {
        // The helper control converts the entered amount into ConvertQty; the result lands in
        // txtNum, the quantity box used when the user has two units.
        this.txtNum.Text = DataFormat.HHQty(this.HelpWriteUnitControl1.ConvertQty).ToString();
        this.ActiveForm = this.FormBody;
    }
    #endregion

    /// <summary>
    /// 录入时间
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandDate_Click(object sender, EventArgs e)
    {
        // The calendar form writes its pick back through Calendar1_SelectionChanged.
        this.ActiveForm = this.FormDate;
    }
    /// <summary>
    /// 选择单据时间
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // ToShortDateString follows the current culture, and CommandConfirm_Click later reads this
        // text back with DateTime.Parse, so both must agree on the date format.
        this.TBDate.Text = this.Calendar1.SelectedDate.ToShortDateString();
        this.ActiveForm = this.FormHead;
    }
    /// <summary>
    /// 录入到达日期
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandArrive_Click(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormArrDate;
    }
    /// <summary>
    /// 选择到达日期
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        this.TBArriveDate.Text = this.Calendar2.SelectedDate.ToShortDateString();
        this.ActiveForm = this.FormHead;
    }
    /// <summary>
    /// 表头，表都显示
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ActiveFormhead(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormHead;
    }
    /// <summary>
    /// 表体，表都显示
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ConvertFormbody(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormBody;
        // TBVip keeps its text only while the "vip" hidden variable exists; CommandConfirm_Click
        // saves TBVip as the bill's member code, and an empty TBVip selects the non-member
        // discount there.
        if (!this.HiddenVariables.Contains("vip"))
        {
            this.TBVip.Text = "";
        }
    }
    /// <summary>
    /// FormInit
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void FormIni(object sender, EventArgs e)
    {
        // Sets the captions of both pairs of head/body switch commands whenever the form
        // initializes.
        Commandhead.Text = "入库单表头";
        Commandbody.Text = "入库单表体";

        Commandhead1.Text = "入库单表头";
        Commandbody1.Text = "入库单表体";
    }
    /// <summary>
    /// 商品一级界面点击事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {
        // Product lookup needs a valid head because the search is scoped to the warehouse in Ktype
        // and the price lookup reads Btype; CheckOrderHead shows its own message on failure.
        if (!this.CheckOrderHead)
            return;
        string sln = this.TBBar.Text.ToString();
        string ptypeEntryCode = this.TBPtype.Text.ToString();
        // Searches by product text and barcode text within the chosen warehouse. LiteDt runs after
        // DataSource is set but before DataBind, so the list binds the trimmed table.
        CurrentDataTable = BLLByHH2008.GetHHPtypeBy8(ptypeEntryCode, sln, this.Ktype.TypeId);
        this.PtypeList.DataSource = CurrentDataTable;
        DataFormat.LiteDt(CurrentDataTable);
        this.PtypeList.DataBind();
        // Zero matches shows a message; one match fills the body fields and Ptype directly;
        // several matches switch to the product list, where PtypeList_ItemSelect finishes the
        // choice.
        if (CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
        }
        else if (CurrentDataTable.Rows.Count == 1)
        {
            this.lblOneUnit.Text = CurrentDataTable.Rows[0]["unit1"].ToString();//单位
            this.lblTwoUnits.Text = CurrentDataTable.Rows[0]["unit1"].ToString();
            this.TBBar.Text = CurrentDataTable.Rows[0]["barCode"].ToString();//条码
            this.TBPtype.Text = CurrentDataTable.Rows[0]["pFullName"].ToString();//商品
            SetPtype(CurrentDataTable);
            // Needs Ptype, set just above, and Btype, checked by the head check. The unit code is
            // then reset to 1 to match unit1, which both unit labels show.
            GetPtypePriceAndDiscount();
            //设置单位操作
            UnitCode = 1;
            return;
        }
        else
        { this.ActiveForm = this.FormPtype; }
    }

    #region 表头与表体数据验证
    /// <summary>
    /// 检查表头数据0
    /// </summary>
    private bool CheckOrderHead
    {
        get
        {
            // Each PageChecker call throws on a failing field; the thrown message is shown and the
            // property returns false, so callers just return. The order fixes which message comes
            // first: bill code, handler, counterparty, warehouse. Each pick is checked both as an
            // object and as its text box.
            try
            {
                PageChecker.CheckTextCtrEmpty(this.TBCode, "单据编号");//单据编号

                PageChecker.CheckNull(this.Etype, "经手人");
                PageChecker.CheckTextCtrEmpty(this.TBE, "经手人");

                PageChecker.CheckNull(this.Btype, "往来单位");
                PageChecker.CheckTextCtrEmpty(this.TBBtype, "往来单位");

                PageChecker.CheckNull(this.Ktype, "入库仓库");
                PageChecker.CheckTextCtrEmpty(this.TBStock, "入库仓库");
            }
            catch (Exception ex)
            {
                Common.MessageBox(ex.Message);
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// 检查表体数据
    /// </summary>
    private bool CheckOrderBody
    {
        get
        {
            try
            {
                // Ptype is checked first because GetDetails dereferences it without a null test.
                PageChecker.CheckNull(this.Ptype, "商品");//商品
                decimal orderQty = new decimal(0);
                // With two units the quantity comes from txtNum (filled by the unit helper),
                // otherwise from TBQty; GetDetails makes the same choice, so the two must stay in
                // step.
                if (App.LoginUser.HasTwoUnits)
                {
                    PageChecker.CheckOrderQtyControl(this.txtNum);//数量
                    decimal.TryParse(this.txtNum.Text, out orderQty);
                }
                else
                {
                    PageChecker.CheckOrderQtyControl(this.TBQty);//数量

                    decimal.TryParse(this.TBQty.Text, out orderQty);
                }

                PageChecker.CheckOrderPtypeControl(this.TBPtype);//商品
                PageChecker.CheckOrderPriceControl(this.TBPrice);
                PageChecker.CheckOrderDiscountControl(this.TBDiscount);

                decimal price = new decimal(0);
                decimal.TryParse(this.TBPrice.Text, out price);
                // The custom format "#.##" yields an empty string for a value that rounds to 0, so
                // a zero quantity or price raises "无效的计算金额!"; this includes text that failed to
                // parse, which TryParse leaves as 0. E.g. 5 × 0 gives "" and is rejected, while a
                // product of 12.5 formats as "12.5" and passes.
                PageChecker.ThrowException(
                    string.IsNullOrEmpty((DataFormat.HHQty(orderQty) * DataFormat.HHPrice(price)).ToString("#.##")), "无效的计算金额!");
            }
            catch (Exception ex)
            {
                Common.MessageBox(ex.Message);
                return false;
            }
            return true;
        }
    }
    #endregion
    /// <summary>
    /// 表体录一行界面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        // 用表头验证
        if (!this.CheckOrderHead)
        {
            return;
        }

        if (!this.CheckOrderBody)
        {
            return;
        }
        // GetDetails builds the row from the current body fields and Ptype;
        // MobileTable.DataTableAddRow then puts it into OrderList.
        DataRow p = GetDetails(this.OrderList, this);
        //销售单表体数据行
        MobileTable.DataTableAddRow(this.OrderList, p);
        // The list binds a copy of OrderList's default view rather than OrderList itself.
        DataTable dtPtype = this.OrderList.DefaultView.ToTable();
        this.PtypeLists.DataSource = dtPtype;
        this.PtypeLists.DataBind();
        // Clearing also drops Ptype and drno, so the next line starts from a fresh product choice.
        ClearPtype();
    }
    /// <summary>
    /// 表体录一行界面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {
        // Fields are cleared first, so picking the last item (the totals row) leaves an empty
        // entry form.
        ClearPtype();
        string bb = "";
        int index = this.PtypeLists.SelectedIndex;
        // List items line up with OrderList rows by index, and the last one is the totals row,
        // which has no product to load.
        if (index == this.PtypeLists.Items.Count - 1)//ADD按铵出来的界面不赋值
            return;
        this.TBBar.Text = this.OrderList.Rows[index]["EntryCode"].ToString();//条码

        this.TBPtype.Text = this.OrderList.Rows[index]["FullName"].ToString();//商品
        this.TBPrice.Text = this.OrderList.Rows[index]["recPrice"].ToString();//单价
        this.TBQty.Text = this.OrderList.Rows[index]["Qty"].ToString();//数量
        this.TBDiscount.Text = this.OrderList.Rows[index]["Discount"].ToString();//折扣
        this.TBTotal.Text = this.OrderList.Rows[index]["Total"].ToString();//金额

        this.lblOneUnit.Text = this.OrderList.Rows[index]["unit"].ToString();
        int unitCode = 1;
        // int.TryParse sets unitCode to 0 when the stored value doesn't parse, replacing the
        // initial 1.
        int.TryParse(this.OrderList.Rows[index]["UnitCode"].ToString(), out unitCode);
        this.UnitCode = unitCode;
        this.lblTwoUnits.Text = this.OrderList.Rows[index]["unit"].ToString();
        // drno keeps the selected row's "no" value; GetDetails writes it into the next row it
        // builds.
        this.drno = this.OrderList.Rows[index]["no"].ToString();//no

        // For two-unit users the quantity is also put in txtNum, the box CheckOrderBody and
        // GetDetails read in that mode.
        if (App.LoginUser.HasTwoUnits)
        {
            this.lblTwoUnits.Text = this.OrderList.Rows[index]["unit"].ToString();
            this.txtNum.Text = this.OrderList.Rows[index]["Qty"].ToString();
        }

        // Ptype is looked up again by full name with the connection string, so the unit names and
        // rates are there when the user opens the unit or quantity helpers or adds the line again.
        Ptype = (PType)BaseConvert.GetBaseByName(this.OrderList.Rows[index]["FullName"].ToString(), BaseType.PType, App.GetConStr(), ref bb);  //在此获取商品类型 获取商品单位之前获取
    }
    /// <summary>
    /// 表体录一行界面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandDel_Click(object sender, EventArgs e)
    {
        // After the delete the list is rebound to OrderList and the entry fields, Ptype and drno
        // are reset.
        MobileTable.DataTableDelRow(this.OrderList);
        this.PtypeLists.DataSource = this.OrderList;
        this.PtypeLists.DataBind();
        ClearPtype();

    }
    /// <summary>
    /// 表体录一行界面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandClear_Click(object sender, EventArgs e)
    {
        // Resets only the line being edited; OrderList is untouched.
        ClearPtype();
    }
    /// <summary>
    /// 审核保存单据
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        // Save order: head check, bill validity check, at least one line, then head and body are
        // built and sent together to BLLByHH2008.BuyOrder.
        if (!CheckOrderHead)
        {
            return;
        }
        // When Validates.IsValidBill returns true the handler stops without saving.
        bool saveTime = Validates.IsValidBill();
        if (saveTime)
        {
            return;
        }
        // The item count includes the totals row, so fewer than 2 items means no product line.
        if (this.PtypeLists.Items.Count < 2)
        {
            Common.MessageBox("请至少选择一种商品！");

        }
        else
        {
            // DealWithDate may rewrite the date text before it is parsed below; DateTime.Parse
            // throws if the result isn't a date.
            this.TBDate.Text = BillOperation.DealWithDate(this.TBDate.Text);//禁止录入的时间
            Model.Bill bill = new Model.Bill();
            string BillName = "入库单";
            string tip = "";

            // If the typed code is already taken for this bill kind, a new code from
            // HH_CreateBuy_BillCode is used, and tip records the change so it is shown after a
            // successful save.
            bool has = BillCodeHelper.IsBillCodeAlreadyUsed("采购入库单", this.TBCode.Text);
            if (has)//如果出现重复单据编号，则系统自动生成单据编号
            {
                string newcode = BillCodeHelper.HH_CreateBuy_BillCode();
                bill.BillCode = newcode;
                tip = "单据编号" + this.TBCode.Text + "已存在，系统自动修改为" + newcode;
            }
            else
            {
                bill.BillCode = this.TBCode.Text;
            }

            bill.BillDate = System.DateTime.Parse(this.TBDate.Text).ToString("yyyy-MM-dd");//销售单表头
            bill.BillName = BillName;
            bill.BtypeId = this.Btype.TypeId;

            bill.CheckE = App.LoginUser.TypeId;
            bill.EtypeId = this.Etype.TypeId;
            bill.KtypeId = this.Ktype.TypeId;
            // The last OrderList row is the totals row, so bill totals come from it rather than
            // being summed here.
            bill.TotalMoney = Convert.ToDecimal(this.OrderList.Rows[this.OrderList.Rows.Count - 1]["Total"]);
            bill.TotalQty = Convert.ToDecimal(this.OrderList.Rows[this.OrderList.Rows.Count - 1]["Qty"]);

            bill.Explain = this.TBComment.Text;
            if (this.TBVip.Text == "")
            {
                bill.VipCode = "";
                // Without a member code the stored discount is 1 for normal accounts and 100 for
                // other account types.
                bill.VipDisCount = (App.LoginAccountTtype == AccountTtype.AccountType_Normal) ? 1 : 100;
            }
            else
            {
                bill.VipCode = this.TBVip.Text;
                if (App.LoginAccountTtype == AccountTtype.AccountType_Normal)
                {
                    bill.VipDisCount = 1;
                }
                else
                {
                    // With a member code on other account types, the discount is read from the hidden variables.
                    // Convert.ToDecimal throws if "vipdiscount" is missing or is not a number.
                    bill.VipDisCount = Convert.ToDecimal(HiddenVariables["vipdiscount"].ToString());
                }
            }
            // One body entry per product line: Rows.Count - 1 leaves out the totals row, e.g. 3
            // lines plus totals gives an array of 3, filled by the loop below.
            Model.BillBody[] billbody = new Model.BillBody[this.OrderList.Rows.Count - 1];

            //表体
            for (int i = 0; i < this.OrderList.Rows.Count - 1; i++)
            {
                billbody[i] = new BillBody();
                billbody[i].BillNumberID = 0;
                billbody[i].ChvPTypeID = this.OrderList.Rows[i]["PTypeId"].ToString();
                billbody[i].Comment = "";
                billbody[i].Discount = Convert.ToDecimal(this.OrderList.Rows[i]["Discount"]);
                billbody[i].Flag = 0;
                billbody[i].Price = Convert.ToDecimal(this.OrderList.Rows[i]["recPrice"]);//预防为空
                billbody[i].Qty = Convert.ToDecimal(this.OrderList.Rows[i]["Qty"]);
                billbody[i].ReachQty = 0;
                billbody[i].Total = Convert.ToDecimal(this.OrderList.Rows[i]["Total"]);

                ///数量涉及多单位运算
                bool unit1Equal = OrderList.Rows[i]["unit1"].ToString().Trim() == OrderList.Rows[i]["unit"].ToString().Trim();
                bool unit2Equal = OrderList.Rows[i]["unit2"].ToString().Trim() == OrderList.Rows[i]["unit"].ToString().Trim();
                bool unit3Equal = OrderList.Rows[i]["unit3"].ToString().Trim() == OrderList.Rows[i]["unit"].ToString().Trim();
                // For two-unit users the row's chosen unit name (trimmed) picks the tag: 1 by
                // default, 2 if it equals unit2, and 3 if it equals unit3, which is tested later
                // and so wins. It returns to 1 only when the name equals all three. E.g. unit1
                // "box", unit2 "piece", unit3 "" with unit "piece" gives 2; if unit2 and unit3 are
                // both "piece" it gives 3.
                if (App.LoginUser.HasTwoUnits)
                {
                    int unitTag = 1;
                    if (unit2Equal)
                    {
                        unitTag = 2;
                    }
                    if (unit3Equal)
                    {
                        unitTag = 3;
                    }
                    if (unit1Equal)
                    {
                        if (unit2Equal)
                        {
                            if (unit3Equal)
                            {
                                unitTag = 1;
                            }
                        }
                    }
                    billbody[i].IsUnitTow = unitTag;
                }
                else
                    billbody[i].IsUnitTow = 1;

                // Rates are copied only when the row holds non-empty text; otherwise the BillBody
                // keeps its own default.
                if (!string.IsNullOrEmpty(this.OrderList.Rows[i]["UnitRate1"].ToString()))
                {
                    billbody[i].UnitRate1 = Convert.ToDecimal(this.OrderList.Rows[i]["UnitRate1"]);
                }
                if (!string.IsNullOrEmpty(this.OrderList.Rows[i]["UnitRate2"].ToString()))
                {
                    billbody[i].UnitRate2 = Convert.ToDecimal(this.OrderList.Rows[i]["UnitRate2"]);
                }
            }
            // On success any bill-code change is reported before the success message, then the
            // session is cleared and Main.aspx is requested. A false result shows an error and
            // leaves OrderList as it is, so the user can retry.
            if (BLLByHH2008.BuyOrder(bill, billbody))
            {
                if (!string.IsNullOrEmpty(tip))
                {
                    Common.MessageBox(tip);
                }
                Common.MessageBox("保存成功！");
                Common.ClearSession(this.Session);
                Common.Redirect("../Main.aspx");
                Common.AddTrialBillNum();
            }
            else
            {
                Common.MessageBox("表体保存失败！");
            }
        }
    }
    /// <summary>
    /// 返回主页面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Command2_Click(object sender, EventArgs e)
    {
        // Leaves the bill without saving.
        Common.Redirect("../Main.aspx");
    }
    /// <summary>
    /// 重置界面跳转到主页面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void FormTemple_Activate(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");

    }

    /// <summary>
    /// 表体创建时候启用
    /// </summary>
    protected void ClearBill()
    {
        // Empties OrderList and adds back the totals row through AddTotalInfo, the row the other
        // handlers expect at the end; then rebinds and sets a fresh bill code.
        this.OrderList.Clear();
        MobileTable.AddTotalInfo(this.OrderList, null, false, 0);
        this.PtypeLists.DataBind();

        this.TBBtype.Text = "";
        this.TBComment.Text = "";
        this.TBCode.Text = this.HH_GetNewTBCode("销售单");
    }

    /// <summary>
    /// 获取商品的最新成本价
    /// </summary>
    /// <param name="ptypeid"></param>
    /// <param name="btypeid"></param>
    private void SetPriceTrack(string ptypeid, string btypeid)
    {
        // Runs only when no "vip" hidden variable is set. A cost price of 0 from GetCostPrice
        // counts as none and leaves TBPrice unchanged; any other value is shown through
        // NumberUtils.toRoundTrz with 4 decimals.
        if (this.HiddenVariables["vip"] == null) //如果有会员就按会员折扣
        {
            decimal number = BLLByHH2008.GetCostPrice(btypeid, ptypeid);
            if (number != 0)
                this.TBPrice.Text = NumberUtils.toRoundTrz(number, 4);
        }
    }
    /// <summary>
    /// Same as the two-argument form, but the cost price is looked up for the given unit code.
    /// </summary>
    private void SetPriceTrack(string ptypeid, string btypeid, int ucode)
    {
        if (this.HiddenVariables["vip"] == null) //如果有会员就按会员折扣
        {
            decimal number = BLLByHH2008.GetCostPrice(btypeid, ptypeid, ucode);
            if (number != 0)
                this.TBPrice.Text = NumberUtils.toRoundTrz(number, 4);
        }
    }
    /// <summary>
    /// 获取商品的最新折扣
    /// </summary>
    /// <param name="ptypeid"></param>
    /// <param name="btypeid"></param>
    private void SaleDiscount(string ptypeid, string btypeid)
    {
        // Runs only when no "vip" hidden variable is set; a discount of 0 from GetBuyDiscount
        // leaves TBDiscount as it was, any other value is shown rounded to 4 decimals.
        if (this.HiddenVariables["vip"] == null) //如果有会员就按会员折扣
        {
            decimal number = BLLByHH2008.GetBuyDiscount(btypeid, ptypeid);
            if (number != 0)
                this.TBDiscount.Text = NumberUtils.toRoundTrz(number, 4);
        }
    }
    /// <summary>
    /// Same as the two-argument form, but the discount is looked up for the given unit code.
    /// </summary>
    private void SaleDiscount(string ptypeid, string btypeid, int ucode)
    {
        if (this.HiddenVariables["vip"] == null) //如果有会员就按会员折扣
        {
            decimal number = BLLByHH2008.GetBuyDiscount(btypeid, ptypeid, ucode);
            if (number != 0)
                this.TBDiscount.Text = NumberUtils.toRoundTrz(number, 4);
        }
    }
    protected void CmdNum_Click(object sender, EventArgs e)
    {
        // The helper needs a product to convert units for, so without Ptype nothing happens. Its
        // current unit code and the quantity already in txtNum (0 if blank or invalid) are passed
        // in; the converted result comes back through HelpWriteUnitControl1_GetCurrentQty_Click.
        if (this.Ptype == null)
            return;

        decimal qty = new decimal(0);
        decimal.TryParse(this.txtNum.Text, out qty);
        this.HelpWriteUnitControl1.InitialData(this.Ptype.TypeId, this.UnitCode, qty);

        this.ActiveForm = this.MultiNums;
    }

    #region
    /// <summary>
    /// 清除初始无聊的数据    初始化表体商品
    /// </summary>
    private void ClearPtype()
    {
        // Resets every body entry field and both unit labels, and clears drno and Ptype, so Ptype
        // stays null until a product is picked or a line is reselected.
        TBBar.Text = string.Empty;
        TBPtype.Text = string.Empty;
        TBPrice.Text = string.Empty;
        TBQty.Text = string.Empty;
        TBDiscount.Text = string.Empty;
        TBTotal.Text = string.Empty;
        txtNum.Text = string.Empty;
        lblOneUnit.Text = string.Empty;
        lblTwoUnits.Text = string.Empty;//两个单位的控件判断

        this.drno = string.Empty;
        this.Ptype = null;
    }

    /// <summary>
    /// 获取一行表体数据
    /// </summary>
    /// <param name="SavePTable"></param>
    /// <param name="page"></param>
    /// <returns></returns>
    public DataRow  GetDetails(HPtypeTable SavePTable, System.Web.UI.MobileControls.MobilePage page)
    {
        // Creates the row from SavePTable's schema. Price, quantity and discount are read through
        // page.FindControl, with the quantity box chosen by HasTwoUnits. Text that fails to parse
        // stays 0 and skips HH formatting.
        DataRow newRow = SavePTable.NewRow();  //BillBody

        System.Web.UI.MobileControls.TextBox Price = (System.Web.UI.MobileControls.TextBox)page.FindControl("TBPrice");
        System.Web.UI.MobileControls.TextBox Number = (System.Web.UI.MobileControls.TextBox)page.FindControl("TBQty");

        System.Web.UI.MobileControls.TextBox Discount = (System.Web.UI.MobileControls.TextBox)page.FindControl("TBDiscount");
        System.Web.UI.MobileControls.TextBox BarCode = (System.Web.UI.MobileControls.TextBox)page.FindControl("TBBar");

        // Ptype must be set; CommandAdd_Click calls this only after CheckOrderBody has checked it.
        PType serPtype = this.Ptype;

        newRow["PTypeId"] = serPtype.TypeId;//新添加

        newRow["UserCode"] = serPtype.UserCode;//新添加

        newRow["FullName"] = serPtype.FullName;//商品新添加

        decimal recPrice = new decimal(0);
        if (decimal.TryParse(Price.Text, out recPrice))
        {
            recPrice = DataFormat.HHPrice(recPrice);
        }
        newRow["recPrice"] = recPrice.ToString();//单价新添加

        newRow["No"] = this.drno;

        // Unit chosen for this line: 1 after a fresh product pick, or the code from the multi-unit
        // form or the reselected row.
        newRow["unitCode"] = UnitCode; //主辅单位选择

        decimal orderNum = new decimal(0);
        //单位  应该用在关联表拿到 
        if (App.LoginUser.HasTwoUnits)
        {
            if (decimal.TryParse(txtNum.Text, out orderNum))
            {
                orderNum = DataFormat.HHQty(orderNum);
            }
            newRow["unit"] = lblTwoUnits.Text;
        }
        else
        {
            if (decimal.TryParse(Number.Text, out orderNum))
            {
                orderNum = DataFormat.HHQty(orderNum);
            }
            newRow["unit"] = lblOneUnit.Text;
        }
        // The product's unit names and rates go into each row, so CommandConfirm_Click can compare
        // the chosen unit with them and copy the rates without another lookup.
        newRow["unit1"] = serPtype.Unit1;//新添加
        newRow["unit2"] = serPtype.Unit2;//新添加
        newRow["unit3"] = serPtype.Unit3;//新添加
        newRow["UnitRate1"] = serPtype.UnitRate1;//新添加
        newRow["UnitRate2"] = serPtype.UnitRate2;//新添加

        newRow["Qty"] = orderNum.ToString();//数量
        decimal disCount = new decimal(0);
        if (decimal.TryParse(Discount.Text, out disCount))
        {
            disCount = DataFormat.HHDiscount(disCount);
        }
        newRow["Discount"] = disCount.ToString();//折扣
        newRow["EntryCode"] = BarCode.Text;//条码
        // Total is quantity × price × discount after each is formatted, e.g. 3 × 10 × 0.9 = 27
        // before HHTotal applies its own formatting.
        newRow["Total"] = DataFormat.HHTotal(orderNum * recPrice * disCount);//金额
        return newRow;
    }

    /// <summary>
    /// 获取表体商品的数据'SetPtype'
    /// </summary>
    /// <param name="obj"></param>
    public void SetPtype(object obj)
    {
        //添加不同单位
        PType p = new PType();
        // The same fields are read from one of three sources: row 0 of a DataTable, the selected
        // ObjectList item, or a DataRow. Any other argument leaves a PType with default values,
        // which is still assigned.
        if (obj is DataTable)
        {
            DataTable argDt = (DataTable)obj;
            p.FullName = argDt.Rows[0]["pFullName"].ToString();
            p.TypeId = argDt.Rows[0]["ptypeid"].ToString();
            p.Unit1 = argDt.Rows[0]["unit1"].ToString();
            p.Unit2 = argDt.Rows[0]["unit2"].ToString();
            p.Unit3 = argDt.Rows[0]["unit3"].ToString();
            decimal unitRate1 = new decimal(0);
            // Empty unit rates become 0; a value that Common.HasValue accepts goes through
            // decimal.Parse, which throws if it isn't a number.
            if (Common.HasValue(argDt.Rows[0]["UnitRate1"].ToString()))
            {
                unitRate1 = decimal.Parse(argDt.Rows[0]["UnitRate1"].ToString());
            }
            p.UnitRate1 = unitRate1;
            decimal unitRate2 = new decimal(0);
            if (Common.HasValue(argDt.Rows[0]["UnitRate2"].ToString()))
            {
                unitRate2 = decimal.Parse(argDt.Rows[0]["UnitRate2"].ToString());
            }
            p.UnitRate2 = unitRate2;
            p.UserCode = argDt.Rows[0]["pUserCode"].ToString();
        }
        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs item = (ObjectListSelectEventArgs)obj;
            p.FullName = item.ListItem["pFullName"].ToString();
            p.TypeId = item.ListItem["ptypeid"].ToString();
            p.Unit1 = item.ListItem["unit1"].ToString();
            p.Unit2 = item.ListItem["unit2"].ToString();
            p.Unit3 = item.ListItem["unit3"].ToString();
            decimal unitRate1 = new decimal(0);
            if (Common.HasValue(item.ListItem["UnitRate1"].ToString()))
            {
                unitRate1 = decimal.Parse(item.ListItem["UnitRate1"].ToString());
            }
            p.UnitRate1 = unitRate1;
            decimal unitRate2 = new decimal(0);
            if (Common.HasValue(item.ListItem["UnitRate2"].ToString()))
            {
                unitRate2 = decimal.Parse(item.ListItem["UnitRate2"].ToString());
            }
            p.UnitRate2 = unitRate2;
            p.UserCode = item.ListItem["pUserCode"].ToString();
        }
        if (obj is DataRow)
        {
            DataRow dr = (DataRow)obj;
            p.FullName = dr["pFullName"].ToString();
            p.TypeId = dr["ptypeid"].ToString();
            p.Unit1 = dr["unit1"].ToString();
            p.Unit2 = dr["unit2"].ToString();
            p.Unit3 = dr["unit3"].ToString();
            decimal unitRate1 = new decimal(0);
            if (Common.HasValue(dr["UnitRate1"].ToString()))
            {
                unitRate1 = decimal.Parse(dr["UnitRate1"].ToString());
            }
            p.UnitRate1 = unitRate1;
            decimal unitRate2 = new decimal(0);
            if (Common.HasValue(dr["UnitRate2"].ToString()))
            {
                unitRate2 = decimal.Parse(dr["UnitRate2"].ToString());
            }
            p.UnitRate2 = unitRate2;
            p.UserCode = dr["pUserCode"].ToString();
        }
        // Price lookup, unit switching, the quantity helper and GetDetails all read this Ptype.
        this.Ptype = p;
    }
    /// <summary>
    /// 选择单据责任人
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandE_Click(object sender, EventArgs e)
    {
        // GetData fills CurrentDataTable. Zero rows shows a message, one row is picked at once,
        // and several rows switch to the handler list, where EList_ItemSelect finishes the pick.
        this.GetData(BaseType.EType, this.TBE.Text.Trim());
        this.EList.DataSource = CurrentDataTable;
        this.EList.DataBind();
        if (CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无数据!");
        }
        else if (CurrentDataTable.Rows.Count == 1)
        {
            this.TBE.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            EType e1 = new EType();
            e1.FullName = CurrentDataTable.Rows[0]["FullName"].ToString();
            e1.TypeId = CurrentDataTable.Rows[0]["TypeId"].ToString();
            e1.UserCode = CurrentDataTable.Rows[0]["UserCode"].ToString();
            this.Etype = e1;
        }
        else
        {
            this.ActiveForm = this.FormE;
        }
    }
    /// <summary>
    /// 往来单位一级界面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandBtype_Click(object sender, EventArgs e)
    {
        // Same pattern for the counterparty; several rows go to BtypeList_ItemSelect.
        this.GetData(BaseType.BType, this.TBBtype.Text.Trim());
        this.BtypeList.DataSource = CurrentDataTable;
        this.BtypeList.DataBind();
        if (CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无数据!");
        }
        else if (CurrentDataTable.Rows.Count == 1)
        {
            this.TBBtype.Text = CurrentDataTable.Rows[0]["FullName"].ToString();//往来单位
            BType b = new BType();
            b.TypeId = CurrentDataTable.Rows[0]["TypeId"].ToString();
            b.FullName = CurrentDataTable.Rows[0]["FullName"].ToString();
            b.UserCode = CurrentDataTable.Rows[0]["UserCode"].ToString();
            this.Btype = b;
            this.LabelDiscount.Text = DataFormat.CutZero(this.Btype.Discount).ToString();
        }
        else
        {
            this.ActiveForm = this.FormBtype;
        }
    }

    /// <summary>
    /// 获取数据
    /// </summary>
    /// <param name="BaseType"></param>
    /// <param name="SearchValue"></param>
    private void GetData(MobileClassLibrary.BaseType BaseType, string SearchValue)
    {
        string Info = "";
        // The search also uses the account type and the logged-in user's id along with the search
        // text and base kind.
        CurrentDataTable = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, BaseType, SearchValue, App.LoginUser.TypeId, ref Info);
        DataFormat.LiteDt(CurrentDataTable);//去掉金额，库存
    }
    /// <summary>
    /// 仓库一级界面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandK_Click(object sender, EventArgs e)
    {
        // Same pattern for the warehouse; several rows go to StockList_ItemSelect. The picked
        // Ktype later scopes the product search.
        GetData(BaseType.KType, this.TBStock.Text.Trim());//入库仓库信息
        this.StockList.DataSource = CurrentDataTable;
        this.StockList.DataBind();
        if (CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无数据!");
        }
        else if (CurrentDataTable.Rows.Count == 1)
        {
            this.TBStock.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            KType k = new KType();
            k.FullName = CurrentDataTable.Rows[0]["FullName"].ToString();
            k.TypeId = CurrentDataTable.Rows[0]["TypeId"].ToString();
            k.UserCode = CurrentDataTable.Rows[0]["UserCode"].ToString();
            this.Ktype = k;
        }
        else
        {
            this.ActiveForm = this.FormStock;
        }
    }

    /// <summary>
    /// 表体录一行界面
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandP_Click(object sender, EventArgs e)
    {
        //商品数据信息表头
        if (!this.CheckOrderHead)
        {
            return;
        }

        // Works like CommandEntryCode_Click, except for its no-match message and that LiteDt runs
        // before the data source is set.
        string sln = this.TBBar.Text.ToString();
        string ptypeEntryCode = this.TBPtype.Text.ToString();

        CurrentDataTable = BLLByHH2008.GetHHPtypeBy8(ptypeEntryCode, sln, this.Ktype.TypeId);
        DataFormat.LiteDt(CurrentDataTable);
        this.PtypeList.DataSource = CurrentDataTable;
        this.PtypeList.DataBind();
        if (CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无数据!");
        }
        else if (CurrentDataTable.Rows.Count == 1)
        {

            this.TBBar.Text = CurrentDataTable.Rows[0]["barcode"].ToString();
            this.TBPtype.Text = CurrentDataTable.Rows[0]["pFullName"].ToString();//获取商品名称
            this.lblOneUnit.Text = CurrentDataTable.Rows[0]["unit1"].ToString();
            this.lblTwoUnits.Text = CurrentDataTable.Rows[0]["unit1"].ToString();
            string soe = CurrentDataTable.Rows[0]["ptypeid"].ToString();

            // Ptype must be set before GetPtypePriceAndDiscount, which reads its id.
            SetPtype(CurrentDataTable);
            //加载商品单价和折扣
            GetPtypePriceAndDiscount();
            //设置单位操作
            UnitCode = 1;
        }
        else
        {
            this.ActiveForm = this.FormPtype;
        }
    }
    //往来单位
    protected void BtypeList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // The text box shows the field at index 3 of the chosen item, while the object is built
        // from the named fields; the pick then returns to the head form.
        this.TBBtype.Text = e.ListItem[3].ToString();
        BType b = new BType();
        b.TypeId = e.ListItem["TypeId"].ToString();
        b.FullName = e.ListItem["FullName"].ToString();
        b.UserCode = e.ListItem["UserCode"].ToString();
        this.Btype = b;
        this.ActiveForm = this.FormHead;//往来单位跳转至表头
    }
    //商品
    protected void PtypeList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // Mirrors the single-match path of the product lookups: fields from the chosen item, then
        // SetPtype, then price and discount for the current counterparty, then unit code reset to
        // 1, then back to the body form.
        this.TBBar.Text = e.ListItem["barcode"] ;
        this.TBPtype.Text = e.ListItem["pFullName"];
        this.lblTwoUnits.Text = e.ListItem["unit1"];
        this.lblOneUnit.Text = e.ListItem["unit1"];

        //表体商品
        base.ChooseCommodityByControl = true;
        // Flags on the base page record that the product came from the list, together with its
        // name.
        base.CommodityNameByControl = this.TBPtype.Text;
        SetPtype(e);
        //加载商品单价折扣
        GetPtypePriceAndDiscount();
        //设置单位操作
        UnitCode = 1;
        
        
        this.ActiveForm = this.FormBody;
    }
    //入库仓库
    protected void StockList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // The text box takes the field at index 3, as in the other list pickers.
        this.TBStock.Text = e.ListItem[3].ToString();//入库仓库
        KType k = new KType();
        k.FullName = e.ListItem["FullName"].ToString();
        k.TypeId = e.ListItem["TypeId"].ToString();
        k.UserCode = e.ListItem["UserCode"].ToString();
        this.Ktype = k;
        this.ActiveForm = this.FormHead;
    }
    //经手人
    protected void EList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // Same pattern for the handler: index 3 for the text, named fields for the object.
        this.TBE.Text = e.ListItem[3].ToString();
        EType et = new EType();
        et.TypeId = e.ListItem["TypeId"].ToString();
        et.UserCode = e.ListItem["UserCode"].ToString();
        et.FullName = e.ListItem["FullName"].ToString();
        this.Etype = et;
        this.ActiveForm = this.FormHead;
    }
    #endregion


    #region  商品多单位
    protected void cmdPriceForm_Click(object sender, EventArgs e)
    {
         // Unit switching needs a product name in TBPtype and both Ptype and Btype, since
         // InitialUnit takes their ids along with OrderType and the current unit. If either object
         // is missing nothing happens and the form stays; the choice comes back through
         // MultiUnitsControl1_Config_Click.
         if (string.IsNullOrEmpty(this.TBPtype.Text))
         {
             Common.MessageBox("请先选择商品，再进行单位切换！"); return;
         }

         if (this.Ptype != null && this.Btype != null)
         {
             this.MultiUnitsControl1.InitialUnit(this.Ptype.TypeId, OrderType, this.Btype.TypeId, this.UnitCode);
             this.ActiveForm = this.MultiUnits;
         }
    }

    /// <summary>
    /// 价格和折扣
    /// </summary>
    private void GetPtypePriceAndDiscount()
    {
        // Dereferences Ptype and Btype, so callers run it only after both are set. An empty table
        // leaves price and discount text as they were; otherwise both values are parsed and put
        // through the HH formatting.
        Hashtable priceAndDiscount = BLL.BLL_ProductHH.GetPriceAndDiscount(this.Ptype.TypeId, OrderType, this.Btype.TypeId);
        if (priceAndDiscount.Count != 0)
        {
            decimal _price = new decimal(0);
            decimal.TryParse(priceAndDiscount["price"].ToString(), out _price);
            TBPrice.Text = DataFormat.HHPrice(_price).ToString();

            decimal _discount = 1;
            decimal.TryParse(priceAndDiscount["discount"].ToString(), out _discount);
            TBDiscount.Text = DataFormat.HHDiscount(_discount).ToString();
        }
    }
    #endregion
}
