/*
 * Manages stored procedures on SQL Server. It installs procedure scripts into master or an account
 * database by running osql through xp_cmdshell on the master connection. It also calls procedures
 * on the product database with parameters built from the system catalog. GetProParaList reads a
 * procedure's parameter names, types and output flags, and the GetParameterAddWithValue overloads
 * pair those rows with caller values by position, so callers must pass values in the declared
 * parameter order. Names and paths spliced into SQL text go through QuoteSql first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Collections;

/// <summary>
///Procedure 的摘要说明
/// </summary>
public class Procedure
{
	public Procedure()
	{
	}

    /// <summary>
    /// Doubles single quotes so a value can sit inside a T-SQL string literal; null becomes an
    /// empty string.
    /// </summary>
    private static string QuoteSql(string value)
    {
        return (value ?? string.Empty).Replace("'", "''");
    }

    /// <summary>
    /// 判断存储过程存在
    /// </summary>
    /// <param name="procedureName"></param>
    /// <returns></returns>
    private static bool Exists(string procedureName)
    {
        // True when any sysobjects row has this name, whatever the object type.
        string sql = string.Format(" select name from sysobjects where name = '{0}'", QuoteSql(procedureName));
        object j = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(sql);
        if (j == null)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Maps the software version to its script path under the db folder; a version missing from the
    /// table makes the indexer return null and ToString throw.
    /// </summary>
    private static string GetProductSQLFile(MobileClassLibrary.SoftVersion softVersion)
    {
        Hashtable sqlht = new Hashtable();
        sqlht.Add(MobileClassLibrary.SoftVersion.hh2005, @"\hh\hh2005.sql");
        sqlht.Add(MobileClassLibrary.SoftVersion.hh366_81, @"\hh\hh366_81.sql");
        sqlht.Add(MobileClassLibrary.SoftVersion.hhII_81, @"\hh\hhⅡ_81.sql");
        sqlht.Add(MobileClassLibrary.SoftVersion.V3_41, @"\v3\v3_41.sql");
        sqlht.Add(MobileClassLibrary.SoftVersion.V3_60, @"\v3\V3_60.sql");

        string ret = sqlht[softVersion].ToString();
        return ret;
    }
    /// <summary>
    /// 向master插入存储过程
    /// </summary>
    /// <returns></returns>
    public static bool AddMasterProcedure()
    {
        string curPath = AppDomain.CurrentDomain.BaseDirectory;
        string sqlFile = curPath + @"db\master.sql";
        // The whole osql command is one single-quoted T-SQL string, which is why the script path
        // goes through QuoteSql; the result is whatever IsExecuteSql reports.
        string sql = "EXEC   master..xp_cmdshell  'osql -S {0} -U {1}  -P {2} -d master -i \"{3}\"'";
        sql = string.Format(sql, UserConfig.DBServer, UserConfig.DBUserName, UserConfig.DBPwd, QuoteSql(sqlFile));
        bool flags = DBUtility.DbHelperSQL.MasterDbHelper().IsExecuteSql(sql);
        return flags;
    }
    /// <summary>
    /// 给账套数据库添加存储过程
    /// </summary>
    /// <param name="AccountDBName"></param>
    /// <returns></returns>
    public static bool AddProductProcedure(string AccountDBName)
    {
        string sqlpath = GetProductSQLFile(App.softVertion);
        if (string.IsNullOrEmpty(sqlpath.Trim())) return false;

        string curPath = AppDomain.CurrentDomain.BaseDirectory;
        string sqlFile = curPath + @"db\" + sqlpath;

        // The database name sits inside double quotes on the osql command line, so a name
        // containing one is refused before any command is built.
        if ((AccountDBName ?? string.Empty).IndexOf('"') >= 0) return false;
        string sql = "EXEC   master..xp_cmdshell  'osql -S {0} -U {1}  -P {2} -d \"{3}\" -i \"{4}\"'";
        sql = string.Format(sql, UserConfig.DBServer, UserConfig.DBUserName, UserConfig.DBPwd, QuoteSql(AccountDBName), QuoteSql(sqlFile));
        bool flag = DBUtility.DbHelperSQL.MasterDbHelper().IsExecuteSql(sql);
        return flag;
    }
    public static DataTable GetProParaList(string procName)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(" select obj.name as 'procname', col.name as 'parameter', ctype.name as 'type', ");
        // colstat 4 marks an output parameter and is reported as 是, the value the
        // GetParameterAddWithValue overloads compare against.
        sb.Append(" col.prec as 'length',col.colorder as 'id',  (CASE WHEN col.colstat = 4 THEN '是' ELSE '否' END) N'isOutput' ");
        sb.Append(" from sysobjects obj ");
        sb.Append(" left join syscolumns col on col.id =obj.id ");
        sb.Append(" left join systypes ctype on col.xusertype = ctype.xusertype ");
        sb.Append(" where obj.name ='" + QuoteSql(procName) + "' ");
        sb.Append(" order by 'id' ");
        return DBUtility.DbHelperSQL.ProductDbHelper().QueryTable(sb.ToString());

    }
    public static DataTable QueryProc(string procName, string[] pames)
    {

        DataTable dt = null;
        // Parameters are built from catalog metadata; when the procedure has no catalog rows the
        // array is null.
        SqlParameter[] parameters = GetParameterAddWithValue(procName, pames);
        dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(procName, parameters);
        return dt;
    }



    /// <summary>
    /// .生成存储过程参数并匹配赋值
    /// </summary>
    /// <param name="strProcedureName">存储过程名</param>
    /// <param name="arrValue">存储过程赋值参数列表(遵守：添加存储过程参数顺序一致)</param>
    /// <returns>存储过程SqlParameter参数列表</returns>
    public static SqlParameter[] GetParameterAddWithValue(string strProcedureName, string[] arrValue)
    {

        // The array has one slot per catalog parameter, but only the first arrValue.Length slots
        // are filled, each named from the row at the same position. Values beyond the parameter
        // count throw IndexOutOfRangeException, and unfilled slots stay null. Null values are sent
        // as empty strings, and output parameters become InputOutput so the procedure still
        // receives the passed value.
        DataTable paraTableData = GetProParaList(strProcedureName);
        if (paraTableData.Rows.Count == 0) return null;

        SqlParameter[] arrPara = new SqlParameter[paraTableData.Rows.Count];
        for (int i = 0; i < arrValue.Length; i++)
        {
            arrPara[i] = new SqlParameter();
            arrPara[i].ParameterName = paraTableData.Rows[i]["parameter"].ToString(); ;

            if (arrValue[i] != null)
                arrPara[i].Value = arrValue[i].ToString();
            else
                arrPara[i].Value = string.Empty;

            if (paraTableData.Rows[i]["isoutput"].ToString() == "是")
            {
                arrPara[i].Direction = ParameterDirection.InputOutput;
            }

        }
        return arrPara;
    }

    /// <summary>
    /// .生成存储过程参数并匹配赋值
    /// </summary>
    /// <param name="strProcedureName">存储过程名</param>
    /// <param name="arrValue">存储过程赋值参数列表(遵守：添加存储过程参数顺序一致)</param>
    /// <returns>存储过程SqlParameter参数列表</returns>
    public static SqlParameter[] GetParameterAddWithValue(string strProcedureName, object[] arrValue)
    {

        // Unlike the string overload, values keep their own types and null becomes DBNull.Value.
        DataTable paraTableData = GetProParaList(strProcedureName);
        if (paraTableData.Rows.Count == 0) return null;

        SqlParameter[] arrPara = new SqlParameter[paraTableData.Rows.Count];
        for (int i = 0; i < arrValue.Length; i++)
        {
            arrPara[i] = new SqlParameter();
            arrPara[i].ParameterName = paraTableData.Rows[i]["parameter"].ToString(); ;

            if (arrValue[i] != null)
                arrPara[i].Value = arrValue[i];
            else
                arrPara[i].Value = DBNull.Value;

            if (paraTableData.Rows[i]["isoutput"].ToString() == "是")
            {
                arrPara[i].Direction = ParameterDirection.InputOutput;
            }
        }
        return arrPara;
    }

    /// <summary>
    /// .生成存储过程参数并匹配赋值
    /// </summary>
    /// <param name="strProcedureName">存储过程名</param>
    /// <param name="strvalue">存储过程赋值参数列表(遵守：添加存储过程参数顺序一致)</param>
    /// <returns>存储过程SqlParameter参数列表</returns>
    public static SqlParameter[] GetParameterAddWithValue(string strProcedureName, string strvalue)
    {
        // Values are split on commas, so a single value cannot contain a comma. A blank entry
        // leaves its slot null rather than sending an empty string; for example, "A,,C" fills
        // slots 0 and 2 only. This overload has no empty-catalog check, so with no catalog rows
        // any non-blank value throws IndexOutOfRangeException.
        string[] arrValue = strvalue.Split(',');

        DataTable paraTableData = GetProParaList(strProcedureName);
        SqlParameter[] arrPara = new SqlParameter[paraTableData.Rows.Count];
        for (int i = 0; i < arrValue.Length; i++)
        {
            if (!string.IsNullOrEmpty(arrValue[i].Trim()))
            {
                arrPara[i] = new SqlParameter();
                arrPara[i].ParameterName = paraTableData.Rows[i]["parameter"].ToString(); ;

                arrPara[i].Value = arrValue[i].ToString();

                if (paraTableData.Rows[i]["isoutput"].ToString() == "是")
                {
                    arrPara[i].Direction = ParameterDirection.InputOutput;
                }
            }
        }
        return arrPara;
    }


}
