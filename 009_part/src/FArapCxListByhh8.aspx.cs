/*
 * Lets a mobile user choose a business partner and see its receivable balance, or its payable
 * balance when type is yf, and then its detail rows for a date range. The type comes once from the
 * query string into ViewState. The chosen partner is kept in btype, restored from ViewState in
 * OnLoad and saved back in OnPreRender, so event handlers in between read and replace it. A lookup
 * that returns several partners is shown fourteen at a time through a PagedDataSource stored in
 * ViewState; the previous and next buttons move it, and SetValueToPager rebinds each page.
 * Balances come from BLLByHH2008.GetBTypeIni2 and details from GetDlyMemo8, and an empty result
 * from either shows a message instead of binding.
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

public partial class MobileWeb_Account_FArapCxListByhh8 : System.Web.UI.MobileControls.MobilePage
{
    /// <summary>
    /// Chosen partner; OnLoad restores it before events run and OnPreRender saves it after them as
    /// three strings.
    /// </summary>
    private BType btype;

    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }
    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }
    /// <summary>
    /// Pager for the partner list under the pds ViewState key; it is null until a lookup returns
    /// more than one row.
    /// </summary>
    private PagedDataSource PagedViewState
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

    protected override void OnLoad(EventArgs e)
    {
        if (!IsPostBack)
        {
            ViewState["type"] = Request.QueryString["type"];
            if (ViewState["type"].ToString() == "yf")
            {
                lblTitle.Text = "应付查询";
                // The detail list's sixth field gets the payable title once, on first load, for
                // the page's whole life.
                DetailList.Fields[5].Title = "应付余额";
            }
            btype = null;
            txtStartDate.Text = DateTime.Parse(MobileClassLibrary.ZT.orderDate).ToString("yyyy-MM-dd");
            txtEndDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
        }
        else
        {
            btype = LoadBType();
        }
        base.OnLoad(e);
    }

    protected override void OnPreRender(EventArgs e)
    {
        if (btype == null)
        {
            ViewState.Remove("btype");
        }
        else
        {
            ViewState["btype"] = new string[] { btype.TypeId, btype.FullName, btype.UserCode };
        }
        base.OnPreRender(e);
    }

    private BType LoadBType()
    {
        string[] values = ViewState["btype"] as string[];
        // Missing or short data gives null, which makes CmdSearch_Click do nothing and CmdOK_Click
        // skip the query.
        if (values == null || values.Length < 3)
        {
            return null;
        }
        BType b = new BType();
        b.TypeId = values[0];
        b.FullName = values[1];
        b.UserCode = values[2];
        return b;
    }
    protected void SelBase_Click(object sender, EventArgs e)
    {
        // The name is used whenever its box is not blank; otherwise the code is the search text.
        string strBTypeName = txtUserCode.Text.Trim();
        if (!string.IsNullOrEmpty(txtbtypeName.Text.Trim()))
        {
            strBTypeName = txtbtypeName.Text.Trim();
        }

        string strErr = "";
        DataTable dt;

        if (ViewState["type"].ToString() == "ys")
        {
            dt = SelBaseInfo.ReturnDt_FArapCxList(App.GetConStr(), App.LoginAccountTtype, BaseType.BType, strBTypeName.Trim(), ((Model.User)Session.Contents["CurUser"]).TypeId, ref strErr);
        }
        else
        {
            dt = SelBaseInfo.ReturnDt_FArapCxList(App.GetConStr(), App.LoginAccountTtype, BaseType.BType, strBTypeName.Trim(), ((Model.User)Session.Contents["CurUser"]).TypeId, ref strErr);
        }
        DataFormat.LiteDt(dt);
        // No rows clears both boxes and keeps the earlier partner, one row is taken at once, and
        // several rows go to the paged list form.
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            txtbtypeName.Text = string.Empty;
            txtUserCode.Text = string.Empty;
            return;
        }
        else if (dt.Rows.Count == 1)
        {
            btype = new BType();
            btype.FullName = dt.Rows[0]["FullName"].ToString();
            btype.UserCode = dt.Rows[0]["UserCode"].ToString();
            btype.TypeId = dt.Rows[0]["TypeId"].ToString();
            //把获得的部门名称赋值到文本框中显示
            SetTextValue(btype);
        }
        else if (dt.Rows.Count > 1)
        {
            SetPagedDataSource(dt);
            //把焦点转到列表形成，显示可供选择的信息
            this.ActiveForm = FormBtype;
        }
    }
    private void SetPagedDataSource(DataTable dt)
    {
        // The pager is set to the first page before it is stored, so the labels, the list and the
        // stored index agree.
        PagedDataSource pds = GetPagedDataSource(dt);
        SetValueToPager(pds, 0);
        PagedViewState = pds;
    }

    private PagedDataSource GetPagedDataSource(DataTable dt)
    {
        PagedDataSource pds = new PagedDataSource();
        pds.DataSource = dt.DefaultView;
        pds.AllowPaging = true;
        // Fourteen rows a page: 30 partners give PageCount 3, with pages of 14, 14 and 2 rows.
        pds.PageSize = 14;
        return pds;
    }

    protected void CmdPreviousPage_Click(object sender, EventArgs e)
    {
        PagedDataSource pds = this.PagedViewState;
        if (pds == null) { return; }
        // Moves back only from a page after the first; on index 0 the click does nothing.
        if (pds.CurrentPageIndex > 0 && pds.CurrentPageIndex <= (pds.PageCount - 1))
        {
            SetValueToPager(pds, pds.CurrentPageIndex - 1);
        }
    }

    protected void CmdNextPage_Click(object sender, EventArgs e)
    {
        PagedDataSource pds = this.PagedViewState;
        if (pds == null) { return; }

        // Moves forward only while a later page exists: with PageCount 3 the index stops at 2.
        if (pds.CurrentPageIndex < (pds.PageCount - 1))
        {
            SetValueToPager(pds, pds.CurrentPageIndex + 1);
        }
    }

    private void SetValueToPager(PagedDataSource pds, int currentPageIndex)
    {
        // CurrentPageIndex chooses which rows the list binds. The count and index also go to
        // ViewState, and the label shows the index counted from one, so index 1 shows 2.
        pds.CurrentPageIndex = currentPageIndex;
        ViewState["PageCount"] = pds.PageCount;
        ViewState["CurrentPageIndex"] = currentPageIndex;
        LabelPageCount.Text = pds.PageCount.ToString();
        LabelCurrentPageIndex.Text = (currentPageIndex + 1).ToString();
        BtypeList.TableFields = "No;UserCode;FullName";
        BtypeList.DataSource = pds;
        BtypeList.DataBind();
    }

    protected void BaseSelEd(object sender, System.Web.UI.MobileControls.ObjectListSelectEventArgs e)
    {

        // A pick from the paged list replaces the partner and fills both boxes, so the name check
        // in CmdSearch_Click will match.
        btype = new BType();
        btype.FullName = e.ListItem["FullName"].ToString();
        btype.UserCode = e.ListItem["UserCode"].ToString();

        btype.TypeId = e.ListItem["TypeId"].ToString();
        //把获得的部门名称赋值到文本框中显示
        SetTextValue(btype);
        //把焦点换到单位交易列表中显示
        this.ActiveForm = FormBody;
    }

    protected void ActiveFormhead(object sender, System.EventArgs e)
    {
        this.ActiveForm = this.FormBody;
        // Rebinds the stored balance table when returning to the body form, if a search has stored
        // one.
        if (ViewState["dt"] != null)
        {
            FArapCx.DataSource = (DataTable)ViewState["dt"];
            FArapCx.DataBind();
        }
    }
    protected void CmdSearch_Click(object sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(txtbtypeName.Text.Trim()))
        {
            MobileClassLibrary.Common.MessageBox("请先选择一个单位！");
            return;
        }
        else
        {
            // A typed name that is not the stored partner's does nothing and shows no message.
            if (btype != null && btype.FullName.Trim() == txtbtypeName.Text.Trim())
            {
                // The balance columns are set before binding; the two strings differ only by a
                // trailing semicolon.
                if (ViewState["type"].ToString() == "yf")
                {
                    FArapCx.TableFields = "No;UserCode;FullName;ArTotal;ApTotal;TelAndAddress;Area";
                }
                else
                {
                    FArapCx.TableFields = "No;UserCode;FullName;ArTotal;ApTotal;TelAndAddress;Area;";
                }
                DataTable dt = BLLByHH2008.GetBTypeIni2(btype.TypeId);
                // A null or empty balance table stops here with a message and leaves any earlier
                // table in ViewState unchanged.
                if (dt == null || dt.Rows.Count == 0)
                {
                    MobileClassLibrary.Common.MessageBox("该单位暂时还没有应收应付查询！");
                    return;
                }
                ViewState["dt"] = dt;
                FArapCx.DataSource = MobileClassLibrary.DataFormat.LiteDtcz(dt);
                FArapCx.DataBind();
            }
        }
    }

    protected void FArapCx_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // The selected row is not read: the date form opens, the details are cleared, and the
        // later query uses btype.
        this.ActiveForm = FormInputDate;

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
        this.ActiveForm = this.FormSDate;
    }

    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        txtStartDate.Text = Calendar1.SelectedDate.ToString("yyyy-MM-dd");
        this.ActiveForm = this.FormInputDate;
    }

    protected void CmdEnd_Click(object sender, EventArgs e)
    {
        this.ActiveForm = this.FormEDate;
    }

    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        txtEndDate.Text = Calendar2.SelectedDate.ToString("yyyy-MM-dd");
        this.ActiveForm = this.FormInputDate;
    }

    protected void CmdOK_Click(object sender, EventArgs e)
    {
        try
        {
            PageChecker.CheckIsValidDate(txtStartDate); PageChecker.CheckIsValidDate(txtEndDate);
            PageChecker.CheckStartAndEndDates(txtStartDate, txtEndDate);
            // After the checks above, the date text goes to GetDlyMemo8 as typed, without being
            // rewritten to yyyy-MM-dd.
            if (btype != null)
            {
                // 1 asks for receivable details, and 2, when type is yf, for payable ones.
                int c = 1;
                if (ViewState["type"].ToString() == "yf")
                {
                    c = 2;
                }
                DataTable dt = BLLByHH2008.GetDlyMemo8(btype.TypeId, txtStartDate.Text, txtEndDate.Text, c);
                // An empty detail result shows a message, and the list keeps the empty binding set
                // when the balance row was selected.
                if (dt == null || dt.Rows.Count == 0)
                {
                    MobileClassLibrary.Common.MessageBox("该单位在该时段还没有明细！");
                    return;
                }
                DetailList.DataSource = MobileClassLibrary.DataFormat.LiteDtcz(dt);
                DetailList.DataBind();
            }
        }
        catch (Exception err)
        {
            Common.MessageBox(err.Message);
            return;
        }
    }
    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }
}
