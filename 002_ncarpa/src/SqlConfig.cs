using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace ncarpa
{
    /// <summary>
    /// Backs up and restores databases of the local SQL Server.
    /// </summary>
    public class SqlConfig
    {
        /// <summary>
        /// Writes a full backup of dbName to backupPath, a file on the server, replacing it.
        /// </summary>
        public void BackupDB(string user, string pwd, string dbName, string backupPath)
        {
            using (SqlConnection conn = OpenMaster(user, pwd))
            {
                SqlCommand cmd = new SqlCommand("BACKUP DATABASE " + QuoteName(dbName) + " TO DISK = @path WITH INIT", conn);
                cmd.CommandTimeout = 0;
                cmd.Parameters.AddWithValue("@path", backupPath);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Restores the backup in backupPath as dbName, replacing it if it exists. Every file of
        /// the backup goes into dataDir, a folder on the server, named after dbName.
        /// </summary>
        public void RestoreDB(string user, string pwd, string dbName, string backupPath, string dataDir)
        {
            using (SqlConnection conn = OpenMaster(user, pwd))
            {
                SqlCommand list = new SqlCommand("RESTORE FILELISTONLY FROM DISK = @path", conn);
                list.Parameters.AddWithValue("@path", backupPath);
                DataTable files = new DataTable();
                new SqlDataAdapter(list).Fill(files);

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandTimeout = 0;
                cmd.Parameters.AddWithValue("@path", backupPath);
                string sql = "RESTORE DATABASE " + QuoteName(dbName) + " FROM DISK = @path WITH REPLACE";
                for (int i = 0; i < files.Rows.Count; i++)
                {
                    string logicalName = (string)files.Rows[i]["LogicalName"];
                    string physicalName = (string)files.Rows[i]["PhysicalName"];
                    sql += ", MOVE @logical" + i + " TO @file" + i;
                    cmd.Parameters.AddWithValue("@logical" + i, logicalName);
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
            builder.DataSource = "(local)";
            builder.InitialCatalog = "master";
            builder.UserID = user;
            builder.Password = pwd;
            SqlConnection conn = new SqlConnection(builder.ConnectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// A database name as a bracketed T-SQL identifier.
        /// </summary>
        static string QuoteName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }
    }
}
