/*
 * Helpers for mobile bill entry. They normalise bill dates and obtain bill codes from the
 * MB_GetBillCode procedure. They look up VIP discounts and card details, and they validate text
 * typed into discount, price, quantity, total and product fields. One CheckData reports problems
 * by appending to a caller's error string and returning false. The other throws an Exception at
 * the first failed check, built from IsNotNull, IsNumber, IsPlus, CheckDecimalLength and
 * IsValidRange.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using DBUtility;
using MobileClassLibrary;
using Model;
using AppCodeCommon;

namespace MobileClassLibrary
{
    public class BillOperation
    {
        /// <summary>
        /// 校验并调整日期的合法性，转换成短日期格式
        /// </summary>
        /// <param name="dateStr"></param>
        /// <returns></returns>
        public static string DealWithDate(string dateStr)
        {
            // Any failure, invalid or unparseable, is shown through Common.MessageBox, and the
            // caller receives an empty string rather than an exception.
            try
            {
                PageChecker.CheckIsValidDate(dateStr);
                // ToShortDateString follows the current thread culture, so the returned text
                // format depends on it.
                dateStr = Convert.ToDateTime(dateStr).ToShortDateString();

                dateStr = dateStr.Trim();
                return dateStr;
            }
            catch (Exception e)
            {
                Common.MessageBox(e.Message);
                return "";
            }
        }

        /// <summary>
        /// 取单号
        /// </summary>
        /// <param name="con"></param>
        /// <param name="billName"></param>
        /// <param name="billDate"></param>
        /// <returns></returns>
        public static string GetBillCode(string con, string billName, DateTime billDate, AccountTtype zTtype)
        {
            // The bill date is split into two-digit month and day text; month 3, day 5 gives "03"
            // and "05". The short date string is also sent, and @BCode is declared as an output
            // parameter.
            SqlParameter[] param = new SqlParameter[6];
            param[0] = new SqlParameter("@Type", SqlDbType.Int);
            param[0].Value = (int)zTtype;
            param[1] = new SqlParameter("@BillName", SqlDbType.VarChar, 50);
            param[1].Value = billName;
            param[2] = new SqlParameter("@MONTH", SqlDbType.VarChar, 5);
            param[2].Value = billDate.ToString("MM");
            param[3] = new SqlParameter("@DAY", SqlDbType.VarChar, 5);
            param[3].Value = billDate.ToString("dd");
            param[4] = new SqlParameter("@Date", SqlDbType.VarChar, 20);
            param[4].Value = billDate.ToShortDateString();
            param[5] = new SqlParameter("@BCode", SqlDbType.VarChar, 200);
            param[5].Direction = ParameterDirection.Output;

            DBUtility.DbHelperSQL.ProductDbHelper().RunProcedure("MB_GetBillCode", param);

            // The generated code is read back from the @BCode output value after the procedure has
            // run.
            return param[5].Value.ToString();
        }

        public static string GetBillCode(string con, string billName, DateTime billDate,int type)
        {
            SqlParameter[] param = new SqlParameter[6];
            param[0] = new SqlParameter("@Type", SqlDbType.Int);
            param[0].Value = type;
            param[1] = new SqlParameter("@BillName", SqlDbType.VarChar, 50);
            param[1].Value = billName;
            param[2] = new SqlParameter("@MONTH", SqlDbType.VarChar, 5);
            param[2].Value = billDate.ToString("MM");
            param[3] = new SqlParameter("@DAY", SqlDbType.VarChar, 5);
            param[3].Value = billDate.ToString("dd");
            param[4] = new SqlParameter("@Date", SqlDbType.VarChar, 20);
            param[4].Value = billDate.ToShortDateString();
            param[5] = new SqlParameter("@BCode", SqlDbType.VarChar, 200);
            param[5].Direction = ParameterDirection.Output;

            DBUtility.DbHelperSQL.ProductDbHelper().RunProcedure("MB_GetBillCode", param);

            return param[5].Value.ToString();
        }


        /// <summary>
        /// 根据会员卡号，客户id，和商品id 去查最合算的折扣，即商品折扣 》 卡折扣》客户折扣》系统卡
        /// </summary>
        /// <param name="con"></param>
        /// <param name="zTType"></param>
        /// <param name="vipCode">会员卡号</param>
        /// <param name="ptypeId">商品id</param>
        /// <returns></returns>
        public static DataRow GetVipDiscount(string con, AccountTtype zTType, string vipCode, string ptypeId)
        {
            SqlParameter[] param = new SqlParameter[3];
            param[0] = new SqlParameter("@Type", SqlDbType.Int);
            param[0].Value = (int)zTType;
            param[1] = new SqlParameter("@MVipCode", SqlDbType.VarChar, 50);
            param[1].Value = vipCode;
            param[2] = new SqlParameter("@PtypeId", SqlDbType.VarChar, 50);
            param[2].Value = ptypeId;
            DataTable dt = DBUtility.DbHelperSQL.ProductDbHelper().RunProdtable("MB_GetVippreference", param);
            // Only the first row of the procedure's result is used; an empty result yields null,
            // which callers must check for.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }

        /// <summary>
        /// 检查数据是否合法
        /// </summary>
        /// <param name="str">要检查的数据</param>
        /// <param name="dataType">数据类型</param>
        /// <param name="error">错误消息</param>
        /// <returns></returns>
        public static bool CheckData(string str, DataType dataType, ref string error)
        {
            // The label only names the field in messages; a dataType not listed leaves it empty,
            // but the checks below still run.
            string type = "";
            switch (dataType)
            {
                case DataType.Discount:
                    type = "折扣";
                    break;
                case DataType.Price:
                    type = "价格";
                    break;
                case DataType.Qty:
                    type = "数量";
                    break;
                case DataType.Total:
                    type = "金额";
                    break;
                case DataType.Ptype:
                    type = "商品";
                    break;
            }

            // Only an exact empty string is caught here. Messages are appended to error with no
            // separator, so repeated calls build up the text.
            if (str == "")
            {
                error += type + "不能为空";
                return false;
            }
            // Product values skip the numeric test, so any non-empty product text passes.
            if (!IsDecimal(str) && dataType != DataType.Ptype)
            {
                error += type + "应该填入数字";
                return false;
            }
            switch (dataType)
            {
                case DataType.Price:
                case DataType.Qty:
                    // Negative prices and quantities are rejected, but zero passes; discounts and
                    // totals get no sign check in this variant.
                    if (Convert.ToDecimal(str) < 0)
                    {
                        error += type + "应该为正数";
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// 检查数据是否合法
        /// </summary>
        /// <param name="str">要检查的数据</param>
        /// <param name="type">数据类型</param>
        public static void CheckData(string str, string type)
        {
            // The checks run in order and the first failure throws. The type text is compared
            // exactly, so only "商品" skips the numeric checks and only "折扣" gets the range check.
            IsNotNull(str, type);

            if (type.Equals("商品"))
            {
                return;
            }

            IsNumber(str, type);

            IsPlus(str, type);
            CheckDecimalLength(str, type);

            if (type.Equals("折扣"))
            {
                // With min 0 and max 10 a discount must be above 0 and at most 10, so 10 passes
                // and 0 fails.
                IsValidRange(str, type, 0, 10);
            }
            return;
        }

        private static void CheckDecimalLength(string str, string type)
        {
            //考虑到小数点保留多位的情况，如金额为万元时，如果折扣保留位数较少，会造成折扣为0
            if (String.IsNullOrEmpty(Convert.ToDecimal(str).ToString("#.####")))
            {
                throw new Exception(type + "已经趋近于 ０");
            }
        }


        /// <summary>
        /// 检查商品是否填写
        /// </summary>
        /// <param name="ptype"></param>
        public static void CheckPtype(string ptype)
        {

            IsNotNull(ptype, "商品");
        }

        public static void IsNotNull(string str, string type)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new Exception(type + "不能为空");
            }
        }

        public static void IsNumber(string str, string type)
        {
            if (!IsDecimal(str))
            {
                throw new Exception(type + "应该填入数字");
            }
        }
        /// <summary>
        /// 参数是否为正值
        /// </summary>
        /// <param name="str"></param>
        /// <param name="type"></param>
        public static void IsPlus(string str,string type)
        {
            // Unlike the ref-error CheckData, zero is rejected here as well as negatives.
            if (Convert.ToDecimal(str) <= 0)
            {
                throw new Exception(type + "应该为正数");
            }
        }

        public static void IsValidRange(string text, string type, int min, int max)
        {
            double n = Convert.ToDouble(text);
            string errorMeg = string.Format("{0}应该填入{1}~{2}中的数值.", type, min, max);
            // The lower bound is exclusive and the upper bound inclusive: with 0 and 10, 9.5
            // passes and 10.5 fails.
            if (n <= min || n > max)
            {
                throw new Exception(errorMeg);
            }
        }

        /// <summary>
        /// 检查是否是decimal数值
        /// </summary>
        /// <param name="str">字符串</param>
        /// <returns></returns>
        public static bool IsDecimal(object str)
        {
            try
            {
                // Parsing uses the current culture, and any conversion exception is turned into
                // false instead of being thrown.
                Convert.ToDecimal(str);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        ///  根据卡号获取卡信息
        /// cardid，业务ID，卡名称，卡类型名称，卡有效期
        /// </summary>
        /// <param name="vipCode">会员卡号</param>
        internal static DataRow GetVipInfo(string vipCode)
        {
            // Single quotes in the card number are doubled and null becomes empty text before the
            // number is placed in the query literal.
            string sql = string.Format(
                @"select vc.cardid, vc.btypeid, b.fullname, vt.cardkind, vc.ValidDate
                 from vipcards vc,
                      btype b,
                      vipcardtypes vt
                where vc.btypeid = b.typeid
                  and vc.cardtypeid = vt.cardtypeid
                  and vc.cardno = '{0}'", (vipCode ?? "").Replace("'", "''"));

            return DBUtility.DbHelperSQL.ProductDbHelper().QueryDataRow(sql);
        }
    }

}
