using System.Data.SqlClient;

namespace MobileClassLibrary
{
    /// <summary>
    /// 可配置列数据类型
    /// </summary>
    public enum DataType
    {
        /// <summary>单价</summary>
        Price = 0,
        /// <summary>数量</summary>
        Qty = 1,
        /// <summary>金额</summary>
        Total = 2,
        /// <summary>折扣</summary>
        Discount = 3,
        /// <summary>商品</summary>
        Ptype = 4
    }


}
