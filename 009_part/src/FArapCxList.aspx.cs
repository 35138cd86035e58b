/*
 * Lets a mobile user pick a business partner, see its receivable or payable balance, and then list
 * its dated detail entries between two chosen dates. The query string "type" is read once into
 * ViewState, and each handler checks it to decide whether receivable or payable data is fetched
 * and how columns are titled. The chosen partner lives in Session through the btype property. The
 * BtypeControl picker sets it, the first load clears it, and both the balance search and the
 * detail query read it. Control moves between the body, partner picker, date input and two
 * calendar forms by setting ActiveForm.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.MobileControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using DBUtility;
using System.Web.SessionState;
using MobileClassLibrary;
using Model;
using AppCodeCommon;



public partial class MobileWeb_Account_FArapCxList : V3Page, IRequiresSessionState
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

    /// <summary>
    /// Partner picker: CommandBtype_Click drives its ExecuteSearch, and OnLoad subscribes its
    /// SelectedBtype_Click event.
    /// </summary>
    protected global::WebControls_BtypeControl BtypeControl;

    protected global::System.Web.UI.MobileControls.Form FormBtype;

    protected global::System.Web.UI.MobileControls.Label Label5;

    /// <summary>
    /// The dates are Labels, so they change only through the calendar forms or the OnLoad defaults.
    /// </summary>
    protected global::System.Web.UI.MobileControls.Label txtStartDate;

    protected global::System.Web.UI.MobileControls.Command CmdStart;

    protected global::System.Web.UI.MobileControls.Label Label6;

    protected global::System.Web.UI.MobileControls.Label txtEndDate;

    protected global::System.Web.UI.MobileControls.Command CmdEnd;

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

    /// <summary>
    /// Kept in Session under a page-specific key, so the partner survives postbacks and form
    /// switches. The as cast yields null when nothing is stored.
    /// </summary>
    private BType btype
    {
        get { return Session["FArapCxList_btype"] as BType; }
        set { Session["FArapCxList_btype"] = value; }
    }

    
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);

        if (!IsPostBack)
        {
            // Read only on the first request; later postbacks reuse this ViewState copy, so the
            // first URL must carry a type parameter.
            ViewState["type"] = Request.QueryString["type"];
            if (ViewState["type"].ToString() == "yf")
            {
                lblTitle.Text = "应付查询";
                // For payables, detail columns 4 to 6 are rebound to ApAdd, ApReduce and ystotal,
                // and TableFields is reset so the table view shows the same seven columns.
                DetailList.Fields[4].DataField = "ApAdd";
                DetailList.Fields[4].Name = "ApAdd";
                DetailList.Fields[4].Title = "应付增加";
                DetailList.Fields[5].DataField = "ApReduce";
                DetailList.Fields[5].Name = "ApReduce";
                DetailList.Fields[5].Title = "应付减少";

                DetailList.Fields[6].DataField = "ystotal";
                DetailList.Fields[6].Title = "应付余额";

                DetailList.TableFields = "No;BillDate;BillCode;djxx;ApAdd;ApReduce;ystotal";
            }
            
            // Clears any partner left in Session by an earlier visit, because the Session key
            // outlives the page.
            btype = null;

            //initialing dates
            txtStartDate.Text = DateTime.Parse(ZT.orderDate).ToString("yyyy-MM-dd");
            // End date defaults to today. Both defaults use yyyy-MM-dd; DateTime.Parse above
            // throws if ZT.orderDate cannot be parsed.
            txtEndDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
        }

        // Subscribed on every request, postbacks included, because event wiring is not kept
        // between requests; without it the picker's selection would not reach this page.
        BtypeControl.SelectedBtype_Click += new WebControls_BtypeControl.SelectedBtypeHandle(this.BtypeControl_SelectedBtype_Click);
    }

    /// <summary>
    /// Copies the picker's chosen name, code and id into the session partner, shows them in the two
    /// boxes, and returns to the body form. Parid is not filled here.
    /// </summary>
    private void BtypeControl_SelectedBtype_Click(object sender, EventArgs e)
    {
        btype = new BType();
        btype.FullName = BtypeControl.RetBtypeInfo.FullName;
        btype.UserCode = BtypeControl.RetBtypeInfo.UserCode;
        btype.TypeId = BtypeControl.RetBtypeInfo.TypeID;
        
        SetTextValue(btype);
        ActiveForm = FormBody;
    }

    protected void CommandE_Click(object sender, EventArgs e)
    {
        // The code command searches in "usercode" mode, which takes its text from txtUserCode.
        CommandBtype_Click(sender, e, "usercode");
    }

    protected void CommandU_Click(object sender, EventArgs e)
    {
        // The name command searches in "fullname" mode, which takes its text from txtbtypeName.
        CommandBtype_Click(sender, e, "fullname");
    }

    /// <summary>
    /// Builds a partner search, hands it to BtypeControl and then shows the picker form.
    /// FullNameOrUserCode chooses the source of the search text: "fullname" takes the local
    /// usercode (txtbtypeName), and anything else takes fullname (txtUserCode).
    /// </summary>
    protected void CommandBtype_Click(object sender, EventArgs e, string FullNameOrUserCode)
    {
        SearchBtype searchItem = new SearchBtype();
        string strUserCode = txtUserCode.Text.Trim();
        string strFullName = string.IsNullOrEmpty(txtbtypeName.Text.Trim()) ? null : txtbtypeName.Text.Trim();

        // "ys" searches partner kind "1"; every other type value, "yf" included, searches kind
        // "2".
        searchItem.Btype = ViewState["type"].ToString() == "ys" ? "1" : "2";
        searchItem.SearchType = "Btype";
        searchItem.OperatorID = App.LoginUser.TypeId;
        searchItem.Parid = "";

        string usercode = txtbtypeName.Text;
        string fullname = txtUserCode.Text;

        // Untrimmed text is tested here, so a box holding only spaces counts as filled. Example: a
        // name box of "  " with an empty code box, under the fullname command, sends mode
        // FullNameOrUserCode with FullName "  ".
        if (usercode != "" || fullname != "")
        {
            searchItem.SearchMode = "FullNameOrUserCode";
            searchItem.FullName = FullNameOrUserCode == "fullname" ? usercode : fullname;
        }
        else
        {
            // When both boxes are empty, the search goes out with empty mode and empty text.
            searchItem.FullName = "";
            searchItem.SearchMode = "";
        }

        BtypeControl.ExecuteSearch(searchItem);
        ActiveForm = FormBtype;
    }

    /// <summary>
    /// Returns to the body and rebinds the balance list from the table cached by CmdSearch_Click.
    /// That cache is the raw table, not the LiteDtcz copy bound there; before any search the list
    /// is left untouched.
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
        // does nothing and shows no message.
        if (string.IsNullOrEmpty(txtbtypeName.Text.Trim()))
        {
            Common.MessageBox("请先选择一个单位！");
            return;
        }
        
        // A partner whose name no longer matches the box, as when the box was edited by hand,
        // skips the query without a message. Only a picker selection refreshes btype.
        if (btype != null && btype.FullName.Trim() == txtbtypeName.Text.Trim())
        {
            // types is 1 for receivables and 2 for "yf"; the payable case also retitles balance
            // column 4.
            int types = 1;
            DataTable dt;
            if (ViewState["type"].ToString() == "yf")
            {
                types = 2;
                FArapCx.Fields[4].Title = "应付余额";
            }
            dt = BllByV3.GetFArapCx(btype.TypeId, types);

            // The raw table is cached for ActiveFormhead, while only the LiteDtcz-formatted copy
            // is bound here.
            ViewState["dt"] = dt;
            FArapCx.DataSource = DataFormat.LiteDtcz(dt);
            FArapCx.DataBind();
        }
    }

    /// <summary>
    /// Any row opens the date form, and the detail query uses the session partner, not the selected
    /// row. An empty table is bound first, which clears rows left from an earlier partner or range.
    /// </summary>
    protected void FArapCx_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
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


    /// <summary>
    /// ToShortDateString follows the server culture, so the text may differ from the yyyy-MM-dd
    /// default; CmdOK_Click passes this text on unchanged.
    /// </summary>
    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        txtStartDate.Text = Calendar1.SelectedDate.ToShortDateString();
        ActiveForm = FormInputDate;
    }

    protected void CmdEnd_Click(object sender, EventArgs e)
    {
        ActiveForm = FormEDate;
    }
    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        txtEndDate.Text = Calendar2.SelectedDate.ToShortDateString();
        ActiveForm = FormInputDate;
    }
    /// <summary>
    /// PageChecker reports bad or out-of-order dates by throwing, and the catch shows the message.
    /// With no session partner the detail list stays as it was.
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

                // Partner id, types and the two date texts select the detail rows; the LiteDtcz
                // copy is what gets bound.
                DataTable dt = BllByV3.GetFArapCxDetail(btype.TypeId, types, txtStartDate.Text, txtEndDate.Text);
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
