/*
 * Turns a base-data row into the matching wrapper class. GetBase picks the class from the BaseType
 * value, and the lookup methods fetch the row through SelBaseInfo before handing it to GetBase.
 * CheckAdmin tells administrators apart by type id, which differs per account edition.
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
    /// BaseConvert 的摘要说明
    /// </summary>
    public class BaseConvert
    {
        public static BaseObject GetBase(DataRow dr, BaseType baseType)
        {
            // Stays null for any BaseType not listed below, so callers get null rather than an
            // exception.
            BaseObject b = null;
            switch (baseType)
            {
                case BaseType.Ptype:
                    b = new PType(dr);
                    break;
                case BaseType.Btype:
                    b = new BType(dr);
                    break;
                case BaseType.Supplier:
                    b = new BType(dr, BaseType.Supplier);
                    break;
                case BaseType.Employee:
                // Employee, Operator and SelE share one case and all become EType.
                case BaseType.Operator:
                case BaseType.SelE:
                    b = new EType(dr);
                    break;
                case BaseType.Stock:
                    b = new KType(dr);
                    break;
            }
            return b;
        }
        /// <summary>
        /// 根据全名返回一个基类结构,该结构是产品/客户等类型的基类，可以转换成相应基类使用(被调用)。
        /// </summary>
        public static BaseObject GetBaseByName(string fullName, BaseType baseType, string con/*数据库连接*/, ref string error)
        {
            // error is not checked here, so whatever row comes back is wrapped even after a failed
            // lookup.
            DataRow dr = SelBaseInfo.GetBaseInfoRow(con, baseType, fullName, ref error);
            return GetBase(dr, baseType);
        }
        public static BaseObject GetBaseByName(string fullName, BaseType baseType, string con/*数据库连接*/, int priceMode, ref string error)
        {
            DataRow dr = SelBaseInfo.GetBaseInfoRow(con, baseType, fullName, priceMode, ref error);
            // error must come in as an empty string. Anything else after the lookup, null
            // included, makes this return null.
            if (error != "") return null;
            return GetBase(dr, baseType);
        }
        /// <summary>
        /// 检查是否为管理员,因为客户端操作的都是admin账户,不能按照以前的typeid去判断
        /// </summary>
        /// <param name="ztType">账套版本,这个会直接影响typeid</param>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public static bool CheckAdmin(AccountTtype ztType, string typeID)
        {
            switch (ztType)
            {
                case AccountTtype.V3:
                    // Example: V3 with "00001" gives true, HHuang needs "00000" instead, and any
                    // other edition always gives false.
                    if (typeID == "00001") return true;
                    else return false;
                case AccountTtype.HHuang:
                    if (typeID == "00000") return true;
                    else return false;
                default:
                    return false;
            }
        }
        public static object GetEtypeBaseInfo(string fullname, BaseType baseType, ref string error)
        {
            // The row always comes from the employee lookup; baseType only picks which class wraps
            // it.
            DataRow dr = SelBaseInfo.GetEtypeBaseInfo(fullname, ref error);
            return GetBase(dr, baseType);
        }
    }
}
