using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace ncarpa
{
    /// <summary>
    /// 本机 SQL Server 数据库的备份与恢复
    /// </summary>
    public class SqlConfig
    {
        /// <summary>
        /// 将 dbName 完整备份到服务器上的文件 backupPath（覆盖原文件）
        /// </summary>
        public void BackupDB(string user, string pwd, string dbName, string backupPath)
        {
            using (SqlConnection conn = OpenMaster(user, pwd))
            {
                // A database name cannot be a parameter, so it is bracket-quoted while the path
                // stays a parameter. WITH INIT overwrites earlier backup sets in the file.
                SqlCommand cmd = new SqlCommand("BACKUP DATABASE " + QuoteName(dbName) + " TO DISK = @path WITH INIT", conn);
                // Zero means no time limit, so a large backup cannot hit the default timeout.
                cmd.CommandTimeout = 0;
                cmd.Parameters.AddWithValue("@path", backupPath);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 将 backupPath 中的备份恢复为 dbName（已存在时覆盖）；备份中的各文件放到服务器上的 dataDir 目录，按 dbName 命名
        /// </summary>
        public void RestoreDB(string user, string pwd, string dbName, string backupPath, string dataDir)
        {
            using (SqlConnection conn = OpenMaster(user, pwd))
            {
                // The file list is read first because MOVE needs the logical file names stored in
                // the backup.
                SqlCommand list = new SqlCommand("RESTORE FILELISTONLY FROM DISK = @path", conn);
                list.Parameters.AddWithValue("@path", backupPath);
                DataTable files = new DataTable();
                new SqlDataAdapter(list).Fill(files);

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandTimeout = 0;
                cmd.Parameters.AddWithValue("@path", backupPath);
                // REPLACE overwrites an existing database of the same name.
                string sql = "RESTORE DATABASE " + QuoteName(dbName) + " FROM DISK = @path WITH REPLACE";
                for (int i = 0; i < files.Rows.Count; i++)
                {
                    string logicalName = (string)files.Rows[i]["LogicalName"];
                    string physicalName = (string)files.Rows[i]["PhysicalName"];
                    sql += ", MOVE @logical" + i + " TO @file" + i;
                    cmd.Parameters.AddWithValue("@logical" + i, logicalName);
                    // For example, dbName "Shop", logical name "Data" and "x.mdf" in dataDir
                    // "E:\db\" give "E:\db\Shop_Data.mdf". The path is on the server.
                    cmd.Parameters.AddWithValue("@file" + i,
                        dataDir.TrimEnd('\\') + "\\" + dbName + "_" + logicalName + Path.GetExtension(physicalName));
                }
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        static SqlConnection OpenMaster(string user, string pwd)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            // "(local)" is the default instance on this machine, reached with SQL Server
            // authentication.
            builder.DataSource = "(local)";
            builder.InitialCatalog = "master";
            builder.UserID = user;
            builder.Password = pwd;
            SqlConnection conn = new SqlConnection(builder.ConnectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 数据库名加方括号，作 T-SQL 标识符
        /// </summary>
        static string QuoteName(string name)
        {
            // A closing bracket is doubled, so "a]b" becomes "[a]]b]".
            return "[" + name.Replace("]", "]]") + "]";
        }
    }
}
