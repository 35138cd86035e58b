/*
 * Shows a list of accounts from BLLByHH2005 and, after the user picks one and sets a date range,
 * that account's gain details for the range. The account table is fetched only on the first
 * request and cached in ViewState, so the list can be rebound on return without another query.
 * Selecting an account stores its typeid in ViewState and opens the date form. The calendar forms
 * fill the two date labels. CommandOk validates the dates, runs the detail query, and shows either
 * the detail form or, on an empty result, the account list again.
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

public partial class MobileWeb_Account_GainReportByhh : HHPage, IRequiresSessionState
{
    protected global::System.Web.UI.MobileControls.ObjectList GainList;

    protected global::System.Web.UI.MobileControls.Form FormList;

    protected global::System.Web.UI.MobileControls.ObjectList GainDetailsList;

    protected global::System.Web.UI.MobileControls.Command Command1;

    protected global::System.Web.UI.MobileControls.Form FormDetatils;

    protected global::System.Web.UI.MobileControls.Label Label6;

    /// <summary>
    /// A Label, so the user cannot type a date; it changes only through a calendar or the
    /// first-load default.
    /// </summary>
    protected global::System.Web.UI.MobileControls.Label txtBeginDate;

    protected global::System.Web.UI.MobileControls.Command CmdBDate;

    protected global::System.Web.UI.MobileControls.Label Label3;

    protected global::System.Web.UI.MobileControls.Label txtEndDate;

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
            DataTable dt = BLLByHH2005.Gethh_GetAtypeInfo();
            GainList.DataSource = dt;
            GainList.DataBind();

            ViewState["dt"] = dt;
            //现金赋值截止日期
            txtBeginDate.Text = BLLByHH2005.GetSysValue();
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
        // Sets the begin date in yyyy-MM-dd and returns to the date form.
        txtBeginDate.Text = Calendar1.SelectedDate.ToString("yyyy-MM-dd");
        ActiveForm = FormDate;
    }

    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        txtEndDate.Text = Calendar2.SelectedDate.ToString("yyyy-MM-dd");
        ActiveForm = FormDate;
    }
    /// <summary>
    /// Only the typeid column is kept. CommandOk_Click reads it back, so the date form has to be
    /// reached through this selection.
    /// </summary>
    protected void GainList_ItemSelect(object sender, System.Web.UI.MobileControls.ObjectListSelectEventArgs e)
    {
        ActiveForm = FormDate;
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
    /// PageChecker signals bad or out-of-order dates by throwing, and the catch shows the exception
    /// message.
    /// </summary>
    protected void CommandOk_Click(object sender, EventArgs e)
    {
        try
        {
            //校验开始日期、截止日期
            PageChecker.CheckIsValidDate(txtBeginDate);

            PageChecker.CheckIsValidDate(txtEndDate);

            PageChecker.CheckStartAndEndDates(txtBeginDate, txtEndDate);

            // If no account was picked on this page, the key is null, ToString throws, and the
            // catch shows that message.
            string span = ViewState["typeid"].ToString();

            DataTable dt = BLLByHH2005.GetGainDetails(txtBeginDate.Text, txtEndDate.Text,span);

            // With no rows the cached account list is rebound and shown, so no empty detail form
            // is opened.
            if (dt.Rows.Count == 0)
            {
                Common.MessageBox("无信息");

                DataTable dt2 = ((DataTable)ViewState["dt"]);
                GainList.DataSource = dt2;
                GainList.DataBind();
                ActiveForm = FormList;
            }
            else
            {
                GainDetailsList.DataSource = dt;
                GainDetailsList.DataBind();
                ActiveForm = FormDetatils;
            }
        }
        catch (Exception ee)
        {
            Common.MessageBox(ee.Message);
        }
    }
    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }
    /// <summary>
    /// Setting UseDefaultHandling to false keeps the list that raises this event from switching to
    /// its built-in item details view.
    /// </summary>
    protected void ItemSelect_Click(Object sender, ObjectListSelectEventArgs e)
    {
        e.UseDefaultHandling = false;
    }
}
