/*
 * Looks up a member card by its code through the Web_nVipcardExtend procedure. SetSqlParameters
 * fills the per-thread parameter array with a fixed first value, the card code and eight empty
 * strings. Exec runs the procedure and returns its first row, or null when nothing matches.
 */
using System.Data;
using System.Data.SqlClient;
using DBUtility;//Please add references
/// <summary>
 /// Web_nVipcardExtend:序列化公共对象
/// </summary>
namespace Procedures
{
    /// <summary>
    /// Web_nVipcardExtend类
    /// </summary>
    public class Web_nVipcardExtend
    {
        [System.ThreadStatic]
        private static SqlParameter[] parameters;//储存过程参数 
        #region 执行储存过程

        /// <summary>
        /// 添加储存过程参数
        /// </summary>
        public static void SetSqlParameters(string vipcode)
        {
            string[] info = {
                            "00001",
                            vipcode,
                            "", "", "", "", "", "", "", ""
                               };
            parameters = Procedure.GetParameterAddWithValue("Web_nVipcardExtend", info);
        }

        /// <summary>
        /// 执行储存过程
        /// </summary>
        /// <param name="vipcode">会员卡号</param>
        /// <returns>DataRow</returns>
        public static DataRow Exec(string vipcode)
        {
            SetSqlParameters(vipcode);
            DataTable result = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("Web_nVipcardExtend", parameters);
            // Only the first row is used, and any further rows are dropped.
            if (result.Rows.Count > 0)
            {
                return result.Rows[0];
            }
            else
            {
                return null;
            }            
        }
        #endregion
    }
}
