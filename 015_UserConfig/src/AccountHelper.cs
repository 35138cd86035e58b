using System.Data;
using BLL;

namespace UserConfig
{
    /// <summary>
    /// 服务器上的账套数据库列表（列 order、FullName、dbname、vertion；不支持的库标为 Deleted）
    /// </summary>
    /// <remarks>
    /// 列表取自网站自己的代码（Mobile.dll 中的 BLL，与本程序同在网站的 bin/ 中），经 DbHelperSQL.ServerConnectionString 读取，
    /// 该值由 ConfigurationHelper.ConnectionString 设置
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
