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
        // Other names the pages use. A name for the same kind of record shares its value, because
        // BaseConvert.GetBase and the Mb_SelBaseInfo procedure pick the record kind by value and name.
        BType = Btype, B = Btype, 往来单位 = Btype, 单位 = Btype, 收银机类 = Btype,
        供应商类 = Supplier,
        EType = Employee, Etype = Employee, E = Employee, ETYPE = Employee, 职员 = Employee, 员工 = Employee, 会员类 = Employee,
        KType = Stock, Ktype = Stock, K = Stock, STOCK = Stock, StockInfo = Stock, 仓库 = Stock, 库类 = Stock,
        PType = Ptype, P = Ptype, Product = Ptype, 商品 = Ptype, 物流类 = Ptype,
        // Labels with no record kind of their own; each differs from every other label of its switch.
        YWY = 7,
        BTypeRePlace = 8,
        Center = 9,
        Class1 = 10,
        ArrBillPiID = 11,
        BillPi = 12
    }


}
