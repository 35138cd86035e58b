/*
 * Product record that extends BaseObject with dates, an entry code, a tax price, batch data, a
 * price, cost data and a running total. The row constructor only triggers the base copy of name,
 * codes and units. Every field declared here is filled by callers afterwards: strings start null,
 * counts and cost price start at zero, and only total starts at "0".
 */
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;


namespace MobileClassLibrary
{
	/// <summary>
	/// PType 的摘要说明
	/// </summary>
	public class PType : BaseObject
	{
		private string produceDate;//生产日期
		private string validDate;//有效日期
		private string entryCode;//编码
        private string taxPrice;
        private int batchs;
        private string batchnumber;
        /// <summary>
        /// Price is kept as text, unlike costPrice, which is decimal, so callers parse it before
        /// arithmetic.
        /// </summary>
        private string price;
        private string sonNum;
        /// <summary>
        /// Exposed as COSTMODE and left at 0 until a caller sets it.
        /// </summary>
        private int _COSTMODE;
        private decimal costPrice;
        /// <summary>
        /// Separate from produceDate and exposed through its own Prodate property, so setting one
        /// date does not change the other.
        /// </summary>
        private string prodate;
		/// <summary>
		/// Starts at "0" rather than null, so reading Total before any assignment gives a parseable
		/// zero.
		/// </summary>
		private string total = "0";//表格跟踪需要的属性

		public PType()
		{
		}

		public PType(DataRow dr)
			: base(dr)
		{
		}
		#region 属性

		public string ProduceDate
		{
			get
			{
				return produceDate;
			}
			set
			{
				produceDate = value;
			}
		}
		public string ValidDate
		{
			get
			{
				return validDate;
			}
			set
			{
				validDate = value;
			}
		}

		public string Total
		{
			get
			{
				return total;
			}
			set
			{
				total = value;
			}
		}
        public string EntryCode
        {
            get { return entryCode; }
            set { entryCode = value; }
        }

        public string TaxPrice
        {
            get { return taxPrice; }
            set { taxPrice = value; }
        }

        public int Batchs
        {
            get
            {
                return batchs;
            }

            set
            {
                batchs = value;
            }
        }

        public string Batchnumber
        {
            get
            {
                return batchnumber;
            }

            set
            {
                batchnumber = value;
            }
        }

        public string Price
        {
            get
            {
                return price;
            }

            set
            {
                price = value;
            }
        }

        public string SONNUM
        {
            get
            {
                return sonNum;
            }

            set
            {
                sonNum = value;
            }
        }

        public int COSTMODE
        {
            get
            {
                return _COSTMODE;
            }

            set
            {
                _COSTMODE = value;
            }
        }

        public decimal CostPrice
        {
            get
            {
                return costPrice;
            }

            set
            {
                costPrice = value;
            }
        }

        public string Prodate
        {
            get
            {
                return prodate;
            }

            set
            {
                prodate = value;
            }
        }

        #endregion
    }
}
