/*
 * Base holder for a product's unit choices: the selected unit, up to three unit names and two
 * conversion rates. GetUnitPrice and the UnitNumBy classes extend it. It only stores values set by
 * callers; strings stay null and rates zero until assigned.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace MobileClassLibrary
{
	/// <summary>
	/// UnitNum 的摘要说明
	/// </summary>
	public class UnitNum
	{
		private string unit;
		private string unit1;
		private string unit2;
		private string unit3;
		private decimal unitRate1;
		private decimal unitRate2;
		public UnitNum()
		{
		}
		#region 副单位
		public string SelectdUnit
		{
			get { return unit; }
			set { unit = value; }
		}
		#endregion	
		#region 新客户端需要的属性
		public string Unit1
		{
			get { return unit1; }
			set { unit1 = value; }

		}
		public string Unit2
		{
			get { return unit2; }
			set { unit2 = value; }

		}
		public string Unit3
		{
			get { return unit3; }
			set { unit3 = value; }
		}
		public decimal UnitRate1
		{
			get { return unitRate1; }
			set { unitRate1 = value; }
		}
		public decimal UnitRate2
		{
			get { return unitRate2; }
			set { unitRate2 = value; }
		} 
		#endregion
	}
}
