using System.Data;
using BLL;

namespace UserConfig
{
    /// <summary>
    /// 服务器上的账套数据库列表（列 order、FullName、dbname、vertion；不支持的库标为 Deleted）
    /// </summary>
    /// <remarks>
    /// The lists are the site's own (BLL in Mobile.dll, beside this program in the site's bin/); they read through
    /// DbHelperSQL.ServerConnectionString, which ConfigurationHelper.ConnectionString sets.
    /// </remarks>
    public static class AccountHelper
    {
        /// <summary>
        /// 辉煌版账套
        /// </summary>
        public static DataTable GetHHDBList()
        {
            return BLL_ProductHH.GetHHDBList();
        }

        /// <summary>
        /// V3 账套
        /// </summary>
        public static DataTable GetV3DBList()
        {
            return BLL_ProductV3.GetV3DBList();
        }
    }
}
