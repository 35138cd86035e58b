using System.Data.SqlClient;

namespace MobileClassLibrary
{
    /// <summary>
    /// 单据类型枚举
    /// </summary>
    public enum BillType
    {
        /// <summary>销售单</summary>
        SaleBill = 0,
        /// <summary>销售订货单</summary>
        SaleOrderBill = 1
    }

}
