/*
 * Number-tidying helpers for quantities, prices, discounts and totals. Most methods round by
 * formatting with a custom pattern of optional digits and parsing the text back, which both limits
 * decimal places and drops trailing zeros. Zero is returned early because such a pattern formats
 * zero as an empty string, which decimal.Parse rejects. The LiteDt methods apply CutZero or
 * NumberUtils helpers in place to the cells of a DataTable.
 */
using System;
using System.Data;

namespace MobileClassLibrary
{
    /// <summary>
    /// 数字类型格式化
    /// </summary>
    public class DataFormat
    {
        //去掉末尾的0
        /// <summary>
        /// 杯具啊！保留小数点后2位餐叉也出现末尾4位数字！
        /// </summary>
        /// <param name="dec"></param>
        /// <returns></returns>
        public static decimal CutZero(decimal dec)
        {
            // Passing through double drops the decimal's stored scale, so 12.5000m comes back as
            // 12.5m; converting back to decimal keeps at most 15 significant digits, so longer
            // values are rounded.
            return Convert.ToDecimal(Convert.ToDouble(dec));
        }
        public static decimal CutZero(object value)
        {
            return Convert.ToDecimal(Convert.ToDouble(value));
        }

        /// <summary>
        ///  数据格式化方式处理方式
        ///  单价保留8位小数
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static decimal HHPrice(decimal number)
        {
            if (number == 0) { return number; }
            // Rounds to at most eight decimal places and omits trailing zeros, e.g. 3.120000001m
            // formats as "3.12" and parses back to 3.12m.
            string num = number.ToString("#.########");
            return decimal.Parse(num);
        }

        /// <summary>
        /// 数据格式化方式处理方式
        /// 折扣保留4位小数
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static decimal HHDiscount(decimal number)
        {
            if (number == 0) { return number; }
            // Same as HHPrice with four places: 0.85000m becomes 0.85m and 0.123456m becomes
            // 0.1235m.
            string num = number.ToString("#.####");
            return decimal.Parse(num);
        }

        public static decimal HHQty(decimal number)
        {
            return GetRoundQty(number);
        }

        public static decimal HHTotal(decimal number)
        {
            return GetRoundTotal(number);
        }

        public static decimal V3Price(decimal number)
        {
            if (number == 0) { return decimal.Round(number); }
            string num = number.ToString("#.####");
            return decimal.Parse(num);
        }

        public static decimal V3Discount(decimal number)
        {
            if (number == 0) { return decimal.Round(number); }
            string num = number.ToString("#.####");
            // A nonzero value that rounds to zero at four places, such as 0.00004m, formats as an
            // empty string, so it is returned as 0 instead of reaching decimal.Parse.
            if (string.IsNullOrEmpty(num))
            {
                return 0;
            }
            return decimal.Parse(num);
        }

        private static decimal GetRoundQty(decimal number)
        {
            if (number == 0)
            {
                return 0;
            }

            string num = number.ToString("#.####");
            return decimal.Parse(num);
        }

        public static decimal V3Qty(decimal number)
        {
            return GetRoundQty(number);
        }

        private static decimal GetRoundTotal(decimal number)
        {
            if (number == 0) { return number; }
            string num = number.ToString("#.##");

            // Same guard at two places: 0.004m formats as an empty string and yields 0.
            if (string.IsNullOrEmpty(num)) { return 0; }

            return decimal.Parse(num);
        }

        public static decimal V3Total(decimal number)
        {
            return GetRoundTotal(number);
        }

        /// <summary>
        /// 金额精确到小数点后两位
        /// </summary>
        /// <param name="dec"></param>
        /// <returns></returns>
        public static string GetTotal(decimal dec)
        {
            // decimal.Round without a mode rounds half to even, so 2.345m becomes 2.34m, not
            // 2.35m; "N2" then adds group separators from the current culture, e.g. "1,234.56"
            // under en-US.
            return decimal.Round(dec, 2).ToString("N2");
        }

        /// <summary>
        /// 四舍五入保留n小数点
        /// </summary>
        /// <param name="dec">数字</param>
        /// <param name="dig">保留几位小数点</param>
        /// <returns></returns>
        public static decimal RetDecimal(decimal dec, int dig)
        {
            // Rounds half away from zero, so 2.345m with dig 2 gives 2.35m, then strips trailing
            // zeros through CutZero, so 2.50m with dig 2 gives 2.5m.
            dec = decimal.Round(dec, dig, MidpointRounding.AwayFromZero);
            return DataFormat.CutZero(dec);
        }

        /// <summary>
        /// 去掉单据明细表上的不必要的零
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static DataTable LiteDt(DataTable dt)
        {
            if (dt == null) return dt;
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // Names are compared in upper case, so Price, price and PRICE all match; cells in
                // any other column are left untouched.
                if (dt.Columns[i].ColumnName.ToUpper() == "PREPRICE1" ||
                    dt.Columns[i].ColumnName.ToUpper() == "ORDERQTY"||
                    dt.Columns[i].ColumnName.ToUpper() == "FACTQTY"||
                    dt.Columns[i].ColumnName.ToUpper() == "DISCOUNT" || 
                    dt.Columns[i].ColumnName.ToUpper() == "QTY" || 
                    dt.Columns[i].ColumnName.ToUpper() == "PRICE" || 
                    dt.Columns[i].ColumnName.ToUpper() == "PRICE1" ||
                    dt.Columns[i].ColumnName.ToUpper() == "TOTAL" ||
                    dt.Columns[i].ColumnName.ToUpper() == "COSTPRICE")
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        // A DBNull cell converts to an empty string, so NULL cells are skipped and
                        // keep their value.
                        if (dt.Rows[j][i] != null && dt.Rows[j][i].ToString() != "")
                        {
                            Convert.ToDecimal(dt.Rows[j][i]);
                            dt.Rows[j][i] = DataFormat.CutZero(dt.Rows[j][i]);
                        }
                    }
            }
            return dt;
        }

        public static DataTable LiteDtcz(DataTable dt)
        {
            if (dt == null) return dt;
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // Only columns typed System.Decimal are touched; each non-empty cell is replaced
                // by NumberUtils.toRoundTrz of its text with 4 as the digit count.
                if (dt.Columns[i].DataType == System.Type.GetType("System.Decimal"))
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        if (dt.Rows[j][i] != null && dt.Rows[j][i].ToString() != "")
                        {
                            Convert.ToDecimal(dt.Rows[j][i]);
                            dt.Rows[j][i] = NumberUtils.toRoundTrz(dt.Rows[j][i].ToString(), 4);
                        }
                    }
            }
            return dt;
        }
        public static DataTable LiteDtcz(DataTable dt,int digits)
        {
            if (dt == null) return dt;
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                if (dt.Columns[i].DataType == System.Type.GetType("System.Decimal"))
                    for (int j = 0; j < dt.Rows.Count; j++)
                    {
                        if (dt.Rows[j][i] != null && dt.Rows[j][i].ToString() != "")
                        {
                            string rounmoney;
                            // Columns whose lower-cased name contains "price", such as UnitPrice,
                            // go through NumberUtils.SubStringBydigits; every other decimal column
                            // goes through NumberUtils.toRoundTrz, both with the caller's digits.
                            if (dt.Columns[i].ColumnName.ToLower().Contains("price"))
                            {
                                rounmoney = NumberUtils.SubStringBydigits(dt.Rows[j][i].ToString(), digits);
                            }
                            else
                            {
                                rounmoney = NumberUtils.toRoundTrz(dt.Rows[j][i].ToString(), digits);
                            }
                            dt.Rows[j][i] = rounmoney;
                        }
                    }
            }
            return dt;
        }
    }
}
