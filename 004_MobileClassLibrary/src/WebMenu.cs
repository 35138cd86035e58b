/*
 * Builds SQL text for the menu, field and relation tables, returns query results as DataTables,
 * and runs writes as statement lists through ExecuteSqlTran on the DBUtility product helper. Each
 * write method follows a replace pattern: it queues a delete of the existing relation rows for a
 * business-organization type, then inserts for the new set, and runs them all in one list.
 * AddMenuByEtypeID can also pull in GetAddMenuAllFields, which reads a menu's visible fields
 * through GetMenuAllFields and returns the delete and insert statements for them. Every
 * caller-supplied string is passed through SqlEscape before being spliced into the SQL.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using System.Collections.Generic;
using System.Web.UI.MobileControls;

public class WebMenu
{
	#region 构造函数

    public WebMenu()
	{
        // Sets a static field, so each new instance overwrites it with App.GetConStr(); the static
        // methods below use DBUtility.DbHelperSQL.ProductDbHelper() instead of this helper.
        MobileClassLibrary.DBHelper.connectionString = App.GetConStr();	
	}

	#endregion

	#region 方法

    /// <summary>
    /// 转义SQL字符串中的单引号
    /// </summary>
    private static string SqlEscape(string value)
    {
        // Doubling each single quote keeps the value inside its quoted literal, e.g. O'Neil
        // becomes O''Neil; null stays null, and concatenating it yields an empty literal ''.
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// 通过商业机构类型获取相应的菜单
    /// 在菜单管理模块进行调用
    /// </summary>
    public static DataTable GetMenuByEtypeID(string etypeid)
    {
        StringBuilder strSql = new StringBuilder();
        strSql.Append(" select * from MB_UserMenuRelation ");
        strSql.Append(" left join MB_WebMenu on MB_UserMenuRelation.WebID = MB_WebMenu.WebID ");
        // The where clause filters on the relation table, so every returned row has a relation for
        // this type; menu columns are null where no MB_WebMenu row matches the WebID.
        strSql.Append(" where MB_UserMenuRelation.ETypeId='" + SqlEscape(etypeid) + "'");
        // Query returns a DataSet, and only its first table is used.
        return DBUtility.DbHelperSQL.ProductDbHelper().Query(strSql.ToString()).Tables[0];
    }


    /// <summary>
    /// 获取所有可见的菜单
    /// 在菜单管理模块进行调用
    /// </summary>
    public static DataTable GetMenu()
    {
        StringBuilder strSql = new StringBuilder();
        strSql.Append(" select * from MB_WebMenu ");
        strSql.Append(" where ");
        // Rows are selected by the stored value isvisible = 0, the same filter used on fields and
        // menus elsewhere here.
        strSql.Append(" isvisible = 0");
        return DBUtility.DbHelperSQL.ProductDbHelper().QueryTable(strSql.ToString());
    }

    /// <summary>
    /// 获取某个商业机构的菜单所有字段
    /// 在菜单管理模块进行调用
    /// </summary>
    public static DataTable GetMenuAllFields(string webid)
    {
        StringBuilder strSql = new StringBuilder();
        strSql.Append(" select * from MB_Fields ");
        strSql.Append(" where ");
        strSql.Append(" WebID ='" + SqlEscape(webid) + "'");
        strSql.Append(" and isvisible = 0");
        return DBUtility.DbHelperSQL.ProductDbHelper().QueryTable(strSql.ToString());
    }

    /// <summary>
    /// 查看所有可以修改字段的菜单
    /// 在菜单管理模块进行调用
    /// </summary>
    public static DataTable GetMenuList()
    {
        StringBuilder strSql = new StringBuilder();
         strSql.Append("  select * from MB_webmenu ");
        strSql.Append("  where WebID in ( ");
        // The subquery yields each WebID that has at least one MB_Fields row, so only menus with
        // fields are listed.
        strSql.Append("  select WebID from MB_Fields group by WebID) ");
        strSql.Append("  and MB_webmenu.isvisible =0 ");
        return DBUtility.DbHelperSQL.ProductDbHelper().QueryTable(strSql.ToString());
    }

    /// <summary>
    /// 获取某个商业机构类型的某个菜单项的所有字段类型
    /// 在菜单管理模块进行调用
    /// </summary>
    public static DataTable GetFieldsList(string etypeid)
    {
        StringBuilder strSql = new StringBuilder();
        strSql.Append(" select * from MB_Fields ");
        strSql.Append(" left join MB_UserFieldRelation on MB_UserFieldRelation.FieldID =MB_Fields.FieldID ");
        // Filtering on the right-hand table's EtypeID keeps only fields that have a relation row
        // for this type.
        strSql.Append(" where MB_UserFieldRelation.EtypeID ='" + SqlEscape(etypeid) + "'");
        return DBUtility.DbHelperSQL.ProductDbHelper().QueryTable(strSql.ToString());
    }

    /// <summary>
    /// 获取当前商业机构商业机构菜单项的所有要显示的字段
    /// </summary>
    public static DataTable GetFieldsList(string etypeid, string webid)
    {
        StringBuilder strSql = new StringBuilder();
        
        strSql.Append(" select * from MB_Fields ");
        strSql.Append(" left join MB_UserFieldRelation on MB_UserFieldRelation.FieldID =MB_Fields.FieldID ");
        strSql.Append(" where MB_UserFieldRelation.EtypeID ='" + SqlEscape(etypeid) + "'");
        strSql.Append(" and ");
        // The second condition narrows the same join to the fields of one menu.
        strSql.Append(" MB_UserFieldRelation.WebID ='" + SqlEscape(webid) + "'");
        
        return DBUtility.DbHelperSQL.ProductDbHelper().QueryTable(strSql.ToString());
    }

    /// <summary>
    /// 基于商业机构类型增加菜单列表
    /// 在菜单管理模块进行调用
    /// </summary>
    public static bool AddMenuByEtypeID(string etypeid, ArrayList arrMenu, bool flag)
    {
        List<string> lstI = new List<string>();

        #region 删除原有的菜单对照表

        // This delete is queued first so that it runs before the inserts and does not remove them.
        string deleteSql = " delete from MB_UserMenuRelation where ETypeId ='" + SqlEscape(etypeid) + "'";
        lstI.Add(deleteSql);

        #endregion

        #region 增加新的菜单对照表

        // Per menu, the relation insert is queued before that menu's field statements, keeping
        // each menu's statements together.
        List<string> lstU = new List<string>();
        for (int i = 0; i < arrMenu.Count; i++)
        {
            StringBuilder strI = new StringBuilder();
            strI.Append(" insert into MB_UserMenuRelation ");
            strI.Append(" (ETypeId,WebID) ");
            strI.Append(" values( ");
            strI.Append(" '" + SqlEscape(etypeid) + "','" + SqlEscape(arrMenu[i].ToString().Trim()) + "'");
            strI.Append(" )");
            lstU.Add(strI.ToString());

            //修改所有字段的对照表
            if (flag)
            {
                // With flag set, each visible field of the menu is assigned to this type; e.g. a
                // menu with 3 visible fields adds one delete plus 3 inserts.
                lstU.AddRange(GetAddMenuAllFields(etypeid, arrMenu[i].ToString().Trim()));
            }
        }

        #endregion


        // Deletes and inserts run in one transaction, so a failed insert batch keeps the old
        // menu rows.
        lstI.AddRange(lstU);
        // WK is the value ExecuteSqlTran returns for the whole batch.
        int WK = DBUtility.DbHelperSQL.ProductDbHelper().ExecuteSqlTran(lstI);
        if (WK == 0 && lstI.Count == 0) //说明没有任何改变
        {
            return false;
        }
        return true;

    }

    /// <summary>
    /// 根据商业机构类型和网站菜单获取所有要对应的网站菜单的字段
    /// </summary>
    private static List<string> GetAddMenuAllFields(string etypeId, string webid)
    {
        //删除和插入新的
        List<string> lstUpdate = new List<string>();
        //该网站菜单对应的所有字段
        DataTable dtWebAllFields = GetMenuAllFields(webid);
        //删除原有的
        if (dtWebAllFields.Rows.Count != 0)
        {
            // The delete is queued only when the menu has fields, so a menu with no visible fields
            // keeps its existing field relations.
            string deleteSql = " delete from MB_UserFieldRelation where webid='"
                        + SqlEscape(webid) + "' and etypeId ='" + SqlEscape(etypeId) + "'";
            lstUpdate.Add(deleteSql);
        }

        //插入新的
        for (int i = 0; i < dtWebAllFields.Rows.Count; i++)
        {
            //该网站菜单的一个字段
            string fieldid = dtWebAllFields.Rows[i]["Fieldid"].ToString();

            StringBuilder strInsert = new StringBuilder();
            strInsert.Append(" insert into MB_UserFieldRelation ");
            strInsert.Append(" (EtypeID,FieldID,WebID) ");
            strInsert.Append(" values(");
            strInsert.Append("'" + SqlEscape(etypeId) + "'," + fieldid + ",'" + SqlEscape(webid) + "'");
            strInsert.Append(" )");
            lstUpdate.Add(strInsert.ToString());
        }


        return lstUpdate;

    }

    /// <summary>
    /// 增加或修改菜单表对应的字段
    /// 在菜单管理模块增加菜单列表调用(新增菜单项时调用)
    /// 在菜单管理模块进行编辑菜单时调用
    /// </summary>
    public static bool AddFieldsByEtypeID(string etypeid, string webid, ArrayList arrField)
    {
        List<string> lstI = new List<string>();

        #region 删除原有的字段对照表

        // All field relations of this type for this menu are cleared first, so an empty arrField
        // leaves the menu with no selected fields.
        string deleteSql = " delete from MB_UserFieldRelation where webid ='"
                    + SqlEscape(webid) + "' and ETypeId ='" + SqlEscape(etypeid) + "'";
        lstI.Add(deleteSql);

        #endregion

        #region 增加新的菜单对照表

        for (int i = 0; i < arrField.Count; i++)
        {
            StringBuilder strI = new StringBuilder();
            strI.Append(" insert into MB_UserFieldRelation ");
            strI.Append(" (ETypeId,FieldID,webid) ");
            strI.Append(" values( ");
            strI.Append(" '" + SqlEscape(etypeid) + "',");
            // Field ids here are written as quoted text, unlike in GetAddMenuAllFields.
            strI.Append("'" + SqlEscape(arrField[i].ToString().Trim()) + "',");
            strI.Append("'" + SqlEscape(webid) + "'");
            strI.Append(" )");
            lstI.Add(strI.ToString());
        }

        #endregion

        // A count of 1 means only the delete was queued; clearing may touch zero rows and still
        // counts as success, so the return value ignores the result.
        if (lstI.Count == 1)
        {
            //只有删除语句时，不以影响行数判断结果
            DBUtility.DbHelperSQL.ProductDbHelper().ExecuteSqlTran(lstI);
            return true;
        }
        int WK = DBUtility.DbHelperSQL.ProductDbHelper().ExecuteSqlTran(lstI);
        // With inserts queued, a zero result from ExecuteSqlTran is reported as failure.
        if (WK == 0)
        {
            return false;
        }
        return true;

    }

    /// <summary>
    /// 生成属性的字段标题和数据库的相应的字段名
    /// 在菜单管理模块进行调用
    /// </summary>
    public static void AddListFields(ObjectList PtypeLists, string WebID)
    {
        string FormatString = PtypeLists.TableFields;
        // TableFields holds DataField names separated by semicolons, e.g. "Name; Code;" splits
        // into "Name", " Code" and "", which are trimmed, and the empty entry is skipped.
        string[] arr = FormatString.Split(';');
        List<string> lstI = new List<string>();

        for (int i = 0; i < arr.Length; i++)
        {
            string strIndex = arr[i].Trim();
            if (!string.IsNullOrEmpty(strIndex))
            {
                int Index = -1;
                // Linear search for the first field whose trimmed DataField equals the entry;
                // entries with no match are skipped.
                for (int f = 0; f < PtypeLists.Fields.Count; f++)
                {
                    if (PtypeLists.Fields[f].DataField.Trim() == strIndex)
                    {
                        Index = f;
                        break;
                    }
                }

                if (Index != -1)
                {
                    // The column's Title is stored as FieldName and its DataField as FieldData.
                    string FieldName = PtypeLists.Fields[Index].Title.Trim();
                    string FieldData = PtypeLists.Fields[Index].DataField.Trim();
                    StringBuilder strI = new StringBuilder();
                    strI.Append(" insert into MB_Fields(WebID,FieldName,FieldData)");
                    strI.Append(" values(");
                    strI.Append("'" + SqlEscape(WebID) + "',");
                    strI.Append("'" + SqlEscape(FieldName) + "',");
                    strI.Append("'" + SqlEscape(FieldData) + "'");
                    strI.Append(" )");
                    lstI.Add(strI.ToString());
                }
            }
        }
        // No delete is queued, so these inserts add to any MB_Fields rows already stored for
        // WebID; the result of the call is not used.
        DBUtility.DbHelperSQL.ProductDbHelper().ExecuteSqlTran(lstI);
    }

	#endregion
}
