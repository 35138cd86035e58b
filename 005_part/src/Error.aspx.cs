/*
 * Shows a session-timeout notice and sends the user back to Default.aspx.
 */
using System;

public partial class Error : System.Web.UI.MobileControls.MobilePage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        MobileClassLibrary.Common.ShowAndRedirect("由于网络延长或者操作错误，引起会话超时,请重新登陆", "Default.aspx");
    }
}
