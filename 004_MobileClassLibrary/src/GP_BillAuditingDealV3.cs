using System.Data.SqlClient;

using DBUtility;

/// <summary>
/// Runs the audit or un-audit procedure for a child bill.
/// </summary>
public class GP_BillAuditingDealV3
{ 
    /// <summary>
    /// This field is static but held per thread, so two requests running at the same time each keep
    /// their own parameters between Set and Run.
    /// </summary>
    [System.ThreadStatic]
    static SqlParameter[] parameters;

    private static void SetSqlParameters(CheckV3 check)
    {
        // The values must keep this order, because the helper matches them to the procedure's
        // parameters by position.
        string[] values ={
                             //@OperatorID VARCHAR(50), --操作人Id
                             check.OperatorID,
                             //@AChildBillId VARCHAR(255), --要审核或弃审的子单据Id
                             check.BillId,
                             //@AudStat BIGINT, --审核状态
                             check.AudStat,
                             //@AudExplain VARCHAR(1000), --审核批复
                             check.AudExplain,
                             //@BillIndexType bigint --单据类型编号
                             check.BillIndexType
                         };

        parameters = Procedure.GetParameterAddWithValue("GP_BillAuditingDeal", values);
    }

    /// <summary>
    /// 执行审核操作
    /// </summary>
    /// <param name="check"></param>
    /// <returns></returns>
    public static int Exec(CheckV3 check)
    {
        int result = 0;
        SetSqlParameters(check);
        int rowCount = 0;
        // Returns the procedure's result value; the row count is thrown away.
        result = DbHelperSQL.ProductDbHelper().RunProcedure("GP_BillAuditingDeal", parameters, out rowCount);
        return result;
    }

}
