/*
 * Lets a mobile user look up a business partner by code or name, view its data from GetBTypeIni2,
 * and list its detail memo entries between two dates. The partner search runs through BLLByHH2008.
 * A single hit is taken directly, several go to a paged picker list, and the choice is kept in
 * Session through btype together with its parent id. The query string "type" is stored once in
 * ViewState; it switches titles and sets the receivable or payable code passed to the detail
 * query. Forms are swapped through ActiveForm, and the picker form gets a back button added each
 * time it loads.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.MobileControls;
using System.Data.SqlClient;
using DBUtility;
using System.Web.SessionState;
using MobileClassLibrary;
using Model;
using AppCodeCommon;
using System.Web.UI.WebControls;

public partial class MobileWeb_Account_FArapCxListByhhII : MobilePage, IRequiresSessionState
{
    protected global::System.Web.UI.MobileControls.Label lblTitle;
    protected global::System.Web.UI.MobileControls.Label Label1;
    protected global::System.Web.UI.MobileControls.TextBox txtUserCode;
    protected global::System.Web.UI.MobileControls.Command CommandE;
    protected global::System.Web.UI.MobileControls.Label Label2;
    protected global::System.Web.UI.MobileControls.TextBox txtbtypeName;
    protected global::System.Web.UI.MobileControls.Command CommandU;
    protected global::System.Web.UI.MobileControls.Command CmdSearch;
    protected global::System.Web.UI.MobileControls.Command Command4;
    protected global::System.Web.UI.MobileControls.ObjectList FArapCx;
    protected global::System.Web.UI.MobileControls.Form FormBody;
    protected global::System.Web.UI.MobileControls.Command Command1;
    protected global::System.Web.UI.MobileControls.Form FormDetail;
    protected global::System.Web.UI.MobileControls.ObjectList BtypeList;
    protected global::System.Web.UI.MobileControls.Command Command8;
    protected global::System.Web.UI.MobileControls.Form FormBtype;
    protected global::System.Web.UI.MobileControls.Label Label5;
    protected global::System.Web.UI.MobileControls.TextBox txtStartDate;
    protected global::System.Web.UI.MobileControls.Command CmdStart;
    protected global::System.Web.UI.MobileControls.Label Label6;
    protected global::System.Web.UI.MobileControls.TextBox txtEndDate;
    protected global::System.Web.UI.MobileControls.Command CmdEnd;
    protected global::System.Web.UI.MobileControls.Label Label3;
    protected global::System.Web.UI.MobileControls.SelectionList SelectionList1;
    protected global::System.Web.UI.MobileControls.Panel Panel1;
    protected global::System.Web.UI.MobileControls.Command CmdOK;
    protected global::System.Web.UI.MobileControls.Command CmdCancel;
    protected global::System.Web.UI.MobileControls.ObjectList DetailList;
    protected global::System.Web.UI.MobileControls.Form FormInputDate;
    protected global::System.Web.UI.MobileControls.Calendar Calendar1;
    protected global::System.Web.UI.MobileControls.Form FormSDate;
    protected global::System.Web.UI.MobileControls.Calendar Calendar2;
    protected global::System.Web.UI.MobileControls.Form FormEDate;

    protected global::System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    protected global::ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

    private BType btype
    {
        // Session-backed under this page's own key, so the chosen partner survives postbacks and
        // form switches; null when nothing is stored.
        get { return Session["FArapCxListByhhII_btype"] as BType; }
        set { Session["FArapCxListByhhII_btype"] = value; }
    }
    protected override void OnLoad(EventArgs e)
    {
        if (!IsPostBack)
        {
            // Read only on the first request; postbacks rely on the ViewState copy.
            ViewState["type"] = Request.QueryString["type"];
            if (ViewState["type"].ToString() == "yf")
            {
                lblTitle.Text = "应付查询";

                // For payables only the titles of detail columns 5 to 8 change; their data fields
                // stay as they are.
                DetailList.Fields[5].Title = "应付金额";
                DetailList.Fields[6].Title = "预收增加";
                DetailList.Fields[7].Title = "预收减少";
                DetailList.Fields[8].Title = "预收余额";
            }

            // Drops any partner left in Session from an earlier visit.
            btype = null;


            GetOrderDate();
        }
        // Paginate lets a long partner list span several screens.
        FormBtype.Paginate = true;
        if (FormBtype != null)
        {
            // Attached on every request: handlers and dynamically added controls are not kept
            // between requests. The back button must exist again on postback for its click to be
            // raised.
            FormBtype.Load += new EventHandler(FormPtype_Load);
        }
    }
    /// <summary>
    /// Adds a back button to the form that raised Load. The sender is cast to Form, so this handler
    /// suits only form Load events.
    /// </summary>
    private void FormPtype_Load(object sender, EventArgs e)
    {
        Form FormPtype = (Form)sender;
        Button Command = new Button();
        Command.Text = "返回";
        Command.Click += new EventHandler(btnCancel_Click);
        FormPtype.Controls.Add(Command);
    }
    private void btnCancel_Click(object sender, EventArgs e)
    {
        // Looks FormBody up by id; if the lookup returns null the active form does not change.
        Form FormBody = (Form)this.FindControl("FormBody");
        if (FormBody != null)
        {
            ActiveForm = FormBody;
        }
    }
    /// <summary>
    /// 获取系统日期
    /// </summary>
    private void GetOrderDate()
    {
        // When the period query returns rows, the first row's BeginDate and EndDate are used as
        // text, without reformatting. With no rows it falls back to ZT.orderDate and today, both
        // in yyyy-MM-dd.
        DataTable dt = BLLByHH2008.GetPeriodOrDate();
        if (dt.Rows.Count == 0)
        {

            txtStartDate.Text = DateTime.Parse(ZT.orderDate).ToString("yyyy-MM-dd");
            txtEndDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
        }
        else
        {
            txtStartDate.Text = dt.Rows[0]["BeginDate"].ToString();
            txtEndDate.Text = dt.Rows[0]["EndDate"].ToString();
        }
    }


    #region BaseSel
    /// <summary>
    /// Searches partners by the trimmed code and name together. Example: one matching row goes
    /// straight into btype; three rows are bound to BtypeList on FormBtype for the user to choose;
    /// none shows a message and clears both boxes.
    /// </summary>
    protected void SelBase_Click(object sender, EventArgs e)
    {
        //取得
        String UserCode = txtUserCode.Text.Trim();
        String FullName = txtbtypeName.Text.Trim();

       
        #region jian
        DataTable dt = BLLByHH2008.GetAllBSBtypeTree(UserCode,FullName);
        DataFormat.LiteDt(dt);
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            txtbtypeName.Text = string.Empty;
            txtUserCode.Text = string.Empty;
            return;
        }
        else if (dt.Rows.Count == 1)
        {
            // Parid is stored with the id because CmdSearch_Click passes both to GetBTypeIni2.
            btype = new BType();
            btype.FullName = dt.Rows[0]["FullName"].ToString();
            btype.UserCode = dt.Rows[0]["UserCode"].ToString();
            btype.TypeId = dt.Rows[0]["btypeid"].ToString();
            btype.Parid = dt.Rows[0]["Parid"].ToString();
            SetTextValue(btype);
            return;
        }
        else if (dt.Rows.Count > 1)
        {
            BtypeList.DataSource = dt;
            BtypeList.DataBind();
            ActiveForm = FormBtype;
        }
        #endregion

    }

    /// <summary>
    /// Handles a pick from BtypeList, reading the same four columns as the single-hit case, and
    /// returns to the body form.
    /// </summary>
    protected void BaseSelEd(Object sender, ObjectListSelectEventArgs e)
    {
        btype = new BType();
        btype.FullName = e.ListItem["FullName"].ToString();
        btype.UserCode = e.ListItem["UserCode"].ToString();
        btype.TypeId = e.ListItem["btypeid"].ToString();
        btype.Parid = e.ListItem["Parid"].ToString();
        SetTextValue(btype);
        ActiveForm = FormBody;
    }

    #endregion 
    /// <summary>
    /// Returns to the body and rebinds the raw table cached by CmdSearch_Click; before any search
    /// the list is left as it is.
    /// </summary>
    protected void ActiveFormhead(object sender, EventArgs e)
    {
        ActiveForm = FormBody;

        if (ViewState["dt"] != null)
        {
            FArapCx.DataSource = (DataTable)ViewState["dt"];
            FArapCx.DataBind();
        }
    }

    protected void CmdSearch_Click(object sender, EventArgs e)
    {
        // The name box must be filled, and btype must hold the partner named there, or the search
        // does nothing.
        if (string.IsNullOrEmpty(txtbtypeName.Text.Trim()))
        {
            Common.MessageBox("请先选择一个单位！");
            return;
        }

        // A stale partner whose name differs from the box, such as after a hand edit, skips the
        // query without a message; SelBase_Click or BaseSelEd must run first.
        if (btype != null && btype.FullName.Trim() == txtbtypeName.Text.Trim())
        {
            int types = 1;
            if (ViewState["type"].ToString() == "yf")
            {
                types = 2;
            }
            // Partner id and parent id drive the query. The raw table goes to ViewState for
            // ActiveFormhead, and a LiteDtcz copy is bound.
            DataTable dt = BLLByHH2008.GetBTypeIni2(btype.TypeId, btype.Parid);

            ViewState["dt"] = dt;
            FArapCx.DataSource = DataFormat.LiteDtcz(dt);
            FArapCx.DataBind();
        }
    }

    protected void FArapCx_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // Any row opens the date form. The detail query uses the session partner, not this row,
        // and binding an empty table clears earlier detail rows.
        ActiveForm = FormInputDate;

        DataTable dt = new DataTable();
        DetailList.DataSource = dt;
        DetailList.DataBind();

    }
    private void SetTextValue(BType btype)
    {
        txtbtypeName.Text = btype.FullName;
        txtUserCode.Text = btype.UserCode;
    }

    protected void CmdStart_Click(object sender, EventArgs e)
    {
        ActiveForm = FormSDate;
    }


    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // Writes yyyy-MM-dd, the same format as the fallback dates in GetOrderDate.
        txtStartDate.Text = Calendar1.SelectedDate.ToString("yyyy-MM-dd");
        ActiveForm = FormInputDate;
    }

    protected void CmdEnd_Click(object sender, EventArgs e)
    {
        ActiveForm = FormEDate;
    }
    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        txtEndDate.Text = Calendar2.SelectedDate.ToString("yyyy-MM-dd");
        ActiveForm = FormInputDate;
    }
    /// <summary>
    /// PageChecker signals bad or out-of-order dates by throwing, and the catch shows its message.
    /// Without a session partner nothing is queried.
    /// </summary>
    protected void CmdOK_Click(object sender, EventArgs e)
    {
        try
        {
            //校验开始日期、截止日期
            PageChecker.CheckIsValidDate(txtStartDate);

            PageChecker.CheckIsValidDate(txtEndDate);

            PageChecker.CheckStartAndEndDates(txtStartDate, txtEndDate);

            if (btype != null)
            {

                int types = 1;
                if (ViewState["type"].ToString() == "yf")
                {
                    types = 2;
                }

                // Dates are passed as the box text; types is 1 for receivables and 2 for "yf".
                DataTable dt = BLLByHH2008.GetDlyMemo(btype.TypeId, txtStartDate.Text, txtEndDate.Text, types);
                if (dt.Rows.Count == 0)
                {
                    Common.MessageBox("无记录！");
                }
                // An empty result is still bound after the message, so the list is cleared.
                DetailList.DataSource = DataFormat.LiteDtcz(dt);
                DetailList.DataBind();
            }





        }
        catch (Exception ee)
        {
            Common.MessageBox(ee.Message);
        }

    }

    protected void Command2_Click(object sender, EventArgs e)
    {
        // Leaves the page for the main menu.
        Common.Redirect("../Main.aspx");
    }
}
