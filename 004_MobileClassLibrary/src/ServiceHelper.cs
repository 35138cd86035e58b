/*
 * Talks to the remote registration web service through a proxy kept in the ASP.NET session.
 * ServerUserInfo fetches the member's server record once per session using the card number, card
 * password and hardware ID, and caches it. IsOldUser, IsNewUser and GetUserType are derived from
 * that cached record. The other methods pass calls straight to the service.
 */
using System;
using System.Web;
using RegService;

/// <summary>
/// ServiceHelper 的摘要说明
/// </summary>
public class ServiceHelper
{
    const string OLDUSER = "0";
    const string NEWUSER = "1";

    public static bool IsOldUser
    {
        get
        {
            return ServerUserInfo != null && ServerUserInfo.UserType == OLDUSER;
        }
    }

    public static bool IsNewUser
    {
        get
        {
            return ServerUserInfo != null && ServerUserInfo.UserType == NEWUSER;
        }
    }
    public ServiceHelper()
    {
    }


    /// <summary>
    /// The proxy is created on first use in a session and stored under "service", so later calls in
    /// that session reuse it.
    /// </summary>
    static RegService.Service SHelper
    {
        get
        {
            if (HttpContext.Current.Session["service"] == null)
            {
                RegService.Service sv = new RegService.Service();
                sv.Url = "http://mobile.example/Service.asmx";
                HttpContext.Current.Session["service"] = sv;
            }
            return (RegService.Service)HttpContext.Current.Session["service"];
        }
    }

    /// <summary>
    /// 会员在服务器的信息，可以为空
    /// </summary>
    public static RegService.UserInfo ServerUserInfo
    {
        get
        {
            // Without both a card number and a card password, the service is not called and null
            // is returned.
            if (string.IsNullOrEmpty(UserConfig.CardNo) || string.IsNullOrEmpty(UserConfig.CardPwd))
                return null;
            // Only a non-null reply stays cached; if the service returns null, the next read asks
            // the service again.
            if (HttpContext.Current.Session["SUserInfo"] == null)
                HttpContext.Current.Session["SUserInfo"] = SHelper.GetUserInfo(UserConfig.CardNo, UserConfig.CardPwd, new MobileClassLibrary.HardIdHelper().GetHardId());
            return (RegService.UserInfo)HttpContext.Current.Session["SUserInfo"];
        }
    }




    /// <summary>
    /// 获取用户类型
    /// </summary>
    /// <returns></returns>
    public static MobileClassLibrary.UserType GetUserType()
    {
        // No server record gives trial and UserType "0" gives old. Any other UserType, including
        // "1", gives normal.
        if (ServerUserInfo == null)
            return MobileClassLibrary.UserType.trial;
        if (ServerUserInfo.UserType == OLDUSER)
            return MobileClassLibrary.UserType.old;
        else
            return MobileClassLibrary.UserType.normal;
    }

    public static string NewRegister(UserInfo userInfo)
    {


        return SHelper.NewRegister(userInfo);
    }




    public static UserInfo QueryUserInfo(string userName, string userPwd)
    {
        return SHelper.GetUserInfo(userName, userPwd);
    }

    /// <summary>
    /// 充值
    /// </summary>
    /// <param name="username"></param>
    /// <param name="cardpwd"></param>
    /// <returns></returns>
    public static string Recharge(string username, string cardpwd)
    {
        return SHelper.Recharge(username, cardpwd);
    }




    public static DateTime GetServerDate()
    {
        return SHelper.GetNowDate();
    }



}
