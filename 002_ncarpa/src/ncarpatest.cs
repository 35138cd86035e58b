/*
 * Manual checks of SqlConfig backup and restore: each creates a SqlConfig, runs one operation with
 * fixed credentials, database name and folder, and prints a message instead of throwing when SQL
 * access fails.
 */
using System;
using System.DirectoryServices;
using System.ServiceProcess;

namespace ncarpa
{


	//----------------------
	// ncarpatest
	//----------------------
	/// <summary>
	/// nCarpa测试类，用来测试数据库的备份与恢复操作
	/// </summary>
	class ncarpatest 
	{
        /// <summary>
        /// Tests the backup.
        /// </summary>
		public void TestBackup()
		{
			SqlConfig sqlcfg=new SqlConfig();
            try
            {
                sqlcfg.BackupDB("sa", "", "blackwater", @"c:\abc");
            }
            catch (System.Data.SqlClient.SqlException)
            {
                System.Console.WriteLine("数据库访问失败，可能是用户无效，或者数据库不存在");
            }
		}

        /// <summary>
        /// Tests the restore.
        /// </summary>
		public void TestRestore()
		{
			SqlConfig sqlcfg=new SqlConfig();
            try
            {
                sqlcfg.RestoreDB("sa", "", "blackwaterRestore", @"c:\abc", @"c:");
            }
            catch (System.Data.SqlClient.SqlException)
            {
                System.Console.WriteLine("数据库访问失败，可能是用户无效，或者数据库不存在");
            }
            catch (System.Exception)
            {
                // Restore also reports any non-SQL failure, while backup lets those propagate.
                System.Console.WriteLine("无法恢复数据库");
            }
		}
	}

}
