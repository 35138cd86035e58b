/*
 * Shows a list of accounts from BLLByHH2008 and, after the user picks one and sets a date range,
 * that account's gain details. The account table is fetched on the first request only and cached
 * in ViewState so the list can be rebound on return. Selecting an account stores its typeid in
 * ViewState and opens the date form. The dates sit in text boxes the calendars can fill, and
 * CommandOk validates them before running the detail query.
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
using AppCodeCommon;


public partial class MobileWeb_Account_GainReportByhh2008 : HHPage, IRequiresSessionState
{
    protected global::System.Web.UI.MobileControls.ObjectList GainList;

    protected global::System.Web.UI.MobileControls.Form FormList;

    protected global::System.Web.UI.MobileControls.ObjectList GainDetailsList;

    protected global::System.Web.UI.MobileControls.Command Command1;

    protected global::System.Web.UI.MobileControls.Form FormDetatils;

    protected global::System.Web.UI.MobileControls.Label Label6;

    /// <summary>
    /// A TextBox, so a date can be typed as well as picked; CommandOk_Click validates whatever text
    /// is there.
    /// </summary>
    protected global::System.Web.UI.MobileControls.TextBox txtBeginDate;

    protected global::System.Web.UI.MobileControls.Command CmdBDate;

    protected global::System.Web.UI.MobileControls.Label Label3;

    protected global::System.Web.UI.MobileControls.TextBox txtEndDate;

    protected global::System.Web.UI.MobileControls.Command CmdEDate;

    protected global::System.Web.UI.MobileControls.Command CommandOk;

    protected global::System.Web.UI.MobileControls.Command CommandFH;

    protected global::System.Web.UI.MobileControls.Form FormDate;

    protected global::System.Web.UI.MobileControls.Calendar Calendar2;

    protected global::System.Web.UI.MobileControls.Form FormE;

    protected global::System.Web.UI.MobileControls.Calendar Calendar1;

    protected global::System.Web.UI.MobileControls.Form FormB;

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

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            // Fetched once; postbacks reuse the ViewState copy below.
            DataTable dt = BLLByHH2008.Gethh_GetAtypeInfo();
            GainList.DataSource = dt;
            GainList.DataBind();

            ViewState["dt"] = dt;
            //现金赋值截止日期
            txtBeginDate.Text = BLLByHH2008.GetSysValue();
            // Begin date is GetSysValue's text as returned; end date defaults to today in
            // yyyy-MM-dd.
            txtEndDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
        }
    }
    protected void CmdEDate_Click(object sender, EventArgs e)
    {
        ActiveForm = FormE;
    }
    protected void CmdBDate_Click(object sender, EventArgs e)
    {
        ActiveForm = FormB;
    }
    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // ToShortDateString follows the server culture, so the text may differ from the yyyy-MM-dd
        // default; it goes to the query unchanged.
        txtBeginDate.Text = Calendar1.SelectedDate.ToShortDateString();
        ActiveForm = FormDate;
    }

    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        txtEndDate.Text = Calendar2.SelectedDate.ToShortDateString();
        ActiveForm = FormDate;
    }
    protected void GainList_ItemSelect(object sender, System.Web.UI.MobileControls.ObjectListSelectEventArgs e)
    {
        ActiveForm = FormDate;
        // Only typeid is kept. CommandOk_Click reads it back, so an account must be selected
        // before the date form is submitted.
        ViewState["typeid"] = e.ListItem["typeid"].ToString();
    }

    protected void CommandFH_Click(object sender, EventArgs e)
    {
        // Rebinds from the cached account table rather than querying again.
        if (ViewState["dt"] != null)
        {
            DataTable dt = (DataTable)ViewState["dt"];
            GainList.DataSource = dt;
            GainList.DataBind();
        }
        ActiveForm = FormList;
    }
    /// <summary>
    /// PageChecker signals bad dates or a reversed range by throwing; that exception, or a null
    /// typeid when no account was picked, is shown by the catch.
    /// </summary>
    protected void CommandOk_Click(object sender, EventArgs e)
    {
        try
        {
            //校验开始日期、截止日期
            PageChecker.CheckIsValidDate(txtBeginDate);

            PageChecker.CheckIsValidDate(txtEndDate);

            PageChecker.CheckStartAndEndDates(txtBeginDate, txtEndDate);

            string span = ViewState["typeid"].ToString();

            DataTable dt = BLLByHH2008.GetGainDetails(txtBeginDate.Text, txtEndDate.Text,span);

            // An empty result is bound too, so the details form opens with no rows and no message.
            GainDetailsList.DataSource = dt;
            GainDetailsList.DataBind();
            ActiveForm = FormDetatils;
        }
        catch (Exception ee)
        {
            Common.MessageBox(ee.Message);
        }
    }
    protected void Command1_Click(object sender, EventArgs e)
    {
    }
    protected void Command2_Click(object sender, EventArgs e)
    {
        // Leaves the page for the main menu.
        Common.Redirect("../Main.aspx");
    }
    /// <summary>
    /// Setting UseDefaultHandling to false keeps the list that raises this event from opening its
    /// built-in item details view.
    /// </summary>
    protected void ItemSelect_Click(Object sender, ObjectListSelectEventArgs e)
    {
        e.UseDefaultHandling = false;
    }
}
