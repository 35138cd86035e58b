/*
 * Runs the stored procedure P_HH_MyAudit to fetch pending documents and adds a text "states"
 * column mapped from each row's State code. The constructor keeps the search criteria and rebuilds
 * the static code-to-label table. Exec builds parameters from the criteria, adding a fourth value
 * "1" unless the session version is hh2005, then runs the procedure and maps the labels.
 * GetInfoByState calls Exec and filters the rows in memory with a DataView row filter.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using MobileClassLibrary;
using DBUtility;

namespace Procedures
{
    /// <summary>
    /// 获得待处理单据
    /// </summary>
    public class P_HH_MyAudit
    {

        public static string ProcedureName = "P_HH_MyAudit";

        /// <summary>
        /// Search criteria belong to each instance; the shared state map is replaced only once
        /// fully built.
        /// </summary>
        private SearchHH81And05 searchhh81and05;

        /// <summary>
        /// Static, so every instance reads the same map; the keys are the text codes "0" to "3".
        /// </summary>
        public static Hashtable hashtable;//状态值

        #region 构造函数
        public P_HH_MyAudit(SearchHH81And05 sch81)
        {
            searchhh81and05 = sch81;
            Hashtable table = new Hashtable();
            table.Add("0", "普通");
            table.Add("1", "待审核");
            table.Add("2", "审核中");
            table.Add("3", "审核完成");
            hashtable = table;
        }
        #endregion

        private SqlParameter[] GetParam()
        {
            string[] strarr = null;
            // Values go in a fixed order: operate type, VchCode as text, operator id, then for any
            // version other than hh2005 the constant "1".
            if (App.softVertion == MobileClassLibrary.SoftVersion.hh2005)
            {

                strarr = new string[3] 
                {   
                    searchhh81and05.OperateType,
                    searchhh81and05.VchCode.ToString(),
                    searchhh81and05.Operatorid                
                };
            }
            else
            {
                strarr = new string[4] 
                {
                    
                    searchhh81and05.OperateType,
                    searchhh81and05.VchCode.ToString(),
                    searchhh81and05.Operatorid,
                    "1"
                    
                };

            }
            return Procedure.GetParameterAddWithValue(ProcedureName, strarr);

        }

        public DataTable Exec()
        {
            SqlParameter[] p = GetParam();
            DataTable dt = DbHelperSQL.ProductDbHelper().RunProdtable(ProcedureName, p);
            DataTable newdt = ChangeDisplayState(dt);
            return newdt;
        }

        /// <summary>
        /// 根据状态和单据类型,时间段进行筛选
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public DataTable GetInfoByState(string state, string vchcode, string begindate, string enddate)
        {
            // state starts the RowFilter expression, so it must itself be a valid condition; e.g.
            // state "State='1'" with vchcode "11" becomes "State='1' and vchtype='11'", and
            // vchcode "" or "0" adds no type filter.
            DataTable dt = Exec();
            string filterstate = state;
            if (vchcode != "" && vchcode != "0")
            {
                filterstate += string.Format(" and vchtype='{0}'",vchcode);
            }

            if (begindate != "")
            {
                // DateTime.Parse throws FormatException on unparseable text; a parsed date is
                // rewritten as yyyy-MM-dd so the comparison uses one fixed format.
                filterstate += string.Format(" and date>='{0}'", DateTime.Parse(begindate).ToString("yyyy-MM-dd"));
            }
            if (enddate != "")
            {
                filterstate += string.Format(" and date<='{0}'", DateTime.Parse(enddate).ToString("yyyy-MM-dd"));
            }

            DataView dv = dt.DefaultView;
            dv.RowFilter = filterstate;
            // ToTable copies only the rows that pass the filter into a new table.
            return dv.ToTable();
        }

        /// <summary>
        /// 改变状态
        /// </summary>
        /// <param name="dt"></param>
        private DataTable ChangeDisplayState(DataTable dt)
        {
            // A null result from the procedure passes straight through to Exec's caller.
            if (dt == null)
            {
                return null;
            }

            dt.Columns.Add("states");

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Looks up the label by the State value as text, e.g. State 2 uses key "2" and
                // gets "审核中".
                dt.Rows[i]["states"] = hashtable[dt.Rows[i]["State"].ToString()];
            }

            return dt;

        }
    }
}
