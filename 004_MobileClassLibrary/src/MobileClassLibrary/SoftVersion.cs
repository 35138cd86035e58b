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
        cmsq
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
        CMSQ
    }
}
