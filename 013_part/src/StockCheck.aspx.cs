/*
 * Builds and saves a stock-count bill on a mobile web-forms page. The header sets a handler, a
 * warehouse and a date, and the body collects products with book and counted quantities.
 * Selections come back from search controls or ObjectLists, and each handler moves the user
 * between forms by setting ActiveForm. Body rows live in the StockCheck table, whose last row is
 * treated as the totals row, so both selection and saving skip it. ViewState holds the chosen
 * batch and the list of product ids already added, and CommandAdd_Click reads and resets both
 * before adding a row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using MobileClassLibrary;
using AppCodeCommon;
using BLL;
using Model;

/// <summary>
/// 库存盘点。
/// </summary>
public partial class MobileWeb_Stock_StockCheck : GoodsBill, System.Web.SessionState.IRequiresSessionState
{
    #region 变量
    /// <summary>
    /// 小数位数
    /// </summary>
    private const int digits = 2;
    //记下选择的商品是否要选择批次。
    private bool CheckPriceTrack
    {
        // An absent entry reads as false, so a fresh page needs no batch until one is picked in
        // the batch list.
        get { return this.ViewState["CheckPriceTrack"] != null && (bool)this.ViewState["CheckPriceTrack"]; }
        set { this.ViewState["CheckPriceTrack"] = value; }
    }
    //记下商品的成本价
    private string GoodsCostPrice
    {
        // "-1" marks that no batch price has been chosen; CommandAdd_Click tests for it and writes
        // it back after each row.
        get { return (this.ViewState["GoodsCostPrice"] as string) ?? "-1"; }
        set { this.ViewState["GoodsCostPrice"] = value; }
    }
    //记下商品的批号
    private string GoodsNumber
    {
        get { return (this.ViewState["GoodsNumber"] as string) ?? ""; }
        set { this.ViewState["GoodsNumber"] = value; }
    }
    #endregion

    #region 加载事件

    /// <summary>
    /// 入口函数
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        // Handlers attached by code are not kept between requests, so the four subscriptions below
        // run on every load, postbacks included.
        base.OnLoad(e);

        // In the simple edition the quantity-mode list is hidden, and GetQty then always reads the
        // plain Qty column.
        if (App.softVertion == SoftVersion.简易型)
            ifwx.Visible = false;

        //绑定选择经手人的事件
        EtypeControl1.SelectedEtype_Click += EtypeControl1_SelectedEtype_Click;
        //绑定选择仓库的事件
        StypeControl.SelectedStype_Click += StypeControl_SelectedStype_Click;
        //绑定选择商品的事件
        PtypeControl.SelectedPtype_Click += PtypeControl_SelectedPtype_Click;
        //选择批次完成
        this.BuySequenceControl1.SelectedBuySequence_Click += BuySequenceControl1_SelectedBuySequence_Click;
    }

    /// <summary>
    /// Fires after a batch is picked in BuySequence; the batch's quantity replaces the book
    /// quantity already shown for the product.
    /// </summary>
    void BuySequenceControl1_SelectedBuySequence_Click(object sender, ObjectListSelectEventArgs e)
    {
        // These batch values are kept in the page's view state, so they belong to this page only.
        CheckPriceTrack = true;
        GoodsCostPrice = e.ListItem["Price"].ToString();
        GoodsNumber = e.ListItem["GoodsNumber"].ToString();
        TBQty.Text = e.ListItem["Qty"].ToString();
        // Production and expiry dates are set on the current product so that CommandAdd_Click
        // copies them into the new row.
        PType ptypeInfo = base.Ptype;
        ptypeInfo.ProduceDate = e.ListItem["producedate"].ToString();
        ptypeInfo.ValidDate = e.ListItem["validdate"].ToString();
        base.Ptype = ptypeInfo;
        base.ActiveForm = this.FormBody;
    }

    /// <summary>
    /// Looks up the handler record by the full name that the control returns, then goes back to the
    /// header form.
    /// </summary>
    void EtypeControl1_SelectedEtype_Click(object sender, EventArgs e)
    {
        string fullName = EtypeControl1.RetPtypeInfo.FullName;
        string msg = "";

        TBE.Text = fullName;
        base.Etype = (MobileClassLibrary.EType)MobileClassLibrary.BaseConvert.GetEtypeBaseInfo
                                        (fullName, MobileClassLibrary.BaseType.EType, ref msg);

        base.ActiveForm = FormHead;
    }
    #endregion

    #region 选择日期
    protected void CommandDate_Click(object sender, EventArgs e)
    {
        this.ActiveForm = FormDate;
    }

    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // The date is written in the current culture's short format; CommandConfirm_Click reads it
        // back with DateTime.Parse under the same culture.
        this.TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        this.ActiveForm = FormHead;
    }

    protected void ActiveFormhead(object sender, EventArgs e)
    {
        this.ActiveForm = FormHead;
    }

    protected void ConvertFormbody(object sender, EventArgs e)
    {
        this.ActiveForm = FormBody;
    }
    #endregion

    #region 其他加载

    protected void FormIni(object sender, System.EventArgs e)
    {
        Commandhead.Text = "库存盘点单表头";
        Commandbody.Text = "库存盘点单表体";
        Commandhead1.Text = "库存盘点单表头";
        Commandbody1.Text = "库存盘点单表体";
    }

    /// <summary>
    /// 加载仓库界面。
    /// </summary>
    protected void CommandK_Click(object sender, EventArgs e)
    {
        // Searches the warehouses the logged-in operator may use, and fills the warehouse list
        // form before showing it.
        Model.SearchStype searchstype = new Model.SearchStype();
        searchstype.SearchType = "stock";
        searchstype.Parid = "";
        searchstype.OperatorID = App.LoginUser.TypeId;                 //本机的ID
        string searchname = TBStock.Text.Trim();
        string fullNameOrUserCode = "";
        searchstype.FullName = searchname;
        searchstype.BillName = Label16.Text.Trim();
        // With an empty box the search mode stays an empty string; only typed text switches it to
        // matching by full name or user code.
        if (searchname != "")
        {
            fullNameOrUserCode = "FullNameOrUserCode";
        }
        searchstype.SearchMode = fullNameOrUserCode;
        StypeControl.ExecuteSearch(searchstype);
        base.ActiveForm = this.FormStock;
    }

    /// <summary>
    /// 选择仓库
    /// </summary>
    void StypeControl_SelectedStype_Click(object sender, EventArgs e)
    {
        // The control returns only a full name, so the warehouse record is fetched again by that
        // name from the database.
        string usercode = "";
        string fullname = StypeControl.RetStypeInfo.FullName;
        TBStock.Text = fullname;
        base.Ktype = (MobileClassLibrary.KType)MobileClassLibrary.BaseConvert.GetBaseByName
                                        (fullname, MobileClassLibrary.BaseType.KType, App.GetConStr(), ref usercode);
        base.ActiveForm = FormHead;
    }

    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {
        // CheckHead shows its own message, so this handler just stops when the header is
        // incomplete.
        if (!CheckHead) return;

        Model.SearchPtype searchptype
            = new Model.SearchPtype("34", TBStock.Text,
                                    "ptype", "", TBDate.Text, TBE.Text, "", TBPtype.Text, App.LoginUser.TypeId);
        searchptype.SearchMode = "fullname";
        this.PtypeControl.ExecuteSearch(searchptype);
        base.ActiveForm = this.FormPtype;
    }
    #endregion

    #region  基础资料（经手人，仓库，商品）选择
    /// <summary>
    /// 入口
    /// </summary>
    protected void SelBase_Click(object sender, EventArgs e)
    {
        string msg = "";
        MobileClassLibrary.BaseType baseType = BaseType.KType;
        //获得查找的内容
        string name = "";

        // The clicked command's ID picks what to browse; the handler branch shows its list form
        // and returns at once, unlike the others.
        switch (((Command)sender).ID)
        {
            case "CommandEtype"://浏览法选择经手人
                //调用控件
                Model.SearchEtype et = new Model.SearchEtype();
                et.SearchType = "etype";
                et.SearchValue = TBE.Text;
                et.OperatorID = App.LoginUser.TypeId;
                EtypeControl1.EtypeShow(et);
                //跳转到经手人操作界面
                base.ActiveForm = this.FormE;
                return;

            case "CommandBtype"://浏览法选择供应商
                baseType = BaseType.BType;
                name = "";
                //查询供应商列表
                dt = BllByV3.GetLegelSupplier(((Model.User)Session.Contents["CurUser"]).TypeId, name);
                MobileClassLibrary.DataFormat.LiteDt(dt);
                break;

            case "CommandK"://浏览法选择仓库
                baseType = BaseType.KType;
                name = TBStock.Text.Trim();
                //查询仓库表
                dt = BllByV3.GetLegalStock(((Model.User)Session.Contents["CurUser"]).TypeId, name);
                MobileClassLibrary.DataFormat.LiteDt(dt);
                break;

            case "CommandP"://浏览法选择商品
                baseType = BaseType.PType;
                name = TBPtype.Text.Trim();
                // CheckInfoBeforeSelP decides whether products may be browsed yet; if not, the
                // user is sent back to the header.
                if (!CheckInfoBeforeSelP())
                {
                    base.ActiveForm = FormHead;
                    return;
                }
                if (App.softVertion == SoftVersion.简易型)
                {
                    //商品列表
                    dt = BllByV3.Web_SearchOnePv419
                        (TBStock.Text, App.LoginUser.TypeId, name, "PN");//查询商品
                }
                else
                {
                    //商品列表
                    dt = BllByV3.Web_SearchOneP
                        (TBStock.Text, App.LoginUser.TypeId, name, "PN");//查询商品
                }
                if (msg != "")
                {
                    Common.MessageBox(msg);
                    base.ActiveForm = FormBody;
                    return;
                }
                MobileClassLibrary.DataFormat.LiteDt(dt);
                break;
            default:
                break;
        }

        // The result in dt decides the flow: no rows shows a message, one row is filled in
        // directly, and more rows open the matching list form.
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }

        if (dt.Rows.Count == 1)
        {//直接填写
            switch (baseType)
            {
                case BaseType.KType:
                    TBStock.Text = dt.Rows[0]["FullName"].ToString();
                    base.Ktype = (MobileClassLibrary.KType)MobileClassLibrary.BaseConvert.GetBase
                                        (dt.Rows[0], MobileClassLibrary.BaseType.KType);
                    break;

                case BaseType.EType:
                    TBE.Text = dt.Rows[0]["FullName"].ToString();
                    base.Etype = (MobileClassLibrary.EType)MobileClassLibrary.BaseConvert.GetBase
                                        (dt.Rows[0], MobileClassLibrary.BaseType.EType);
                    break;

                case BaseType.PType:
                    TBBar.Text = dt.Rows[0]["EntryCode"].ToString();
                    TBPtype.Text = dt.Rows[0]["FullName"].ToString();
                    // The first option of ifwx picks the WxQty column as the book quantity;
                    // otherwise Qty is used. toCutZero formats the text before display.
                    if (ifwx.Items[0].Selected)
                        TBQty.Text = NumberUtils.toCutZero(dt.Rows[0]["WxQty"].ToString());
                    else
                        TBQty.Text = NumberUtils.toCutZero(dt.Rows[0]["Qty"].ToString());
                    lblUnitV3.Text = dt.Rows[0]["Unit1"].ToString();
                    base.Ptype = (MobileClassLibrary.PType)MobileClassLibrary.BaseConvert.GetBase
                                        (dt.Rows[0], MobileClassLibrary.BaseType.PType);
                    break;
            }

            return;
        }

        if (dt.Rows.Count > 1)
        {
            switch (baseType)
            {
                case BaseType.BType:
                    base.ActiveForm = FormBtype;
                    break;

                case BaseType.EType:
                    base.ActiveForm = FormE;
                    break;

                case BaseType.KType:
                    base.ActiveForm = FormStock;
                    break;

                case BaseType.PType:
                    base.ActiveForm = this.FormPtype;
                    break;

                default:
                    return;
            }
        }
    }

    /// <summary>
    /// 辅助上一个方法进行ObjectList列表选择
    /// </summary>
    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e)
    {
        string usercode = "";
        // EList and StockList give the full name at field index 3, while PtypeList is read by
        // field name.
        switch (((ObjectList)sender).ID)
        {
            case "EList":
                TBE.Text = e.ListItem[3];
                base.Etype = (MobileClassLibrary.EType)MobileClassLibrary.BaseConvert.GetBaseByName
                                            (e.ListItem[3], MobileClassLibrary.BaseType.EType, App.GetConStr(), ref usercode);
                break;

            case "StockList":
                TBStock.Text = e.ListItem[3];
                base.Ktype = (MobileClassLibrary.KType)MobileClassLibrary.BaseConvert.GetBaseByName
                                            (e.ListItem[3], MobileClassLibrary.BaseType.KType, App.GetConStr(), ref usercode);
                break;

            case "PtypeList":
                TBBar.Text = e.ListItem["EntryCode"];
                TBPtype.Text = e.ListItem["FullName"];
                base.Ptype = (MobileClassLibrary.PType)MobileClassLibrary.BaseConvert.GetBaseByName
                                            (e.ListItem["FullName"], MobileClassLibrary.BaseType.PType, App.GetConStr(), ref usercode);
                if (ifwx.Items[0].Selected)
                    TBQty.Text = NumberUtils.toCutZero(e.ListItem["WxQty"].ToString());
                else
                    TBQty.Text = NumberUtils.toCutZero(e.ListItem["Qty"].ToString());
                lblUnitV3.Text = e.ListItem["Unit1"];
                break;

            default:
                break;
        }

        // A product choice returns to the body form, and any other choice returns to the header.
        if (((ObjectList)sender).ID != "PtypeList")
            base.ActiveForm = FormHead;
        else
            base.ActiveForm = this.FormBody;
    }
    #endregion

    #region 表体方法
    /// <summary>
    /// 添加
    /// </summary>
    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        // The PageChecker calls throw on bad input, and every exception in this method ends in the
        // catch below as a message box, with no row added.
        try
        {
            //检查填写完整性。
            PageChecker.CheckEmptyField(TBPtype, "商品");
            PageChecker.CheckEmptyField(PDQty, "盘点数量");
            // Only the counted quantity is checked as a number; TBQty is parsed below without a
            // check.
            PageChecker.CheckNumberField(PDQty, "盘点数量必须是数字！");
            //将数据挂载到dataTable上
            string ptypid = Ptype.TypeId;
            //检查是否已经有该商品

            HasPTypId(ptypid);

            DataRow row = StockCheck.NewRow();
            row["PTypeId"] = Ptype.TypeId;
            row["EntryCode"] = Ptype.EntryCode;
            row["UserCode"] = Ptype.UserCode;
            row["FullName"] = Ptype.FullName;
            row["Unit1"] = Ptype.Unit1;
            row["ProduceDate"] = Ptype.ProduceDate;
            row["ValidDate"] = Ptype.ValidDate;
            row["QTY"] = TBQty.Text;
            row["PDQty"] = PDQty.Text;
            //批次管理检察.
            if (CheckPriceTrack)
                if (GoodsCostPrice == "-1")
                    throw new Exception("请选择批次.");
            // The batch flag is reset as soon as one row has used it, so the next product is not
            // held to a batch chosen for this one. The price and batch number are reset too, so a
            // later row without a batch choice does not carry the last values.
            CheckPriceTrack = false;
            row["GoodsCostPrice"] = GoodsCostPrice;
            row["GoodsNumber"] = GoodsNumber;
            GoodsCostPrice = "-1";
            GoodsNumber = "";

            //数量为null
            if (String.IsNullOrEmpty(TBQty.Text.Trim()))
                TBQty.Text = "0";

            if (String.IsNullOrEmpty(PDQty.Text.Trim()))
                PDQty.Text = "0";

            // Difference equals counted minus book: with book 10 and counted 7, YKQty is "-3";
            // with book 4 and counted 6, it is "2".
            row["YKQty"] = Convert.ToString(0 - decimal.Parse(TBQty.Text) + decimal.Parse(PDQty.Text));
            // drno is filled only when a row was opened through DisplayPtype; ClearPtype empties
            // it after each add.
            row["no"] = base.drno;
            MobileTable.DataTableAddRow(StockCheck, row);
            //绑定数据
            PtypeLists.DataSource = StockCheck;
            PtypeLists.DataBind();
            ClearPtype();
        }
        catch (Exception ex)
        {
            Common.MessageBox(ex.Message);
        }
    }

    /// <summary>
    /// 添加商品的时候，检测该表中是否已经存在该商品的ID，如果已经存在则报错。
    /// </summary>
    /// <param name="ptypeid">最新添加的商品。</param>
    private void HasPTypId(string ptypeid)
    {
        // When batch control is on, the same product may appear on several rows, so nothing is
        // checked or recorded.
        if (BLL_ProductV3.HasBuySequenceControl())
            return;
        if (this.ViewState["ptypeids"] != null)
        {
            // Ids are stored as ",id1,id2", so any match starts at position 1 or later; for
            // ",12,34" a search for "34" returns 4, which counts as a duplicate.
            if (this.ViewState["ptypeids"].ToString().IndexOf(ptypeid) > 0)
                throw new Exception("已经存在相同的商品，请重新选择。");
        }
        // On the first call the entry is null, and object-plus-string concatenation treats it as
        // empty, giving ",id".
        this.ViewState["ptypeids"] += "," + ptypeid;
    }

    private void RemovePtypeid(string ptypeid)
    {
        if (this.ViewState["ptypeids"] == null)
            return;
        string s = this.ViewState["ptypeids"].ToString();
        // Removes ",id" from the list, so a product opened for editing passes the duplicate check
        // when it is added again.
        this.ViewState["ptypeids"] = s.Replace("," + ptypeid, "");
    }

    /// <summary>
    /// 表体的选择
    /// </summary>
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {
        int SelIndex = PtypeLists.SelectedIndex;
        // The last item is the totals row, which has no product to load.
        if (SelIndex == PtypeLists.Items.Count - 1)//如果选择的是合计行，则直接退出这个方法。
        {
            return;
        }

        TBBar.Text = StockCheck.Rows[SelIndex]["EntryCode"].ToString();
        TBPtype.Text = StockCheck.Rows[SelIndex]["FullName"].ToString();
        lblUnitV3.Text = StockCheck.Rows[SelIndex]["unit1"].ToString();
        TBQty.Text = StockCheck.Rows[SelIndex]["Qty"].ToString();
        PDQty.Text = StockCheck.Rows[SelIndex]["PDQty"].ToString();
        YKQty.Text = StockCheck.Rows[SelIndex]["YKQty"].ToString();
        //当前商品id,从viewstate中移除
        RemovePtypeid(StockCheck.Rows[SelIndex]["PTypeId"].ToString());
        base.HiddenVariables["RowNow"] = SelIndex.ToString();
        // RowNow and Modify tell the shared table helpers which row is open for editing.
        base.HiddenVariables["Modify"] = "T";
        base.drno = StockCheck.Rows[SelIndex]["no"].ToString();	//还原采购流水号，以便于调价记录数据库
        Ptype.FullName = StockCheck.Rows[SelIndex]["FullName"].ToString();
        Ptype.UserCode = StockCheck.Rows[SelIndex]["UserCode"].ToString();
        Ptype.Unit1 = StockCheck.Rows[SelIndex]["unit1"].ToString();
        Ptype.TypeId = StockCheck.Rows[SelIndex]["PTypeId"].ToString();
    }

    /// <summary>
    /// 删除
    /// </summary>
    protected void CommandDel_Click(object sender, EventArgs e)
    {
        // Deleting does not touch the ptypeids list; a row opened through DisplayPtype already had
        // its id removed there.
        MobileTable.DataTableDelRow(StockCheck);
        //绑定数据
        PtypeLists.DataSource = StockCheck;
        PtypeLists.DataBind();
        ClearPtype();
    }

    /// <summary>
    /// 清空
    /// </summary>
    protected void CommandClear_Click(object sender, EventArgs e)
    {
        ClearPtype();
    }
    #endregion

    #region 最终确认
    /// <summary>
    /// 库存盘点单生成
    /// </summary>
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        // Saving stops whenever IsValidBill returns true.
        bool v = Validates.IsValidBill();
        if (v)
            return;
        // Fewer than two rows means only the totals row exists, so no product has been entered.
        if (StockCheck.Rows.Count < 2)
        {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }

        // A bill dated before the start of the current period is refused, and the message shows
        // that start date.
        if (DateTime.Parse(TBDate.Text) < DateTime.Parse(MobileClassLibrary.ZT.orderDate))
        {
            string msg = String.Format("录单日期小于本期开始日期，不能保存！本期开始时间为{0}", MobileClassLibrary.ZT.orderDate);
            Common.MessageBox(msg);
            return;
        }
        //构建单据对象
        Bill billInfo = new Bill();
        billInfo.BillCode = TBCode.Text;
        billInfo.BillDate = DateTime.Parse(TBDate.Text).ToString("yyyy-MM-dd");
        billInfo.KtypeId = base.Ktype.TypeId;
        billInfo.EtypeId = base.Etype.TypeId;
        billInfo.Comment = TBComment.Text;
        // The first quantity option is saved as CheckE = "true"; with any other option CheckE is
        // left unset.
        if (ifwx.Items[0].Selected)
            billInfo.CheckE = "true";
        //构建单据子表实体对象
        BillBody[] billBodyInfo = new BillBody[StockCheck.Rows.Count - 1];
        //用循环来初始化这个数组
        for (int i = 0; i < StockCheck.Rows.Count - 1; i++)
        {
            billBodyInfo[i] = new BillBody();
            billBodyInfo[i].ChvPTypeID = StockCheck.Rows[i]["PTypeId"].ToString();
            // The saved quantity is the counted amount, not the difference.
            billBodyInfo[i].Qty = decimal.Parse(StockCheck.Rows[i]["PDQty"].ToString());
            billBodyInfo[i].GoodsNumber = StockCheck.Rows[i]["GoodsNumber"].ToString();
            billBodyInfo[i].GoodsCostPrice = StockCheck.Rows[i]["GoodsCostPrice"].ToString();
            billBodyInfo[i].ProduceDate = StockCheck.Rows[i]["ProduceDate"].ToString();
            billBodyInfo[i].ValidDate = StockCheck.Rows[i]["ValidDate"].ToString();
        }
        //调用单据bll,将单据插入数据库
        if (!BllByV3.StockCheckSave(billInfo, billBodyInfo))
        {
            Common.MessageBox("保存失败！");
            return;
        }
        Common.MessageBox("保存成功！");
        Common.Redirect("../Main.aspx");

        // Runs after the redirect call, so it depends on that redirect not ending the request.
        MobileClassLibrary.Common.AddTrialBillNum();
    }

    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    protected void FormTemple_Activate(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    //清空请求
    protected void ClearBill()
    {
        //清除表
        this.ptypeDt.Clear();
        // After clearing, the totals row is added again, so the table keeps its last row as the
        // totals row.
        MobileTable.AddTotalInfo(this.ptypeDt, null, false, 0);
        //清除控件
        this.PtypeLists.DataBind();
        this.TBComment.Text = "";
        //给下一个单子提供一个合理的单号
        ((System.Web.UI.MobileControls.TextBox)this.FindControl("TBCode")).Text = BillOperation.GetBillCode(App.GetConStr(), "销售单", DateTime.Now, App.LoginAccountTtype);
    }
    #endregion

    #region 其他方法

    /// <summary>
    /// 清除表头表体的内容
    /// </summary>
    private void ClearPtype()
    {
        TBBar.Text = string.Empty;
        TBPtype.Text = string.Empty;
        TBQty.Text = string.Empty;
        YKQty.Text = string.Empty;
        PDQty.Text = string.Empty;
        lblUnitV3.Text = string.Empty;
        // Setting Modify to "F" and emptying drno ends any edit of an existing row, so the next
        // add creates a new row.
        base.HiddenVariables["Modify"] = "F";
        base.drno = string.Empty;	//还原采购流水号，以便于调价记录数据库
        // A new empty product replaces the old one, so dates from a chosen batch do not carry over
        // to the next product.
        base.Ptype = new PType();
    }

    private bool CheckHead
    {
        // The checks run in order, so the first missing item (handler record, handler text,
        // warehouse record, warehouse text) gives the message, and the result is false.
        get
        {
            try
            {
                PageChecker.CheckNull(Etype, "经手人");
                PageChecker.CheckEmptyField(TBE, "经手人");
                PageChecker.CheckNull(Ktype, "仓库");
                PageChecker.CheckEmptyField(TBStock, "仓库");
                return true;
            }
            catch (Exception ex)
            {
                Common.MessageBox(ex.Message);
                return false;
            }
        }
    }
    #endregion

    #region PtypeControl_SelectedPtype_Click
    protected void CommandP_Click(object sender, EventArgs e)
    {
        // Same as CommandEntryCode_Click, except for the first search argument.
        if (!CheckHead) return;
        Model.SearchPtype searchptype
    = new Model.SearchPtype("306", TBStock.Text,
                            "ptype", "", TBDate.Text, TBE.Text, "", TBPtype.Text, App.LoginUser.TypeId);
        searchptype.SearchMode = "fullname";
        this.PtypeControl.ExecuteSearch(searchptype);
        base.ActiveForm = this.FormPtype;
    }

    void PtypeControl_SelectedPtype_Click(object sender, EventArgs e)
    {
        this.TBBar.Text = PtypeControl.RetPtypeInfo.BarCode;
        this.TBPtype.Text = PtypeControl.RetPtypeInfo.FullName;
        // The cast assumes the control raises this event with ObjectListSelectEventArgs; any other
        // argument type throws here.
        ObjectListSelectEventArgs pt = (ObjectListSelectEventArgs)e;
        TBQty.Text = NumberUtils.toCutZero(GetQty(pt));

        // The label takes its unit from the product in Session["ptype"], while the new product
        // object below takes its unit from the list item.
        lblUnitV3.Text = ((PType)Session.Contents["ptype"]).Unit1;//商品单位
        PType ptypeinfo = new PType();
        ptypeinfo.FullName = PtypeControl.RetPtypeInfo.FullName;
        ptypeinfo.UserCode = PtypeControl.RetPtypeInfo.UserCode;
        ptypeinfo.TypeId = PtypeControl.RetPtypeInfo.TypeID;
        ptypeinfo.EntryCode = PtypeControl.RetPtypeInfo.BarCode;
        ptypeinfo.Unit1 = pt.ListItem["unit1"].Trim();//转换单位

        base.Ptype = ptypeinfo;
        // When the second or a later quantity option is chosen and batch control is on, the user
        // must pick a batch for this product in this warehouse; the batch list then fills the
        // price, number, quantity and dates.
        if (ifwx.SelectedIndex != 0 && BLL_ProductV3.HasBuySequenceControl())
        {
            this.ActiveForm = this.BuySequence;
            BuySequenceControl1.ExecuteSearch(base.Ktype.TypeId, pt.ListItem["TypeId"].ToString());
        }
        else
        {
            base.ActiveForm = this.FormBody;
        }
    }

    private string GetQty(ObjectListSelectEventArgs e)
    {
        // WxQty is used only with the first option in an edition other than the simple one; a
        // missing field gives "0".
        if (ifwx.SelectedIndex == 0 && App.softVertion != SoftVersion.简易型)
            return e.ListItem["WxQty"] ?? "0";
        else
            return e.ListItem["Qty"] ?? "0";
    }

    protected void CommandEtype_Click(object sender, EventArgs e)
    {
        //调用控件
        Model.SearchEtype et = new Model.SearchEtype();
        et.SearchType = "etype";
        et.SearchValue = TBE.Text;
        et.OperatorID = App.LoginUser.TypeId;
        // The edition is passed to the control before EtypeShow so that the list it shows matches
        // the edition.
        EtypeControl1.softVertion = App.softVertion;
        EtypeControl1.EtypeShow(et);
        //跳转到经手人操作界面
        base.ActiveForm = this.FormE;
    }

    #endregion

    protected void Command1_Click(object sender, EventArgs e)
    {
        this.ActiveForm = FormBody;
    }

    protected void ifwx_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Changing the quantity mode discards every body row: a new table replaces the one in
        // Session["SCDT"], and the list of added ids is cleared with it.
        StockCheck = new MobileClassLibrary.StockCheckDT();
        this.Session.Contents["SCDT"] = StockCheck;
        this.ViewState["ptypeids"] = null;
        PtypeLists.DataSource = StockCheck;
        PtypeLists.DataBind();
        ClearPtype();
    }
}
