/*
 * Lists the account sets recorded in the master database and tags each one by querying that set's
 * own database. A row whose database has no 'version' entry is deleted. Every remaining row gets a
 * running order number, and rows of type GJPCW50 also get a version label read from their
 * Versionno entry.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using MobileClassLibrary;
using DBUtility;

/// <summary>
///BLL_GM 的摘要说明
/// </summary>
public class BLL_ProductCM
{
    public BLL_ProductCM()
    {
    }

    public static DataTable GetDBList()
    {
        //所有帐合返回
        string select = "select dbname, fullname from graspcwzt";
        DataTable alldt = DbHelperSQL.MasterDbHelper().QueryTable(select);

        alldt.Columns.Add(new DataColumn("order"));
        alldt.Columns.Add(new DataColumn("vertion"));
        DataRow dr = null;
        int i = 0;

        int order = 1;
        for (; i < alldt.Rows.Count; i++)
        {
            string dbname = alldt.Rows[i]["dbname"].ToString().ToLower();

            // 每行按其自己的数据库判断
            DbHelperSQL db = new DbHelperSQL(DbHelperSQL.ServerConnectionString + dbname);
            dr = db.RunSqlDr("select * from t_gbl_sysdatacw where SubName='version'");
            string select2 = "SELECT  SubValue FROM dbo.T_GBL_SysDataCW WHERE SubName = 'Versionno'";
            // With no 'version' row, the account set is deleted from the result and takes no order
            // number.
            if (dr == null)
            {
                alldt.Rows[i].Delete();
            }
            else
            {
                string type = dr["SubValue"].ToString();
                if (type.ToUpper() == "GJPCW50")
                {
                    DataRow drRow = db.RunSqlDr(select2);
                    object obj = drRow["SubValue"].ToString();
                    string myver = "";
                    // A Versionno value other than these two leaves vertion as an empty string.
                    if (obj.ToString().ToUpper() == "GJPCW888801") myver = "cm_v8.8";
                    if (obj.ToString().ToUpper() == "GJPCW959501") myver = "cm_v9.5";
                    alldt.Rows[i]["vertion"] = myver;
                }
                // The order number advances only for kept rows. With rows A, B (no version row)
                // and C, A gets 1 and C gets 2.
                alldt.Rows[i]["order"] = order++;
            }

        }

        return alldt;
    }


}
