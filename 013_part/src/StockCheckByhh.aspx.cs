/*
 * Drives a multi-form mobile page that counts the stock of one warehouse and saves the count as a
 * stock-check bill. The head form picks a warehouse and fetches the check date and update tag. The
 * product search fills the body form with the book quantity: directly for products whose cost mode
 * is 0, otherwise after the user picks one batch from BlockList. CommandAdd_Click turns the
 * counted quantity into a row of StockCheck, and CommandConfirm_Click maps every row except the
 * last into a Model.Bill for BLLByHH2005.SaveCheckedCount. The product being edited lives in
 * NPtype in ViewState, and the chosen warehouse in Ktype, between postbacks.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using AppCodeCommon;
using System.Web.UI.MobileControls;
using System.Data;
using MobileClassLibrary;

public partial class MobileWeb_Stock_StockCheckByhh : GoodsBill
{
    /// <summary>
    /// Validates the head and returns false after showing the first error in a message box. It is
    /// not a plain check: each read also reloads TBDate and lblTag from p_hh_AddOneCheckTag for the
    /// current warehouse.
    /// </summary>
    private bool CheckHead
    {
        get
        {
            try
            {
                PageChecker.CheckNull(Ktype, "仓库");
                PageChecker.CheckEmptyField(TBStock, "仓库");
                // Whether the date was empty is captured before the reload below. So a date first
                // filled in by this call still fails the check, and the user must run the head
                // check again.
                bool isBinit = string.IsNullOrEmpty(TBDate.Text.Trim());
                
                if (Ktype != null)
                {
                    // Only the first returned row is used; an empty result leaves the date and tag
                    // as they were.
                    DataTable dt = BLLByHH2005.p_hh_AddOneCheckTag(Ktype.TypeId);
                    if (dt.Rows.Count != 0)
                    {
                        TBDate.Text = dt.Rows[0]["date"].ToString();
                        lblTag.Text = dt.Rows[0]["updatetag"].ToString();
                    }
                }
                //库存盘点 前置条件
                PageChecker.ThrowException(isBinit, "只能处理总量盘点模式，新盘点前，请先到后台系统上做“新盘点”的处理 ");
                return true;
            }
            catch (Exception ex)
            {
                // Every failure, including one thrown by PageChecker, ends here, so callers only
                // see the boolean.
                Common.MessageBox(ex.Message);
                return false;
            }
        }
    }
    /// <summary>
    /// Requires a warehouse and a counted quantity. The quantity must parse as a decimal, so "12.5"
    /// passes and "abc" or an empty box fails; the parsed value is thrown away, and
    /// CommandAdd_Click parses it again.
    /// </summary>
    private bool CheckBody
    {
        get
        {
            try
            {
                PageChecker.CheckNull(Ktype, "仓库");
                PageChecker.CheckEmptyField(TBStock, "仓库");
                PageChecker.CheckEmptyField(PDQty, "盘点数量");
                decimal qty = 0;
                bool isQty = decimal.TryParse(PDQty.Text.Trim(), out qty);
               PageChecker.ThrowException(!isQty, "盘点数量必须是数字!");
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
    /// The product currently being edited, kept in ViewState, so OrderPtype must be serializable.
    /// Setting it to null, as ClearPtype does, makes the next read create a fresh empty instance.
    /// </summary>
    private OrderPtype NPtype
    {
        get
        {
            // Lazy creation means callers never get null from the getter, even right after a
            // reset.
            if (ViewState["OrderPtype"] == null)
            {
                ViewState["OrderPtype"] = new OrderPtype();
            }
            return (OrderPtype)ViewState["OrderPtype"];
        }
        set { ViewState["OrderPtype"] = value; }
    }
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // Once a batch has been chosen (BlockList_ItemSelect sets ViewState["jobNumber"]), the
        // line list also shows the jobNumber column on every later load.
        if (ViewState["jobNumber"] != null)
        {
            PtypeLists.TableFields = "No;UserCode;FullName;Unit1;QTY;PDQty;YKQty;jobNumber";
        }
        else
        {
            PtypeLists.TableFields = "No;UserCode;FullName;Unit1;QTY;PDQty;YKQty;";
        }
 
    }

    #region 表头
    protected void CommandDate_Click(object sender, EventArgs e)
    {
        // The date cannot be changed while a warehouse is filled in; the user has to clear the
        // warehouse first.
        if (TBStock.Text != "")
        {
            Common.MessageBox("请先清空下面的盘点仓库");
            return;
        }
        ActiveForm = FormDate;
    }
    /// <summary>
    /// Writes the date as yyyy-MM-dd, the same text that CommandConfirm_Click later parses with
    /// DateTime.Parse.
    /// </summary>
    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        TBDate.Text = Calendar1.SelectedDate.ToString("yyyy-MM-dd");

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

    protected void FormIni(object sender, EventArgs e)
    {
        Commandhead.Text = "库存盘点单表头";
        Commandbody.Text = "库存盘点单表体";
        Commandhead1.Text = "库存盘点单表头";
        Commandbody1.Text = "库存盘点单表体";
    }

    protected void CommandEntryCode_Click(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Shared lookup for the warehouse and product buttons, chosen by the sender's ID. It reuses
    /// the dt field, so the result count tests below work on whatever table the chosen branch just
    /// loaded.
    /// </summary>
    protected void SelBase_Click(object sender, EventArgs e)
    {

        string message = "";
        BaseType baseType = BaseType.库类;
        string typeName = "";
        switch ((sender as Command).ID)
        {
            //库类
            case "CommandK":
                baseType = BaseType.库类;
                typeName = TBStock.Text.Trim();
                //选择从盘点模式为 总量模式下的仓库
                dt = BLLByHH2005.GetLegalStock(typeName); ;
                // The list is bound before the count is checked, so StockList is already filled
                // when more than one match opens FormStock.
                DataFormat.LiteDt(dt);
                StockList.DataSource = dt;
                StockList.DataBind();
                break;
            //类别
            case "CommandP":
                baseType = BaseType.物流类;
                typeName = TBPtype.Text.Trim();
                if (!CheckInfoBeforeSelP())
                {
                    ActiveForm = FormHead;
                    return;
                }

                if (message != "")
                {
                    Common.MessageBox(message);
                    this.ActiveForm = FormBody;
                    return;
                }

                // Searches the product tree from the root code "00000" within the warehouse stored
                // in the session. The result is cached in ViewState["StockPtype"] so
                // cmdBack_click_Click can rebind it later without another query.
                dt = BLLByHH2005.GetBSGoodsTree("00000", ((KType)(Session.Contents["ktype"])).TypeId, typeName, "PN");

                DataFormat.LiteDt(dt);
                ViewState["StockPtype"] = dt;
                PtypeList.DataSource = dt;
                PtypeList.DataBind();
                break;
        }


        // Zero matches only shows a message and leaves the current form active.
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }

        // A single match is taken at once, with no list shown.
        if (dt.Rows.Count == 1)
        {
            switch (baseType)
            {
                case BaseType.库类:
                    TBStock.Text = dt.Rows[0]["FullName"].ToString();
                    Session.Contents["ktype"] = BaseConvert.GetBase(dt.Rows[0], BaseType.库类);
                    // Unlike CheckHead, which passes the warehouse id, this branch asks for the
                    // check tag by the text of the date box.
                    DataTable dt2 = BLLByHH2005.AddOneCheckTag(TBDate.Text);
                    if (dt2.Rows.Count != 0)
                    {
                        TBDate.Text = dt2.Rows[0]["date"].ToString();
                        lblTag.Text = dt2.Rows[0]["updatetag"].ToString();
                    }
                    break;
                case BaseType.物流类:
                    TBBar.Text = dt.Rows[0]["BarCode"].ToString();
                    TBPtype.Text = dt.Rows[0]["FullName"].ToString();
                    lblUnitV3.Text = dt.Rows[0]["Unit1"].ToString();
                    PType pt = new PType();
                    pt.TypeId = dt.Rows[0]["TypeId"].ToString();
                    pt.FullName = dt.Rows[0]["FullName"].ToString();
                    pt.UserCode = dt.Rows[0]["UserCode"].ToString();
                    Session["ptype"] = pt;

                    // A non-zero COSTMODE sends the product to batch selection. Otherwise the
                    // stock quantity (rounded to 4 places) and the amount are read directly.
                    if (dt.Rows[0]["COSTMODE"].ToString() != "0")
                    {
                        SelectBlock(dt.Rows[0]["TypeId"].ToString(), dt.Rows[0]["FullName"].ToString());
                    }
                    else
                    {
                        DataTable dtInfo = BLLByHH2005.QueryOneGoodsStocks(pt.TypeId);
                        if (dtInfo.Rows.Count != 0)
                        {
                            TBQty.Text = NumberUtils.toRoundTrz(dtInfo.Rows[0]["库存量"].ToString(), 4);
                            ((PType)Session["ptype"]).Total = dtInfo.Rows[0]["金额"].ToString();
                        }
                        ActiveForm = FormBody;
                    }
                    break;
            }


        }
        else if (dt.Rows.Count > 1)
        {
            // More than one match opens the list form for that lookup type. Only the warehouse and
            // product cases can occur here, because baseType is set only to those two above.
            switch (baseType)
            {
                case BaseType.供应商类:
                    break;
                case BaseType.会员类:
                    ActiveForm = FormE;
                    break;
                case BaseType.收银机类:
                    ActiveForm = FormBtype;
                    break;
                case BaseType.库类:
                    ActiveForm = FormStock;
                    break;
                case BaseType.物流类:
                    ActiveForm = FormPtype;
                    break;
            }
        }
    }

    /// <summary>
    /// Handles a pick from StockList, PtypeList or BlockList. This writes the chosen warehouse or
    /// product into the session, not into Ktype or NPtype.
    /// </summary>
    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e)
    {
        String message = "";
        bool isBatchs;
        switch ((sender as ObjectList).ID)
        {
            case "StockList":
                // The warehouse name is read by field position 3 of the list item, not by field
                // name.
                TBStock.Text = e.ListItem[3];
                Session.Contents["ktype"] = BaseConvert.GetBaseByName(e.ListItem[3], BaseType.库类, App.GetConStr(), ref message);
                DataTable dt2 = BLLByHH2005.AddOneCheckTag(TBDate.Text);
                if (dt2.Rows.Count != 0)
                {
                    TBDate.Text = dt2.Rows[0]["date"].ToString();
                    lblTag.Text = dt2.Rows[0]["updatetag"].ToString();
                }
                break;
            case "PtypeList":
                TBBar.Text = e.ListItem["BarCode"];
                TBPtype.Text = e.ListItem["FullName"];
                PType baseType = new PType();
                DataTable dt_temp = new DataTable();
                baseType.TypeId = e.ListItem["TypeId"];
                baseType.FullName = e.ListItem["FullName"];
                baseType.UserCode = e.ListItem["UserCode"];
                baseType.SONNUM = e.ListItem["SONNUM"];
                baseType.COSTMODE = Convert.ToInt32(e.ListItem["COSTMODE"]);
                lblUnitV3.Text = e.ListItem["Unit1"];
                // SONNUM above zero marks a product that has child products. Picking it reloads
                // PtypeList with its children and keeps the user on the list, so selection repeats
                // until a leaf product is chosen.
                isBatchs = Convert.ToInt32(baseType.SONNUM) > 0;
                //子商品
                if (isBatchs)
                {
                    dt_temp = BLLByHH2005.GetBSGoodsTree(baseType.TypeId,
                        ((KType)(Session.Contents["ktype"])).TypeId, "", "PN");
                    DataFormat.LiteDt(dt_temp);
                    PtypeList.DataSource = dt_temp;
                    PtypeList.DataBind();
                    this.ActiveForm = FormPtype;
                }
                else
                {
                    //单件商品
                    Session["ptype"] = baseType;
                    // Same split as in SelBase_Click: cost mode other than 0 goes to the batch
                    // list, 0 reads the stock directly.
                    if (e.ListItem["COSTMODE"].ToString() != "0")
                    {
                        SelectBlock(e.ListItem["Typeid"].ToString(), e.ListItem["FullName"].ToString());
                    }
                    else
                    {
                        DataTable dtInfo = BLLByHH2005.QueryOneGoodsStocks(baseType.TypeId);
                        if (dtInfo.Rows.Count != 0)
                        {
                            TBQty.Text = NumberUtils.toRoundTrz(dtInfo.Rows[0]["库存量"].ToString(), 4);
                            ((PType)Session["ptype"]).Total = dtInfo.Rows[0]["金额"].ToString();
                        }
                        ActiveForm = FormBody;
                    }
                }
                break;

            case "BlockList":
                {
                    ((PType)Session["ptype"]).Total = e.ListItem["TOTAL"].ToString();
                    ((PType)Session["ptype"]).Batchnumber = e.ListItem["JobNumber"] ?? "";
                    ((PType)Session["ptype"]).Batchs = e.ListItem.Index + 1;
                    // The book quantity shown is the batch's QTY rounded to 4 decimals.
                    TBQty.Text = NumberUtils.toRoundTrz(e.ListItem["QTY"].ToString(), 4);
                    // Storing the batch number makes OnLoad add the jobNumber column on later
                    // requests.
                    ViewState["jobNumber"] = e.ListItem["JobNumber"] ?? "";
                    ActiveForm = FormBody;
                }
                break;

        }

        // A warehouse pick always returns to the head form, whichever branch ran.
        if ((sender as ObjectList).ID == "StockList")
            ActiveForm = FormHead;

    }
    /// <summary>
    /// 查询出商品的批号，出厂日期等信息
    /// </summary>
    /// <param name="typeid"></param>
    /// <param name="fullname"></param>
    private void SelectBlock(string typeid, string fullname)
    {

       // Queries stock per batch (Mode "JOB") for one product in the selected warehouse on the
       // check date. Factory date, job number and operator are left empty, and quantity is 0.
       P_HH_QueryOneGoodsStocks.param o_param = new P_HH_QueryOneGoodsStocks.param();
        o_param.Date = TBDate.Text;
        o_param.Factorydate = "";
        o_param.Jobnumber = "";
        o_param.Ptypeid = typeid;
        o_param.Qty = 0;
        o_param.Goodsorder = "0";
        o_param.Operatorid = "";
        o_param.Ktypeid = this.Ktype.TypeId;
        o_param.Mode = "JOB";
        o_param.Price = -1;
        P_HH_QueryOneGoodsStocks p_hh_QueryOneGoodsStocks = new P_HH_QueryOneGoodsStocks(o_param);

        DataTable dt = MobileTable.GetDataTableNo(p_hh_QueryOneGoodsStocks.Exec());

        // No batch rows means no stock here: the book quantity and amount are set to 0 and the
        // user goes straight to the body form.
        if (null == dt || 0 == dt.Rows.Count)
        {
            //本仓库中无该条记录
            this.NPtype.Total = "0";
            TBQty.Text = "0";
            this.ActiveForm = FormBody;
        }
        else
        {
            lblpfullname.Text = fullname;
            BlockList.DataSource = dt;
            // Rounds QTY, PRICE and TOTAL through PrecisionHelper. The list was assigned its data
            // source before this line.
            dt = PrecisionHelper.RoundHH(dt, new string[] { "QTY" }, new string[] { "PRICE" }, new string[] { "TOTAL" });
            BlockList.DataBind();
            this.ActiveForm = FormBlock;
        }
    }
    #endregion

    #region 表体


    /// <summary>
    /// Shows the last product search result again from ViewState instead of querying it again.
    /// </summary>
    protected void cmdBack_click_Click(object sender, EventArgs e)
    {
        PtypeList.DataSource = (DataTable)ViewState["StockPtype"];
        PtypeList.DataBind();
        this.ActiveForm = FormPtype;
    }

    /// <summary>
    /// Adds the current product as a counted line, or targets the existing line with the same key.
    /// The head is checked before the body, so the head check's reload of date and tag also runs
    /// here.
    /// </summary>
    protected void CommandAdd_Click(object sender, EventArgs e)
    {
        if (!CheckHead)
            return;
        if (!CheckBody)
            return;

        string id = this.NPtype.TypeId;
        int batchs = this.NPtype.Batchs;
        string jobnumber = this.NPtype.Batchnumber;
        // drno holds the number of the line picked in DisplayPtype; after ClearPtype it is empty.
        DataRow dr = StockCheck.NewRow();
        dr["no"] = drno;
        dr["PTypeId"] = this.NPtype.TypeId;
        dr["EntryCode"] = TBBar.Text;
        dr["UserCode"] = this.NPtype.UserCode;
        dr["FullName"] = TBPtype.Text;
        dr["Unit1"] = lblUnitV3.Text;
        decimal qty = 0;
        decimal pdQty = 0;

        // A failed parse leaves 0, so an empty book quantity counts as 0.
        decimal.TryParse(TBQty.Text, out qty);
        dr["QTY"] = DataFormat.HHQty(qty).ToString();
        decimal.TryParse(PDQty.Text, out pdQty);
        dr["PDQty"] = DataFormat.HHQty(pdQty).ToString();
        dr["JobNumber"] = this.NPtype.Batchnumber;
        dr["batchs"] = this.NPtype.Batchs;
        dr["PreTotal"] = NPtype.PreTotal;

        decimal stockQty = 0;
        decimal.TryParse(NPtype.StockQty, out stockQty);
        dr["StockQty"] = DataFormat.HHQty(stockQty).ToString();
        dr["COSTMODE"] = this.NPtype.COSTMODE.ToString();
        dr["OutFactoryDate"] = NPtype.OutFactoryDate;
        dr["PrePrice4"] = NPtype.PrePrice4;
        dr["Total"] = this.NPtype.Total; 
        dr["Price"] = this.NPtype.Price; 
        // These boxes are only set to "0" after parsing, so the change affects what is displayed,
        // not the values used for this row.
        if (string.IsNullOrEmpty(TBQty.Text.Trim()))
            TBQty.Text = "0";
        if (string.IsNullOrEmpty(PDQty.Text.Trim()))
            PDQty.Text = "0";

        // Difference is counted minus book quantity. For example, book 10 and counted 8 give -2;
        // book 5 and counted 7 give 2.
        dr["YKQty"] = DataFormat.HHQty(0 - qty + pdQty).ToString();

        dr["PTypeId"] = id;//获取ID之前存在则赋值，不存在则增加新的一行

        // A line matches when PTypeId, JobNumber, OutFactoryDate and Price are all equal after
        // trimming, compared as strings. For the first match the new row takes that line's number.
        for (int i = 0; i < StockCheck.Rows.Count; i++)
        {
            string filterId = StockCheck.Rows[i]["PTypeId"].ToString().Trim();
            string filterJobNumber = StockCheck.Rows[i]["JobNumber"].ToString().Trim();
            string filterFactoryDate = StockCheck.Rows[i]["OutFactoryDate"].ToString().Trim();
            string filterPrice = StockCheck.Rows[i]["Price"].ToString().Trim();

            string currentPtypeid = dr["PTypeId"].ToString().Trim();
            string currentJobNumber = dr["JobNumber"].ToString().Trim();
            string currentFactoryDate = dr["OutFactoryDate"].ToString().Trim();
            string Price = dr["Price"].ToString().Trim();

            bool ptidExist = filterId == currentPtypeid;
            bool jbExist = filterJobNumber == currentJobNumber;
            bool otExist = filterFactoryDate == currentFactoryDate;
            bool priceExist = filterPrice.Trim() == Price.Trim() ;
           
            if (ptidExist)
            {
                if (jbExist)
                {
                    if (otExist)
                    {
                        if (priceExist)
                        {
                            dr["no"] = StockCheck.Rows[i]["no"].ToString();
                            break;
                        }
                    }
                }
            }
        }

        // MobileTable.DataTableAddRow receives the row with either the matched number or drno.
        MobileTable.DataTableAddRow(StockCheck, dr);
        PtypeLists.DataSource = StockCheck;
        PtypeLists.DataBind();
        ClearPtype();
    }
    /// <summary>
    /// Loads a line of StockCheck back into the boxes and into NPtype so it can be edited and
    /// re-added.
    /// </summary>
    protected void DisplayPtype(object sender, ObjectListSelectEventArgs e)
    {
        int rowNo = PtypeLists.SelectedIndex;

        // The last row of StockCheck cannot be loaded; confirm likewise skips it.
        if (rowNo == PtypeLists.Items.Count - 1)
            return;

        TBBar.Text = StockCheck.Rows[rowNo]["EntryCode"].ToString();
        TBPtype.Text = StockCheck.Rows[rowNo]["FullName"].ToString();
        lblUnitV3.Text = StockCheck.Rows[rowNo]["unit1"].ToString();
        TBQty.Text = StockCheck.Rows[rowNo]["Qty"].ToString();
        PDQty.Text = StockCheck.Rows[rowNo]["PDQty"].ToString();
        YKQty.Text = StockCheck.Rows[rowNo]["YKQty"].ToString();
        

        // Keeping the row number lets CommandAdd_Click give the edited row the same number.
        drno = StockCheck.Rows[rowNo]["no"].ToString();
        NPtype.TypeId = StockCheck.Rows[rowNo]["ptypeId"].ToString();
        NPtype.FullName = StockCheck.Rows[rowNo]["FullName"].ToString();
        NPtype.UserCode = StockCheck.Rows[rowNo]["UserCode"].ToString();
        NPtype.Total = StockCheck.Rows[rowNo]["Total"].ToString();
        NPtype.StockQty = StockCheck.Rows[rowNo]["StockQty"].ToString();
        NPtype.OutFactoryDate = StockCheck.Rows[rowNo]["OutFactoryDate"].ToString();
        NPtype.PreTotal = StockCheck.Rows[rowNo]["PreTotal"].ToString();
        NPtype.Batchnumber = StockCheck.Rows[rowNo]["JobNumber"].ToString();
        NPtype.Price = StockCheck.Rows[rowNo]["Price"].ToString();
        NPtype.PrePrice4 = StockCheck.Rows[rowNo]["PrePrice4"].ToString();
        int res1 = 0;
        int.TryParse(  StockCheck.Rows[rowNo]["costmode"].ToString(), out res1);
        NPtype.COSTMODE = res1;
        int res = 0;
        int.TryParse(StockCheck.Rows[rowNo]["Batchs"].ToString(), out res);
        NPtype.Batchs = res;
    }

    /// <summary>
    /// Which row is deleted is decided inside MobileTable.DataTableDelRow; this handler only
    /// rebinds and clears the boxes.
    /// </summary>
    protected void CommandDel_Click(object sender, EventArgs e)
    {
        MobileTable.DataTableDelRow(StockCheck);
        PtypeLists.DataSource = StockCheck;
        PtypeLists.DataBind();
        ClearPtype();
    }


    protected void CommandClear_Click(object sender, EventArgs e)
    {
        ClearPtype();
    }
    #endregion

    #region Confirm

    /// <summary>
    /// Saves the counted lines as a bill after the head check passes.
    /// </summary>
    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        if (!CheckHead)
            return;


        // The last row of StockCheck is never saved, so at least two rows are needed for one
        // product line.
        if (StockCheck.Rows.Count < 2)
        {
            Common.MessageBox("请至少选择一种商品！");
            return;
        }

        // Note the sense of the test: the method returns early when IsValidBill returns true.
        bool ret = Validates.IsValidBill();

        if (ret) return;

        Model.Bill bill = new Model.Bill();
        // The bill code is taken from the update tag that the head check loaded, not from a
        // generated number.
        bill.BillDate = DateTime.Parse(this.TBDate.Text).ToString("yyyy-MM-dd");
        bill.KtypeId = Ktype.TypeId;
        bill.BillCode = lblTag.Text;

        // One body per row except the last. For example, 4 rows give 3 bodies, indexed 0 to 2.
        Model.BillBody[] billbody = new Model.BillBody[StockCheck.Rows.Count - 1];
        for (int i = 0; i < StockCheck.Rows.Count - 1; i++)
        {
            billbody[i] = new Model.BillBody();

            billbody[i].JobNumber = StockCheck.Rows[i]["JobNumber"].ToString();
            billbody[i].CostMode = int.Parse(StockCheck.Rows[i]["COSTMODE"].ToString());
            billbody[i].Batchs = Convert.ToInt32(StockCheck.Rows[i]["batchs"]);

            decimal price = 0;
            decimal.TryParse(StockCheck.Rows[i]["Price"].ToString(), out price);
            billbody[i].Price = price;
            billbody[i].ChvPTypeID = StockCheck.Rows[i]["PTypeId"].ToString();
            decimal StockQty = 0;
            decimal.TryParse(  StockCheck.Rows[i]["StockQty"].ToString(), out StockQty);
            billbody[i].StockQty = StockQty;

            decimal Qty = 0;
            decimal.TryParse(StockCheck.Rows[i]["PDQty"].ToString(), out Qty);
            // The body quantity is the counted quantity (PDQty); the book quantity goes separately
            // into StockQty.
            billbody[i].Qty = Qty;

            decimal Total = 0;
            decimal.TryParse(StockCheck.Rows[i]["Total"].ToString(), out Total);
            billbody[i].Total = Total;
            billbody[i].Batchs = Convert.ToInt32(StockCheck.Rows[i]["batchs"]);
            
            
            billbody[i].OutFactoryDate = StockCheck.Rows[i]["OutFactoryDate"].ToString();
        }

        // Navigation happens only after a successful save; a failure keeps the user on the page
        // with the lines intact.
        if (!BLLByHH2005.SaveCheckedCount(bill, billbody))
        {
            Common.MessageBox("保存失败！");
        }
        else
        {
            Common.MessageBox("保存成功！");
            Common.Redirect("../Main.aspx");
            Common.AddTrialBillNum();

        }
    }

    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }
    #endregion

    /// <summary>
    /// Activating this form redirects straight to the main page.
    /// </summary>
    protected void FormTemple_Activate(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    #region 初始化
    /// <summary>
    /// 清空单据所有内容
    /// </summary>
    protected void ClearBill()
    {
        // Empties ptypeDt, appends the totals information through MobileTable.AddTotalInfo, and
        // rebinds. It then asks BillOperation for a new bill code for the current time and login
        // account.
        ptypeDt.Clear();
        MobileTable.AddTotalInfo(ptypeDt,
            null,
            false,
            0);
        PtypeLists.DataBind();
        (FindControl("TBCode") as System.Web.UI.MobileControls.TextBox).Text = BillOperation.GetBillCode(App.GetConStr(),
            "销售单", DateTime.Now, App.LoginAccountTtype);

    }

    /// <summary>
    /// 清空当前商品的显示框
    /// </summary>
    private void ClearPtype()
    {
        // Resets every box of the body form.
        TBBar.Text = string.Empty;
        TBPtype.Text = string.Empty;
        TBQty.Text = string.Empty;
        YKQty.Text = string.Empty;
        PDQty.Text = string.Empty;
        lblUnitV3.Text = string.Empty;
        drno = string.Empty;
        // Setting NPtype to null removes it from ViewState; the getter then creates an empty one.
        NPtype = null;
    }
    #endregion

    /// <summary>
    /// 根据所填仓库查找盘点模式为总量的仓库
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandK_Click(object sender, EventArgs e)
    {
        // Looks up warehouses by the typed text; the lookup is limited to warehouses whose check
        // mode is the total-quantity mode.
        string typeName = TBStock.Text.Trim();
        //选择从盘点模式为 总量模式下的仓库
       DataTable dt = BLLByHH2005.GetLegalStock(typeName);
        DataFormat.LiteDt(dt);
        StockList.DataSource = dt;
        StockList.DataBind();

        // The list is bound before this test, so with several matches FormStock already shows
        // them.
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }

        // A single match sets Ktype directly and loads the date and update tag for that warehouse.
        if (dt.Rows.Count == 1)
        {
            KType k = new KType();
            TBStock.Text = dt.Rows[0]["FullName"].ToString();
            k.FullName = dt.Rows[0]["FullName"].ToString();
            k.TypeId = dt.Rows[0]["TypeId"].ToString();
            k.UserCode = dt.Rows[0]["UserCode"].ToString();
            Ktype = k;
            DataTable dt2 = BLLByHH2005.p_hh_AddOneCheckTag(Ktype.TypeId);
            if (dt2.Rows.Count != 0)
            {
                TBDate.Text = dt2.Rows[0]["date"].ToString();
                lblTag.Text = dt2.Rows[0]["updatetag"].ToString();
            }
        }
        else
        {
            // More than one match: the user picks in FormStock, handled by StockList_ItemSelect.
            ActiveForm = FormStock;
        }
    }

    /// <summary>
    /// 选择商品仓库
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void StockList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // The name box is filled from field position 3, while the KType gets its fields by name.
        TBStock.Text = e.ListItem[3];
        KType k = new KType();
        k.FullName = e.ListItem["FullName"].ToString();
        k.TypeId = e.ListItem["TypeId"].ToString();
        k.UserCode = e.ListItem["UserCode"].ToString();
        Ktype = k;
        // Keeps the date and tag as they were when the warehouse has no tag row.
        DataTable dt2 = BLLByHH2005.p_hh_AddOneCheckTag(Ktype.TypeId);
        if (dt2.Rows.Count != 0)
        {
            TBDate.Text = dt2.Rows[0]["date"].ToString();
            lblTag.Text = dt2.Rows[0]["updatetag"].ToString();
            
        }

        ActiveForm = FormHead;
    }

    /// <summary>
    /// 库存盘点，选择商品
    /// </summary>
    /// <param name="barcode">商品条码</param>
    /// <param name="fullname">商品名称</param>
    /// <returns></returns>
    private DataTable GetResult(string barcode, string fullname)
    {
        //获取大盘点模式的商品  
        DataTable dt = BLLByHH2005.p_hh_GetBSGoodsList("", this.Ktype.TypeId);
        // Filters the warehouse's product list in memory. Both values are escaped for LIKE and
        // matched as substrings; an empty box puts no practical restriction on that column.
        DataView dv = dt.DefaultView;
        string sbfilter = string.Format(" barcode like '%{0}%' and fullname like '%{1}%'",
            Common.EscapeLikeValue(barcode), Common.EscapeLikeValue(fullname));
        dv.RowFilter = sbfilter;
        return dv.ToTable();
    }
    /// <summary>
    /// 选择商品
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandP_Click(object sender, EventArgs e)
    {
        // The head must be valid before searching, so a warehouse is set and Ktype is usable by
        // GetResult.
        if (!CheckHead)
            return;
        string barcode = TBBar.Text.Trim();
        string fullname = TBPtype.Text.Trim();

        DataTable dt = GetResult(barcode, fullname);


        // AddColumnNo adds a numbering column, and the table is cached for cmdBack_click_Click
        // before the count is checked.
        MobileTable.AddColumnNo(dt);
        ViewState["StockPtype"] = dt;
        PtypeList.DataSource = dt;
        PtypeList.DataBind();

        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }

        // A single match fills NPtype at once. A cost mode other than 0 leads to batch selection;
        // otherwise the book quantity comes from GetDtdetail.
        if (dt.Rows.Count == 1)
        {
            TBBar.Text = dt.Rows[0]["BarCode"].ToString();
            TBPtype.Text = dt.Rows[0]["FullName"].ToString();
            lblUnitV3.Text = dt.Rows[0]["Unit1"].ToString();
            NPtype.TypeId = dt.Rows[0]["TypeId"].ToString();
            NPtype.FullName = dt.Rows[0]["FullName"].ToString();
            NPtype.UserCode = dt.Rows[0]["UserCode"].ToString();
            //短保商品
            if (dt.Rows[0]["costmode"].ToString() != "0")
            {
                SelectBlock(NPtype.TypeId, NPtype.FullName);
            }
            else
            {
                // GetDtdetail must run before TBQty is set, because it writes NPtype.StockQty.
                GetDtdetail();
                TBQty.Text = NPtype.StockQty;

                ActiveForm = FormBody;
            }
            return;
        }

        ActiveForm = FormPtype;
    }

    /// <summary>
    /// Fills NPtype from the picked product, then branches on its cost mode just as CommandP_Click
    /// does.
    /// </summary>
    protected void PtypeList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        TBBar.Text = e.ListItem["BarCode"];
        TBPtype.Text = e.ListItem["FullName"];
        NPtype.TypeId = e.ListItem["TypeId"];
        NPtype.FullName = e.ListItem["FullName"];
        NPtype.UserCode = e.ListItem["UserCode"];
        lblUnitV3.Text = e.ListItem["Unit1"];
        int res = 0;
        // A cost mode that cannot be parsed counts as 0 and goes down the direct stock path.
        int.TryParse(e.ListItem["costmode"].ToString(), out res);
        NPtype.COSTMODE = res;
        if (res != 0)
        {
            SelectBlock(e.ListItem["Typeid"].ToString(), e.ListItem["FullName"].ToString());
            return;
        }

        GetDtdetail();
        TBQty.Text = NPtype.StockQty;

        ActiveForm = FormBody;
    }
    /// <summary>
    /// 根据当前选择的商品查询单价、数量、金额
    /// </summary>
    private void GetDtdetail()
    {
        // When no stock row is found StockQty and Total in NPtype are set to 0.
        DataTable dttemp = BLLByHH2005.P_HH_QueryOneGoodsStocks(NPtype, this.Ktype.TypeId, TBDate.Text);
        // Only the first row is used. Values that fail to parse become 0, so the stored StockQty
        // and Total are always numeric text.
        if (dttemp.Rows.Count != 0)
        {
            decimal stockqty = 0, total = 0;
            decimal.TryParse(dttemp.Rows[0]["库存量"].ToString(), out stockqty);
            decimal.TryParse(dttemp.Rows[0]["金额"].ToString(), out total);
            NPtype.StockQty = stockqty.ToString();
            NPtype.Total = total.ToString();
            // PrePrice4 and COSTMODE are updated only when a row exists; otherwise they keep
            // earlier values.
            NPtype.PrePrice4 = dttemp.Rows[0]["单价"].ToString();
            int res = 0;
            int.TryParse(dttemp.Rows[0]["costmode"].ToString(), out res);
            NPtype.COSTMODE = res;
        }
        else
        {
            NPtype.StockQty = "0";
            NPtype.Total = "0";
        }

    }


    #region 商品批号、出厂日期选择

    /// <summary>
    /// 选择商品批次
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void BlockList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // Copies the chosen batch into NPtype so CommandAdd_Click stores batch number, factory
        // date, price and amount with the line.
        NPtype.Total = e.ListItem["TOTAL"].ToString();
        NPtype.Batchnumber = e.ListItem["JobNumber"] ?? "";
        // Batchs is the 1-based position of the chosen row in BlockList; picking the third row
        // gives 3.
        NPtype.Batchs = e.ListItem.Index + 1;
        NPtype.StockQty = e.ListItem["QTY"];
        NPtype.OutFactoryDate = e.ListItem["OutFactoryDate"];
        NPtype.Price = e.ListItem["price"].ToString();
        TBQty.Text = NumberUtils.toRoundTrz(e.ListItem["QTY"].ToString(), 4);
        // Any batch line is stored with COSTMODE 3, whatever cost mode the product list reported.
        NPtype.COSTMODE = 3;
        // An empty string is stored when the batch has no number, so OnLoad still adds the
        // jobNumber column.
        ViewState["jobNumber"] = e.ListItem["JobNumber"] ?? "";
        ActiveForm = FormBody;
    }

    #endregion
}
