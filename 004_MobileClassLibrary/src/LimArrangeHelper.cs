/*
 * Applies each user's customer (Custom) and storage range limits to data tables, and picks which
 * search procedure a user gets. The filter methods copy the source's schema and keep only rows
 * whose typeid is in the user's allowed set, where the key "00000" stands for all rows.
 * GetUserHasLimitIds builds that set. A Mb_LoginUser column can grant everything at once;
 * otherwise a stored procedure lists the ids. The procedure-choice methods return the unrestricted
 * name for user "00001" or for any user found in loginuser.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using DBUtility;

/// <summary>
///  权限限制中间表
/// </summary>
public class LimArrangeHelper
{

    private enum LimitType
    {
        Custom = 0,
        Storage = 3
    }

    public static DataTable FilterCustomLimit(string userid, DataTable source)
    {
        DataTable dt = source.Clone();
        Dictionary<string, string> ids = GetUserHasLimitIds(userid, "dbo.MB_UserRangeTypeID_Query", LimitType.Custom);
        foreach (DataRow row in source.Rows)
        {
            // A "00000" key keeps every row. Otherwise the row's typeid text must be an allowed
            // key. Rows go into the clone through ItemArray, so source is left unchanged.
            if ((ids.ContainsKey("00000")) || (ids.ContainsKey(row["typeid"].ToString())))
            {
                dt.Rows.Add(row.ItemArray);
            }
        }
        return dt;
    }

    public static DataTable FilterStorageLimit(string userid, DataTable source)
    {
        DataTable dt = source.Clone();
        Dictionary<string, string> ids = GetUserHasLimitIds(userid, "dbo.MB_UserRangeTypeID_Query", LimitType.Storage);
        foreach (DataRow row in source.Rows)
        {
            // Same rule as the customer filter, but using the storage range set.
            if ((ids.ContainsKey("00000")) || (ids.ContainsKey(row["typeid"].ToString())))
            {
                dt.Rows.Add(row.ItemArray);
            }
        }
        return dt;
    }

    public static string GetLimitByCustomProc(string userid)
    {
        // User "00001" returns before any query runs. Any other user costs one loginuser lookup.
        if (userid == "00001" || GetUserIsPopedom(userid))
        {
            return "Web_SearchOneB";
        }
        else
        {
            return "Web_SearchOneB_Limit";
        }
    }

    public static string GetLimitByStorageProc(string userid)
    {

        bool limit = userid == "00001" || GetUserIsPopedom(userid);
        if (limit)
            return "Web_SearchOneEKDA";
        else
        {
            return "Web_SearchOneEKDA_Limit";
        }
    }

    private static bool GetUserIsFullLimitByCustom(string userid)
    {
        Dictionary<string, string> ids = GetUserHasLimitIds(userid, "MB_UserRange_Query", LimitType.Custom);
        return ids.ContainsKey("00000");
    }

    /// <summary>
    /// 是否是超级用户
    /// </summary>
    public static bool GetUserIsPopedom(string userid)
    {
        // The id has its quotes doubled before it goes into the SQL text. The result is true
        // whenever GetSingle returns a non-null object.
        string sql = string.Format("select etypeid from loginuser where etypeid = '{0}'", SqlQuote(userid));
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(sql);
        if (obj == null)
            return false;
        else
            return true;
    }

    private static bool GetUserIsFullLimitByStorage(string userid)
    {
        Dictionary<string, string> ids = GetUserHasLimitIds(userid, "MB_UserRange_Query", LimitType.Storage);
        return ids.ContainsKey("00000");
    }

    private static bool GetIsProductUser(string userid)
    {
        string sql = string.Format("SELECT COUNT(*) AS cnt FROM dbo.loginuser WITH(NOLOCK) WHERE etypeid='{0}'", SqlQuote(userid));
        object cnt = DbHelperSQL.ProductDbHelper().GetSingle(sql);
        return int.Parse(cnt.ToString()) > 0;
    }

    private static Dictionary<string, string> GetUserHasLimitIds(string userid, string procName, LimitType type)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        // The full-access markers differ: for customers the manager type id must be "00001", for
        // storages "00000". Either one yields a set holding only "00000", and the procedure is
        // never called.
        if (type == LimitType.Custom)
        {
            string sql = string.Format("SELECT MangerBTypeID AS TypeID FROM Mb_LoginUser WHERE etypeid='{0}'", SqlQuote(userid));
            object typeid = DbHelperSQL.ProductDbHelper().GetSingle(sql);
            if (typeid != null && typeid.ToString() == "00001")
            {
                result.Add("00000", null);
                return result;
            }
        }
        else
        {
            string sql = string.Format("SELECT MangerKTypeID AS TypeID FROM Mb_LoginUser WHERE etypeid='{0}'", SqlQuote(userid));
            object typeid = DbHelperSQL.ProductDbHelper().GetSingle(sql);
            if (typeid != null && typeid.ToString() == "00000")
            {
                result.Add("00000", null);
                return result;
            }
        }
        SqlParameter[] paras = new SqlParameter[2];
        paras[0] = new SqlParameter("@UserID", userid);
        paras[1] = new SqlParameter("@Type", (int)type);
        // Otherwise each typeid row from the procedure becomes a key. A repeated typeid would make
        // Dictionary.Add throw.
        using (IDataReader r = DbHelperSQL.ProductDbHelper().RunProdtable(procName, paras).CreateDataReader())
        {
            while (r != null && r.Read())
            {
                result.Add(r["typeid"].ToString(), string.Empty);
            }
        }
        return result;
    }

    private static string SqlQuote(string value)
    {
        // Doubles single quotes so the value can sit inside a quoted SQL literal. Null stays null.
        return value == null ? null : value.Replace("'", "''");
    }
}
