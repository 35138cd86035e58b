/*
 * Shows the product caption, version and release date from ProductVersion on every load. The exit
 * command returns to Main.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;

public partial class MobileVersion : System.Web.UI.MobileControls.MobilePage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        lblCaption.Text = ProductVersion.MainCaption;
        lblVersion.Text = "版本号: " + ProductVersion.Version;
        lblVersionDate.Text = "发布日期: " + ProductVersion.ReleaseDate;
    }
    protected void CommandExit_Click(object sender, EventArgs e)
    {
        MobileClassLibrary.Common.Redirect("Main.aspx");
    }
}
