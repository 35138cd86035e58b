/*
 * Reads voucher type data from the product database. Exec runs the P_HH_GetVchtype procedure with
 * a single value "1". GetVchtype runs a direct query whose column set depends on the software
 * version in App.softVertion.
 */
using System.Data;
using System.Data.SqlClient;
using DBUtility;

namespace Procedures
{
    public class P_HH_GetVchtype
    {
        public P_HH_GetVchtype() { }
        private static string ProcedureName = "P_HH_GetVchtype";
        private SqlParameter[] GetParam()
        {
            // The value "1" is handed to GetParameterAddWithValue, which pairs it with the
            // procedure's parameters.
            string[] value = { "1" };

            SqlParameter[] param = Procedure.GetParameterAddWithValue(ProcedureName, value);

            return param;
        }

        public DataTable Exec()
        {
            SqlParameter[] param = GetParam();
            DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, param);
            return dt;
        }

        /// <summary>
        /// 得到业务类型列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetVchtype()
        {
            string sql = "";
            // The two queries return different column names (typeid, fullname, name versus
            // vTYPEID, vFULLNAME, vName), so callers see a different table shape per version.
            if(App.softVertion == MobileClassLibrary.SoftVersion.hh2005)
            sql = "select typeid,VCHTYPE, fullname, [name] from vchtype where vchtype=0 union all select typeid,VCHTYPE, fullname, [name] from  vchtype where SONNUM = 0 and comment='1'";
            else
            sql = "select vTYPEID,VCHTYPE, vFULLNAME, [vName] from vchtype where vchtype=0 union all select vTYPEID,VCHTYPE, vFULLNAME, [vName] from vchtype where vSONNUM = 0 and comment='1'";

            DataTable dt = DbHelperSQL.ProductDbHelper().QueryTable(sql);
            return dt;
        }

    }
}
