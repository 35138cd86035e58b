/*
 * Implements a mobile page where a user searches bills by date range, bill type and audit state,
 * opens one bill's goods and cash/bank details, and passes or returns it in the audit flow. Query
 * results, goods details and cash details are kept in ViewState under "querytable", "Audit" and
 * "cash", so every later postback pages and rebinds from those tables rather than querying again.
 * Three object lists (draftList, GoodsList, BlankList) share one paging scheme: SetPageCount
 * computes the page count, SetCPage records the current page, and Bind slices five rows for the
 * requested page. Column choices are saved per software version, with key "0" for the bill list
 * and the bill type code for detail lists.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.MobileControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
public partial class Check_CHkBillHH81 : System.Web.UI.MobileControls.MobilePage
{
     /// <summary>
     /// Holds the page count last computed by SetPageCount; it is only used while that call runs
     /// and is not carried between postbacks.
     /// </summary>
     decimal intPages = 1;
     /// <summary>
     /// Rows per page for the page count; Bind passes a literal 5 to SplitDataSet, so the two
     /// values must stay equal for the page labels to match the rows shown.
     /// </summary>
     private const int pagesize = 5;
     /// <summary>
     /// Operator id of the logged-in user, set again on every Page_Load and passed as Operatorid on
     /// each audit procedure call.
     /// </summary>
     private string TestOperate = "";
     /// <summary>
     /// SQL-style state filters indexed by the AuditState list position, so the order here must
     /// match the order InitialCHkState adds items; index 5 is also special-cased in
     /// QuerryByCondition.
     /// </summary>
     private static readonly string[] StateConditions = new string[]
     {
         "State <>-1 and MyState<>-1",
         "State=1",
         "State=2",
         "State=3",
         "MyState=1",
         "ICanDo=2"
     };
    /// <summary>
    /// Maps the selected AuditState position to its filter and falls back to the "all" filter
    /// (index 0) when nothing is selected (index -1) or the index is past the end.
    /// </summary>
    private string GetStateCondition()
    {
        int index = AuditState.SelectedIndex;
        if (index < 0 || index >= StateConditions.Length)
        {
            index = 0;
        }
        return StateConditions[index];
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, including postbacks, because instance fields are not kept between
        // requests.
        TestOperate = App.LoginUser.TypeId;
        if (!IsPostBack)
        {
            // On first load only: fill the drop-downs and show today's bills; postbacks rely on
            // ViewState instead.
            InitialAudit();
        }
    }
    #region 根据条件组合查询
    /// <summary>
    /// Runs the audit-state query for the given filters and stores the result in
    /// ViewState["querytable"], where Bind and InitialAuditMen read it later; it does not bind any
    /// control itself.
    /// </summary>
    private void QuerryByCondition(string begindate, string enddate, string vchcode, string state)
    {
        // Convert.ToDateTime throws on unparsable text; callers that pass user input catch that
        // and show the message. A start after the end leaves the previous query table unchanged.
        if (System.DateTime.Compare(Convert.ToDateTime(begindate), Convert.ToDateTime(enddate)) > 0)
        {
            MobileClassLibrary.Common.MessageBox("开始日期大于结束日期，请重新录入！");
            return;
        }
        // For a user whose TypeId is "00000", the sixth state option is replaced by the "all"
        // filter.
        if (App.LoginUser.TypeId=="00000" && AuditState.SelectedIndex == 5)
        {
            state = StateConditions[0];
        }
        SearchHH81And05 view = new SearchHH81And05();
        view.OperateType = MobileClassLibrary.OperateType.InitialAudit.ToString();
        view.Operatorid = TestOperate;
        // VchCode 0 is sent because a query addresses no single bill; OnSave sets the real bill
        // code instead.
        view.VchCode = 0;
        Procedures.P_HH_MyAudit sp1 = new Procedures.P_HH_MyAudit(view);
        DataTable dtaaa = sp1.GetInfoByState(state, vchcode, begindate, enddate);
        DataTable dt = MobileTable.GetDataTableNo(dtaaa);
        ViewState["querytable"] = dt;
    }
    #endregion
    #region 初始化方法
    /// <summary>
    /// Order matters here: both lists are filled first, and QuerryByCondition must store the query
    /// table before InitialBillList reads it from ViewState.
    /// </summary>
    private void InitialAudit()
    {
        InitialBillType();
        InitialCHkState();
        string begindate, enddate;
        begindate = System.DateTime.Now.ToString("yyyy-MM-dd");
        enddate = System.DateTime.Now.ToString("yyyy-MM-dd");
        TBBegindate.Text = begindate;
        TBEnddate.Text = enddate;
        // Initial query uses bill type "0" and the "all" state with today as both start and end
        // date.
        QuerryByCondition(begindate, enddate, "0", StateConditions[0]);
        InitialBillList((DataTable)ViewState["querytable"]);
        this.TBBegindate.Text = begindate;
        this.TBEnddate.Text = enddate;
    }

    /// <summary>
    /// Sets up paging for draftList from the query table, shows page 1, then applies the saved list
    /// columns stored under key "0" or a default column list when none is saved.
    /// </summary>
    private void InitialBillList(DataTable dt)
    {
        DataTable dttest = MobileTable.GetDataTableNo(dt);
        // SetPageCount also resets the current-page label to 1 before page 1 is bound.
        SetPageCount(dttest.Rows.Count, draftList.ID);
        this.PageIndexChanged(draftList.ID, 1);
        Procedures.MB_AddConfigInfo configsp = new Procedures.MB_AddConfigInfo();
        string configstr = configsp.GetConfigStr(App.softVertion.ToString(), "0");
        draftList.TableFields = (configstr == "") ? "NO;date;number;cdjtype;dtype;BType;InputName1;etype;Total;states" : configstr;

    }
    private void InitialBillType()
    {
        Procedures.P_HH_GetVchtype sp = new Procedures.P_HH_GetVchtype();
        this.AuditSelect.DataSource = sp.GetVchtype();
        this.AuditSelect.DataBind();
    }
    /// <summary>
    /// Each item carries its filter as its value, but queries read the filter by SelectedIndex
    /// through GetStateCondition, so the item order must stay aligned with StateConditions.
    /// </summary>
    private void InitialCHkState()
    {
        AuditState.Items.Add(new MobileListItem("全部显示", StateConditions[0]));
        AuditState.Items.Add(new MobileListItem("未审核单据", StateConditions[1]));
        AuditState.Items.Add(new MobileListItem("审核中单据", StateConditions[2]));
        AuditState.Items.Add(new MobileListItem("审核完成单据", StateConditions[3]));
        AuditState.Items.Add(new MobileListItem("待我审核单据", StateConditions[4]));
        AuditState.Items.Add(new MobileListItem("我已审核单据", StateConditions[5]));
    } 
    #endregion
    #region 时间处理
    /// <summary>
    /// One calendar serves both date boxes; Hidden.Text, set by the Begindate or Enddate command,
    /// decides which box receives the date. ToShortDateString follows the server culture, so the
    /// format can differ from the yyyy-MM-dd used on first load.
    /// </summary>
    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        if (this.Hidden.Text == "Begindate")
        {
            this.TBBegindate.Text = this.Calendar2.SelectedDate.ToShortDateString();
            this.ViewState["Begindate"] = TBBegindate.Text;
            // Resets the selection to the default DateTime so a later pick of the same day still
            // counts as a selection change.
            this.Calendar2.SelectedDate =new DateTime();
        }
        else
        {
            this.TBEnddate.Text = this.Calendar2.SelectedDate.ToShortDateString();
            this.ViewState["Enddate"] = TBEnddate.Text;
            this.Calendar2.SelectedDate =new DateTime();
        }
        ActiveForm = FormCheck;
    }
    protected void CommandBegindate_Click(object sender, EventArgs e)
    {
        this.Hidden.Text = "Begindate"; ;
        ActiveForm = FormArrDate;
    }
    protected void CommandEnddate_Click(object sender, EventArgs e)
    {
        Hidden.Text = "Enddate";
        ActiveForm = FormArrDate;
    } 
    #endregion
    #region 查询按钮
    /// <summary>
    /// Validates both dates, queries with the current filters, then rebuilds draftList paging from
    /// page 1; any exception along the way, including bad dates, is shown as a message box.
    /// </summary>
    protected void Command_Qurrey_Click(object sender, EventArgs e)
    {
        try
        {
            AppCodeCommon.PageChecker.CheckIsValidDate(TBBegindate);
            AppCodeCommon.PageChecker.CheckIsValidDate(TBEnddate);
            string vchcode = AuditSelect.Selection.Value.ToString();
            string state = GetStateCondition();
            string begindate = TBBegindate.Text;
            string enddate = TBEnddate.Text;
            QuerryByCondition(begindate, enddate, vchcode, state);
            // Reads the table QuerryByCondition just stored; if the date order check returned
            // early, this is the earlier query table.
            SetPageCount(((DataTable)ViewState["querytable"]).Rows.Count, draftList.ID);
            this.PageIndexChanged(draftList.ID, 1);

        }
        catch (Exception ex)
        {
            MobileClassLibrary.Common.MessageBox(ex.Message);
        }
    } 
    #endregion
    #region 配置退出事件区
    private void ClearTimeViewState()
    {
        ViewState["Begindate"] = null;
        ViewState["Enddate"] = null;
    }
    /// <summary>
    /// Opens the list column form with each option ticked when its field name occurs in draftList's
    /// current fields; this is a substring test, so an option counts as present when its name is
    /// contained in a longer field name.
    /// </summary>
    protected void OnConfig(object sender, EventArgs e)
    {
        string existConfig = draftList.TableFields;
        for (int i = 0; i < this.ShowConfig.Items.Count; i++)
        {
            ShowConfig.Items[i].Selected = existConfig.Contains(ShowConfig.Items[i].Value);
        }
        ActiveForm = BillConfig;
    }
    /// <summary>
    /// Drops the remembered dates before leaving, so they do not follow the user back into this
    /// page's ViewState.
    /// </summary>
    protected void DoQuit(object sender, EventArgs e)
    {
        ClearTimeViewState();
        MobileClassLibrary.Common.Redirect("../Main.aspx");
    }
    #endregion
    #region 保存按钮
    /// <summary>
    /// Takes the bill code from the first row of the goods list bound on the detail form, requires
    /// an audit choice, runs the audit and then returns to the bill list at page 1.
    /// </summary>
    protected void OnSave(object sender, EventArgs e)
    {
        string operatortype = "";
        int itemid = Convert.ToInt32(this.GoodsList.Items[0]["vchcode"]);
        try
        {
            AppCodeCommon.PageChecker.ThrowException(this.Audit.Selection == null, "请选择审核状态！");
        }
        catch (Exception ex)
        {
            MobileClassLibrary.Common.MessageBox(ex.Message);
            return;
        }
        // "AuditPass" maps to AuditPass and "OppsiteAudit" to Refund; any other value leaves the
        // operate type empty.
        if (this.Audit.Selection.Value == "AuditPass")
        {
            operatortype = MobileClassLibrary.OperateType.AuditPass.ToString();
        }
        if (this.Audit.Selection.Value == "OppsiteAudit")
        {
            operatortype = MobileClassLibrary.OperateType.Refund.ToString();
        }
        //去审核
        SearchHH81And05 view = new SearchHH81And05();
        view.OperateType = operatortype;
        view.Operatorid = TestOperate;
        view.VchCode = itemid;
        Procedures.P_HH_MyAudit sp = new Procedures.P_HH_MyAudit(view);
        string vchcode = AuditSelect.Selection.Value.ToString();
        string state = GetStateCondition();
        string begindate = TBBegindate.Text;
        string enddate = TBEnddate.Text;
        // The procedure object configured for the audit is reused for the requery, so the new list
        // is queried with the audit operate type and bill code rather than the initial-query
        // settings.
        DataTable result = sp.Exec();
        // The list is refreshed only when the audit call returns rows; otherwise the old query
        // table stays in ViewState.
        if (result.Rows.Count != 0)
        {
            //重新查询
           result=  sp.GetInfoByState(state, vchcode, begindate, enddate);
           ViewState["querytable"] = result;
        }
        OnCancle(sender, e);
        ActiveForm = FormCheck;
    }


    /// <summary>
    /// Also serves as the shared return path after saving: rebinds draftList from ViewState at page
    /// 1 and shows the list form.
    /// </summary>
    protected void OnCancle(object sender, EventArgs e)
    {
        DataTable dtaa = ((DataTable)ViewState["querytable"]).DefaultView.ToTable();
        SetPageCount(dtaa.Rows.Count, draftList.ID);
        this.PageIndexChanged(draftList.ID, 1);
        ActiveForm = FormCheck;
    } 
    #endregion
    #region 单据配置
    /// <summary>
    /// Fills DetailConfig with the detail columns available for a bill type, from a
    /// "label,field;label,field" string chosen by the type code; each pair becomes an item whose
    /// text is the label and whose value is the field, for example "金额,total" gives text 金额 and
    /// value total.
    /// </summary>
    private void InitialConfig(string billtype)
    {
        string configstr = "";
        switch (billtype)
        {
            case "4":
            case "66":
            case "35":
            case "36":
            case "77":
            case "78":
            case "85":
            case "5":
                configstr = "科目编号,AUSERCODE;账户全名,AFULLNAME;金额,total;备注,VchMemo";        
                break;
            case "125":
                configstr = "摘要,comment;科目编号,AUSERCODE;科目全名,AFULLNAME;明细科目,MXName;借方,DebitTotal;贷方,LenderTotal";
                break;
            case "11":
                configstr = "商品编号,pusercode;商品全名,pfullname;仓库编号,kusercode;仓库全名,kfullname;单位,UName;生产日期,Prodate;批号,Blockno;辅助数量,MixQTY;辅助数量1,SecQTY1;辅助数量2,SecQTY2;数量,QTY;单价,Price;金额,total;折扣,Discount;折扣单价,DiscountPrice;折扣金额,DiscountTotal;税率,TaxRate;含税单价,HanTaxPrice;含税金额,hanTaxTotal;税额,TaxTotal;运费,FeeTotal;入库单价,InPrice;入库金额,InTotal;零售价,RetailPrice;备注,vchmemo;开票金额,InvoceTotal;状态,PStutas";
                break;
            case "34":
                configstr = "商品编号,pusercode;商品全名,pfullname;仓库编号,kusercode;仓库全名,kfullname;单位,UName;生产日期,Prodate;批号,Blockno;辅助数量,MixQTY;辅助数量1,SecQTY1;辅助数量2,SecQTY2;数量,QTY;单价,Price;金额,total;折扣,Discount;折扣单价,DiscountPrice;折扣金额,DiscountTotal;税率,TaxRate;含税单价,HanTaxPrice;含税金额,hanTaxTotal;税额,TaxTotal;零售价,RetailPrice;备注,vchmemo;开票金额,InvoceTotal;状态,PStutas";
                break;
            case "16":
                configstr = "商品编号,pusercode;商品全名,pfullname;仓库编号,kusercode;仓库全名,kfullname;单位,UName;生产日期,Prodate;批号,Blockno;辅助数量,MixQTY;辅助数量1,SecQTY1;辅助数量2,SecQTY2;数量,QTY;单价,Price;金额,total;备注,vchmemo;状态,PStutas";
                break;
            case "57":
                configstr = "商品编号,pusercode;商品全名,pfullname;仓库编号,kusercode;仓库全名,kfullname;单位,UName;生产日期,Prodate;批号,Blockno;辅助数量,MixQTY;辅助数量1,SecQTY1;辅助数量2,SecQTY2;数量,QTY;调整后单价,Price;调整后金额,total;零售价,RetailPrice;零售金额,retailtotal;备注,vchmemo";
                break;
            case "93":
            case "84":
            case "131":
            case "129":
            case "116":
                configstr = "科目编号,AUSERCODE;收入全名,AFULLNAME;金额,total;备注,VchMemo";
                break;
            case "6":
            case "45":
            case "143":
            case "142":
                configstr = "商品编号,pusercode;商品全名,pfullname;仓库编号,kusercode;仓库全名,kfullname;单位,UName;生产日期,Prodate;批号,Blockno;辅助数量,MixQTY;辅助数量1,SecQTY1;辅助数量2,SecQTY2;数量,QTY;单价,Price;金额,total;折扣,Discount;折扣单价,DiscountPrice;折扣金额,DiscountTotal;税率,TaxRate;含税单价,HanTaxPrice;含税金额,hanTaxTotal;税额,TaxTotal;零售价,RetailPrice;备注,vchmemo;状态,PStutas";
                break;
            case "14":
            case "126":
                configstr = "商品编号,pusercode;商品全名,pfullname;仓库编号,kusercode;仓库全名,kfullname;单位,UName;生产日期,Prodate;批号,Blockno;辅助数量,MixQTY;辅助数量1,SecQTY1;辅助数量2,SecQTY2;数量,QTY;单价,Price;金额,total;零售价,RetailPrice;备注,vchmemo;状态,PStutas";
                break;
            case "21":
                configstr = "商品编号,pusercode;商品全名,pfullname;仓库编号,kusercode;仓库全名,kfullname;单位,UName;生产日期,Prodate;批号,Blockno;辅助数量,MixQTY;辅助数量1,SecQTY1;辅助数量2,SecQTY2;数量,QTY;单价,Price;金额,total;折扣,Discount;折扣单价,DiscountPrice;折扣金额,DiscountTotal;零售价,RetailPrice;备注,vchmemo;状态,PStutas";
                break;
            case "10":
                configstr = "科目编号,AUSERCODE;摊销费全名,AFULLNAME;金额,total;备注,VchMemo";
                break;
            case "130":
            case "128":
            case "115":
                configstr = "科目编号,AUSERCODE;费用全名,AFULLNAME;金额,total;备注,VchMemo";
                break;
            case "89":
                configstr = "商品编号,pusercode;商品全名,pfullname;单位,UName;生产日期,Prodate;批号,Blockno;辅助数量,MixQTY;辅助数量1,SecQTY1;辅助数量2,SecQTY2;数量,QTY;单价,Price;金额,total;折扣,Discount;折扣单价,DiscountPrice;折扣金额,DiscountTotal;税率,TaxRate;含税单价,HanTaxPrice;含税金额,hanTaxTotal;税额,TaxTotal;零售价,RetailPrice;备注,vchmemo;开票金额,InvoceTotal";
                break;
            case "73":
                configstr = "单位,UName;生产日期,Prodate;批号,Blockno;辅助数量,MixQTY;辅助数量1,SecQTY1;辅助数量2,SecQTY2;数量,QTY;单价,Price;金额,total;折扣,Discount;折扣单价,DiscountPrice;折扣金额,DiscountTotal;税率,TaxRate;含税单价,HanTaxPrice;含税金额,hanTaxTotal;税额,TaxTotal;备注,vchmemo;开票金额,InvoceTotal";
                break;
            case "88":
            case "87":
            case "72":
            case "71":
                configstr = "商品编号,pusercode;商品全名,pfullname;仓库编号,kusercode;仓库全名,kfullname;单位,UName;生产日期,Prodate;批号,Blockno;辅助数量,MixQTY;辅助数量1,SecQTY1;辅助数量2,SecQTY2;数量,QTY;单价,Price;金额,total;零售价,RetailPrice;备注,vchmemo";
                break;
            case "17":
                configstr = "商品编号,pusercode;商品全名,pfullname;仓库编号,kusercode;仓库全名,kfullname;单位,UName;生产日期,Prodate;批号,Blockno;辅助数量,MixQTY;辅助数量1,SecQTY1;辅助数量2,SecQTY2;数量,QTY;单价,Price;金额,total;零售价,RetailPrice;备注,vchmemo";
                break;
            case "139":
            case "9":
            case "50":
            case "26":
            case "51":
            case "27":
            case "31":
            case "28":
            case "25":
            case "30":
                configstr = "商品编号,pusercode;商品全名,pfullname;仓库编号,kusercode;仓库全名,kfullname;单位,UName;生产日期,Prodate;批号,Blockno;辅助数量,MixQTY;辅助数量1,SecQTY1;辅助数量2,SecQTY2;数量,QTY;单价,Price;金额,total;零售价,RetailPrice;备注,vchmemo";
                break;
            default:
                break;
        }
        // An unlisted type leaves configstr empty; Split then yields one empty entry and the
        // method returns with no items added.
        string[] allItem = configstr.Split(';');
        if (allItem[0].ToString() == "")
        {
            return;
        }
        for (int i = 0; i < allItem.Length; i++)
        {
            MobileListItem item2 = new MobileListItem(allItem[i].Split(',')[0].ToString(), allItem[i].Split(',')[1].ToString());
            this.DetailConfig.Items.Add(item2);
        }
    } 
    #endregion
    /// <summary>
    /// Loads the chosen bill's goods details and cash/bank details, applies the saved column layout
    /// for its type, fills the audit people and levels, and switches to the detail form.
    /// </summary>
    protected void draftList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // For TypeId "00000" the audit controls are hidden and a message is shown, but the details
        // still load below.
        if (App.LoginUser.TypeId == "00000")
        {
            Audit.Visible = false;
            AuditSave.Visible = false;
            MobileClassLibrary.Common.MessageBox("对不起，辉煌版管理员不能审核单据！");
        }
        //得到单据类型，vchcode,名称,
        //等，填到对应的label中，然后查到明细，刷新list
        string vchcode = e.ListItem["vchCode"].ToString();
        string vchtype = e.ListItem["vchtype"].ToString();
        // Keeps the bill type in a hidden control so later postbacks (UpdateTitle, ShowDetail,
        // OnConfigdetail) know which type is open.
        HiddenBilltype.Text = vchtype;
        // Type "125" reads its details from a different stored procedure than every other type.
        string proceduceName = vchtype == "125" ? "BakCount" : "bakdlyAudit";
        DataTable dt = Procedures.p_hh_LoadDly.GetHHCheckDetail(proceduceName, vchcode, vchtype);
        // Quantities, unit-price style columns and amount columns are rounded in three separate
        // groups before the table is stored.
        dt = PrecisionHelper.RoundHH(dt,
            new string[] { "qty", "sideqty" },//数量
            new string[] { "price", "discount", "discountprice", "taxrate", "hantaxprice", "costprice", "retailprice", "urate", "inprice", "zerocostprice" },//保留五位小数
            new string[] { "total", "discounttotal", "taxtotal", "hantaxtotal", "costtotal", "retailtotal", "intotal","adtotal" }
            );//保留两位小数
        ViewState["Audit"] = dt;
        Procedures.MB_AddConfigInfo configsp = new Procedures.MB_AddConfigInfo();
        string configstr = configsp.GetConfigStr(App.softVertion.ToString(), vchtype);
        // Column layout is saved per software version and bill type; the table fields are set
        // before UpdateTitle, which renames fields on GoodsList.
        GoodsList.TableFields = configstr;
        UpdateTitle(configstr);
        SetPageCount(dt.Rows.Count, GoodsList.ID);
        this.PageIndexChanged(GoodsList.ID, 1);
        // Needs ViewState["querytable"] to hold the selected bill's row, since the audit people
        // are read from it.
        InitialAuditMen(vchcode, vchtype);
        proceduceName = "bakbankcash";
        DataTable dtb = Procedures.p_hh_LoadDly.GetHHCheckDetail(proceduceName, vchcode, vchtype);
        ViewState["cash"] = dtb;
        SetPageCount(dtb.Rows.Count, BlankList.ID);
        this.PageIndexChanged(BlankList.ID, 1);
        ActiveForm = AuditList;
    }
    /// <summary>
    /// 根据配置修改列名
    /// </summary>
    /// <param name="configstr"></param>
    private void UpdateTitle(string configstr)
    {
        // Only bill type "57" is renamed: Price and total get the adjusted-price titles. The check
        // is a case-sensitive substring test on the config string.
        if (configstr == "")
            return;
        if (HiddenBilltype.Text == "57")
        {
            if (configstr.Contains("Price"))
            {
                int priceIndex = GoodsList.Fields.IndexOf("Price");
                GoodsList.Fields[priceIndex].Title = "调整后单价";
            }
            if (configstr.Contains("total"))
            {
                int KindIndex = GoodsList.Fields.IndexOf("total");
                GoodsList.Fields[KindIndex].Title = "调整后金额";
            }
        }
    }
    #region 自定义配置
    /// <summary>
    /// Builds a five-character code by left-padding the type with the start of "10000", for example
    /// "57" gives "100"+"57" = "10057" and "125" gives "10125". With no saved column names it
    /// returns a fixed default; otherwise it appends each mapped column whose key occurs in the
    /// saved names.
    /// </summary>
    private string GetDetailConfig(string billtype)
    {
        string newcode = "10000".Substring(0, 5 - billtype.Length) + billtype;
        Procedures.xw_rwGridfieldconfig sp = new Procedures.xw_rwGridfieldconfig();
        string c = sp.GetColumnName(newcode, billtype);
        GoodsInfo goodsinfo = new GoodsInfo("81");
        string columns = "No";
        if (c == "")
        {
            return "No;pusercode;pfullname;qty;price;total";
        }
        Hashtable hashTable = goodsinfo.GetColumns();
        // Hashtable enumeration order is not defined, so the order of the appended columns is not
        // fixed.
        foreach (DictionaryEntry varible in hashTable)
        {
            if (c.Contains(varible.Key.ToString()))
            {
                columns = columns + ";" + varible.Value.ToString();
            }
        }
        return columns;
    } 
    #endregion
    #region 设置审核人方法
    /// <summary>
    /// Finds the selected bill's row in the query table by vchcode and copies its five input names
    /// into the audit labels, then shows as many audit level labels as the business flow reports.
    /// </summary>
    private void InitialAuditMen(string vchcode, string billtype)
    {
        if (ViewState["querytable"] == null)
        {
            return;
        }
        // DefaultView.ToTable works on a copy, so Select does not touch the ViewState table.
        DataTable dtt = ((DataTable)ViewState["querytable"]).DefaultView.ToTable();
        string rowfillter = string.Format("vchcode={0}", vchcode);
        DataRow[] dataRows = dtt.Select(rowfillter);
        //根据查询出来的信息填充每一个，审核状态也可以在这个时候确定
        //最后初始话流程
        AuditPerson1.Text = dataRows[0]["InputName1"].ToString();
        AuditPerson2.Text = dataRows[0]["InputName2"].ToString();
        AuditPerson3.Text = dataRows[0]["InputName3"].ToString();
        AuditPerson4.Text = dataRows[0]["InputName4"].ToString();
        AuditPerson5.Text = dataRows[0]["InputName5"].ToString();
        Procedures.P_HH_GetBusinessFlow fsp = new Procedures.P_HH_GetBusinessFlow(billtype);
        string series = fsp.Exec();
        SetSeries(Convert.ToInt32(series));

    }
    /// <summary>
    /// Shows the first series labels and hides the rest; for example series 3 shows levels 1 to 3
    /// and hides 4 and 5, 0 hides all, and any value above 5 shows all.
    /// </summary>
    private void SetSeries(int series)
    {
        List<Label> lstTemp = new List<Label>();
        lstTemp.Add(AuditLevel1Label);
        lstTemp.Add(AuditLevel2Label);
        lstTemp.Add(AuditLevel3Label);
        lstTemp.Add(AuditLevel4Label);
        lstTemp.Add(AuditLevel5Label);
        for (int i = 0; i < lstTemp.Count; i++)
        {
            int tempnum = i + 1;
            lstTemp[i].Visible = tempnum <= series;
        }   
    } 
    #endregion
    /// <summary>
    /// Saves the ticked list columns under key "0", the same key InitialBillList reads on first
    /// load. The guard counts options, not ticked ones; CombineResult throws when none are ticked,
    /// and that message is shown.
    /// </summary>
    protected void ShowLine(object sender, EventArgs e)
    {
        if (this.ShowConfig.Items.Count <= 1)
        {
            MobileClassLibrary.Common.MessageBox("请至少选择一列！");
            return;
        }
        Procedures.MB_AddConfigInfo sp = new Procedures.MB_AddConfigInfo();
        string newconfig = "";
        try
        {
            newconfig = CombineResult();
        }
        catch (Exception ex)
        {
            MobileClassLibrary.Common.MessageBox(ex.Message);
            return;
        }
        sp.UpdateAndInsert(App.softVertion.ToString(), newconfig, "0");
        ActiveForm = FormCheck;
    }
    /// <summary>
    /// Builds the field list starting with "No" followed by each ticked value, for example
    /// "No;date;Total", and applies it to draftList before returning it for saving.
    /// </summary>
    private string CombineResult()
    {
        string columnsname = "No";
        int j = 0;
        for (int i = 0; i < this.ShowConfig.Items.Count; i++)
        {
            if (ShowConfig.Items[i].Selected)
            {
                columnsname = columnsname + ";" + ShowConfig.Items[i].Value;
                j = j + 1;
            }
        }
        if (j <= 0)
        {
            throw new Exception("请至少选择一列！");
        } this.draftList.TableFields = columnsname;
        return columnsname;
    }
    protected void HideLine(object sender, EventArgs e)
    {
        ActiveForm = FormCheck;
    }

    /// <summary>
    /// Previous-page for the bill list: the target list comes from the command's CommandName, but
    /// the page numbers come from the bill list labels lblCPage and lblPage; on page 1 it returns
    /// without rebinding.
    /// </summary>
    protected void CmdPreviousPage_Click(object sender, EventArgs e)
    {
        string FormID = ((Command)sender).CommandName;
        int m = 1;
        if (int.Parse(this.lblCPage.Text) > 1 && int.Parse(this.lblCPage.Text) <= int.Parse(this.lblPage.Text))
        {
            m = int.Parse(lblCPage.Text) - 1;
            SetCPage(m, FormID);
        }
        else
        {
            return;
        }
        this.PageIndexChanged(FormID, m);
    }

    /// <summary>
    /// Next-page counterpart; on the last page (current equals count) it returns without rebinding.
    /// </summary>
    protected void CmdNextPage_Click(object sender, EventArgs e)
    {
        string FormID = ((Command)sender).CommandName;;
        int n = 1;
        if (int.Parse(this.lblCPage.Text) < int.Parse(this.lblPage.Text))
        {
            n = int.Parse(this.lblCPage.Text) + 1;
            SetCPage(n, FormID);
        }
        else
        {
            return;
        }
        this.PageIndexChanged(FormID, n);
    }

    /// <summary>
    /// Computes the page count as the ceiling of rows/5, writes it to the label for that list, and
    /// resets the current page to 1. For example 12 rows: 12/5 = 2.4 rounds to 2, which is below
    /// 2.4, so it becomes 3; 13 rows: 2.6 rounds to 3 and stays 3; 0 rows gives 0.
    /// </summary>
    private void SetPageCount(Object pages, string formid)
    {
        if (pages != null)
        {
            intPages = Decimal.Round(Decimal.Parse(pages.ToString()) / pagesize);
            if (intPages < Decimal.Parse(pages.ToString()) / pagesize)
            {
                intPages += 1;
            }
            // "BlankList" and "GoodsList" have their own labels; any other id, including
            // draftList's, uses the bill list labels.
            switch (formid)
            {
                case "BlankList":
                    this.Label17.Text = intPages.ToString();
                    break;
                case "GoodsList":
                    this.Label11.Text = intPages.ToString();
                    break;
                default:
                    this.lblPage.Text = intPages.ToString();
                    break;
            }
            this.SetCPage(1, formid);
        }
    }

    /// <summary>
    /// Records the current page in the label set matching the list id, using the same id routing as
    /// SetPageCount and Bind.
    /// </summary>
    private void SetCPage(int cpage, string FormId)
    {
        switch (FormId)
        {
            case "BlankList":
                Label20.Text = cpage.ToString();
                break;
            case "GoodsList":
                Label14.Text = cpage.ToString();
                break;
            default:
                this.lblCPage.Text = cpage.ToString();
                break;
        }
    }

    private void PageIndexChanged(string FormId, int cpage)
    {
        int startIndex = 1;
        startIndex = cpage;
        this.Bind(FormId, startIndex);

    }

    /// <summary>
    /// Copies the rows for one page of the first table into a clone with the same schema; for
    /// pageSize 5 and pageIndex 2 that is rows 5 to 9, stopping early at the last row. The input
    /// DataSet is disposed afterwards.
    /// </summary>
    private DataSet SplitDataSet(DataSet ds, int pageSize, int pageIndex)
    {
        DataSet tempds = new DataSet();
        //clone数据模式  
        tempds = ds.Clone();
        //计算起始和结束行数  
        int iStartIndex = pageSize * (pageIndex - 1);
        int iEndIndex = pageSize * pageIndex - 1;
        for (int i = iStartIndex; i <= iEndIndex; i++)
        {
            if (i >= ds.Tables[0].Rows.Count)
            {
                break;
            }
            tempds.Tables[0].ImportRow(ds.Tables[0].Rows[i]);
        }
        ds.Dispose();

        return tempds;
    }

    /// <summary>
    /// Binds one page of the list named by FormId from its ViewState table; each branch makes a
    /// fresh copy with DefaultView.ToTable so that copy can be added to a new DataSet without
    /// touching the stored table.
    /// </summary>
    private void Bind(string FormId, int PageNo)
    {
        DataTable dtou = null;
        switch (FormId)
        {
            case "BlankList":
                dtou = ((DataTable)ViewState["cash"]).DefaultView.ToTable();
                DataSet dscs = new DataSet();
                dscs.Tables.Add(dtou);
                DataSet dsTempcs = SplitDataSet(dscs, 5, PageNo);
                DataTable dt = dsTempcs.Tables[0];
                //四舍五入
                dt = PrecisionHelper.RoundHH(dt,
                    new string[] { },//数量
                    new string[] { },//保留五位小数
                    new string[] { "total" }
                    );//保留两位小数
                BlankList.DataSource = MobileTable.GetDataTableNo(dt);
                BlankList.DataBind();
                break;
            case "GoodsList":
                dtou = ((DataTable)ViewState["Audit"]).DefaultView.ToTable();
                DataSet ds1 = new DataSet();
                ds1.Tables.Add(dtou);
                DataSet dsTemp1 = SplitDataSet(ds1, 5, PageNo);
                GoodsList.DataSource = MobileTable.GetDataTableNo(dsTemp1.Tables[0]);
                GoodsList.DataBind();
                break;
            default:
                dtou = ((DataTable)ViewState["querytable"]).DefaultView.ToTable();
                DataSet dds = new DataSet();
                dds.Tables.Add(dtou);
                DataSet dsTemp2 = SplitDataSet(dds, 5, PageNo);
                draftList.DataSource = MobileTable.GetDataTableNo(dsTemp2.Tables[0]);
                draftList.DataBind();
                break;
        }

    }
    #region 单据列表的分页
    /// <summary>
    /// Previous-page for the goods list, driven by Label14 (current page) and Label11 (page count).
    /// </summary>
    protected void Command2_Click(object sender, EventArgs e)
    {
        string FormID = ((Command)sender).CommandName;
        int m = 1;
        if (int.Parse(this.Label14.Text) > 1 && int.Parse(this.Label14.Text) <= int.Parse(this.Label11.Text))
        {
            m = int.Parse(Label14.Text) - 1;
            SetCPage(m, FormID);
        }
        else
        {
            return;
        }
        this.PageIndexChanged(FormID, m);
    }

    /// <summary>
    /// Next-page for the goods list; stops on the last page.
    /// </summary>
    protected void Command3_Click(object sender, EventArgs e)
    {
        
        int n = 1;
        string FormID = ((Command)sender).CommandName;;
        if (int.Parse(this.Label14.Text) < int.Parse(this.Label11.Text))
        {
            n = int.Parse(this.Label14.Text) + 1;
            SetCPage(n, FormID);
        }
        else
        {
            return;
        }
        this.PageIndexChanged(FormID, n);
    }

    /// <summary>
    /// Previous-page for the cash/bank list, driven by Label20 (current page) and Label17 (page
    /// count).
    /// </summary>
    protected void Command4_Click(object sender, EventArgs e)
    {
        int m = 1;
        string FormID = ((Command)sender).CommandName;
        if (int.Parse(this.Label20.Text) > 1 && int.Parse(this.Label20.Text) <= int.Parse(this.Label17.Text))
        {
            m = int.Parse(Label20.Text) - 1;
            SetCPage(m, FormID);
        }
        else
        {
            return;
        }
        this.PageIndexChanged(FormID, m);
    }

    /// <summary>
    /// Next-page for the cash/bank list; stops on the last page.
    /// </summary>
    protected void Command6_Click(object sender, EventArgs e)
    {
        int n = 1;
        string FormID = ((Command)sender).CommandName;;
        if (int.Parse(this.Label20.Text) < int.Parse(this.Label17.Text))
        {
            n = int.Parse(this.Label20.Text) + 1;
            SetCPage(n, FormID);
        }
        else
        {
            return;
        }
        this.PageIndexChanged(FormID, n);
    }
    protected void selectitem_click(object sender, ObjectListSelectEventArgs e)//禁止超链接
    {
        // Turns off the object list's default select handling, so choosing a row does not open its
        // built-in details view.
        e.UseDefaultHandling = false;
    } 
    #endregion
    #region 明细配置
    /// <summary>
    /// Saves the ticked detail columns under the open bill type and returns to the detail form; the
    /// saved layout is read again on the next draftList_ItemSelect for that type.
    /// </summary>
    protected void ShowDetail(object sender, EventArgs e)
    {
        if (this.DetailConfig.Items.Count <= 1)
        {
            MobileClassLibrary.Common.MessageBox("请至少选择一列！");
            return;
        }
        Procedures.MB_AddConfigInfo sp = new Procedures.MB_AddConfigInfo();
        string newconfig = "";
        try
        {
            newconfig = combinestring();
        }
        catch (Exception ex)
        {
            MobileClassLibrary.Common.MessageBox(ex.Message);
            return;
        }
        sp.UpdateAndInsert(App.softVertion.ToString(), newconfig, this.HiddenBilltype.Text);
        ActiveForm = AuditList;
    }
    /// <summary>
    /// Rebuilds paging from page 1 for both detail lists from their ViewState tables.
    /// </summary>
    private void rebinddetails()
    {
        //重新绑定数据
        //得到商品明细和现金银行明细的datatable，然后重新绑定
        SetPageCount(((DataTable)ViewState["Audit"]).Rows.Count, GoodsList.ID);
        this.PageIndexChanged(GoodsList.ID, 1);
        SetPageCount(((DataTable)ViewState["cash"]).Rows.Count, BlankList.ID);
        this.PageIndexChanged(BlankList.ID, 1);

    }
    /// <summary>
    /// Builds "No" plus each ticked detail field and retitles the type-57 columns before checking
    /// that at least one field was ticked; GoodsList gets the new fields only when that check
    /// passes.
    /// </summary>
    private string combinestring()
    {
        string columnsname = "No";
        int j = 0;
        for (int i = 0; i < this.DetailConfig.Items.Count; i++)
        {
            if (this.DetailConfig.Items[i].Selected)
            {
                columnsname = columnsname + ";" + this.DetailConfig.Items[i].Value.ToString();
                j = j + 1;
            }
        }
        UpdateTitle(columnsname);
        if (j <= 0)
        {
            throw new Exception("请至少选择一列！");
        }
        this.GoodsList.TableFields = columnsname;
        return columnsname;
    }
    /// <summary>
    /// Rebuilds the detail column options for the open bill type on every visit, so items are
    /// cleared first to avoid duplicates, then ticks those whose field occurs in GoodsList's
    /// current fields.
    /// </summary>
    protected void OnConfigdetail(object sender, System.EventArgs e)
    {
        this.DetailConfig.Items.Clear();
        InitialConfig(HiddenBilltype.Text);
        string existConfig = GoodsList.TableFields;
        for (int i = 0; i < this.DetailConfig.Items.Count; i++)
        {
            DetailConfig.Items[i].Selected = existConfig.Contains(DetailConfig.Items[i].Value);
        }
        ActiveForm = DetailcfgForm;
    }
    #endregion

    /// <summary>
    /// Leaves detail column setup without saving and returns to the detail form.
    /// </summary>
    protected void ConfigExit_Click(object sender, EventArgs e)
    {
        ActiveForm = AuditList;
    }
}
