/*
 * Mobile page that requires a logged-in session and lets the user pick a warehouse by name, then
 * lists stock for goods matching a name or code. The chosen warehouse id is kept in a label and as
 * a KType object in the session. It is set either by a search with exactly one hit or by a pick
 * from the list form. The query needs a warehouse id and at least one of name or code; it then
 * fetches rows through the business layer, formats them with DataFormat.LiteDt and binds them to
 * the status list.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.Profile;

using System.Web.UI.MobileControls;
using System.Web.UI.HtmlControls;

using System.Data;
using System.Data.SqlClient;

using Model;
using BLL;
using DBUtility;
using MobileClassLibrary;

public partial class MobileWeb_Stock_StockStateByCM: CMPage
{
    protected DataTable dt;
    protected new DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)(object)this.Context.Profile;
        }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)(object)this.Context.ApplicationInstance;

        }
    }


    protected override void OnLoad(EventArgs e)
    {
        #region 判断会话是否超时
        // An empty session or a missing CurUser entry leads to a message and a redirect to the
        // login page.
        if (Session.Count == 0 || Session.Contents["CurUser"] == null)
        {
            Common.ShowAndRedirect("你尚未登陆或登陆会话超时，请重新登陆！", "../Default.aspx");
        }
        #endregion
        if (!this.IsPostBack)
        {
            IniForm((Model.User)Session.Contents["CurUser"]);
        }
        base.OnLoad(e);
    }


    /// <summary>
    /// Exactly one match fills the box and stores the warehouse in the session and the label
    /// directly. Several matches open the list form, and no match shows a message.
    /// </summary>
    protected void SelBase_Click(object sender, EventArgs e)
    {
        string knname = TBStock.Text.Trim();
        dt = BLLByCM.GetStock(knname);
        StockList.DataSource = dt;
        StockList.DataBind();
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
        }
        else if (dt.Rows.Count == 1)
        {

            TBStock.Text = dt.Rows[0]["FullName"].ToString();
            KType x = new KType();
            x.TypeId = dt.Rows[0]["typeid"].ToString();
            x.FullName = dt.Rows[0]["FullName"].ToString();
            Session["ktype"] = x;
            LabelKtypeId.Text = x.TypeId;
        }
        else
        {
            ActiveForm = FormStock;
        }

    }
    /// <summary>
    /// Field 1 of the picked item is the warehouse id and field 3 its name; both are copied to the
    /// label, the text box and a session KType.
    /// </summary>
    protected void BaseSelEd(Object sender, ObjectListSelectEventArgs e)
    {
        TBStock.Text = e.ListItem[3];
        LabelKtypeId.Text = e.ListItem[1];
        KType x = new KType();
        x.TypeId = e.ListItem[1];
        x.FullName = e.ListItem[3];
        Session["ktype"] = x;
        ActiveForm = FormStockStatus;
    }

    /// <summary>
    /// 查询
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void CommandQurey_Click(object sender, EventArgs e)
    {
        string ktypeid = LabelKtypeId.Text;
        if (string.IsNullOrEmpty(ktypeid))
        {
            Common.MessageBox("请选择仓库！");
            return;
        }
        string ptype = TBPtype.Text;
        string code = TBCode.Text;
        // Both boxes empty is rejected; either one filled is enough.
        if (string.IsNullOrEmpty(ptype) && string.IsNullOrEmpty(code))
        {
            Common.MessageBox("请输入商品编码或名称，否则数据过大影响你的查询！");
            return;
        }

        DataTable dt = BLLByCM.GetGoodSStocks(ptype, code);
        if (dt == null||dt.Rows.Count==0)
        {
            Common.MessageBox("库存中无此数据！");
            StockStatusLine.Items.Clear();
            return;
        }
        DataFormat.LiteDt(dt);
        StockStatusLine.DataSource = dt;
        StockStatusLine.DataBind();

    }

    /// <summary>
    /// Shows the user's default warehouse name. The id is restored only from a KType already in the
    /// session, so a default without an earlier pick leaves the label empty, and the query then
    /// asks for a warehouse.
    /// </summary>
    protected void IniForm(User user)
    {
        if (user.DefaultStock != "")
        {
            TBStock.Text = user.DefaultStock;
            if (Session["ktype"] != null)
            {
                LabelKtypeId.Text = ((KType)Session["ktype"]).TypeId;
            }
        }
    }

    protected void Command1_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }
    protected void Back_Form(object sender, EventArgs e)
    {
        ActiveForm = FormStockStatus;
    }
    /// <summary>
    /// Selecting an item puts the list back into list view instead of showing item details.
    /// </summary>
    protected void StockStatusList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {

        StockStatusLine.ViewMode = ObjectListViewMode.List;
    }
}
