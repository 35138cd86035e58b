/*
 * Record class that BaseConvert builds for Employee, Operator and SelE. It adds nothing to
 * BaseObject, so all its data comes from the base row copy.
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
    /// EType 的摘要说明
    /// </summary>
    public class EType : BaseObject
    {
        public EType()
        {
        }

        public EType(DataRow dr)
            : base(dr)
        {
        }

    }
}
