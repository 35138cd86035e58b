/*
 * Runs a mobile stock-check bill across several forms. On the head form the user picks a date and
 * a warehouse, and choosing the warehouse opens a new check number. On the body form the user
 * finds goods by barcode or name, sees their book quantity and enters a counted quantity. The
 * chosen warehouse lives in session "ktype" and the chosen item in session "ptype", and goods
 * searches, added lines and the saved bill read them. Lines build up in StockCheck, whose final
 * row is a totals row rebuilt by MobileTable.AddTotalInfo; the hidden variables "Modify" and
 * "RowNow" decide whether the next Add appends a row or goes to a selected one, and Confirm turns
 * the item rows into a Bill saved by BLLByHH2008.SaveCheckedCount.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.MobileControls;
using MobileClassLibrary;
using Model;
using BLL;

public partial class MobileWeb_Stock_StockCheckByhhII : GoodsBill
{
    /// <summary>
    /// Decimal places passed to NumberUtils when the book quantity from the stock query is rounded.
    /// </summary>
    const int digits = 2;

    /// <summary>
    /// Shows the calendar form; Calendar1_SelectionChanged brings the user back to the head form
    /// with the picked date.
    /// </summary>
    protected void CommandDate_Click(object sender, EventArgs e)
    {
        this.ActiveForm = FormDate;
    }

    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // This short date text is what AddOneCheckTag receives and what CommandConfirm_Click
        // parses back with DateTime.Parse.
        TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        this.ActiveForm = FormHead;
    }

    protected void ActiveFormhead(object sender, EventArgs e)
    {
        this.ActiveForm = FormHead;
    }

    protected void ConvertFormbody(object sender, EventArgs e)
    {
        this.ActiveForm = FormBody;
        HiddenVariables.Contains("vip");
    }

    protected void FormIni(object sender, EventArgs e)
    {
        // Captions for the buttons that switch between head and body; each of the two forms has
        // its own pair.
        Commandhead.Text = "库存盘点单表头";
        Commandbody.Text = "库存盘点单表体";

        Commandhead1.Text = "库存盘点单表头";
        Commandbody1.Text = "库存盘点单表体";
    }

    /// <summary>
    /// Looks up goods by the entry typed in TBBar within the warehouse held in session "ktype". No
    /// match shows a message. One match fills the item fields and session "ptype" with its book
    /// stock. Several matches open the goods list, where BaseSelEd finishes the pick.
    /// </summary>
    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {
        string entryCode = TBBar.Text.Trim();

        // The head data has to pass this check before goods are searched; otherwise the user is
        // sent back to the head form.
        if (!CheckInfoBeforeSelP())
        {
            this.ActiveForm = FormHead;
            return;
        }

        dt = BLLByHH2008.GetBSGoodsTree(((BaseObject)this.Session.Contents["ktype"]).TypeId, entryCode, "");

        PtypeList.DataSource = dt;
        DataFormat.LiteDt(dt);
        PtypeList.DataBind();
        if (dt.Rows.Count == 0)
        {
            MobileClassLibrary.Common.MessageBox("无记录！");
        }
        else if (dt.Rows.Count == 1)
        {
            TBBar.Text = dt.Rows[0]["BarCode"].ToString();
            TBPtype.Text = dt.Rows[0]["FullName"].ToString();
            MobileClassLibrary.PType ptype = new MobileClassLibrary.PType();
            ptype.TypeId = dt.Rows[0]["TypeId"].ToString();
            ptype.FullName = dt.Rows[0]["FullName"].ToString();
            ptype.UserCode = dt.Rows[0]["UserCode"].ToString();

            // The book quantity and amount come from this stock query. When it returns no rows,
            // both are set to 0.
            DataTable dtStockInfo = BLLByHH2008.QueryOneGoodsStocks(ptype.TypeId);
            if (dtStockInfo.Rows.Count != 0)
            {
                // The hh20 version reports stock under differently named columns; both branches
                // round the quantity to digits places and keep the amount as text in ptype.Total.
                switch (App.softVertion)
                {
                    case SoftVersion.hh20:
                        TBQty.Text = NumberUtils.toRoundTrz(dtStockInfo.Rows[0]["库存量"].ToString(), digits);
                        ptype.Total = dtStockInfo.Rows[0]["金额"].ToString();
                        break;
                    default:
                        TBQty.Text = NumberUtils.toRoundTrz(dtStockInfo.Rows[0]["StockQty"].ToString(), digits);
                        ptype.Total = dtStockInfo.Rows[0]["Total"].ToString();
                        break;
                }
            }
            else
            {
                TBQty.Text = "0";
                ptype.Total = "0";
            }
            // CommandAdd_Click reads TypeId, UserCode and Total from this session object, so it
            // has to be stored before the user adds the line.
            this.Session["ptype"] = ptype;

            lblUnitV3.Text = dt.Rows[0]["Unit1"].ToString();
        }
        else if (dt.Rows.Count > 1)
        {
            this.ActiveForm = FormPtype;
        }
    }

    /// <summary>
    /// Runs a name search chosen by the ID of the button that fired: CommandK searches warehouses,
    /// CommandP searches goods in the chosen warehouse. Zero, one or many matches are handled as in
    /// CommandEntryCode_Click, and a single warehouse match also opens a new check number.
    /// </summary>
    protected void SelBase_Click(object sender, EventArgs e)
    {
        string err = "";
        int Type = (int)MobileClassLibrary.BaseType.仓库;
        string TypeName = "";
        switch (((Command)sender).ID)
        {
            case "CommandK":
                Type = (int)MobileClassLibrary.BaseType.仓库;
                TypeName = this.TBStock.Text.Trim();
                dt = BLLByHH2008.GetLegalStock(TypeName);
                MobileClassLibrary.DataFormat.LiteDt(dt);
                StockList.DataSource = dt;
                StockList.DataBind();
                break;
            case "CommandP":
                Type = (int)MobileClassLibrary.BaseType.商品;
                TypeName = this.TBPtype.Text.Trim();

                //检查往来和仓库
                if (!CheckInfoBeforeSelP())
                {
                    this.ActiveForm = FormHead;
                    return;
                }

                if (!string.IsNullOrEmpty(err))
                {
                    MobileClassLibrary.Common.MessageBox(err);
                    this.ActiveForm = FormBody;
                    return;
                }

                dt = BLLByHH2008.GetBSGoodsTree(((BaseObject)this.Session.Contents["ktype"]).TypeId, TypeName, "PN");

                MobileClassLibrary.DataFormat.LiteDt(dt);
                PtypeList.DataSource = dt;
                PtypeList.DataBind();
                break;
        }
        if (dt.Rows.Count == 0)
        {
            MobileClassLibrary.Common.MessageBox("无记录！");
        }
        else if (dt.Rows.Count == 1)
        {
            switch (Type)
            {
                case (int)MobileClassLibrary.BaseType.仓库:
                    TBStock.Text = dt.Rows[0]["FullName"].ToString();
                    // Later goods searches and the saved bill both take the warehouse from this
                    // session value.
                    this.Session.Contents["ktype"] = MobileClassLibrary.BaseConvert.GetBase(dt.Rows[0], MobileClassLibrary.BaseType.仓库);

                    //添加一张单据
                    DataTable dt4 = BLLByHH2008.AddOneCheckTag(TBDate.Text);//刷新单号
                    // The tag call returns a date and the new bill number; when it returns no row,
                    // both fields keep their old values.
                    if (dt4.Rows.Count != 0)
                    {
                        TBDate.Text = dt4.Rows[0]["date"].ToString();
                        lblTag.Text = dt4.Rows[0]["updatetag"].ToString();
                    }

                    break;
                case (int)MobileClassLibrary.BaseType.商品:
                    TBBar.Text = dt.Rows[0]["BarCode"].ToString();
                    TBPtype.Text = dt.Rows[0]["FullName"].ToString();

                    lblUnitV3.Text = dt.Rows[0]["Unit1"].ToString();

                    MobileClassLibrary.PType ptype = new MobileClassLibrary.PType();
                    ptype.TypeId = dt.Rows[0]["TypeId"].ToString();
                    ptype.FullName = dt.Rows[0]["FullName"].ToString();
                    ptype.UserCode = dt.Rows[0]["UserCode"].ToString();

                    DataTable dtStockInfo = BLLByHH2008.QueryOneGoodsStocks(ptype.TypeId);
                    if (dtStockInfo.Rows.Count != 0)
                    {
                        // Same version switch as in CommandEntryCode_Click.
                        switch (App.softVertion)
                        {
                            case SoftVersion.hh20:
                                TBQty.Text = NumberUtils.toRoundTrz(dtStockInfo.Rows[0]["库存量"].ToString(), digits);
                                ptype.Total = dtStockInfo.Rows[0]["金额"].ToString();
                                break;
                            default:
                                TBQty.Text = NumberUtils.toRoundTrz(dtStockInfo.Rows[0]["StockQty"].ToString(), digits);
                                ptype.Total = dtStockInfo.Rows[0]["Total"].ToString();
                                break;
                        }
                    }
                    else
                    {
                        TBQty.Text = "0";
                        ptype.Total = "0";
                    }
                    this.Session["ptype"] = ptype;
                    break;
            }
        }
        else if (dt.Rows.Count > 1)
        {
            // Several matches send the user to the list form for the type that was searched.
            switch (Type)
            {
                case (int)MobileClassLibrary.BaseType.单位:
                    this.ActiveForm = FormBtype;
                    break;
                case (int)MobileClassLibrary.BaseType.员工:
                    this.ActiveForm = FormE;
                    break;
                case (int)MobileClassLibrary.BaseType.仓库:
                    this.ActiveForm = FormStock;
                    break;
                case (int)MobileClassLibrary.BaseType.商品:
                    this.ActiveForm = FormPtype;
                    break;
            }
        }
    }

    //选一个基础信息以后
    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e)
    {
        string err = "";

        // A warehouse pick takes the name from column 3 of the list item and loads the warehouse
        // by that name, then opens a new check number. A goods pick reads named fields and loads
        // the book stock as in CommandEntryCode_Click.
        switch (((ObjectList)sender).ID)
        {
            case "StockList":
                TBStock.Text = e.ListItem[3];

                this.Session.Contents["ktype"] = BaseConvert.GetBaseByName(e.ListItem[3], MobileClassLibrary.BaseType.仓库, App.GetConStr(), ref err);

                //添加一张单据
                DataTable dt5 = BLLByHH2008.AddOneCheckTag(TBDate.Text);//刷新单号
                if (dt5.Rows.Count != 0)
                {
                    TBDate.Text = dt5.Rows[0]["date"].ToString();
                    lblTag.Text = dt5.Rows[0]["updatetag"].ToString();
                }

                break;
            case "PtypeList":
                TBBar.Text = e.ListItem["BarCode"];
                TBPtype.Text = e.ListItem["FullName"];
                MobileClassLibrary.PType ptype = new MobileClassLibrary.PType();
                ptype.TypeId = e.ListItem["TypeId"];
                ptype.FullName = e.ListItem["FullName"];
                ptype.UserCode = e.ListItem["UserCode"];

                DataTable dtStockInfo = BLLByHH2008.QueryOneGoodsStocks(ptype.TypeId);
                if (dtStockInfo.Rows.Count != 0)
                {
                    // Same version switch as in CommandEntryCode_Click.
                    switch (App.softVertion)
                    {
                        case SoftVersion.hh20:
                            TBQty.Text = NumberUtils.toRoundTrz(dtStockInfo.Rows[0]["库存量"].ToString(), digits);
                            ptype.Total = dtStockInfo.Rows[0]["金额"].ToString();
                            break;
                        default:
                            TBQty.Text = NumberUtils.toRoundTrz(dtStockInfo.Rows[0]["StockQty"].ToString(), digits);
                            ptype.Total = dtStockInfo.Rows[0]["Total"].ToString();
                            break;
                    }
                }
                else
                {
                    TBQty.Text = "0";
                    ptype.Total = "0";
                }

                this.Session["ptype"] = ptype;
                lblUnitV3.Text = e.ListItem["Unit1"];
                break;
        }
        // After a goods pick the user goes on to the body form to enter the count; a warehouse
        // pick returns to the head form.
        switch (((ObjectList)sender).ID)
        {
            case "PtypeList":
                this.ActiveForm = FormBody;
                break;
            default:
                this.ActiveForm = FormHead;
                break;
        }
    }

    /// <summary>
    /// Checks the entry fields, then builds a StockCheck row from them and from session "ptype".
    /// The row is either appended (Modify "F") or handed to MobileTable.AddTotalInfo for the row
    /// chosen in DisplayPtype (Modify "T").
    /// </summary>
    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(TBPtype.Text.Trim()))
        {
            MobileClassLibrary.Common.MessageBox("商品不能为空！");
            return;
        }

        if (string.IsNullOrEmpty(PDQty.Text.Trim()))
        {
            MobileClassLibrary.Common.MessageBox("盘点数量不能为空！");
            return;
        }

        // Non-numeric counts are refused before any row is built.
        Decimal PDNUM = 0;
        if (!Decimal.TryParse(PDQty.Text.Trim(), out PDNUM))
        {
            MobileClassLibrary.Common.MessageBox("盘点数量必须是数字！");
            return;
        }

        // Session "ptype" is set whenever an item is chosen or a row is picked; adding a line
        // before any item was chosen is refused here when the session value is null.
        if (this.Session.Contents["ptype"] == null)
        {
            MobileClassLibrary.Common.MessageBox("商品不能为空！");
            return;
        }
        string tTypeId = ((PType)this.Session.Contents["ptype"]).TypeId;

        DataRow dr = StockCheck.NewRow();
        dr["EntryCode"] = TBBar.Text;
        dr["UserCode"] = ((PType)this.Session.Contents["ptype"]).UserCode;
        dr["FullName"] = TBPtype.Text;
        dr["Unit1"] = lblUnitV3.Text;
        // A blank book quantity is stored in the row as "0".
        dr["QTY"] = string.IsNullOrEmpty(TBQty.Text.Trim()) ? "0" : TBQty.Text;
        dr["PDQty"] = NumberUtils.toRoundTrz(PDQty.Text, 2);
        dr["Total"] = ((PType)this.Session.Contents["ptype"]).Total;

        if (string.IsNullOrEmpty(TBQty.Text.Trim()))
        {
            TBQty.Text = "0";
        }

        if (string.IsNullOrEmpty(PDQty.Text.Trim()))
        {
            PDQty.Text = "0";
        }

        // Gain or loss is counted minus book quantity. For example, book 10 and counted 12.5 give
        // 0 - 10 + 12.5 = 2.5, and a shortfall comes out negative. Both texts were set to "0" just
        // above when blank, so the parse sees a number.
        dr["YKQty"] = NumberUtils.toRoundEndTrz(Convert.ToString(0 - decimal.Parse(TBQty.Text) + decimal.Parse(PDQty.Text)), 2);
        dr["PTypeId"] = tTypeId;


        // Rows.Count includes the totals row, so it equals the 1-based number of the new line: one
        // item plus totals gives 2. An empty table gives 0, which is raised to 1.
        Int32 No = StockCheck.Rows.Count;

        if (HiddenVariables["Modify"].ToString() == "F")
        {
            // Each goods item may appear only once in the bill; this check is skipped when a
            // selected row is being edited.
            if (StockCheck.Select("ptypeid='" + tTypeId + "'").Length != 0)
            {
                MobileClassLibrary.Common.MessageBox("不能录入相同的商品！");
                return;
            }
            if (No == 0)
            {
                No = 1;
            }
            dr["No"] = No;
            StockCheck.Rows.Add(dr);
            // Rebuilds the totals row so it stays last after the new item.
            MobileTable.AddTotalInfo(StockCheck, null);
        }
        else
        {
            No = Convert.ToInt32(HiddenVariables["RowNow"]);
            dr["No"] = No + 1;
            MobileTable.AddTotalInfo(StockCheck, dr);

            HiddenVariables["Modify"] = "F";
        }



        PtypeLists.DataSource = StockCheck;
        PtypeLists.DataBind();

        ClearPtype();
        // For three rows (two items and totals) this gives 1, the index of the last item.
        HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString(); //跳到最后
        LError.Text = "";
    }

    /// <summary>
    /// Loads a picked bill line back into the entry fields and session "ptype", and sets Modify to
    /// "T" so the next Add goes to that row. Picking the last list item, the totals row, does
    /// nothing.
    /// </summary>
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {
        int SelectedIndex = PtypeLists.SelectedIndex;
        if (SelectedIndex == PtypeLists.Items.Count - 1)
        {
            return;
        }
        TBBar.Text = StockCheck.Rows[SelectedIndex]["EntryCode"].ToString();
        TBPtype.Text = StockCheck.Rows[SelectedIndex]["FullName"].ToString();
        lblUnitV3.Text = StockCheck.Rows[SelectedIndex]["unit1"].ToString();
        TBQty.Text = StockCheck.Rows[SelectedIndex]["Qty"].ToString();
        PDQty.Text = StockCheck.Rows[SelectedIndex]["PDQty"].ToString();
        YKQty.Text = StockCheck.Rows[SelectedIndex]["YKQty"].ToString();
        HiddenVariables["RowNow"] = SelectedIndex.ToString();
        HiddenVariables["Modify"] = "T";

        MobileClassLibrary.PType ptype = new MobileClassLibrary.PType();
        ptype.TypeId = StockCheck.Rows[SelectedIndex]["ptypeId"].ToString();
        ptype.FullName = StockCheck.Rows[SelectedIndex]["FullName"].ToString();
        ptype.UserCode = StockCheck.Rows[SelectedIndex]["UserCode"].ToString();
        ptype.Total = StockCheck.Rows[SelectedIndex]["Total"].ToString();

        this.Session.Contents["ptype"] = ptype;
    }

    /// <summary>
    /// Removes the row at RowNow, or the last item row when RowNow is -1. With only the totals row
    /// left, Count - 2 is -1 and nothing is removed; otherwise totals are rebuilt and the list
    /// rebound.
    /// </summary>
    protected void CommandDel_Click(object sender, EventArgs e)
    {
        int rowNow = Convert.ToInt32(HiddenVariables["RowNow"]);
        if (rowNow == -1)
        {
            rowNow = StockCheck.Rows.Count - 2;
        }
        if (rowNow != -1)
        {
            StockCheck.Rows.RemoveAt(rowNow);
            MobileTable.AddTotalInfo(StockCheck, null);
            PtypeLists.DataSource = StockCheck;
            PtypeLists.DataBind();

            HiddenVariables["Modify"] = "F";
            HiddenVariables["RowNow"] = (ptypeDt.Rows.Count - 2).ToString();  //跳到最后
            ClearPtype();
        }
    }

    protected void CommandClear_Click(object sender, EventArgs e)
    {
        ClearPtype();
    }

    /// <summary>
    /// Checks the head form and requires at least one item row besides the totals row. It then
    /// applies the registration limit through GoodsBill.CanSave, saves the bill and returns to the
    /// main page.
    /// </summary>
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        //formHead有效性
        bool err = Validates.IsValidBill();
        // IsValidBill returns true when something is wrong, so true stops the save.
        if (err)
        {
            return;
        }

        //formBody是否有商品
        if (StockCheck.Rows.Count < 2)
        {
            MobileClassLibrary.Common.MessageBox("请至少选择一种商品！");
            return;
        }

        //验证试用版是否可以保存
        string CanSaveMessage = "";
        // When the limit is reached, the user is sent to the login page instead of saving.
        if (!GoodsBill.CanSave(Convert.ToBoolean(base.Application["IsReg"]), ref CanSaveMessage))
        {
            MobileClassLibrary.Common.MessageBox("超过入单数量，请注册正版软件后再使用！");
            MobileClassLibrary.Common.Redirect("~/login.aspx");
            return;
        }

        //保存
        Bill bill = new Bill();
        // The date text is parsed and saved in yyyy-MM-dd form; the bill code is the tag shown
        // after AddOneCheckTag.
        bill.BillDate = DateTime.Parse(this.TBDate.Text).ToString("yyyy-MM-dd");
        bill.KtypeId = ((BaseObject)this.Session.Contents["ktype"]).TypeId;
        bill.BillCode = lblTag.Text;

        // StockCheck 最后一行是 MobileTable.AddTotalInfo 加的合计行，表体少一行，循环到合计行之前为止
        BillBody[] bodyArr = new BillBody[StockCheck.Rows.Count - 1];//不要取最后一行
        for (int i = 0; i < StockCheck.Rows.Count - 1; i++)
        {
            bodyArr[i] = new BillBody();
            bodyArr[i].ChvPTypeID = StockCheck.Rows[i]["PTypeId"].ToString();
            // Qty holds the book quantity and PDQty the counted one; Total is the amount the stock
            // query gave when the item was picked.
            bodyArr[i].StockQty = Decimal.Parse(StockCheck.Rows[i]["Qty"].ToString());
            bodyArr[i].Qty = Decimal.Parse(StockCheck.Rows[i]["PDQty"].ToString());
            bodyArr[i].Total = Decimal.Parse(StockCheck.Rows[i]["Total"].ToString());
        }


        // On a failed save the method returns and the page keeps its current lines.
        if (!BLLByHH2008.SaveCheckedCount(bill, bodyArr))
        {
            Common.MessageBox("保存失败！");
            return;
        }

        Common.MessageBox("保存成功！");


        Common.Redirect("../Main.aspx");
    }

    /// <summary>
    /// Leaves the bill without saving and returns to the main page.
    /// </summary>
    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    /// <summary>
    /// Activating this form redirects straight to the main page.
    /// </summary>
    protected void FormTemple_Activate(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    protected void ClearBill()
    {
        // Empties ptypeDt, restores its totals row through the longer AddTotalInfo overload,
        // rebinds the list, and puts a code from BillOperation.GetBillCode for the current time
        // into the TBCode box.
        ptypeDt.Clear();
        MobileTable.AddTotalInfo(ptypeDt, null, false, 0);
        PtypeLists.DataBind();
        (this.FindControl("TBCode") as System.Web.UI.MobileControls.TextBox).Text = BillOperation.GetBillCode(App.GetConStr(), "销售单", System.DateTime.Now, App.LoginAccountTtype);
    }

    //清空资料
    private void ClearPtype()
    {
        // Blanks every item entry field and sets Modify to "F", so the next Add appends a new row
        // rather than going to a selected one.
        TBBar.Text = string.Empty;
        TBPtype.Text = string.Empty;
        TBQty.Text = string.Empty;
        YKQty.Text = string.Empty;
        PDQty.Text = string.Empty;
        lblUnitV3.Text = string.Empty;

        HiddenVariables["Modify"] = "F";
    }
}
