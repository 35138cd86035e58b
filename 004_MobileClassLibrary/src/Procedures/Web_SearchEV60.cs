/*
 * Runs the stored procedure Web_SearchOneEKDA over employee data for one page of matches,
 * returning the rows and a row count. GetEV60info first calls SetsqlParameter to fill the
 * per-thread parameter array. It then runs the procedure through the product DbHelper and finally
 * reads the last parameter back. The two calls must therefore happen on the same thread, in that
 * order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Model;

namespace Procedures
{
    /// <summary>
    /// 根据职工编码、职工名称、职工助记符、职工性别、职工部门、职工身份证号 模糊查询 出这个人的信息 并返回纪录
    /// </summary>
    public class Web_SearchEV60
    {
        /// <summary>
        /// Static but held per thread, so concurrent searches each keep their own parameters
        /// between SetsqlParameter and the read of the output value.
        /// </summary>
        [ThreadStatic]
        private static SqlParameter[] paras;
        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="SEtype"></param>
        /// <param name="RowCount"></param>
        public static void SetsqlParameter(Model.SearchEtype SEtype, object RowCount)
        {
            // The page number defaults to 1 when intPageNo is null or empty, and the page size is
            // fixed at 14; both are sent as strings.
            string pageno = "1";
            string pagesize = "14";
            string searchvalue = SEtype.SearchValue;
            string OperatorID = SEtype.OperatorID;
            if (!string.IsNullOrEmpty(SEtype.intPageNo))
            {
                pageno = SEtype.intPageNo.Trim();
            }
            string mode = SEtype.SearchMode;
            // The row count must stay the last element, because both the Direction change below
            // and GetEV60info find it by position.
            paras = new SqlParameter[] {
                                                new SqlParameter("@chvDBName",  "employee"),
                                                new SqlParameter("@chvParid", ""),
                                                new SqlParameter("@chvPOS",searchvalue),
                                                new SqlParameter("@chvMode",mode),
                                                new SqlParameter("@intPageNo",pageno),
                                                new SqlParameter("@intPageSize",pagesize),
                                                new SqlParameter("@chvOperatorID",OperatorID),
                                                new SqlParameter("@intRowCount", RowCount)
                                               
                                         };
            // InputOutput sends the caller's RowCount in and lets the procedure overwrite it.
            paras[paras.Length - 1].Direction = ParameterDirection.InputOutput;
        }

        /// <summary>
        /// 执行职工检索，返回记录及总行数
        /// </summary>
        /// <param name="SEtype"></param>
        /// <param name="RowCount"></param>
        /// <returns></returns>
        public static DataTable GetEV60info(Model.SearchEtype SEtype, ref object RowCount)
        {
            DataTable dtb = null;
            string procName = "Web_SearchOneEKDA";
            SetsqlParameter(SEtype, RowCount);
            dtb = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(procName, paras);
            // The raw parameter value goes back through the ref argument without conversion.
            RowCount = paras[paras.Length - 1].Value;
            return dtb;
        }
    }
}
