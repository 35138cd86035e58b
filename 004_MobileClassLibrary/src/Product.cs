/*
 * Maps between configuration strings and product enums. Version turns a version key into
 * SoftVersion, GetSoftType turns the configured soft type into AccountTtype, and the private
 * helpers derive a short code and a first order date from the logged-in account type. Each call
 * builds its lookup table anew.
 */
using System;
using MobileClassLibrary;
 
 
 
 
 
 

public class Product
{
    public Product()
    {
    }
    public static string SoftTypeToString
    {
        get { return GetSoftTypeToString(); }
    }
    public static AccountTtype SoftType
    {
        get { return GetSoftType(); }
    }
    public static string FirstOrderDate
    {
        get { return GetOrderDate(); }
    }
   
 
    //软件版本
    public static SoftVersion Version(string versionKey)
    {
        System.Collections.Hashtable ht = new System.Collections.Hashtable();
        ht.Add("hh2005", SoftVersion.hh2005);
        ht.Add("hh366_81", SoftVersion.hh366_81);
        ht.Add("hhⅡ_81", SoftVersion.hhII_81);
        ht.Add("v3_41", SoftVersion.V3_41);
        ht.Add("v3_60", SoftVersion.V3_60);
        // Both cm_v8.8 and cm_v9.5 map to SoftVersion.cmsq.
        ht.Add("cm_v8.8", SoftVersion.cmsq);
        ht.Add("cm_v9.5", SoftVersion.cmsq);
        ht.Add("qfbj", SoftVersion.qfbj);
        // Keys are matched case-sensitively; an unknown key gives null from the Hashtable, and
        // unboxing null to the enum throws NullReferenceException.
        return (SoftVersion)(ht[versionKey]);
    }
    //软件类型
    public static AccountTtype GetSoftType()
    {
        // The config value is lowercased and trimmed first, so " V3 " matches "v3".
        string at = UserConfig.SoftType.ToLower().Trim();
        System.Collections.Hashtable ht = new System.Collections.Hashtable();
        ht.Add("v3", AccountTtype.V3);
        ht.Add("qfbj", AccountTtype.QFBJ);
        ht.Add("cmsq", AccountTtype.CMSQ);
        ht.Add("hhuang", AccountTtype.HHuang);
        return (AccountTtype)(ht[at]);
    }
    //分销产品类型
    private static string GetSoftTypeToString()
    {
        AccountTtype at = App.LoginAccountTtype;
        System.Collections.Hashtable ht = new System.Collections.Hashtable();
        ht.Add(AccountTtype.V3, "V3");
        ht.Add(AccountTtype.QFBJ, "QFBJ");
        ht.Add(AccountTtype.CMSQ, "CMSQ");
        ht.Add(AccountTtype.HHuang, "HH");
        // HHuang is shown as "HH"; the other three use their own names.
        return ht[at].ToString();
 
    }
    private static string GetOrderDate()
    {
        // Today's date as yyyy-MM-dd is kept for account types other than V3 and HHuang.
        string date = DateTime.Now.ToString("yyyy-MM-dd");
        if (App.LoginAccountTtype == AccountTtype.V3)
        {
            date = BLL.BLL_ProductV3.getZtStartDate();
        }
        else if (App.LoginAccountTtype == AccountTtype.HHuang)
        {
           date = BLL.BLL_ProductHH.getZtStartDate(); 
        }
        return date;
    }

    /// <summary>
    /// Maps display names to type keys; the keys lowercased match GetSoftType's table, e.g.
    /// "HHuang" gives "hhuang".
    /// </summary>
    public static System.Collections.Hashtable List()
    {
        System.Collections.Hashtable _ht = new System.Collections.Hashtable();
        _ht.Add("分销V3", "V3");
        _ht.Add("辉煌系列", "HHuang");
        return _ht;

    }
}
