/*
 * Lists the account sets in the master database's ztdb table and keeps only those whose own
 * database has a sysdata row with subno 18. Each such database probe runs through the product
 * database helper. Matching rows get the version text "qf_V5.0" and a running order number. Rows
 * without a match are deleted from the table.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
///BLL_ProductQF 的摘要说明
/// </summary>
public class BLL_ProductQF
{
	public BLL_ProductQF()
	{
	}
    public static DataTable GetDBList()
    {
        string sql = "select dbname,ztname as fullname from ztdb";

        //取得所有账套
        DataTable dt = DBUtility.DbHelperSQL.MasterDbHelper().QueryTable(sql);

        //qf对应的账套列
        dt.Columns.Add(new DataColumn("order"));
        dt.Columns.Add(new DataColumn("vertion"));

        DataRow dr = null;

        int index = 0;
        int count = 1;
        for (; index < dt.Rows.Count; index++)
        {
            string dbName = dt.Rows[index]["dbname"].ToString().ToLower();
            // The lower-cased name is wrapped in brackets with any ] doubled, so it stays one
            // quoted identifier inside the three-part name.
            string qfSql = string.Format("SELECT * FROM [{0}]..sysdata where subno = 18",dbName.Replace("]", "]]"));

            //检查是否qf账套
            dr = DBUtility.DbHelperSQL.ProductDbHelper().RunSqlDr(qfSql);

            if (dr == null)
            {
                dt.Rows[index].Delete();
                continue;
            }

            dt.Rows[index]["vertion"] = "qf_V5.0";
            // The order number counts only matches: if the second of three databases has no such
            // row, the first and third get 1 and 2.
            dt.Rows[index]["order"] = count++;
        }

        return dt;
    }
}
