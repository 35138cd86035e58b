/*
 * Rounds numeric columns of a DataTable in place using MobileClassLibrary.DataFormat rules,
 * walking each row through every named column list. RoundV3 applies the V3 quantity and total
 * formats, and RoundHH applies the HH quantity, price and total formats. Names not present in the
 * table are skipped, and the same table instance is returned.
 */
using System;
using System.Data;

/// <summary>
///PrecisionHelper 的摘要说明
/// </summary>
public class PrecisionHelper
{
    public PrecisionHelper()
    {
    }

    /// <summary>
    /// Quantity columns go through V3Qty and money columns through V3Total. Empty cells, including
    /// DBNull whose text is empty, count as 0 and become a formatted zero. Text that is not a
    /// decimal makes Decimal.Parse throw, leaving earlier rows already changed.
    /// </summary>
    public static DataTable RoundV3(DataTable dt, string[] digitalArray, string[] moneyArray)
    {
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            for (int j = 0; j < digitalArray.Length; j++)
            {
                string fieldName = digitalArray[j];
                if (dt.Columns.Contains(fieldName))
                {
                    string StrValue = dt.Rows[i][fieldName].ToString();
                    StrValue = string.IsNullOrEmpty(StrValue) ? "0" : StrValue;
                    decimal decValue = Decimal.Parse(StrValue);

                    dt.Rows[i][fieldName] = MobileClassLibrary.DataFormat.V3Qty(decValue);
                }

            }
            for (int m = 0; m < moneyArray.Length; m++)
            {
                string fieldName = moneyArray[m];
                if (dt.Columns.Contains(fieldName))
                {
                    string StrValue = dt.Rows[i][fieldName].ToString();
                    StrValue = string.IsNullOrEmpty(StrValue) ? "0" : StrValue;
                    decimal decValue = Decimal.Parse(StrValue);

                    dt.Rows[i][fieldName] = MobileClassLibrary.DataFormat.V3Total(decValue);

                }
            }
        }
        return dt;
    }
    /// <summary>
    /// Same loop as RoundV3 but with three lists: amounts use HHQty, prices HHPrice and money
    /// HHTotal. A column named in more than one list is rounded once per list, in that order.
    /// </summary>
    public static DataTable RoundHH(DataTable dt, string[] amountArray,string[] priceArray, string[] moneyArray)
    {
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            for (int j = 0; j < amountArray.Length; j++)
            {
                string fieldName = amountArray[j];
                if (dt.Columns.Contains(fieldName))
                {
                    string StrValue = dt.Rows[i][fieldName].ToString();
                    StrValue = string.IsNullOrEmpty(StrValue) ? "0" : StrValue;
                    decimal decValue = Decimal.Parse(StrValue);

                    dt.Rows[i][fieldName] = MobileClassLibrary.DataFormat.HHQty(decValue);
                }

            }
            for (int j = 0; j < priceArray.Length; j++)
            {
                string fieldName = priceArray[j];
                if (dt.Columns.Contains(fieldName))
                {
                    string StrValue = dt.Rows[i][fieldName].ToString();
                    StrValue = string.IsNullOrEmpty(StrValue) ? "0" : StrValue;
                    decimal decValue = Decimal.Parse(StrValue);

                    dt.Rows[i][fieldName] = MobileClassLibrary.DataFormat.HHPrice(decValue);
                }

            }
            for (int m = 0; m < moneyArray.Length; m++)
            {
                string fieldName = moneyArray[m];
                if (dt.Columns.Contains(fieldName))
                {
                    string StrValue = dt.Rows[i][fieldName].ToString();
                    StrValue = string.IsNullOrEmpty(StrValue) ? "0" : StrValue;
                    decimal decValue = Decimal.Parse(StrValue);

                    dt.Rows[i][fieldName] = MobileClassLibrary.DataFormat.HHTotal(decValue);

                }
            }
        }
        return dt;
    }
}
