/*
 * Fills a mobile page's price text box for HH accounts from a selected product, choosing the price
 * column from the customer's discount level in session "btype". Two private helpers map discount 1
 * to 4 to preprice1 to preprice4 and return an empty string for any other value. Each of the four
 * public setters calls one helper, then reads that column from an ObjectList selection or from the
 * first row of a DataTable and rounds it: 4 decimals for the 2005 setters, 2 for the 2008 ones. An
 * empty column name writes "0", and any other object type leaves the text box unchanged.
 */
using MobileClassLibrary;

using System.Web.UI.MobileControls;
using System.Web;
using System.Data.SqlClient;
using System.Data;

#region 业务类
public class ProductCommonByHH
{
    /// <summary>
    /// Decimal places passed to NumberUtils.toRoundTrz by the 2005 setters; the 2008 setters use
    /// hh2008digits.
    /// </summary>
    private const int hh2005digits = 4;
    private const int hh2008digits = 2;
    public ProductCommonByHH()
    {
    }

    /// <summary>
    /// 获得2005登录用户的价格显示类型
    /// </summary>
    /// <returns></returns>
    private static string GetPriceTypeBy2005()
    {
        // The session must hold a BType under "btype"; if it is missing, btype is null and reading
        // Discount throws.
        BType btype = (BType)HttpContext.Current.Session["btype"];
        string priceType = "";
        // Discount is compared as text, e.g. 3 gives "preprice3"; 0 or 5 match no case and leave
        // the result empty, which the setters turn into a price of "0".
        switch (btype.Discount.ToString())
        {
            case "1":
                priceType = "preprice1";
                break;
            case "2":
                priceType = "preprice2";
                break;
            case "3":
                priceType = "preprice3";
                break;
            case "4":
                priceType = "preprice4";
                break;
        }

        return priceType;
    }

    /// <summary>
    /// 设置销售价格
    /// </summary>
    /// <param name="txtPrice"></param>
    /// <param name="obj"></param>
    public static void SetSalePriceByCtr(TextBox txtPrice, object obj)
    {
        // SetSalePriceByCtr and SetBillPriceByCtr perform the same steps, so a change to one does
        // not reach the other unless it is repeated there.
        string priceType = GetPriceTypeBy2005();

        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs args = (ObjectListSelectEventArgs)obj;
            if (string.IsNullOrEmpty(priceType))
            {
                txtPrice.Text = "0";
            }
            else
            {
                // The selected list item's field named by priceType is rounded to hh2005digits
                // places.
                txtPrice.Text = NumberUtils.toRoundTrz(args.ListItem[priceType].ToString(), hh2005digits);
            }
        }

        // The two type checks are separate ifs, but an object can match only one of them, so at
        // most one branch writes the text box.
        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;
            if (string.IsNullOrEmpty(priceType))
            {
                txtPrice.Text = "0";
            }
            else
            {
                // Only the first row is read, so the table must hold at least one row.
                txtPrice.Text = NumberUtils.toRoundTrz(dt.Rows[0][priceType].ToString(), hh2005digits);
            }
        }
    }

    /// <summary>
    /// 设置开单价格
    /// </summary>
    /// <param name="txtPrice"></param>
    /// <param name="obj"></param>
    public static void SetBillPriceByCtr(TextBox txtPrice, object obj)
    {
        string priceType = GetPriceTypeBy2005();

        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs args = (ObjectListSelectEventArgs)obj;
            if (string.IsNullOrEmpty(priceType))
            {
                txtPrice.Text = "0";
            }
            else
            {
                txtPrice.Text = NumberUtils.toRoundTrz(args.ListItem[priceType].ToString(), hh2005digits);
            }
        }

        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;
            if (string.IsNullOrEmpty(priceType))
            {
                txtPrice.Text = "0";
            }
            else
            {
                txtPrice.Text = NumberUtils.toRoundTrz(dt.Rows[0][priceType].ToString(), hh2005digits);
            }
        }
    }

    /// <summary>
    /// 获得2008登录用户的价格显示类型
    /// </summary>
    /// <returns></returns>
    private static string GetPriceTypeBy2008()
    {
        // Same discount mapping as GetPriceTypeBy2005, including the empty result for unmatched
        // values.
        BType btype = (BType)HttpContext.Current.Session["btype"];
        string priceType = "";
        switch (btype.Discount.ToString())
        {
            case "1":
                priceType = "preprice1";
                break;
            case "2":
                priceType = "preprice2";
                break;
            case "3":
                priceType = "preprice3";
                break;
            case "4":
                priceType = "preprice4";
                break;
        }

        return priceType;
    }

    /// <summary>
    /// 设置销售价格
    /// </summary>
    /// <param name="txtPrice"></param>
    /// <param name="obj"></param>
    public static void SetSalePrice2008ByCtr(TextBox txtPrice, object obj)
    {
        // Same flow as the 2005 setters, but prices are rounded to hh2008digits (2) places.
        string priceType = GetPriceTypeBy2008();

        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs args = (ObjectListSelectEventArgs)obj;
            if (string.IsNullOrEmpty(priceType))
            {
                txtPrice.Text = "0";
            }
            else
            {
                txtPrice.Text = NumberUtils.toRoundTrz(args.ListItem[priceType].ToString(), hh2008digits);
            }
        }

        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;
            if (string.IsNullOrEmpty(priceType))
            {
                txtPrice.Text = "0";
            }
            else
            {
                txtPrice.Text = NumberUtils.toRoundTrz(dt.Rows[0][priceType].ToString(), hh2008digits);
            }
        }
    }

    /// <summary>
    /// 设置开单价格
    /// </summary>
    /// <param name="txtPrice"></param>
    /// <param name="obj"></param>
    public static void SetBillPrice2008ByCtr(TextBox txtPrice, object obj)
    {
        // Same steps as SetSalePrice2008ByCtr, also rounded to 2 places.
        string priceType = GetPriceTypeBy2008();

        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs args = (ObjectListSelectEventArgs)obj;
            if (string.IsNullOrEmpty(priceType))
            {
                txtPrice.Text = "0";
            }
            else
            {
                txtPrice.Text = NumberUtils.toRoundTrz(args.ListItem[priceType].ToString(), hh2008digits);
            }
        }

        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;
            if (string.IsNullOrEmpty(priceType))
            {
                txtPrice.Text = "0";
            }
            else
            {
                txtPrice.Text = NumberUtils.toRoundTrz(dt.Rows[0][priceType].ToString(), hh2008digits);
            }
        }
    }
}
#endregion
