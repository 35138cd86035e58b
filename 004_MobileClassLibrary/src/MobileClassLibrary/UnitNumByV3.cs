/*
 * Extends UnitNum with SelectIndex, a list index stored next to the selected unit name, which
 * starts at 0.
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
	/// UnitNumByV3 的摘要说明
	/// </summary>
	public class UnitNumByV3 : UnitNum
	{
		private int selectindex;
		public int SelectIndex
		{
			get { return selectindex; }
			set { selectindex = value; }
		}

		public UnitNumByV3()
		{
		}
	}
}
