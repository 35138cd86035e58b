/*
 * Checks a user name and password at login by forwarding both to one shared DAL_Login instance and
 * returning its User result unchanged; any handling of null or failed matches happens in that data
 * layer.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Model;
using SQLServerDAL;

namespace BLL
{
    /// <summary>
    ///BLL_Login 的摘要说明
    /// </summary>
    public class BLL_Login
    {
        private readonly static DAL_Login dal = new DAL_Login();
     
        /// <summary>
        /// 验证输入账号的密码是否正确
        /// </summary>
        /// <param name="strUser"></param>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public static User GetLoginUser(string strUser, string strPwd)
       {
           return  dal.GetLoginUser(strUser, strPwd);
       }
    }
}
