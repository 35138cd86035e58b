/*
 * Shows a gain report list and, for a chosen row, the detail rows within a date range, paged
 * fourteen at a time. Page_Load binds the report once and keeps it in ViewState so CommandFH_Click
 * can rebind it. GainList_ItemSelect stores the row's typeid, and the calendar forms set the
 * dates. CommandOk_Click then queries BllByV3.GetGainDetails and pages the result through a
 * PagedDataSource kept in ViewState, which the previous and next buttons move.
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
using System.Transactions;
using Model;
using AppCodeCommon;
using MobileClassLibrary;
using System.Web.Profile;

public partial class MobileWeb_Account_GainReport : V3Page
{
    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }
    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }
    /// <summary>
    /// Pager for the detail list; SetPagedDataSource writes it, and the previous and next buttons
    /// read it and return early while it is null.
    /// </summary>
    private PagedDataSource ViewStatePager
    {
        get
        {
            return (this.ViewState["pds"] as PagedDataSource);
        }
        set
        {
            this.ViewState["pds"] = value;
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            DataTable dt = BllByV3.GetGainReport();
            GainList.DataSource = dt;
            GainList.DataBind();
            ViewState["dt"] = dt;
            txtBeginDate.Text = DateTime.Parse(MobileClassLibrary.ZT.orderDate).ToString("yyyy-MM-dd");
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
        // The calendars write the current culture's short date form, unlike the yyyy-MM-dd
        // defaults from Page_Load; CommandOk_Click validates whichever form is present.
        txtBeginDate.Text = Calendar1.SelectedDate.ToShortDateString();
        ActiveForm = FormDate;
    }
    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        txtEndDate.Text = Calendar2.SelectedDate.ToShortDateString();
        ActiveForm = FormDate;
    }

    protected void GainList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // Rows whose parid is empty or 00000 cannot be opened: default handling is turned off, and
        // the user stays on the list.
        if (e.ListItem["parid"].ToString() == "" || e.ListItem["parid"].ToString() == "00000")
        {
            e.UseDefaultHandling = false;
            return;
        }
        else
        {
            ActiveForm = FormDate;
            // CommandOk_Click reads this typeid; if no row has been chosen, reading it throws, and
            // the catch there shows the message.
            ViewState["typeid"] = e.ListItem["typeid"].ToString();
        }
    }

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
    protected void CmdPreviousPage_Click(object sender, EventArgs e)
    {
        PagedDataSource pds = this.ViewStatePager;
        if (pds == null) { return; }
        // Moves back only from a page after the first; the next button stops at PageCount minus
        // one.
        if (pds.CurrentPageIndex > 0 && pds.CurrentPageIndex <= (pds.PageCount - 1))
        {
            SetValueToPager(pds, pds.CurrentPageIndex - 1);
        }
    }

    protected void CmdNextPage_Click(object sender, EventArgs e)
    {
        PagedDataSource pds = this.ViewStatePager;
        if (pds == null) { return; }
        if (pds.CurrentPageIndex < (pds.PageCount - 1))
        {
            SetValueToPager(pds, pds.CurrentPageIndex + 1);
        }
    }

    private void SetPagedDataSource(DataTable dt)
    {
        PagedDataSource pds = GetPagedDataSource(dt);
        SetValueToPager(pds, 0);
        ViewStatePager = pds;
    }

    private PagedDataSource GetPagedDataSource(DataTable dt)
    {
        PagedDataSource pds = new PagedDataSource();
        // The table passes through MobileTable.GetDataTableNo before paging, and fourteen rows
        // make a page, so 30 rows give three pages.
        pds.DataSource = MobileTable.GetDataTableNo(dt).DefaultView;
        pds.AllowPaging = true;
        pds.PageSize = 14;
        return pds;
    }

    private void SetValueToPager(PagedDataSource pds, int currentPageIndex)
    {
        pds.CurrentPageIndex = currentPageIndex;
        ViewState["PageCount"] = pds.PageCount;
        ViewState["CurrentPageIndex"] = currentPageIndex;
        LabelPageCount.Text = pds.PageCount.ToString();
        LabelCurrentPageIndex.Text = (currentPageIndex + 1).ToString();
        GainDetailsList.TableFields = "No;BillDate;BillCode;etype;ltTotal;ystotal;Comment";
        GainDetailsList.DataSource = pds;
        GainDetailsList.DataBind();
    }

    protected void CommandOk_Click(object sender, EventArgs e)
    {
        try
        {
            PageChecker.CheckIsValidDate(txtBeginDate);
            PageChecker.CheckIsValidDate(txtEndDate);
            PageChecker.CheckStartAndEndDates(txtBeginDate, txtEndDate);
            string typeid = ViewState["typeid"].ToString();
            DataTable dt = GetDataTable(typeid);
            // No rows shows a message and clears the detail list, so rows from an earlier range
            // are not left on screen.
            if (dt == null || dt.Rows.Count == 0)
            {
                Common.MessageBox("库存中无此数据！");
                GainDetailsList.Items.Clear();
                return;
            }
            SetPagedDataSource(dt);
            ActiveForm = FormDetatils;
        }
        catch (Exception ex)
        {
            Common.MessageBox(ex.Message);
            return;
        }
    }

    private DataTable GetDataTable(string typeid)
    {
        DataTable dt = BllByV3.GetGainDetails(txtBeginDate.Text, txtEndDate.Text, typeid);
        return dt;
    }

    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }
    protected void ItemSelect_Click(object sender, ObjectListSelectEventArgs e)
    {
        // Turning off default handling keeps a selected detail row from opening the list's own
        // item view.
        e.UseDefaultHandling = false;
    }
}
