using System.Data.SqlClient;

namespace MobileClassLibrary
{
    /// <summary>
    /// 查询基本资料单据类型
    /// </summary>
    public enum BaseType
    {
        /// <summary>往来单位</summary>
        Btype = 0,
        /// <summary>供应商</summary>
        Supplier = 1,
        /// <summary>员工</summary>
        Employee = 2,
        /// <summary>仓库</summary>
        Stock = 3,
        /// <summary>商品</summary>
        Ptype = 4,
        /// <summary>操作员</summary>
        Operator = 5,
        /// <summary>导购</summary>
        SelE = 6
    }


}
