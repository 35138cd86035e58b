/*
 * Lets a user top up their account with a recharge-card password. On the first load the account is
 * queried with the card number and password from UserConfig and shown. The recharge command
 * validates the two fields and calls the service. On success it queries again, so the shown count,
 * remaining days and end date reflect the new balance. Users flagged by ServiceHelper.IsOldUser
 * are told they cannot recharge and are redirected.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using System.Web.Services;
using RegService;
using ProductCommon;
using AppCodeCommon;

public partial class Recharge : System.Web.UI.MobileControls.MobilePage
{
    #region 事件
    protected void Page_Load(object sender, EventArgs e)
    {
        if (ServiceHelper.IsOldUser)
        {
            MobileClassLibrary.Common.MessageBox("第一代手机版用户，是不能充值的！");
            MobileClassLibrary.Common.Redirect("Default.aspx");
        }
        if (!IsPostBack)
        {
            GetAccountInfo();
        }
    }
    #endregion
    #region 业务方法
    private void GetAccountInfo()
    {
        UserInfo pageInfo = ServiceHelper.QueryUserInfo(UserConfig.CardNo, UserConfig.CardPwd);
        SetPage(pageInfo);
    }
    protected void CommandRecharge_Click(object sender, EventArgs e)
    {
        if (!IsValidFields())
        {
            return;
        }
        // The reply is a '|'-separated string whose first part is "true" on success. Otherwise the
        // second part is the reason shown to the user.
        string rtn = ServiceHelper.Recharge(registerId.Text, rechargePwd.Text);
        string[] rtns = rtn.Split('|');

        if ("true".Equals(rtns[0]))
        {
            MobileClassLibrary.Common.MessageBox("充值成功！");
            GetAccountInfo();
        }
        else
        {
            MobileClassLibrary.Common.MessageBox(string.Format("{0}——充值失败！", rtns[1]));
        }
    }
    private bool IsValidFields()
    {
        try
        {
            // The first empty field throws, and its message is shown instead of calling the
            // service.
            PageChecker.CheckEmptyField(registerId, "您还未注册，无法充值！信息");
            PageChecker.CheckEmptyField(rechargePwd, "请输入充值卡密码！");
        }
        catch (Exception ex)
        {
            MobileClassLibrary.Common.MessageBox(ex.Message);
            return false;
        }
        return true;
    }
    #endregion

    protected void CommandCancel_Click(object sender, EventArgs e)
    {
        MobileClassLibrary.Common.Redirect("Default.aspx");
    }


    private void SetPage(UserInfo pageInfo)
    {
        // A null result blanks all four fields rather than failing.
        registerId.Text = pageInfo != null ? pageInfo.UserName : "";
        userCount.Text = pageInfo != null ? pageInfo.UseCount.ToString() : "";
        remnantDay.Text = pageInfo != null ? pageInfo.RemnantDay.ToString() : "";
        endDate.Text = pageInfo != null ? pageInfo.EndDate.ToString("yyyy-MM-dd") : "";
    }
}
