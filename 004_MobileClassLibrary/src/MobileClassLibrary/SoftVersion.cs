/*
 * Declares the software versions and account types, with page aliases that reuse the value of a
 * base member, plus members that login never sets. The SoftVersion members without an explicit
 * value take 0 to 10 by position, so V15 and hh20 are given 11 and 12. In AccountTtype, A starts
 * at 4 and each member after it counts upward.
 */
namespace MobileClassLibrary
{
    /// <summary>
    /// 软件版本
    /// </summary>
    public enum SoftVersion
    {
        V3_41,
        V3_50,
        V3_60,
        hh2005,
        hh366_71,
        hh366_81,
        hh2008,
        hhII,
        hhII_81,
        qfbj,
        cmsq,
        // 页面对以上版本使用的其他名称
        Version41 = V3_41, Standard = V3_41, V3_Super_FZ = V3_41, Std = V3_41, 简易型 = V3_41, V5 = V3_41,
        V3 = V3_60, Pro = V3_60, V6 = V3_60,
        MICSOFT = hh2005,
        // 登录时不会设置的版本（Product.Version 不会返回）
        V15 = 11,
        hh20 = 12
    }

    /// <summary>
    /// 系统帐套
    /// </summary>
    public enum AccountTtype
    {
        V3,
        HHuang,
        QFBJ,
        CMSQ,
        // 页面对以上账套类型使用的其他名称
        LIGHT = V3, admin = V3, Normal = V3,
        FULL = HHuang, v3 = HHuang,
        QUASI = QFBJ, LANLERO = QFBJ,
        COMMON = CMSQ, RENMETRA = CMSQ,
        // 登录时不会设置的类型（Product.GetSoftType 不会返回）
        A = 4, B, AccountType_Normal, Common, Cost, ElectronicAccount, KA, PosOrder, Seller,
        WholesailAccountTtype, account, agent, v4, 微商版, \u7275\u725b\u661f
    }
}
