/*
 * Shows profit details for one account category over a date range. The first request lists the
 * categories in GainList and keeps the table in ViewState so the list can be rebound later.
 * Picking a normal row stores its typeid and opens the date form. The calendars fill the range,
 * and CommandOk_Click validates it and shows the details in FormDetatils.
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
using System.Web;
using AppCodeCommon;
using ASP;
using System.Web.Services.Description;
using System.Web.Services;
using System.Web.UI.Adapters;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Web.Profile;
using MobileClassLibrary;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Web.Security.AntiXss;
using System.Net.Security;

public partial class MobileWeb_Account_GainReportByhh8 : HHPage
{
    #region 自定义属性ProfileCommon Profile {get;}
    protected new DefaultProfile Profile
    {
        get { return ((DefaultProfile)(this.Context.Profile)); }
    }

    #endregion

    #region 自定义属性global_asax ApplicationInstance {get;}
    protected new global_asax ApplicationInstance
    {
        get { return ((global_asax)(this.Context.ApplicationInstance)); }
    }

    #endregion
 

    /// <summary>
    /// On the first request, the begin date comes from BLLByHH2008.GetSysValue and the end date is
    /// today as yyyy-MM-dd.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            DataTable dt = BLLByHH2008.Gethh_GetAtypeInfo();//账户类别
            GainList.DataSource = dt;
            GainList.DataBind();
            ViewState["dt"] = dt;
            this.txtBeginDate.Text = BLLByHH2008.GetSysValue();
            this.txtEndDate.Text = System.DateTime.Now.ToString("yyyy-MM-dd");
        }
    }

    protected void CmdEDate_Click(object sender, EventArgs e)
    {
        ActiveForm = this.FormE;
    }

    protected void CmdBDate_Click(object sender, EventArgs e)
    {
        ActiveForm = this.FormB;
    }

    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // Writes the date in the current culture's short format and returns to the date form,
        // unlike the yyyy-MM-dd default set on first load.
        txtBeginDate.Text = Calendar1.SelectedDate.ToShortDateString();
        ActiveForm = FormDate;
    }

    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        txtEndDate.Text = Calendar2.SelectedDate.ToShortDateString();
        ActiveForm = FormDate;
    }

    /// <summary>
    /// A row whose third field is the "【利润】" marker only rebinds the list and stays on it. Any
    /// other row saves its typeid for CommandOk_Click and opens the date form.
    /// </summary>
    protected void GainList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        if (e.ListItem[2] == "【利润】")
        {
            ActiveForm = FormList;
            DataTable dt = (DataTable)ViewState["dt"];
            GainList.DataSource = dt;
            GainList.DataBind();
            return;
        }
        ActiveForm = FormDate;
        ViewState["typeid"] = e.ListItem["typeid"].ToString();
    }

    /// <summary>
    /// Rebinds from ViewState when the table is there, then shows the category list.
    /// </summary>
    protected void CommandFH_Click(object sender, EventArgs e)
    {
        if (ViewState["dt"] != null)
        {
            DataTable dt = (DataTable)ViewState["dt"];
            GainList.DataSource = dt;
            GainList.DataBind();
        }
        ActiveForm = FormList;
    }

    /// <summary>
    /// Dates are checked before the query. The category comes from the typeid saved by
    /// GainList_ItemSelect, and any exception is shown as a message box.
    /// </summary>
    protected void CommandOk_Click(object sender, EventArgs e)
    {
        try
        {
            PageChecker.CheckIsValidDate(txtBeginDate);
            PageChecker.CheckIsValidDate(txtEndDate);
            PageChecker.CheckStartAndEndDates(this.txtBeginDate, this.txtEndDate);

            string aaid = ViewState["typeid"].ToString();
            DataTable dt = BLLByHH2008.GetGainDetails8(txtBeginDate.Text, this.txtEndDate.Text, aaid);
            GainDetailsList.DataSource = dt;
            GainDetailsList.DataBind();
            ActiveForm = FormDetatils;
        }
        catch (Exception ex)
        {
            Common.MessageBox(ex.Message);
        }
    }

    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }

    /// <summary>
    /// Turns off the ObjectList's default handling, so selecting a row does not open the built-in
    /// details view.
    /// </summary>
    protected void ItemSelect_Click(object sender, ObjectListSelectEventArgs e)
    {
        e.UseDefaultHandling = false;
    }
}
