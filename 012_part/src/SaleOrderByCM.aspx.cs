/*
 * Builds and saves a sales order on an ASP.NET mobile page by moving between several forms: a
 * header for dates, employee, customer and stock, a body for entering products, and list forms for
 * picking among several lookup matches. Lookups bind their result to the shared field dt; one
 * match fills the controls at once, and several open a list whose selection is handled in
 * BaseSelEd. Product rows are kept in the shared table ptypeDt, whose last row is a running totals
 * row. The hidden variables "Modify" and "RowNow" decide whether an add appends a row or replaces
 * one. A ViewState map keyed by 1-based row numbers holds unit information for each row.
 * Confirmation reads the header ids from Session, converts rows entered in the second unit to the
 * base unit, computes taxed prices and passes the bill to BLLByCM.SaveOrder.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI.MobileControls;
using MobileClassLibrary;

public partial class MobileWeb_Sale_SaleOrderByCM : CMPage
{
    // 1. For CM
    const int digits = 2; //保留小数位数
    #region Events

    /// <summary>
    /// Runs on every request, postbacks included, after posted values are loaded, so the code box
    /// is overwritten each time and the order is saved under whatever GetOrderID returns on the
    /// confirming postback.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        this.TBCode.Text = this.GetOrderID("SD");
    }

    #region 模拟表头
    /// <summary>
    /// These navigation handlers only switch the active mobile form and change no data.
    /// </summary>
    protected void ActiveFormhead(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormHead;
    }
    #endregion
    #region 模拟表体
    protected void ConvertFormbody(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormBody;
    }
    #endregion

    #region 选择单据日期
    protected void CommandDate_Click(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormDate;
    }
    /// <summary>
    /// 选择日期
    /// </summary>
    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // Stored as a short date string in the current culture; CommandConfirm_Click later passes
        // it through BillOperation.DealWithDate and DateTime.Parse.
        this.TBDate.Text = this.Calendar1.SelectedDate.ToShortDateString();
        this.ActiveForm = this.FormHead;
    }
    #endregion

    #region 选择到货日期
    protected void CommandArrive_Click(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormArrDate;
    }
    /// <summary>
    /// 选择日期
    /// </summary>

    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        // The arrival date stays as text and is passed to ReachDate without being parsed.
        this.TBArriveDate.Text = this.Calendar2.SelectedDate.ToShortDateString();
        this.ActiveForm = this.FormHead;
    }
    #endregion

    #region 选择条码
    protected void TBBar_TextChanged(object sender, EventArgs e)
    {
        // Changing the barcode runs the same lookup as pressing the entry-code button.
        this.CommandEntryCode_Click(sender, e);
    }

    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {
        this.TBBar.Text.Trim();
        // The header must pass CheckInfoBeforeSelP before any product lookup; otherwise the user
        // is sent back to the header form.
        if (!this.CheckInfoBeforeSelP())
        {
            this.ActiveForm = this.FormHead;
            return;
        }
        string pid = this.TBBar.Text.Trim();
        string ptype = this.TBPtype.Text.Trim();

        // Products are searched by both the product text and the barcode, and the result replaces
        // the shared dt.
        dt = BLLByCM.GetPtype(ptype, pid);

        DataFormat.LiteDt(dt);
        this.PtypeList.DataSource = dt;
        this.PtypeList.DataBind();
        if (dt == null || dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        // A single match fills the body controls directly, while several matches open the product
        // list, where BaseSelEd handles the choice.
        if (dt.Rows.Count == 1)
        {
            this.SetCtrValueByPtype(dt);
        }
        else if (dt.Rows.Count > 1)
        {

            this.ActiveForm = this.FormPtype;
        }
    }
    #endregion
    #region 基础信息选择、单选，多选页面
    /// <summary>
    /// The sender's control ID picks which lookup to run and sets baseType, which then decides how
    /// a one-row or many-row result is handled.
    /// </summary>
    protected void SelBase_Click(object sender, EventArgs e)
    {
        BaseType baseType = BaseType.仓库;
        string fid = "";
        string ID = ((Command)sender).ID;
        if (ID != null)
        {
            switch (ID)
            {
                case "CommandE":
                    baseType = BaseType.职员;
                    fid = this.TBE.Text.Trim();
                    // The text already typed in the box is used as the search filter, so an empty
                    // box asks for the unfiltered list.
                    dt = BLLByCM.GetEmployeeTree(fid);
                    DataFormat.LiteDt(dt);
                    this.EList.DataSource = dt;
                    this.EList.DataBind();
                    break;
                case "CommandBtype":
                    {
                        baseType = BaseType.往来单位;
                        fid = this.TBBtype.Text.Trim();

                        dt = BLLByCM.GetBtype(fid);

                        DataFormat.LiteDt(dt);
                        this.BtypeList.DataSource = dt;
                        this.BtypeList.DataBind();
                        break;
                    }
                case "CommandK":
                    {
                        baseType = BaseType.仓库;
                        fid = this.TBStock.Text.Trim();
                        // Unlike the other branches, stock rows are bound without
                        // DataFormat.LiteDt.
                        dt = BLLByCM.GetStock(fid);
                        this.StockList.DataSource = dt;
                        this.StockList.DataBind();
                        break;
                    }
                case "CommandP":
                    {
                        baseType = BaseType.商品;
                        fid = this.TBPtype.Text.Trim();
                        string bar = this.TBBar.Text.Trim();
                        string ptype = this.TBPtype.Text.Trim();
                        // The product branch applies the same header check as
                        // CommandEntryCode_Click before it searches.
                        if (!this.CheckInfoBeforeSelP())
                        {
                            this.ActiveForm = this.FormHead;
                            return;
                        }
                        string TBV = this.TBVip.Text.ToString();
                        dt = BLLByCM.GetPtype(ptype, bar);
                        DataFormat.LiteDt(dt);
                        this.PtypeList.DataSource = dt;
                        this.PtypeList.DataBind();
                        string strField = this.PtypeList.TableFields;
                        break;
                    }
            }
        }
        // With no match the current form stays and a message is shown. With one match the header
        // box is filled and the record is stored for later saving. With several matches the
        // matching list form opens.
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        if (dt.Rows.Count == 1)
        {
            switch (baseType)
            {
                case BaseType.职员:
                    this.TBE.Text = dt.Rows[0]["FullName"].ToString();
                    // CommandConfirm_Click reads the employee id from this Session entry, so the
                    // employee must be chosen before confirming.
                    this.Session.Contents["etype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.职员);
                    return;
                case BaseType.往来单位:
                    this.TBBtype.Text = dt.Rows[0]["FullName"].ToString();
                    this.SetBtypeBySession(dt);
                    return;
                case BaseType.仓库:
                    this.TBStock.Text = dt.Rows[0]["FullName"].ToString();
                    this.SetKtypeBySession(dt);
                    return;
                case BaseType.商品:
                    this.SetCtrValueByPtype(dt);
                    return;
            }
        }
        else if (dt.Rows.Count > 1)
        {
            switch (baseType)
            {
                case BaseType.职员:
                    this.ActiveForm = this.FormE;
                    return;
                case BaseType.往来单位:
                    this.ActiveForm = this.FormBtype;
                    return;
                case BaseType.仓库:
                    this.ActiveForm = this.FormStock;
                    return;
                case BaseType.商品:
                    this.ActiveForm = this.FormPtype;
                    break;
                default:
                    return;
            }
        }
    }

    /// <summary>
    /// Handles a choice from any of the four lookup lists. Column 3 of the selected item is used as
    /// the display text for the employee, customer and stock boxes.
    /// </summary>
    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e)
    {
        string ID = ((ObjectList)sender).ID;
        if (ID != null)
        {
            switch (ID)
            {
                case "EList":
                    this.TBE.Text = e.ListItem[3];
                    this.SetEtypeBySession(e);
                    break;
                case "BtypeList":
                    this.TBBtype.Text = e.ListItem[3];
                    this.SetBtypeBySession(e);
                    break;
                case "StockList":
                    this.TBStock.Text = e.ListItem[3];
                    this.SetKtypeBySession(e);
                    break;
                case "PtypeList":
                    this.SetCtrValueByPtype(e);
                    break;
            }
        }
        // Header lookups return to the header form; a product choice goes to the body form for
        // price and quantity entry.
        if (((ObjectList)sender).ID != "PtypeList")
        {
            this.ActiveForm = this.FormHead;
            return;
        }
        this.ActiveForm = this.FormBody;
    }
    #endregion
    #endregion

    #region 添加到列表
    /// <summary>
    /// When "Modify" is "F" the entry is appended. Otherwise it replaces the row at RowNow, which
    /// DisplayPtype set. Either way AddTotalInfo keeps the totals row in ptypeDt.
    /// </summary>
    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        if (!base.ValidateTableBody())
        {
            return;
        }
        int row = 0;
        DataRow drTemp = this.GetDetails();
        this.PtypeListsXD.DataSource = ptypeDt;
        if (this.HiddenVariables["Modify"].ToString() == "F")
        {
            row = ptypeDt.Rows.Count;
            MobileTable.AddTotalInfo(ptypeDt, drTemp, false, 0);
            this.PtypeListsXD.DataBind();
        }
        else
        {
            row = Convert.ToInt32(this.HiddenVariables["RowNow"]);
            MobileTable.AddTotalInfo(ptypeDt, drTemp, true, row);
            this.PtypeListsXD.DataBind();
            this.HiddenVariables["Modify"] = "F";
        }
        // Kept in ViewState so CommandDel_Click can rebind the list on a later postback.
        ViewState["PtypeList"] = this.PtypeListsXD.DataSource;
        this.ClearPtype();
        // Points RowNow at the last product row, just before the totals row; for example three
        // products plus totals give Count 4 and RowNow "2".
        this.HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
    }
    #endregion

    #region 删除列表
    protected void CommandDel_Click(object sender, EventArgs e)
    {
        // Deletes the row the user last displayed or added, as recorded in RowNow.
        MobileTable.DelRowInfo(ptypeDt, Convert.ToInt32(this.HiddenVariables["RowNow"]));
        if (ViewState["hsTable"] != null)
        {
            Hashtable hsTableOld = (Hashtable)ViewState["hsTable"];
            // The unit map uses 1-based string keys, so the deleted row index plus one is removed.
            // The remaining entries after the deleted row are then moved down by one so the keys
            // follow the new row order.
            hsTableOld.Remove(Convert.ToString(Convert.ToInt32(this.HiddenVariables["RowNow"]) + 1));
            Hashtable hsTableNew = new Hashtable();
            UnitNumByCM temp;
            // Hashtable enumeration order is not the key order, so each key is shifted on its own.
            foreach (DictionaryEntry item in hsTableOld)
            {
                if (hsTableOld.ContainsKey(item.Key.ToString()))
                {
                    temp = (UnitNumByCM)hsTableOld[item.Key.ToString()];
                    int k = Convert.ToInt32(item.Key);
                    // Example: with RowNow "1", key "2" was removed above; keys "3" and "4" become
                    // "2" and "3", and key "1" stays as it is.
                    hsTableNew.Add(Convert.ToString(k > Convert.ToInt32(this.HiddenVariables["RowNow"]) + 1 ? k - 1 : k), temp);
                }
            }
            ViewState["hsTable"] = hsTableNew;
        }
        // The list is rebound from the ViewState copy when one exists; otherwise it keeps its
        // current source.
        if (ViewState["PtypeList"] != null)
        {
            this.PtypeListsXD.DataSource = (DataTable)ViewState["PtypeList"];
        }
        this.PtypeListsXD.DataBind();
        this.HiddenVariables["Modify"] = "F";
        // After the delete RowNow again points at the last product row, and "Modify" is reset so
        // the next add appends.
        this.HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
        this.ClearPtype();
    }
    #endregion
    #region 清除按钮 当前录入信息
    protected void CommandClear_Click(object sender, EventArgs e)
    {
        this.ClearPtype();
    }
    #endregion
    #region 显示列表中的商品信息
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {
        this.ClearPtype();
        int selectid = this.PtypeListsXD.SelectedIndex;
        // The last list item is the totals row, so selecting it only clears the entry controls.
        if (selectid == this.PtypeListsXD.Items.Count - 1)
        {
            return;
        }

        this.TBBar.Text = ptypeDt.Rows[selectid]["EntryCode"].ToString();
        this.TBPtype.Text = ptypeDt.Rows[selectid]["FullName"].ToString();
        this.TBPrice.Text = ptypeDt.Rows[selectid]["recPrice"].ToString();
        this.TBQty.Text = ptypeDt.Rows[selectid]["Qty"].ToString(); ;
        this.txtTax.Text = ptypeDt.Rows[selectid]["Tax"].ToString();
        this.TBTotal.Text = ptypeDt.Rows[selectid]["Total"].ToString();
        this.HiddenVariables["RowNow"] = selectid.ToString();
        // Marks edit mode, so the next CommandAdd_Click replaces this row instead of appending.
        this.HiddenVariables["Modify"] = "T"; ;
        this.SetPtypeBySession(ptypeDt.Rows[selectid]);
        this.txtTax.Text = ptypeDt.Rows[selectid]["Tax"].ToString();
        this.TBDiscount.Text = ptypeDt.Rows[selectid]["Discount"].ToString();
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
        // Unit data is looked up by the row's "No" value and passed to SetDUnit with the price
        // list. An empty map is created and stored first when none exists yet.
        UnitNumByCM unitTemp = (UnitNumByCM)hsTable[ptypeDt.Rows[selectid]["No"]];
        SetDUnit(unitTemp, this.SelectionListPrice);
    }
    #endregion
    #region 确认按钮
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        bool b = this.ValidateTableHeader();
        if (!b)
        {
            return;
        }
        //验证非空列
        string s = this.VidateRequredData();
        // A non-empty string from VidateRequredData is the message listing what is missing.
        if (s != "")
        {
            Common.MessageBox(s);
            return;
        }
        // The list always holds the totals row, so fewer than two items means no product was
        // entered.
        if (this.PtypeListsXD.Items.Count < 2)
        {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }
        this.TBDate.Text = BillOperation.DealWithDate(this.TBDate.Text);
        string msgInfo = "";
        // CanSave is given the application's registration flag; when it refuses, the user is sent
        // to the default page and nothing is written.
        if (!GoodsBill.CanSave(Convert.ToBoolean(base.Application["IsReg"]), ref msgInfo))
        {
            Common.MessageBox("超过入单数量，请注册正版软件后再使用！");
            Common.Redirect("~/Default.aspx");
            return;
        }
        #region 写数据
        Model.Bill odrMaster = new Model.Bill();
        odrMaster.BillName = "销售订单";
        odrMaster.BillCode = this.TBCode.Text;

        odrMaster.BillDate = DateTime.Parse(TBDate.Text).ToString("yyyy-MM-dd");
        // The customer, employee and stock ids come from Session entries written when those header
        // fields were selected; the user id comes from "CurUser".
        odrMaster.BtypeId = ((BType)this.Session.Contents["btype"]).TypeId;
        odrMaster.CheckE = ((Model.User)(Session.Contents["CurUser"])).TypeId;
        odrMaster.EtypeId = ((EType)this.Session.Contents["etype"]).TypeId;
        odrMaster.Explain = this.TBComment.Text;
        odrMaster.KtypeId = ((KType)this.Session.Contents["ktype"]).TypeId;

        odrMaster.ReachDate = this.TBArriveDate.Text;
        // Order totals are taken from the last row, which is the totals row.
        odrMaster.TotalMoney = Convert.ToDecimal(ptypeDt.Rows[ptypeDt.Rows.Count - 1]["Total"]);
        odrMaster.TotalQty = Convert.ToDecimal(ptypeDt.Rows[ptypeDt.Rows.Count - 1]["Qty"]);

        odrMaster.Comment = TBComment.Text;

        // One detail per product row; the totals row is left out.
        Model.BillBody[] odrDetails = new Model.BillBody[ptypeDt.Rows.Count - 1];
        for (int i = 0; i < ptypeDt.Rows.Count - 1; i++)
        {
            odrDetails[i] = new Model.BillBody();
            //订单号
            odrDetails[i].BillNumberID = odrMaster.BillNumberId;
            odrDetails[i].ChvPTypeID = ptypeDt.Rows[i]["PTypeId"].ToString();
            odrDetails[i].Comment = "";
            odrDetails[i].Discount = Convert.ToDecimal(ptypeDt.Rows[i]["Discount"]);
            //判断是否是单位1
            odrDetails[i].Price = Convert.ToDecimal(ptypeDt.Rows[i]["recPrice"]);
            odrDetails[i].Qty = Convert.ToDecimal(ptypeDt.Rows[i]["Qty"]);
            odrDetails[i].ReachQty = 0;
            odrDetails[i].Total = Convert.ToDecimal(ptypeDt.Rows[i]["Total"]);
            // The row's chosen unit is compared with unit1 and unit2; only a unit2 match causes
            // conversion, and every other case is saved as unit 1.
            bool isUnitOne = ptypeDt.Rows[i]["unit1"].ToString().Trim() == ptypeDt.Rows[i]["unit"].ToString().Trim();
            bool isUnitTwo = isUnitOne == false && ptypeDt.Rows[i]["unit2"].ToString().Trim() == ptypeDt.Rows[i]["unit"].ToString().Trim();

            int UnitM = 1;
            //如果单位是辅单位
            if (isUnitTwo)
            {
                UnitM = 2;//表示单位是辅单位
                // Prices and quantities are stored in the base unit: with UnitRate1 4, price 12
                // and Qty 3 become price 3 and Qty 12, so the line amount stays 36.
                odrDetails[i].Price = odrDetails[i].Price / Convert.ToDecimal(ptypeDt.Rows[i]["UnitRate1"]);

                odrDetails[i].Qty = Convert.ToDecimal(ptypeDt.Rows[i]["Qty"]) * Convert.ToDecimal(ptypeDt.Rows[i]["UnitRate1"]);
            }

            odrDetails[i].IsUnitTow = UnitM;
            odrDetails[i].Tax = decimal.Parse(ptypeDt.Rows[i]["tax"].ToString());
            // Tax is a percentage and Discount a multiplier, applied after any unit conversion;
            // price 10, tax 13 and discount 0.9 give (10 + 1.3) × 0.9 = 10.17 per unit.
            odrDetails[i].TaxPrice = (odrDetails[i].Price + odrDetails[i].Price * (odrDetails[i].Tax / 100)) * odrDetails[i].Discount;
            odrDetails[i].TaxTotal = odrDetails[i].TaxPrice * odrDetails[i].Qty;

            // The unit rates are copied only when the cell's text is non-empty, because
            // Convert.ToDecimal throws on DBNull.
            if (!string.IsNullOrEmpty(ptypeDt.Rows[i]["UnitRate1"].ToString()))
                odrDetails[i].UnitRate1 = Convert.ToDecimal(ptypeDt.Rows[i]["UnitRate1"]);
            if (!string.IsNullOrEmpty(ptypeDt.Rows[i]["UnitRate2"].ToString()))
                odrDetails[i].UnitRate2 = Convert.ToDecimal(ptypeDt.Rows[i]["UnitRate2"]);
        }

        // On success the user leaves for the main page; on failure the page stays as it is, so the
        // order can be retried.
        if (BLLByCM.SaveOrder(odrMaster, odrDetails))
        {
            Common.MessageBox("保存成功！");
            Common.Redirect("../Main.aspx");
        }
        else
        {
            Common.MessageBox("保存失败！");
            return;
        }
        #endregion
    }
    protected void ClearBill()
    {
        // Clears every row, then adds back an empty totals row so later code that reads the last
        // row still finds one.
        ptypeDt.Clear();
        MobileTable.AddTotalInfo(ptypeDt, null, false, 0);
        this.PtypeListsXD.DataBind();

        this.TBBtype.Text = "";
        this.TBComment.Text = "";
        ((TextBox)(this.FindControl("TBCode"))).Text = BillOperation.GetBillCode(App.GetConStr(),"销售订单", DateTime.Now, App.LoginAccountTtype);
    }
    #endregion

    #region 返回按钮
    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }
    #endregion

    protected void CmdSetPrice_Click(object sender, EventArgs e)
    {
        if (this.SelectionListPrice.Selection != null)
        {
            // The selected price-list value becomes the unit price, and its text becomes the unit
            // label; the body form opens again whether or not anything was selected.
            this.TBPrice.Text = this.SelectionListPrice.Selection.Value;
            string ptem = ((BaseObject)(this.Session["ptype"])).TypeId;
            string bTem = ((BaseObject)(this.Session["btype"])).TypeId;
            this.lblUnit.Text = this.SelectionListPrice.Selection.Text;
        }
        ActiveForm = FormBody;
    }

    protected void cmdPriceForm_Click(object sender, EventArgs e)
    {
        // Opens the price-list form, which CmdSetPrice_Click then applies back to the body.
        ActiveForm = FormSetPrice;
    }
}
