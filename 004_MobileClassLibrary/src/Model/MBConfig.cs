/*
 * Holds a user's default settings: the default stock and employee names and IDs, and flags for two
 * units, price tracking and discount. It also holds default sale and purchase amounts and a
 * default sale price. Every property only stores and returns what is set, with no checks.
 */
namespace Model
{
    public class MBConfig
    {
        private string defaultStock;
        public string DefaultStock
        {
            get { return defaultStock; }
            set { defaultStock = value; }
        }

        private string defaultEtype;
        public string DefaultEtype
        {
            get { return defaultEtype; }
            set { defaultEtype = value; }
        }

        private string defaultStockid;
        public string DefaultStockID
        {
            get { return defaultStockid; }
            set { defaultStockid = value; }
        }
        private string defaultEtypeid;
        public string DefaultEtypeID
        {
            get { return defaultEtypeid; }
            set { defaultEtypeid = value; }
        }


        /// <summary>
        /// HasTwoUnits is backed by the field hasUnits, despite the different names.
        /// </summary>
        private bool hasUnits;
        public bool HasTwoUnits
        {
            get { return hasUnits; }
            set { hasUnits = value; }
        }

        private bool hasPriceTrack;
        public bool HasPriceTrack
        {
            get { return hasPriceTrack; }
            set { hasPriceTrack = value; }
        }

        private bool hasDiscount;
        public bool HasDiscount
        {
            get { return hasDiscount; }
            set { hasDiscount = value; }
        }

        /// <summary>
        /// Amounts and the sale price are kept as strings, so callers must parse them; nothing here
        /// checks that they are numeric.
        /// </summary>
        private string defaultSaleAmount;
        public string DefaultSaleAmount
        {
            get { return defaultSaleAmount; }
            set { defaultSaleAmount = value; }
        }

        private string defaultPurchaseAmount;
        public string DefaultPurchaseAmount
        {
            get { return defaultPurchaseAmount; }
            set { defaultPurchaseAmount = value; }
        }

        private string defaultSalePrice;
        public string DefaultSalePrice
        {
            get { return defaultSalePrice; }
            set { defaultSalePrice = value; }
        }
    }
}
