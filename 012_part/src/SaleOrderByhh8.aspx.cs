/*
 * Runs the same sales-order entry flow against BLLByHH2008 and BLL_ProductHH. Head lookups set
 * Etype, Btype and Ktype, goods lookups set Ptype through SetPtype, CommandAdd_Click appends a row
 * to OrderList, and CommandConfirm_Click converts OrderList into a Bill and a BillBody array. For
 * two-unit users, quantity and unit come from txtNum and lblTwoUnits, filled through
 * HelpWriteUnitControl1 and MultiUnitsControl1, instead of TBQty and lblOneUnit. Goods with
 * COSTMODE "3" pass through HHBatchControl, whose selection fills Ptype's batch and cost fields.
 * The code reads the last OrderList row as the totals row.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.MobileControls;
using AppCodeCommon;
using MobileClassLibrary;
using Model;

public class MobileWeb_Sale_SaleOrderByhh8 : HHPage
{
    /// <summary>
    /// Passed as the bill type to the price and discount lookup and to
    /// MultiUnitsControl1.InitialUnit.
    /// </summary>
    private const string OrderType = "11";

    /// <summary>
    /// Holds the latest lookup result only for the current request; the list ItemSelect handlers
    /// read their data from the event arguments instead.
    /// </summary>
    private DataTable CurrentDataTable;

    /// <summary>
    /// ASP.NET assigns these protected fields from the page markup controls whose IDs match their
    /// names. GetDetails also finds TBPrice, TBQty, TBDiscount and TBBar by ID through FindControl.
    /// </summary>
    protected Label Label16;
    protected Command Commandhead;
    protected Label Label2;
    protected Command Commandbody;
    protected Label Label6;
    protected Label TBDate;
    protected Command CommandDate;
    protected Label lbl44;
    protected Label TBCode;
    protected Label Label4;
    protected TextBox TBE;
    protected Command CommandE;
    protected Label Label3;
    protected TextBox TBBtype;
    protected Command CommandBtype;
    protected Label Labeldate;
    protected Label TBArriveDate;
    protected Command CommandArrive;
    protected Label Label7;
    protected TextBox TBStock;
    protected Command CommandK;
    protected Label Labelvip;
    protected TextBox TBVip;
    protected Label Label9;
    protected TextBox TBComment;
    protected Command Command4;
    protected Label LabelDiscount;
    protected Panel Panel1;
    protected Form FormHead;
    protected Calendar Calendar2;
    protected Form FormArrDate;
    protected ObjectList BtypeList;
    protected Command Command5;
    protected Form FormBtype;
    protected ObjectList PtypeList;
    protected Command Command6;
    protected Form FormPtype;
    protected ObjectList StockList;
    protected Command Command7;
    protected Form FormStock;
    protected ObjectList EList;
    protected Command Command8;
    protected Form FormE;
    protected Calendar Calendar1;
    protected Form FormDate;
    protected Command Command1;
    protected Label Label1;
    protected Command Command3;
    protected Label band;
    protected TextBox TBBar;
    protected Command CommandEntryCode;
    protected Label Label10;
    protected TextBox TBPtype;
    protected Command CommandP;
    protected Label Label8;
    protected Label lblOneUnit;
    protected Label Label11;
    protected TextBox TBQty;
    protected Panel PanelUnitL;
    protected Label Label19;
    protected Label lblTwoUnits;
    protected Command cmdPriceForm;
    protected Label Label18;
    protected TextBox txtNum;
    protected Command CmdNum;
    protected Panel PanelUnitD;
    protected Label Label12;
    protected TextBox TBPrice;
    protected Label Label13;
    protected TextBox TBDiscount;
    protected Label Label14;
    protected TextBox TBTotal;
    protected Command CommandAdd;
    protected Command CommandClear;
    protected Command CommandDel;
    protected Label LError;
    protected Label LabelIndex;
    protected Panel Panel2;
    protected ObjectList PtypeLists;
    protected Panel Panel4;
    protected Command CommandConfirm;
    protected Command Command2;
    protected Panel Panel3;
    protected Form FormBody;
    protected WebControls_MultiUnitsControl MultiUnitsControl1;
    protected Form MultiUnits;
    protected WebControls_HelpWriteUnitControl HelpWriteUnitControl1;
    protected Form MultiNums;
    protected WebControls_HHBatchControl HHBatchControl;
    protected Form BatchForm;

    /// <summary>
    /// 检查表头
    /// </summary>
    private bool CheckOrderHead
    {
        // Each failed PageChecker call throws. The message is shown and false is returned, so
        // callers stop. Each of Etype, Btype and Ktype must be set and its text box non-empty, so
        // typed text without a completed lookup fails.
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
    /// 检查表体
    /// </summary>
    private bool CheckOrderBody
    {
        get
        {
            try
            {
                // Quantity is checked and parsed from txtNum for two-unit users and from TBQty
                // otherwise, matching where GetDetails reads it.
                PageChecker.CheckNull(this.Ptype, "商品");

                decimal qty = 0;
                if (App.LoginUser.HasTwoUnits)
                {
                    PageChecker.CheckOrderQtyControl(txtNum);
                    decimal.TryParse(txtNum.Text, out qty);
                }
                else
                {
                    PageChecker.CheckOrderQtyControl(TBQty);
                    decimal.TryParse(TBQty.Text, out qty);
                }

                PageChecker.CheckOrderPtypeControl(TBPtype);
                PageChecker.CheckOrderPriceControl(TBPrice);
                PageChecker.CheckOrderDiscountControl(TBDiscount);

                decimal price = 0;
                decimal.TryParse(TBPrice.Text, out price);

                // The "#.##" format renders zero as an empty string. A quantity × price of 0, or
                // one rounding to 0.00 such as 0.004, therefore throws the invalid-amount message.
                PageChecker.ThrowException(string.IsNullOrEmpty((DataFormat.HHQty(qty) * DataFormat.HHPrice(price)).ToString("#.##")), "无效的计算金额!");

                return true;
            }
            catch (Exception ex)
            {
                Common.MessageBox(ex.Message);
                return false;
            }
        }
    }

    protected override void OnLoad(EventArgs e)
    {
        // base.OnLoad, which raises the Load event, runs only on the first request, together with
        // the column setup for PtypeLists.
        if (!this.IsPostBack)
        {
            base.OnLoad(e);
            this.PtypeLists.TableFields = "No;FullName;unit;recPrice;Qty;Discount;Total;jobNumber;";
            OrderHelper.SetShowObjectListFields(this.PtypeLists);
        }
        this.PtypeList.DataSource = this.OrderList;
        // These handlers are attached on every request, because handlers added in code are not
        // kept across postbacks and must exist before the controls raise events.
        this.HelpWriteUnitControl1.GetCurrentQty_Click += new WebControls_HelpWriteUnitControl.HelpUnitConfigHandle(HelpWriteUnitControl1_GetCurrentQty_Click);
        this.HelpWriteUnitControl1.Back_Click += new WebControls_HelpWriteUnitControl.HelpUnitBackHandle(HelpWriteUnitControl1_Back_Click);

        this.MultiUnitsControl1.Back_Click += new WebControls_MultiUnitsControl.BackHandle(MultiUnitsControl1_Back_Click);
        this.MultiUnitsControl1.Config_Click += new WebControls_MultiUnitsControl.ConfigHandle(MultiUnitsControl1_Config_Click);

        this.HHBatchControl.SelectItem_Click += new WebControls_HHBatchControl.BatchItemSelect_ClickHandle(HHBatchControl_SelectItem_Click);
        this.HHBatchControl.Back_Click += new WebControls_HHBatchControl.BatchBack_ClickHandle(HHBatchControl_Back_Click);
    }

    private void HHBatchControl_Back_Click(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormBody;
    }

    private void HHBatchControl_SelectItem_Click(object sender, EventArgs e)
    {
        // A picked batch sets Ptype's batch number, batch count, production date and cost price,
        // which GetDetails writes into the row. Ptype must already be set by a goods selection.
        this.Ptype.Batchnumber = HHBatchControl.Batchnumber; 
        this.Ptype.Batchs = HHBatchControl.Batchs;
        this.Ptype.Prodate = HHBatchControl.Prodate;
        this.Ptype.CostPrice = HHBatchControl.Price;
        this.ActiveForm = this.FormBody;
    }

    /// <summary>
    /// 表头表体切换方法
    /// </summary>
    protected void ActiveFormhead(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormHead;
    }

    protected void ConvertFormbody(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormBody;
    }

    protected void CommandDate_Click(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormDate;
    }

    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // TBDate keeps short date text; CommandConfirm_Click parses it with Convert.ToDateTime, so
        // it must stay a parseable date.
        this.TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        this.ActiveForm = this.FormHead;
    }

    protected void CommandArrive_Click(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormArrDate;
    }

    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        this.TBArriveDate.Text = Calendar2.SelectedDate.ToShortDateString();
        this.ActiveForm = this.FormHead;
    }

    /// <summary>
    /// The lookup uses both the name text and the bar code text plus Ktype.TypeId, so Ktype must be
    /// set, which CheckOrderHead ensures.
    /// </summary>
    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {
        if (!CheckOrderHead)
        {
            return;
        }

        string entryCode = this.TBBar.Text.ToString();
        string pFullName = this.TBPtype.Text.ToString();
        this.CurrentDataTable = BLLByHH2008.GetHHPtypeBy8(pFullName, entryCode, this.Ktype.TypeId);
        DataFormat.LiteDt(this.CurrentDataTable);
        this.PtypeList.DataSource = this.CurrentDataTable;
        this.PtypeList.DataBind();
        if (this.CurrentDataTable == null || this.CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        // One match fills both unit labels with unit1 and builds Ptype from row 0 through
        // SetPtype, then loads price and discount. COSTMODE "3" goods also open the batch form.
        // UnitCode is set to 1 either way.
        if (this.CurrentDataTable.Rows.Count == 1)
        {
            this.TBBar.Text = this.CurrentDataTable.Rows[0]["barCode"].ToString();
            this.TBPtype.Text = this.CurrentDataTable.Rows[0]["pFullName"].ToString();
            this.lblOneUnit.Text = this.CurrentDataTable.Rows[0]["unit1"].ToString();
            this.lblTwoUnits.Text = this.CurrentDataTable.Rows[0]["unit1"].ToString();
            this.SetPtype(this.CurrentDataTable);

            this.GetPtypePriceAndDiscount();

            if (this.CurrentDataTable.Rows[0]["costmode"].ToString() == "3")
            {
                this.HHBatchControl.InitialBatch(this.CurrentDataTable.Rows[0]["ptypeid"].ToString(), this.CurrentDataTable.Rows[0]["pFullName"].ToString(), this.Ktype.TypeId, this.Ktype.FullName);
                this.ActiveForm = this.BatchForm;
            }
            this.UnitCode = 1;
            return;
        }
        else if (this.CurrentDataTable.Rows.Count > 1)
        {
            // Several matches open FormPtype, where PtypeList_ItemSelect finishes the choice.
            this.ActiveForm = this.FormPtype;
        }
    }

    private void MultiUnitsControl1_Config_Click(object sender, EventArgs e)
    {
        // Takes the multi-unit choice. Price and discount are rounded by DataFormat and written to
        // the body, and lblTwoUnits and UnitCode switch to the chosen unit that GetDetails stores.
        this.TBPrice.Text = DataFormat.HHPrice(this.MultiUnitsControl1.CurrentPrice).ToString();
        this.TBDiscount.Text = DataFormat.HHDiscount(this.MultiUnitsControl1.CurrentDiscount).ToString();
        this.lblTwoUnits.Text = this.MultiUnitsControl1.CurrentUnit;
        this.UnitCode = this.MultiUnitsControl1.CurrentUnitCode;
        this.ActiveForm = this.FormBody;
    }

    private void MultiUnitsControl1_Back_Click(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormBody;
    }

    private void HelpWriteUnitControl1_Back_Click(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormBody;
    }

    private void HelpWriteUnitControl1_GetCurrentQty_Click(object sender, EventArgs e)
    {
        // The quantity helper's converted value is rounded by HHQty into txtNum, the field
        // CheckOrderBody and GetDetails read for two-unit users.
        this.txtNum.Text = DataFormat.HHQty(this.HelpWriteUnitControl1.ConvertQty).ToString();
        this.ActiveForm = this.FormBody;
    }

    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        // Both checks must pass first, so GetDetails can dereference Ptype. The list is bound to a
        // DefaultView copy after the add, and the body is cleared for the next line.
        if (!CheckOrderHead)
        {
            return;
        }

        if (!CheckOrderBody)
        {
            return;
        }

        DataRow dr = GetDetails(OrderList, this);

        MobileTable.DataTableAddRow(OrderList, dr);

        DataTable dt = OrderList.DefaultView.ToTable();
        this.PtypeLists.DataSource = dt;
        this.PtypeLists.DataBind();

        ClearPtype();
    }

    /// <summary>
    /// 取表体明细
    /// </summary>
    public DataRow GetDetails(HPtypeTable SavePTable, MobilePage page)
    {
        // The given page must contain TextBoxes with these IDs; otherwise FindControl yields null
        // and reading .Text below fails.
        DataRow dr = SavePTable.NewRow();
        TextBox tbPrice = (TextBox)page.FindControl("TBPrice");
        TextBox tbQty = (TextBox)page.FindControl("TBQty");
        TextBox tbDiscount = (TextBox)page.FindControl("TBDiscount");
        TextBox tbBar = (TextBox)page.FindControl("TBBar");

        // Ptype must be non-null here, which CheckOrderBody guarantees when CommandAdd_Click calls
        // this.
        PType htype = Ptype;
        dr["PTypeId"] = htype.TypeId;
        dr["UserCode"] = htype.UserCode;
        dr["FullName"] = htype.FullName;
        
        dr["jobNumber"] = htype.Batchnumber;
        dr["batchs"] = htype.Batchs;
        dr["CostPrice"] = htype.CostPrice;
        dr["Prodate"] = htype.Prodate;

        decimal price = new decimal(0);
        if (decimal.TryParse(tbPrice.Text, out price))
        {
            price = DataFormat.HHPrice(price);
        }
        dr["recPrice"] = price.ToString();
        dr["No"] = this.drno;
        dr["unitCode"] = this.UnitCode;

        decimal qty = new decimal(0);
        // Two-unit users supply quantity from txtNum and unit from lblTwoUnits; others use TBQty
        // and lblOneUnit. On save, the row's unit text is compared with unit1, unit2 and unit3 to
        // choose IsUnitTow.
        if (App.LoginUser.HasTwoUnits)
        {
            if (decimal.TryParse(txtNum.Text, out qty))
            {
                qty = DataFormat.HHQty(qty);
            }
            dr["unit"] = (this.lblTwoUnits.Text);
        }
        else
        {
            if (decimal.TryParse(tbQty.Text, out qty))
            {
                qty = DataFormat.HHQty(qty);
            }
            dr["unit"] = (this.lblOneUnit.Text);
        }
        dr["unit1"] = htype.Unit1;
        dr["unit2"] = htype.Unit2;
        dr["unit3"] = htype.Unit3;
        dr["UnitRate1"] = htype.UnitRate1;
        dr["UnitRate2"] = htype.UnitRate2;
        dr["Qty"] = qty.ToString();

        decimal Dis = new decimal(1);
        if (decimal.TryParse(tbDiscount.Text, out Dis))
        {
            Dis = DataFormat.HHDiscount(Dis);
        }
        dr["Discount"] = Dis.ToString();
        dr["EntryCode"] = tbBar.Text;

        // Total is qty × price × discount, for example 3 × 10 × 0.8 = 24. CostTotal is cost price
        // × qty without the discount, for example 6 × 3 = 18. CommandConfirm_Click reads Total for
        // the bill total, so no jsTotal column is written here.
        dr["Total"] = DataFormat.HHTotal(qty * price * Dis);
        dr["CostTotal"] = DataFormat.HHTotal(htype.CostPrice * qty);

        return dr;
    }

    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {
        // The body is cleared first, so choosing the totals row (the last item) leaves an empty
        // body. SelectedIndex is then used directly as the OrderList row index.
        ClearPtype();

        int iIndex = this.PtypeLists.SelectedIndex;

        if (iIndex == this.PtypeLists.Items.Count - 1)
        {
            return;
        }

        this.TBBar.Text = this.OrderList.Rows[iIndex]["EntryCode"].ToString();
        this.TBPtype.Text = this.OrderList.Rows[iIndex]["FullName"].ToString();
        this.TBPrice.Text = this.OrderList.Rows[iIndex]["recPrice"].ToString();
        this.TBQty.Text = this.OrderList.Rows[iIndex]["Qty"].ToString();
        this.TBDiscount.Text = this.OrderList.Rows[iIndex]["Discount"].ToString();
        this.TBTotal.Text = this.OrderList.Rows[iIndex]["Total"].ToString();
        this.lblOneUnit.Text = this.OrderList.Rows[iIndex]["unit"].ToString();
        // drno keeps the row's No, and the next GetDetails writes that same No into its new row.
        this.drno = this.OrderList.Rows[iIndex]["no"].ToString();
        int unitCode = 1;
        int.TryParse(this.OrderList.Rows[iIndex]["UnitCode"].ToString(), out unitCode);
        this.UnitCode = unitCode;
        // Two-unit users also get the row's unit and quantity in lblTwoUnits and txtNum, the
        // fields GetDetails reads for them.
        if (App.LoginUser.HasTwoUnits)
        {
            this.lblTwoUnits.Text = this.OrderList.Rows[iIndex]["unit"].ToString();
            this.txtNum.Text = this.OrderList.Rows[iIndex]["Qty"].ToString();
        }

        string DicName = "";
        // Ptype is reloaded by full name from the product base data. The row's cost price, batch
        // number, batch count and production date then overwrite those fields.
        this.Ptype = (PType)BaseConvert.GetBaseByName(this.OrderList.Rows[iIndex]["FullName"].ToString(), BaseType.Product, App.GetConStr(), ref DicName);

        decimal costPrice = new decimal(0);
        decimal.TryParse(this.OrderList.Rows[iIndex]["CostPrice"].ToString(), out costPrice);
        this.Ptype.CostPrice = costPrice;
        this.Ptype.Batchnumber = this.OrderList.Rows[iIndex]["jobNumber"].ToString();
        int batchs = 0;
        int.TryParse(this.OrderList.Rows[iIndex]["batchs"].ToString(), out batchs);
        this.Ptype.Batchs = batchs;
        this.Ptype.Prodate = this.OrderList.Rows[iIndex]["prodate"].ToString();
    }

    protected void CommandDel_Click(object sender, EventArgs e)
    {
        // Which row goes is decided by MobileTable.DataTableDelRow. The list is rebound to
        // OrderList itself, and the body is cleared.
        MobileTable.DataTableDelRow(OrderList);
        this.PtypeLists.DataSource = OrderList;
        this.PtypeLists.DataBind();
        ClearPtype();
    }

    protected void CommandClear_Click(object sender, EventArgs e)
    {
        ClearPtype();
    }

    /// <summary>
    /// 单据保存操作
    /// </summary>
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        // Checks run in this order: head, Validates.IsValidBill, then at least one goods line.
        // Fewer than 2 list items means only the totals row is present.
        if (!this.CheckOrderHead)
        {
            return;
        }

        bool s = Validates.IsValidBill();
        if (s)
        {
            return;
        }


        if (PtypeLists.Items.Count < 2)
        {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }

        // Both dates must be parseable text; Convert.ToDateTime throws on anything else, for
        // instance an empty arrival date, and nothing here catches it.
        DateTime billdatetime = Convert.ToDateTime(TBDate.Text);
        string billdate = billdatetime.ToString("yyyy-MM-dd");
        string reachdate = Convert.ToDateTime(TBArriveDate.Text).ToString("yyyy-MM-dd");

        Bill bill = new Bill();
        string billName = "销售订单";

        string tipMessage = "";
        // A code already used for this bill type is replaced by a generated one. The note is shown
        // only after the save succeeds.
        bool isBillCodeUsed = PageCommon.BillCodeHelper.IsBillCodeAlreadyUsed(billName, TBCode.Text);
        if (isBillCodeUsed)
        {
            string newNaid = PageCommon.BillCodeHelper.HH_CreateOrder_BillCode();
            bill.BillCode = newNaid;
            tipMessage = string.Format("单据编号{0}已存在，系统自动修改为{1}", TBCode.Text, newNaid);
        }
        else
        {
            bill.BillCode = TBCode.Text;
        }
        bill.BillName = billName;
        bill.BtypeId = this.Btype.TypeId;
        bill.CheckE = App.LoginUser.TypeId;
        bill.EtypeId = this.Etype.TypeId;
        bill.KtypeId = this.Ktype.TypeId;
        bill.Explain = TBComment.Text;
        bill.ReachDate = reachdate;

        bill.BillDate = billdate;
        // Bill totals come from the last OrderList row's Total and Qty, not from summing the
        // lines.
        bill.TotalMoney = Convert.ToDecimal(this.OrderList.Rows[this.OrderList.Rows.Count - 1]["Total"]);
        bill.TotalQty = Convert.ToDecimal(this.OrderList.Rows[this.OrderList.Rows.Count - 1]["Qty"]);

        // There is one body per goods line, excluding the totals row. With 2 goods Count is 3, so
        // the array and the loop cover indexes 0 and 1.
        BillBody[] bodyDetail = new BillBody[this.OrderList.Rows.Count - 1];

        for (int i = 0; i < this.OrderList.Rows.Count - 1; i++)
        {
            bodyDetail[i] = new BillBody();
            bodyDetail[i].BillNumberID = bill.BillNumberId;
            bodyDetail[i].ChvPTypeID = this.OrderList.Rows[i]["PTypeId"].ToString();
            bodyDetail[i].Comment = "";
            bodyDetail[i].Discount = Convert.ToDecimal(this.OrderList.Rows[i]["Discount"]);
            bodyDetail[i].Price = Convert.ToDecimal(this.OrderList.Rows[i]["recPrice"]);
            bodyDetail[i].Qty = Convert.ToDecimal(this.OrderList.Rows[i]["Qty"]);
            bodyDetail[i].ReachQty = new decimal(0);
            bodyDetail[i].Total = Convert.ToDecimal(this.OrderList.Rows[i]["Total"]);

            bodyDetail[i].Batchs = Convert.ToInt32(this.OrderList.Rows[i]["batchs"]);
            bodyDetail[i].Batchnumber = this.OrderList.Rows[i]["jobNumber"].ToString();
            bodyDetail[i].CostPrice = Convert.ToDecimal(this.OrderList.Rows[i]["CostPrice"].ToString());
            bodyDetail[i].CostTotal = Convert.ToDecimal(this.OrderList.Rows[i]["CostTotal"].ToString());
            bodyDetail[i].Prodate = this.OrderList.Rows[i]["Prodate"].ToString();

            // Each flag is true when that unit name, trimmed, equals the line's chosen unit text.
            bool isUnit1 = this.OrderList.Rows[i]["unit1"].ToString().Trim() == this.OrderList.Rows[i]["unit"].ToString().Trim();
            bool isUnit2 = this.OrderList.Rows[i]["unit2"].ToString().Trim() == this.OrderList.Rows[i]["unit"].ToString().Trim();
            bool isUnit3 = this.OrderList.Rows[i]["unit3"].ToString().Trim() == this.OrderList.Rows[i]["unit"].ToString().Trim();

            // For two-unit users, IsUnitTow starts at 1, becomes 2 if unit2 matches, and becomes 3
            // if unit3 matches, with the last match winning. It falls back to 1 only when all
            // three match. For example, unit1 "pcs", unit2 "box", unit3 "" and a line in "box"
            // give 2. If unit2 and unit3 are both empty and the line unit is empty, the result is
            // 3 unless unit1 is empty too.
            if (App.LoginUser.HasTwoUnits)
            {
                int iUnit = 1;
                if (isUnit2)
                {
                    iUnit = 2;
                }
                if (isUnit3)
                {
                    iUnit = 3;
                }
                if (isUnit1 == true)
                {
                    if (isUnit2 == true)
                    {
                        if (isUnit3 == true)
                        {
                            iUnit = 1;
                        }
                    }
                }

                bodyDetail[i].IsUnitTow = iUnit;
            }
            else
            {
                // Users without two units always save IsUnitTow as 1.
                bodyDetail[i].IsUnitTow = 1;
            }


            // Rates are copied only when the column text is non-empty; otherwise the BillBody
            // keeps its own value.
            if (!string.IsNullOrEmpty(this.OrderList.Rows[i]["UnitRate1"].ToString()))
            {
                bodyDetail[i].UnitRate1 = Convert.ToDecimal(this.OrderList.Rows[i]["UnitRate1"]);
            }
            if (!string.IsNullOrEmpty(this.OrderList.Rows[i]["UnitRate2"].ToString()))
            {
                bodyDetail[i].UnitRate2 = Convert.ToDecimal(this.OrderList.Rows[i]["UnitRate2"]);
            }
        }


        // On failure only a message is shown, and OrderList and the head stay as entered.
        bool result = BLLByHH2008.SaveOrder(bill, bodyDetail);
        if (!result)
        {
            Common.MessageBox("表体保存失败！");
            return;
        }


        if (!string.IsNullOrEmpty(tipMessage))
        {
            Common.MessageBox(tipMessage);
        }

        // After the success message and redirect, the session is cleared and
        // Common.AddTrialBillNum is called.
        Common.ShowAndRedirect("保存成功！", "../Main.aspx");
        Common.ClearSession(Session);
        Common.AddTrialBillNum();
    }

    private string ValidateDate(string date, string message)
    {
        // Text shorter than 8 characters is rejected before parsing. Otherwise it is parsed with
        // Convert.ToDateTime and returned as yyyy-MM-dd. Any parse error is rethrown as an
        // Exception carrying the caller's message.
        if (date.Length < 8)
        {
            throw new Exception(message);
        }

        try
        {
            date = Convert.ToDateTime(date).ToString("yyyy-MM-dd");
        }
        catch
        {
            throw new Exception(message);
        }
        return date;
    }

    /// <summary>
    /// 清空单据操作
    /// </summary>
    protected void ClearBill()
    {
        // After Clear, MobileTable.AddTotalInfo restores the totals row that the save and
        // DisplayPtype expect as the last row. A new bill code is then requested for this bill
        // type.
        OrderList.Clear();
        MobileTable.AddTotalInfo(this.OrderList, null, false, 0);
        PtypeLists.DataBind();
        TBBtype.Text = "";
        TBComment.Text = "";
        TBCode.Text = this.HH_GetNewTBCode("销售订单");
    }

    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    /// <summary>
    /// 清空商品条码
    /// </summary>
    private void ClearPtype()
    {
        // After the generic clear of FormBody, the body fields and both unit labels are emptied
        // again by name. drno, Ptype and the choose-by-control flags are also reset, while
        // UnitCode keeps its value.
        Common.CtrContextClear(FormBody.Controls);

        this.TBBar.Text = string.Empty;
        this.TBPtype.Text = string.Empty;
        this.TBPrice.Text = string.Empty;
        this.TBQty.Text = string.Empty;
        this.TBDiscount.Text = string.Empty;
        this.TBTotal.Text = string.Empty;
        this.txtNum.Text = string.Empty;
        this.lblOneUnit.Text = string.Empty;
        this.lblTwoUnits.Text = string.Empty;
        this.drno = string.Empty;
        this.Ptype = null;
        this.ChooseCommodityByControl = false;
        this.CommodityNameByControl = null;
    }

    private void SetPriceTrack(string ptypeid, string btypeid, int ucode)
    {
        // Acts only when HiddenVariables has no "vip" entry. A nonzero tracked sale price replaces
        // TBPrice, formatted by NumberUtils.toRoundTrz with 4. A zero result leaves the field as
        // it is.
        if (HiddenVariables["vip"] == null)
        {
            decimal price = BLLByHH2008.GetPriceTrackBySale(btypeid, ptypeid, ucode);
            if (price != 0)
            {
                this.TBPrice.Text = NumberUtils.toRoundTrz(price, 4);
            }
        }
    }
    
    private void SaleDiscount(string ptypeid, string btypeid)
    {
        // Acts only without a "vip" entry. A nonzero sale discount for this Btype and goods
        // replaces TBDiscount through NumberUtils.toRoundTrz with 4; zero leaves it unchanged.
        if (HiddenVariables["vip"] == null)
        {
            decimal disc = BLLByHH2008.GetSalediscount(btypeid, ptypeid);
            if (disc != 0)
            {
                this.TBDiscount.Text = NumberUtils.toRoundTrz(disc, 4);
            }
        }
    }

    private void SaleDiscount(string ptypeid, string btypeid, int ucode)
    {
        // Same as the two-argument overload, but the discount lookup also receives the unit code.
        if (HiddenVariables["vip"] == null)
        {
            decimal disc = BLLByHH2008.GetSalediscount(btypeid, ptypeid, ucode);
            if (disc != 0)
            {
                this.TBDiscount.Text = NumberUtils.toRoundTrz(disc, 4);
            }
        }
    }

    /// <summary>
    /// Opens the quantity helper for the chosen goods with the current UnitCode and the txtNum
    /// value (0 when unparseable). Without a Ptype it does nothing. The helper answers through
    /// HelpWriteUnitControl1_GetCurrentQty_Click or HelpWriteUnitControl1_Back_Click.
    /// </summary>
    protected void CmdNum_Click(object sender, EventArgs e)
    {
        if (this.Ptype == null)
        {
            return;
        }

        decimal qty = new decimal(0);
        decimal.TryParse(this.txtNum.Text, out qty);
        this.HelpWriteUnitControl1.InitialData(this.Ptype.TypeId, this.UnitCode, qty);
        this.ActiveForm = this.MultiNums;
    }

    #region 辅助方法 获取（更新）主要属性
    /// <summary>
    /// Builds a fresh PType from a DataTable (row 0), an ObjectListSelectEventArgs item, or a
    /// DataRow, reading the same column names in each case. A rate is 0 when Common.HasValue
    /// rejects its text, and decimal.Parse throws on non-numeric text. Batch and cost fields are
    /// not set here. Any other argument type still replaces Ptype with an empty PType.
    /// </summary>
    public void SetPtype(object obj)
    {
        PType htype = new PType();
        if (obj is DataTable)
        {
            DataTable dtPtype = (DataTable)obj;
            htype.FullName = dtPtype.Rows[0]["pFullName"].ToString();
            htype.TypeId = dtPtype.Rows[0]["ptypeid"].ToString();
            htype.Unit1 = dtPtype.Rows[0]["unit1"].ToString();
            htype.Unit2 = dtPtype.Rows[0]["unit2"].ToString();
            htype.Unit3 = dtPtype.Rows[0]["unit3"].ToString();
            decimal UnitRate1 = new decimal(0);
            if (Common.HasValue(dtPtype.Rows[0]["UnitRate1"].ToString()))
            {
                UnitRate1 = decimal.Parse(dtPtype.Rows[0]["UnitRate1"].ToString());
            }
            htype.UnitRate1 = UnitRate1;
            decimal UnitRate2 = new decimal(0);
            if (Common.HasValue(dtPtype.Rows[0]["UnitRate2"].ToString()))
            {
                UnitRate2 = decimal.Parse(dtPtype.Rows[0]["UnitRate2"].ToString());
            }
            htype.UnitRate2 = UnitRate2;
            htype.UserCode = dtPtype.Rows[0]["pUserCode"].ToString();
        }
        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs objSelArgs = (ObjectListSelectEventArgs)obj;
            htype.FullName = objSelArgs.ListItem["pFullName"].ToString(); 
            htype.TypeId = objSelArgs.ListItem["ptypeid"].ToString();       
            htype.Unit1 = objSelArgs.ListItem["unit1"].ToString(); 
            htype.Unit2 = objSelArgs.ListItem["unit2"].ToString(); 
            htype.Unit3 = objSelArgs.ListItem["unit3"].ToString();
            decimal UnitRate1 = new decimal(0);
            if (Common.HasValue(objSelArgs.ListItem["UnitRate1"].ToString()))
            {
                UnitRate1 = decimal.Parse(objSelArgs.ListItem["UnitRate1"].ToString());
            }
            htype.UnitRate1 = UnitRate1;
            decimal UnitRate2 = new decimal(0);
            if (Common.HasValue(objSelArgs.ListItem["UnitRate2"].ToString()))
            {
                UnitRate2 = decimal.Parse(objSelArgs.ListItem["UnitRate2"].ToString());
            }
            htype.UnitRate2 = UnitRate2;
            htype.UserCode = objSelArgs.ListItem["pUserCode"].ToString(); 
        }
        if (obj is DataRow)
        {
            DataRow objRow = (DataRow)obj;
            htype.FullName = objRow["pFullName"].ToString();
            htype.TypeId = objRow["ptypeid"].ToString();
            htype.Unit1 = objRow["unit1"].ToString();
            htype.Unit2 = objRow["unit2"].ToString();
            htype.Unit3 = objRow["unit3"].ToString();
            decimal UnitRate1 = new decimal(0);
            if (Common.HasValue(objRow["UnitRate1"].ToString()))
            {
                UnitRate1 = decimal.Parse(objRow["UnitRate1"].ToString());
            }
            htype.UnitRate1 = UnitRate1;
            decimal UnitRate2 = new decimal(0);
            if (Common.HasValue(objRow["UnitRate2"].ToString()))
            {
                UnitRate2 = decimal.Parse(objRow["UnitRate2"].ToString());
            }
            htype.UnitRate2 = UnitRate2;
            htype.UserCode = objRow["pUserCode"].ToString();
        }
        this.Ptype = htype;
    }
    #endregion

    /// <summary>
    /// The filter uses the TypeId of the user stored in Session["CurUser"]. No rows shows a
    /// message, one row builds Etype directly from its columns, and more rows open FormE.
    /// </summary>
    protected void CommandE_Click(object sender, EventArgs e)
    {
        string DName = "";
        BaseType bType = BaseType.Employee;
        string bFullname = this.TBE.Text.Trim();

        CurrentDataTable = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, bType, bFullname, ((Model.User)this.Session["CurUser"]).TypeId, ref DName);

        DataFormat.LiteDt(CurrentDataTable);
        this.EList.DataSource = CurrentDataTable;
        this.EList.DataBind();

        if (CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无数据!");
            return;
        }
        if (CurrentDataTable.Rows.Count == 1)
        {
            this.TBE.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            EType Etype = new EType();
            Etype.FullName = CurrentDataTable.Rows[0]["FullName"].ToString();
            Etype.TypeId = CurrentDataTable.Rows[0]["TypeId"].ToString();
            Etype.UserCode = CurrentDataTable.Rows[0]["UserCode"].ToString();
            this.Etype = Etype;
        }
        else
        {
            this.ActiveForm = FormE;
        }
    }

    /// <summary>
    /// Follows the same pattern as CommandE_Click for Btype. The BType built here gets only TypeId,
    /// FullName and UserCode.
    /// </summary>
    protected void CommandBtype_Click(object sender, EventArgs e)
    {
        string DName = "";
        BaseType bType = BaseType.BType;
        string bFullname = this.TBBtype.Text.Trim();

        CurrentDataTable = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, bType, bFullname, ((Model.User)this.Session["CurUser"]).TypeId, ref DName);

        DataFormat.LiteDt(CurrentDataTable);
        this.BtypeList.DataSource = CurrentDataTable;
        this.BtypeList.DataBind();

        if (CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无数据!");
            return;
        }
        if (CurrentDataTable.Rows.Count == 1)
        {
            this.TBBtype.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            BType stype = new BType();
            stype.TypeId = CurrentDataTable.Rows[0]["TypeId"].ToString();
            stype.FullName = CurrentDataTable.Rows[0]["FullName"].ToString();
            stype.UserCode = CurrentDataTable.Rows[0]["UserCode"].ToString();
            this.Btype = stype;
        }
        else
        {
            this.ActiveForm = FormBtype;
        }
    }

    /// <summary>
    /// Follows the same pattern as CommandE_Click for Ktype, which the goods lookups and the batch
    /// control need.
    /// </summary>
    protected void CommandK_Click(object sender, EventArgs e)
    {
        string DName = "";
        BaseType bType = BaseType.KType;
        string bFullname = this.TBStock.Text.Trim();

        CurrentDataTable = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, bType, bFullname, ((Model.User)this.Session["CurUser"]).TypeId, ref DName);

        DataFormat.LiteDt(CurrentDataTable);
        this.StockList.DataSource = CurrentDataTable;
        this.StockList.DataBind();

        if (CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无数据!");
            return;
        }
        if (CurrentDataTable.Rows.Count == 1)
        {
            this.TBStock.Text = CurrentDataTable.Rows[0]["FullName"].ToString();
            KType stype = new KType();
            stype.FullName = CurrentDataTable.Rows[0]["FullName"].ToString();
            stype.TypeId = CurrentDataTable.Rows[0]["TypeId"].ToString();
            stype.UserCode = CurrentDataTable.Rows[0]["UserCode"].ToString();
            this.Ktype = stype;
        }
        else
        {
            this.ActiveForm = FormStock;
        }
    }

    /// <summary>
    /// Performs the same goods lookup as CommandEntryCode_Click but with trimmed name and bar code
    /// text. A single match runs the same fill, price load and COSTMODE "3" batch step, then sets
    /// UnitCode to 1.
    /// </summary>
    protected void CommandP_Click(object sender, EventArgs e)
    {
        if (!CheckOrderHead)
        {
            return;
        }

        this.TBPtype.Text.Trim();
        string pFullName = this.TBPtype.Text.Trim();
        string entryCode = this.TBBar.Text.Trim();
        this.CurrentDataTable = BLLByHH2008.GetHHPtypeBy8(pFullName, entryCode, this.Ktype.TypeId);
        DataFormat.LiteDt(this.CurrentDataTable);
        this.PtypeList.DataSource = this.CurrentDataTable;
        this.PtypeList.DataBind();
        if (this.CurrentDataTable.Rows.Count == 0)
        {
            Common.MessageBox("无数据!");
            return;
        }
        if (this.CurrentDataTable.Rows.Count == 1)
        {
            
            this.TBBar.Text = this.CurrentDataTable.Rows[0]["barCode"].ToString();
            this.TBPtype.Text = this.CurrentDataTable.Rows[0]["pFullName"].ToString();
            this.lblOneUnit.Text = this.CurrentDataTable.Rows[0]["unit1"].ToString();
            this.lblTwoUnits.Text = this.CurrentDataTable.Rows[0]["unit1"].ToString();
            string pTypeId = this.CurrentDataTable.Rows[0]["ptypeid"].ToString();
            string bTypeId = this.Btype.TypeId;
            this.SetPtype(this.CurrentDataTable);

            this.GetPtypePriceAndDiscount();

            if (this.CurrentDataTable.Rows[0]["costmode"].ToString() == "3")
            {
                this.HHBatchControl.InitialBatch(this.CurrentDataTable.Rows[0]["ptypeid"].ToString(), this.CurrentDataTable.Rows[0]["pfullname"].ToString(), this.Ktype.TypeId, this.Ktype.FullName);
                this.ActiveForm = this.BatchForm;
            }
            this.UnitCode = 1;
            return;            
        }
        else if (this.CurrentDataTable.Rows.Count > 1)
        {
            this.ActiveForm = FormPtype;
        }
    }

    protected void BtypeList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // Field 3 of the item is shown in TBBtype. A new BType is built from the item's TypeId,
        // FullName and UserCode, with no reload from base data.
        this.TBBtype.Text = e.ListItem[3];
        BType stype = new BType();
        stype.TypeId = e.ListItem["TypeId"].ToString();
        stype.FullName = e.ListItem["FullName"].ToString();
        stype.UserCode = e.ListItem["UserCode"].ToString();
        this.Btype = stype;
        this.ActiveForm = this.FormHead;
    }

    protected void PtypeList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // Fills the body and both unit labels from the chosen item, rebuilds Ptype through
        // SetPtype(e), and stores the goods id in ViewState.
        this.TBBar.Text = e.ListItem["barcode"];
        this.TBPtype.Text = e.ListItem["pFullName"];
        this.lblOneUnit.Text = e.ListItem["unit1"].ToString();
        this.lblTwoUnits.Text = e.ListItem["unit1"].ToString();
        this.SetPtype(e);

        this.ViewState["TypeId"] = e.ListItem["ptypeId"].ToString();
        // UnitCode is reset to 1 before GetPtypePriceAndDiscount, whose lookup does not take it.
        this.UnitCode = 1;

        this.GetPtypePriceAndDiscount();

        // COSTMODE "3" goods go to the batch form. Any other goods get an empty batch number and
        // zero batch count, then return to FormBody.
        if (e.ListItem["costmode"] == "3")
        {
            this.HHBatchControl.InitialBatch(e.ListItem["ptypeid"].ToString(), e.ListItem["pfullname"].ToString(), this.Ktype.TypeId, this.Ktype.FullName);
            this.ActiveForm = this.BatchForm;
        }
        else
        {
            this.Ptype.Batchnumber = "";
            this.Ptype.Batchs = 0;
            this.ActiveForm = this.FormBody;
        }
    }

    protected void StockList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // Field 3 of the item is shown in TBStock. Ktype is built from the item's columns and used
        // by later goods lookups and the batch control.
        this.TBStock.Text = e.ListItem[3];
        KType stype = new KType();
        stype.FullName = e.ListItem["FullName"].ToString();
        stype.TypeId = e.ListItem["TypeId"].ToString();
        stype.UserCode = e.ListItem["UserCode"].ToString();
        this.Ktype = stype;
        this.ActiveForm = this.FormHead;
    }

    protected void EList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // Field 3 of the item is shown in TBE, and Etype is built from the item's TypeId, UserCode
        // and FullName.
        this.TBE.Text = e.ListItem[3];
        EType stype = new EType();
        stype.TypeId = e.ListItem["TypeId"].ToString();
        stype.UserCode = e.ListItem["UserCode"].ToString();
        stype.FullName = e.ListItem["FullName"].ToString();
        this.Etype = stype;
        this.ActiveForm = this.FormHead;
    }

    protected void cmdPrice_Click(object sender, EventArgs e)
    {
        // Needs a goods name first, and opens the multi-unit form only when both Ptype and Btype
        // are set. The control answers through MultiUnitsControl1_Config_Click or
        // MultiUnitsControl1_Back_Click.
        if (string.IsNullOrEmpty(TBPtype.Text))
        {
            Common.MessageBox("请先选择商品，再进行单位切换！");
            return;
        }
        if (Ptype != null && Btype != null)
        {
            this.MultiUnitsControl1.InitialUnit(this.Ptype.TypeId, OrderType, this.Btype.TypeId, this.UnitCode);
            this.ActiveForm = this.MultiUnits;
        }
    }

    #region 其它方法

    private void GetPtypePriceAndDiscount()
    {
        // Both Ptype and Btype must be set. When the returned table has entries, "price" goes
        // through HHPrice and "discount" through HHDiscount into the body. An empty table leaves
        // both fields unchanged.
        Hashtable info = BLL.BLL_ProductHH.GetPriceAndDiscount(this.Ptype.TypeId, OrderType, this.Btype.TypeId);
        if (info.Count > 0)
        {
            decimal Price = new decimal(0);
            decimal.TryParse(info["price"].ToString(), out Price);
            this.TBPrice.Text = DataFormat.HHPrice(Price).ToString();

            decimal Discount = 1;
            decimal.TryParse(info["discount"].ToString(), out Discount);
            this.TBDiscount.Text = DataFormat.HHDiscount(Discount).ToString();
        }
    }
    #endregion
}
