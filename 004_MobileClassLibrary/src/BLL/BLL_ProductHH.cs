/*
 * Reads small pieces of data for the handheld side: the earliest date stored in BakDly, a
 * product's base-unit price and discount through MB_p_hh_GetTracePrice, and a stock's type id
 * looked up by its full name. It also builds the list of account sets from the master database.
 * GetHHDBList filters that list by probing each set's own sysdata table and passing the stored
 * version marker through RetVersionByHH. All members are static and get a fresh helper on each
 * call, so no state is kept between calls.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using DBUtility;

namespace BLL
{
    /// <summary>
    /// 操作手持基础方法
    /// </summary>
    public class BLL_ProductHH
    {
        /// <summary>
        /// 获取数据库有数据起始日期
        /// </summary>
        public static string getZtStartDate()
        {
            // min over an empty table returns a single NULL; when the helper hands back null, the
            // method falls back to today's date.
            string sql = "select min(date) from BakDly";
            object date = DbHelperSQL.ProductDbHelper().GetSingle(sql);
            if (date != null)
            {
                DateTime dt = DateTime.Parse(date.ToString());
                return dt.ToString("yyyy-MM-dd");
            }
            // DateTime.Parse and ToShortDateString both follow the current culture, so only the
            // found path is fixed to yyyy-MM-dd; this fallback's format depends on the machine.
            return DateTime.Now.ToShortDateString();
        }
        /// <summary>
        /// 获取基本单位单价
        /// </summary>
        /// <param name="billtype">单据类型</param>
        public static decimal GetFirstUnitPrice(string ptypeid,string billtype,string btypeid)
        {
            MB_p_hh_GetTracePrice.param param = new MB_p_hh_GetTracePrice.param();
            // billtype must be a numeric string: Convert.ToInt32 throws FormatException otherwise,
            // and a null string gives 0.
            param.Billtype = Convert.ToInt32(billtype);
            param.Ptypeid = ptypeid;
            param.Unitindex = 1;
            param.Btypeid = btypeid;

            MB_p_hh_GetTracePrice mbPriceHelp = new MB_p_hh_GetTracePrice(param);
            Hashtable tbl = mbPriceHelp.Exec();

            // Convert.ToDecimal turns a missing "price" key (null) into 0 but throws on DBNull;
            // the value is then passed through HHPrice before it is returned.
            return MobileClassLibrary.DataFormat.HHPrice(Convert.ToDecimal(tbl["price"]));
        }

        //2013-02-26【添加通用方法】
        //获取单品单价及折扣率
        public static Hashtable GetPriceAndDiscount(string ptypeid, string billtype,string btypeid)
        {
            // Builds the same request as GetFirstUnitPrice but returns the whole result table
            // unformatted, so keys other than "price" stay available to the caller.
            MB_p_hh_GetTracePrice.param param = new MB_p_hh_GetTracePrice.param();
            param.Billtype = Convert.ToInt32(billtype);
            param.Ptypeid = ptypeid;
            param.Unitindex = 1;
            param.Btypeid = btypeid;

            MB_p_hh_GetTracePrice mbPriceHelp = new MB_p_hh_GetTracePrice(param);
            Hashtable tbl = mbPriceHelp.Exec();

            return tbl;
        }

        #region 2012-12-06【添加通用方法】
        /// <summary>
        /// 返回数据源帐套列表 库名、全称
        /// </summary>
        public static DataTable GetHHDBList()
        {
            // The account sets are read through the master helper, while each probe below runs
            // through the product helper and uses a three-part name.
            string sql = @"select dbname, fullname from graspcwzt";
            DataTable dtDBList = DbHelperSQL.MasterDbHelper().QueryTable(sql);
            dtDBList.Columns.Add(new DataColumn("order"));
            dtDBList.Columns.Add(new DataColumn("vertion"));
            DataRow dr = null;

            int j = 1;
            for (int i = 0; i < dtDBList.Rows.Count; i++)
            {
                string libray = dtDBList.Rows[i]["dbname"].ToString().ToLower();
                // The database name is lower-cased and bracketed so it can serve as the database
                // part of [db]..sysdata; a set with no subno 18 row yields null here.
                string sql_hh = string.Format("SELECT * FROM [{0}]..sysdata where subno = 18",libray);
                dr = DbHelperSQL.ProductDbHelper().QueryDataRow(sql_hh);

                if (dr == null)
                {
                    dtDBList.Rows[i].Delete();
                }
                else
                {
                    string sysver = RetVersionByHH(dr["SubValue"].ToString().Trim()).Trim();

                    if (string.IsNullOrEmpty(sysver))
                    {
                        dtDBList.Rows[i].Delete();
                    }
                    else
                    {
                        // Only kept rows get a version and an order; deleted rows are left without
                        // them.
                        dtDBList.Rows[i]["vertion"] = sysver;

                        // j counts only kept rows, so order stays consecutive: with three sets
                        // where the second is dropped, the others get 1 and 2.
                        dtDBList.Rows[i]["order"] = j++;
                    }
                }
            }

            return dtDBList;
        }

        /// <summary>
        /// 获取仓库类型 id
        /// </summary>
        /// <param name="stockName"></param>
        /// <returns></returns>
        public static string GetStockTypeID(string stockName)
        {
            // Single quotes are doubled because the name is spliced into an SQL literal; a null
            // name becomes an empty literal, fullname = ''.
            string safeName = stockName == null ? null : stockName.Replace("'", "''");
            string sql = " select top 1 typeId from stock where sonnum=0 and soncount=0 and fullname = '" + safeName + "'";
            // Without an ORDER BY, top 1 returns any one match when several stocks share a full
            // name; no match gives an empty string rather than null.
            object reval = DbHelperSQL.ProductDbHelper().GetSingle(sql);
            if (reval == null)
            {
                return string.Empty;
            }

            return reval.ToString();
        }

        /// <summary>
        /// 根据版本标识返回版本
        /// </summary>
        /// <param name="softVersion"></param>
        /// <returns></returns>
        private static string RetVersionByHH(string softVersion)
        {
            // An unmatched marker leaves the empty string, which GetHHDBList treats as a reason to
            // drop the set.
            string strRet = string.Empty;
            if (softVersion.Contains("GRASP922005"))
            {
                strRet = "hh2005";
            }
            else if (softVersion.Contains("GRASPHH36681"))
            {
                strRet = "hh366_81";
            }
            else if (softVersion.Contains("GRASPHH366J810290"))
            {
                strRet = "hh366_81";
            }
            else if (softVersion.Contains("GRASPHH366JJ810290"))
            {
                strRet = "hh366_81";
            }
            
            // This check starts a separate if, not a branch of the chain above, so a marker
            // matching both groups ends with the value set in this group.
            if(softVersion.Contains("GRASP2HH81"))
            {
                strRet = "hhⅡ_81";
            }
            else if(softVersion.Contains("GRASP2HHJ81"))
            {
                strRet = "hhⅡ_81";
            }else if(softVersion.Contains("GRASP2HHJJ81"))
            {
                strRet = "hhⅡ_81";
            }
            


            return strRet;
        }
        #endregion
    }
}
