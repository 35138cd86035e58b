/*
 * Plain data holder for one bill, with private fields exposed through get/set properties that
 * neither check nor change values. Amounts and quantities are decimal, while dates and codes are
 * strings, so any parsing or formatting happens in the code that fills or reads it.
 */
namespace Model
{
    /// <summary>
    /// bill:实体类
    /// </summary>
    public class Bill
    {
        #region Model
        /// <summary>
        /// Every field takes the default for its type until a setter runs: 0 for numbers, false for
        /// flags, null for strings.
        /// </summary>
        private int saveCardID;
        private int billNumberId;
        private string billName;
        private string btypeId;
        /// <summary>
        /// Kept as text, so no date format is enforced here; whoever sets it decides the format.
        /// </summary>
        private string billDate;
        private string ptypeID;
        private string billCode;
        private string etypeId;
        private string ktypeId;
        /// <summary>
        /// Decimal avoids binary rounding in money totals; Tax and VipDisCount use the same type.
        /// </summary>
        private decimal totalMoney;
        private decimal totalQty;
        private int period;
        private bool ifChecked;
        private bool redWord;
        private string explain;
        private string reachDate;
        private string comment;
        private string checkE;
        private string vipCode;
        private int vipid;
        private decimal tax;
        private int billStatus;
        private decimal vipDisCount;
        /// <summary>
        /// Backs the VipHH2005DisCount property and holds an int, unlike the decimal vipDisCount.
        /// </summary>
        private int vipHH2005DisCount;
        private string etypeId2;
        private string wayMode;
        private string wayBillCode;
        private string goodsNumber;
        private string packWay;
        private string tel;
        private string dtypeId;
        private string billType;
        public int SaveCardID
        {
            set { saveCardID = value; }
            get { return saveCardID; }
        }
        public int BillNumberId
        {
            set { billNumberId = value; }
            get { return billNumberId; }
        }
        public string BillName
        {
            set { billName = value; }
            get { return billName; }
        }
        public string BtypeId
        {
            set { btypeId = value; }
            get { return btypeId; }
        }
        public string BillDate
        {
            set { billDate = value; }
            get { return billDate; }
        }
        public string PtypeID
        {
            set { ptypeID = value; }
            get { return ptypeID; }
        }
        public string BillCode
        {
            set { billCode = value; }
            get { return billCode; }
        }
        public string EtypeId
        {
            set { etypeId = value; }
            get { return etypeId; }
        }
        public string KtypeId
        {
            set { ktypeId = value; }
            get { return ktypeId; }
        }
        public decimal TotalMoney
        {
            set { totalMoney = value; }
            get { return totalMoney; }
        }
        public decimal TotalQty
        {
            set { totalQty = value; }
            get { return totalQty; }
        }
        public int Period
        {
            set { period = value; }
            get { return period; }
        }
        public string Explain
        {
            set { explain = value; }
            get { return explain; }
        }
        public string ReachDate
        {
            set { reachDate = value; }
            get { return reachDate; }
        }
        public string CheckE
        {
            set { checkE = value; }
            get { return checkE; }
        }
        public string VipCode
        {
            set { vipCode = value; }
            get { return vipCode; }
        }
        /// <summary>
        /// The property name differs in case from its backing field vipid; code that maps columns
        /// by name has to use VipID.
        /// </summary>
        public int VipID
        {
            set { vipid = value; }
            get { return vipid; }
        }
        public decimal Tax
        {
            set { tax = value; }
            get { return tax; }
        }
        public int BillStatus
        {
            set { billStatus = value; }
            get { return billStatus; }
        }
        public string Comment
        {
            set { comment = value; }
            get { return comment; }
        }
        public decimal VipDisCount
        {
            set { vipDisCount = value; }
            get { return vipDisCount; }
        }
        public int VipHH2005DisCount
        {
            set { vipHH2005DisCount = value; }
            get { return vipHH2005DisCount; }
        }
        public string DtypeId
        {
            set { dtypeId = value; }
            get { return dtypeId; }
        }
        /// <summary>
        /// BillType is a string here, while other code in this library passes bill types as ints,
        /// so callers convert between the two.
        /// </summary>
        public string BillType
        {
            set { billType = value; }
            get { return billType; }
        }
        #endregion Model

    }
}
