using System.Data.SqlClient;
using DBUtility;
using System.Data;

public class MB_GETPTYPEUNIT
{
    /// <summary>
    /// Per-thread parameters, so concurrent calls on other threads do not overwrite them between setting and running.
    /// </summary>
    [System.ThreadStatic]
    static private SqlParameter[] parameters;
    public static void SetSqlParameters(bool isbuy,string ptypeid,string btypeid)
     {
         // isbuy maps to "0" for buying and "1" otherwise; the values are positional.
         string[] svalues = { ptypeid, btypeid, isbuy ? "0" : "1" };
         parameters = Procedure.GetParameterAddWithValue("MB_GETPTYPEUNIT", svalues);
     
     }

    static public DataTable Exec(bool isbuy, string ptypeid, string btypeid)
         {
             DataTable dt = null;
              SetSqlParameters(isbuy, ptypeid, btypeid);
             dt = DbHelperSQL.ProductDbHelper().RunProdtable("MB_GETPTYPEUNIT", parameters);
             return dt;
         }

}
