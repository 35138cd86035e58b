/*
 * Wraps stored procedures that insert, delete and query a user's allowed ranges and look up type
 * IDs from user codes, all through the product database helper. QueryTypeIds calls MB_GetTypeIds
 * once per code in a semicolon-separated list and joins the outputs with commas. QueryTypeId does
 * the same for one code. The two DelMB_ methods delete rows by etypeid with quote-doubled SQL
 * text.
 */
using System.Data;
using System.Data.SqlClient;
using DBUtility;
using MobileClassLibrary;
using System;

namespace MobileClassLibrary
{
    public class LimConfig
    {
        /// <summary>
        /// typeIds goes to MB_UserRange_Insert as one string of up to 4000 characters; the bool
        /// result is whatever RunProcedure returns.
        /// </summary>
        public static bool InsertUserRange(string con, AccountTtype ztType, String userId, int type, string typeIds)
        {
            SqlParameter[] param = new SqlParameter[3];
            param[0] = new SqlParameter("@UserID", SqlDbType.VarChar, 50);
            param[0].Value = userId;
            param[1] = new SqlParameter("@Type", SqlDbType.Int);
            param[1].Value = type;
            param[2] = new SqlParameter("@TypeIDs", SqlDbType.VarChar, 4000);
            param[2].Value = typeIds;
            return DbHelperSQL.ProductDbHelper().RunProcedure("MB_UserRange_Insert", param);
        }

        public static bool DelUserRange(string con, AccountTtype ztType, String userId, int type, string fullName)
        {
            SqlParameter[] param = new SqlParameter[3];
            param[0] = new SqlParameter("@UserID", SqlDbType.VarChar, 50);
            param[0].Value = userId;
            param[1] = new SqlParameter("@Type", SqlDbType.Int);
            param[1].Value = type;
            param[2] = new SqlParameter("@FullName", SqlDbType.VarChar, 50);
            param[2].Value = fullName;
            return DbHelperSQL.ProductDbHelper().RunProcedure("MB_UserRange_Del", param);
        }

        public static DataTable QueryUserRange(string con, AccountTtype ztType, String userId, int type, ref string error)
        {
            SqlParameter[] param = new SqlParameter[2];
            param[0] = new SqlParameter("@UserID", SqlDbType.VarChar, 50);
            param[0].Value = userId;
            param[1] = new SqlParameter("@Type", SqlDbType.Int);
            param[1].Value = type;
            return DbHelperSQL.ProductDbHelper().RunProdtable("MB_UserRange_Query", param);
        }

        /// <summary>
        /// 得到权限代码集合
        /// </summary>
        /// <param name="con"></param>
        /// <param name="userCodes"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string QueryTypeIds(string con, string userCodes, int type)
        {
            string result = "";
            SqlParameter[] param = new SqlParameter[3];
            // The loop stops before the last piece, so the list must end with ';'. For "a;b;" the
            // pieces are "a", "b" and "", and only "a" and "b" are looked up; "a;b" would look up
            // only "a".
            string[] arr = userCodes.Split(';');
            for (int i = 0; i < arr.Length - 1; i++)
            {
                // New parameter objects are created on every pass, so no output value carries over
                // from the previous code.
                param[0] = new SqlParameter("@UserCode", SqlDbType.VarChar, 50);
                param[0].Value = arr[i];
                param[1] = new SqlParameter("@BaseType", SqlDbType.Int);
                param[1].Value = type;
                param[2] = new SqlParameter("@TypeId", SqlDbType.VarChar, 50);
                param[2].Direction = ParameterDirection.Output;
                DbHelperSQL.ProductDbHelper().RunProcedure("MB_GetTypeIds", param);
                // Every result except the one for the last looked-up code is followed by a comma,
                // giving text such as "idA,idB".
                if (i == (arr.Length - 2))
                    result += param[2].Value.ToString();
                else
                    result = result + param[2].Value.ToString() + ",";
            }

            return result;
        }

        /// <summary>
        /// 得到获取权限代码
        /// </summary>
        /// <param name="con"></param>
        /// <param name="userCode"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string QueryTypeId(string con, string userCode, int type)
        {
            // DBHelper.CreateDbhelper is called with con before the procedure runs through
            // ProductDbHelper.
            DBHelper.CreateDbhelper(con);
            SqlParameter[] param = new SqlParameter[3];
            param[0] = new SqlParameter("@UserCode", SqlDbType.VarChar, 50);
            param[0].Value = userCode;
            param[1] = new SqlParameter("@BaseType", SqlDbType.Int);
            param[1].Value = type;
            param[2] = new SqlParameter("@TypeId", SqlDbType.VarChar, 50);
            param[2].Direction = ParameterDirection.Output;
            DbHelperSQL.ProductDbHelper().RunProcedure("MB_GetTypeIds", param);
            // The @TypeId output is returned as text after the procedure has run.
            return param[2].Value.ToString();
        }

        /// <summary>
        /// 删除指定物料的相关的往来单位的浏览权限记录
        /// </summary>
        /// <param name="etypeid"></param>
        public static void DelMB_KType_L(string etypeid)
        {
            // Quotes in etypeid are doubled and null becomes empty before it goes into the delete
            // statement.
            string sql = string.Format("delete from MB_KType_L where etypeid ='{0}'", (etypeid ?? "").Replace("'", "''"));
            DbHelperSQL.ProductDbHelper().ExecuteSql(sql);
        }
        /// <summary>
        /// 删除指定往来单位的权限记录
        /// </summary>
        /// <param name="etypeid"></param>
        public static void DelMB_BType_L(string etypeid)
        {
            string sql = string.Format("delete from MB_BType_L where etypeid ='{0}'", (etypeid ?? "").Replace("'", "''"));
            DbHelperSQL.ProductDbHelper().ExecuteSql(sql);
        }
    }
}
