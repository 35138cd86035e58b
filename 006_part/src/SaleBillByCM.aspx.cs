/*
 * Drives a multi-form mobile page for entering a sales bill. Header fields are filled by calendars
 * and by lookups of employees, Btype, stock and Ptype records, and body lines are collected in
 * ptypeDt, whose last row holds the totals. A lookup that returns one row fills the fields and
 * stores the choice in Session, while several rows open a picker form whose selection BaseSelEd
 * applies. Adding, editing and deleting lines share the HiddenVariables entries Modify and RowNow
 * and the unit table in ViewState under hsTable. On confirm, the header comes from Session, each
 * non-total row becomes a BillBody, and BLLByCM.SaveBill stores the bill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.MobileControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using MobileClassLibrary;
using Model;

public partial class MobileWeb_Bill_SaleBillByCM : CMPage
{
    const Int32 digits = 2;
    #region 事件
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // Runs on every request, including postbacks, so TBCode is reassigned from GetOrderID with
        // the XS prefix each time the page loads.
        TBCode.Text = this.GetOrderID("XS");
    }

    protected void CommandDate_Click(object sender, EventArgs e)
    {
        this.ActiveForm = FormDate;
    }

    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // Writes the picked date in short format and returns to the header form;
        // Calendar2_SelectionChanged does the same for the arrival date.
        TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        this.ActiveForm = FormHead;
    }

    protected void CommandArrive_Click(object sender, EventArgs e)
    {
        this.ActiveForm = FormArrDate;
    }

    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        TBArriveDate.Text = Calendar2.SelectedDate.ToShortDateString();
        this.ActiveForm = FormHead;
    }

    protected void ActiveFormhead(object sender, EventArgs e)
    {
        this.ActiveForm = FormHead;
    }

    protected void ConvertFormbody(object sender, EventArgs e)
    {
        this.ActiveForm = FormBody;
        // When HiddenVariables has no vip entry, any text left in TBVip is discarded on entering
        // the body form.
        if (!HiddenVariables.Contains("vip"))
        {
            TBVip.Text = "";
        }
    }

    protected void FormIni(object sender, EventArgs e)
    {
        // The same two captions are set on both pairs of header and body navigation commands.
        Commandhead.Text = "销售单表头";
        Commandbody.Text = "销售单表体";
        Commandhead1.Text = "销售单表头";
        Commandbody1.Text = "销售单表体";
    }

    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {  
        String str = TBBar.Text.Trim();
        // Products are looked up only once CheckInfoBeforeSelP accepts the header; otherwise the
        // user is sent back to FormHead to complete it.
        if (!CheckInfoBeforeSelP())
        {
            this.ActiveForm = FormHead;
            return;
        }
        // Matches by Ptype name and scanned bar code together; the result is bound to PtypeList
        // before the row count is checked, so the picker already holds the rows if several match.
        dt = BLLByCM.GetPtype(TBPtype.Text.Trim(), str);
        DataFormat.LiteDt(dt);
        PtypeList.DataSource = dt;
        PtypeList.DataBind();
        if (dt == null || dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        // A single match fills the line fields straight away; several matches open FormPtype so
        // BaseSelEd can apply the chosen one.
        if (dt.Rows.Count == 1)
        {
            SetCtrValueByPtype(dt);
        }
        else if (dt.Rows.Count > 1)
        {
            this.ActiveForm = FormPtype;
        }
    }
    
    protected void SelBase_Click(object sender, EventArgs e)
    {
        // Ktype is only the starting value; the ID of the pressed command picks the lookup, the
        // list to bind and the text box to read.
        BaseType btype = BaseType.Ktype;        
        String BaseName = "";
        switch (((Command)sender).ID)
        {
            case "CommandE":
                btype = BaseType.Etype;
                BaseName = TBE.Text.Trim();
                dt = BLLByCM.GetEmployeeTree(BaseName);
                DataFormat.LiteDt(dt);
                EList.DataSource = dt;
                EList.DataBind();
                break;
            case "CommandBtype":
                btype = BaseType.Btype;
                BaseName = TBBtype.Text.Trim();
                dt = BLLByCM.GetBtype(BaseName);
                DataFormat.LiteDt(dt);
                BtypeList.DataSource = dt;
                BtypeList.DataBind();
                break;
            case "CommandK":
                btype = BaseType.Ktype;
                BaseName = TBStock.Text.Trim();
                dt = BLLByCM.GetStock(BaseName);
                DataFormat.LiteDt(dt);
                StockList.DataSource = dt;
                StockList.DataBind();
                break;
            case "CommandP":
                btype = BaseType.Ptype;
                BaseName = TBPtype.Text.Trim();
                string str = TBBar.Text.Trim();
                String s = TBPtype.Text.Trim();
                if (!CheckInfoBeforeSelP())
                {
                    this.ActiveForm = FormHead;
                    return;
                }
                else
                {
                    dt = BLLByCM.GetPtype(s, str);
                    DataFormat.LiteDt(dt);
                    PtypeList.DataSource = dt;
                    PtypeList.DataBind();
                }
                break;
        }
        // The shared dt now holds the lookup result: no rows shows a message, one row is applied
        // directly, and more than one opens the matching picker form.
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        if (dt.Rows.Count == 1)
        {
            switch (btype)
            {
                case BaseType.Center:
                    break;
                case BaseType.Etype:
                    TBE.Text = dt.Rows[0]["FullName"].ToString();
                    // The chosen employee is kept in Session under etype, where
                    // CommandConfirm_Click later reads it for EtypeId.
                    this.Session.Contents["etype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.Etype);
                    break;
                case BaseType.Btype:
                    TBBtype.Text = dt.Rows[0]["FullName"].ToString();
                    SetBtypeBySession(dt);
                    break;
                case BaseType.Ktype:
                    TBStock.Text = dt.Rows[0]["FullName"].ToString();
                    SetKtypeBySession(dt);
                    break;
                case BaseType.Ptype:
                    SetCtrValueByPtype(dt);
                    break;
            }
        }
        else if (dt.Rows.Count > 1)
        {
            switch (btype)
            {
                case BaseType.Center:
                    break;
                case BaseType.Etype:
                    this.ActiveForm = FormE;
                    break;
                case BaseType.Btype:
                    this.ActiveForm = FormBtype;
                    break;
                case BaseType.Ktype:
                    this.ActiveForm = FormStock;
                    break;
                case BaseType.Ptype:
                    this.ActiveForm = FormPtype;
                    break;
            }
        }
    }
    
   
    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e)
    {        
        // Column 3 of the selected list item is shown as the chosen name for employees, Btype and
        // stock; product picks go through SetCtrValueByPtype instead.
        switch (((ObjectList)sender).ID)
        {
            case "EList":
                TBE.Text = e.ListItem[3];
                SetEtypeBySession(e);
                break;
            case "BtypeList":
                TBBtype.Text = e.ListItem[3];
                SetBtypeBySession(e);
                break;
            case "StockList":
                TBStock.Text = e.ListItem[3];
                SetKtypeBySession(e);
                break;
            case "PtypeList":
                SetCtrValueByPtype(e);
                break;
        }
        // After a product pick the user continues on the body form; every other pick returns to
        // the header.
        if (((ObjectList)sender).ID != "PtypeList")
        {
            this.ActiveForm = FormHead;
        }
        else
        {
            this.ActiveForm = FormBody;
        }        
    }
    
    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        // Nothing changes unless ValidateTableBody accepts the entered line.
        if (!ValidateTableBody())
        {
            return;
        }
        int num;
        DataRow dr = GetDetails();
        PtypeListsXD.DataSource = ptypeDt;
        // Modify is F while adding a new line and T after DisplayPtype has loaded an existing one;
        // in that case the row at RowNow is replaced and its No set to RowNow + 1, so row index 0
        // carries No 1.
        if (HiddenVariables["Modify"].ToString() == "F")
        {
            num = ptypeDt.Rows.Count;
            MobileTable.AddTotalInfo(ptypeDt, dr, false, 0);
            PtypeListsXD.DataBind();
        }
        else
        {
            num = Convert.ToInt32(HiddenVariables["RowNow"]);
            dr["No"] = num + 1;
            MobileTable.AddTotalInfo(ptypeDt, dr, true, num);
            PtypeListsXD.DataBind();
            HiddenVariables["Modify"] = "F";
        }

        ClearPtype();
        // The bound table is kept in ViewState so CommandDel_Click can rebind it on a later
        // postback.
        ViewState["PtypeList"] = PtypeListsXD.DataSource;
        // Rows.Count - 2 is the index of the last real line, skipping the totals row; with two
        // lines plus totals, 3 - 2 gives RowNow 1.
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
    }
    
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {
       ClearPtype();
        int rowNow = PtypeListsXD.SelectedIndex;
        // The last list item is the totals row, so selecting it loads nothing for editing.
        if (rowNow == PtypeListsXD.Items.Count - 1)
        {
            return;
        }
        else
        {
            TBBar.Text = ptypeDt.Rows[rowNow]["EntryCode"].ToString();
            TBPtype.Text = ptypeDt.Rows[rowNow]["FullName"].ToString();
            TBPrice.Text = ptypeDt.Rows[rowNow]["recPrice"].ToString();
            TBQty.Text = ptypeDt.Rows[rowNow]["Qty"].ToString();
            txtTax.Text = ptypeDt.Rows[rowNow]["Tax"].ToString();
            TBTotal.Text = ptypeDt.Rows[rowNow]["Total"].ToString();

            HiddenVariables["RowNow"] = rowNow.ToString();
            // Setting Modify to T makes the next CommandAdd_Click overwrite this row instead of
            // appending.
            HiddenVariables["Modify"] = "T";
            txtTax.Text = ptypeDt.Rows[rowNow]["Tax"].ToString();
            TBDiscount.Text = ptypeDt.Rows[rowNow]["Discount"].ToString();
            SetPtypeBySession(ptypeDt.Rows[rowNow]);
            Hashtable hsUnit;
            // The unit table is created empty on first use so the lookup below always has a
            // Hashtable; a missing entry yields null for SetDUnit.
            if (ViewState["hsTable"] == null)
            {
                hsUnit = new Hashtable();
                ViewState["hsTable"] = hsUnit;
            }
            else
            {
                hsUnit = (Hashtable)(ViewState["hsTable"]);             
            }         
            // Entries are keyed by the line's No, which is its row index plus one.
            UnitNumByCM ux = (UnitNumByCM)hsUnit[ptypeDt.Rows[rowNow]["No"]];
            SetDUnit(ux, drpUnit);
        }
    }
    
    protected void CommandDel_Click(object sender, EventArgs e)
   {
        // RowNow names the row loaded by DisplayPtype or, after an add or delete, the last real
        // line.
        MobileTable.DelRowInfo(ptypeDt, Convert.ToInt32(HiddenVariables["RowNow"]));
        if (ViewState["hsTable"] != null)
        {
            Hashtable hsUnit = (Hashtable)(ViewState["hsTable"]);
            // Keys are the string form of No, so deleting row index 2 removes key "3".
            hsUnit.Remove(Convert.ToString(Convert.ToInt32(HiddenVariables["RowNow"]) + 1));

            // The remaining entries after the removed row move down by one so keys keep matching
            // the row numbers after the deletion.
            int delNo = Convert.ToInt32(HiddenVariables["RowNow"]) + 1;
            Hashtable hsUnitTemp = new Hashtable();
            foreach (System.Collections.DictionaryEntry de in hsUnit)
            {
                if (hsUnit.ContainsKey(de.Key.ToString()))
                {
                    UnitNumByCM ux = (UnitNumByCM)hsUnit[de.Key.ToString()];
                    int oldNo = Convert.ToInt32(de.Key.ToString());
                    // Example: after deleting key 3, keys 1 and 2 stay as they are, 4 becomes 3
                    // and 5 becomes 4.
                    hsUnitTemp.Add(Convert.ToString(oldNo > delNo ? oldNo - 1 : oldNo), ux);
                }
            }

            ViewState["hsTable"] = hsUnitTemp;
        }
        if (ViewState["PtypeList"] != null)
        {
            PtypeListsXD.DataSource = (DataTable)(ViewState["PtypeList"]);
        }
        PtypeListsXD.DataBind();
        HiddenVariables["Modify"] = "F";
        // Editing state is reset so the next add appends, with RowNow pointing at the last real
        // line left after the deletion.
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
        ClearPtype();
    }

    protected void CommandClear_Click(object sender, EventArgs e)
    {
        ClearPtype();
    }
    
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        bool ret = ValidateTableHeader();     
        if (!ret) { return; }     
        // Any non-empty message from VidateRequredData means a required header field is missing.
        string message = VidateRequredData();
        if (message != "")
        {
            Common.MessageBox("表头信息输入不完整！");
            return;
        }
        // The list always ends with the totals row, so fewer than two items means no product line
        // was entered.
        if (PtypeListsXD.Items.Count < 2)
        {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }
        string errMsg = "";
        // CanSave decides from the IsReg application flag whether another bill may be saved; if
        // not, the user is sent back to the start page.
        if (!GoodsBill.CanSave(Convert.ToBoolean(Application["IsReg"]), ref errMsg))
        {
            Common.MessageBox("超过入单数量，请注册正版软件后再使用！");
            Common.Redirect("~/Default.aspx");
            return;
        }

        // The date text is normalised by DealWithDate before DateTime.Parse turns it into
        // yyyy-MM-dd.
        TBDate.Text = BillOperation.DealWithDate(TBDate.Text);

        Bill mybill = new Bill();
        mybill.BillCode = TBCode.Text;
        mybill.BillDate = DateTime.Parse(TBDate.Text).ToString("yyyy-MM-dd");
        // Btype, current user, employee and stock must already be in Session from the header
        // lookups and login; each is cast to its model type to read TypeId.
        mybill.BtypeId = ((BType)(Session.Contents["btype"])).TypeId;
        mybill.CheckE = ((User)(Session.Contents["CurUser"])).TypeId;
        mybill.EtypeId = ((EType)(Session.Contents["etype"])).TypeId;
        mybill.Explain = "";
        mybill.Comment = TBComment.Text;
        mybill.KtypeId = ((KType)(Session.Contents["ktype"])).TypeId;
        // Bill totals come from the trailing totals row, and details get one entry for each row
        // before it.
        mybill.TotalMoney = Convert.ToDecimal(ptypeDt.Rows[ptypeDt.Rows.Count - 1]["Total"]);
        mybill.TotalQty = Convert.ToDecimal(ptypeDt.Rows[ptypeDt.Rows.Count - 1]["Qty"]);
        Model.BillBody[] details = new Model.BillBody[ptypeDt.Rows.Count - 1];
        for (int i = 0; i < ptypeDt.Rows.Count - 1; i++)
        {
            details[i] = new BillBody();
            details[i].BillNumberID = mybill.BillNumberId;
            details[i].ChvPTypeID =ptypeDt.Rows[i]["PTypeId"].ToString();
            details[i].Comment = mybill.Comment;
            details[i].Discount = Convert.ToDecimal(ptypeDt.Rows[i]["Discount"].ToString());
            details[i].Price = Convert.ToDecimal(ptypeDt.Rows[i]["recPrice"]);
            details[i].Qty = Convert.ToDecimal(ptypeDt.Rows[i]["Qty"]);
            details[i].ReachQty = 0;
            details[i].Total = Convert.ToDecimal(ptypeDt.Rows[i]["Total"]);

            // The line's chosen unit is compared with unit1 and then unit2; when it is unit2,
            // price and quantity are converted with UnitRate1 and IsUnitTow is set to 2.
            bool isUnitOne = ptypeDt.Rows[i]["unit1"].ToString().Trim() == ptypeDt.Rows[i]["unit"].ToString().Trim();
            bool isUnitSecond = !isUnitOne && ptypeDt.Rows[i]["unit2"].ToString().Trim() == ptypeDt.Rows[i]["unit"].ToString().Trim();
            Int32 IsUnitTow = 1;
            if (isUnitSecond)
            {
                IsUnitTow = 2;
                // Example: quantity 3 at price 24 with UnitRate1 12 is stored as price 2 and
                // quantity 36, so the amount stays 72.
                details[i].Price = details[i].Price / Convert.ToDecimal(ptypeDt.Rows[i]["UnitRate1"]);
                details[i].Qty = Convert.ToDecimal(ptypeDt.Rows[i]["Qty"]) * Convert.ToDecimal(ptypeDt.Rows[i]["UnitRate1"]);
            }
            details[i].IsUnitTow = IsUnitTow;
            details[i].Tax = decimal.Parse(ptypeDt.Rows[i]["tax"].ToString());
            // Tax is a percentage and Discount a multiplier: price 10, tax 13 and discount 0.9
            // give (10 + 1.3) * 0.9 = 10.17, and with quantity 2 TaxTotal is 20.34.
            details[i].TaxPrice = (details[i].Price + details[i].Price * (details[i].Tax / 100)) * details[i].Discount;
            details[i].TaxTotal = details[i].TaxPrice * details[i].Qty;
            

            // Unit rates are copied only when the row holds a non-empty value; otherwise the
            // BillBody keeps its own value.
            if (!string.IsNullOrEmpty(ptypeDt.Rows[i]["UnitRate1"].ToString()))
            {
                details[i].UnitRate1 = Convert.ToDecimal(ptypeDt.Rows[i]["UnitRate1"]);
            }
            if (!string.IsNullOrEmpty(ptypeDt.Rows[i]["UnitRate2"].ToString()))
            {
                details[i].UnitRate2 = Convert.ToDecimal(ptypeDt.Rows[i]["UnitRate2"]);
            }
        }
        // On failure the message is shown and the method returns before the redirect, so the user
        // stays on the page with the entered lines.
        if (!BLLByCM.SaveBill(mybill, details))
        {
            Common.MessageBox("保存表体失败！");
            return;
        }
        Common.MessageBox("保存成功！");
        Common.Redirect("../Main.aspx");
        Common.AddTrialBillNum();
    }
    
    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    /// <summary>
    /// Activating this form leaves the bill page for the main page.
    /// </summary>
    protected void FormTemple_Activate(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    #endregion

    #region 辅助函数

    /// <summary>
    /// 将ptypeDt数据表清空并重新填入空行；清空后重新绑定PtypeListsXD
    /// </summary>
    protected void ClearBill()
    {
        // The totals row is added back through AddTotalInfo with no data row, so the list keeps
        // its trailing totals item after clearing.
        ptypeDt.Clear();
        MobileTable.AddTotalInfo(ptypeDt, null, false, 0);
        PtypeListsXD.DataBind();
        TBBtype.Text = "";
        TBComment.Text = "";
        ((System.Web.UI.MobileControls.TextBox)this.FindControl("TBCode")).Text = BillOperation.GetBillCode(App.GetConStr(), "销售单", DateTime.Now, App.LoginAccountTtype);
    }
    #endregion

    /// <summary>
    /// 设置商品单价
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CmdSetPrice_Click(object sender, EventArgs e)
    {
        if (SelectionListPrice.Selection != null)
        {
            // The selected entry's value goes into TBPrice and its text into lblUnit, and the user
            // then returns to the body form.
            TBPrice.Text = SelectionListPrice.Selection.Value; 
            var ptypeId = ((BaseObject)Session["ptype"]).TypeId;
            var btypeId = ((BaseObject)Session["btype"]).TypeId;

            lblUnit.Text = SelectionListPrice.Selection.Text;
        }
        this.ActiveForm = FormBody;
    }

    protected void cmdPriceForm_Click(object sender, EventArgs e)
    {
        // Opens FormSetPrice, where CmdSetPrice_Click applies the entry chosen in
        // SelectionListPrice.
        this.ActiveForm = FormSetPrice;
    }
    
}
