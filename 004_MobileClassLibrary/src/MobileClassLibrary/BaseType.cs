/*
 * Enumerates the basic-data types that can be queried. The aliases share the value of their
 * canonical member, so pages can name one type in several ways, while YWY through BillPi each keep
 * a distinct value.
 */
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
        SelE = 6,
        // 页面使用的其他名称；同类资料的名称取同一值，BaseConvert.GetBase 和 Mb_SelBaseInfo 按值和名称区分资料类型
        BType = Btype, B = Btype, 往来单位 = Btype, 单位 = Btype, 收银机类 = Btype,
        /// <summary>
        /// Supplier has only this one alias. The labels below take values 7 to 12, so none collides
        /// with 0 to 6.
        /// </summary>
        供应商类 = Supplier,
        EType = Employee, Etype = Employee, E = Employee, ETYPE = Employee, 职员 = Employee, 员工 = Employee, 会员类 = Employee,
        KType = Stock, Ktype = Stock, K = Stock, STOCK = Stock, StockInfo = Stock, 仓库 = Stock, 库类 = Stock,
        PType = Ptype, P = Ptype, Product = Ptype, 商品 = Ptype, 物流类 = Ptype,
        // 无对应资料类型的标签，各自取值，与同一 switch 中的其他标签不重复
        YWY = 7,
        BTypeRePlace = 8,
        Center = 9,
        Class1 = 10,
        ArrBillPiID = 11,
        BillPi = 12
    }


}
