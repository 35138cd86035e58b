/*
 * Builds a BaseRecharge for the logged-in user from the registration web service. BasicUser
 * supplies the stored login name, password and PcNo; QueryUserInfo receives these, and its reply
 * is copied field by field, together with the current login account type and this machine's
 * hardware id.
 */
using Model;
using MobileClassLibrary;
using ProductCommon;

public class CommonWay
{
    /// <summary>
    /// 获取充值信息
    /// </summary>
    /// <returns></returns>
    public static BaseRecharge GetRechargeInfo()
    {
        RegService.Service service = new RegService.Service();
        BaseRecharge baseInfo = new BaseRecharge();
        RegService.UserInfo loginUserInfo = new RegService.UserInfo();
        BasicUser bu = new BasicUser();
        loginUserInfo = bu.GetUserInfo();
        RegService.UserInfo userInfo = service.QueryUserInfo(loginUserInfo.UserName, loginUserInfo.UserPwd, loginUserInfo.PcNo);
        // When the service finds no user, the method returns an empty BaseRecharge with no fields
        // set, not null.
        if (userInfo == null)
        {
            return baseInfo;
        }
        baseInfo.TelNumber = userInfo.Tel;
        baseInfo.SoftName = App.LoginAccountTtype.ToString();
        baseInfo.DogNum = userInfo.DogNo;
        baseInfo.Address = userInfo.Address;
        baseInfo.AreaName = userInfo.AreaName;
        baseInfo.CompanyName = userInfo.CompanyName;
        baseInfo.Emails = userInfo.Email;
        baseInfo.LinkMan = userInfo.Linkman;
        baseInfo.RegistDate = userInfo.RegisterDate.ToString();
        baseInfo.RemainDay = userInfo.RemnantDay.ToString();
        baseInfo.UserCount = userInfo.UseCount.ToString();
        baseInfo.EndDate = userInfo.EndDate.ToString();
        baseInfo.PcNum = new HardIdHelper().GetHardId();
        baseInfo.RegistNum = userInfo.UserName;
        return baseInfo;
    }
}
