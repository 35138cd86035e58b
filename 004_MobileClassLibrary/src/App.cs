/*
 * Keeps the signed-in user's state in the ASP.NET session and offers helpers for connection
 * strings, admin detection and counting mobile login users. Every stored property reads and writes
 * HttpContext.Current.Session under a fixed key, so values persist per user between requests.
 * GetConStr(dbName) appends a database name to sysconstr and, unless the name is "master", saves
 * the result as constr. UserCount first runs the procedure MB_LoginUserList, then picks one of
 * three count queries from LoginAccountTtype and softVertion, so both must already be stored in
 * the session.
 */
using System.Text;
using System.Web;
using DBUtility;
using Procedures;
using MobileClassLibrary;

/// <summary>
/// Members are static but most of them delegate to the current request's session, so they only work
/// while HttpContext.Current refers to a live request with session state.
/// </summary>
public class App
{
    /// <summary>
    /// 当前登录用户，静态成员
    /// </summary>
    public static Model.User LoginUser
    {
        get
        {
            // A missing entry gives null rather than an exception; any other stored object is cast
            // to Model.User.
            if (HttpContext.Current.Session["LoginUser"] == null)
            {
                return null;
            }
            else
            {
                return (Model.User)HttpContext.Current.Session["LoginUser"];
            }
        }
        set
        {
            HttpContext.Current.Session["LoginUser"] = value;
        }
    }
    /// <summary>
    /// 数据连接字符串
    /// </summary>
    public static string constr
    {
        get
        {
            // An unset value reads as an empty string, so GetConStr concatenation then yields just
            // sysconstr or the database name alone.
            if (HttpContext.Current.Session["constr"] == null)
            {
                return string.Empty;
            }
            else
            {
                return HttpContext.Current.Session["constr"].ToString();
            }
        }
        set
        {
            HttpContext.Current.Session["constr"] = value;
        }
    }
    /// <summary>
    /// 系统数据库连接字符串
    /// </summary>
    public static string sysconstr
    {
        get
        {
            if (HttpContext.Current.Session["sysconstr"] == null)
            {
                return string.Empty;
            }
            else
            {
                return HttpContext.Current.Session["sysconstr"].ToString();
            }
        }
        set
        {
            HttpContext.Current.Session["sysconstr"] = value;
        }
    }

    /// <summary>
    /// Unlike the session-backed properties, this field is one instance shared by every session in
    /// the application domain.
    /// </summary>
    public static PtypeDt dt = new PtypeDt();//商品选择类,用于选择商品的时候用到

    /// <summary>
    /// 当前登录账套类型
    /// </summary>
    public static AccountTtype LoginAccountTtype
    {
        get
        {
            // There is no null check: unboxing a missing session entry to the enum throws, so this
            // must be assigned before any read, including the one inside UserCount.
            return (AccountTtype)HttpContext.Current.Session["LoginAccountTtype"];
        }
        set
        {
            HttpContext.Current.Session["LoginAccountTtype"] = value;
        }
    }

    /// <summary>
    /// 当前登录账套版本
    /// </summary>
    public static SoftVersion softVertion
    {
        get
        {
            // Same precondition as LoginAccountTtype: the "SoftVertion" session entry must be set
            // before reading.
            return (SoftVersion)HttpContext.Current.Session["SoftVertion"];
        }
        set
        {
            
            HttpContext.Current.Session["SoftVertion"] = value;
        }
    }
    /// <summary>
    /// 经销商数据库名称
    /// </summary>
    private static string LoginAccountDBName
    {
        get
        {
            // Writable only through SetLoginAccountDBName and readable through AccountDBName;
            // unset reads as an empty string.
            if (HttpContext.Current.Session["LoginAccountDBName"] == null)
            {
                return string.Empty;
            }
            else
            {
                return HttpContext.Current.Session["LoginAccountDBName"].ToString();
            }
        }
        set
        {
            HttpContext.Current.Session["LoginAccountDBName"] = value;
        }
    }
    /// <summary>
    /// 经销商数据库名称
    /// </summary>
    public static string AccountDBName
    {
        get
        {
            return LoginAccountDBName;
        }
    }

    /// <summary>
    /// 设置登录账户名称
    /// </summary>
    public static void SetLoginAccountDBName(string AccountDBName)
    {
        LoginAccountDBName = AccountDBName;
    }
 
    /// <summary>
    /// 获取当前连接字符串
    /// </summary>
    /// <returns></returns>
    public static string GetConStr()
    {
        // Takes the string from the product database helper, not from the constr or sysconstr
        // session values.
        return DbHelperSQL.ProductDbHelper().connectionString;
    }

    /// <summary>
    /// 获取系统和当前账套帐连接字符，只在切换账套时使用
    /// </summary>
    /// <returns></returns>
    public static string GetConStr(string dbName)
    {
        // For "master" the combined string is returned without touching constr; for any other
        // name, e.g. "acc01", constr becomes sysconstr + "acc01" and that value is returned.
        if (dbName == "master")
        {
            return sysconstr + dbName;
        }
        else
        {
            constr = sysconstr + dbName;
            return constr;
        }
    }

    private static string mobileCaption = "管家婆手机版v3.0";//标题

    /// <summary>
    /// 检验是否管理员账户
    /// V3
    /// userId             管理员账户
    /// 00001              系统自动生成默认管理员账户
    /// HH
    /// userId             管理员账户
    /// 00000              系统自动生成默认管理员账户
    /// </summary>
    /// <param name="userId">用户账户编码</param>
    /// <param name="type">账套类型</param>
    /// <returns></returns>
    public static bool CheckAdmin(string userId, AccountTtype type)
    {

        // V3 and CMSQ accept only "00001", HHuang and QFBJ only "00000", and any other account
        // type gives false; e.g. CheckAdmin("00000", V3) is false.
        switch (type)
        {
            case AccountTtype.V3:
                if (userId == "00001")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            case AccountTtype.HHuang:
                if (userId == "00000")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            case AccountTtype.CMSQ:
                                if (userId == "00001")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            case AccountTtype.QFBJ:
                if (userId == "00000")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            default:
                return false;
        }
    }

    /// <summary>
    /// Counts login rows joined to employees on etypeid that are neither deleted nor stopped,
    /// leaving out the "00000" account; a null scalar counts as 0 and other results go through
    /// int.Parse.
    /// </summary>
    private static int GetHHUserCount()
    {
        StringBuilder strSql = new StringBuilder();
        // 经销商版中查询所有员工数量
        strSql.Append(" select count(*) ");
        strSql.Append(" from MB_loginuser as l ");
        strSql.Append(" inner join employee as e ");
        strSql.Append(" on l.etypeid=e.etypeid ");
        strSql.Append(" where e.deleted=0 ");
        strSql.Append(" and e.isstop=0 ");
        strSql.Append(" and l.Etypeid not in ('00000') ");
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(strSql.ToString());
        if (obj == null)
        {
            return 0;
        }
        else
        {
            return int.Parse(obj.ToString());
        }
    }

    /// <summary>
    /// Joins on employee.typeid, filters only on deleted (not isstop) and leaves out the "00001"
    /// account.
    /// </summary>
    private static int GetV3UserCount()
    {
        StringBuilder strSql = new StringBuilder();
        strSql.Append("  select count(*) from mb_loginuser inner join employee ");
        strSql.Append("  on mb_loginuser.etypeid = employee.typeid ");
        // 考虑到员工的离职问题，在此把员工的删除查询条件添加
        strSql.Append("  where employee.deleted=0 ");
        strSql.Append("  and ");
        strSql.Append("  mb_loginuser.etypeid not in ('00001') ");
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(strSql.ToString());
        if (obj == null)
        {
            return 0;
        }
        else
        {
            return int.Parse(obj.ToString());
        }
    }

    /// <summary>
    /// Same query as GetV3UserCount except that "00000" is the excluded account.
    /// </summary>
    private static int GetHH2005UserCount()
    {
        StringBuilder strSql = new StringBuilder();
        strSql.Append("  select count(*) from mb_loginuser inner join employee ");
        strSql.Append("  on mb_loginuser.etypeid = employee.typeid ");
        // 考虑到员工的离职问题，在此把员工的删除查询条件添加
        strSql.Append("  where employee.deleted=0 ");
        strSql.Append("  and ");
        strSql.Append("  mb_loginuser.etypeid not in ('00000') ");
        object obj = DbHelperSQL.ProductDbHelper().GetSingle(strSql.ToString());
        if (obj == null)
        {
            return 0;
        }
        else
        {
            return int.Parse(obj.ToString());
        }
    }
    /// <summary>
    /// 获得账套用户数，同时刷新用户数
    /// </summary>
    public static int UserCount
    {
        get
        {
            // The procedure runs before any count query, and its result is discarded, so whatever
            // it changes is in place when the count runs.
            DbHelperSQL.ProductDbHelper().RunProdtable("MB_LoginUserList");

            int usercount = 0;

            // Only HHuang branches on version: hh2005 uses the 2005 query and other versions use
            // GetHHUserCount; every other account type, CMSQ and QFBJ included, uses the V3 query.
            if (LoginAccountTtype == AccountTtype.HHuang)
            {
                if (App.softVertion == SoftVersion.hh2005)
                {
                    usercount = GetHH2005UserCount();
                }
                else
                {
                    usercount = GetHHUserCount();
                }
            }
            else
            {
                usercount = GetV3UserCount();
            }

            return usercount;
        }
    }


}
