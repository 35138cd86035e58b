/*
 * Runs the stored procedure Web_SearchMore for one page of results filtered by the fields of a
 * Model.SearchPtype, returning the rows and the total count. Exec builds the per-thread parameter
 * array through SetSqlParameters and executes it with the product DbHelper. It then converts the
 * last parameter's output value to int, so both steps must run on the same thread, one after the
 * other.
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
    /// 多种条件检索信息  返回检索到的记录
    /// </summary>
    public class Web_SearchMore60
    {
        /// <summary>
        /// Static but held per thread, so each request's search keeps its own parameters
        /// until the count is read.
        /// </summary>
        [ThreadStatic]
        private static SqlParameter[] paras;
        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="SPtype"></param>
        public static void SetSqlParameters(Model.SearchPtype SPtype)
        {
            // The page defaults to 1 when intPageNo is null or empty, and the page size is fixed
            // at 14.
            string pageno = "1";
            if (!string.IsNullOrEmpty(SPtype.intPageNo))
            {
                pageno = SPtype.intPageNo.Trim();
            }
            string pagesize = "14";
            // Several parameters are always sent as empty strings. The row count is an Output-only
            // Int of size 4, precision 10 and scale 0, and it goes last because Exec reads it by
            // index.
            paras = new SqlParameter[] {
                                                new SqlParameter("@chvDBName",SPtype.SearchType), 
                                                new SqlParameter("@chvPOS",SPtype.SearchValue), 
                                                new SqlParameter("@chvMode",SPtype.SearchMode), 
                                                new SqlParameter("@chvKTypeName",SPtype.StockName), 
                                                new SqlParameter("@chvBTypeName",SPtype.SearchBtype), 
                                                new SqlParameter("@intPageNo",pageno),
                                                new SqlParameter("@intPageSize",pagesize), 
                                                new SqlParameter("@chrRowsReturn",""), 
                                                new SqlParameter("@intBillType",SPtype.BillType),
                                                new SqlParameter("@chvOperatorID",SPtype.OperatorID),
                                                new SqlParameter("@chvBillDate",SPtype.SearchDate),
                                                new SqlParameter("@chvETypeName",SPtype.SearchEName),
                                                new SqlParameter("@chvDtypeName", ""),
                                                new SqlParameter("@chvVipCardCode",SPtype.Vipid),
                                                new SqlParameter("@intInOrOut", ""),
                                                new SqlParameter("@WxProperty",""),
                                                new SqlParameter("@intRowCount",SqlDbType.Int, 4, ParameterDirection.Output, true, ((byte)(10)),  ((byte)(0)), "", DataRowVersion.Default, null), 
                                         };
        }

        public static DataTable Exec(ref int count, Model.SearchPtype SPtype)
        {
            DataTable result = null;
            SetSqlParameters(SPtype);
            result = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("Web_SearchMore", paras);
            // Convert.ToInt32 gives 0 for null but throws for DBNull, so the procedure must set
            // the output value.
            count = Convert.ToInt32(paras[paras.Length - 1].Value);
            return result;
        }
    }
}
