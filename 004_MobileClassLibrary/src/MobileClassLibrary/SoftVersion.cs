namespace MobileClassLibrary
{
    /// <summary>
    /// 软件版本
    /// </summary>
    public enum SoftVersion
    {
        /// <summary>
        /// Names identify the product versions supported; keep order if values are stored as
        /// numbers.
        /// </summary>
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
        // Other names the pages use for the versions above.
        Version41 = V3_41, Standard = V3_41, V3_Super_FZ = V3_41, Std = V3_41, 简易型 = V3_41, V5 = V3_41,
        V3 = V3_60, Pro = V3_60, V6 = V3_60,
        MICSOFT = hh2005,
        // Versions the login never sets (Product.Version maps none to them).
        V15 = 11,
        hh20 = 12
    }

    /// <summary>
    /// 系统帐套
    /// </summary>
    public enum AccountTtype
    {
        /// <summary>
        /// Account set families the mobile front end can connect to.
        /// </summary>
        V3,
        HHuang,
        QFBJ,
        CMSQ,
        // Other names the pages use for the families above.
        LIGHT = V3, admin = V3, Normal = V3,
        FULL = HHuang, v3 = HHuang,
        QUASI = QFBJ, LANLERO = QFBJ,
        COMMON = CMSQ, RENMETRA = CMSQ,
        // Editions the login never sets (Product.GetSoftType maps none to them).
        A = 4, B, AccountType_Normal, Common, Cost, ElectronicAccount, KA, PosOrder, Seller,
        WholesailAccountTtype, account, agent, v4, 微商版, \u7275\u725b\u661f
    }
}
