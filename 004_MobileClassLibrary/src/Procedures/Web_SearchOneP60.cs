/*
 * Runs the Web_SearchOneP product search for a SearchPtype. SetSqlParameters turns the search into
 * 17 positional values stored in a per-thread static array. Exec must call it on the same thread
 * before running the procedure, because Exec then reads the total count back from that array.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using DBUtility;//Please add references
using MobileClassLibrary;
using Model;
namespace Procedures
{
    /// <summary>
    /// Web_SearchOneP60
    /// </summary>
    public class Web_SearchOneP60
    {
        /// <summary>
        /// ThreadStatic gives each thread its own array, so concurrent requests on different
        /// threads do not overwrite each other's parameters between the two steps.
        /// </summary>
        [ThreadStatic]
        private static SqlParameter[] parameters;
        #region 执行储存过程

        /// <summary>
        /// 添加储存过程参数
        /// </summary>
        public static void SetSqlParameters(Model.SearchPtype SPtype)
        {
            string pageno = "1";
            if (!string.IsNullOrEmpty(SPtype.intPageNo))
            {
                pageno = SPtype.intPageNo.Trim();
            }

            // Each entry lands on the procedure parameter at the same position. Blank strings fill
            // the slots not taken from the search, and the page size is fixed at 14.
            string[] info = { SPtype.SearchType, 
                              SPtype.Parid,
                              "",//typeid
                              SPtype.SearchMode, 
                              SPtype.BillType, 
                              SPtype.StockName, 
                              SPtype.SearchBtype,                                    
                              pageno,
                              "14",
                              "",
                              SPtype.OperatorID, 
                              SPtype.SearchDate, 
                              SPtype.SearchEName,                               
                              "",
                              SPtype.Vipid,
                              "0",//searchnumflage
                              "0 "};//resultspid
            parameters = Procedure.GetParameterAddWithValue("Web_SearchOneP", info);
        }
        /// <summary>
        /// 执行储存过程
        /// </summary>
        /// <param name="count">返回记录数</param>
        /// <param name="SPtype">搜索条件</param>
        /// <returns>DataTable</returns>
        public static DataTable Exec(ref int count, Model.SearchPtype SPtype)
        {
            DataTable retTable = null;
            SetSqlParameters(SPtype);
            retTable = DbHelperSQL.ProductDbHelper().RunProdtable("Web_SearchOneP", parameters);
            // The count comes from the last parameter's Value after the call and is handed back
            // through the ref argument, beside the returned table.
            count = Convert.ToInt32(parameters[parameters.Length - 1].Value);
            return retTable;
        }

        #endregion
    }
}
