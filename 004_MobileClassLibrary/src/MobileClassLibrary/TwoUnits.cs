/*
 * Stand-alone holder for a row number, a selected unit and that unit's list index. It does not
 * derive from UnitNum, although its SelectdUnit has the same name there.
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
	/// TwoUnits 的摘要说明
	/// </summary>
	public class TwoUnits
	{
		private string unit;
		private int no;//系统自动加上去
		private int selectindex;
		public int No
		{
			get { return no; }
			set { no = value; }
		}
		public int SelectIndex
		{
			get { return selectindex; }
			set { selectindex = value; }
		}
		public string SelectdUnit
		{
			get { return unit; }
			set { unit = value; }
		}
	}
}
