/*
 * Supplies display strings: Version reads the mobileversion setting through UserConfig, and
 * MainCaption adds a user-count suffix to the fixed caption.
 */
using System;


public class ProductVersion
{

    private const string RELEASEDATE = "2011-04-15 19:25:20";

    private const string CAPTION = "管家婆手机版v3.0";
    
    public ProductVersion()
    {
       
    }

    public static string Version
    {
        get { return UserConfig.MobileVersion; }
    }
    public static string Caption
    {
        get
        {
            return CAPTION;
        }
    }

    public static string MainCaption
    {
        get { return CAPTION + GetAccounInfo(); }
    }
    public static string ReleaseDate
    {
        get { return RELEASEDATE; }
    }

    /// <summary>
    /// 得到账套信息(未注册用户，XX用户)
    /// </summary>
    /// <returns></returns>
    private static string GetAccounInfo()
    {
        // Without server user info, the suffix marks the copy as unregistered; otherwise it shows
        // UseCount, so 5 becomes （5用户）.
        if (ServiceHelper.ServerUserInfo == null)
        {
            return "（未注册用户）";
        }
        return string.Format("（{0}用户）", ServiceHelper.ServerUserInfo.UseCount.ToString());
    }

    
}
