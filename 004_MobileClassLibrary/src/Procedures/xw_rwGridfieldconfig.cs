/*
 * Fetches a caption string for a module by running the xw_rwGridfieldconfig procedure with fixed
 * positional values around the module number. GetColumnName returns the captionstr column of the
 * first result row, or an empty string when no table or no row comes back.
 */
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
/// <summary>
///xw_rwGridfieldconfig 的摘要说明
/// </summary>

namespace Procedures
{
    /// <summary>
    /// 获取列名
    /// </summary>
    public class xw_rwGridfieldconfig
    {
        static string ProcedureName = "xw_rwGridfieldconfig";
        public xw_rwGridfieldconfig()
        {
        }
        private System.Data.SqlClient.SqlParameter[] GetParam(string moduleno, string billtype)
        {
            // Values are positional, so moduleno must stay in the second of the eight slots.
            string[] array = new string[] { "R", moduleno, "U", "", "", "", "-2", "0" };
            var proc = Procedure.GetParameterAddWithValue(ProcedureName, array);
            return proc;
        }
        #region 获取列名
        /// <summary>
        /// 获取列名
        /// </summary>
        /// <returns></returns>
        public string GetColumnName(string moduleno, string billtype)
        {
            var proces = GetParam(moduleno, billtype);
            DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, proces);
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0]["captionstr"].ToString();
            }
            return "";
        }

        #endregion
    }
}
