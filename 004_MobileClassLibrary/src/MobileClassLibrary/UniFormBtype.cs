using System.Data.SqlClient;

namespace MobileClassLibrary
{
    /// <summary>
    /// 往来统计
    /// </summary>
    public enum UniFormBtype
    {
        /// <summary>业务统计</summary>
        UniForm = 3,
        /// <summary>供应商</summary>
        Supplier = 2,
        /// <summary>客户</summary>
        Btype = 1,
        /// <summary>客户和供应商</summary>
        Both = 0
    }

}
