/*
 * Queries employees by running the SelE stored procedure and returns its result table. The parent
 * id, database name, deleted flag and operator id all come from a SearchEtype.
 */
using System.Data;
using System.Data.SqlClient;
using DBUtility;

public class SelE
{

    const string produceName = "SelE";
    public SelE()
    { }

    /// <summary>
    /// 查询所有员工
    /// </summary>
    /// <param name="V6eInfo"></param>
    /// <returns></returns>
    public DataTable GetV6Etype(Model.SearchEtype V6eInfo)
    {
        SqlParameter[] parameters = GetParam(V6eInfo);
        return DbHelperSQL.ProductDbHelper().RunProdtable(produceName, parameters);
    }

    private SqlParameter[] GetParam(Model.SearchEtype eInfo)
    {
        // Values are passed from eInfo as they are, with no checking.
        SqlParameter[] parameters ={
				new SqlParameter("@Parid", eInfo.Parid),
				new SqlParameter("@DbName", eInfo.DbName),
				new SqlParameter("@ifDeleted", eInfo.ifDeleted),
                new SqlParameter("@chvOperatorID",eInfo.OperatorID)
				};
        return parameters;
    }
}
