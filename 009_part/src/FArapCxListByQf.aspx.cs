/*
 * Shows receivable or payable balances for one partner, which the user picks by code or name, on a
 * mobile page. The query-string type is read once: "yf" keeps the payable layout, and any other
 * value switches the titles and columns to receivable. The chosen partner is stored in ViewState
 * as a string array and rebuilt in OnLoad on each postback. That rebuild runs before the event
 * handlers, so CmdSearch_Click and CmdOK_Click see it. The search lists balances through BLLByQF
 * and keeps the table in ViewState. The date form then queries movements for the partner over the
 * chosen range.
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

public partial class MobileWeb_Account_FArapCxListByQf : System.Web.UI.MobileControls.MobilePage
{
    /// <summary>
    /// Instance field, restored on each postback from the values kept in ViewState, so each user
    /// keeps their own partner.
    /// </summary>
    private BType btype;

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
    /// Setup runs only on the first request. Later requests rebuild btype from ViewState when a
    /// partner was chosen, and leave it null otherwise.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        if (!IsPostBack)
        {
            ViewState["type"] = Request.QueryString["type"];
            // Only "yf" keeps the payable markup. Any other value relabels DetailList columns 5 to
            // 7 and limits FArapCx to four fields, with column 3 bound to artotal.
            if (ViewState["type"].ToString() == "yf")
            {
                lblTitle.Text = "应付查询";
            }
            else
            {
                DetailList.Fields[5].Title = "应收增加";
                DetailList.Fields[6].Title = "应收减少";
                DetailList.Fields[7].Title = "应收余额";
                FArapCx.TableFields = "No;UserCode;FullName;artotal";
                FArapCx.Fields[3].DataField = "artotal";
                FArapCx.Fields[3].Name = "artotal";
                lblTitle.Text = "应收查询";
            }
            btype = null;

            GetOrderDate();
        }
        else if (ViewState["btype"] != null)
        {
            // The array order is FullName, UserCode, TypeId, Parid, matching what SetTextValue
            // writes. Changing one side without the other mixes up the fields.
            string[] b = (string[])ViewState["btype"];
            btype = new BType();
            btype.FullName = b[0];
            btype.UserCode = b[1];
            btype.TypeId = b[2];
            btype.Parid = b[3];
        }

        base.OnLoad(e);
    }


    /// <summary>
    /// Defaults the range to start seven days before today and end today, both as yyyy-MM-dd.
    /// </summary>
    private void GetOrderDate()
    {       
        txtStartDate.Text = System.DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd");
        txtEndDate.Text = System.DateTime.Now.ToString("yyyy-MM-dd");
    }

    #region 查询获取往来单位

    /// <summary>
    /// Passes code first, then name, to BLLByQF.GetBtype. Zero rows clears both boxes. One row is
    /// taken at once, and several rows are listed for BaseSelEd.
    /// </summary>
    protected void SelBase_Click(object sender, EventArgs e)
    {
        string UserCode = txtUserCode.Text.Trim();
        string Name = txtbtypeName.Text.Trim();
        DataTable dt = BLLByQF.GetBtype(UserCode, Name);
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
            btype = new BType();
            btype.FullName = dt.Rows[0]["FullName"].ToString();
            btype.UserCode = dt.Rows[0]["UserCode"].ToString();
            btype.TypeId = dt.Rows[0]["typeid"].ToString();
            btype.Parid = dt.Rows[0]["Parid"].ToString();
            SetTextValue(btype);           
        }
        else if (dt.Rows.Count > 1)
        {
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
    /// Returns to the body form and rebinds the table kept by the last search. It skips the rebind
    /// when no search has run.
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
    /// An empty partner box stops the search with the no-records message.
    /// </summary>
    protected void CmdSearch_Click(object sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(txtbtypeName.Text.Trim()))
        {
            Common.MessageBox("无记录！");
            return;
        }
        // The search runs only when the rebuilt partner still carries the name in the box. An
        // edited name means nothing is queried.
        if (null != btype && btype.FullName.Trim() == txtbtypeName.Text.Trim())
        {
            // Only "ys" reapplies the receivable column mapping before binding. This mirrors the
            // layout set in OnLoad.
            if (ViewState["type"].ToString() == "ys")
            {
                FArapCx.TableFields = "No;UserCode;FullName;artotal";
                FArapCx.Fields[3].DataField = "artotal";
                FArapCx.Fields[3].Name = "artotal";
            }
            // Balances are looked up by the partner's Parid and TypeId, not by the name in the
            // box.
            DataTable dt = BLLByQF.GetGp_qrWl(btype.Parid, btype.TypeId);
            ViewState["dt"] = dt;
            FArapCx.DataSource = DataFormat.LiteDtcz(dt);
            FArapCx.DataBind();
        }
    }

    /// <summary>
    /// Clears the detail list by binding an empty table and opens the date form. The selected row
    /// is not read.
    /// </summary>
    protected void FArapCx_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        ActiveForm = FormInputDate;
        DataTable dt = new DataTable();
            DetailList.DataSource = dt;
            DetailList.DataBind();
    }

    /// <summary>
    /// Saves the partner as a plain string array in ViewState. The page rebuilds it from there in
    /// OnLoad on later postbacks.
    /// </summary>
    private void SetTextValue(BType btype)
    {
        txtbtypeName.Text = btype.FullName;
        txtUserCode.Text = btype.UserCode;
        ViewState["btype"] = new string[] { btype.FullName, btype.UserCode, btype.TypeId, btype.Parid };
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
    /// from the query is shown as a message box.
    /// </summary>
    protected void CmdOK_Click(object sender, EventArgs e)
    {
        try
        {
            PageChecker.CheckIsValidDate(txtStartDate);
            PageChecker.CheckIsValidDate(txtEndDate);
            PageChecker.CheckStartAndEndDates(txtStartDate, txtEndDate);

            // Without a rebuilt partner, nothing is queried.
            if (null != btype)
            {
                // The mode defaults to "yf". Only "ys" switches it and relabels the detail
                // columns, so any other type queries payables.
                string stype = "yf";
                if (ViewState["type"].ToString() == "ys")
                {
                    stype = "ys";
                    DetailList.Fields[5].Title = "应收增加";
                    DetailList.Fields[6].Title = "应收减少";
                    DetailList.Fields[7].Title = "应收余额";
                }
                DataTable dt = BLLByQF.SearchByYsYf(txtStartDate.Text, txtEndDate.Text, btype.TypeId, stype);
                // No rows binds null, which clears details left from an earlier query.
                if (dt.Rows.Count == 0)
                {
                    Common.MessageBox("无记录！");
                    DetailList.DataSource = null;
                }
                else
                {
                    DetailList.DataSource = DataFormat.LiteDtcz(dt);
                }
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
