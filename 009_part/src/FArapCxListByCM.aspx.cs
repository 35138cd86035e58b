/*
 * Looks up receivable or payable balances on a mobile page, moving the user between several forms.
 * The query-string type picks the mode: "yf" switches the title and column bindings to payable,
 * and only "ys" uses the customer lookup. A partner found by name or code is kept in session state
 * and must still match the name box before a search runs. The search fills FArapCx and keeps its
 * table in ViewState. Selecting a row opens the date form, and CmdOK_Click uses the chosen range
 * to fill DetailList.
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
using MobileClassLibrary;
using System.Web.Services.Description;
using System.Web.Services;
using System.Web.UI.Adapters;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Web.Profile;

public partial class MobileWeb_Account_FArapCxListByCM : System.Web.UI.MobileControls.MobilePage
{
    /// <summary>
    /// Kept in Session under a key tied to this page, so the chosen partner survives postbacks and
    /// is shared by every request in the same session.
    /// </summary>
    private BType btype
    {
        get { return Session["FArapCxListByCM_btype"] as BType; }
        set { Session["FArapCxListByCM_btype"] = value; }
    }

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
    /// Setup runs only on the first request. On postbacks the mode comes back from ViewState, so
    /// the query string is read once.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        if (!IsPostBack)
        {
            ViewState["type"] = Request.QueryString["type"];
            // Only "yf" changes the bindings: for example, ObjectList field 3 becomes APTotal00.
            // Any other value keeps the receivable bindings from the markup.
            if (ViewState["type"].ToString() == "yf")
            {
                lblTitle.Text = "应付查询";
                FArapCx.Fields[3].DataField = "APTotal00";
                FArapCx.Fields[5].DataField = "apl";
                FArapCx.Fields[6].DataField = "apd";
                FArapCx.Fields[8].DataField = "ap";
            }
            
            // Clears any partner left in the session by an earlier visit, so a search can't reuse
            // it.
            btype = null;
            GetOrderDate();
        }

        base.OnLoad(e);
    }

    /// <summary>
    /// The start date comes from BLLByCM. The end date is today in the short date format of the
    /// current culture, while the calendars later write yyyy-MM-dd.
    /// </summary>
    private void GetOrderDate()
    {
        txtStartDate.Text = BLLByCM.GetOrderDate();
        txtEndDate.Text = System.DateTime.Now.ToShortDateString();
    }

    #region 查询往来单位

    /// <summary>
    /// Matches partners on the trimmed name and code boxes. Zero rows clears both boxes and leaves
    /// any earlier btype in place. One row is taken at once, and several rows are listed for
    /// BaseSelEd to pick from.
    /// </summary>
    protected void SelBase_Click(object sender, EventArgs e)
    {
        string UserCode = txtUserCode.Text.Trim();
        string Name = txtbtypeName.Text.Trim();
        DataTable dt = new DataTable();
        // "ys" searches customers through GetBtype. Every other type, including "yf", searches
        // suppliers.
        if (ViewState["type"].ToString() == "ys")
        {
            dt = BLLByCM.GetBtype(Name, UserCode);
        }
        else
        {
            dt = BLLByCM.GetSupplier(Name, UserCode);
        }
        DataFormat.LiteDt(dt);
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            txtbtypeName.Text = String.Empty;
            txtUserCode.Text = String.Empty;
            return;
        }
        else if (dt.Rows.Count == 1)
        {
            // Copies the four columns that BaseSelEd also reads, so both paths give the same
            // partner shape.
            btype = new BType();
            btype.FullName = dt.Rows[0]["FullName"].ToString();
            btype.UserCode = dt.Rows[0]["UserCode"].ToString();
            btype.TypeId = dt.Rows[0]["typeid"].ToString();
            btype.Parid = dt.Rows[0]["Parid"].ToString();
            SetTextValue(btype);          
        }
        else if (dt.Rows.Count > 1)
        {
            // The choice comes back through BaseSelEd, which also returns the user to FormBody.
            BtypeList.DataSource = dt;
            BtypeList.DataBind();
            ActiveForm = FormBtype;
        }
    }


    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e)
    {
        btype = new BType();
        btype.FullName = e.ListItem["FullName"].ToString();
        btype.UserCode = e.ListItem["UserCode"].ToString();
        btype.TypeId = e.ListItem["typeid"].ToString();
        btype.Parid = e.ListItem["Parid"].ToString();
        SetTextValue(btype);
        ActiveForm = this.FormBody;
    }

    /// <summary>
    /// Rebinds the table kept by CmdSearch_Click without the LiteDtcz pass. It does nothing when no
    /// search has run yet.
    /// </summary>
    protected void ActiveFormhead(object sender, EventArgs e)
    {
        ActiveForm = this.FormBody;
        if (ViewState["dt"] != null)
        {
            FArapCx.DataSource = (DataTable)ViewState["dt"];
            FArapCx.DataBind();
        }
    }
    #endregion

    /// <summary>
    /// Needs a partner name in the box. Without one, it shows a message and stops.
    /// </summary>
    protected void CmdSearch_Click(object sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(txtbtypeName.Text.Trim()))
        {
            Common.MessageBox("请先选择一个单位！");
            return;
        }
        // The search runs only if the stored partner still has the name shown in the box. If the
        // name was edited after selection, nothing happens and no message is shown.
        if (null != btype && btype.FullName.Trim() == txtbtypeName.Text.Trim())
        {
            DataTable dt;
            // The flag is 1 for receivable and 0 for payable: for example, type "yf" passes 0.
            int ityf = 1;
            if (ViewState["type"].ToString() == "yf")
            {
                ityf = 0;
            }
            dt = BLLByCM.GetYsYfSearch(txtStartDate.Text, txtEndDate.Text, ityf);

            // Keeps the unformatted table so ActiveFormhead can rebind the list after returning
            // from another form.
            ViewState["dt"] = dt;
            FArapCx.DataSource = DataFormat.LiteDtcz(dt);
            FArapCx.DataBind();
        }
    }

    /// <summary>
    /// Opens the date form and binds an empty table to clear details from a previous query. The
    /// selected row itself is not read.
    /// </summary>
    protected void FArapCx_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        ActiveForm = FormInputDate;
        DataTable dt = new DataTable();
        DetailList.DataSource = dt;
        DetailList.DataBind();
    }

    /// <summary>
    /// Also copies the partner to Session["ybtype"], a key that none of the code here reads back.
    /// </summary>
    private void SetTextValue(BType btype)
    {
        txtbtypeName.Text = btype.FullName;
        txtUserCode.Text = btype.UserCode;
        Session["ybtype"] = btype;
    }


    protected void CmdStart_Click(object sender, EventArgs e)
    {
        ActiveForm = FormSDate;
    }

    /// <summary>
    /// Writes the picked date as yyyy-MM-dd and returns to the date form. Calendar2 does the same
    /// for the end date.
    /// </summary>
    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        txtStartDate.Text = Calendar1.SelectedDate.ToString("yyyy-MM-dd");
        ActiveForm = this.FormInputDate;
    }

    protected void CmdEnd_Click(object sender, EventArgs e)
    {
        ActiveForm = FormEDate;
    }

    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        txtEndDate.Text = Calendar2.SelectedDate.ToString("yyyy-MM-dd");
        ActiveForm = this.FormInputDate;
    }

    /// <summary>
    /// Both dates must parse and start must not be after end. Any exception from these checks or
    /// from the query is shown as a message box instead of the detail list.
    /// </summary>
    protected void CmdOK_Click(object sender, EventArgs e)
    {
        try
        {
            PageChecker.CheckIsValidDate(txtStartDate);
            PageChecker.CheckIsValidDate(txtEndDate);
            PageChecker.CheckStartAndEndDates(txtStartDate, txtEndDate);

            // Without a selected partner, the dates are validated but nothing is queried or shown.
            if (null != btype)
            {
                int ityf = 1;
                if (ViewState["type"].ToString() == "yf")
                {
                    ityf = 0;
                    // In payable mode, DetailList fields 4 and 5 are rebound to the payable total
                    // columns before the bind.
                    DetailList.Fields[4].DataField = "DTotal";
                    DetailList.Fields[5].DataField = "ATotal"; 
                }
                DataTable dt = BLLByCM.Get_jxc_Memo(txtStartDate.Text, txtEndDate.Text, ityf);
                // An empty result shows a message but is still bound, which clears the list.
                if (dt.Rows.Count == 0)
                {
                    Common.MessageBox("无记录！");
                }
                DetailList.DataSource = DataFormat.LiteDtcz(dt);
                DetailList.DataBind();
            }
        }
        catch (Exception ex)
        {
            Common.MessageBox(ex.Message);
        }
    }

    /// <summary>
    /// Leaves the page for the main menu one folder up.
    /// </summary>
    protected void Command2_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }
}
