using System;
using System.Data;
using System.Data.SqlClient;
using DBUtility;

namespace MobileClassLibrary
{
    /// <summary>
    /// 按连接字符串访问数据库：静态方法使用 connectionString，实例方法使用创建时给出的连接字符串
    /// </summary>
    public class DBHelper
    {
        /// <summary>
        /// 静态方法使用的连接串，整个进程共用一个值
        /// </summary>
        public static string connectionString;

        readonly DbHelperSQL db;

        public DBHelper(string connStr)
        {
            db = new DbHelperSQL(connStr);
        }

        public static DBHelper CreateDbhelper(string connStr)
        {
            return new DBHelper(connStr);
        }

        public static DataSet Query(string sql, params SqlParameter[] cmdParms)
        {
            // A new DbHelperSQL is created on each call, so the static connectionString is read at
            // call time.
            return new DbHelperSQL(connectionString).Query(sql, cmdParms);
        }

        public static object GetSingle(string sql, params SqlParameter[] cmdParms)
        {
            return new DbHelperSQL(connectionString).GetSingle(sql, cmdParms);
        }

        public static DataSet RunProcedure(string storedProcName, SqlParameter[] parameters, string tableName)
        {
            return new DbHelperSQL(connectionString).RunProcedure(storedProcName, parameters, tableName);
        }

        public DataTable RunProceduerDt(string storedProcName, SqlParameter[] parameters)
        {
            // This uses the connection string given at creation, not the static connectionString.
            return db.RunProdtable(storedProcName, parameters);
        }

        /// <summary>
        /// 出错时返回 null，错误信息放在 error 中
        /// </summary>
        public DataTable RunProceduerDt(string storedProcName, SqlParameter[] parameters, ref string error)
        {
            try
            {
                return db.RunProdtable(storedProcName, parameters);
            }
            catch (SqlException ex)
            {
                // Only SqlException is caught. On success, error is left unchanged.
                error = ex.Message;
                return null;
            }
        }

        public DataTable RunSqlDt(string sql)
        {
            return db.QueryTable(sql);
        }

        /// <summary>
        /// 第一行；出错时返回 null，错误信息放在 error 中
        /// </summary>
        public DataRow RunSqlDr(string sql, ref string error)
        {
            try
            {
                return db.QueryDataRow(sql);
            }
            catch (SqlException ex)
            {
                error = ex.Message;
                return null;
            }
        }

        public bool UpdateData(string storedProcName, SqlParameter[] parameters)
        {
            // This returns true only when the procedure reports at least one affected row.
            return db.RunProcedure(storedProcName, parameters);
        }
    }
}
