using System.Data;
using System.Data.SqlClient;
using DBUtility;

/// <summary>
/// Runs the GP_SelectBillIndex stored procedure.
/// </summary>
public class GP_SelectBillIndex
{
    /// <summary>
    /// A per-thread static field, so each call runs with the parameters it set in SetParameters.
    /// </summary>
    [System.ThreadStatic]
    private static SqlParameter[] parameters;
    public GP_SelectBillIndex()
    {
    }

    private static void SetParameters(string billid)
    {
        string[] parametersValue = 
        { 
          billid
        };
        parameters = Procedure.GetParameterAddWithValue("GP_SelectBillIndex", parametersValue);
    }

    /// <summary>
    /// The bill id is the procedure's only parameter value.
    /// </summary>
    public static DataTable Exec(string billid)
    {
        DataTable rtnDt = null;
        SetParameters(billid);
        rtnDt = DbHelperSQL.ProductDbHelper().RunProdtable("GP_SelectBillIndex", parameters);
        return rtnDt;
    }
   

}
