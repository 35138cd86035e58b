/*
 * Saves and reads the mobile send-configuration string for each product type and bill type.
 * UpdateAndInsert passes the three values to MB_AddConfigInfo, and GetConfigStr reads the stored
 * string back from Mb_SaveConfigInfo.
 */
using System;
using System.Data.SqlClient;
using System.Data;

namespace Procedures
{
    /// <summary>
    /// 保存手机发送配置信息
    /// </summary>
    public class MB_AddConfigInfo
    {
        static string ProcedureName = "MB_AddConfigInfo";
        public SqlParameter[] GetParam(string producttype,string configstr,string billtype)
        {
            // Values are passed in this order: product type, config string, bill type.
            string[] param = { producttype, configstr, billtype };
            SqlParameter[] parameters = Procedure.GetParameterAddWithValue(ProcedureName, param);
            return parameters;
        }
        /// <summary>
        /// 保存手机发送配置信息
        /// </summary>
        public DataTable UpdateAndInsert(string producttype, string configstr, string billtype)
        {
            SqlParameter[] param = GetParam(producttype, configstr, billtype);
            DataTable dataTable = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, param);
            return dataTable;
        }
        /// <summary>
        /// 得到配置信息字符串
        /// </summary>
        /// <param name="configinfo"></param>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public string GetConfigStr(string configinfo, string billtype)
        {
            string safeConfiginfo = (configinfo ?? "").Replace("'", "''");
            string safeBilltype = (billtype ?? "").Replace("'", "''");
            // The configinfo argument is matched against the producttype column, not configstr.
            // Quotes are doubled in both values so they stay inside the SQL literals.
            string sql = string.Format("select configstr from Mb_SaveConfigInfo where producttype = '{0}' and billtype ='{1}'", safeConfiginfo, safeBilltype);
            object obj = DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(sql);
            if (obj != null)
            {
                return obj.ToString();
            }
            // A null result gives an empty string rather than null.
            return "";
        }
    }

    
}
