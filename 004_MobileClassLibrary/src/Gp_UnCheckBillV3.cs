/*
 * Unchecks a bill by running Gp_UnCheckBill with the operator, bill id and bill type from a
 * CheckV3. Exec builds the per-thread parameters first, then runs the procedure and returns
 * RunProcedure's result; the out status code is not passed back.
 */
using System.Web;
using DBUtility;
using System.Data.SqlClient;
using MobileClassLibrary;

public class Gp_UnCheckBillV3
{

    /// <summary>
    /// Static per thread, so concurrent uncheck calls each keep their own parameters.
    /// </summary>
    [System.ThreadStatic]
    private static SqlParameter[] parameters;

    public static void SetSqlParameters(CheckV3 check)
    {
        string[] info = 
        { 
         check.OperatorID,
         check.BillId,
         check.BillType,
        };
        parameters = Procedure.GetParameterAddWithValue("Gp_UnCheckBill", info);
    }

    public static int Exec(CheckV3 check)
    {
        int result = 0;
        SetSqlParameters(check);
        int statCode = 0;
        result = DbHelperSQL.ProductDbHelper().RunProcedure("Gp_UnCheckBill", parameters, out statCode);

        return result;
    }

}
