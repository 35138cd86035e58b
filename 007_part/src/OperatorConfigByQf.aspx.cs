/*
 * A mobile page whose load handler and command handlers all have empty bodies, so they take no
 * action. Apart from those handlers, it only exposes the request's profile and application object
 * through typed properties.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using MobileClassLibrary;
public partial class MobileWeb_Config_OperatorConfigByQf : System.Web.UI.MobileControls.MobilePage
{
    /// <summary>
    /// 获取当前登录人对象
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        // The "as" cast returns null when the profile is not a DefaultProfile, instead of
        // throwing.
        get { return this.Context.Profile as System.Web.Profile.DefaultProfile; }
    }
    /// <summary>
    /// 获取当前应用程序对象
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        // The same null-on-mismatch cast, applied to the application instance.
        get { return this.Context.ApplicationInstance as ASP.global_asax; }
    }
    
    protected void Page_Load(object sender, EventArgs e)
    {

    }
    
     protected void CommandAdd_Click(object sender, EventArgs e)
    {

    }

    protected void CommandModifyPwd_Click(object sender, EventArgs e)
    {

    }

    protected void CommandBack_Click(object sender, EventArgs e)
     {

     }
    protected void CommandQuery_Click(object sender, EventArgs e)
     {

     }
}
