using DBUtility;
using System;
using System.Data.SqlClient;
using System.Data;

namespace HH_StockAmountQuery
{
    /// <summary>
    /// 现存量
    /// </summary>
    public class p_hh_PkuCunList
    {
        /// <summary>
        /// Stock-on-hand procedure.
        /// </summary>
        static private string ProcedureName = "p_hh_PkuCunList";
        public p_hh_PkuCunList() 
        {

        }
        /// <summary>
        /// Static per thread, so concurrent Exec calls each keep their own parameters.
        /// </summary>
        [ThreadStatic]
        private static SqlParameter[] parameters = null;
        private static void SetParameters(string goodsParentId,string stockId)
        {
            // The period is sent empty, price mode is fixed at 1, and the operator is fixed at
            // "00000".
            SqlParameter[] parameter ={
                                      new SqlParameter("@szPtypeid",goodsParentId),
                                      new SqlParameter("@szktypeid",stockId) ,
                                      new SqlParameter("@szPeriod",""),
                                      new SqlParameter("@lPriceMode",1) ,
                                      new SqlParameter("@Operator","00000")
                                     };
            parameters = parameter;
        }
        /// <summary>
        /// 现存量查询
        /// </summary>
        /// <param name="goodsParentId"></param>
        /// <param name="stockId"></param>
        /// <returns></returns> 
        public static DataTable Exec(string goodsParentId, string stockId)
        {
            // Parameters must be set before the run because the run reads the per-thread static field.
            SetParameters(goodsParentId,stockId);
            DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, parameters);
            return dt;
        }
    }
}
