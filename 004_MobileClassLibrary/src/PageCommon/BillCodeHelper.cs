/*
 * Generates the next bill number for a bill type and checks whether a number is already taken.
 * Which tables are used depends on whether the logged-in account type is V3 or HHuang. Each Create
 * method builds a prefix of the form header-yyyyMMdd, and GetMaxBillCode then finds the highest
 * existing code of the form prefix-NNNN. GetBillCode adds one to that code's four-digit suffix.
 * Nothing here reserves the new number; IsBillCodeAlreadyUsed is a separate count check for a
 * given code.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using MobileClassLibrary;

namespace PageCommon
{
    public class BillCodeHelper
    {
        //v3下面的单据头
        private const string V3_ORDER_HEADER = "M-XD";
        private const string V3_SALE_HEADER = "M-XK";
        private const string V3_BUY_HEADER = "M-JK";
        //hh下面的单据头
        private const string HH_ORDER_HEADER = "M-SHD";
        private const string HH_SALE_HEADER = "M-XS";
        private const string HH_BUY_HEADER = "M-JH";
       

        public BillCodeHelper()
        {

        }

        #region v3

        public static string V3_CreateOrder_BillCode()
        {
            // The current local date is part of the prefix, so the sequence starts again at 0001
            // each day.
            string orderHeader = string.Format("{0}-{1}", V3_ORDER_HEADER, GetNowDateTime());
            // 销售订单 selects orderindex for V3 or DlyNdxOrder for HHuang; any other bill type name
            // falls through to billindex or DlyNdx. The HH methods below follow the same path with
            // their own headers.
            string maxBillCode = GetMaxBillCode("销售订单", orderHeader);
            return GetBillCode(orderHeader, maxBillCode);
        }

        public static string V3_CreateSale_BillCode()
        {
            string saleHeader = string.Format("{0}-{1}", V3_SALE_HEADER, GetNowDateTime());
            string maxBillCode = GetMaxBillCode("销售出库单", saleHeader);
            return GetBillCode(saleHeader, maxBillCode);
        }

        public static string V3_CreateBuy_BillCode()
        {
            string buyBillHeader = string.Format("{0}-{1}", V3_BUY_HEADER, GetNowDateTime());
            string maxBillCode = GetMaxBillCode("采购入库单", buyBillHeader);
            return GetBillCode(buyBillHeader, maxBillCode);
        }

        #endregion v3

        #region hh

        public static string HH_CreateOrder_BillCode()
        {
            string orderHeader = string.Format("{0}-{1}", HH_ORDER_HEADER, GetNowDateTime());
            string maxBillCode = GetMaxBillCode("销售订单", orderHeader);
            return GetBillCode(orderHeader, maxBillCode);
        }

        public static string HH_CreateSale_BillCode()
        {
            string saleHeader = string.Format("{0}-{1}", HH_SALE_HEADER, GetNowDateTime());
            string maxBillCode = GetMaxBillCode("销售出库单", saleHeader);
            return GetBillCode(saleHeader, maxBillCode);
        }

        public static string HH_CreateBuy_BillCode()
        {
            string buyBillHeader = string.Format("{0}-{1}", HH_BUY_HEADER, GetNowDateTime());
            string maxBillCode = GetMaxBillCode("采购入库单", buyBillHeader);
            return GetBillCode(buyBillHeader, maxBillCode);
        }
        #endregion hh

        public static bool IsBillCodeAlreadyUsed(string billType, string billCode)
        {
            string connStr = DBUtility.DbHelperSQL.ProductDbHelper().GetConnStr();
            string sql = GetQueryCountSql(billType, billCode);
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                OpenDBConn(conn);
                DataTable dt = GetDataTable(sql, conn);
                // count(*) returns one row, so this branch only covers an empty result.
                if (dt.Rows.Count <= 0)
                    return false;
                if (Convert.ToInt16(dt.Rows[0][0]) > 0)
                    return true;
                else
                    return false;
            }
        }

        private static string GetQueryCountSql(string billType, string billCode)
        {            
            // The SQL text stays empty when the account type is neither V3 nor HHuang, and filling
            // the data table with empty command text throws.
            string sql = "";
            // Quotes are doubled here. GetQueryMaxSql's prefix is not escaped; it is built only
            // from the header constants and the date.
            billCode = billCode == null ? null : billCode.Replace("'", "''");
            if (App.LoginAccountTtype == AccountTtype.V3)
            {
                if ("销售订单".Equals(billType))
                {
                    sql = string.Format("select count(*) from orderindex where billcode='{0}'", billCode);
                }
                else
                {
                    sql = string.Format("select count(*) from billindex where billcode='{0}'", billCode);  
                }
            }
            if (App.LoginAccountTtype == AccountTtype.HHuang)
            {
                if ("销售订单".Equals(billType))
                {
                    sql = string.Format("select count(*) from DlyNdxOrder where number='{0}'", billCode);  
                }
                else
                {
                    sql = string.Format("select count(*) from DlyNdx where number='{0}'", billCode);  
                }
            }
            return sql;
        }

        private static string GetQueryMaxSql(string billType, string billCodeField)
        {
            string sql = "";
            if (App.LoginAccountTtype == AccountTtype.V3)
            {
                if ("销售订单".Equals(billType))
                {
                    // Each _ matches exactly one character, so only codes with four characters
                    // after prefix- count. For example, prefix-0012 matches, but prefix-12 and
                    // prefix-00012 do not. max compares strings, which agrees with numeric order
                    // only because that width is fixed.
                    sql = string.Format("select max(billcode) from orderindex where billcode like '{0}%' and billcode like '{0}-____'",
                                        billCodeField);
                }
                else
                {
                    sql = string.Format("select max(billcode) from billindex where billcode like '{0}%' and billcode like '{0}-____'",
                                        billCodeField);
                }
            }
            if (App.LoginAccountTtype == AccountTtype.HHuang)
            {
                if ("销售订单".Equals(billType))
                {
                    sql = string.Format("select max(number) from DlyNdxOrder where number like '{0}%' and number like '{0}-____'", 
                                        billCodeField);
                }
                else
                {
                    sql = string.Format("select max(number) from DlyNdx where number like '{0}%' and number like '{0}-____'",
                                        billCodeField);
                }
            }
            return sql;
        }

        private static void OpenDBConn(SqlConnection conn)
        {
            if (conn.State == ConnectionState.Closed)
            {
                conn.Open();
            }
        }

        private static DataTable GetDataTable(string sql, SqlConnection conn)
        {
            DataTable dt = new DataTable();
            SqlDataAdapter sda = new SqlDataAdapter(sql, conn);
            sda.Fill(dt);
            return dt;
        }

        private static string GetNowDateTime()
        {
            DateTime date = DateTime.Now;
            // yyyyMMdd gives eight zero-padded digits with no separators.
            return Convert.ToString(date.Date.ToString("yyyyMMdd"));
        }

        private static string GetMaxBillCode(string billType, string billCodeField)
        {
            string connStr = DBUtility.DbHelperSQL.ProductDbHelper().GetConnStr();
            string sql = GetQueryMaxSql(billType, billCodeField);
            using (SqlConnection conn = new SqlConnection(connStr))
            {
                OpenDBConn(conn);
                DataTable dt = GetDataTable(sql, conn);
                if (dt.Rows.Count <= 0)
                    return "";
                // max() over no matching rows still returns one row holding DBNull, whose ToString
                // is an empty string. A day with no bills therefore reaches GetBillCode with ""
                // rather than taking the Rows.Count branch.
                string maxBillCode = dt.Rows[0][0].ToString();
                return maxBillCode;
            }
        }

        private static string GetBillCode(string billCodeFore, string maxBillCode)
        {
            if (string.IsNullOrEmpty(maxBillCode))
                return string.Format("{0}-{1}", billCodeFore, "0001");

            // Removes prefix- to leave the suffix, and TryParse leaves num at 0 if the suffix is
            // not numeric, which gives 0001. Example: a maximum of prefix-0041 gives 41, then 42,
            // then 0042. PadLeft never shortens, so 9999 plus one gives the five-digit 10000.
            string tempCode = maxBillCode.Replace(billCodeFore + "-", "");
            int num = 0;
            int.TryParse(tempCode, out num);
            string newtempCode = Convert.ToString(num + 1).PadLeft(4, '0');

            return string.Format("{0}-{1}", billCodeFore, newtempCode);            
        }
    }
}
