/*
 * Runs a mobile stock-count page. The user picks a date and a warehouse on the header form, looks
 * up items by barcode or name, and collects counted quantities into the StockCheck table before
 * saving. A lookup with one match fills the input fields directly; several matches switch to a
 * list form, and BaseSelEd fills the same fields from the chosen entry. The chosen item is kept in
 * Session["ptype"] and read back when a row is added. HiddenVariables "Modify" and "RowNow" record
 * whether the next add appends a row or replaces the row picked in DisplayPtype. On confirm, each
 * line's difference sign decides which of two bill headers is created, and all lines go to one
 * save call.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.MobileControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Data.SqlClient;
using MobileClassLibrary;

public partial class MobileWeb_Stock_StockCheckByCM : CMPage
{
    /// <summary>
    /// Passed as the digits argument to both NumberUtils rounding calls, for the counted quantity
    /// and for the difference.
    /// </summary>
    private const int digits = 2;
    // 商品盘点

    /// <summary>
    /// 选择单据日期
    /// </summary>
    protected void CommandDate_Click(object sender, EventArgs e)
    {
        // Opens the date picker; Calendar1_SelectionChanged writes the date back and returns to
        // the header form.
        ActiveForm = FormDate;
    }

    /// <summary>
    /// 日期选定
    /// </summary>
    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // ToShortDateString follows the current culture, and CommandConfirm_Click parses this text
        // again with DateTime.Parse, so both steps must run under the same culture.
        TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        ActiveForm = FormHead;
    }

    /// <summary>
    /// 激活单头
    /// </summary>
    protected void ActiveFormhead(object sender, EventArgs e)
    {
        ActiveForm = FormHead;

    }
    /// <summary>
    /// 激活表体
    /// </summary>
    protected void ConvertFormbody(object sender, EventArgs e)
    {
        ActiveForm = FormBody;
    }
    /// <summary>
    /// 窗体载入初始化单头表体
    /// </summary>
    protected void FormIni(object sender, EventArgs e)
    {
        Commandhead.Text = "库存盘点单表头";
        Commandbody.Text = "库存盘点单表体";
        Commandhead1.Text = "库存盘点单表头";
        Commandbody1.Text = "库存盘点单表体";
    }
    /// <summary>
    /// 录入商品条码
    /// </summary>
    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {
        string aBarCode = TBBar.Text.Trim();
        string aUserCode = TBPtype.Text.Trim();
        // If the header check fails, the user goes back to the header form and no lookup runs.
        if (!CheckInfoBeforeSelP())
        {
            ActiveForm = FormHead;
            return;
        }
        dt = BLLByCM.GetPDPtype(aBarCode, aUserCode);
        PtypeList.DataSource = dt;
        DataFormat.LiteDt(dt);
        PtypeList.DataBind();
        // No match shows a message and keeps the typed text; one match fills the fields and the
        // session item; several matches open the list form, where BaseSelEd completes the choice.
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        else if (dt.Rows.Count == 1)
        {
            TBBar.Text = dt.Rows[0]["BarCode"].ToString();
            TBPtype.Text = dt.Rows[0]["FullName"].ToString();
            TBQty.Text = dt.Rows[0]["qty"].ToString();
            PType ptype = new PType();
            ptype.TypeId = dt.Rows[0]["TypeId"].ToString();
            ptype.FullName = dt.Rows[0]["FullName"].ToString();
            ptype.UserCode = dt.Rows[0]["UserCode"].ToString();
            // CommandAdd_Click compares this session item's FullName with TBPtype before it
            // accepts a row.
            Session["ptype"] = ptype;
            lblUnitV3.Text = dt.Rows[0]["Unit1"].ToString();
        }
        else if (dt.Rows.Count > 1)
        {
            ActiveForm = FormPtype;
        }

    }
    /// <summary>
    /// 选择分类
    /// </summary>
    protected void SelBase_Click(object sender, EventArgs e)
    {
        string error = "";
        BaseType baseType = BaseType.仓库;
        string usercode = "";
        string fullname = "";
        string barcode = "";
        // The ID of the Command that raised the event picks the search: CommandK queries
        // warehouses by the typed code, and CommandP checks the header and then searches items.
        switch (((Command)sender).ID)
        {
            case "CommandK":                      //仓库
                baseType = MobileClassLibrary.BaseType.仓库;
                usercode = TBStock.Text.Trim();
                dt = BLLByCM.GetStock(usercode);
                MobileClassLibrary.DataFormat.LiteDt(dt);
                StockList.DataSource = dt;
                StockList.DataBind();
                break;
            case "CommandP":                    //商品
                baseType = MobileClassLibrary.BaseType.商品;
                barcode = TBBar.Text.Trim();
                fullname = TBPtype.Text.Trim();
                if (!CheckInfoBeforeSelP())
                {
                    ActiveForm = FormHead;
                    return;
                }
                break;
        }
        if (error != "")
        {
            MobileClassLibrary.Common.MessageBox(error);
            ActiveForm = FormBody;
            return;
        }
        // Only item lookups query here, because the warehouse query already ran in the first
        // switch.
        switch (baseType)
        {
            case MobileClassLibrary.BaseType.商品:

                //取得单品信息
                dt = BLLByCM.GetPDPtype(barcode, fullname);
                MobileClassLibrary.DataFormat.LiteDt(dt);
                PtypeList.DataSource = dt;
                PtypeList.DataBind();
                break;
        }
        if (dt.Rows.Count == 0)
        {
            MobileClassLibrary.Common.MessageBox("无记录！");
            return;
        }
        else if (dt.Rows.Count == 1)
        {
            switch (baseType)
            {
                case MobileClassLibrary.BaseType.仓库:
                    TBStock.Text = dt.Rows[0]["FullName"].ToString();
                    // The single warehouse row goes to SetKtypeBySession; CommandConfirm_Click
                    // later reads the warehouse id from Session["ktype"].
                    SetKtypeBySession(dt);
                    break;
                case MobileClassLibrary.BaseType.商品:
                    TBBar.Text = dt.Rows[0]["BarCode"].ToString();
                    TBPtype.Text = dt.Rows[0]["FullName"].ToString();
                    lblUnitV3.Text = dt.Rows[0]["Unit1"].ToString();
                    TBQty.Text = dt.Rows[0]["qty"].ToString();
                    PType aptype = new PType();
                    aptype.TypeId = dt.Rows[0]["TypeId"].ToString();
                    aptype.FullName = dt.Rows[0]["FullName"].ToString();
                    aptype.UserCode = dt.Rows[0]["UserCode"].ToString();
                    Session["ptype"] = aptype;
                    break;
            }

        }
        else if (dt.Rows.Count >1 )
        {
            switch (baseType)
            {
                case MobileClassLibrary.BaseType.仓库:
                    ActiveForm = FormStock;
                    break;
                case MobileClassLibrary.BaseType.商品:
                    ActiveForm = FormPtype;
                    break;


            }
        }
    }
    /// <summary>
    /// 选中行后激活表 单位客户仓库
    /// </summary>
    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e)
    {
        switch (((ObjectList)sender).ID)
        {

            case "StockList":
                TBStock.Text = e.ListItem[3];
                SetKtypeBySession(e);
                break;
            case "PtypeList":
                TBBar.Text = e.ListItem["BarCode"];
                TBPtype.Text = e.ListItem["FullName"];
                PType ptype = new PType();
                ptype.TypeId = e.ListItem["TypeId"];
                ptype.FullName = e.ListItem["FullName"];
                ptype.UserCode = e.ListItem["UserCode"];
                Session["ptype"] = ptype;
                lblUnitV3.Text = e.ListItem["Unit1"];
                TBQty.Text = e.ListItem["qty"];
                break;
        }
        // A warehouse choice returns to the header form, and an item choice goes to the detail
        // form for quantity entry.
        if (((ObjectList)sender).ID != "PtypeList")
        {
            ActiveForm = FormHead;
            return;
        }
        ActiveForm = FormBody;
    }

    //商品表处理
    /// <summary>
    /// 单据添加数量按钮
    /// </summary>
    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        #region 错误过滤

        if (string.IsNullOrEmpty(TBPtype.Text.Trim()))
        {
            Common.MessageBox("商品不能为空！");
            return;
        }
        if (string.IsNullOrEmpty(PDQty.Text.Trim()))
        {
            Common.MessageBox("盘点数量不能为空！");
            return;
        }

        decimal qty = 0;
        // The text is parsed with the current culture: "12.5" passes, "abc" shows a message and
        // adds nothing.
        if (!decimal.TryParse(PDQty.Text.Trim(), out qty))
        {
            Common.MessageBox("盘点数量必须是数字！");
            return;
        }


        #endregion

        PType sessionPtype = Session.Contents["ptype"] as PType;
        // The item must come from a lookup: if the name was edited after selection, it no longer
        // matches the session copy and the add is refused.
        if (sessionPtype == null || sessionPtype.FullName != TBPtype.Text)
        {
            Common.MessageBox("请先选择商品！");
            return;
        }
        string ptypeId = ((PType)Session.Contents["ptype"]).TypeId;


        DataRow dr = StockCheck.NewRow();
        dr["EntryCode"] = TBBar.Text;
        dr["UserCode"] = ((PType)Session.Contents["ptype"]).UserCode;
        dr["FullName"] = TBPtype.Text;
        dr["Unit1"] = lblUnitV3.Text;
        // An empty book quantity is stored as "0" so later decimal parsing of this column
        // succeeds.
        dr["QTY"] = String.IsNullOrEmpty(TBQty.Text.Trim()) ? "0" : TBQty.Text;
        dr["PDQty"] = NumberUtils.toRoundTrz(PDQty.Text, digits);
        dr["Total"] = ((PType)Session.Contents["ptype"]).Total;
        if (String.IsNullOrEmpty(TBQty.Text.Trim()))
        {
            TBQty.Text = "0";
        }
        if (String.IsNullOrEmpty(PDQty.Text.Trim()))
        {
            PDQty.Text = "0";
        }
        // Difference = counted minus book quantity. With book 10 and counted 7.5 it is -2.5, and
        // such a negative line later creates the BS bill header on save.
        dr["YKQty"] = NumberUtils.toRoundEndTrz((0 - decimal.Parse(TBQty.Text) + decimal.Parse(PDQty.Text)).ToString(), digits);
        dr["PTypeId"] = ptypeId;
        int i = StockCheck.Rows.Count;//行索引
        // "F" appends a new line; "T", set by DisplayPtype, means this entry replaces the line at
        // RowNow.
        if (HiddenVariables["Modify"].ToString() == "F")
        {
            // Single quotes are doubled so the id stays a literal inside the DataTable filter
            // expression; the duplicate check runs only when appending.
            if (StockCheck.Select("ptypeid='" + (ptypeId ?? string.Empty).Replace("'", "''") + "'").Length != 0)
            {
                Common.MessageBox("不能录入相同的商品！");
                return;
            }
            // An empty table gives line number 1; otherwise the current row count becomes the line
            // number.
            if (i == 0)
            { i = 1; }
            dr["No"] = i;
            StockCheck.Rows.Add(dr);
            MobileTable.AddTotalInfo(StockCheck, null);
        }
        else
        {
            // RowNow is a zero-based row index, so the displayed line number is RowNow + 1. The
            // replacement row is passed to AddTotalInfo instead of being added directly.
            i = Convert.ToInt32(HiddenVariables["RowNow"]);

            dr["No"] = i + 1;

            MobileTable.AddTotalInfo(StockCheck, dr);
            HiddenVariables["Modify"] = "F";
        }
        // After rebinding the list, ClearPtype empties the inputs and sets Modify to "F", so the
        // next add appends.
        PtypeLists.DataSource = StockCheck;
        PtypeLists.DataBind();
        ClearPtype();
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
        LError.Text = "";
    }
    /// <summary>
    /// 访问当前购物车中录入时的商品
    /// </summary>
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {
        int index = PtypeLists.SelectedIndex;
        // The last list entry is not an item line, so selecting it does nothing.
        if (index == PtypeLists.Items.Count - 1)
        {
            return;
        }
        TBBar.Text = StockCheck.Rows[index]["EntryCode"].ToString();
        TBPtype.Text = StockCheck.Rows[index]["FullName"].ToString();
        lblUnitV3.Text = StockCheck.Rows[index]["unit1"].ToString();
        TBQty.Text = StockCheck.Rows[index]["Qty"].ToString();
        PDQty.Text = StockCheck.Rows[index]["PDQty"].ToString();
        YKQty.Text = StockCheck.Rows[index]["YKQty"].ToString();
        // Marking the selected row for edit makes the next CommandAdd_Click replace it. The
        // session item, Total included, is rebuilt so the name check there passes.
        HiddenVariables["RowNow"] = index.ToString();
        HiddenVariables["Modify"] = "T";
        PType aptype = new PType();
        aptype.TypeId = StockCheck.Rows[index]["ptypeId"].ToString();
        aptype.FullName = StockCheck.Rows[index]["FullName"].ToString();
        aptype.UserCode = StockCheck.Rows[index]["UserCode"].ToString();
        aptype.Total =StockCheck.Rows[index]["Total"].ToString();
        Session.Contents["ptype"] = aptype;
    }
    /// <summary>
    /// 删除一种商品明细
    /// </summary>
    protected void CommandDel_Click(object sender, EventArgs e)
    {
        //判断当前行索引
        int itemNow = StockCheck.Rows.Count - 2;
        // RowNow -1 means no row was picked. The delete then targets Count - 2, the last item line
        // before the final row. Example: 4 rows gives index 2.
        if (Convert.ToInt32(HiddenVariables["RowNow"]) != -1)
        {
            itemNow = Convert.ToInt32(HiddenVariables["RowNow"]);
        }
        // With only one row, itemNow is -1 and nothing is removed.
        if (itemNow > -1)
        {
            StockCheck.Rows.RemoveAt(itemNow);
            MobileTable.AddTotalInfo(StockCheck, null);
            PtypeLists.DataSource = StockCheck;
            PtypeLists.DataBind();
            HiddenVariables["Modify"] = "F";
            HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();
            ClearPtype();
        }
    }
    /// <summary>
    /// 清空当前录入的商品信息
    /// </summary>
    protected void CommandClear_Click(object sender, EventArgs e)
    {
        ClearPtype();
    }
    /// <summary>
    /// 保存单据
    /// </summary>
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {

        // Fewer than two rows means no item line besides the final row.
        if (StockCheck.Rows.Count < 2)
        {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }
        string msg = "";
        // The registration flag from Application["IsReg"] is passed to CanSave. If it refuses, the
        // user is sent to the start page without saving.
        if (!GoodsBill.CanSave(Convert.ToBoolean(Application["IsReg"]), ref msg))
        {
            Common.MessageBox("超过入单数量，请注册正版软件后再使用！");
            Common.Redirect("~/Default.aspx");
            return;
        }
        Model.Bill bill = null;
        Model.Bill billz = null;
        // The array is one shorter than the table, because the final row is not an item line.
        Model.BillBody[] billBodies = new Model.BillBody[StockCheck.Rows.Count - 1];
        for (int i = 0; i < StockCheck.Rows.Count - 1; i++)
        {
            billBodies[i] = new Model.BillBody();
            billBodies[i].ChvPTypeID = StockCheck.Rows[i]["PTypeId"].ToString();

            billBodies[i].StockQty = decimal.Parse(StockCheck.Rows[i]["Qty"].ToString());
            billBodies[i].Qty = decimal.Parse(StockCheck.Rows[i]["YKQty"].ToString());
            billBodies[i].Total = decimal.Parse(StockCheck.Rows[i]["Total"].ToString());
            // Discount is fixed at 1 and the price and tax fields at 0. Qty carries the difference
            // and StockQty the book quantity.
            billBodies[i].Discount = 1;
            billBodies[i].Price = 0;
            billBodies[i].Total = 0;
            billBodies[i].TaxPrice = 0;
            billBodies[i].TaxTotal = 0;

            // Each header is created on the first line of its sign: billz (code prefix BS) for a
            // negative difference, bill (BY) for zero or positive. Differences -2, 3, 0 create
            // both; all non-negative leave billz null.
            if (billBodies[i].Qty < 0 && billz == null)
            {
                billz = new Model.Bill();
                billz.BillDate = DateTime.Parse(TBDate.Text).ToString("yyyy-MM-dd");


                billz.KtypeId = ((KType)Session.Contents["ktype"]).TypeId;
                billz.BillCode = GetOrderID("BS");
            }
            if (billBodies[i].Qty >= 0 && bill == null)
            {
                bill = new Model.Bill();
                bill.BillDate = DateTime.Parse(TBDate.Text).ToString("yyyy-MM-dd");


                bill.KtypeId = ((KType)Session.Contents["ktype"]).TypeId;
                bill.BillCode = GetOrderID("BY");
            }

        }

        // Both headers, either possibly null, are saved with every detail line in one call. If it
        // returns false, the user sees a message and stays on the page.
        if (BLLByCM.SavePDOrder(bill, billz, billBodies) == false)
        {
            Common.MessageBox("保存失败！");
            return;
        }
        Common.MessageBox("保存成功！");
        Common.Redirect("../Main.aspx");
        Common.AddTrialBillNum();
    }
    /// <summary>
    /// 取消单据返回主窗体
    /// </summary>
    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }
    /// <summary>
    /// 程序退出前的检查
    /// </summary>
    protected void FormTemple_Activate(object sender, EventArgs e)
    {
        // Activating this form always leaves for the main page.
        Common.Redirect("../Main.aspx");
    }
    /// <summary>
    /// 退出程序前的检查裂变表置空
    /// </summary>
    protected void ClearBill()
    {
        // Empties ptypeDt, rebuilds its summary with AddTotalInfo and rebinds the list. Then a new
        // bill code from BillOperation.GetBillCode is written into the TBCode control found by ID.
        ptypeDt.Clear();
        MobileTable.AddTotalInfo(ptypeDt, null, false, 0);
        PtypeLists.DataBind();
        (FindControl("TBCode") as System.Web.UI.MobileControls.TextBox).Text = BillOperation.GetBillCode(App.GetConStr(), "销售单", DateTime.Now, App.LoginAccountTtype);
    }

    /// <summary>
    /// Empties every item input field and the unit label, and resets Modify.
    /// </summary>
    private void ClearPtype()
    {
        this.TBBar.Text = string.Empty;
        this.TBPtype.Text = string.Empty;
        this.TBQty.Text = string.Empty;
        this.YKQty.Text = string.Empty;
        this.PDQty.Text = string.Empty;
        this.lblUnitV3.Text = string.Empty;
        // Resetting Modify means an edit started in DisplayPtype is dropped, so the next add
        // appends.
        HiddenVariables["Modify"] = "F";
    }


}
