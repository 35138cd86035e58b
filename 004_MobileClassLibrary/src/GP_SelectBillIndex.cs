using System.Data;
using System.Data.SqlClient;
using DBUtility;

/// <summary>
/// Runs the GP_SelectBillIndex stored procedure.
/// </summary>
public class GP_SelectBillIndex
{
    /// <summary>
    /// A static field that every request shares. Two calls running at once can swap each other's
    /// parameters between SetParameters and the run.
    /// </summary>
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
