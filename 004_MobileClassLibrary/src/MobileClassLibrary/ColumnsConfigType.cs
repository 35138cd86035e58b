using System.Data.SqlClient;

namespace MobileClassLibrary
{
    /// <summary>
    /// “可配置列”单据类型
    /// </summary>
    public enum ColumnsConfigType
    {
        /// <summary>订单信息</summary>
        SaleOrderBill = 0,
        /// <summary>销售信息</summary>
        SaleBill = 1,
        /// <summary>销售统计信息</summary>
        StockStatus = 2
    }


}
