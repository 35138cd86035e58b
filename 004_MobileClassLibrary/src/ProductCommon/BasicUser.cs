/*
 * Decides whether the current user may keep using the product, based on the user type from
 * ServiceHelper. Trial users are checked against remaining days and a used-count figure from a
 * limit row fetched through MB_InsertDate. Normal users are checked against RemnantDay from the
 * server user info, and old users get olduser at once. When access has run out, Session
 * "UserState" is set to "Stop". The stored card, password, dog and hardware values are read and
 * written through UserConfig.
 */
using System;

namespace ProductCommon
{
    public class BasicUser
    {
        /// <summary>
        /// Trial threshold used for both remaining days and remaining bill count: falling below 10
        /// in either one gives a warning result instead of trialable.
        /// </summary>
        private const int aworkNum = 10;
        public BasicUser()
        {

        }

        /// <summary>
        /// 未注册
        /// </summary>
        public void UnRegist()
        {
            // All five keys are saved as empty strings. This is the only method here that writes
            // "usernum".
            System.Collections.Hashtable userinfo = new System.Collections.Hashtable();
            userinfo.Add("cardnum", ""); ;  //卡号
            userinfo.Add("cardpwd", "");   //密钥
            userinfo.Add("usernum", "");
            userinfo.Add("dognum", "");
            userinfo.Add("hardwarekey", "");
            UserConfig.Save(userinfo);
        }

        /// <summary>
        /// 每次页面加载时判断用户类型和有效期
        /// </summary>
        public MobileClassLibrary.MsgType EverydayValidate(int remindday, int billcount, ref int getremindday)
        {
            // Any user type other than the three handled falls to the default case and yields
            // MsgType.error.
            MobileClassLibrary.UserType ut = ServiceHelper.GetUserType();
            switch (ut)
            {
                case MobileClassLibrary.UserType.trial: //试用
                    return TrialValidate(billcount, ref getremindday);
                case MobileClassLibrary.UserType.old: //老用户
                    return MobileClassLibrary.MsgType.olduser;
                case MobileClassLibrary.UserType.normal: //正式
                    return ProcessNormal(remindday, ref getremindday);
                default:
                    break;
            }
            return MobileClassLibrary.MsgType.error;
        }

        /// <summary>
        /// 处理普通用户政策
        /// </summary>
        private MobileClassLibrary.MsgType ProcessNormal(int RemindDay, ref int getremindday)
        {
            // Example with RemindDay 7: remday 0 gives formaldaypass and stops the session; remday
            // 5 gives formaldayless with getremindday 5; remday 20 gives formalable.
            int remday = ServiceHelper.ServerUserInfo.RemnantDay;
            if (remday <= 0)
            {
                //不给用
                System.Web.HttpContext.Current.Session["UserState"] = "Stop";
                return MobileClassLibrary.MsgType.formaldaypass;
            }
            if (remday <= RemindDay && RemindDay > 0)
            {
                // getremindday is assigned only in this branch. On other results the caller's
                // value is left unchanged.
                getremindday = remday;
                return MobileClassLibrary.MsgType.formaldayless;
            }
            if (remday > RemindDay)
            {
                return MobileClassLibrary.MsgType.formalable;
            }
            return MobileClassLibrary.MsgType.error;
        }

        /// <summary>
        /// 是否是试用版
        /// </summary>
        public bool IsTrial()
        {
            return ServiceHelper.GetUserType() == MobileClassLibrary.UserType.trial;
        }

        /// <summary>
        /// 是否是老用户
        /// </summary>
        public bool IsOld()
        {
            return ServiceHelper.GetUserType() == MobileClassLibrary.UserType.old;
        }

        /// <summary>
        /// 是否是正版
        /// </summary>
        public bool IsNormal()
        {
            return ServiceHelper.GetUserType() == MobileClassLibrary.UserType.normal;
        }

        private string GetCardNum()
        {
            return UserConfig.CardNo;
        }

        /// <summary>
        /// Maps CardNo to UserName and HardWarekey to PcNo. SaveUserInfo writes the same four
        /// fields back under the matching keys.
        /// </summary>
        public RegService.UserInfo GetUserInfo()
        {
            RegService.UserInfo userInfo = new RegService.UserInfo();
            userInfo.UserName = UserConfig.CardNo;
            userInfo.UserPwd = UserConfig.CardPwd;
            userInfo.DogNo = UserConfig.DogNo;
            userInfo.PcNo = UserConfig.HardWarekey;
            return userInfo;
        }

        public void SaveUserInfo(RegService.UserInfo userInfo)
        {
            System.Collections.Hashtable userinfo = new System.Collections.Hashtable();
            userinfo.Add("cardnum", userInfo.UserName); ;  //卡号
            userinfo.Add("cardpwd", userInfo.UserPwd);
            userinfo.Add("dognum", userInfo.DogNo);
            userinfo.Add("hardwarekey", userInfo.PcNo);
            UserConfig.Save(userinfo);
        }

        /// <summary>
        /// 试用版验证
        /// </summary>
        private MobileClassLibrary.MsgType TrialValidate(int billcount, ref int getremindday)
        {
            #region 试用用户验证
            System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
            list = GetTarilInfo();
            MobileClassLibrary.MsgType m = MobileClassLibrary.MsgType.trialable;
            // Index 0 is the remaining days, already clamped to zero or more. Index 1 is the
            // rounding value read from the limit row.
            int remindday = list[0];
            int rounding = list[1];
            // Day expiry is checked before the count limit, so an expired trial reports
            // trialdaypass even if the count is also used up.
            if (remindday <= 0)
            {
                m = MobileClassLibrary.MsgType.trialdaypass;
                System.Web.HttpContext.Current.Session["UserState"] = "Stop";

            }
            else if (rounding >= billcount)
            {
                m = MobileClassLibrary.MsgType.trialnumpass;
                System.Web.HttpContext.Current.Session["UserState"] = "Stop";
            }
            //如果两个里面还剩10的都有，那么就可以用
            else if (billcount - rounding >= aworkNum && remindday >= aworkNum)
            {
                m = MobileClassLibrary.MsgType.trialable;
            }
            //如果次数小于10 那么提示次数不够用了
            //直接提示用户开始购买正式版
            else if (billcount - rounding < aworkNum)
            {
                m = MobileClassLibrary.MsgType.trialnumless;
            }
            //那么说明该按天小于10天提示用户购买正式版
            else if (remindday < aworkNum)
            {
                m = MobileClassLibrary.MsgType.trialdaysless;
                getremindday = remindday;

            }
            return m;
            #endregion
        }

        /// <summary>
        /// 返回试用剩余天数以及计费张数
        /// </summary>
        private static System.Collections.Generic.List<int> GetTarilInfo()
        {
            System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
            DateTime end;
            DateTime begin;
            System.Data.DataRow dr = null;

            // The search starts on the server date, with a 60-day end, 50 bills, limit day 60,
            // rounding 0 and one user. GetLimit returns the row whose enddate and rounding fields
            // are read below.
            SearchDate searchDate = new SearchDate();
            DateTime s = ServiceHelper.GetServerDate();
            searchDate.BeginDate = s.ToString("yyyy-MM-dd");
            searchDate.EndDate = s.AddDays(60).ToString("yyyy-MM-dd");
            searchDate.BillCount = "50";
            searchDate.LimitDay = "60";
            searchDate.Rounding = "0";
            searchDate.UserCount = "1";
            MB_InsertDate searchdate = new MB_InsertDate(searchDate);
            dr = searchdate.GetLimit();
            // The remaining days are counted from the local DateTime.Today, not from the server
            // date s used for the search.
            begin = DateTime.Today;
            end = Convert.ToDateTime(dr["enddate"]);
            int rounding = Convert.ToInt32(dr["rounding"]);
            TimeSpan sp = default(TimeSpan);

            sp = end - begin;


            // TimeSpan.Days drops partial days, and a past end date is clamped to 0. For example,
            // an end date 10 days ahead at midnight gives 10.
            int remindday = sp.Days > 0 ? sp.Days : 0;
            list.Add(remindday);
            list.Add(rounding);
            return list;
        }
    }
}
