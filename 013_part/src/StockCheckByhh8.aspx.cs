/*
 * Runs a handheld stock-count page: the user picks a warehouse, searches goods by barcode and
 * name, enters a counted quantity for each item or batch, collects the lines in a table and saves
 * them as one count bill. The warehouse is held in Ktype, and each choice of warehouse calls
 * GetCheckTag, which fills the count date and tag that the header check and the save step rely on.
 * A product search fills NPtype. Goods whose costmode is not "0" go through SelectBlock and
 * BlockList_ItemSelect to pick a batch, and other goods go through GetDtdetail to read their book
 * stock. CommandAdd_Click turns NPtype and the text boxes into a row of StockCheck, and
 * CommandConfirm_Click sends every row except the last to SaveCheckedCount8. StockCheck and NPtype
 * live in ViewState, so they survive the postbacks between these steps.
 */
using System;
using System.Data;
using System.Web.UI.MobileControls;
using MobileClassLibrary;

public partial class MobileWeb_Stock_StockCheckByhh8 : GoodsBill
{
    #region property

    /// <summary>
    /// page-level Call Out count table
    /// </summary>
    DataTable StockTable;

    /// <summary>
    /// local StockListDT
    /// </summary>
    StockCheckDT StockCheck
    {
        get
        {
            // The table is kept in ViewState, so lines entered on earlier postbacks stay. The
            // first read on a page with no stored table creates and stores an empty StockCheckDT.
            if (ViewState["StockCheck"] == null)
                ViewState["StockCheck"] = new StockCheckDT();
            return (StockCheckDT)ViewState["StockCheck"];
        }
        set
        {
            ViewState["StockCheck"] = value;
        }
    }

    /// <summary>
    /// single OrderPType
    /// </summary>
    OrderPtype NPtype
    {
        get
        {
            // Uses the same lazy ViewState storage as StockCheck. ClearPtype sets it to null, so
            // the next read starts a fresh OrderPtype.
            if (ViewState["OrderPtype"] == null)
                ViewState["OrderPtype"] = new OrderPtype();
            return (OrderPtype)ViewState["OrderPtype"];
        }
        set
        {
            ViewState["OrderPtype"] = value;
        }
    }

    #endregion property

    protected override void OnLoad(EventArgs e)
    {
        // Runs only on the first request. It sets which columns PtypeLists shows and preselects
        // the default warehouse, whose GetCheckTag call fills the count date and tag.
        if (IsPostBack == false)
        {
            this.PtypeLists.TableFields = "No;UserCode;FullName;Unit1;QTY;PDQty;YKQty;jobNumber";
            OrderHelper.SetShowObjectListFields(this.PtypeLists);

            this.Ktype = OrderHelper.DefaultKtype;
            if (this.Ktype != null)
            {
                GetCheckTag(this.Ktype);
                this.TBStock.Text = this.Ktype.FullName;
            }
        }
    }

    #region 选择日期
    protected void CommandDate_Click(object sender, EventArgs e)
    {
        this.ActiveForm = FormDate;
    }

    private void CheckDate()
    {
        DateTime timea;
        DateTime timeb;
        // When either date fails to parse, nothing is checked. Compare returns 1 only when the
        // year-start date is later than the chosen date, for example one day after it, and that
        // case throws.
        if(DateTime.TryParse(ZT.orderDate, out timea) && DateTime.TryParse(this.TBDate.Text, out timeb))
        {
            int iResult = DateTime.Compare(timea, timeb);
            AppCodeCommon.PageChecker.ThrowException((iResult == 1), "盘点截止日期不能小于本年开始时间，请重新选择截止日期！");
        }
    }

    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        this.TBDate.Text = Calendar1.SelectedDate.ToShortDateString();
        // A rejected date keeps the date form active and shows the message, while TBDate already
        // holds the rejected value.
        try
        {
            CheckDate();
        }
        catch (Exception ex)
        {
            Common.MessageBox(ex.Message);
            return;
        }
        this.ActiveForm = this.FormHead;

    }
    #endregion 选择日期

    #region 处理业务表体——输入明细

    /// <summary>
    /// 激活市场表头信息
    /// </summary>
    protected void ActiveFormhead(object sender, EventArgs e)
    {
        ActiveForm = FormHead;
    }

    /// <summary>
    /// 转化市场表体信息
    /// </summary>
    protected void ConvertFormbody(object sender, EventArgs e)
    {
        ActiveForm = FormBody;
    }
    /// <summary>
    /// 初始化表体表头
    /// </summary>
    protected void FormIni(object sender, EventArgs e)
    {
        this.Commandhead.Text = "库存盘点单表头";
        this.Commandbody.Text = "库存盘点单表体";
        this.Commandhead1.Text = "库存盘点单表头";
        this.Commandbody1.Text = "库存盘点单表体";
    }

    private DataTable GetPtypeDate(string fullname, string barcode)
    {
        DataTable table = BLLByHH2008.GetBSGoodsTree8(this.Ktype.TypeId, "", "");
        DataView dv = table.DefaultView;
        // Both inputs are escaped before they go into the LIKE patterns. An empty input gives
        // '%%', which matches any non-null value, so only the other field filters. Example:
        // barcode "69" with an empty name keeps the rows whose barcode contains 69.
        string mysql = string.Format(" barcode like '%{0}%' and pfullname like '%{1}%'", Common.EscapeLikeValue(barcode), Common.EscapeLikeValue(fullname));
        dv.RowFilter = mysql;
        // ToTable returns a new table that holds only the filtered rows.
        return dv.ToTable();
    }
    /// <summary>
    /// 点击“条码”字段的处理代码
    /// </summary>
    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {
        // CheckHead shows its own message on failure, so the handler just stops.
        if (!CheckHead) return;
        string barcode = this.TBBar.Text;
        string fullname = this.TBPtype.Text;

        //商品列表 2012-08-06添加
        DataTable ptypeTable = GetPtypeDate(fullname, barcode);
        // The result is kept in ViewState so cmdBack_click_Click can rebind the same list without
        // searching again.
        this.ViewState["StockPtype"] = ptypeTable;
        DataFormat.LiteDt(ptypeTable);
        PtypeList.DataSource = ptypeTable;
        PtypeList.DataBind();

        // Zero matches stop with a message and exactly one match is taken directly. More than one
        // opens FormPtype for the user to choose, and the flow continues in PtypeList_ItemSelect.
        if (ptypeTable.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        if (ptypeTable.Rows.Count == 1)
        {
            TBBar.Text = ptypeTable.Rows[0]["BarCode"].ToString();
            TBPtype.Text = ptypeTable.Rows[0]["FullName"].ToString();
            lblUnitV3.Text = ptypeTable.Rows[0]["Unit1"].ToString();
            NPtype.TypeId = ptypeTable.Rows[0]["TypeId"].ToString();
            NPtype.FullName = ptypeTable.Rows[0]["FullName"].ToString();
            NPtype.UserCode = ptypeTable.Rows[0]["UserCode"].ToString(); 
            //如果商品管理方式是启用批次管理商品则弹出选择批次界面
            if (ptypeTable.Rows[0]["costmode"].ToString() != "0")
            {
                // Reached when costmode is not "0", which marks batch-managed goods whose quantity
                // and batch data come from the batch list. Otherwise GetDtdetail reads the book
                // quantity and total into NPtype before the body form opens.
                SelectBlock(NPtype.TypeId, NPtype.FullName);
            }
            else
            {
                GetDtdetail();
                TBQty.Text = NPtype.StockQty;
                ActiveForm = FormBody;
            }
        }
        else
        {
            this.ActiveForm = this.FormPtype;
        }
    }

    private void SelectBlock(string typeid, string fullname)
    {
        DataTable DTgoods;
        // Builds the query parameters from the count date, the product and the warehouse. The
        // remaining fields are fixed values.
        P_HH_QueryOneGoodsStocks.param goodparam = new P_HH_QueryOneGoodsStocks.param();
        goodparam.Date = TBDate.Text;
        goodparam.Factorydate = "";
        goodparam.Jobnumber = "";
        goodparam.Ptypeid = typeid;
        goodparam.Qty = 0;
        goodparam.Goodsorder = "0";
        goodparam.Operatorid = "";
        goodparam.Ktypeid = this.Ktype.TypeId;
        goodparam.Mode = "JOB";
        goodparam.Price = -1;
        P_HH_QueryOneGoodsStocks Goodsstockparam = new P_HH_QueryOneGoodsStocks(goodparam);
        DTgoods = Goodsstockparam.Exec();
        DTgoods = MobileTable.GetDataTableNo(DTgoods);
        // With no batch rows, the product goes straight to FormBody with a zero book quantity and
        // total, and no batch is chosen.
        if (DTgoods == null || DTgoods.Rows.Count == 0)
        {
            NPtype.Total = "0";
            TBQty.Text = "0";
            this.ActiveForm = FormBody;

            return;
        }
        else
        {
            lblpfullname.Text = fullname;
            BlockList.DataSource = DTgoods;
            BlockList.DataBind();
            this.ActiveForm = FormBlock;
        }
    }
    protected void cmdBack_click_Click(object sender, EventArgs e)
    {
        // Reuses the search result saved by the last product search instead of querying again.
        DataTable ptypeTable = (DataTable)ViewState["StockPtype"];
        PtypeList.DataSource = ptypeTable;   
        PtypeList.DataBind();
        ActiveForm = FormPtype;
    }
    /// <summary>
    /// 检查盘点单表头内容是否完整
    /// </summary>
    bool CheckHead
    {
        get
        {
            // Any exception thrown by the PageChecker calls is caught and shown, so callers only
            // see true or false.
            try
            {
                AppCodeCommon.PageChecker.CheckNull(Ktype, "仓库");
                AppCodeCommon.PageChecker.CheckEmptyField(TBStock, "仓库");
                // The date is tested for emptiness before GetCheckTag refreshes TBDate, so the
                // check uses the value the page already had.
                bool isNull = string.IsNullOrEmpty(this.TBDate.Text.Trim());
                if (this.Ktype != null)
                {
                    // Reloads the count date and tag from the server each time the header is
                    // checked.
                    GetCheckTag(this.Ktype);
                }
                AppCodeCommon.PageChecker.ThrowException(isNull, "只能处理总量盘点模式，新盘点前，请先到后台系统上做“新盘点”的处理 ");
                return true;
            }
            catch (Exception error)
            {
                Common.MessageBox(error.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// 检查盘点单处理单体的内容是否完整，满足要求
    /// </summary>
    bool CheckBody
    {
        get
        {
            try
            {
                AppCodeCommon.PageChecker.CheckNull(Ktype, "请选择一个仓库");
                AppCodeCommon.PageChecker.CheckEmptyField(TBStock, "请选择一个仓库");
                // Only the counted quantity is validated here. A book quantity that does not parse
                // is treated as 0 in CommandAdd_Click.
                AppCodeCommon.PageChecker.CheckEmptyField(PDQty, "盘点数量");
                decimal val = 0;
                // TryParse accepts any decimal, including negative ones such as "-3".
                bool iIsNumber = decimal.TryParse(PDQty.Text.Trim(), out val);
                 AppCodeCommon.PageChecker.ThrowException(iIsNumber==false, "盘点数量必须是数字!");
                return true;
            }
            catch (Exception error)
            {
                Common.MessageBox(error.Message);
                return false;
            }
        }
    }

    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        if (!CheckHead) return;
        if (!CheckBody) return;
        string PTypeid = NPtype.TypeId;
        // NewRow only creates a row with the table's columns. The row joins the table through
        // DataTableAddRow further down.
        DataRow Row = StockCheck.NewRow();

        // drno holds the number of the line picked in DisplayPtype, or is empty after ClearPtype,
        // so editing a chosen line carries its number into the new row.
        Row["no"] = drno;
        Row["PTypeId"] = NPtype.TypeId;
        Row["EntryCode"] = this.TBBar.Text;
        Row["UserCode"] = NPtype.UserCode;
        Row["FullName"] = this.TBPtype.Text;
        Row["Unit1"] = this.lblUnitV3.Text;
        decimal oldQty = 0;
        decimal.TryParse(this.TBQty.Text,out oldQty);
        decimal Qty = 0;
        decimal.TryParse(PDQty.Text, out Qty);
        Row["QTY"] = DataFormat.HHQty(oldQty).ToString();
        Row["PDQty"] = DataFormat.HHQty(Qty).ToString();
        Row["JobNumber"] = NPtype.Batchnumber;
        Row["batchs"] = NPtype.Batchs;
        Row["PreTotal"] = NPtype.PreTotal;
        decimal stockQTY = 0;
        decimal.TryParse(NPtype.StockQty,out stockQTY);
        Row["StockQty"] = DataFormat.HHQty(stockQTY).ToString();
        Row["OutFactoryDate"] = NPtype.OutFactoryDate;
        Row["PrePrice4"] = NPtype.PrePrice4;
        Row["Total"] = NPtype.Total;
        Row["price"] = NPtype.Price;

        if (string.IsNullOrEmpty(this.TBQty.Text.Trim()))
        {
            this.TBQty.Text = "0";
        }
        if (string.IsNullOrEmpty(this.PDQty.Text.Trim()))
        {
            this.PDQty.Text = "0";
        }
        // This is the counted quantity minus the book quantity: book 10 and counted 8 give -2,
        // while counted 12 gives 2.
        Row["YKQty"] = DataFormat.HHQty(0 - oldQty + Qty).ToString();
        Row["PTypeId"] = PTypeid;
        // Looks for an existing line with the same product, batch number, factory date and price.
        // The first match lends its no, so the row handed to DataTableAddRow carries that line's
        // number instead of drno.
        for (int i = 0; i < StockCheck.Rows.Count;i++)
        {
            string ptid = StockCheck.Rows[i]["PTypeId"].ToString().Trim();
            string jobnumber = StockCheck.Rows[i]["JobNumber"].ToString().Trim();
            string outfactoryDate = StockCheck.Rows[i]["OutFactoryDate"].ToString().Trim();
            string price = StockCheck.Rows[i]["Price"].ToString().Trim();
            string PtypeId = Row["PTypeId"].ToString().Trim();
            string jobNumber = Row["JobNumber"].ToString().Trim();
            string OutFactoryDate = Row["OutFactoryDate"].ToString().Trim();
            bool bptid = (ptid == PtypeId);
            bool bjobNumber = (jobnumber == jobNumber);
            bool bOutFactoryDate = (outfactoryDate == OutFactoryDate);
            bool bPrice = ( price== Row["price"].ToString());
            if(bptid)
            {
                if(bjobNumber)
                {
                    if (bOutFactoryDate)
                    {
                        if (bPrice)
                        {
                            Row["no"] = StockCheck.Rows[i]["no"].ToString();
                            break;
                        }
                    }
                }
            }
        }
        MobileTable.DataTableAddRow(StockCheck, Row);
        DataTable table = StockCheck.DefaultView.ToTable();
        PtypeLists.DataSource = table;
        PtypeLists.DataBind();
        ClearPtype();
    }

    /// <summary>
    /// 点击列表中的某个商品
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {
        int index = this.PtypeLists.SelectedIndex;
        // The last list item is ignored, in line with CommandConfirm_Click, which also leaves the
        // last row out of the bill.
        if (index == this.PtypeLists.Items.Count - 1) return;
        this.TBBar.Text = this.StockCheck.Rows[index]["EntryCode"].ToString();
        this.TBPtype.Text = this.StockCheck.Rows[index]["FullName"].ToString();
        lblUnitV3.Text = this.StockCheck.Rows[index]["unit1"].ToString();
        TBQty.Text =  this.StockCheck.Rows[index]["Qty"].ToString();
        this.PDQty.Text = this.StockCheck.Rows[index]["PDQty"].ToString();
        this.YKQty.Text = this.StockCheck.Rows[index]["YKQty"].ToString();
        // Storing the line's number in drno makes the next CommandAdd_Click carry it into the new
        // row.
        this.drno = this.StockCheck.Rows[index]["no"].ToString();
        this.NPtype.TypeId = this.StockCheck.Rows[index]["ptypeId"].ToString();
        this.NPtype.FullName =this.StockCheck.Rows[index]["FullName"].ToString();
        this.NPtype.UserCode = this.StockCheck.Rows[index]["UserCode"].ToString();
        this.NPtype.Total = this.StockCheck.Rows[index]["Total"].ToString();
        this.NPtype.StockQty = this.StockCheck.Rows[index]["StockQty"].ToString();
        this.NPtype.OutFactoryDate = this.StockCheck.Rows[index]["OutFactoryDate"].ToString();
        this.NPtype.PreTotal = this.StockCheck.Rows[index]["PreTotal"].ToString();
        this.NPtype.Price = this.StockCheck.Rows[index]["Price"].ToString();
        this.NPtype.Batchnumber = this.StockCheck.Rows[index]["JobNumber"].ToString();
        int Batchs = 0;
        // A Batchs value that is not a whole number becomes 0.
        int.TryParse(this.StockCheck.Rows[index]["Batchs"].ToString(),out Batchs);
        this.NPtype.Batchs = Batchs;
    }

    /// <summary>
    /// 点击处理单体表头删除按钮，实现删除某商品
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandDel_Click(object sender, EventArgs e)
    {
        // After the removal, the list is rebound directly to StockCheck and the inputs are
        // cleared.
        MobileTable.DataTableDelRow(StockCheck);
        PtypeLists.DataSource = StockCheck;
        PtypeLists.DataBind();
        ClearPtype();
    }

    /// <summary>
    /// 点击输入框右键“清空”，清空输入框内容
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandClear_Click(object sender, EventArgs e)
    {
        ClearPtype();
    }

    /// <summary>
    /// 点击确认，将处理好的订单存储到本地数据库
    /// </summary>
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        // The last row is never saved, so fewer than two rows leaves no line to save.
        if (this.StockCheck.Rows.Count < 2)
        {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }
        bool IsValid = Validates.IsValidBill();
        if (IsValid)
        {
            return;
        }
        Model.Bill bill = new Model.Bill();
        // DateTime.Parse throws if TBDate does not hold a date, and the bill stores the date as
        // yyyy-MM-dd.
        bill.BillDate = DateTime.Parse(TBDate.Text).ToString("yyyy-MM-dd");
        bill.KtypeId = this.Ktype.TypeId;
        // The bill code is the tag that GetCheckTag put in lblTag for the chosen warehouse.
        bill.BillCode = this.lblTag.Text;

        // Builds one body line per row except the last. Qty holds the counted quantity and
        // StockQty the book quantity, and numbers that do not parse become 0.
        Model.BillBody[] body = new Model.BillBody[StockCheck.Rows.Count - 1];
        for (int i = 0; i < StockCheck.Rows.Count - 1; i++)
        {
            body[i] = new Model.BillBody();
            body[i].ChvPTypeID = StockCheck.Rows[i]["PTypeId"].ToString();
            decimal qty = 0;
            decimal.TryParse(StockCheck.Rows[i]["StockQty"].ToString(), out qty);
            body[i].StockQty = qty;
            decimal Price = 0;
            decimal.TryParse(StockCheck.Rows[i]["Price"].ToString(), out Price);
            body[i].Price = Price;
            decimal pqty = 0;
            decimal.TryParse(StockCheck.Rows[i]["PDQty"].ToString(), out pqty);
            body[i].Qty = pqty;
            decimal Total = 0;
            decimal.TryParse(StockCheck.Rows[i]["Total"].ToString(), out Total);
            body[i].Total = Total;
            body[i].Batchnumber = StockCheck.Rows[i]["JobNumber"].ToString();
            // Convert.ToInt32 throws on a batchs value that is not a number, unlike the TryParse
            // calls around it.
            body[i].Batchs = Convert.ToInt32(StockCheck.Rows[i]["batchs"]);
            body[i].OutFactoryDate = StockCheck.Rows[i]["OutFactoryDate"].ToString();
        }

        bool iResult;

        // A false result keeps the page open with its lines intact. On success, the user is sent
        // back to the main page.
        iResult = BLLByHH2008.SaveCheckedCount8(bill, body);

        if (iResult == false)
        {
            Common.MessageBox("保存失败！");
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
    /// Activating this form sends the user straight to the main page.
    /// </summary>
    protected void FormTemple_Activate(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }
    /// <summary>
    /// 清空选择商品的内容
    /// </summary>
    void ClearPtype()
    {
        this.TBBar.Text = string.Empty;
        this.TBPtype.Text = string.Empty;
        this.TBQty.Text = string.Empty;
        this.YKQty.Text = string.Empty;
        this.PDQty.Text = string.Empty;
        this.lblUnitV3.Text =string.Empty;
        this.drno = string.Empty;
        // Setting null clears the ViewState entry, and the NPtype getter then builds a fresh
        // OrderPtype, so no batch or price data carries over into the next line.
        this.NPtype = null;
    }

    private void GetCheckTag(MobileClassLibrary.KType ktype)
    {
        // Asks the server for the warehouse's current count date and tag. When no row comes back,
        // TBDate and lblTag keep their old values, and an empty date then fails CheckHead.
        DataTable table = BLLByHH2008.p_hh_AddOneCheckTag(ktype.TypeId);
        if (table.Rows.Count != 0)
        {
            this.TBDate.Text = table.Rows[0]["date"].ToString();
            this.lblTag.Text = table.Rows[0]["updatetag"].ToString();
        }
    }
    #endregion 处理业务单体——输入明细

    #region 仓库选择
    protected void CommandK_Click(object sender, EventArgs e)
    {
        string strError = "";
        string str = this.TBStock.Text.Trim();
        // StockTable is a plain field, so its contents last only for this request. The text in
        // TBStock is passed as the search term.
        StockTable = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, BaseType.StockInfo, str, App.LoginUser.TypeId,ref strError);
        DataFormat.LiteDt(StockTable);
        this.StockList.DataSource = StockTable;
        this.StockList.DataBind();

        // Zero matches show a message, and a single match is chosen at once with its count tag
        // loaded. More matches open FormStock, and the flow continues in StockList_ItemSelect.
        if (StockTable.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        if (StockTable.Rows.Count == 1)
        {
            this.TBStock.Text = StockTable.Rows[0]["FullName"].ToString();
            MobileClassLibrary.KType ktype = new KType();
            ktype.FullName = StockTable.Rows[0]["FullName"].ToString();
            ktype.TypeId = StockTable.Rows[0]["TypeId"].ToString();
            ktype.UserCode = StockTable.Rows[0]["UserCode"].ToString();
            this.Ktype = ktype;
            GetCheckTag(this.Ktype);
        }
        else
        {
            this.ActiveForm = this.FormStock;
        }
    }

    protected void StockList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        TBStock.Text = e.ListItem[3];
        KType ktype = new KType();
        ktype.FullName = e.ListItem["FullName"].ToString();
        ktype.TypeId = e.ListItem["TypeId"].ToString();
        ktype.UserCode = e.ListItem["UserCode"].ToString();
        this.Ktype = ktype;
        // Each change of warehouse reloads the count date and tag before returning to the header.
        GetCheckTag(this.Ktype);
        ActiveForm = FormHead;
    }
    #endregion 仓库选择

    #region 条码查询处理操作
    protected void CommandP_Click(object sender, EventArgs e)
    {
        // Performs the same search and branching as CommandEntryCode_Click, using the same barcode
        // and name boxes.
        if (!CheckHead) return;
        string barcode = this.TBBar.Text;
        string fullname =this.TBPtype.Text;
        //商品列表 2012-08-06添加
        DataTable ptypeTable = GetPtypeDate(fullname,barcode);
        this.ViewState["StockPtype"] = ptypeTable;
        DataFormat.LiteDt(ptypeTable);
        PtypeList.DataSource = ptypeTable;
        PtypeList.DataBind();

        if (ptypeTable.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }
        if (ptypeTable.Rows.Count == 1)
        {
            TBBar.Text =ptypeTable.Rows[0]["BarCode"].ToString();
            TBPtype.Text = ptypeTable.Rows[0]["FullName"].ToString();
            lblUnitV3.Text = ptypeTable.Rows[0]["Unit1"].ToString();
            NPtype.TypeId = ptypeTable.Rows[0]["TypeId"].ToString();
            NPtype.FullName=ptypeTable.Rows[0]["FullName"].ToString();
            NPtype.UserCode=ptypeTable.Rows[0]["UserCode"].ToString();
            //如果商品管理方式是启用批次管理商品则弹出选择批次界面
            if (ptypeTable.Rows[0]["costmode"].ToString() != "0")
            {
                SelectBlock(NPtype.TypeId,NPtype.FullName);
            }
            else
            {
                GetDtdetail();
                TBQty.Text = NPtype.StockQty;
                ActiveForm = FormBody;
            }
        }
        else
        {
            this.ActiveForm = this.FormPtype;
        }
    }

    void GetDtdetail()
    {
        // Reads the book stock of the non-batch product in NPtype for this warehouse at the count
        // date.
        DataTable DTgoods = BLLByHH2008.P_HH_QueryOneGoodsStocks(NPtype, this.Ktype.TypeId, TBDate.Text);
        // When no stock row is found, the book quantity and total are set to 0.
        if (DTgoods.Rows.Count == 0)
        {
            NPtype.StockQty = "0";
            NPtype.Total = "0";
            return;
        }
        else
        {
            decimal StockQty = 0;
            // Values that do not parse become 0, while PrePrice4 and PreTotal are copied as text.
            decimal.TryParse(DTgoods.Rows[0]["StockQty"].ToString(), out StockQty);
            decimal total = 0;
            decimal.TryParse(DTgoods.Rows[0]["total"].ToString(), out total);
            NPtype.StockQty = StockQty.ToString();
            NPtype.Total =total.ToString();
            NPtype.PrePrice4 = DTgoods.Rows[0]["PrePrice4"].ToString();
            NPtype.PreTotal = DTgoods.Rows[0]["PreTotal"].ToString();
        }
    }

    protected void PtypeList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        TBBar.Text = e.ListItem["BarCode"];
        TBPtype.Text = e.ListItem["FullName"];
        NPtype.TypeId = e.ListItem["TypeId"];
        NPtype.FullName = e.ListItem["FullName"];
        NPtype.UserCode = e.ListItem["UserCode"];
        lblUnitV3.Text = e.ListItem["Unit1"];
        // Applies the same costmode test as the single-match search path, here to the chosen list
        // item.
        if (e.ListItem["costmode"].ToString() != "0")
        {
            SelectBlock(e.ListItem["Typeid"].ToString(), e.ListItem["FullName"].ToString());
        }
        else
        {
            GetDtdetail(); 
            TBQty.Text = NPtype.StockQty;
            ActiveForm = FormBody;
        }
    }

    /// <summary>
    /// 选择批次商品点击商品 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void BlockList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {

        string jobnumber = e.ListItem["JobNumber"].ToString();
        TBQty.Text = NumberUtils.toRoundTrz(e.ListItem["QTY"].ToString(), 2);
        NPtype.Batchnumber =jobnumber;
        // Batchs records the 1-based position of the chosen batch in the list, so the third row
        // gives 3.
        NPtype.Batchs = e.ListItem.Index + 1;
        this.ViewState["jobNumber"] = jobnumber;
        NPtype.OutFactoryDate = e.ListItem["OutFactoryDate"].ToString();
        NPtype.Batchnumber  = e.ListItem["JobNumber"].ToString();
        decimal stockQty = 0;
        decimal.TryParse(e.ListItem["QTY"].ToString(),out stockQty);
        decimal total = 0;
        decimal.TryParse(e.ListItem["TOTAL"],out total);
        // Quantity and total are parsed and turned back into text, so unreadable values become
        // "0". TBQty ends up showing the batch's stock quantity.
        NPtype.StockQty = stockQty.ToString();
        NPtype.Total = total.ToString();
        NPtype.Price = e.ListItem["Price"].ToString();
        TBQty.Text = NPtype.StockQty;
        ActiveForm = FormBody;
    }


    protected void Command1_Click(object sender, EventArgs e)
    {
        ActiveForm = FormBody;
    }
#endregion 条码查询操作
}
