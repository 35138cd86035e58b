/*
 * Looks up the vchtype code of a bill by its name in the VCHTYPE table.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
public class VCHTYPE
{
    private const string tableName = "VCHTYPE";

    public VCHTYPE()
    {

    }

    #region 根据名称查单据类型
    /// <summary>
    /// 根据名称查单据类型
    /// </summary>
    /// <param name="billName"></param>
    /// <returns></returns>
    public string vchtype(string billName)
    {
        // Single quotes are doubled so the name stays inside the literal, and string.Format turns
        // a null name into an empty string.
        string safeName = billName == null ? null : billName.Replace("'", "''");
        string sql = string.Format("select vchtype from VCHTYPE where [name]='{0}' ",safeName);
        DataRow dr = DBUtility.DbHelperSQL.ProductDbHelper().QueryDataRow(sql);
        // Only the first column of the returned row is read, as a string.
        return dr[0].ToString();
    }
    #endregion
}
