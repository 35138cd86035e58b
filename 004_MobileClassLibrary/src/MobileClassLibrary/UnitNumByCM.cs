/*
 * Adds nothing to UnitNum; it behaves exactly like the base class and differs only in its type.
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
    /// UnitNumByCM 的摘要说明
    /// </summary>
    public class UnitNumByCM : UnitNum
    {
        public UnitNumByCM()
        {
        }
    }
}
