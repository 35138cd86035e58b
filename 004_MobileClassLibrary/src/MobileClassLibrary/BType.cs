/*
 * Wraps a customer or supplier row. The base constructor copies the shared fields first. The
 * one-argument constructor then reads the sale discount and price type, while the two-argument one
 * reads only the buy discount and leaves priceType null.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace MobileClassLibrary
{
	/// <summary>
	/// BType 的摘要说明
	/// </summary>
	public class BType : BaseObject
	{
		/// <summary>
		/// 客户当前折扣
		/// </summary>
		private decimal discount;
		/// <summary>
		/// 客户当前产品价格类型
		/// </summary>
		private string priceType;//价格类型默认为0
		public BType()
		{ 
		}
		public BType(DataRow dr)
			: base(dr)
		{
			GetBtypeDiscount(dr);
			GetPriceType(dr);
		}
		public BType(DataRow dr, BaseType basetype)
			: base(dr)
		{
			GetSupplierDiscount(dr);
		}
		#region 属性

		/// <summary>
		/// 客户当前折扣(0.1~10)
		/// </summary>
		public decimal Discount
		{
			get
			{
				return discount;
			}
			set
			{
				discount = value;
			}
		}

		/// <summary>
		/// 客户当前价格类型
		/// </summary>
		public string PriceType
		{
			get
			{
				return priceType;
			}
			set
			{
				priceType = value;
			}
		}
		#endregion

		#region 方法
		/// <summary>
		/// Any failure is caught and leaves the discount at 1, whether the SaleZekou column is
		/// missing, the cell is DBNull or the row is null.
		/// </summary>
		private void GetBtypeDiscount(DataRow dr)
		{
			try
			{
				discount = Convert.ToDecimal(dr["SaleZekou"]);
			}
			catch
			{
				discount = 1;
			}
		}
		private void GetPriceType(DataRow dr)
		{
			// Set first, so a null row, a row without a price column or an empty cell all end with
			// price type "0".
			priceType = "0";
			if (dr == null || dr.Table.Columns["price"] == null) return;
			if (Common.HasValue(dr["price"])) priceType = dr["price"].ToString();
		}
		/// <summary>
		/// The same fallback applies as for customers: an unreadable BuyZekou leaves Discount at 1.
		/// </summary>
		private void GetSupplierDiscount(DataRow dr)//供应商的折扣
		{
			try
			{
				Discount = Convert.ToDecimal(dr["BuyZekou"]);
			}
			catch
			{
				Discount = 1;
			}
		}
		#endregion
	}
}
