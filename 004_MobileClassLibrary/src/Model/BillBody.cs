/*
 * Holds one line of a bill as a plain mutable entity. Each public property reads and writes its
 * own private field, with no validation, no defaults set in code and no values computed from other
 * fields.
 */
namespace Model
{
    /// <summary>
    /// 单据明细
    /// </summary>
    public class BillBody
    {
        #region 实体类

        /// <summary>
        /// 编码
        /// </summary>
        private string _GoodsNumber;
        /// <summary>
        /// GoodsCostPrice is stored as text, while CostPrice below is a decimal; the two are
        /// separate, and setting one does not change the other.
        /// </summary>
        public string GoodsNumber
        {
            set { _GoodsNumber = value; }
            get { return _GoodsNumber; }
        }

        /// <summary>
        /// 库存价格
        /// </summary>
        private string _GoodsCostPrice;
        public string GoodsCostPrice
        {
            set { _GoodsCostPrice = value; }
            get { return _GoodsCostPrice; }
        }

        /// <summary>
        /// 单位
        /// </summary>
        private string unit;
        public string Unit
        {
            set { unit = value; }
            get { return unit; }
        }


        /// <summary>
        /// 单号
        /// </summary>
        private int billNumberID;
        public int BillNumberID
        {
            set { billNumberID = value; }
            get { return billNumberID; }
        }
        /// <summary>
        /// 商品编号
        /// </summary>
        private string chvPTypeID;
        public string ChvPTypeID
        {
            set { chvPTypeID = value; }
            get { return chvPTypeID; }
        }
        /// <summary>
        /// 数量
        /// </summary>
        private decimal qty;
        /// <summary>
        /// Qty, Price and Total are independent fields, and nothing here derives Total. For
        /// example, with Qty 3 and Price 2.5, Total stays 0 until the caller sets it to 7.5.
        /// </summary>
        public decimal Qty
        {
            set { qty = value; }
            get { return qty; }
        }
        /// <summary>
        /// 单价
        /// </summary>
        private decimal price;
        public decimal Price
        {
            set { price = value; }
            get { return price; }
        }
        /// <summary>
        /// 金额
        /// </summary>
        private decimal total;
        public decimal Total
        {
            set { total = value; }
            get { return total; }
        }
        /// <summary>
        /// 批次
        /// </summary>
        private int batchs;
        /// <summary>
        /// Batchs is an int and Batchnumber is a separate string; the class does not link them.
        /// </summary>
        public int Batchs
        {
            set { batchs = value; }
            get { return batchs; }
        }
        /// <summary>
        /// 生产批号
        /// </summary>
        private string batchnumber;
        public string Batchnumber
        {
            set { batchnumber = value; }
            get { return batchnumber; }
        }
        /// <summary>
        /// 说明
        /// </summary>
        private string comment;
        public string Comment
        {
            set { comment = value; }
            get { return comment; }
        }
        /// <summary>
        /// 一般为0 用于作数据校正标志使用
        /// </summary>
        private int flag;
        /// <summary>
        /// Starts at 0, which is the default for an int, because no initializer sets it.
        /// </summary>
        public int Flag
        {
            set { flag = value; }
            get { return flag; }
        }

        /// <summary>
        /// 序号
        /// </summary>
        private int orderID;

        /// <summary>
        /// 默认转1 是否转换单位 1 转 0 不转
        /// </summary>
        private int isUnitTow;
        /// <summary>
        /// Starts at 0, not 1, because no initializer sets it; a caller that needs unit conversion
        /// on must assign 1 itself.
        /// </summary>
        public int IsUnitTow
        {
            set { isUnitTow = value; }
            get { return isUnitTow; }
        }

        /// <summary>
        /// 默认叶辅助数量
        /// </summary>
        private decimal reachQty;
        public decimal ReachQty
        {
            set { reachQty = value; }
            get { return reachQty; }
        }

        /// <summary>
        /// 折扣率
        /// </summary>
        private decimal discount;
        /// <summary>
        /// A plain decimal with no range check; nothing in this class applies it to Price, TaxPrice
        /// or Total.
        /// </summary>
        public decimal Discount
        {
            set { discount = value; }
            get { return discount; }
        }

        /// <summary>
        /// 折扣后的单价
        /// </summary>
        private decimal discountPrice;

        /// <summary>
        /// 默认者不存取数据
        /// </summary>
        private decimal taxPrice;
        public decimal TaxPrice
        {
            set { taxPrice = value; }
            get { return taxPrice; }
        }
        /// <summary>
        /// 默认为基本单位与辅助单位的换算率（以基本单位为主）
        /// </summary>
        private decimal unitRate1;
        /// <summary>
        /// UnitRate1 and UnitRate2 both start at 0, not at any conversion rate, so a product
        /// computed with them before they are set comes out as 0.
        /// </summary>
        public decimal UnitRate1
        {
          set  {     unitRate1 = value; }
          get  { return unitRate1; }
        }

        /// <summary>
        /// 默认为基本单位与辅助单位2的换算率（以基本单位为主）
        /// </summary>
        private decimal unitRate2;
        public decimal UnitRate2
        {
            set { unitRate2 = value; }
            get { return unitRate2; }
        }
        /// <summary>
        /// 默认价格
        /// </summary>
        private decimal taxTotal;
        /// <summary>
        /// TaxTotal, Tax and TaxPrice are independent, and the class enforces no arithmetic between
        /// them.
        /// </summary>
        public decimal TaxTotal
        {
            set { taxTotal = value; }
            get { return taxTotal; }
        }

        /// <summary>
        /// 默认0
        /// </summary>
        private decimal tax;
        public decimal Tax
        {
            set { tax = value; }
            get { return tax; }
        }


        /// <summary>
        /// 成本模式
        /// </summary>
        private int costMode;
        public int CostMode
        {
            set { costMode = value; }
            get { return costMode; }
        }
        /// <summary>
        /// 订单号
        /// </summary>
        private string Jobnumber;
        /// <summary>
        /// The backing field Jobnumber differs from the property JobNumber only in the case of the
        /// n, and C# treats them as two distinct identifiers.
        /// </summary>
        public string JobNumber
        {
            set { Jobnumber = value; }
            get { return Jobnumber; }
        }
        /// <summary>
        /// 出厂日期
        /// </summary>
        private string outFactoryDate;
        /// <summary>
        /// OutFactoryDate, Prodate and ValidDate are strings whose date format the class neither
        /// checks nor converts.
        /// </summary>
        public string OutFactoryDate
        {
            set { outFactoryDate = value; }
            get { return outFactoryDate; }
        }
        /// <summary>
        /// 默认为空 
        /// </summary>
        private string validityPeriod;
        public string ValidityPeriod
        {
            set { validityPeriod = value; }
            get { return validityPeriod; }
        }

        /// <summary>
        /// 输入盘点可用这个字段
        /// </summary>
        private decimal stockQty;
        /// <summary>
        /// Starts at 0; the class does not link it to Qty.
        /// </summary>
        public decimal StockQty
        {
            set { stockQty = value; }
            get { return stockQty; }
        }

        /// <summary>
        /// 商品类别编码(暂不处理)
        /// </summary>
        private string gTypeID;
        public string GTypeID
        {
            set { gTypeID = value; }
            get { return gTypeID; }
        }

        /// <summary>
        /// 库存命名(默认表GP_QrStock的chvUniqueid)
        /// </summary>
        private string stockUniqueID;
        public string StockUniqueID
        {
            set { stockUniqueID = value; }
            get { return stockUniqueID; }
        }

        /// <summary>
        /// 供应商编码(如有必要可使用)
        /// </summary>
        private string providerId;
        /// <summary>
        /// From here on, the properties list get before set; this order has no effect on behaviour.
        /// </summary>
        public string ProviderID
        {
            get { return providerId; }
            set { providerId = value; }
        }

        /// <summary>
        /// 操作员成本默认为空
        /// </summary>
        private string operCostPrice;
        public string OperCostPrice
        {
            get { return operCostPrice; }
            set { operCostPrice = value; }
        }

        /// <summary>
        /// 送货单订单号
        /// </summary>
        private string goodsOrder;
        public string GoodsOrder
        {
            get { return goodsOrder; }
            set { goodsOrder = value; }
        }

        /// <summary>
        /// 累计成本el
        /// </summary>
        private decimal costTotal;
        /// <summary>
        /// CostTotal and CostPrice are independent decimals that start at 0, and neither is derived
        /// from Qty.
        /// </summary>
        public decimal CostTotal
        {
            get { return costTotal; }
            set { costTotal = value; }
        }
        /// <summary>
        /// 成本单价默认为0
        /// </summary>
        private decimal costPrice;
        public decimal CostPrice
        {
            get { return costPrice; }
            set { costPrice = value; }
        }
        /// <summary>
        /// 生产日期
        /// </summary>
        private string prodate;
        public string Prodate
        {
            get { return prodate; }
            set { prodate = value; }
        }

        /// <summary>
        /// 生产证号(默认)
        /// </summary>
        private string produceDate;
        public string ProduceDate
        {
            get { return produceDate; }
            set { produceDate = value; }
        }

        /// <summary>
        /// 有保期默认为空？
        /// </summary>
        private string validDate;
        public string ValidDate
        {
            get { return validDate; }
            set { validDate = value; }
        }
        #endregion
    }
}
