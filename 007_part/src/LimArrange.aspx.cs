/*
 * Shows and edits the customer or warehouse permission ranges of one user, who is picked through
 * the ETypeId and FullName query-string values. The hidden fields UserId, FullName and Type carry
 * the user and the current range kind across postbacks. Type is "K" with flag 0 for customers and
 * "S" with flag 3 for warehouses. Page_Load rebinds the grid on every request, postbacks included,
 * and the click, delete and selection handlers then run and bind again after their change.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using MobileClassLibrary;
using DBUtility;

public partial class MobileWeb_Config_LimArrange : System.Web.UI.Page
{
    /// <summary>
    /// 获取当前登录人对象
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        // The as-cast yields null if the context profile is not a DefaultProfile.
        get { return this.Context.Profile as System.Web.Profile.DefaultProfile; }
    }
    /// <summary>
    /// 获取当前应用程序对象
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get { return this.Context.ApplicationInstance as ASP.global_asax; }
    }
    /// <summary>
    /// 页面响应设置
    /// </summary>
    private void PageClearCache()
    {
        // Dating the response a second in the past and turning caching off makes the browser fetch
        // the list again after each change.
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddSeconds(-1);//设置过期时间为上一秒
        Response.Expires = 0;//缓存过期时间为0
        Response.CacheControl = "no-cache";//启用客户端缓存时，总是进行比较过期数据的校验，，从而决定是否使用缓存的数据
        Response.AddHeader("Pragme", "No-Cache");//控制客户端不能缓存本地内容
    }
    /// <summary>
    /// 绑定权限范围列表
    /// </summary>
    private void BindData()
    {
        string errText = "";
        // Reloaded from the query string on each request, so the query string, not the posted
        // hidden field, decides the user.
        UserId.Value = Request.QueryString["ETypeId"];
        if (string.IsNullOrEmpty(UserId.Value.Trim()))
        {
            Response.Write("<script>alert('请选择一个用户！');window.location.href='OperatorConfig.aspx';</script>");
            return;
        }
        // Decoding first means a name that arrives already HTML-encoded is not encoded twice in
        // the label.
        Label1.Text = "【" + HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(Request.QueryString["FullName"].ToString())) + "】 所拥有的权限范围";
        FullName.Value = Request.QueryString["FullName"];
        Type.Value = "K";
        int flag = 0;//客商
        // The second radio item switches to warehouses; on a postback this reflects the newly
        // posted choice.
        if (RBList.Items[1].Selected)
        {
            Type.Value = "S";
            flag = 3;//仓库
        }
        DataTable dt = LimConfig.QueryUserRange(App.GetConStr(), AccountTtype.KA, UserId.Value.ToString(),flag, ref errText);
        // Adds a numbering column to the table before it is bound.
        MobileTable.AddNo(dt);
        GVLimArrange.DataSource = dt;
        GVLimArrange.DataBind();
    }

    protected void Page_Load(object sender, EventArgs e)
    {

        this.PageClearCache();
        this.BindData();
    }

    protected void Close_Click(object sender, EventArgs e)
    {
        Common.Redirect("OperatorConfig.aspx");
    }

    protected void GVLimArrange_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        // The range id comes from the row's third cell, so it depends on the grid's column order.
        string typeid = GVLimArrange.Rows[e.RowIndex].Cells[2].Text;
        // Uses the stored Type instead of the radio list to pick the flag.
        int flag = Type.Value.ToString()=="S"?3:0;
        if (LimConfig.DelUserRange(App.GetConStr(), AccountTtype.KA,UserId.Value.ToString(),flag, typeid))
        {
            string url = string.Format("LimArrange.aspx?FullName={0}&ETypeId={1}&Type={2}",
                Server.UrlEncode(FullName.Value),
                Server.UrlEncode(UserId.Value),
                Server.UrlEncode(Type.Value));
            Common.MessageBox("用户删除权限成功！");
            this.BindData();
        }
    }

    #region 刷新Gridview
    /// <summary>
    /// 刷新Gridview
    /// </summary>
    protected void RefreshGV()
    {
        string errText = "";
        // Like BindData, but uses the stored user and Type without reading the query string.
        int flag = Type.Value.ToString() == "S" ? 3:0;
        DataTable dt = LimConfig.QueryUserRange(App.GetConStr(), AccountTtype.KA, UserId.Value.ToString(),flag, ref errText);
        MobileTable.AddNo(dt);
        GVLimArrange.DataSource = dt;
        GVLimArrange.DataBind();
    }
    #endregion

    protected void ButtonAddList_Click(object sender, EventArgs e)
    {
        int flag = 0;//客商
        string Stype = "客户";
        if (RBList.Items[1].Selected)
        {
            Stype = "仓库";
            flag = 3;//仓库
        }
        // Inserts the fixed range id "00000", which the success message reports as all customers
        // or all warehouses.
        if (LimConfig.InsertUserRange(App.GetConStr(), AccountTtype.KA, this.UserId.Value.ToString(),flag, "00000"))
        {
            string url = string.Format("LimArrange.aspx?FullName={0}&ETypeId={1}&Type={2}",
                Server.UrlEncode(FullName.Value),
                Server.UrlEncode(UserId.Value),
                Server.UrlEncode(Type.Value));
            string message=string.Format("添加所有{0}权限成功！",Stype);
            Common.MessageBox(message);
            this.BindData();
        }
    }

    protected void RBList_SelectedIndexChanged(object sender, EventArgs e)
    {
        string errText = "";
        DataTable dt=null;
        // If neither case matches, dt stays null and is handed to AddNo and the grid as is.
        switch(RBList.SelectedIndex)
        {
            case 0:
                ButtonAddList.Text = "拥有所有【客户】权限范围";
                Type.Value = "K";
                dt = LimConfig.QueryUserRange(App.GetConStr(), AccountTtype.KA, UserId.Value.ToString(),0, ref errText);
                break;
            case 1:
                ButtonAddList.Text = "拥有所有【仓库】权限范围";
                Type.Value = "S";
                dt = LimConfig.QueryUserRange(App.GetConStr(), AccountTtype.KA, UserId.Value.ToString(), 3, ref errText);
                break;
        }
        MobileTable.AddNo(dt);
        GVLimArrange.DataSource = dt;
        GVLimArrange.DataBind();
    }
}
