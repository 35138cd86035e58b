/*
 * Lets a signed-in user review documents that are waiting for audit on a mobile page, switching
 * between forms by setting ActiveForm. DoQuerry filters by audit state, document type and date
 * range. TakeMyAudit stores the result in ViewState["table"] so that paging and row selection can
 * rebind without running the query again. Selecting a row loads that document's master data into
 * two more ViewState tables: "Audit" holds detail lines and "cash" holds extra lines. It also
 * shows how many audit levels apply. Bind shows each of the three tables five rows per page. Label
 * pairs hold each table's page total and current page, and the previous/next handlers read and
 * update those labels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI.MobileControls;
using MobileClassLibrary;
using Procedures;
using AppCodeCommon;


public class DraftAuditPage : System.Web.UI.MobileControls.MobilePage, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Rows per page that Bind uses to cut each table into slices; SetPageCount divides by the same
    /// five when it works out page totals.
    /// </summary>
    const int pagesize = 5;
    /// <summary>
    /// Last page total worked out by SetPageCount; being an instance field it starts at 1 on every
    /// request and carries nothing between postbacks.
    /// </summary>
    decimal intPages = 1;
    /// <summary>
    /// Filled from the login user's type id on every request; TakeMyAudit passes it as the operator
    /// id and draftList_ItemSelect compares it with "00000".
    /// </summary>
    string TestOperate = "";

    protected Label aduit;
    protected Label Label1;
    protected SelectionList AuditState;
    protected Label Label2;
    protected SelectionList AuditSelect;
    protected Label Labeldate;
    protected Label TBBegindate;
    protected Command CommandBegindate;
    protected Label DateSeparatorLabel;
    protected Label TBEnddate;
    protected Command CommandEnddate;
    protected Command Command_Qurrey;
    protected ObjectList draftList;
    protected Panel Panel1;
    protected Command CmdPreviousPage;
    protected Command CmdNextPage;
    protected Label Label6;
    protected Label lblPage;
    protected Label Label7;
    protected Label Label8;
    protected Label lblCPage;
    protected Label Label9;
    protected Command command2;
    protected Command command3;
    protected Form Form1;
    protected Calendar Calendar2;
    protected Label Hidden;
    protected Form FormArrDate;
    protected Label Label3;
    protected ObjectList GoodsList;
    protected Command Command4;
    protected Command Command6;
    protected Label Label10;
    protected Label Label11;
    protected Label Label12;
    protected Label Label13;
    protected Label Label14;
    protected Label Label15;
    protected Label Label4;
    protected ObjectList BlankList;
    protected Command Command7;
    protected Command Command8;
    protected Label Label16;
    protected Label Label17;
    protected Label Label18;
    protected Label Label19;
    protected Label Label20;
    protected Label Label21;
    protected Label AuditSeriesLabel1;
    protected Label AuditPerson1;
    protected Label AuditSeriesLabel2;
    protected Label AuditPerson2;
    protected Label AuditSeriesLabel3;
    protected Label AuditPerson3;
    protected Label AuditSeriesLabel4;
    protected Label AuditPerson4;
    protected Label AuditSeriesLabel5;
    protected Label AuditPerson5;
    protected SelectionList AuditPass;
    protected Command command1;
    protected Command command5;
    protected Form AuditList;
    protected SelectionList ShowConfig;
    protected Command ShowComumn;
    protected Command Hide;
    protected Form BillConfig;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    /// <summary>
    /// TestOperate is set before the IsPostBack check because instance fields are lost between
    /// requests; only the first request builds the lists, and later requests rely on ViewState.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        TestOperate = App.LoginUser.TypeId;
        if (!IsPostBack)
        {
            InitAudit();
        }
    }

    /// <summary>
    /// AuditState must be filled before DoQuerry, which falls back to Items[0] when nothing is
    /// selected; the list columns are set after the query because they page the table DoQuerry
    /// stored.
    /// </summary>
    private void InitAudit()
    {
        TBBegindate.Text = DateTime.Now.ToString("yyyy-MM-dd");
        TBEnddate.Text = DateTime.Now.ToString("yyyy-MM-dd");
        DataTable newData = new DataTable();
        GetAuditState();
        AuditSelect.DataSource = GetAuditSelect();
        AuditSelect.DataBind();
        DoQuerry();
        // Reads back the table TakeMyAudit placed in ViewState; DefaultView.ToTable gives a
        // separate copy to page from.
        newData = ((DataTable)ViewState["table"]).DefaultView.ToTable();
        draftListTableField(newData);
    }

    /// <summary>
    /// Resets the list to page 1, then takes the column list stored under config key "hh2005"; when
    /// that string is empty the built-in default column list is used.
    /// </summary>
    private void draftListTableField(DataTable draftTable)
    {
        SetPageCount(draftTable.Rows.Count, "draft");

        PageIndexChanged("draft", 1);

        MB_AddConfigInfo _MB_AddConfigInfo = new MB_AddConfigInfo();

        string ss = _MB_AddConfigInfo.GetConfigStr("hh2005", "0");

        draftList.TableFields = ss == "" ?
            "NO;date;number;cdjtype;BType;InputName1;etype;dType;Total;SUMMARY;ShowState" : ss;
    }

    /// <summary>
    /// The procedure's single table is wrapped in a DataSet so AuditSelect can bind to it as its
    /// data source.
    /// </summary>
    private object GetAuditSelect()
    {
        DataTable getauditselect = new DataTable();
        DataSet ds = new DataSet();
        P_HH_GetVchtype _P_HH_GetVchtype = new P_HH_GetVchtype();
        getauditselect = _P_HH_GetVchtype.Exec();
        ds.Tables.Add(getauditselect);
        return ds;
    }

    /// <summary>
    /// Each item's value is a filter expression, not a code; DoQuerry passes the chosen one as
    /// selectState to GetInfoByState. The first item, used when nothing is selected, keeps every
    /// row whose State and MyState are not -1.
    /// </summary>
    private void GetAuditState()
    {
        AuditState.Items.Add(new MobileListItem("全部显示", "State <>-1 and MyState<>-1"));
        AuditState.Items.Add(new MobileListItem("未审核单据", "State=1"));
        AuditState.Items.Add(new MobileListItem("审核中单据", "State=2"));
        AuditState.Items.Add(new MobileListItem("审核完成单据", "State=3"));
        AuditState.Items.Add(new MobileListItem("待我审核单据", "MyState=1"));
        AuditState.Items.Add(new MobileListItem("我已审核单据", "ICanDo=2"));
    }

    /// <summary>
    /// Numbers the rows, then adds ShowState and fills it with a text label for State 1, 2 or 3;
    /// rows with any other State keep an empty ShowState.
    /// </summary>
    private static void SetTableNo(DataTable olddt)
    {
        MobileTable.GetDataTableNo(olddt);
        olddt.Columns.Add("ShowState", typeof(string));
        for (int i = 0; i < olddt.Rows.Count; i++)
        {
            // The column was just added, so every cell is DBNull and ToString gives "", so this
            // test passes for each row.
            if (olddt.Rows[i]["ShowState"].ToString() == "")
            {
                if (olddt.Rows[i]["State"].ToString() == "1")
                {
                    olddt.Rows[i]["ShowState"] = "待审核";
                }
                else if (olddt.Rows[i]["State"].ToString() == "2")
                {
                    olddt.Rows[i]["ShowState"] = "审核中";
                }
                else if (olddt.Rows[i]["State"].ToString() == "3")
                {
                    olddt.Rows[i]["ShowState"] = "审核完成";
                }
            }
        }
    }

    /// <summary>
    /// The document code comes from the first row bound to GoodsList, which is the detail of the
    /// document opened in draftList_ItemSelect. An AuditPass choice is required, and its value
    /// becomes the operate type. After the audit runs, the list is queried again so state changes
    /// show.
    /// </summary>
    protected void OnSave(object sender, EventArgs e)
    {
        int VchCode = Convert.ToInt32(GoodsList.Items[0]["Vchcode"]);
        string AuditVchode = "";
        string TypeID = App.LoginUser.TypeId;
        AuditVchode = AuditPass.Selection.Value;
        SearchHH81And05 atu = new SearchHH81And05();
        atu.OperateType = AuditVchode;
        atu.Operatorid = TypeID;
        atu.VchCode = VchCode;
        P_HH_MyAudit qs = new P_HH_MyAudit(atu);
        qs.Exec();
        DoQuerry();
        ActiveForm = Form1;
    }

    /// <summary>
    /// Returns to the list without querying again, re-paging the stored table from page 1.
    /// </summary>
    protected void OnCancle(object sender, EventArgs e)
    {
        DataTable checkcancle = (DataTable)ViewState["table"];
        SetPageCount(checkcancle.Rows.Count, "draft");
        PageIndexChanged("draft", 1);
        ActiveForm = Form1;
    }

    /// <summary>
    /// Pre-checks each column option whose value appears anywhere in the current TableFields
    /// string. This is a substring test, so an option also shows as checked when its value is part
    /// of a longer field name.
    /// </summary>
    protected void OnConfig(object sender, EventArgs e)
    {
        string configStr = draftList.TableFields;
        for (int i = 0; i < ShowConfig.Items.Count; i++)
        {
            ShowConfig.Items[i].Selected =
                configStr.Contains(ShowConfig.Items[i].Value);
        }
        ActiveForm = BillConfig;
    }

    protected void DoQuit(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    protected void Command_Qurrey_Click(object sender, EventArgs e)
    {
        DoQuerry();
    }

    /// <summary>
    /// Any exception from date checks, date conversion or the query is shown as a message box, and
    /// the page counters stay as they were. A list with no selection falls back to its first item.
    /// The chosen document type is passed through VCHTYPE.vchtype before it is used as a filter.
    /// </summary>
    private void DoQuerry()
    {
        try
        {
            PageChecker.CheckIsValidDate(TBBegindate);
            PageChecker.CheckIsValidDate(TBEnddate);

            string selectState = AuditState.SelectedIndex == -1 ?
                AuditState.Items[0].Value : AuditState.Selection.Value;

            string vchcode = AuditSelect.SelectedIndex == -1 ?
                AuditSelect.Items[0].Value : AuditSelect.Selection.Value;

            VCHTYPE VT = new VCHTYPE();
            vchcode = VT.vchtype(vchcode);

            string beginDate = TBBegindate.Text;
            string endDate = TBEnddate.Text;
            DataTable newData = new DataTable();

            // A begin date later than the end date skips the query, shows a message and re-pages
            // the table already held in ViewState.
            if (DateTime.Compare(Convert.ToDateTime(beginDate), Convert.ToDateTime(endDate)) > 0)
            {
                Common.MessageBox("开始日期大于结束日期，请重新录入！");

                newData = (DataTable)ViewState["table"];
            }
            else
            {
                newData = TakeMyAudit(selectState, vchcode, beginDate, endDate, newData);
            }

            // Every query resets the list to page 1 and recomputes its page total.
            SetPageCount(newData.Rows.Count, "draft");

            PageIndexChanged("draft", 1);
        }
        catch (Exception EX)
        {
            Common.MessageBox(EX.Message);
        }
    }

    /// <summary>
    /// The query runs as an audit operation for the current operator with VchCode 0, because it
    /// lists many documents rather than acting on one. The incoming newData argument is replaced.
    /// The result is numbered, labelled and stored in ViewState["table"] before it is returned.
    /// </summary>
    private DataTable TakeMyAudit(string selectState, string vchcode, string beginDate, string endDate, DataTable newData)
    {
        SearchHH81And05 atu = new SearchHH81And05();
        atu.OperateType = OperateType.审核.ToString();
        atu.Operatorid = TestOperate;
        atu.VchCode = 0;
        P_HH_MyAudit auditInfo = new P_HH_MyAudit(atu);
        newData = auditInfo.GetInfoByState(selectState, vchcode, beginDate, endDate);
        SetTableNo(newData);
        ViewState["table"] = newData;
        return newData;
    }

    /// <summary>
    /// Hidden.Text records which date button opened the calendar; any value other than "Begindate"
    /// writes the end date. ToShortDateString follows the current culture, unlike the yyyy-MM-dd
    /// text set in InitAudit, and DoQuerry converts both forms with Convert.ToDateTime.
    /// </summary>
    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        if (Hidden.Text == "Begindate")
        {
            TBBegindate.Text = Calendar2.SelectedDate.ToShortDateString();
            Calendar2.SelectedDate = new DateTime();
        }
        else
        {
            TBEnddate.Text = Calendar2.SelectedDate.ToShortDateString();
            Calendar2.SelectedDate = new DateTime();
        }
        ActiveForm = Form1;
    }

    protected void CommandBegindate_Click(object sender, EventArgs e)
    {
        // Records that the next calendar pick is the begin date, then shows the calendar form.
        Hidden.Text = "Begindate";
        ActiveForm = FormArrDate;
    }

    protected void CommandEnddate_Click(object sender, EventArgs e)
    {
        // Records that the next calendar pick is the end date, then shows the calendar form.
        Hidden.Text = "Enddate";
        ActiveForm = FormArrDate;
    }

    #region 生成收款付款集合
    /// <summary>
    /// For types "35" and "36", rebuilds the BlankList columns as code, name, amount and remark
    /// with fee titles; "93" gets the same four data fields with income titles. Any other type
    /// leaves the current BlankList columns as they are.
    /// </summary>
    private void GetVConfigExtracted(string num)
    {
        if ("36" == num || "35" == num)
        {
            BlankList.Fields.Clear();
            ObjectListField o = new ObjectListField();
            o.Title = "费用编号";
            o.Name = "ausercode";
            o.DataField = "ausercode";

            BlankList.Fields.Add(o);

            ObjectListField op = new ObjectListField();
            op.Title = "费用名称";
            op.Name = "afullname";
            op.DataField = "afullname";
            BlankList.Fields.Add(op);

            ObjectListField oq = new ObjectListField();
            oq.Title = "金额";
            oq.Name = "total";
            oq.DataField = "total";
            BlankList.Fields.Add(oq);

            ObjectListField oqw = new ObjectListField();

            oqw.Title = "备注";
            oqw.Name = "comment";
            oqw.DataField = "comment";
            BlankList.Fields.Add(oqw);
            BlankList.TableFields = "ausercode;afullname;total;comment";

        }
        if ("93" == num)
        {
            BlankList.Fields.Clear();
            ObjectListField o = new ObjectListField();
            o.Title = "收入编号";
            o.Name = "ausercode";
            o.DataField = "ausercode";

            BlankList.Fields.Add(o);

            ObjectListField op = new ObjectListField();
            op.Title = "收入名称";
            op.Name = "afullname";
            op.DataField = "afullname";
            BlankList.Fields.Add(op);

            ObjectListField oq = new ObjectListField();
            oq.Title = "收入金额";
            oq.Name = "total";
            oq.DataField = "total";
            BlankList.Fields.Add(oq);

            ObjectListField oqw = new ObjectListField();

            oqw.Title = "备注";
            oqw.Name = "comment";
            oqw.DataField = "comment";
            BlankList.Fields.Add(oqw);
            BlankList.TableFields = "ausercode;afullname;total;comment";
        }
    }
    /// <summary>
    /// 构造一张备用表，用于收款付款单排序
    /// </summary>
    private DataTable GetVConfig(string num)
    {
        // Builds a table with the same columns SetBillFields expects from GetVchcon. For num "36"
        // these are Order, DisName, Vch36_Self, Vch36_Fix and Vch36_Dis. All four rows are flagged
        // "1" so each name counts as displayed. Hashtable does not keep insertion order, so row
        // order is not guaranteed.
        DataTable vconfig = new DataTable();

        vconfig.Columns.Add("Order");
        vconfig.Columns.Add("DisName");
        string Ven_Self = string.Format("Vch{0}_Self", num);
        vconfig.Columns.Add(Ven_Self);
        string Ven_Fix = string.Format("Vch{0}_Fix", num);

        vconfig.Columns.Add(Ven_Fix);
        string Ven_Dis = string.Format("Vch{0}_Dis", num);
        vconfig.Columns.Add(Ven_Dis);

        Hashtable Name = new Hashtable();
        Name.Add("1", "费用编号");
        Name.Add("2", "费用名称");
        Name.Add("3", "金额");
        Name.Add("4", "备注");

        foreach (DictionaryEntry s in Name)
        {
            DataRow row = vconfig.NewRow();
            row["Order"] = s.Key.ToString();
            row["DisName"] = s.Value.ToString();
            row[Ven_Self] = "1";
            row[Ven_Fix] = "1";
            row[Ven_Dis] = "1";
            vconfig.Rows.Add(row);
        }
        return vconfig;
    }
    #endregion
    /// <summary>
    /// For type id "00000" a message is shown, and the rest of the method still runs; SetBlankList
    /// later hides command1 for that same id.
    /// </summary>
    protected void draftList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        if (TestOperate == "00000")
        {
            Common.MessageBox("辉煌版管理员不能审核单据");
        }

        List<bool> containFlag = new List<bool>();
        string zmTablename = "bakdly";
        // The selected row's vchCode is read as Int64 and held as a double; it is used both to
        // load the master and as the filter value in SetAuditPersonName.
        double zmvchcode = Convert.ToInt64(draftList.Selection["vchCode"]);
        p_hh_LoadDly loaddryInfo = new p_hh_LoadDly();
        p_hh_GetVchcon getblankfield = new p_hh_GetVchcon();

        DataTable newData = ((DataTable)ViewState["table"]).DefaultView.ToTable();
        // Loads the document from table "bakdly"; at least one row is required, since its first
        // row's Vchtype decides the layout.
        DataTable dataMaster = loaddryInfo.GetList(zmTablename, zmvchcode).DefaultView.ToTable();
        string AuditSeries = Convert.ToString(dataMaster.Rows[0]["Vchtype"]);
        string series = dataMaster.Rows[0]["Vchtype"].ToString();
        DataTable blankgoodlist = new DataTable();
        DataTable ListBlank = new DataTable();
        int goodscount = 0;

        // Types "4" and "66" split the master rows themselves with fixed goods columns; all other
        // types choose their display fields from a configuration table.
        if (series == "4" || series == "66")
        {
            GetMoneyBill(dataMaster, out blankgoodlist, out ListBlank);
        }
        else
        {
            DataTable blankfields;
            // Types "36", "93" and "35" use the fixed configuration built by GetVConfig; every
            // other type reads its configuration through GetVchcon.
            if (AuditSeries == "36")
            {
                blankfields = GetVConfig(AuditSeries);
            }
            else if (AuditSeries == "93")
            {
                blankfields = GetVConfig(AuditSeries);
            }
            else if (AuditSeries == "35")
            {
                blankfields = GetVConfig(AuditSeries);
            }
            else
            {
                blankfields = getblankfield.GetVchcon(AuditSeries);
            }

            // containFlag holds [contains assistant, contains PStutas], in that order, and
            // GetGoodsList receives it as is.
            containFlag = SetBillFields(AuditSeries, blankfields);
            blankgoodlist = loaddryInfo.GetGoodsList(containFlag, dataMaster);
            ListBlank = loaddryInfo.GetBlankList(dataMaster);
        }

        goodscount = blankgoodlist.Rows.Count;

        SetGoodList(blankgoodlist, goodscount);

        GetVConfigExtracted(AuditSeries);

        // For type "35", only the first extra line with ausercode "101" is dropped; breaking right
        // after RemoveAt also avoids the index shift that removal causes.
        if ("35" == AuditSeries)
        {
            for (int i = 0; i < ListBlank.Rows.Count; i++)
            {
                string ss = ListBlank.Rows[i]["ausercode"].ToString();
                if ("101" == ss)
                {
                    ListBlank.Rows.RemoveAt(i);
                    break;
                }
            }
        }

        SetBlankList(ListBlank);

        // The business flow call returns the number of audit levels as text; that number decides
        // how many level labels SetAuditPersonName shows.
        P_HH_GetBusinessFlow series1 = new P_HH_GetBusinessFlow(AuditSeries);
        string checkSeries = series1.Exec();
        int auditseries = Convert.ToInt32(checkSeries);

        SetAuditPersonName(auditseries, zmvchcode, newData);

        ActiveForm = AuditList;
    }

    /// <summary>
    /// Stores the extra lines as ViewState["cash"] for paging with Command4/Command6, shows page 1,
    /// and hides command1 for type id "00000".
    /// </summary>
    private void SetBlankList(DataTable ListBlank)
    {
        ViewState["cash"] = ListBlank;
        SetPageCount(ListBlank.Rows.Count, "BlankList");
        PageIndexChanged("BlankList", 1);
        command1.Visible = App.LoginUser.TypeId == "00000" ?
            false : true;
    }

    /// <summary>
    /// Converts PStutas into text: "0" after trimming becomes empty, and any other value becomes
    /// the gift label "赠品". The text goes into a temporary NPStutas column, the old column is
    /// removed and NPStutas is renamed to PStutas. Without a PStutas column, NPStutas stays as an
    /// empty extra column. The result becomes ViewState["Audit"].
    /// </summary>
    private void SetGoodList(DataTable blankgoodlist, int goodscount)
    {
        if (blankgoodlist.Columns["NPStutas"] == null)
        {
            blankgoodlist.Columns.Add("NPStutas", Type.GetType("System.String"));
        }
        for (int i = 0; i < blankgoodlist.Rows.Count; i++)
        {
            if (blankgoodlist.Columns["PStutas"] != null)
            {
                string zt = blankgoodlist.Rows[i]["PStutas"].ToString();
                if ("0" == zt.Trim())
                {
                    blankgoodlist.Rows[i]["NPStutas"] = "";
                }
                else
                {
                    blankgoodlist.Rows[i]["NPStutas"] = "赠品";
                }
            }
        }
        if (blankgoodlist.Columns["PStutas"] != null)
        {
            blankgoodlist.Columns.Remove("PStutas");
            blankgoodlist.Columns["NPStutas"].ColumnName = "PStutas";
        }
        ViewState["Audit"] = blankgoodlist;
        SetPageCount(goodscount, "GoodsList");

        PageIndexChanged("GoodsList", 1);
    }

    /// <summary>
    /// Used for types "4" and "66": sets fixed goods columns and gives both outputs the master's
    /// schema with no rows, then splits the master rows between them.
    /// </summary>
    private void GetMoneyBill(DataTable dt, out DataTable blankgoodlist, out DataTable ListBlank)
    {
        Setgoodsfields();
        blankgoodlist = dt.Clone();
        ListBlank = dt.Clone();
        GetBlankGoodList(dt, blankgoodlist, ListBlank);
    }

    /// <summary>
    /// A row goes to the extra list only when its name is the discount name "优惠" and its code is
    /// "0439"; every other row, including one that matches only one test, becomes a goods line.
    /// </summary>
    private void GetBlankGoodList(DataTable dt, DataTable blankgoodlist, DataTable ListBlank)
    {
        foreach (DataRow i in dt.Rows)
        {
            if (i["afullname"].ToString() == "优惠" && i["ausercode"].ToString() == "0439")
            {
                ListBlank.Rows.Add(i.ItemArray);
            }
            else
            {
                blankgoodlist.Rows.Add(i.ItemArray);
            }
        }
    }

    /// <summary>
    /// Each configuration row whose Vch{type}_Dis column is 1 has its display name mapped to a
    /// field name through BillField. Empty mappings add nothing, and the rest are joined with ";"
    /// and trimmed. For example, mappings "a", "" and "b" give "a;b;", which becomes "a;b". The
    /// checks for assistant and PStutas are substring tests on that string.
    /// </summary>
    private List<bool> SetBillFields(string AuditSeries, DataTable vConfig)
    {
        List<bool> containFlag = new List<bool>();
        string columnNeed = string.Format("Vch{0}_Dis", AuditSeries);
        string fieldShow = "";
        string DisName = "";
        string filedNameGenerate = "";
        GoodsInfo getField = new GoodsInfo();
        for (int i = 0; i < vConfig.Rows.Count; i++)
        {
            if (Convert.ToInt32(vConfig.Rows[i][columnNeed]) == 1)
            {
                DisName = vConfig.Rows[i]["DisName"].ToString();
                filedNameGenerate = getField.BillField(DisName);
                fieldShow += string.Format("{0}{1}", filedNameGenerate, (filedNameGenerate == "" ? "" : ";"));
            }
        }
        fieldShow = fieldShow.TrimEnd(new char[] { ';' });

        bool containPStutas = fieldShow.Contains("PStutas");
        GoodsList.TableFields = fieldShow;
        bool containAssistant = fieldShow.Contains("assistant");
        AddAndUpdateField(containPStutas, containAssistant);
        containFlag.Add(containAssistant);
        containFlag.Add(containPStutas);

        return containFlag;
    }

    /// <summary>
    /// Only the assistant flag adds anything: a GoodsList field titled "辅助数量".
    /// </summary>
    private void AddAndUpdateField(bool containPStutas, bool containAssistant)
    {
        string namefield = "";
        string namename = "";

        if (containAssistant)
        {
            namefield = "assistant";
            namename = "辅助数量";
            AddField(namefield, namename);
        }
    }

    /// <summary>
    /// Appends a new field whose data field and name are the same, without clearing the existing
    /// GoodsList fields.
    /// </summary>
    private void AddField(string fieldName, string title)
    {
        ObjectListField namefieldfiled = new ObjectListField();
        namefieldfiled.DataField = fieldName;
        namefieldfiled.Name = fieldName;
        namefieldfiled.Title = title;
        GoodsList.Fields.Add(namefieldfiled);
    }

    /// <summary>
    /// Money bills show only name, code and amount in GoodsList.
    /// </summary>
    private void Setgoodsfields()
    {
        string GoodsFieldsString = "afullname;ausercode;total";
        GoodsList.TableFields = GoodsFieldsString;
    }

    /// <summary>
    /// Finds the selected document's row in the list table by a vchCode filter, so a matching row
    /// is required. All five name labels are filled, and SetSeries decides which level labels are
    /// visible.
    /// </summary>
    private void SetAuditPersonName(int series, double vchcode, DataTable auditInfo)
    {
        SetSeries(series);
        string v = string.Format("vchCode={0}", vchcode);
        DataRow[] row = auditInfo.Select(v);
        AuditPerson1.Text = row[0]["InputName1"].ToString();
        AuditPerson2.Text = row[0]["InputName2"].ToString();
        AuditPerson3.Text = row[0]["InputName3"].ToString();
        AuditPerson4.Text = row[0]["InputName4"].ToString();
        AuditPerson5.Text = row[0]["InputName5"].ToString();
    }

    /// <summary>
    /// The number comes from each label's ID. TrimStart with a character set strips leading
    /// characters found in "AuditSeriesLabel", and digits are not among them, so
    /// "AuditSeriesLabel3" gives 3. With series 3, labels 1–3 are shown and 4–5 hidden.
    /// </summary>
    private void SetSeries(int series)
    {
        var trimKey = "AuditSeriesLabel".ToCharArray();
        var containCheck = new List<Label> { AuditSeriesLabel1, AuditSeriesLabel2, AuditSeriesLabel3, AuditSeriesLabel4, AuditSeriesLabel5 };

        foreach (Label label in containCheck)
        {
            string blankName = label.ID;
            string ly = blankName.TrimStart(trimKey);
            int blankNo = Convert.ToInt32(ly);
            label.Visible = blankNo <= series ? true : false;
        }
    }
    /// <summary>
    /// Applies the chosen columns to the list at once, then saves that string under the
    /// App.softVertion value with "0" as the last argument.
    /// </summary>
    protected void ShowLine(object sender, EventArgs e)
    {
        MB_AddConfigInfo _MB_AddConfigInfo = new MB_AddConfigInfo();

        string str1 = CombineResult();

        _MB_AddConfigInfo.UpdateAndInsert(App.softVertion.ToString(), str1, "0");
    }

    /// <summary>
    /// The result always starts with "No" and then adds each checked option in list order; checking
    /// "date" and "Total" gives "No;date;Total", which also becomes the list's TableFields.
    /// </summary>
    private string CombineResult()
    {
        string resultString = "No";
        for (int i = 0; i < ShowConfig.Items.Count; i++)
        {
            if (ShowConfig.Items[i].Selected)
            {
                resultString += ";";
                resultString += ShowConfig.Items[i].Value;
            }
        }
        draftList.TableFields = resultString;
        return resultString;
    }
    /// <summary>
    /// Leaves the column form without saving and re-pages the stored list from page 1.
    /// </summary>
    protected void HideLine(object sender, EventArgs e)
    {
        DataTable newData = (DataTable)ViewState["table"];

        SetPageCount(newData.Rows.Count, "draft");

        PageIndexChanged("draft", 1);

        ActiveForm = Form1;
    }

    /// <summary>
    /// Works out ceil(rows / 5): the quotient is rounded, then 1 is added if rounding went down.
    /// For 12 rows, 2.4 rounds to 2 and becomes 3; for 10 rows the result is 2; for 0 rows it is 0.
    /// Any form id other than "BlankList" or "GoodsList" updates the main list's total. Every call
    /// resets that table's current page to 1.
    /// </summary>
    private void SetPageCount(object pages, string formid)
    {
        if (pages != null)
        {
            intPages = decimal.Round(decimal.Parse(pages.ToString()) / 5);
            if (intPages < decimal.Parse(pages.ToString()) / 5)
            {
                intPages = intPages + 1;
            }

            switch (formid)
            {
                case "BlankList":
                    Label17.Text = intPages.ToString();
                    break;
                case "GoodsList":
                    Label11.Text = intPages.ToString();
                    break;
                default:
                    lblPage.Text = intPages.ToString();
                    break;
            }
            SetCPage(1, formid);
        }
    }

    /// <summary>
    /// Uses the same form id mapping as SetPageCount, so each table's current page label pairs with
    /// its total label.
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
                lblCPage.Text = cpage.ToString();
                break;
        }
    }

    private void PageIndexChanged(string FormId, int cpage)
    {
        int PageNo = 1;

        PageNo = cpage;
        Bind(FormId, PageNo);
    }

    /// <summary>
    /// Copies rows pageSize*(pageIndex-1) through pageSize*pageIndex-1 of the first table into an
    /// empty clone. Page 2 with size 5 copies rows 5 to 9, stopping early at the end of the table.
    /// The input DataSet is disposed.
    /// </summary>
    private DataSet SplitDataSet(DataSet ds, int pageSize, int pageIndex)
    {
        DataSet new_ds = new DataSet();
        new_ds = ds.Clone();

        int start_index = pageSize * (pageIndex - 1);
        int end_index = pageSize * pageIndex - 1;
        for (int i = start_index; i <= end_index; i++)
        {
            if (i >= ds.Tables[0].Rows.Count)
                break;

            new_ds.Tables[0].ImportRow(ds.Tables[0].Rows[i]);
        }
        ds.Dispose();
        return new_ds;
    }

    /// <summary>
    /// Each table is copied from ViewState with DefaultView.ToTable, so changes here do not touch
    /// the stored table. For the main list, "No" is dropped before slicing. Each slice is numbered
    /// again by GetDataTableNo. An unknown FormId binds nothing.
    /// </summary>
    private void Bind(string FormId, int PageNo)
    {
        DataTable AuditData;
        DataSet SplitData = new DataSet();

        switch (FormId)
        {
            case "BlankList":
                AuditData = ((DataTable)ViewState["cash"]).DefaultView.ToTable();
                SplitData.Tables.Add(AuditData);
                SplitData = SplitDataSet(SplitData, pagesize, PageNo);
                BlankList.DataSource = MobileTable.GetDataTableNo(SplitData.Tables[0]);
                BlankList.DataBind();
                break;
            case "GoodsList":
                AuditData = ((DataTable)ViewState["Audit"]).DefaultView.ToTable();
                SplitData.Tables.Add(AuditData);
                SplitData = SplitDataSet(SplitData, pagesize, PageNo);
                GoodsList.DataSource = MobileTable.GetDataTableNo(SplitData.Tables[0]);
                GoodsList.DataBind();
                break;
            case "draft":
                AuditData = ((DataTable)ViewState["table"]).DefaultView.ToTable();
                AuditData.Columns.Remove("No");
                SplitData.Tables.Add(AuditData);
                SplitData = SplitDataSet(SplitData, pagesize, PageNo);
                draftList.DataSource = MobileTable.GetDataTableNo(SplitData.Tables[0]);
                draftList.DataBind();

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// FormId is the button's CommandName, so the markup must give the table name that Bind and
    /// SetCPage expect; the counters come from the main list labels.
    /// </summary>
    protected void CmdPreviousPage_Click(object sender, EventArgs e)
    {
        string sumPage = lblPage.Text;
        string nowPage = lblCPage.Text;
        string FormId = ((Command)sender).CommandName;
        SetPreviousPage(sumPage, nowPage, FormId);
    }

    /// <summary>
    /// Same as the previous-page handler, but moves forward using the main list's total and current
    /// page labels.
    /// </summary>
    protected void CmdNextPage_Click(object sender, EventArgs e)
    {
        string sumPage = lblPage.Text;
        string nowPage = lblCPage.Text;
        string FormId = ((Command)sender).CommandName;
        SetNextPage(sumPage, nowPage, FormId);
    }

    /// <summary>
    /// Previous page for the goods lines, using their own total and current page labels.
    /// </summary>
    protected void Command2_Click(object sender, EventArgs e)
    {
        string sumPage = Label11.Text;
        string nowPage = Label14.Text;
        string FormId = ((Command)sender).CommandName;
        SetPreviousPage(sumPage, nowPage, FormId);
    }
    /// <summary>
    /// Next page for the goods lines, using their own total and current page labels.
    /// </summary>
    protected void Command3_Click(object sender, EventArgs e)
    {
        string sumPage = Label11.Text;
        string nowPage = Label14.Text;
        string FormId = ((Command)sender).CommandName;
        SetNextPage(sumPage, nowPage, FormId);
    }

    /// <summary>
    /// Previous page for the extra lines, using their own total and current page labels.
    /// </summary>
    protected void Command4_Click(object sender, EventArgs e)
    {
        string sumPage = Label17.Text;
        string nowPage = Label20.Text;
        string FormId = ((Command)sender).CommandName;
        SetPreviousPage(sumPage, nowPage, FormId);
    }

    /// <summary>
    /// Next page for the extra lines, using their own total and current page labels.
    /// </summary>
    protected void Command6_Click(object sender, EventArgs e)
    {
        string sumPage = Label17.Text;
        string nowPage = Label20.Text;
        string FormId = ((Command)sender).CommandName;
        SetNextPage(sumPage, nowPage, FormId);
    }

    /// <summary>
    /// Moves forward only while the current page is below the total; on the last page, or when the
    /// total is 0, nothing changes. The label is updated before rebinding.
    /// </summary>
    private void SetNextPage(string sumPage, string nowPage, string FormId)
    {
        int nowCPage = 1;
        if ((int.Parse(nowPage) < int.Parse(sumPage)))
        {
            nowCPage = (int.Parse(nowPage) + 1);
            SetCPage(nowCPage, FormId);
        }
        else
        { return; }

        PageIndexChanged(FormId, nowCPage);
    }

    /// <summary>
    /// Moves back only when the current page is above 1 and not past the total; otherwise both the
    /// label and the bound rows stay as they are.
    /// </summary>
    private void SetPreviousPage(string sumPage, string nowPage, string FormId)
    {
        int nowCPage = 1;
        if ((int.Parse(nowPage) > 1) && (int.Parse(nowPage) <= int.Parse(sumPage)))
        {
            nowCPage = (int.Parse(nowPage) - 1);
            SetCPage(nowCPage, FormId);
        }
        else
        { return; }

        PageIndexChanged(FormId, nowCPage);
    }

    /// <summary>
    /// Turns off the default handling so selecting a goods line does not open the built-in details
    /// view.
    /// </summary>
    protected void GoodsList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        e.UseDefaultHandling = false;
    }
    /// <summary>
    /// Turns off the default handling for item selection in this list in the same way.
    /// </summary>
    protected void moneyList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        e.UseDefaultHandling = false;
    }
}
