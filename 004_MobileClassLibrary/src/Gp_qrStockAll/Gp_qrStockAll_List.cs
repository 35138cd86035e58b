/*
 * Runs the stored procedure Gp_qrStockAll_List for an operator, a parent id and a ktypeid, and
 * returns its result as a DataTable. Exec calls SetParameters first, which stores the parameter
 * array in a per-thread static field, and then hands that same field to RunProdtable.
 */
using System.Data;
using System.Data.SqlClient;
using DBUtility;

namespace Gp_qrStockAll
{
    /// <summary>
    /// 商品资料表
    /// </summary>
    public class Gp_qrStockAll_List
    {
        /// <summary>
        /// Per-thread static field, so concurrent calls to Exec each keep their own parameters.
        /// </summary>
        [System.ThreadStatic]
        private static SqlParameter[] parameters;
        private static void SetParameters(string operatorID, string parid, string ktypeid)
        {
            // Position matters: operatorID is first, parid third and ktypeid fourth. The other
            // slots are fixed blanks or "0".
            string[] paras = new string[] 
            {   operatorID,  
                "",
                parid,
                ktypeid, 
                "0",
                "",
                "",
                "", 
                "", 
                "", 
                "",
                "",
                "0"
            };
            parameters = Procedure.GetParameterAddWithValue("Gp_qrStockAll_List", paras);   
        }

        public static DataTable Exec(string operatorID, string parid, string ktypeid)
        {
            DataTable dtpageData = null;
            SetParameters(operatorID,parid,ktypeid);
            dtpageData = DbHelperSQL.ProductDbHelper().RunProdtable("Gp_qrStockAll_List", parameters);
            return dtpageData;
        }

    }
}
