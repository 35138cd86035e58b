/*
 * Builds a sales bill on a mobile Web Forms page and posts it through BLLByHH2008.SaveBill. The
 * header (bill code, date, Etype, Btype, Ktype) is filled by lookup buttons: no match shows a
 * message, one match fills the field, and several matches switch to a list form whose ItemSelect
 * handler fills it. Product lines are entered on FormBody, turned into rows by GetDetails and
 * collected in OrderList, which also feeds the PtypeLists display. Batch, unit-conversion and
 * multi-unit controls report back through events wired in OnLoad. A VIP card can be applied first,
 * and its discount then overrides list discounts. CommandConfirm checks the header, turns every
 * OrderList row except the last into a BillBody, and saves the bill.
 */
using AppCodeCommon;
using BLL;
using MobileClassLibrary;
using Model;
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.MobileControls;


public partial class MobileWeb_Bill_SaleBillByhh8 : HHPage
{
    /// <summary>
    /// Order-type code sent with the product and Btype to the price/discount lookup and to the
    /// multi-unit control.
    /// </summary>
    const string OrderType = "11";
    /// <summary>
    /// Result of the latest lookup. As a plain field it lasts only for the current request, so list
    /// handlers read the selected item's fields rather than this table.
    /// </summary>
    private DataTable CurrentDataTable;

    /// <summary>
    /// Stored in ViewState so it survives postbacks. Before any card is applied it reads as 0, from
    /// the "0" seeded on first access. It is set only after a stored-value card is accepted, either
    /// with no password needed or after the password check.
    /// </summary>
    public int SaveCardID
    {
        get
        {
            if (ViewState["SaveCardID"] == null)
            {
                ViewState["SaveCardID"] = "0";
            }
            return int.Parse(ViewState["SaveCardID"].ToString());
        }
        set
        {
            ViewState["SaveCardID"] = value;
        }
    }
    /// <summary>
    /// Runs the header checks in order and stops at the first one that throws. That message is
    /// shown and the result is false, so callers just return. The getter shows a message box as a
    /// side effect every time it fails.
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
    /// Validates the line being entered and returns false after showing the first error. The
    /// quantity comes from txtNum when the user has two units, and from TBQty otherwise.
    /// </summary>
    private bool CheckOrderBody
    {
        get
        {
            try
            {
                PageChecker.CheckNull(this.Ptype, "商品");
                decimal dcmNum = 0;
                if (App.LoginUser.HasTwoUnits)
                {
                    PageChecker.CheckOrderQtyControl(txtNum);
                    decimal.TryParse(txtNum.Text, out dcmNum);
                }
                else
                {
                    PageChecker.CheckOrderQtyControl(TBQty);
                    decimal.TryParse(TBQty.Text, out dcmNum);
                }
                PageChecker.CheckOrderPtypeControl(TBPtype);
                PageChecker.CheckOrderPriceControl(TBPrice);
                PageChecker.CheckOrderDiscountControl(TBDiscount);
                decimal dcm = 0;
                decimal.TryParse(TBPrice.Text, out dcm);
                // Rejects a line whose amount is zero. The format "#.##" renders 0 as an empty
                // string. For example, quantity 3 at price 0, or an unparsable price (TryParse
                // leaves 0), gives an empty string and this error.
                PageChecker.ThrowException(
                    string.IsNullOrEmpty(
                        (DataFormat.HHQty(dcmNum) * DataFormat.HHPrice(dcm)).ToString("#.##")),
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
    /// Event handlers are attached on every request because ASP.NET does not keep delegate
    /// subscriptions across postbacks. Without this, the controls' Back/Config/Select events would
    /// not reach this page.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {

        if (!IsPostBack)
        {
            base.OnLoad(e);
            // The ObjectList column layout is set once on the first request; the page keeps it on
            // later postbacks.
            PtypeLists.TableFields = "No;FullName;unit;recPrice;Qty;Discount;Total;jobNumber;";
            OrderHelper.SetShowObjectListFields(PtypeLists);
        }


        // Rebinds the product lookup list to OrderList on every load. The lookup handlers replace
        // this with their own results before calling DataBind.
        PtypeList.DataSource = this.OrderList;
        HelpWriteUnitControl1.GetCurrentQty_Click += new WebControls_HelpWriteUnitControl.HelpUnitConfigHandle(this.HelpWriteUnitControl1_GetCurrentQty_Click);
        HelpWriteUnitControl1.Back_Click += new WebControls_HelpWriteUnitControl.HelpUnitBackHandle(this.HelpWriteUnitControl1_Back_Click);
        HHBatchControl.Back_Click += new WebControls_HHBatchControl.BatchBack_ClickHandle(this.HHBatchControl_Back_Click);
        this.MultiUnitsControl1.Back_Click += new WebControls_MultiUnitsControl.BackHandle(this.MultiUnitsControl1_Back_Click);
        this.MultiUnitsControl1.Config_Click += new WebControls_MultiUnitsControl.ConfigHandle(this.MultiUnitsControl1_Config_Click);
        HHBatchControl.SelectItem_Click += new WebControls_HHBatchControl.BatchItemSelect_ClickHandle(this.HHBatchControl_SelectItem_Click);
    }

    /// <summary>
    /// Copies the chosen batch's number, count, production date and price into the current Ptype,
    /// which GetDetails later writes into the line row. Ptype must already be set; the lookup
    /// handlers set it before opening BatchForm.
    /// </summary>
    private void HHBatchControl_SelectItem_Click(object sender, EventArgs e)
    {
        Ptype.Batchnumber = HHBatchControl.Batchnumber;
        Ptype.Batchs = HHBatchControl.Batchs;
        Ptype.Prodate = HHBatchControl.Prodate;
        Ptype.CostPrice = HHBatchControl.Price;
        ActiveForm = FormBody;
    }
    private void HHBatchControl_Back_Click(object sender, EventArgs e)
    {
        ActiveForm = FormBody;
    }
    /// <summary>
    /// Applies the unit picked in the multi-unit control: price, unit label and UnitCode, which
    /// GetDetails stores in the row. When a VIP card is active, the VIP discount takes priority
    /// over the unit's discount. If VipDiscount does not parse, TBDiscount keeps its previous
    /// value.
    /// </summary>
    private void MultiUnitsControl1_Config_Click(object sender, EventArgs e)
    {
        TBPrice.Text = DataFormat.HHPrice(MultiUnitsControl1.CurrentPrice).ToString();
        lblTwoUnits.Text = MultiUnitsControl1.CurrentUnit;
        UnitCode = MultiUnitsControl1.CurrentUnitCode;
        if (!string.IsNullOrEmpty(this.VipCode))
        {
            decimal dis = 1;

            if (decimal.TryParse(this.VipDiscount, out dis))
            {
                TBDiscount.Text = DataFormat.HHDiscount(dis).ToString();
            }
        }
        else
        {
            TBDiscount.Text = DataFormat.HHDiscount(MultiUnitsControl1.CurrentDiscount).ToString();
        }

        ActiveForm = FormBody;
    }

    private void MultiUnitsControl1_Back_Click(object sender, EventArgs e)
    {
        ActiveForm = FormBody;
    }

    private void HelpWriteUnitControl1_Back_Click(object sender, EventArgs e)
    {
        ActiveForm = FormBody;
    }
    /// <summary>
    /// Puts the converted quantity into txtNum, the quantity box used when the user has two units.
    /// </summary>
    private void HelpWriteUnitControl1_GetCurrentQty_Click(object sender, EventArgs e)
    {
        txtNum.Text = DataFormat.HHQty(HelpWriteUnitControl1.ConvertQty).ToString();
        ActiveForm = FormBody;
    }
    protected void CommandDate_Click(object sender, EventArgs e)
    {
        ActiveForm = FormDate;
    }

    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        ActiveForm = FormHead;
    }

    protected void CommandArrive_Click(object sender, EventArgs e)
    {
        ActiveForm = FormArrDate;
    }

    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        TBArriveDate.Text = Calendar2.SelectedDate.ToShortDateString();
        ActiveForm = FormHead;
    }
    protected void ActiveFormhead(object sender, EventArgs e)
    {
        ActiveForm = FormHead;
    }
    protected void ConvertFormbody(object sender, EventArgs e)
    {
        ActiveForm = FormBody;
    }
    /// <summary>
    /// Sets the caption of the four head/body navigation commands according to whether the login
    /// account is an electronic account.
    /// </summary>
    protected void FormIni(object sender, EventArgs e)
    {
        Commandhead.Text = App.LoginAccountTtype == AccountTtype.ElectronicAccount ? "销售单表头" : "销售出库单表头";
        Commandbody.Text = App.LoginAccountTtype == AccountTtype.ElectronicAccount ? "销售单表体" : "销售出库单表体";
        Commandhead1.Text = App.LoginAccountTtype == AccountTtype.ElectronicAccount ? "销售单表头" : "销售出库单表头";
        Commandbody1.Text = App.LoginAccountTtype == AccountTtype.ElectronicAccount ? "销售单表体" : "销售出库单表体";
    }

    /// <summary>
    /// 按条形码获取商品资料
    /// </summary>
    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {
        // The header must be valid first, because the lookup below needs Ktype.TypeId, and
        // GetPtypePriceAndDiscount needs Btype.
        if (!CheckOrderHead)
        {
            return;
        }

        TBBar.Text.Trim();
        string strBarCode = TBBar.Text.ToString();
        string strptypename = TBPtype.Text.ToString();

        // Searches products by the name and barcode typed in, limited to the chosen Ktype.
        CurrentDataTable = BLLByHH2008.GetHHPtypeBy8(strptypename, strBarCode, this.Ktype.TypeId);
        PtypeList.DataSource = CurrentDataTable;
        DataFormat.LiteDt(CurrentDataTable);
        PtypeList.DataBind();

        // No rows shows a message. One row fills the line editor directly. More than one row opens
        // FormPtype, where PtypeList_ItemSelect completes the selection.
        if (CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        else if (CurrentDataTable.Rows.Count == 1)
        {
            TBBar.Text = CurrentDataTable.Rows[0]["barCode"].ToString();
            TBPtype.Text = CurrentDataTable.Rows[0]["pFullName"].ToString();
            lblOneUnit.Text = CurrentDataTable.Rows[0]["unit1"].ToString();
            lblTwoUnits.Text = CurrentDataTable.Rows[0]["unit1"].ToString();
            // SetPtype must run before GetPtypePriceAndDiscount, because the price lookup reads
            // Ptype.TypeId.
            SetPtype(CurrentDataTable);

            GetPtypePriceAndDiscount();
            // A costmode of "3" sends the user to BatchForm to pick a batch before the line can be
            // finished.
            if (CurrentDataTable.Rows[0]["costmode"].ToString() == "3")
            {
                HHBatchControl.InitialBatch(CurrentDataTable.Rows[0]["ptypeid"].ToString(), CurrentDataTable.Rows[0]["pfullname"].ToString(), this.Ktype.TypeId, this.Ktype.FullName);
                ActiveForm = BatchForm;
            }
            // A newly selected product always starts on unit code 1, whatever unit the last line
            // used.
            UnitCode = 1;
        }
        else if (CurrentDataTable.Rows.Count > 1)
        {
            ActiveForm = FormPtype;
        }
    }

    /// <summary>
    /// 确认并添加一项到列表中
    /// </summary>
    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        // Both the header and the line are checked before GetDetails reads Ptype. Ptype is null
        // after ClearPtype until a product is chosen, and CheckOrderBody rejects a null Ptype.
        if (!CheckOrderHead)
        {
            return;
        }
        if (!CheckOrderBody)
        {
            return;
        }
        // GetDetails builds the row from the editor fields, and DataTableAddRow inserts it into
        // OrderList. The list is then rebound and the editor cleared, ready for the next line.
        DataRow Dr = GetDetails(OrderList, this);
        MobileTable.DataTableAddRow(OrderList, Dr);
        PtypeLists.DataSource = OrderList;
        PtypeLists.DataBind();
        ClearPtype();
    }

    /// <summary>
    /// Loads a line from OrderList back into the editors so it can be changed and re-added. The
    /// editor is cleared first, so fields that the row does not supply start empty.
    /// </summary>
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {
        ClearPtype();
        string strErr = "";

        int intIndex = PtypeLists.SelectedIndex;

        // The last item of PtypeLists is the summary row, not a product line, so selecting it only
        // clears the editor. CommandConfirm likewise reads totals from that row and skips it.
        if (intIndex == PtypeLists.Items.Count - 1)
        {
            return;
        }

        TBBar.Text = OrderList.Rows[intIndex]["EntryCode"].ToString();
        TBPtype.Text = OrderList.Rows[intIndex]["FullName"].ToString();
        TBPrice.Text = OrderList.Rows[intIndex]["recPrice"].ToString();
        TBQty.Text = OrderList.Rows[intIndex]["Qty"].ToString();
        TBDiscount.Text = OrderList.Rows[intIndex]["Discount"].ToString();
        TBTotal.Text = OrderList.Rows[intIndex]["Total"].ToString();
        lblOneUnit.Text = OrderList.Rows[intIndex]["unit"].ToString();
        // Keeps the row's number in drno, so GetDetails writes the same "No" value when the line
        // is added again.
        drno = OrderList.Rows[intIndex]["no"].ToString();
        int unitCode = 1;

        int.TryParse(OrderList.Rows[intIndex]["UnitCode"].ToString(), out unitCode);
        UnitCode = unitCode;
        if (App.LoginUser.HasTwoUnits)
        {
            lblTwoUnits.Text = OrderList.Rows[intIndex]["unit"].ToString();
            txtNum.Text = OrderList.Rows[intIndex]["Qty"].ToString();
        }


        // Ptype is fetched again by the product's full name. Cost price and batch details are not
        // part of that record, so they are restored from the stored row afterwards.
        Ptype = (PType)BaseConvert.GetBaseByName(OrderList.Rows[intIndex]["FullName"].ToString(), BaseType.PType, App.GetConStr(), ref strErr);

        decimal dclCost = 0;
        decimal.TryParse(OrderList.Rows[intIndex]["CostPrice"].ToString(), out dclCost);
        Ptype.CostPrice = dclCost;

        Ptype.Batchnumber = OrderList.Rows[intIndex]["jobNumber"].ToString();
        int batchs = 0;
        int.TryParse(OrderList.Rows[intIndex]["batchs"].ToString(), out batchs);
        Ptype.Batchs = batchs;
        Ptype.Prodate = OrderList.Rows[intIndex]["prodate"].ToString();
    }

    /// <summary>
    /// 删除操作
    /// </summary>
    protected void CommandDel_Click(object sender, EventArgs e)
    {
        // MobileTable.DataTableDelRow chooses the row to remove. This handler only rebinds the
        // list and clears the editor afterwards.
        MobileTable.DataTableDelRow(OrderList);
        PtypeLists.DataSource = OrderList;
        PtypeLists.DataBind();
        ClearPtype();
    }

    /// <summary>
    /// 清空文本框
    /// </summary>
    protected void CommandClear_Click(object sender, EventArgs e)
    {
        ClearPtype();
    }

    /// <summary>
    /// 提交操作,对数据进行过账
    /// </summary>
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        // The save needs a valid header, a true result from Validates.IsValidBill, and at least
        // one product line. PtypeLists always holds the summary row, so fewer than 2 items means
        // no lines.
        if (!CheckOrderHead)
        {
            return;
        }
        bool le2000 = Validates.IsValidBill();
        if (le2000)
        {
            return;
        }
        if (PtypeLists.Items.Count < 2)
        {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }
        // The date text is normalised before DateTime.Parse below, which throws if the text is
        // still not a date.
        TBDate.Text = BillOperation.DealWithDate(TBDate.Text);
        Bill bilMaster = new Bill();
        string strBillName = "销售单";
        string strSaveMsg = "";

        //单据编号已被使用时，由服务器端重新生成。
        if (PageCommon.BillCodeHelper.IsBillCodeAlreadyUsed(strBillName, TBCode.Text))
        {
            string newBillCode = PageCommon.BillCodeHelper.HH_CreateSale_BillCode();
            bilMaster.BillCode = newBillCode;
            strSaveMsg = string.Format("单据编号{0}已存在，系统自动修改为{1}", TBCode.Text, newBillCode);
        }
        else
        {
            bilMaster.BillCode = TBCode.Text;
        }

        bilMaster.BillDate = DateTime.Parse(TBDate.Text).ToString("yyyy-MM-dd");
        bilMaster.BillName = strBillName;
        bilMaster.BtypeId = this.Btype.TypeId;
        bilMaster.CheckE = App.LoginUser.TypeId;
        bilMaster.EtypeId = this.Etype.TypeId;
        bilMaster.KtypeId = this.Ktype.TypeId;
        bilMaster.Explain = TBComment.Text;
        decimal dclTotal = 0;
        // Bill totals come from the last OrderList row, the summary row, not from adding up the
        // lines. A total that does not parse becomes 0.
        decimal.TryParse(OrderList.Rows[OrderList.Rows.Count - 1]["Total"].ToString(), out dclTotal);
        decimal dclQty = 0;
        decimal.TryParse(OrderList.Rows[OrderList.Rows.Count - 1]["Qty"].ToString(), out dclQty);
        bilMaster.TotalMoney = DataFormat.HHTotal(dclTotal);
        bilMaster.TotalQty = DataFormat.HHTotal(dclQty);
        //会员
        if (!string.IsNullOrEmpty(this.VipCode))
        {

            decimal dis = 1;

            if (decimal.TryParse(this.VipDiscount, out dis))
            {
                TBDiscount.Text = DataFormat.HHDiscount(dis).ToString();
            }
            bilMaster.VipID = this.VipID;
            bilMaster.SaveCardID = SaveCardID;
            bilMaster.VipDisCount = this.VipHHDiscount;
        }


        BillBody[] Bds;
        // One body per product line: the array is one shorter than OrderList, leaving out the
        // trailing summary row.
        Bds = new BillBody[OrderList.Rows.Count - 1];
        for (int i = 0; i < OrderList.Rows.Count - 1; i++)
        {
            Bds[i] = new BillBody();
            Bds[i].BillNumberID = 0;
            Bds[i].ChvPTypeID = OrderList.Rows[i]["PTypeId"].ToString();
            Bds[i].Comment = "";
            // Convert.ToDecimal throws on a missing or non-numeric value. Rows built by GetDetails
            // always store numeric strings for these columns.
            Bds[i].Discount = Convert.ToDecimal(OrderList.Rows[i]["Discount"]);
            Bds[i].Flag = 0;
            Bds[i].Price = Convert.ToDecimal(OrderList.Rows[i]["recPrice"]);
            Bds[i].Qty = Convert.ToDecimal(OrderList.Rows[i]["Qty"]);
            Bds[i].ReachQty = 0;
            Bds[i].Total = Convert.ToDecimal(OrderList.Rows[i]["Total"]);
            Bds[i].Batchnumber = OrderList.Rows[i]["jobNumber"].ToString();
            Bds[i].Batchs = Convert.ToInt32(OrderList.Rows[i]["batchs"]);
            Bds[i].CostPrice = Convert.ToDecimal(OrderList.Rows[i]["CostPrice"].ToString());
            Bds[i].CostTotal = Convert.ToDecimal(OrderList.Rows[i]["CostTotal"].ToString());
            Bds[i].Prodate = OrderList.Rows[i]["Prodate"].ToString();

            // The row's chosen unit name is compared with each of the product's three unit names
            // to find which unit the line was entered in.
            bool bUnitOne = OrderList.Rows[i]["unit1"].ToString().Trim() == OrderList.Rows[i]["unit"].ToString().Trim();
            bool bUnitTwo = OrderList.Rows[i]["unit2"].ToString().Trim() == OrderList.Rows[i]["unit"].ToString().Trim();
            bool bUnitThree = OrderList.Rows[i]["unit3"].ToString().Trim() == OrderList.Rows[i]["unit"].ToString().Trim();

            if (App.LoginUser.HasTwoUnits)
            {
                // The later match wins, except when all three unit names equal the row's unit,
                // which gives 1. For example, unit1 "box", unit2 "pcs", unit3 "" and row unit
                // "pcs" give 2. If unit2 and unit3 both equal the row's unit and unit1 does not,
                // the result is 3. No match keeps 1.
                int val_unit = 1;
                if (bUnitTwo)
                    val_unit = 2;
                if (bUnitThree)
                    val_unit = 3;
                if (bUnitOne)
                {
                    if (bUnitTwo)
                    {
                        if (bUnitThree)
                            val_unit = 1;
                    }
                }
                Bds[i].IsUnitTow = val_unit;
            }
            else
            {
                Bds[i].IsUnitTow = 1;
            }
            // Unit rates are set only when the row holds a value; otherwise the BillBody defaults
            // stay.
            if (!string.IsNullOrEmpty(OrderList.Rows[i]["UnitRate1"].ToString()))
            {
                Bds[i].UnitRate1 = Convert.ToDecimal(OrderList.Rows[i]["UnitRate1"]);
            }
            if (!string.IsNullOrEmpty(OrderList.Rows[i]["UnitRate2"].ToString()))
            {
                Bds[i].UnitRate2 = Convert.ToDecimal(OrderList.Rows[i]["UnitRate2"]);
            }
        }

        // The header and all bodies go to SaveBill in one call. On failure the page stays as it
        // is, so the user can retry.
        if (BLLByHH2008.SaveBill(bilMaster, Bds) == false)
        {

            Common.MessageBox("表体保存失败！");
            return;
        }

        if (!string.IsNullOrEmpty(strSaveMsg))
            Common.MessageBox(strSaveMsg);

        Common.MessageBox("保存成功！");

        // After a successful save, the session is cleared and the user goes back to the main page,
        // which drops the entered lines.
        Common.ClearSession(Session);
        Common.Redirect("../Main.aspx");
        Common.AddTrialBillNum();
    }

    /// <summary>
    /// 取消
    /// </summary>
    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    protected void FormTemple_Activate(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    /// <summary>
    /// 清空控件
    /// </summary>
    private void ClearPtype()
    {
        TBBar.Text = string.Empty;
        TBPtype.Text = string.Empty;
        TBPrice.Text = string.Empty;
        TBQty.Text = string.Empty;
        TBDiscount.Text = string.Empty;
        TBTotal.Text = string.Empty;
        txtNum.Text = string.Empty;
        this.lblOneUnit.Text = string.Empty;
        this.lblTwoUnits.Text = string.Empty;
        this.drno = string.Empty;
        Ptype = null;
    }
    /// <summary>
    /// 取报价单价和折扣
    /// </summary>
    private void GetPtypePriceAndDiscount()
    {
        Hashtable PriceAndDiscount = BLL_ProductHH.GetPriceAndDiscount(Ptype.TypeId, OrderType, Btype.TypeId);
        if (PriceAndDiscount.Count != 0)
        {
            decimal dclPrice = 0;
            decimal.TryParse(PriceAndDiscount["price"].ToString(), out dclPrice);
            TBPrice.Text = DataFormat.HHPrice(dclPrice).ToString();

            decimal dclDis = 1;
            // decimal.TryParse always assigns its out argument, so an unparsable discount turns
            // the initial 1 into 0 before it is formatted.
            decimal.TryParse(PriceAndDiscount["discount"].ToString(), out dclDis);

            TBDiscount.Text = DataFormat.HHDiscount(dclDis).ToString();
        }

        if (!string.IsNullOrEmpty(this.VipCode))
        {

            decimal dis = 1;

            if (decimal.TryParse(this.VipDiscount, out dis))
            {
                TBDiscount.Text = DataFormat.HHDiscount(dis).ToString();
            }
        }
    }
    /// <summary>
    /// 赋值折扣
    /// </summary>
    /// <param name="ptypeid"></param>
    /// <param name="btypeid"></param>
    private void SaleDiscount(string ptypeid, string btypeid)
    {
        if (HiddenVariables["vip"] == null)
        {
            decimal decDiscount = BLLByHH2008.GetSalediscount(btypeid, ptypeid);
            if (decDiscount != 0)
                this.TBDiscount.Text = NumberUtils.toRoundTrz(decDiscount, 4);
        }
    }

    /// <summary>
    /// Same lookup and rule as the two-argument overload.
    /// </summary>
    private void SaleDiscount(string ptypeid, string btypeid,int ucode)
    {
        if (HiddenVariables["vip"] == null)
        {
            decimal decDiscount = BLLByHH2008.GetSalediscount(btypeid, ptypeid);
            if (decDiscount != 0)
                this.TBDiscount.Text = NumberUtils.toRoundTrz(decDiscount, 4);
        }
    } 

    /// <summary>
    /// Opens the unit-conversion form (Form1) with the product, its current unit code and the
    /// current quantity. GetCurrentQty_Click brings the converted amount back into txtNum.
    /// </summary>
    protected void CmdNum_Click(object sender, EventArgs e)
    {
        if (this.Ptype == null)
        {
            return;
        }
        decimal dclNum = 0;
        decimal.TryParse(txtNum.Text, out dclNum);
        HelpWriteUnitControl1.InitialData(this.Ptype.TypeId, this.UnitCode, dclNum);
        ActiveForm = Form1;
    }

    #region 仓库
    /// <summary>
    /// Looks up Ktype by the typed text for the current user. No match shows a message, one match
    /// sets Ktype directly, and several matches open FormStock for StockList_ItemSelect.
    /// </summary>
    protected void CommandK_Click(object sender, EventArgs e)
    {
        string strErr = "";
        BaseType bTypeBType = BaseType.KType;
        string strKtype = TBStock.Text.Trim();

        // Session["CurUser"] must hold a Model.User; the cast throws if it does not.
        CurrentDataTable = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, bTypeBType, strKtype, ((Model.User)Session["CurUser"]).TypeId, ref strErr);
        DataFormat.LiteDt(CurrentDataTable);
        StockList.DataSource = CurrentDataTable;
        StockList.DataBind();

        if (CurrentDataTable.Rows.Count == 0)
        {

            Common.MessageBox("无数据!");
            return;

        }
        else if (CurrentDataTable.Rows.Count == 1)
        {
            TBStock.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            KType KtypeNow = new KType();
            KtypeNow.FullName = CurrentDataTable.Rows[0]["FullName"].ToString();
            KtypeNow.TypeId = CurrentDataTable.Rows[0]["TypeId"].ToString();
            KtypeNow.UserCode = CurrentDataTable.Rows[0]["UserCode"].ToString();
            this.Ktype = KtypeNow;
        }
        else
        {
            ActiveForm = FormStock;
        }

    }
    #endregion

    #region 商品
    /// <summary>
    /// Same flow as CommandEntryCode_Click, except both search texts are trimmed before the lookup.
    /// </summary>
    protected void CommandP_Click(object sender, EventArgs e)
    {
        if (!CheckOrderHead)
        {
            return;
        }
        string strPtypeName;
        string strBarCode = "";
        TBPtype.Text.Trim();
        strPtypeName = TBPtype.Text.Trim();
        strBarCode = TBBar.Text.Trim();

        CurrentDataTable = BLLByHH2008.GetHHPtypeBy8(strPtypeName, strBarCode, this.Ktype.TypeId);
        DataFormat.LiteDt(CurrentDataTable);
        PtypeList.DataSource = CurrentDataTable;
        PtypeList.DataBind();

        if (CurrentDataTable.Rows.Count == 0)
        {

            Common.MessageBox("无数据!");
            return;
        }
        else if (CurrentDataTable.Rows.Count == 1)
        {
            TBBar.Text = CurrentDataTable.Rows[0]["barCode"].ToString();
            TBPtype.Text = CurrentDataTable.Rows[0]["pFullName"].ToString();
            lblOneUnit.Text = CurrentDataTable.Rows[0]["unit1"].ToString();
            lblTwoUnits.Text = CurrentDataTable.Rows[0]["unit1"].ToString();
            string strPID = CurrentDataTable.Rows[0]["ptypeid"].ToString();
            string strBID = this.Btype.TypeId;
            SetPtype(CurrentDataTable);

            GetPtypePriceAndDiscount();
            if (CurrentDataTable.Rows[0]["costmode"].ToString() == "3")
            {
                HHBatchControl.InitialBatch(CurrentDataTable.Rows[0]["ptypeid"].ToString(), CurrentDataTable.Rows[0]["pfullname"].ToString(), this.Ktype.TypeId, this.Ktype.FullName);
                ActiveForm = BatchForm;
            }
            UnitCode = 1;
        }
        else
        {
            ActiveForm = FormPtype;
        }
    }
    #endregion

    /// <summary>
    /// 对单据详细数据赋值
    /// </summary>
    public DataRow GetDetails(HPtypeTable SavePTable, MobilePage page)
    {
        DataRow dr = SavePTable.NewRow();
        TextBox tb_TBPrice = (TextBox)page.FindControl("TBPrice");
        TextBox tb_TBQty = (TextBox)page.FindControl("TBQty");
        TextBox tb_TBDiscount = (TextBox)page.FindControl("TBDiscount");
        TextBox tb_TBBar = (TextBox)page.FindControl("TBBar");

        // Product identity, units, rates, cost and batch come from Ptype. Price, quantity,
        // discount and barcode come from the text boxes.
        PType pType = this.Ptype;
        dr["PTypeId"] = pType.TypeId;
        dr["UserCode"] = pType.UserCode;
        dr["FullName"] = pType.FullName;

        decimal dclPrice = 0;
        if (decimal.TryParse(tb_TBPrice.Text, out dclPrice))
        {
            dclPrice = DataFormat.HHPrice(dclPrice);
        }
        dr["recPrice"] = dclPrice.ToString();

        dr["CostPrice"] = pType.CostPrice;
        dr["Prodate"] = pType.Prodate;

        dr["No"] = this.drno;
        dr["unitCode"] = this.UnitCode;
        decimal dclNum = 0;
        // With two units, the quantity and unit label come from txtNum and lblTwoUnits. Otherwise
        // they come from TBQty and lblOneUnit, matching the rule in CheckOrderBody.
        if (App.LoginUser.HasTwoUnits)
        {
            if (decimal.TryParse(txtNum.Text, out dclNum))
                dclNum = DataFormat.HHQty(dclNum);
            dr["unit"] = this.lblTwoUnits.Text;
        }
        else
        {
            if (decimal.TryParse(tb_TBQty.Text, out dclNum))
                dclNum = DataFormat.HHQty(dclNum);
            dr["unit"] = this.lblOneUnit.Text;
        }
        dr["unit1"] = pType.Unit1;
        dr["unit2"] = pType.Unit2;
        dr["unit3"] = pType.Unit3;
        dr["UnitRate1"] = pType.UnitRate1;
        dr["UnitRate2"] = pType.UnitRate2;
        dr["Qty"] = dclNum.ToString();
        dr["jobNumber"] = pType.Batchnumber;
        dr["batchs"] = pType.Batchs;
        decimal dclDis = 0;
        if (decimal.TryParse(tb_TBDiscount.Text, out dclDis))
        {
            dclDis = DataFormat.HHDiscount(dclDis);
        }
        dr["Discount"] = dclDis.ToString();
        dr["EntryCode"] = tb_TBBar.Text;
        // The line amount is quantity × price × discount. For example, quantity 2, price 10 and
        // discount 0.9 give 18 before HHTotal formats it.
        dr["Total"] = DataFormat.HHTotal((dclNum * dclPrice * dclDis));
        //单据详细行的成本金额。
        dr["CostTotal"] = DataFormat.HHTotal((pType.CostPrice * dclNum));
        return dr;
    }
    /// <summary>
    /// 重载 PType
    /// </summary>
    public void SetPtype(Object obj)
    {
        PType p = new PType();
        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;
            p.FullName = dt.Rows[0]["pFullName"].ToString();
            p.TypeId = dt.Rows[0]["ptypeid"].ToString();
            p.Unit1 = dt.Rows[0]["unit1"].ToString();
            p.Unit2 = dt.Rows[0]["unit2"].ToString();
            p.Unit3 = dt.Rows[0]["unit3"].ToString();
            decimal dclRate1 = 0;
            // An empty unit rate becomes 0. A non-empty value that Common.HasValue accepts is
            // parsed with decimal.Parse, which throws if the text is not numeric.
            if (Common.HasValue(dt.Rows[0]["UnitRate1"].ToString()))
            {
                dclRate1 = decimal.Parse(dt.Rows[0]["UnitRate1"].ToString());
            }
            p.UnitRate1 = dclRate1;
            decimal dclRate2 = 0;
            if (Common.HasValue(dt.Rows[0]["UnitRate2"].ToString()))
            {
                dclRate2 = decimal.Parse(dt.Rows[0]["UnitRate2"].ToString());
            }
            p.UnitRate2 = dclRate2;
            p.UserCode = dt.Rows[0]["pUserCode"].ToString();
        }
        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs ol = (ObjectListSelectEventArgs)obj;

            p.FullName = ol.ListItem["pFullName"].ToString();
            p.TypeId = ol.ListItem["ptypeid"].ToString();
            p.Unit1 = ol.ListItem["unit1"].ToString();
            p.Unit2 = ol.ListItem["unit2"].ToString();
            p.Unit3 = ol.ListItem["unit3"].ToString();

            decimal dclRate1 = 0;
            if (Common.HasValue(ol.ListItem["UnitRate1"].ToString()))
            {
                dclRate1 = decimal.Parse(ol.ListItem["UnitRate1"].ToString());
            }
            p.UnitRate1 = dclRate1;
            decimal dclRate2 = 0;
            if (Common.HasValue(ol.ListItem["UnitRate2"].ToString()))
            {
                dclRate2 = decimal.Parse(ol.ListItem["UnitRate2"].ToString());
            }
            p.UnitRate2 = dclRate2;
            p.UserCode = ol.ListItem["pUserCode"].ToString();
        }
        if (obj is DataRow)
        {
            DataRow dt = (DataRow)obj;
            p.FullName = dt["pFullName"].ToString();
            p.TypeId = dt["ptypeid"].ToString();
            p.Unit1 = dt["unit1"].ToString();
            p.Unit2 = dt["unit2"].ToString();
            p.Unit3 = dt["unit3"].ToString();

            decimal dclRate1 = 0;
            if (Common.HasValue(dt["UnitRate1"].ToString()))
            {
                dclRate1 = decimal.Parse(dt["UnitRate1"].ToString());
            }
            p.UnitRate1 = dclRate1;
            decimal dclRate2 = 0;
            if (Common.HasValue(dt["UnitRate2"].ToString()))
            {
                dclRate2 = decimal.Parse(dt["UnitRate2"].ToString());
            }
            p.UnitRate2 = dclRate2;
            p.UserCode = dt["pUserCode"].ToString();
        }
        this.Ptype = p;
    }

    #region 制单人
    /// <summary>
    /// Looks up the Etype by the typed text, using the same one, many or none flow as the Ktype
    /// lookup. Several matches open FormE.
    /// </summary>
    protected void CommandE_Click(object sender, EventArgs e)
    {
        string strErr = "";
        BaseType bTypeEtype = BaseType.EType;
        string strEtype = TBE.Text.Trim();

        CurrentDataTable = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, bTypeEtype, strEtype, ((Model.User)Session["CurUser"]).TypeId, ref strErr);
        DataFormat.LiteDt(CurrentDataTable);
        EList.DataSource = CurrentDataTable;
        EList.DataBind();
        if (CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无数据!");

            return;
        }
        else if (CurrentDataTable.Rows.Count == 1)
        {
            TBE.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            EType EtypeNow = new EType();
            EtypeNow.FullName = CurrentDataTable.Rows[0]["FullName"].ToString();
            EtypeNow.TypeId = CurrentDataTable.Rows[0]["TypeId"].ToString();
            EtypeNow.UserCode = CurrentDataTable.Rows[0]["UserCode"].ToString();
            this.Etype = EtypeNow;
        }
        else
        {
            ActiveForm = FormE;
        }
    }
    #endregion

    #region 往来单位


    /// <summary>
    /// Looks up the Btype by the typed text. Several matches open FormBtype, handled by
    /// BtypeList_ItemSelect.
    /// </summary>
    protected void CommandBtype_Click(object sender, EventArgs e)
    {
        string strErr = "";
        BaseType bTypeBType = BaseType.BType;
        string strBtype = TBBtype.Text.Trim();

        CurrentDataTable = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, bTypeBType, strBtype, ((Model.User)Session["CurUser"]).TypeId, ref strErr);
        DataFormat.LiteDt(CurrentDataTable);
        BtypeList.DataSource = CurrentDataTable;
        BtypeList.DataBind();

        if (CurrentDataTable.Rows.Count == 0)
        {

            Common.MessageBox("无数据!");
            return;

        }
        else if (CurrentDataTable.Rows.Count == 1)
        {
            TBBtype.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            BType BtypeNow = new BType();
            BtypeNow.TypeId = CurrentDataTable.Rows[0]["TypeId"].ToString();
            BtypeNow.FullName = CurrentDataTable.Rows[0]["FullName"].ToString();
            BtypeNow.UserCode = CurrentDataTable.Rows[0]["UserCode"].ToString();
            this.Btype = BtypeNow;
        }
        else
        {
            ActiveForm = FormBtype;
        }

    }
    #endregion

    #region 选择往来单位
    protected void BtypeList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // The text box shows the item's field at index 3, while the Btype object is built from the
        // named fields.
        TBBtype.Text = e.ListItem[3];
        BType BtypeNow = new BType();
        BtypeNow.TypeId = e.ListItem["TypeId"].ToString();
        BtypeNow.FullName = e.ListItem["FullName"].ToString();
        BtypeNow.UserCode = e.ListItem["UserCode"].ToString();
        this.Btype = BtypeNow;
        ActiveForm = FormHead;
    }
    #endregion

    #region 关于商品查询
    /// <summary>
    /// Fills the editor from the chosen product and sets Ptype and its price and discount. costmode
    /// "3" goes to batch selection. Otherwise the batch fields are cleared so they do not carry
    /// over into GetDetails.
    /// </summary>
    protected void PtypeList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        TBBar.Text = e.ListItem["barcode"];
        TBPtype.Text = e.ListItem["pFullName"];
        lblOneUnit.Text = e.ListItem["unit1"].ToString();
        lblTwoUnits.Text = e.ListItem["unit1"].ToString();
        ViewState["TypeId"] = e.ListItem["ptypeId"].ToString();
        SetPtype(e);
        GetPtypePriceAndDiscount();
        if (e.ListItem["costmode"] == "3")
        {
            HHBatchControl.InitialBatch(e.ListItem["ptypeid"].ToString(), e.ListItem["pfullname"].ToString(), this.Ktype.TypeId, this.Ktype.FullName);
            ActiveForm = BatchForm;
        }
        else
        {
            Ptype.Batchnumber = "";
            Ptype.Batchs = 0;
            ActiveForm = FormBody;
        }
        UnitCode = 1;
    }
    #endregion


    #region 仓库
    /// <summary>
    /// Sets Ktype from the chosen item; the text box shows field index 3.
    /// </summary>
    protected void StockList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        TBStock.Text = e.ListItem[3];
        KType KtypeNow = new KType();
        KtypeNow.FullName = e.ListItem["FullName"].ToString();
        KtypeNow.TypeId = e.ListItem["TypeId"].ToString();
        KtypeNow.UserCode = e.ListItem["UserCode"].ToString();
        this.Ktype = KtypeNow;
        ActiveForm = FormHead;
    }
    #endregion

    #region 制单人
    /// <summary>
    /// Sets Etype from the chosen item; the text box shows field index 3.
    /// </summary>
    protected void EList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        TBE.Text = e.ListItem[3];
        EType EtypeNow = new EType();
        EtypeNow.TypeId = e.ListItem["TypeId"].ToString();
        EtypeNow.UserCode = e.ListItem["UserCode"].ToString();
        EtypeNow.FullName = e.ListItem["FullName"].ToString();
        this.Etype = EtypeNow;
        ActiveForm = FormHead;
    }
    #endregion

    /// <summary>
    /// Opens the multi-unit form for the current product, customer and unit code. It does nothing
    /// when Ptype or Btype is null, even if TBPtype holds text.
    /// </summary>
    protected void cmdPriceForm_Click(object sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(TBPtype.Text))
        {
            Common.MessageBox("请先选择商品，再进行单位切换！");
            return;
        }
        if (this.Ptype != null && this.Btype != null)
        {
            MultiUnitsControl1.InitialUnit(this.Ptype.TypeId, OrderType, this.Btype.TypeId, UnitCode);
            ActiveForm = MultiUnits;
        }

    }

    /// <summary>
    /// Applies a card: the service discount is stored raw in VipHHDiscount and shown divided by
    /// 100. For example, 95 becomes HHDiscount(0.95). VIP state is set only when the discount
    /// parses; otherwise nothing changes and no message appears.
    /// </summary>
    private void GetVipInfo(string vipCard)
    {

        int savecard = BLLByHH2008.GetVipCode(vipCard);
        string strDiscount = BLLByHH2008.GetVIPDiscount(11, savecard.ToString());
        decimal dec = 0;
        if (decimal.TryParse(strDiscount, out dec))
        {
            this.VipHHDiscount = dec;
            TBDiscount.Text = DataFormat.HHDiscount(dec / 100).ToString();
            this.VipDiscount = TBDiscount.Text;
            this.VipCode = vipCard;
            this.VipID = savecard;

            Common.MessageBox("会员卡操作成功。");
        }

    }

    #region 会员处理

    /// <summary>
    /// Checks the card in order: it must exist, its state must be "0", its valid date must not be
    /// before today, and its use count must be under the limit. Each failure throws into the catch,
    /// which empties TBVip and shows the message.
    /// </summary>
    protected void CommandVip_Click(object sender, EventArgs e)
    {
        string strviped = TBVip.Text.Trim();
        try
        {
            PageChecker.CheckEmptyField(TBVip, "请输入VIP卡号!");
            System.Data.DataRow dr = BLLByHH2008.GetVipState(strviped);
            PageChecker.ThrowException((null == dr), "没有找到符合条件的会员卡。");


            string savepwd = dr["SavePass"].ToString();
            string CardState = dr["cardstate"].ToString();
            string validDate = dr["validDate"].ToString();
            PageChecker.ThrowException(("0" != CardState), "该卡无效。");

            DateTime dtValid;
            DateTime dtNow = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            // An unparsable valid date leaves dtValid at DateTime.MinValue, which compares as
            // earlier than today, so the card is rejected.
            DateTime.TryParse(validDate, out dtValid);
            int cNum = dtValid.CompareTo(dtNow);

            PageChecker.ThrowException((-1 == cNum), "该卡无效。");
            int usedCount = 0;
            int.TryParse(dr["usedcount"].ToString(),out usedCount);
            int limitCount = 0;
            limitCount = BLLByHH2008.GetLimitCount(strviped);
            // A limit of 0 means no limit check. For example, a limit of 5 with 5 uses already is
            // rejected.
            if (limitCount != 0)
            { 
                bool LimitState = usedCount >= limitCount;
                String strMsg = string.Format("该卡的使用次数超过{0}次的限制，不能再使用。请与会员卡管理中心联系！", limitCount.ToString());
                PageChecker.ThrowException(LimitState, strMsg);
            }

            System.Data.DataTable SaveTable = BLLByHH2008.GetSaveVipCard(strviped);
            if (SaveTable.Rows.Count != 0)
            {
                string stpwd = SaveTable.Rows[0]["lsVIPPwd"].ToString();
                string lsSave = SaveTable.Rows[0]["lsSave"].ToString();
                // For stored-value cards, a password other than "0" sends the user to FormVipPwd
                // and keeps the card number for cmdVipOK. "0" applies the card at once and records
                // SaveCardID. Other cards fall through to GetVipInfo without setting SaveCardID.
                if ("1" == lsSave)
                {
                    if ("0" != stpwd)
                    {
                        ViewState["SavePwd"] = strviped;
                        this.txtVipPwd.Text = string.Empty;
                        ActiveForm = FormVipPwd;
                        return;
                    }
                    else
                    {
                        GetVipInfo(TBVip.Text);
                        this.SaveCardID = this.VipID;
                        return;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            TBVip.Text = "";
            Common.MessageBox(ex.Message);
            return;
        }
        GetVipInfo(strviped);
    }

    /// <summary>
    /// Runs only after CommandVip asked for a password. The card is read again from TBVip. The
    /// typed password is compared with SavePass, trimmed and ignoring case, before the card is
    /// applied and SaveCardID is set.
    /// </summary>
    protected void cmdVipOK_Click(object sender, System.EventArgs e)
    {
        if (ViewState["SavePwd"] != null)
        {
            try
            {
                System.Data.DataRow dr = BLLByHH2008.GetVipState(TBVip.Text.Trim());
                PageChecker.ThrowException((null == dr), "没有找到符合条件的会员卡。");
                string savePwd = dr["SavePass"].ToString();
                bool bState = txtVipPwd.Text.ToLower().Trim() == savePwd.Trim().ToLower();
                PageChecker.ThrowException((!bState), "密码错误,请重新输入！");
                GetVipInfo(TBVip.Text);
                this.SaveCardID = this.VipID;
                ActiveForm = FormHead;
            }
            catch (Exception ex)
            {
                Common.MessageBox(ex.Message);
            }

        }
    }
    protected void cmdVipCancel_Click(object sender, EventArgs e)
    {
        ActiveForm = FormHead;
    }


    #endregion
}
