/*
 * Shared helpers for the mobile web pages. They set response cache headers, check input, clear
 * mobile form controls, and write alert and redirect scripts into the current response. They also
 * test SQL Server logins and escape text for LIKE patterns. The response helpers write straight to
 * HttpContext.Current, so they only work during a request. AddTrialBillNum hands off to Reg to
 * count bills made by trial users.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Procedures;

using DBUtility;
using MobileClassLibrary;
using BLL;
using Model;
using System.Web;
using System.Web.UI;


namespace MobileClassLibrary
{
    public class Common
    {
        /// <summary>
        /// 清除页面缓存
        /// </summary>
        public static void PageClearCache()
        {
            // Sets an absolute expiry one second in the past, plus Expires 0 and no-cache headers,
            // so browsers and proxies fetch the page again on every visit.
            HttpContext.Current.Response.Buffer = true;
            HttpContext.Current.Response.ExpiresAbsolute = System.DateTime.Now.AddSeconds(-1);
            HttpContext.Current.Response.Expires = 0;//脱离此页面立刻失效
            HttpContext.Current.Response.CacheControl = "no-cache";
            HttpContext.Current.Response.AddHeader("Pragme", "No-Cache");
        }

        /// <summary>
        /// 验证本地日期格式是否正确
        /// </summary>
        /// <param name="dateString">日期2011-01-01</param>
        public static bool CheckDate(string dateString)
        {
            try
            {
                // Parsing uses the current culture. A null string counts as valid because
                // Convert.ToDateTime returns DateTime.MinValue for null, while an empty or
                // malformed string throws and gives false.
                System.Convert.ToDateTime(dateString);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 是否返回值为空
        /// </summary>
        /// <returns></returns>
        public static bool IsTableNullOrEmpty(DataTable dt)
        {
            return dt == null || dt.Rows.Count == 0;
        }       

        #region 效验对象是否有值
        /// <summary>
        /// 效验对象是否有值
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool HasValue(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // DBNull.Value and empty strings both give false, since their ToString is empty;
            // whitespace counts as a value.
            return !String.IsNullOrEmpty(obj.ToString());
        }
        #endregion


        #region 清空panel 容器
        /// <summary>
        /// 清空panel 容器
        /// </summary>
        /// <param name="ctrColl"></param>
        public static void CtrContextClear(System.Web.UI.ControlCollection ctrColl)
        {
            // Only Panels are searched recursively. Text boxes are emptied, selection lists are
            // left with a single blank item, and among labels only the one with ID lblUnit is
            // cleared.
            foreach (Control ctr in ctrColl)
            {
                if (ctr is System.Web.UI.MobileControls.Panel)
                {
                    CtrContextClear(ctr.Controls);
                }
                if (ctr is System.Web.UI.MobileControls.TextBox)
                {
                    ((System.Web.UI.MobileControls.TextBox)ctr).Text = String.Empty;
                }
                if (ctr is System.Web.UI.MobileControls.SelectionList)
                {
                    ((System.Web.UI.MobileControls.SelectionList)ctr).Items.Clear();
                    System.Web.UI.MobileControls.MobileListItem ms = new System.Web.UI.MobileControls.MobileListItem("", "");
                    ((System.Web.UI.MobileControls.SelectionList)ctr).Items.Add(ms);
                }
                if (ctr is System.Web.UI.MobileControls.Label)
                {
                    if (((System.Web.UI.MobileControls.Label)ctr).ID == "lblUnit")
                    {
                        ((System.Web.UI.MobileControls.Label)ctr).Text = "";
                    }
                }
            }
        }
        #endregion

        #region 消息框的写法
        /// <summary>
        /// 去掉"'"用"‘"代替
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string ReplaceStr(string value)
        {
            // Turns ' into ‘ so the text does not end the single-quoted JavaScript string it is
            // placed in; for example, It's becomes It‘s.
            return value.Replace("'", "‘");
        }

        /// <summary>
        /// 警告框
        /// </summary>
        /// <param name="strMsg"></param>
        public static void MessageBox(string strMsg)
        {
            // Writes the script into the response output at the current position. A null strMsg
            // makes ReplaceStr throw NullReferenceException.
            HttpContext.Current.Response.Write("<script> alert('" + ReplaceStr(strMsg) + "') </script>");
        }

        /// <summary>
        /// 警告后并返回页面
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="url"></param>
        public static void ShowAndRedirect(string msg, string url)
        {
            StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("<script language='javascript' defer>");
            // As in MessageBox, a single quote in the message is replaced so that it stays inside
            // the string literal.
            sb.AppendFormat("alert('{0}');", ReplaceStr(msg));
            // top.location.href targets the top-level window, so a page shown inside frames is
            // replaced as a whole.
            sb.AppendFormat("top.location.href='{0}'", url);
            sb.Append("</script>");
            HttpContext.Current.Response.Write(sb.ToString());

        }
        /// <summary>
        /// 跳转到返回页面
        /// </summary>
        /// <param name="url"></param>
        public static void Redirect(string url)
        {
            StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("<script language='javascript' defer>");
            sb.AppendFormat("top.location.href='{0}'", url);
            sb.Append("</script>");
            HttpContext.Current.Response.Write(sb.ToString());
        }
        #endregion

        /// <summary>
        /// 验证数据库连接是否正确
        /// </summary>
        /// <param name="dbServer">服务器名称</param>
        /// <param name="dbUserName">用户名</param>
        /// <param name="dbPwd">密码</param>
        /// <returns></returns>
        public static bool CheckDBConnected(string dbServer, string dbUserName, string dbPwd)
        {
            // Connects to the master database with SQL Server login credentials. Persist Security
            // Info=False keeps the password out of the connection's ConnectionString once it is
            // open.
            string connStr = string.Format("Persist Security Info=False;User ID={0};pwd={1};Data Source={2};Initial Catalog=master", dbUserName, dbPwd, dbServer);
            using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(connStr))
            {
                try
                {
                    // Any exception from Open, such as wrong credentials or an unreachable server,
                    // gives false. The using block closes the connection in both cases.
                    conn.Open();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 清除带过来的Session
        /// </summary>
        public static void ClearSession(System.Web.SessionState.HttpSessionState session)
        {
            session.Remove("btype");
            session.Remove("ktype");
            session.Remove("etype");
        }

        /// <summary>
        /// 已结算客户批发价
        /// </summary>
        /// <param name="txtPrice"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public static string GetHH2005Price(System.Web.UI.MobileControls.TextBox txtPrice, object e)
        {
            // SetSalePriceByCtr writes the price into txtPrice, and the returned string is the
            // box's Text after that call.
            ProductCommonByHH.SetSalePriceByCtr(txtPrice, e);
            return txtPrice.Text;
        }

        /// <summary>
        /// 增加试用用户试做单据数量
        /// </summary>
        public static void AddTrialBillNum()
        {
            // Only trial users are counted. The counter lives in Mb_StartEnddate and is updated by
            // Reg.AddBetaBillNum, whose bool result is ignored here.
            UserType ut = ServiceHelper.GetUserType();
            if (ut == UserType.Trial)
            {
                Reg.AddBetaBillNum();
            }
        }


        /// <summary>
        /// 特殊字符的处理
        /// </summary>
        /// <param name="valueWithoutWildcards"></param>
        /// <returns></returns>
        public static string EscapeLikeValue(string valueWithoutWildcards)
        {
            // Wraps *, %, [ and ] in brackets so they match literally, and doubles single quotes;
            // for example, 50%'s becomes 50[%]''s. A null argument throws NullReferenceException.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < valueWithoutWildcards.Length; i++)
            {
                char c = valueWithoutWildcards[i];
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    sb.Append("[").Append(c).Append("]");
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
