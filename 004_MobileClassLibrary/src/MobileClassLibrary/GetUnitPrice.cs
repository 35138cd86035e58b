/*
 * Holds one product's unit and price figures: the unit names and rates inherited from UnitNum,
 * plus a rate and a price for each of three units, the chosen unit code and a tax-inclusive price.
 * Nothing here computes prices; callers fill and read every field.
 */
namespace MobileClassLibrary
{
	public class GetUnitPrice : UnitNum
	{
		private int no;//系统自动加上去
		private int unitCode;//除了基本单位之外是哪个单位
		private decimal intUnit1;//基本单位的转化率
		private decimal intUnit2;//单位2的转化率
		private decimal intUnit3;//单位3的转化率
		private decimal price1;//基本单位的金额
		private decimal price2;//单位2的金额
		private decimal price3;// 单位3的金额
		private string taxprice;//含税单价
		public int No
		{
			get { return no; }
			set { no = value; }
		}
		public int UnitCode
		{
			get { return unitCode; }
			set { unitCode = value; }
		}
		public decimal IntUnit1
		{
			get { return intUnit1; }
			set { intUnit1 = value; }
		}
		public decimal IntUnit2
		{
			get { return intUnit2; }
			set { intUnit2 = value; }
		}
		public decimal IntUnit3
		{
			get { return intUnit3; }
			set { intUnit3 = value; }
		}
		public decimal Price1
		{
			get { return price1; }
			set { price1 = value; }
		}
		public decimal Price2
		{
			get { return price2; }
			set { price2 = value; }
		}
		public decimal Price3
		{
			get { return price3; }
			set { price3 = value; }
		}

		/// <summary>
		/// Unlike the decimal prices, the tax-inclusive price is text, so callers must parse it
		/// before doing arithmetic.
		/// </summary>
		public string Taxprice
		{
			get { return taxprice; }
			set { taxprice = value; }
		}

	}
}
