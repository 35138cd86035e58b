/*
 * Runs the Gp_qrStockAll23_NewList stored procedure on the product database and returns its result
 * table. Exec first fills the per-thread parameter array through SetParameters and then hands it
 * to RunProdtable, so these two steps must run in that order on one thread.
 */
using System.Data;
using System.Data.SqlClient;
using DBUtility;

namespace Gp_qrStockAll
{
    public class Gp_qrStockAll23_NewList
    {
        /// <summary>
        /// Per-thread static field: each thread calling Exec keeps its own parameters
        /// between SetParameters and the run.
        /// </summary>
        [System.ThreadStatic]
        static private SqlParameter[] parameters;
        static private void SetParameters(string operatorID, string parid, string ktypeid)
        {
            // Thirteen values go by position to Procedure.GetParameterAddWithValue; positions 1, 3
            // and 4 come from the caller, and the rest are fixed empty strings or "0".
            string[] svalues = { operatorID, "", parid, ktypeid, "0", "", "", "", "", "", "", "", "0" };
            parameters = Procedure.GetParameterAddWithValue("Gp_qrStockAll23_NewList", svalues);
        }

        static public DataTable Exec(string operatorID, string parid, string ktypeid)
        {
            DataTable dt = null;
            SetParameters(operatorID, parid, ktypeid);
            dt = DbHelperSQL.ProductDbHelper().RunProdtable("Gp_qrStockAll23_NewList", parameters);
            return dt;
        }
    }
}
