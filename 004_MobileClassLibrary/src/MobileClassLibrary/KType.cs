/*
 * Record class that BaseConvert builds for BaseType.Stock. It adds no fields, so everything comes
 * from the BaseObject row copy.
 */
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
	/// KType 的摘要说明
	/// </summary>
	public class KType : BaseObject
	{
		public KType()
		{
		}

		public KType(DataRow dr)
			: base(dr)
		{
		}
	}
}
