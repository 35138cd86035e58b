/*
 * Product record whose Unit2, Unit3, UnitRate1 and UnitRate2 hide the same-named BaseObject
 * properties. Code holding a BaseObject reference reads the base values, while code holding an
 * HH2008PType reads these fields. These fields start null or zero because there is no row
 * constructor.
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
	/// HH2008PType 的摘要说明
	/// </summary>
	public class HH2008PType : BaseObject
	{

		private string unit2;//第二级单位
		private string unit3;//第三级单位
		private decimal unitRate1;//单位折比1
		private decimal unitRate2;//单位折比2

		public string Unit2
		{
			get
			{
				return unit2;
			}
			set
			{
				unit2 = value;
			}
		}

		public string Unit3
		{
			get
			{
				return unit3;
			}
			set
			{
				unit3 = value;
			}
		}

		public decimal UnitRate1
		{
			get
			{
				return unitRate1;
			}
			set
			{
				unitRate1 = value;
			}
		}
		public decimal UnitRate2
		{
			get
			{
				return unitRate2;
			}
			set
			{
				unitRate2 = value;
			}
		}
	}
}
