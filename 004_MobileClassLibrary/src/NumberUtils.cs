/*
 * Converts null or blank values to decimal or int with a fixed fallback, and turns decimals into
 * trimmed text by rounding away from zero and then dropping trailing fractional zeros. The text
 * helpers search the output of ToString for '.', and ToString follows the current culture, so they
 * rely on '.' being the decimal separator. Non-blank text that is not numeric is passed to Parse,
 * which throws instead of falling back.
 */
using System;

/// <summary>
/// 数字类操做 - 将null 转化为 0 ，
/// </summary>
public class NumberUtils
{
    /// <summary>
    /// Instances hold no state; every other member is static.
    /// </summary>
    public NumberUtils()
	{
       
	}

    #region 将NULL或空字符 转为 decimal 为 「0」
    /// <summary>
    /// 将NULL或空字符 转为 decimal 为 「0」
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static decimal toDecimalEZero(object value)
    {
        if (value == null)
            return 0;

        // Whitespace-only text such as "  " also gives 0. Any other text must parse as a decimal,
        // so "abc" makes decimal.Parse throw FormatException.
        if (string.IsNullOrEmpty(value.ToString().Trim()))
            return 0;


        return decimal.Parse(value.ToString());
    }

    #endregion


    #region 将NULL或空字符 转为 decimal 为 「1」

    /// <summary>
    /// 将NULL或空字符 转为 decimal 为 「1」
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static decimal toDecimalEOne(object value)
    {
        // Same checks as toDecimalEZero, but null or blank input yields 1.
        if (value == null)
            return 1;

        if (string.IsNullOrEmpty(value.ToString().Trim()))
            return 1;
        return decimal.Parse(value.ToString());
    }
    #endregion

    #region 将NULL或空字符 转为 int 为 「0」
    /// <summary>
    /// 将NULL或空字符 转为 integer 为 「0」
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int toIntEZero(object value)
    {
        if (value == null)
            return 0;

        if (string.IsNullOrEmpty(value.ToString().Trim()))
            return 0;
        // int.Parse rejects a fractional part, so "2.5" throws FormatException instead of being
        // truncated.
        return int.Parse(value.ToString());
    }

    #endregion

    #region 删除小数点后的所有零
    /// <summary>
    /// 删除小数点及其后的部分
    /// </summary>
    /// <param name="strvalue"></param>
    /// <returns></returns>
    public static string toCutZero(decimal strvalue)
    {
        // The fraction is cut off, not rounded. For example, 12.50m gives "12.50" and then "12",
        // and -0.5m gives "-0".
        string strString = strvalue.ToString();
        int num = strString.IndexOf('.');
        if (num == -1)
        {
            return strString;
        }
        return strString.Substring(0, num);
    }

    /// <summary>
    /// 删除小数点及其后的部分
    /// </summary>
    /// <param name="strvalue"></param>
    /// <returns></returns>
    public static string toCutZero(string strvalue)
    {
        string strString = strvalue;
        int num = strString.Length;
        // Scans from the end for the last '.', so "1.2.3" becomes "1.2" and "3.14" becomes "3".
        // The loop stops before index 0, so ".5" is returned unchanged, and null input throws
        // NullReferenceException when Length is read.
        for (int i = strString.Length - 1; i > 0; i--)
        {
            if (strString.Substring(i, 1) == ".")
            {
                num = i;
                break;
            }
        }
        strString = strString.Substring(0, num);
        return strString;
    }
    #endregion


    #region 去掉小数点后的所有零
    /// <summary>
    /// 四舍五入后去掉小数点后末尾的零
    /// </summary>
    /// <param name="value"></param>
    /// <param name="decimals"></param>
    /// <returns></returns>
    public static string toRoundTrz(decimal value, int decimals)
    {
        // AwayFromZero rounding sends 2.345 to 2.35 and -2.345 to -2.35 at two decimals, where
        // banker's rounding would give 2.34 and -2.34.
        string strString = decimal.Round(value, decimals, MidpointRounding.AwayFromZero).ToString();
        //去掉数值后面的0
        int num = strString.Length - 1;
        int s = strString.IndexOf('.');
        if (s == -1)
        {
            // When there is no point, the rounded text is returned as it is.
            return strString;
        }
        // Walks back to the last character that is not '0'. For example, "2.500" keeps "2.5",
        // while "3.000" stops at the point and keeps "3.", whose point is removed below.
        for (int i = strString.Length - 1; i > 0; i--)
        {
            if (strString.Substring(i, 1) != "0")
            {
                num = i;
                break;
            }
        }
        strString = strString.Substring(0, num + 1);
        if (strString.EndsWith("."))
        {
            // Replace strips every '.', but at this point the only one left is the final
            // character.
            strString = strString.Replace(".", string.Empty);
        }
        return strString;
    }

    /// <summary>
    /// 去掉小数点后的所有零
    /// </summary>
    /// <param name="value"></param>
    /// <param name="decimals"></param>
    /// <returns></returns>
    public static decimal RoundTrz(decimal value, int decimals)
    {
        // Does the same trimming as toRoundTrz and then parses the text back, so the result keeps
        // the rounded value and drops its trailing zeros; for example, 2.500m comes back as 2.5m.
        string strString = decimal.Round(value, decimals, MidpointRounding.AwayFromZero).ToString();
        //去掉数值后面的0
        int num = strString.Length - 1;
        int s = strString.IndexOf('.');
        if (s == -1)
        {
            // As in toRoundTrz, this returns the rounded value when the rounded text has no
            // point.
            return decimal.Round(value, decimals, MidpointRounding.AwayFromZero);
        }
        for (int i = strString.Length - 1; i > 0; i--)
        {
            if (strString.Substring(i, 1) != "0")
            {
                num = i;
                break;
            }
        }
        strString = strString.Substring(0, num + 1);
        if (strString.EndsWith("."))
        {
            strString = strString.Replace(".", string.Empty);
        }
        return decimal.Parse(strString);
    }

    /// <summary>
    /// 同上
    /// </summary>
    /// <param name="value"></param>
    /// <param name="decimals"></param>
    /// <returns></returns>
    public static decimal RoundTrz(string value, int decimals)
    {
        // Only the exact empty string becomes "0". Null reaches decimal.Parse and throws
        // ArgumentNullException, and whitespace-only text throws FormatException.
        value = (value == "" ? "0" : value);
        string strString = decimal.Round(decimal.Parse(value), decimals, MidpointRounding.AwayFromZero).ToString();
        //去掉数值后面的0
        int num = strString.Length - 1;
        int s = strString.IndexOf('.');
        if (s == -1)
        {
            return decimal.Parse(strString);
        }
        for (int i = strString.Length - 1; i > 0; i--)
        {
            if (strString.Substring(i, 1) != "0")
            {
                num = i;
                break;
            }
        }
        strString = strString.Substring(0, num + 1);
        if (strString.EndsWith("."))
        {
            strString = strString.Replace(".", string.Empty);
        }
        return decimal.Parse(strString);
    }

    /// <summary>
    /// 按小数位数切分 如345.32455按4截取得到345.3245
    /// </summary>
    /// <param name="value"></param>
    /// <param name="decimals"></param>
    /// <returns></returns>
    public static string SubStringBydigits(string value, int decimals)
    {
        int num = value.IndexOf('.');
        if (num != -1)
        {
            // Truncates without rounding. For "345.32455" with 4, the point is at index 3 and 9 -
            // 3 = 6 > 5, so the result is "345" + ".3245"; text with no point, or with few enough
            // digits, is returned unchanged.
            if (value.Length - num > decimals + 1)
            {
                value = value.Substring(0, num) + value.Substring(num, decimals + 1);
            }
        }
        return value;
    }

    /// <summary>
    ///  按小数位数四舍五入并去掉末尾的零，空值返回「0」
    /// </summary>
    /// <param name="strvalue"></param>
    /// <param name="decimals"></param>
    /// <returns></returns>
    public static string toRoundTrz(string strvalue, int decimals)
    {
        // Null or empty text yields "0"; any other text goes to decimal.Parse, so non-numeric
        // input throws.
        if (string.IsNullOrEmpty(strvalue))
        {
            return "0";
        }
        decimal value = decimal.Parse(strvalue);
        string strString = decimal.Round(value, decimals, MidpointRounding.AwayFromZero).ToString();
        //去掉数值后面的0
        int num = strString.Length - 1;
        int s = strString.IndexOf('.');
        if (s == -1)
        {
            // When the rounded text has no point, the rounded text is returned as it is.
            return strString;
        }
        for (int i = strString.Length - 1; i > 0; i--)
        {
            if (strString.Substring(i, 1) != "0")
            {
                num = i;
                break;
            }
        }
        strString = strString.Substring(0, num + 1);
        if (strString.EndsWith("."))
        {
            strString = strString.Replace(".", string.Empty);
        }
        return strString;
    }
    #endregion

    #region end
    /// <summary>
    /// 四舍五入后只删除小数部分末尾的零
    /// </summary>
    /// <param name="strvalue"></param>
    /// <param name="decimals"></param>
    /// <returns></returns>
    public static string toRoundEndTrz(string strvalue, int decimals)
    {
        if (string.IsNullOrEmpty(strvalue))
        {
            return "0";
        }
        decimal value = decimal.Parse(strvalue);
        string strString = decimal.Round(value, decimals, MidpointRounding.AwayFromZero).ToString();
        //去掉数值后面的0
        int num = strString.Length - 1;
        int s = strString.IndexOf('.');
        if (s == -1)
        {
            return strString;
        }
        // num starts at the point and the scan never goes left of it, so only fractional zeros are
        // dropped. For example, "100.00" becomes "100." and then "100", and the integer zeros
        // stay.
        num = s;
        for (int i = strString.Length - 1; i > s; i--)
        {
            if (strString.Substring(i, 1) != "0")
            {
                num = i;
                break;
            }
        }
        strString = strString.Substring(0, num + 1);
        if (strString.EndsWith("."))
        {
            strString = strString.Replace(".", string.Empty);
        }
        return strString;
    }
    #endregion
}
