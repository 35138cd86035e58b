/*
 * Lets a mobile user pick a business partner and view its receivable balance, or its payable
 * balance when type is yf, and then its dated detail rows. The query string's type is copied into
 * ViewState on first load and chooses the titles and the detail query code. The chosen partner
 * lives in the btype field: OnLoad restores it from ViewState on postback and OnPreRender writes
 * it back, so the event handlers that run in between see it and may replace it. SelBase_Click
 * finds partners by name or code, BaseSelEd takes a pick from the list form, CmdSearch_Click loads
 * balances, and CmdOK_Click loads details for the dates set through the calendar forms.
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

public partial class MobileWeb_Account_FArapCxListByhh : System.Web.UI.MobileControls.MobilePage
{
    /// <summary>
    /// Partner chosen in this request; it survives postbacks only as the three-string array under
    /// the btype ViewState key, never as an object.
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

    protected override void OnLoad(EventArgs e)
    {
        if (!IsPostBack)
        {
            // Read only on first load; later requests compare the ViewState copy against yf or ys,
            // so every handler depends on it.
            ViewState["type"] = Request.QueryString["type"];
            if (ViewState["type"].ToString() == "yf")
            {
                lblTitle.Text = "应付查询";
            }
            btype = null;
            // The start date defaults to the parsed ZT.orderDate and the end date to today, both
            // written as yyyy-MM-dd.
            txtStartDate.Text = DateTime.Parse(MobileClassLibrary.ZT.orderDate).ToString("yyyy-MM-dd");
            txtEndDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
        }
        else
        {
            // On postback the partner is rebuilt here before any control event runs, so
            // SelBase_Click, BaseSelEd and CmdSearch_Click all start from the partner saved by the
            // previous response.
            btype = LoadBType();
        }
        FormBtype.Paginate = true;
        if (FormBtype != null)
        {
            // The handler is attached on every request, so the return button it creates is added
            // again each time the list form loads, and its Click can be raised on postback.
            FormBtype.Load += new System.EventHandler(this.FormPtype_Load);
        }


    }

    protected override void OnPreRender(EventArgs e)
    {
        // Runs after the event handlers, so whatever they left in btype is what the next request
        // restores; a null partner removes the key rather than storing nulls.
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
        // A missing entry or an array shorter than three gives null, which CmdSearch_Click treats
        // as no partner chosen.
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

    private void FormPtype_Load(object sender, System.EventArgs e)
    {
        // Adds a return button that takes the user from the partner list back to the body form
        // without choosing a partner.
        Form form = (Form)(sender);
        Button ss = new Button();
        ss.Text = "返回";
        ss.Click += new EventHandler(btnCancel_Click);
        form.Controls.Add(ss);
    }

    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        Form fm = (Form)this.FindControl("FormBody");
        if (fm != null)
        {
            this.ActiveForm = fm;
        }
    }

    protected void SelBase_Click(object sender, EventArgs e)
    {
        // The name box wins over the code box, and the code is used only when the name is blank:
        // with the name empty and the code 001, the search uses 001.
        string strBTypeName = txtUserCode.Text.Trim();
        if (!string.IsNullOrEmpty(txtbtypeName.Text.Trim()))
        {
            strBTypeName = txtbtypeName.Text.Trim();
        }

        string strErr = "";
        DataTable dt;

        if (ViewState["type"].ToString() == "ys")
        {
            dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, BaseType.BType, strBTypeName.Trim(), ((Model.User)Session.Contents["CurUser"]).TypeId, ref strErr);
        }
        else
        {
            dt = SelBaseInfo.ReturnDt(App.GetConStr(), App.LoginAccountTtype, BaseType.BType, strBTypeName.Trim(), ((Model.User)Session.Contents["CurUser"]).TypeId, ref strErr);
        }
        DataFormat.LiteDt(dt);
        // The row count picks the path. No rows clears both boxes and keeps the earlier partner,
        // one row fills the boxes at once, and several rows go to the list form, where the pick
        // arrives through BaseSelEd.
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
            BtypeList.DataSource = dt;
            BtypeList.DataBind();
            //把焦点转到列表形成，显示可供选择的信息
            this.ActiveForm = FormBtype;
        }
    }

    protected void BaseSelEd(object sender, System.Web.UI.MobileControls.ObjectListSelectEventArgs e)
    {

        btype = new BType();
        btype.FullName = e.ListItem["FullName"].ToString();
        btype.UserCode = e.ListItem["UserCode"].ToString();

        btype.TypeId = e.ListItem["TypeId"].ToString();
        //把获得的部门名称赋值到文本框中显示
        SetTextValue(btype);
        //把焦点换到单位交易列表中显示
        this.ActiveForm = FormBody;
    }

    /// <summary>
    /// Returns to the body form and rebinds the balance table saved by CmdSearch_Click, if a search
    /// has run.
    /// </summary>
    protected void ActiveFormhead(object sender, System.EventArgs e)
    {
        this.ActiveForm = this.FormBody;
        if (ViewState["dt"] != null)
        {
            FArapCx.DataSource = (DataTable)ViewState["dt"];
            FArapCx.DataBind();
        }
    }
    protected void CmdSearch_Click(object sender, EventArgs e)
    {
        // Both checks are needed: text may be typed by hand without a matching lookup, which
        // leaves btype null or holding an earlier partner.
        if (string.IsNullOrEmpty(txtbtypeName.Text.Trim()))
        {
            MobileClassLibrary.Common.MessageBox("请选择正确的单位名称或者单位编号！");
            return;
        }
        else
        {
            if (btype == null || btype.FullName == null || btype.FullName.Trim() != txtbtypeName.Text.Trim())
            {
                MobileClassLibrary.Common.MessageBox("请选择正确的单位名称或者单位编码！");
                return;
            }
        }
        if (ViewState["type"].ToString() == "yf")
        {
            // Fields[5] of the detail list takes the payable title only here, so it changes only
            // after a payable search gets past the checks above.
            DetailList.Fields[5].Title = "应付余额";
        }
        DataTable dt = BLLByHH2005.GetBTypeIni2(btype.TypeId);
        // The search stops only when every row's receivable plus payable sums to zero. For
        // example, a row with ArTotal 100 and ApTotal -100 counts as no data.
        int zeroRows = 0;
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            if (Convert.ToDecimal(dt.Rows[i]["ArTotal"]) + Convert.ToDecimal(dt.Rows[i]["ApTotal"]) == 0)
            {
                zeroRows++;
            }
        }
        // An empty table passes this check and is still stored and bound. With three rows, two of
        // which sum to zero, zeroRows is 2 and the rows are shown.
        if (dt.Rows.Count > 0 && zeroRows == dt.Rows.Count)
        {
            MobileClassLibrary.Common.MessageBox("数据库中没有符合要求的数据");
            return;
        }
        // The unformatted table is kept for ActiveFormhead, while the list here is bound to the
        // LiteDtcz result.
        ViewState["dt"] = dt;
        FArapCx.DataSource = MobileClassLibrary.DataFormat.LiteDtcz(dt);
        FArapCx.DataBind();
    }

    protected void FArapCx_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // The selected row is not read: the date form opens, the detail list is cleared, and the
        // later detail query uses btype.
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
            // Any exception from these checks, from parsing or from the query lands in the catch
            // below and is shown as a message.
            PageChecker.CheckIsValidDate(txtStartDate); PageChecker.CheckIsValidDate(txtEndDate);
            PageChecker.CheckStartAndEndDates(txtStartDate, txtEndDate);
            txtStartDate.Text = DateTime.Parse(txtStartDate.Text).ToString("yyyy-MM-dd");
            txtEndDate.Text = DateTime.Parse(txtEndDate.Text).ToString("yyyy-MM-dd");
            if (btype != null)
            {

                // GetDlyMemo gets 1 for receivable and 2 when type is yf; with no partner, nothing
                // is queried and the detail list stays cleared.
                int c = 1;
                if (ViewState["type"].ToString() == "yf")
                {
                    c = 2;
                }
                DataTable dt = BLLByHH2005.GetDlyMemo(btype.TypeId, txtStartDate.Text, txtEndDate.Text, c);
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
