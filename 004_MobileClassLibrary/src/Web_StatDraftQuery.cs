using System.Data.SqlClient;
using System.Data;

/// <summary>
///Web_StatDraftQuery 的摘要说明
/// </summary>
public class Web_StatDraftQuery
{
    /// <summary>
    /// This static field is held per thread. Exec fills it and reads it back on the same thread,
    /// so each request keeps its own parameters.
    /// </summary>
    [System.ThreadStatic]
    private static SqlParameter[] parameters;
	public Web_StatDraftQuery()
	{
	}

    /// <summary>
    /// The values must stay in this order because they are handed to the procedure's parameters by
    /// position.
    /// </summary>
    private static void SetParameters(string billid, string tablename, string vchnumber)
    {
        string[] values = { billid, tablename,vchnumber };
        parameters = Procedure.GetParameterAddWithValue("Web_StatDraftQuery", values);
    }

    public static DataTable Exec(string billid, string tablename, string vchnumber)
    {
        DataTable dt = null;
        SetParameters(billid, tablename, vchnumber);
        dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("Web_StatDraftQuery", parameters);
        return dt; 
    }

}
