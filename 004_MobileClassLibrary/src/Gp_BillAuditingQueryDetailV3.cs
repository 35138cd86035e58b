using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using DBUtility;

/// <summary>
///Gp_BillAuditingQueryDetail 的摘要说明
/// </summary>
public class Gp_BillAuditingQueryDetailV3
{
    /// <summary>
    /// The parameters are held in a per-thread static field, so concurrent calls to Exec on
    /// different threads each keep their own parameters between set and run.
    /// </summary>
    [System.ThreadStatic]
    private static System.Data.SqlClient.SqlParameter[] parameters = null;
    /// <summary>
    /// 设置实体Parameters参数
    /// </summary>
    public static void SetSqlParameters(CheckV3 check)
    {
        // The order of values must match the procedure's parameter order. BillDate and "1" are
        // fixed values sent to the procedure on every call.
        string[] param = new string[]{check.OperatorID
                        ,check.StartDate
                        ,check.EndDate
                        ,""
                        ,""
                        ,check.BillType
                        ,""
                        ,check.IfAudit
                        ,""
                        ,""
                        ,"BillDate"
                        ,"1"};
        parameters = Procedure.GetParameterAddWithValue("Gp_BillAuditingQueryDetail", param);
    }
    public static DataTable Exec(CheckV3 check)
    {
        DataTable dt = null;
        SetSqlParameters(check);
        dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("Gp_BillAuditingQueryDetail", parameters);
        return dt;
    }
}
