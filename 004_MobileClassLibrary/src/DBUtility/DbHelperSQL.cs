using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace DBUtility
{
    /// <summary>
    /// SQL Server 数据访问：ProductDbHelper 连接当前登录的账套数据库，MasterDbHelper 连接系统数据库 master
    /// </summary>
    public class DbHelperSQL
    {
        /// <summary>
        /// Server and login part of the connection string, ending with "Initial Catalog=" so that a
        /// database name completes it. The program hands it in from its settings (Message.xml's constr).
        /// </summary>
        public static string ServerConnectionString = string.Empty;

        const string ProductDBNameKey = "ProductDBName";
        static string productDBName = string.Empty;

        public string connectionString;

        public DbHelperSQL(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// 当前登录账套的数据库（网站中按会话保存）
        /// </summary>
        public static DbHelperSQL ProductDbHelper()
        {
            HttpContext context = HttpContext.Current;
            string dbName = context != null && context.Session != null ? (string)context.Session[ProductDBNameKey] : productDBName;
            return new DbHelperSQL(ServerConnectionString + dbName);
        }

        public static DbHelperSQL MasterDbHelper()
        {
            return new DbHelperSQL(ServerConnectionString + "master");
        }

        public static void SetProductDBName(string dbName)
        {
            HttpContext context = HttpContext.Current;
            if (context != null && context.Session != null)
                context.Session[ProductDBNameKey] = dbName;
            else
                productDBName = dbName;
        }

        /// <summary>
        /// 测试能否用该登录连接到服务器
        /// </summary>
        public static bool TestSqlConnection(string server, string user, string pwd)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = server;
            builder.UserID = user;
            builder.Password = pwd;
            builder.InitialCatalog = "master";
            try
            {
                using (SqlConnection connection = new SqlConnection(builder.ConnectionString))
                {
                    connection.Open();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string GetConnStr()
        {
            return connectionString;
        }

        #region SQL 语句

        public int ExecuteSql(string sql, params SqlParameter[] cmdParms)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand cmd = PrepareCommand(connection, CommandType.Text, sql, cmdParms))
            {
                int rows = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return rows;
            }
        }

        /// <summary>
        /// 执行 SQL 语句，出错时返回 false
        /// </summary>
        public bool IsExecuteSql(string sql)
        {
            try
            {
                ExecuteSql(sql);
                return true;
            }
            catch (SqlException)
            {
                return false;
            }
        }

        /// <summary>
        /// 在一个事务中执行多条 SQL 语句，返回影响的总行数；出错时回滚并返回 0
        /// </summary>
        public int ExecuteSqlTran(IList sqlList)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                SqlTransaction tx = connection.BeginTransaction();
                try
                {
                    int count = 0;
                    foreach (object sql in sqlList)
                    {
                        using (SqlCommand cmd = new SqlCommand(sql.ToString(), connection, tx))
                        {
                            count += cmd.ExecuteNonQuery();
                        }
                    }
                    tx.Commit();
                    return count;
                }
                catch (SqlException)
                {
                    tx.Rollback();
                    return 0;
                }
            }
        }

        /// <summary>
        /// 第一行第一列；没有行或值为 DBNull 时返回 null
        /// </summary>
        public object GetSingle(string sql, params SqlParameter[] cmdParms)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand cmd = PrepareCommand(connection, CommandType.Text, sql, cmdParms))
            {
                object obj = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                return obj == null || obj == DBNull.Value ? null : obj;
            }
        }

        public SqlDataReader ExecuteReader(string sql)
        {
            SqlConnection connection = new SqlConnection(connectionString);
            SqlCommand cmd = PrepareCommand(connection, CommandType.Text, sql, null);
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }

        public DataSet Query(string sql, params SqlParameter[] cmdParms)
        {
            return Fill(CommandType.Text, sql, cmdParms, "ds");
        }

        public DataTable QueryTable(string sql, params SqlParameter[] cmdParms)
        {
            return FirstTable(Query(sql, cmdParms));
        }

        /// <summary>
        /// 第一行；没有行时返回 null
        /// </summary>
        public DataRow QueryDataRow(string sql)
        {
            DataTable dt = QueryTable(sql);
            return dt.Rows.Count == 0 ? null : dt.Rows[0];
        }

        public DataRow RunSqlDr(string sql)
        {
            return QueryDataRow(sql);
        }

        #endregion

        #region 存储过程

        /// <summary>
        /// 执行存储过程，返回第一个结果集；输出参数在返回后可读
        /// </summary>
        public DataTable RunProdtable(string storedProcName, params SqlParameter[] parameters)
        {
            // 表不带名称，同一过程的几次结果可放进同一个 DataSet
            DataTable table = FirstTable(Fill(CommandType.StoredProcedure, storedProcName, parameters, storedProcName));
            table.TableName = string.Empty;
            return table;
        }

        public DataSet RunProcedure(string storedProcName, SqlParameter[] parameters, string tableName)
        {
            return Fill(CommandType.StoredProcedure, storedProcName, parameters, tableName);
        }

        /// <summary>
        /// 执行存储过程，有行受影响时返回 true
        /// </summary>
        public bool RunProcedure(string storedProcName, SqlParameter[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand cmd = PrepareCommand(connection, CommandType.StoredProcedure, storedProcName, parameters))
            {
                int rows = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return rows > 0;
            }
        }

        /// <summary>
        /// 执行存储过程，返回其 RETURN 值，rowsAffected 为影响的行数
        /// </summary>
        public int RunProcedure(string storedProcName, SqlParameter[] parameters, out int rowsAffected)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand cmd = PrepareCommand(connection, CommandType.StoredProcedure, storedProcName, parameters))
            {
                SqlParameter returnValue = cmd.Parameters.Add(new SqlParameter("ReturnValue", SqlDbType.Int));
                returnValue.Direction = ParameterDirection.ReturnValue;
                rowsAffected = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return (int)returnValue.Value;
            }
        }

        public int ExecuteReturnValueProcedure(string storedProcName, SqlParameter[] parameters)
        {
            int rowsAffected;
            return RunProcedure(storedProcName, parameters, out rowsAffected);
        }

        #endregion

        /// <summary>
        /// The first table, taken out of its data set so that callers can add it to one of their own.
        /// </summary>
        static DataTable FirstTable(DataSet ds)
        {
            DataTable table = ds.Tables[0];
            ds.Tables.Remove(table);
            return table;
        }

        DataSet Fill(CommandType commandType, string commandText, SqlParameter[] parameters, string tableName)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            using (SqlCommand cmd = PrepareCommand(connection, commandType, commandText, parameters))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                DataSet ds = new DataSet();
                da.Fill(ds, tableName);
                cmd.Parameters.Clear();
                if (ds.Tables.Count == 0)
                    ds.Tables.Add(tableName);
                return ds;
            }
        }

        /// <summary>
        /// Opens the connection and builds the command; null entries of the parameter array are
        /// skipped (the procedure's defaults apply). Callers clear the parameters after the call so
        /// that the same SqlParameter objects can go to another command.
        /// </summary>
        static SqlCommand PrepareCommand(SqlConnection connection, CommandType commandType, string commandText, SqlParameter[] parameters)
        {
            connection.Open();
            SqlCommand cmd = new SqlCommand(commandText, connection);
            cmd.CommandType = commandType;
            if (parameters != null)
            {
                foreach (SqlParameter parameter in parameters)
                {
                    if (parameter == null)
                        continue;
                    cmd.Parameters.Add(parameter);
                }
            }
            return cmd;
        }
    }
}
