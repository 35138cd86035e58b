/*
 * Checks whether a SQL Server can be reached by opening, then disposing, a connection to its
 * master database with the given server, user name and password.
 */
using System.Data.SqlClient;
 
 

public class DBChecker
{
     
	public DBChecker()
	{ 
	}

    /// <summary>
    /// Tests the values held in UserConfig, so each read of this property opens a new connection.
    /// </summary>
    public static bool IsConnected
    {
        get
        { 
            return IsValidParams(UserConfig.DBServer, UserConfig.DBUserName, UserConfig.DBPwd);
        }
    }

   public static bool IsValidParams(string dbServer,string dbUserName,string dbPwd)
    {

        SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
        builder.PersistSecurityInfo = false;
        // Null arguments become empty strings, so the builder is never given null.
        builder.UserID = dbUserName ?? string.Empty;
        builder.Password = dbPwd ?? string.Empty;
        builder.DataSource = dbServer ?? string.Empty;
        builder.InitialCatalog = "master";
        string connString = builder.ConnectionString;
        using (SqlConnection conn = new SqlConnection(connString))
        {
            try
            {
                conn.Open();
                return true;
            }
            catch 
            {
                return false;
            }
        } 
    }
   

}
