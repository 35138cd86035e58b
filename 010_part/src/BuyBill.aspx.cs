/*
 * Runs a mobile web page for entering a purchase stock-in bill, spread over several forms on one
 * page, with only the form set as ActiveForm shown at a time. The head form collects bill code,
 * dates, handler, partner unit and warehouse; each picker button runs a search on a user control
 * and switches to that control's form, and the control's selection event copies the chosen item
 * back and returns to the head. The body form builds goods lines into the inherited OrderList
 * table, whose last row holds the totals, and binds it to PtypeLists. Head fields must pass
 * CheckOrderHead before goods can be searched, since the goods search and price lookup read the
 * chosen partner and warehouse. Confirm turns OrderList into a Bill plus a BillBody array and
 * saves them through BllByV3.BuyOrder.
 */
using AppCodeCommon;
using MobileClassLibrary;
using Model;
using PageCommon;
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.MobileControls;

public class MobileWeb_Buy_BuyBill : GoodsBill, System.Web.SessionState.IRequiresSessionState
{
	private const string OrderType = "11";
	private const int digits = 2;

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
	protected System.Web.UI.MobileControls.Command CommandEtype;
	protected System.Web.UI.MobileControls.Label Label3;
	protected System.Web.UI.MobileControls.TextBox TBBtype;
	protected System.Web.UI.MobileControls.Command CommandBtype;
	protected System.Web.UI.MobileControls.Label Labeldate;
	protected System.Web.UI.MobileControls.Label TBArriveDate;
	protected System.Web.UI.MobileControls.Command CommandArrive;
	protected System.Web.UI.MobileControls.Label Label7;
	protected System.Web.UI.MobileControls.TextBox TBStock;
	protected System.Web.UI.MobileControls.Command CommandK;
	protected System.Web.UI.MobileControls.Label Label9;
	protected System.Web.UI.MobileControls.TextBox TBComment;
	protected System.Web.UI.MobileControls.Command Command4;
	protected System.Web.UI.MobileControls.Label LabelDiscount;
	protected System.Web.UI.MobileControls.Panel Panel1;
	protected System.Web.UI.MobileControls.Form FormHead;
	protected WebControls_MultiUnitsControlV3 MultiUnitsCtr;
	protected System.Web.UI.MobileControls.Form FormMultiUnits;
	protected System.Web.UI.MobileControls.Calendar Calendar2;
	protected System.Web.UI.MobileControls.Form FormArrDate;
	protected WebControls_BtypeControl BtypeControl;
	protected System.Web.UI.MobileControls.Form FormBtype;
	protected System.Web.UI.MobileControls.Form FormTemple;
	protected WebUserControl2 PtypeControl;
	protected System.Web.UI.MobileControls.Form FormPtype;
	protected WebControls_StypeControl StypeControl;
	protected System.Web.UI.MobileControls.Form FormStock;
	protected WebControls_WebUserControl EtypeControl1;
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
	protected System.Web.UI.MobileControls.Label TBTotal;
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

    /// <summary>
    /// Each PageChecker call throws with a message on failure, so the first bad field is shown in a
    /// message box and the property yields false. Handler, partner and warehouse are each checked
    /// twice: the object set by a picker, then the text box, because the text box can be edited
    /// apart from the object.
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
				PageChecker.CheckNull(Ktype, "入货仓库");
				PageChecker.CheckTextCtrEmpty(TBStock, "入货仓库");
				return true;
			}
			catch (Exception e)
			{
				Common.MessageBox(e.Message);
				return false;
			}
		}
	}

	/// <summary>
	/// After the per-control checks, it multiplies the parsed quantity, price and discount and
	/// formats the product with "#.##". That format gives an empty string for a product that rounds
	/// to zero, which raises the error. Example: quantity 5 and price 0 give 0, then "", then the
	/// error; quantity 2, price 3, discount 1 give "6" and pass.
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
				decimal num = 0m;
				decimal.TryParse(TBQty.Text, out num);
				decimal num2 = 0m;
				decimal.TryParse(TBPrice.Text, out num2);
				decimal num3 = 0m;
				decimal.TryParse(TBDiscount.Text, out num3);
				PageChecker.ThrowException(string.IsNullOrEmpty((DataFormat.V3Qty(num) * DataFormat.V3Price(num2) * DataFormat.V3Price(num3)).ToString("#.##")), "无效的计算金额!");
				return true;
			}
			catch (Exception e)
			{
				Common.MessageBox(e.Message);
				return false;
			}
		}
	}

	/// <summary>
	/// The picker and multi-unit events are attached on every request, in OnLoad, so the handlers
	/// are in place before postback events are raised later in the page lifecycle. When the user
	/// has no second unit, a line break goes after the unit label.
	/// </summary>
	protected override void OnLoad(EventArgs e)
	{
		base.OnLoad(e);
		if (!App.LoginUser.HasTwoUnits)
		{
			this.lblUnit.BreakAfter = true;
		}
		this.PtypeControl.SelectedPtype_Click += new WebUserControl2.SelectedPtypeHandle(this.PtypeControl_SelectedPtype_Click);
		this.BtypeControl.SelectedBtype_Click += new WebControls_BtypeControl.SelectedBtypeHandle(this.BtypeControl_SelectedBtype_Click);
		this.StypeControl.SelectedStype_Click += new WebControls_StypeControl.SelectedStypeHandle(this.StypeControl_SelectedStype_Click);
		this.EtypeControl1.SelectedEtype_Click += new WebControls_WebUserControl.SelectedEtypeHandle(this.EtypeControl1_SelectedEtype_Click);
		this.MultiUnitsCtr.Config_Click += new WebControls_MultiUnitsControlV3.ConfigHandle(this.MultiUnitsCtr_Config_Click);
		this.MultiUnitsCtr.Back_Click += new WebControls_MultiUnitsControlV3.BackHandle(this.MultiUnitsCtr_Back_Click);
	}

	private void MultiUnitsCtr_Back_Click(object sender, EventArgs e)
	{
		base.ActiveForm = this.FormBody;
	}

	/// <summary>
	/// Takes the price chosen in the multi-unit control, rounded by V3Price, and sets it with the
	/// unit name and unit code on the body form. It then recomputes the line total as price times
	/// quantity times discount, for example 12.5 × 4 × 1 = 50, and returns to the body form.
	/// </summary>
	private void MultiUnitsCtr_Config_Click(object sender, EventArgs e)
	{
		decimal num = DataFormat.V3Price(this.MultiUnitsCtr.CurrentPrice);
		this.TBPrice.Text = num.ToString();
		this.lblUnit.Text = this.MultiUnitsCtr.CurrentUnit;
		base.UnitCode = this.MultiUnitsCtr.CurrentUnitCode;
		decimal num2 = 0m;
		decimal.TryParse(this.TBQty.Text, out num2);
		decimal num3 = 1m;
		decimal.TryParse(this.TBDiscount.Text, out num3);
		this.TBTotal.Text = DataFormat.V3Total(num * num2 * num3).ToString();
		base.ActiveForm = this.FormBody;
	}

	/// <summary>
	/// An empty partner box sends an empty SearchMode and FullName. Text in the box is trimmed and
	/// matched against full name or user code.
	/// </summary>
	protected void CommandBtype_Click(object sender, EventArgs e)
	{
		SearchBtype searchBtype = new SearchBtype();
		searchBtype.SearchType = "Btype";
		searchBtype.Btype = "2";
		searchBtype.OperatorID = App.LoginUser.TypeId;
		searchBtype.Parid = "";
		if (this.TBBtype.Text != "")
		{
			searchBtype.SearchMode = "FullNameOrUserCode";
			searchBtype.FullName = this.TBBtype.Text.Trim();
		}
		else
		{
			searchBtype.FullName = "";
			searchBtype.SearchMode = "";
		}
		this.BtypeControl.ExecuteSearch(searchBtype);
		base.ActiveForm = this.FormBtype;
	}

	/// <summary>
	/// Builds a new BType from the picked row, so the text box and the Btype object agree, which
	/// CheckOrderHead needs.
	/// </summary>
	private void BtypeControl_SelectedBtype_Click(object sender, EventArgs e)
	{
		this.TBBtype.Text = this.BtypeControl.RetBtypeInfo.FullName;
		BType btype = new BType();
		btype.FullName = this.BtypeControl.RetBtypeInfo.FullName;
		btype.TypeId = this.BtypeControl.RetBtypeInfo.TypeID;
		btype.UserCode = this.BtypeControl.RetBtypeInfo.UserCode;
		this.Btype = btype;
        base.ActiveForm = this.FormHead;
    }

    /// <summary>
    /// Works like the partner search, but also passes the bill title from Label16 as BillName.
    /// SearchMode stays empty unless the trimmed box has text.
    /// </summary>
    protected void CommandK_Click(object sender, EventArgs e)
	{
		SearchStype searchStype = new SearchStype();
		searchStype.SearchType = "stock";
		searchStype.Parid = "";
		searchStype.OperatorID = App.LoginUser.TypeId;
		string text = this.TBStock.Text.Trim();
		string searchMode = "";
		searchStype.FullName = text;
		searchStype.BillName = this.Label16.Text.Trim();
		if (text != "")
		{
			searchMode = "FullNameOrUserCode";
		}
		searchStype.SearchMode = searchMode;
		this.StypeControl.ExecuteSearch(searchStype);
		base.ActiveForm = this.FormStock;
	}

	private void StypeControl_SelectedStype_Click(object sender, EventArgs e)
	{
		string fullName = this.StypeControl.RetStypeInfo.FullName;
		this.TBStock.Text = fullName;
		KType ktype = new KType();
		ktype.FullName = this.StypeControl.RetStypeInfo.FullName;
		ktype.TypeId = this.StypeControl.RetStypeInfo.TypeID;
		ktype.UserCode = this.StypeControl.RetStypeInfo.UserCode;
		this.Ktype = ktype;
		base.ActiveForm = this.FormHead;
	}

	/// <summary>
	/// The employee control exposes its pick through RetPtypeInfo. Its name, id and user code
	/// become the Etype used by the head check and by the saved bill.
	/// </summary>
	private void EtypeControl1_SelectedEtype_Click(object sender, EventArgs e)
	{
		string fullName = this.EtypeControl1.RetPtypeInfo.FullName;
		this.TBE.Text = fullName;
		EType etype = new EType();
		etype.FullName = this.EtypeControl1.RetPtypeInfo.FullName;
		etype.TypeId = this.EtypeControl1.RetPtypeInfo.TypeID;
		etype.UserCode = this.EtypeControl1.RetPtypeInfo.UserCode;
		this.Etype = etype;
		base.ActiveForm = this.FormHead;
	}

	protected void CommandDate_Click(object sender, EventArgs e)
	{
		base.ActiveForm = this.FormDate;
	}

	/// <summary>
	/// The date is stored as a short date string in the current culture. CommandConfirm_Click later
	/// reads it back with DateTime.Parse.
	/// </summary>
	protected void Calendar1_SelectionChanged(object sender, EventArgs e)
	{
		this.TBDate.Text = this.Calendar1.SelectedDate.ToShortDateString();
		base.ActiveForm = this.FormHead;
	}

	protected void CommandArrive_Click(object sender, EventArgs e)
	{
		base.ActiveForm = this.FormArrDate;
	}

	protected void Calendar2_SelectionChanged(object sender, EventArgs e)
	{
		this.TBArriveDate.Text = this.Calendar2.SelectedDate.ToShortDateString();
		base.ActiveForm = this.FormHead;
	}

	protected void ActiveFormhead(object sender, EventArgs e)
	{
		base.ActiveForm = this.FormHead;
	}

	protected void ConvertFormbody(object sender, EventArgs e)
	{
		base.ActiveForm = this.FormBody;
		base.HiddenVariables.Contains("vip");
	}

	protected void FormIni(object sender, EventArgs e)
	{
		this.Commandhead.Text = "入库单表头";
		this.Commandbody.Text = "入库单表体";
		this.Commandhead1.Text = "入库单表头";
		this.Commandbody1.Text = "入库单表体";
	}

	/// <summary>
	/// Turns the partner's cost price into a discount relative to the current price: cost 8 with
	/// price 10 gives 0.8. Nothing changes when the cost price is 0, or when the price box is
	/// empty, unparsable or 0, which also avoids dividing by zero.
	/// </summary>
	private void SetPriceTrack(string ptypeid, string btypeid)
	{
		decimal costPrice = BllByV3.GetCostPrice(btypeid, ptypeid);
		if (costPrice != 0m)
		{
			decimal d = 0m;
			decimal.TryParse(this.TBPrice.Text, out d);
			if (d != 0m)
			{
				this.TBDiscount.Text = DataFormat.V3Discount(costPrice / d).ToString();
			}
		}
	}

	/// <summary>
	/// Both head and line must validate before a row is made. After the row is added, PtypeLists is
	/// bound to a copy made from the table's default view, and the line inputs are cleared for the
	/// next goods item.
	/// </summary>
	protected void CommandAdd_Click(object sender, EventArgs e)
	{
		if (!this.CheckOrderHead)
		{
			return;
		}
		if (!this.CheckOrderBody)
		{
			return;
		}
		DataRow details = this.GetDetails();
		MobileTable.DataTableAddRow(base.OrderList, details);
		DataTable dataTable = base.OrderList.DefaultView.ToTable();
		this.PtypeLists.DataSource = dataTable;
		this.PtypeLists.DataBind();
		this.ClearPtype();
	}
	/// <summary>
	/// Builds one OrderList row from the selected Ptype and the body inputs. Price, quantity and
	/// discount are rounded through the V3 helpers, and a quantity or discount that fails to parse
	/// is stored as 0. Total and jsTotal both hold the rounded product: price 10, quantity 3,
	/// discount 0.9 give 27.
	/// </summary>
	public DataRow GetDetails()
	{
		DataRow dataRow = base.OrderList.NewRow();
		dataRow["PTypeId"] = this.Ptype.TypeId;
		dataRow["UserCode"] = this.Ptype.UserCode;
		dataRow["FullName"] = this.Ptype.FullName;
		dataRow["unit"] = this.lblUnit.Text;
		dataRow["unit1"] = this.Ptype.Unit1;
		dataRow["unit2"] = this.Ptype.Unit2;
		dataRow["UnitRate1"] = this.Ptype.UnitRate1;
		dataRow["unitCode"] = this.UnitCode;
		decimal num = 0m;
		decimal.TryParse(this.TBPrice.Text, out num);
		num = DataFormat.V3Price(num);
		dataRow["recPrice"] = num.ToString();
		dataRow["No"] = this.drno;
		decimal num2 = 0m;
		if (decimal.TryParse(this.TBQty.Text, out num2))
		{
			num2 = DataFormat.V3Qty(num2);
		}
		dataRow["Qty"] = num2.ToString();
		decimal num3 = 0m;
		if (decimal.TryParse(this.TBDiscount.Text, out num3))
		{
			num3 = DataFormat.V3Discount(num3);
		}
		dataRow["Discount"] = num3.ToString();
		dataRow["Total"] = DataFormat.V3Total(num * num2 * num3).ToString();
		dataRow["jsTotal"] = DataFormat.V3Total(num * num2 * num3).ToString();
		dataRow["EntryCode"] = this.TBBar.Text;
		return dataRow;
	}

	/// <summary>
	/// Loads a picked line back into the body inputs for editing. The last list item is the totals
	/// row and is ignored. The list index is used directly as the OrderList row index, so both must
	/// keep the same row order.
	/// </summary>
	protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
	{
		string str = "";
		int selectedIndex = this.PtypeLists.SelectedIndex;
		if (selectedIndex == this.PtypeLists.Items.Count - 1)
		{
			return;
		}
		this.TBBar.Text = base.OrderList.Rows[selectedIndex]["EntryCode"].ToString();
		this.TBPtype.Text = base.OrderList.Rows[selectedIndex]["FullName"].ToString();
		this.TBPrice.Text = base.OrderList.Rows[selectedIndex]["recPrice"].ToString();
		this.TBQty.Text = base.OrderList.Rows[selectedIndex]["Qty"].ToString();
		this.TBDiscount.Text = base.OrderList.Rows[selectedIndex]["Discount"].ToString();
		this.TBTotal.Text = base.OrderList.Rows[selectedIndex]["jsTotal"].ToString();
		this.lblUnit.Text = base.OrderList.Rows[selectedIndex]["unit"].ToString();
		this.drno = base.OrderList.Rows[selectedIndex]["no"].ToString();
		int unitCode = 1;
		int.TryParse(base.OrderList.Rows[selectedIndex]["UnitCode"].ToString(), out unitCode);
		this.UnitCode = unitCode;
		// The goods object is looked up again by the stored full name rather than by the stored
		// id.
		this.Ptype = (PType)BaseConvert.GetBaseByName(base.OrderList.Rows[selectedIndex]["FullName"].ToString(), BaseType.PType, App.GetConStr(), ref str);
	}

	/// <summary>
	/// MobileTable.DataTableDelRow chooses which row of OrderList to remove. The list is then
	/// rebound to OrderList itself and the line inputs are cleared.
	/// </summary>
	protected void CommandDel_Click(object sender, EventArgs e)
	{
		MobileTable.DataTableDelRow(base.OrderList);
		this.PtypeLists.DataSource = this.OrderList;
		this.PtypeLists.DataBind();
		this.ClearPtype();
	}

	protected void CommandClear_Click(object sender, EventArgs e)
	{
		this.ClearPtype();
	}

	/// <summary>
	/// Uses the same throw-and-catch pattern as the check properties. The first empty field named
	/// here stops the check with its message.
	/// </summary>
	private bool RequireFieldValid()
	{
		try
		{
			PageChecker.CheckEmptyField(this.TBDate, "录单日期");
			PageChecker.CheckEmptyField(this.TBCode, "单据编号");
			PageChecker.CheckEmptyField(this.TBE, "经手人");
			PageChecker.CheckEmptyField(this.TBBtype, "往来单位");
			PageChecker.CheckEmptyField(this.TBArriveDate, "到货日期");
			PageChecker.CheckEmptyField(this.TBStock, "到货仓库");
			PageChecker.CheckEmptyField(this.TBPtype, "商品");
			PageChecker.CheckEmptyField(this.TBQty, "数量");
			PageChecker.CheckEmptyField(this.TBPrice, "单价");
		}
		catch (Exception e)
		{
			Common.MessageBox(e.Message);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Saving needs a valid head and at least one goods line. It also needs a bill date not before
	/// the period start in ZT.orderDate and a bill code that is not already used, or a generated
	/// replacement code. Only then does it build the bill from OrderList and call BuyOrder.
	/// </summary>
	protected void CommandConfirm_Click(object sender, EventArgs e)
	{
		if (!this.CheckOrderHead)
		{
			return;
		}
		// PtypeLists always has the totals item, so fewer than 2 items means no goods line was
		// added.
		if (this.PtypeLists.Items.Count < 2)
		{
			Common.MessageBox("请至少选择一种商品！");
			return;
		}
		bool flag = Validates.IsValidBill();
		if (flag)
		{
			return;
		}
		if (DateTime.Parse(this.TBDate.Text) < DateTime.Parse(ZT.orderDate))
		{
			string text = string.Format("录单日期小于本期开始日期，不能保存！本期开始时间为{0}", ZT.orderDate);
			Common.MessageBox(text);
			return;
		}
		// The date is normalised by BillOperation.DealWithDate before it is parsed again for
		// BillDate in yyyy-MM-dd form.
		this.TBDate.Text = BillOperation.DealWithDate(this.TBDate.Text);
		Bill bill = new Bill();
		string text2 = "";
		// A code already used for this bill type is replaced by a newly generated one. The
		// replacement notice is kept in text2 and shown only after a successful save.
		bool flag2 = BillCodeHelper.IsBillCodeAlreadyUsed("采购入库单", this.TBCode.Text);
		if (flag2)
		{
			string text3 = BillCodeHelper.V3_CreateBuy_BillCode();
			bill.BillCode = text3;
			text2 = string.Format("单据编号{0}已存在，系统自动修改为{1}", this.TBCode.Text, text3);
		}
		else
		{
			bill.BillCode = this.TBCode.Text;
		}
		bill.BillDate = DateTime.Parse(this.TBDate.Text).ToString("yyyy-MM-dd");
		bill.BillName = "入库单";
		bill.BtypeId = this.Btype.TypeId;
		bill.CheckE = App.LoginUser.TypeId;
		bill.EtypeId = this.Etype.TypeId;
		bill.KtypeId = this.Ktype.TypeId;
		// Bill totals come from the last OrderList row, the totals row, not from summing the
		// lines.
		bill.TotalMoney = Convert.ToDecimal(this.OrderList.Rows[this.OrderList.Rows.Count - 1]["jsTotal"]);
		bill.TotalQty = Convert.ToDecimal(this.OrderList.Rows[this.OrderList.Rows.Count - 1]["Qty"]);
		bill.Explain = this.TBComment.Text;
		bill.VipCode = "";
		bill.VipDisCount = 0m;
		Gp_InsertOrderIndex gp_InsertOrderIndex = new Gp_InsertOrderIndex();
		bill.BillType = gp_InsertOrderIndex.GetBillType("采购入库单");
		// The array has one element fewer than the row count, and the loop stops before the last
		// row, so the totals row never becomes a bill line.
		BillBody[] array = new BillBody[this.OrderList.Rows.Count - 1];
		for (int i = 0; i < this.OrderList.Rows.Count - 1; i++)
		{
			array[i] = new BillBody();
			array[i].BillNumberID = bill.BillNumberId;
			array[i].ChvPTypeID = this.OrderList.Rows[i]["PTypeId"].ToString();
			array[i].Comment = "";
			array[i].Discount = Convert.ToDecimal(this.OrderList.Rows[i]["Discount"]);
			array[i].Flag = 0;
			array[i].Price = Convert.ToDecimal(this.OrderList.Rows[i]["recPrice"]);
			array[i].Qty = Convert.ToDecimal(this.OrderList.Rows[i]["Qty"]);
			array[i].ReachQty = 0m;
			array[i].Total = Convert.ToDecimal(this.OrderList.Rows[i]["Total"]);
			// IsUnitTow is set to 1 only when two-unit mode is on and the line's unit differs from
			// the goods' base unit1. Otherwise it keeps the BillBody default.
			bool flag3 = this.OrderList.Rows[i]["unit1"].ToString().Trim() != this.OrderList.Rows[i]["unit"].ToString().Trim();
			if (App.LoginUser.HasTwoUnits)
			{
				if (flag3)
				{
					array[i].IsUnitTow = (App.LoginUser.HasTwoUnits ? 1 : 0);
				}
			}
			// Unit rates are converted only when the row holds a non-empty value, so an empty rate
			// is left at the BillBody default.
			if (!string.IsNullOrEmpty(this.OrderList.Rows[i]["UnitRate1"].ToString()))
			{
				array[i].UnitRate1 = NumberUtils.toDecimalEOne(this.OrderList.Rows[i]["UnitRate1"]);
			}
			if (!string.IsNullOrEmpty(this.OrderList.Rows[i]["UnitRate2"].ToString()))
			{
				array[i].UnitRate2 = NumberUtils.toDecimalEOne(this.OrderList.Rows[i]["UnitRate2"]);
			}
		}
		int num = BllByV3.BuyOrder(bill, array);
		// -2, -4 and -1 (nothing saved) are the failure codes; any other return value is success.
		if (num == -2)
		{
			Common.MessageBox("录单日期小于本期开始日期，不能保存！");
			return;
		}
		if (num == -4)
		{
			Common.MessageBox("录单日期必须与当前日期一致，请确认后重试！");
			return;
		}
		if (num == -1)
		{
			Common.MessageBox("保存失败！");
			return;
		}
		// On success the notice about a changed bill code appears before the success message. The
		// page then redirects to the main page, clears the session and calls AddTrialBillNum, in
		// that order.
		if (!string.IsNullOrEmpty(text2))
		{
			Common.MessageBox(text2);
		}
		Common.MessageBox("保存成功！");
		Common.Redirect("../Main.aspx");
		Common.ClearSession(this.Session);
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

	protected void ClearBill()
	{
		this.OrderList.Clear();
		MobileTable.AddTotalInfo(this.OrderList, null, false, 0);
		this.PtypeLists.DataBind();
		this.TBBtype.Text = "";
		this.TBComment.Text = "";
		this.TBCode.Text = base.V3_GetNewTBCode("销售单");
	}

	/// <summary>
	/// The registered control is kept in ViewState under "Control". RaisePostBackEvent sets that
	/// entry back to null before the base class raises the event.
	/// </summary>
	public override void RegisterRequiresRaiseEvent(IPostBackEventHandler control)
	{
		this.ViewState["Control"] = control;
		base.RegisterRequiresRaiseEvent(control);
	}

	protected override void RaisePostBackEvent(IPostBackEventHandler sourceControl, string eventArgument)
	{
		this.ViewState["Control"] = null;
		base.RaisePostBackEvent(sourceControl, eventArgument);
	}

	protected void TBBar_TextChanged(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// Switching units needs a chosen goods item, a valid head and a valid price. GetArgs reads
	/// Ptype, Btype and Ktype, so the form opens only when Ptype and Btype are set; Ktype was
	/// already checked by CheckOrderHead. The current price goes to the control as its starting
	/// price.
	/// </summary>
	protected void cmdPriceForm_Click(object sender, EventArgs e)
	{
		if (string.IsNullOrEmpty(this.TBPtype.Text))
		{
			Common.MessageBox("请先选择商品，再进行单位切换！");
			return;
		}
		if (!this.CheckOrderHead)
		{
			return;
		}
		try
		{
			PageChecker.CheckOrderPriceControl(this.TBPrice);
		}
		catch (Exception ex)
		{
			Common.MessageBox(ex.Message);
			return;
		}
		if (this.Ptype != null && this.Btype != null)
		{
			base.ActiveForm = this.FormMultiUnits;
			V3UnitArgs args = this.GetArgs();
			decimal num = 0m;
			decimal.TryParse(this.TBPrice.Text, out num);
			args.Price = num.ToString();
			this.MultiUnitsCtr.InitialUnit(args);
		}
	}

	/// <summary>
	/// Resets every per-line input and state: unit code back to 1, the base unit, along with drno
	/// and Ptype. The next Add then starts a new line.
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
	/// The head is checked first because the goods search is passed the warehouse, partner, date
	/// and handler texts. The typed goods text is searched by full name, and "34" is passed as
	/// given.
	/// </summary>
	protected void CommandP_Click(object sender, EventArgs e)
	{
		if (!this.CheckOrderHead)
		{
			return;
		}
		SearchPtype search = new SearchPtype("34", this.TBStock.Text,"ptype", this.TBBtype.Text, this.TBDate.Text, this.TBE.Text, "", this.TBPtype.Text, App.LoginUser.TypeId);
		search.SearchMode = "fullname";
		//搜索商品
		this.PtypeControl.ExecuteSearch(search);
		base.ActiveForm = this.FormPtype;
	}

	/// <summary>
	/// The selection event's arguments are cast to ObjectListSelectEventArgs, so the control must
	/// raise it with that type or the cast throws. A new pick always starts on base unit1 with unit
	/// code 1. Its price is then looked up for the current Btype.
	/// </summary>
	private void PtypeControl_SelectedPtype_Click(object sender, EventArgs e)
	{
		this.TBBar.Text = this.PtypeControl.RetPtypeInfo.BarCode;
		this.TBPtype.Text = this.PtypeControl.RetPtypeInfo.FullName;
		base.ChooseCommodityByControl = true;
		base.CommodityNameByControl = TBPtype.Text;
        ObjectListSelectEventArgs o = (ObjectListSelectEventArgs) e;
		this.Ptype = this.SetPtypeInfo(o);
		this.lblUnit.Text = o.ListItem["unit1"].ToString();
		this.GetPtypePriceAndDiscount();
		base.UnitCode = 1;
		base.ActiveForm = this.FormBody;
	}

	protected void CommandEtype_Click(object sender, EventArgs e)
	{
		SearchEtype searchEtype = new SearchEtype();
		searchEtype.SearchType = "etype";
		searchEtype.SearchValue = this.TBE.Text;
		searchEtype.OperatorID = App.LoginUser.TypeId;
		this.EtypeControl1.softVertion = App.softVertion;
		this.EtypeControl1.EtypeShow(searchEtype);
		base.ActiveForm = this.FormE;
	}

	/// <summary>
	/// Reads the picked list item's fields into a new PType. decimal.Parse throws if UnitRate1 is
	/// not numeric. UserCode is not filled here.
	/// </summary>
	public PType SetPtypeInfo(ObjectListSelectEventArgs e)
	{
		PType pType = new PType();
		pType.TypeId = e.ListItem["typeid"].ToString();
		pType.FullName = e.ListItem["FullName"].ToString();
		pType.Unit1 = e.ListItem["unit1"].ToString();
		pType.Unit2 = e.ListItem["unit2"].ToString();
		pType.UnitRate1 = decimal.Parse(e.ListItem["UnitRate1"].ToString());
		return pType;
	}

	/// <summary>
	/// Billtype "11" matches the OrderType constant. Unitcode carries the line's current unit, so
	/// the control opens on the unit already in use.
	/// </summary>
	private V3UnitArgs GetArgs()
	{
		V3UnitArgs v3UnitArgs = new V3UnitArgs();
		v3UnitArgs.Ptypeid = this.Ptype.TypeId;
		v3UnitArgs.Btypeid = this.Btype.TypeId;
		v3UnitArgs.Ktypeid = this.Ktype.TypeId;
		v3UnitArgs.Unitcode = this.UnitCode;
		v3UnitArgs.Billtype = "11";
		return v3UnitArgs;
	}

	/// <summary>
	/// Fills the price with the buy price for this partner and goods. With price tracking on, the
	/// discount is derived from the cost price. The total is then recomputed: price 10, quantity 2,
	/// discount 0.9 give 18.
	/// </summary>
	private void GetPtypePriceAndDiscount()
	{
		decimal buyPrice = BllByV3.GetBuyPrice(this.Btype.TypeId, this.Ptype.TypeId);
		this.TBPrice.Text = buyPrice.ToString();
		if (App.LoginUser.HasPriceTrack)
		{
			this.SetPriceTrack(this.Ptype.TypeId, this.Btype.TypeId);
		}
		decimal d = 0m;
		decimal.TryParse(this.TBQty.Text, out d);
		decimal d2 = 1m;
		decimal.TryParse(this.TBDiscount.Text, out d2);
		decimal d3 = DataFormat.V3Price(buyPrice) * DataFormat.V3Qty(d) * DataFormat.V3Discount(d2);
		this.TBTotal.Text = DataFormat.V3Total(d3).ToString();
	}

	/// <summary>
	/// Works the same as the goods search button, but searches by the barcode box text in UserCode
	/// mode.
	/// </summary>
	protected void CmdBar_Click(object sender, EventArgs e)
	{
		if (!this.CheckOrderHead)
		{
			return;
		}
		SearchPtype search = new SearchPtype("34", this.TBStock.Text, "ptype", this.TBBtype.Text, this.TBDate.Text, this.TBE.Text, "", this.TBBar.Text, App.LoginUser.TypeId);
		search.SearchMode = "UserCode";
		this.PtypeControl.ExecuteSearch(search);
		base.ActiveForm = this.FormPtype;
	}
}
