/*
 * Loads bill detail rows through stored procedures and reshapes them in memory. GetHHCheckDetail
 * runs MB_p_hh_loaddly and then adds any column named in the GoodsInfo mapping that the result
 * lacks. GetList runs p_hh_LoadDly for a database and voucher code. GetGoodsList and GetBlankList
 * split a table by whether pfullname is empty, both through GetNewInfo, which copies the matching
 * rows into a new table. GetGoodsList can also append computed columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using DBUtility;
/// <summary>
/// Procedures 的摘要说明
/// </summary>
/// 

//注意过程名字写在了各具体方法里。不易理解维护。

namespace Procedures
{


    public class p_hh_LoadDly
    {
        private const string ProductName = "p_hh_LoadDly";

        /// <summary>
        /// 调用数据表
        /// </summary>
        /// <returns></returns>
        private DataTable GetList()
        {
            // This overload queries with the fixed values bakdly and 1.
            string dbname = "bakdly";
            double Vchcode = 1;
            SqlParameter[] parameters = new SqlParameter[] { 
                                                new SqlParameter("@dbname", dbname), 
                                                new SqlParameter("@Vchcode", Vchcode) };

            DataTable dt = new DataTable();
            dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(ProductName, parameters);
            return dt;
        }

        private static SqlParameter[] GetParam(string operatetype, string billtype, string procedurename)
        {
            // Takes two positional values, and GetHHCheckDetail passes its vchcode in the second
            // slot.
            string[] info = 
            {                              
			    operatetype,
                billtype
            };
            SqlParameter[] parameters = Procedure.GetParameterAddWithValue(procedurename, info);
            return parameters;
        
        }

        public static DataTable GetHHCheckDetail(string operatetype, string vchcode, string billtype)
        {
            string ProductName = "MB_p_hh_loaddly";            
            SqlParameter[] parameters = GetParam(operatetype, vchcode, ProductName);

            DataTable dtRet = DbHelperSQL.ProductDbHelper().RunProdtable(ProductName, parameters);

            // Columns are only added, never removed, so every mapped field name exists as a column
            // afterwards. In existing rows the added columns hold DBNull.
            dtRet = AddTableAtype(dtRet);
            
            return dtRet;
        }


        /// <summary>
        /// 调用数据表
        /// </summary>
        /// <returns></returns>
        public DataTable GetList(string dbname, double Vchcode)
        {
            SqlParameter[] parameters = new SqlParameter[] { 
                                                new SqlParameter("@dbname", dbname), 
                                                new SqlParameter("@Vchcode", Vchcode) };

            DataTable dt = new DataTable();
            dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable(ProductName, parameters);
            return dt;
        }

        /// <summary>
        /// 得到除去商品名称为空的行
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public DataTable GetGoodsList(List<bool> superfluity, DataTable dt)
        {
            DataTable blankdt=new DataTable();

            string selectBlankGoods = "";
            string strolum = "";
            // The filter reads pfullname<>'' and keeps rows with a non-empty product name.
            selectBlankGoods += string.Format("pfullname<>'{0}'", "");

            blankdt = GetNewInfo(dt, selectBlankGoods);
            
            // superfluity needs at least two entries, since indexes 0 and 1 are both read.
            if (superfluity[0])
            {
                strolum = "assistant";
                blankdt.Columns.Add(new DataColumn(strolum));
                //数量转化为辅(主)数量
                for (int i = 0; i < blankdt.Rows.Count; i++)
                {
                    decimal zhuchengbiao = Convert.ToDecimal(blankdt.Rows[i]["unitrate1"]);
                    // Divides the quantity by the unit rate, guarding against division by zero:
                    // Qty 24 with unitrate1 12 gives 2, and a rate of 0 gives 0.
                    blankdt.Rows[i][strolum] = zhuchengbiao != 0 ? Convert.ToDecimal(blankdt.Rows[i]["Qty"]) / zhuchengbiao : 0;
                }
            }


            if (superfluity[1])
            {
                strolum = "NPStutas";
                blankdt.Columns.Add(new DataColumn(strolum));
                //本品状态转化为赠品状态
                for (int i = 0; i < blankdt.Rows.Count; i++)
                {
                    string tempnumber = Convert.ToString(blankdt.Rows[i]["PStutas"]);
                    // A status of "0" or empty gives an empty cell, and any other status gives the
                    // text 赠品; for example, PStutas 1 marks the row 赠品.
                    blankdt.Rows[i][strolum] = (tempnumber == "0" || tempnumber == "") ? "" : "赠品";
                }
            }

            return blankdt;
        }

        /// <summary>
        /// 得到商品名称为空的行
        /// </summary>
        public DataTable GetBlankList(DataTable dt)
        {            
            string selectBlankGoods="";            
            // Selects the rows whose pfullname is exactly the empty string.
            selectBlankGoods += string.Format("pfullname='{0}'", "");

            return GetNewInfo(dt, selectBlankGoods);
        }


        #region 获取表的ztType使用

        /// <summary>
        /// 得到表的转化信息
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="selectBlank"></param>
        /// <returns></returns>
        private static DataTable GetNewInfo(DataTable dt, string selectBlank)
        {            
            DataRow[] rows = dt.Select(selectBlank);

            // The copy's columns get only names, so they take DataTable's default string type and
            // non-null values are stored as text. The source table is not changed.
            DataTable newTable = new DataTable();
            foreach (DataColumn dc in dt.Columns)
            {
                newTable.Columns.Add(dc.ColumnName);
            }
            foreach (DataRow dr in rows)
            {
                // ItemArray keeps the source column order, which matches the copied columns one
                // for one.
                newTable.Rows.Add(dr.ItemArray);
            }

            return newTable;
        }


        /// <summary>
        /// 为单据表增加类型专用列
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private static DataTable AddTableAtype(DataTable dt)
        {
            if (dt == null)
            {
                return null;
            }
            // Uses the mapping from GoodsInfo's string-argument constructor, which includes the
            // warehouse and account captions.
            GoodsInfo gi = new GoodsInfo("81");
            Hashtable ht = gi.GetColumns();

            foreach (DictionaryEntry entry in ht)
            {
                // Hashtable order is unspecified, so the order in which columns are added is not
                // fixed.
                if (!dt.Columns.Contains(entry.Value.ToString()))
                {
                    dt.Columns.Add(entry.Value.ToString());                    
                }
            }
            return dt;
        }



        #endregion

    }
}
