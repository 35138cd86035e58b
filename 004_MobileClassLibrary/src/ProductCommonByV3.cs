/*
 * Fills a price text box from a product row, choosing the price column by the price type of the
 * BType kept in session under "btype". Both public methods take either an ObjectList selection or
 * a DataTable, read the chosen column and round it with NumberUtils.toRoundTrz to two digits. The
 * two methods hold the same code.
 */
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using System.Web.UI.WebControls.WebParts;

public class ProductCommonByV3
{
    /// <summary>
    /// Decimal places passed to toRoundTrz.
    /// </summary>
    private const int digits = 2;
   

    
    
    public ProductCommonByV3()
	{  
	}
    private static string GetPriceType()
    {
        MobileClassLibrary.BType _btype = (MobileClassLibrary.BType)HttpContext.Current.Session["btype"];
        string rtn = "";
        // Price types 1 to 4 map to preprice1 to preprice4; any other value, e.g. 0 or 7, falls
        // back to preprice1, so the result is never empty.
        switch (_btype.PriceType.ToString())
        { 
            case "1":
                rtn = "preprice1";
                break;
            case "2":
                rtn = "preprice2";
                break;
            case "3":
                rtn = "preprice3";
                break;
            case "4":
                rtn = "preprice4";
                break;
            default:
                rtn = "preprice1";
                break;
        }
        return rtn;
    }
    public static void SetSalePriceByCtr(TextBox txtPrice, object obj)
    {
        string pricetype = GetPriceType();
        
        // If obj is neither type, the text box keeps its old text.
        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs orow = (ObjectListSelectEventArgs)obj;
            if (string.IsNullOrEmpty(pricetype))
            { 
                txtPrice.Text = "0";
                return;
            }
            
            txtPrice.Text = NumberUtils.toRoundTrz(orow.ListItem[pricetype].ToString(), digits);
        }
        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;
            if (string.IsNullOrEmpty(pricetype))
            {
                txtPrice.Text = "0";
                return;
            }
            
            // Only the first row of the table is read, so the table needs at least one row.
            txtPrice.Text = NumberUtils.toRoundTrz(dt.Rows[0][pricetype].ToString(), digits); 
        }
    }

    public static void SetBillPriceByCtr(TextBox txtPrice, object obj)
    {
        string pricetype = GetPriceType();

        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs orow = (ObjectListSelectEventArgs)obj;
            if (string.IsNullOrEmpty(pricetype))
            {
                txtPrice.Text = "0";
                return;
            }

            txtPrice.Text = NumberUtils.toRoundTrz(orow.ListItem[pricetype].ToString(), digits);
        }
        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;
            if (string.IsNullOrEmpty(pricetype))
            {
                txtPrice.Text = "0";
                return;
            }

            // Same as the sale price: the first row's column for the session price type, rounded
            // to two digits.
            txtPrice.Text = NumberUtils.toRoundTrz(dt.Rows[0][pricetype].ToString(), digits);
        }

    }
 
   
}
