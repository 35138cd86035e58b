namespace SaleAsp.Apply
{
    using AppCodeCommon;
    using BLL;
    using MobileClassLibrary;
    using System;
    using System.Collections;
    using System.Data;
    using System.Web.SessionState;
    using System.Web.UI.MobileControls;
    

    public class CheckV3Page : System.Web.UI.MobileControls.MobilePage, IRequiresSessionState
    {
        protected Label aduit;
        protected Label Label1;
        protected SelectionList AuditState;
        protected Label Label2;
        protected SelectionList AuditSelect;
        protected Label Labeldate;
        protected Label TBBegindate;
        protected Command CommandBegindate;
        protected Label Lbl1;
        protected Label TBEnddate;
        protected Command CommandEnddate;
        protected Command Command_Qurrey;
        protected ObjectList draftList;
        protected Panel Panel1;
        protected Command CmdPreviousPage;
        protected Command CmdNextPage;
        protected Label Label3;
        protected Label lblPage;
        protected Label Label4;
        protected Label Label6;
        protected Label lblCPage;
        protected Label Label7;
        protected Command command3;
        protected Form Form1;
        protected Calendar Calendar2;
        protected Label Hidden;
        protected Form FormArrDate;
        protected ObjectList DealList;
        protected Command Command22;
        protected Command Command42;
        protected Label Label82;
        protected Label labpage;
        protected Label Label102;
        protected Label Label112;
        protected Label labcpage;
        protected Label Label132;
        protected Label Label5;
        protected TextBox TbCheckAbout;
        protected SelectionList checkSelect;
        protected Command command1;
        protected Command command5;
        protected Form AuditList;       

       

        #region NET代码生成的代码


        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)(Context.Profile);
            }
        }

        protected ASP.global_asax ApplicationInstance
        {
            get
            {
                return (ASP.global_asax)(Context.ApplicationInstance);
            }
        }
        #endregion

        #region 初始化
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                SetAuditState();
                SetAuditSelect();
                SetDate();
            }
        }
        
        private void SetDate()
        {
            // The start date comes from a shared BLL value when set, otherwise defaults to today,
            // giving a one-day range.
            TBBegindate.Text = (BLL_ProductV3.BeginDate ?? DateTime.Now.ToString("yyyy-MM-dd"));
            TBEnddate.Text = DateTime.Now.ToString("yyyy-MM-dd");
        }

        protected void CommandBegindate_Click(object sender, EventArgs e)
        {
            Hidden.Text = "Begindate";
            ActiveForm = FormArrDate;
        }
        protected void CommandEnddate_Click(object sender, EventArgs e)
        {
            Hidden.Text = "Enddate";
            ActiveForm = FormArrDate;
        }
        /// <summary>
        /// 绑定单据类型列表
        /// </summary>
        private void SetAuditSelect()
        {
            AuditSelect.Items.Add(GetMobileListItem("所有单据",""));
            DataTable dt = BLL_ProductV3.GetV3BillType();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow dr = dt.Rows[i];
                AuditSelect.Items.Add(GetMobileListItem(dr["billname"].ToString(), dr["billtype"].ToString()));
            }
            AuditSelect.SelectedIndex = 0;
            dt.Dispose();
        }
        /// <summary>
        /// 绑定审核状态
        /// </summary>
        private void SetAuditState()
        {
            AuditState.Items.Add(GetMobileListItem("待审核", "0"));
            AuditState.Items.Add(GetMobileListItem("审核通过", "1"));
            AuditState.Items.Add(GetMobileListItem("审核不通过", "-1"));
            AuditState.SelectedIndex = 0;
        }

        private MobileListItem GetMobileListItem(string text, string value)
        {
            return new MobileListItem(text, value);
        }
        #endregion

        #region 事件处理

        protected void OnSave(object sender, EventArgs e)
        {
            // The row stored when a document was opened; ObjectListItem has to survive ViewState
            // serialization for this to work across the postback.
            ObjectListItem item = (ObjectListItem)ViewState["item"];

            CheckV3 check = new CheckV3();
            check.BillType = item["billtype"].ToString();
            check.BillId = item["BillNumberId"].ToString();
            check.AudExplain = TbCheckAbout.Text;
            check.BillIndexType = "0";
            check.OperatorID = App.LoginUser.TypeId;
            check.AudStat = GetSelectValue(checkSelect);

            int result = BLL_ProductV3.CheckBillV3(check);
            // Choices past the second in checkSelect count as reverse approval, both in the
            // success message and in ErrorMsg.
            string actext = checkSelect.SelectedIndex > 1 ? "反审核" : "审核"; //为审核、反审核按钮 文本赋值
            //审核完成后,返回刷新界面
            Common.MessageBox(result >= 0 ? string.Format("{0}完成", actext) : ErrorMsg);
            // Re-running the query reloads the list so the acted-on document drops out of or moves
            // within the filtered view, and resets to page 1.
            Command_Qurrey_Click(sender, e);
            //返回单据界面
            ActiveForm = Form1;
        }
        private string ErrorMsg
        {
            get
            {

                // Index 0 is the "pending" filter added first in SetAuditState, so the message
                // order depends on that item order.
                if (AuditState.SelectedIndex == 0)
                {
                    return "此单据状态已经为待审核，不能进行审核操作";
                }
                else
                {
                    return string.Format("此单据状态已经为{0} ,不能进行{1}操作", AuditState.Items[AuditState.SelectedIndex].Text, checkSelect.SelectedIndex > 1 ? "反审核" : "审核");
                }
            }
        }
        protected void OnCancle(object sender, EventArgs e)
        {
            // Rebinds the last page shown rather than querying again, so cancelling keeps the user
            // on the same page.
            draftList.DataSource = ViewState["datasource"];
            draftList.DataBind();
            ActiveForm = Form1;
        }
        protected void DoQuit(object sender, EventArgs e)
        {
            Common.Redirect("../Main.aspx");
        }

        protected void Command_Qurrey_Click(object sender, EventArgs e)
        {
            try
            {
                // Both dates are validated before CheckDate, whose Convert.ToDateTime would
                // otherwise throw a less readable error; any exception here is shown as a message
                // box and the list is left as it was.
                PageChecker.CheckIsValidDate(TBBegindate);
                PageChecker.CheckIsValidDate(TBEnddate);
                CheckDate();
                CheckV3 check = new CheckV3();
                check.StartDate = TBBegindate.Text;
                check.EndDate = TBEnddate.Text;
                check.OperatorID = App.LoginUser.TypeId;
                // The 4.1 version flag changes which query the BLL uses, matching the separate
                // column lookup in draftList_ItemSelect.
                check.Is411 = App.softVertion == SoftVersion.Version41;
                check.IfAudit = GetSelectValue(AuditState);
                check.BillType = GetSelectValue(AuditSelect);
                //获取数据
                ViewState["data"] = BLL_ProductV3.GetV3CheckBill(check);
                // Every new query starts at page 1 with page size 14, the same size the paging
                // buttons use.
                draftList.DataSource = SetPage(14, 1);
                draftList.DataBind();
            }
            catch (Exception ex)
            {
                Common.MessageBox(ex.Message);
            }
        }
        private void CheckDate()
        {
            DateTime dt_beg = Convert.ToDateTime(TBBegindate.Text);
            DateTime dt_end = Convert.ToDateTime(TBEnddate.Text);
            if (dt_beg > dt_end)
            {
                throw new Exception("开始日期不能大于结束日期.");
            }
        }
        /// <summary>
        /// 显示审核单据list
        /// </summary>
        /// <param name="objectlist"></param>
        /// <param name="data"></param>
        /// <param name="showcolumns"></param>
        private void SetObjectList(ObjectList objectlist, DataTable data, Hashtable showcolumns)
        {
            objectlist.Fields.Clear();
            // With no columns the list is left with no fields and neither the stored detail data
            // nor the binding is updated.
            if (data.Columns.Count <= 0)
            {
                return;
            }
            objectlist.TableFields = "";
            ObjectListField field;
            foreach (DataColumn col in data.Columns)
            {
                // Column names are matched lowercased against the display map; columns missing
                // from the map are not shown, and the map's value is used as the title.
                if (showcolumns[col.ColumnName.ToLower()] != null)
                {
                    field = new ObjectListField();
                    field.DataField = col.ColumnName;
                    field.Title = showcolumns[col.ColumnName.ToLower()].ToString();
                    // TableFields ends with a trailing semicolon, one entry per shown field.
                    objectlist.TableFields += field.DataField + ";";
                    objectlist.Fields.Add(field);
                }
            }
            ViewState["data2"] = data;
            objectlist.DataSource = SetPage2(14, 1);
            objectlist.DataBind();
        }
        private string GetSelectValue(SelectionList sl)
        {
            return sl.Items[sl.SelectedIndex].Value;
        }

        protected void Calendar2_SelectionChanged(object sender, EventArgs e)
        {
            if (Hidden.Text == "Begindate")
            {               
                // ToShortDateString follows the server culture, so the date text may differ from
                // the yyyy-MM-dd used at load; PageChecker validates it on the next query.
                TBBegindate.Text = Calendar2.SelectedDate.ToShortDateString();
                // Clearing the selection lets the same date fire SelectionChanged again the next
                // time the calendar is opened.
                Calendar2.SelectedDate = DateTime.MinValue;
            }
            else
            {                
                TBEnddate.Text = Calendar2.SelectedDate.ToShortDateString();
                Calendar2.SelectedDate = DateTime.MinValue;
            }
            ActiveForm = Form1;
        }
        #endregion
        

        protected void draftList_ItemSelect(object sender, ObjectListSelectEventArgs e)
        {
            // Stored before the null check, so a null selection also clears the remembered row.
            ViewState["item"] = e.ListItem; //记录当前的行

            if (e.ListItem == null)
            {
                return;
            }
            Hashtable showcolumns = null;
            if (App.softVertion == SoftVersion.Version41)
            {
                // Version 4.1 picks display columns by bill type only; other versions also key on
                // the operator.
                showcolumns = BLL_ProductV3.GetShowFiled41(Convert.ToInt32(e.ListItem["billtype"]));
            }
            else
            {
                showcolumns = BLL_ProductV3.GetShowFiled(App.LoginUser.TypeId, Convert.ToInt32(e.ListItem["billtype"]));
            }
            //取得可审核单据的详细数据,此处列名要求严格，with (billtype, BillNumberId, OperatorId)要在代码中硬编码，界面的显示还可以设置
            QueryBillDetailV3 qbill3 = new QueryBillDetailV3();
            DataTable dt = qbill3.Exec(Convert.ToInt32(e.ListItem["billtype"]), Convert.ToInt32(e.ListItem["BillNumberId"]), App.LoginUser.TypeId).Tables["billdeatail"];

            // The first array and the second array are rounded under different precision rules by
            // PrecisionHelper.
            dt = PrecisionHelper.RoundV3(dt, new string[] { "Qty", "BigQty", "SalePrice", "Discount", "DiscountPrice", "TaxPrice", "GoodsCostPrice", "GoodsCostPrice1" }, new string[] { "Total", "TaxTotal" });

            SetObjectList(DealList, dt, showcolumns);
            //用于输入审核描述
            TbCheckAbout.Text = "";
            ActiveForm = AuditList;
            // Stops the ObjectList from opening its built-in details view, since the custom
            // approval form is shown instead.
            e.UseDefaultHandling = false;
        }
        #region 分页
        protected void CmdPreviousPage_Click(object sender, EventArgs e)
        {
            int index = Convert.ToInt32(lblCPage.Text) - 1;
            // Page numbers are 1-based and never go below 1.
            index = index < 1 ? 1 : index;
            draftList.DataSource = SetPage(14, index);//当selectlistitemnum属性写在界面时,报错
            draftList.DataBind();
        }
        protected void CmdNextPage_Click(object sender, EventArgs e)
        {
            int index = Convert.ToInt32(lblCPage.Text) + 1;
            draftList.DataSource = SetPage(14, index);
            draftList.DataBind();
        }
        private DataTable SetPage(int pagesize, int pagenum)
        {
            if (ViewState["data"] == null)
            {
                return null;
            }
            pagenum -= 1;
            DataTable data = ViewState["data"] as DataTable;
            int count = data.Rows.Count;
            // A page number past the end returns the page shown last, so stepping past the end
            // (the list's next button has no upper bound check) keeps showing the same rows. The
            // check is ">" not ">=", so with 28 rows and page size 14, page 3 gives start index 28
            // and an empty page, not the previous one.
            if (pagesize * pagenum > count)
            {
                return ViewState["datasource"] as DataTable;
            }
            DataTable result = data.Clone();
            result.Rows.Clear();
            for (int i = pagesize * pagenum; i < pagesize * (pagenum + 1); i++)
            {
                if (i >= count)
                {
                    break;
                }
                result.ImportRow(data.Rows[i]);
            }
            // Total pages round up, so 15 rows at size 14 give 2 pages; 0 rows give "0" pages
            // while the current page reads "1".
            lblPage.Text = ((count % pagesize) > 0 ? (count / pagesize + 1) : (count / pagesize)).ToString();
            lblCPage.Text = (pagenum + 1).ToString();
            // The "date" column is added only to the page copy, in yyyy-MM-dd form, and the copy
            // is what goes into "datasource" for cancel and out-of-range requests, so rows must
            // keep a parseable "billdate".
            UpdateDate(result);
            ViewState["datasource"] = result;
            return result;
        }
        private static void UpdateDate(DataTable dt)
        {
            if (dt == null)
            {
                return;
            }
            dt.Columns.Add(new DataColumn("date"));
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dt.Rows[i]["date"] = Convert.ToDateTime(dt.Rows[i]["billdate"]).ToString("yyyy-MM-dd");
            }
        }
        #endregion

        #region 明细分页
        protected void CmdPreviousPage_Click2(object sender, EventArgs e)
        {
            int index = Convert.ToInt32(labcpage.Text) - 1;
            index = index < 1 ? 1 : index;
            DealList.DataSource = SetPage2(14, index);
            DealList.DataBind();
        }
        protected void CmdNextPage_Click2(object sender, EventArgs e)
        {
            int index = Convert.ToInt32(labcpage.Text) + 1;
            // The detail list refuses to go beyond the page count, unlike the document list, which
            // relies on the page fallback instead.
            if (index > Convert.ToInt32(labpage.Text))
            {
                return;
            }
            DealList.DataSource = SetPage2(14, index);
            DealList.DataBind();
        }
        private DataTable SetPage2(int pagesize, int pagenum)
        {
            if (ViewState["data2"] == null)
            {
                return null;
            }
            pagenum -= 1;
            DataTable data = ViewState["data2"] as DataTable;
            int count = data.Rows.Count;
            // Same out-of-range rule as the document list, falling back to the last detail page
            // held in "datasource1".
            if (pagesize * pagenum > count)
            {
                return ViewState["datasource1"] as DataTable;
            }
            DataTable result = data.Clone();
            result.Rows.Clear();
            for (int i = pagesize * pagenum; i < pagesize * (pagenum + 1); i++)
            {
                if (i >= count)
                {
                    break;
                }
                result.ImportRow(data.Rows[i]);
            }
            labpage.Text = ((count % pagesize) > 0 ? (count / pagesize + 1) : (count / pagesize)).ToString();
            labcpage.Text = (pagenum + 1).ToString();
            ViewState["datasource1"] = result;
            return result;
        }
        #endregion


        protected void DealList_ItemCommand(object sender, ObjectListCommandEventArgs e)
        {

        }

        protected void draftList_DataBinding(object sender, EventArgs e)
        {

        }

        protected void DealList_ItemSelect(object sender, ObjectListSelectEventArgs e)
        {
            // Turns off the built-in details view for detail lines, so selecting a line does
            // nothing.
            e.UseDefaultHandling = false;
        }

    }
}
