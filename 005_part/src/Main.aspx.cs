/*
 * This is the start page after login. Visitors without a CurUser session entry go back to
 * Default.aspx. On the first load the page fills its captions and builds one link for each menu
 * row returned for the logged-in user's TypeId. The cancel command ends the session and returns to
 * the login page.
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

public partial class Main : System.Web.UI.MobileControls.MobilePage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["CurUser"] == null)
        {
            MobileClassLibrary.Common.Redirect("Default.aspx");
            return;
        }

        if (!IsPostBack)
        {
            MainCaption.Text = ProductVersion.MainCaption;
            FormConfig.Title = ProductVersion.Caption;

            LoadProductMenu();
        }
    }
    /// <summary>
    /// 加载产品菜单
    /// </summary>
    private void LoadProductMenu()
    {
        string etypeId = App.LoginUser.TypeId.Trim();
        DataTable dt = WebMenu.GetMenuByEtypeID(etypeId);
        // Clearing the panel first keeps a rebuild from adding the same links twice.
        PanelMenu.Controls.Clear();
        foreach (DataRow row in dt.Rows)
        {
            Link link = new Link();
            link.Text = row["WebName"].ToString().Trim();

            string url = row["WebUrl"].ToString().Trim();
            // Appends webid with the right separator. "Sale.aspx" with WebID 3 becomes
            // "Sale.aspx?webid=3", while "Sale.aspx?t=1" becomes "Sale.aspx?t=1&webid=3".
            if (url.IndexOf('?') != -1)
            {
                url = url + "&webid=" + row["WebID"].ToString().Trim();
            }
            else
            {
                url = url + "?webid=" + row["WebID"].ToString().Trim();
            }

            link.NavigateUrl = url;
            PanelMenu.Controls.Add(link);
        }
    }
    protected void CommandCancel_Click(object sender, EventArgs e)
    {
        // Clear empties the entries at once, so nothing can be read from them for the rest of this
        // request, before Abandon ends the session.
        Session.Clear();
        Session.Abandon();//取消当前会话。
        MobileClassLibrary.Common.Redirect("Default.aspx");
    }
}
