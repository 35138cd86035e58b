/*
 * Keeps a QF mobile billing page's unit list and price box in step with the selected product,
 * using the session entries "ptype" (a PType) and "btype" (a BType). SetPtypeToSession stores a
 * PType built from a table, row or list selection. SetDUnit fills the unit list with the base
 * unit's price and, when a second unit exists, price × UnitRate1, then picks the selected unit.
 * SetSalePriceByCtr picks a tracked or discount-level price and passes it to RefreshUnitPrice,
 * which recomputes the unit prices and writes the new base price back to the session product.
 * Controls are found by the IDs "TBPrice", "lblUnit" and "SelectionListPrice" on the parent of the
 * list or text box.
 */
using System.Text;
using MobileClassLibrary;
using System.Data.SqlClient;
using System.Data;
using System.Web.UI.MobileControls;
using System.Web;

#region 数量处理类
public class ProductCommonByQf
{
    private const int digits = 2;
    public ProductCommonByQf()
    {
    }
    /// <summary>
    /// 设置单位换算和单价
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="drpUnit"></param>
    public static void SetDUnit(object obj, SelectionList drpUnit)
    {
        int digits = 2;//表示保留2位

        #region
        string price = "0";
        decimal unitRate = 0;
        string Unit1 = "";
        string Unit2 = "";


        bool isNormal = true;//是否唯一单位
        // Values from the session product are defaults; a DataTable or list selection then
        // overrides each value whose column is present.
        if (HttpContext.Current.Session["ptype"] != null)
        {
            PType pt = (PType)HttpContext.Current.Session["ptype"];
            price = pt.Price;
            Unit1 = pt.Unit1;
            Unit2 = pt.Unit2;
            unitRate = pt.UnitRate1;
        }
        // Clearing first keeps repeated calls from piling up items; each item's text is a unit
        // name and its value is that unit's price.
        drpUnit.Items.Clear();
        #endregion

        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;
            // recprice wins over price when both columns exist; the list-selection branch below
            // looks only at recprice.
            if (dt.Columns["recprice"] != null)
            {
                price = dt.Rows[0]["recprice"].ToString();
            }
            else if (dt.Columns["price"] != null)
            {
                price = dt.Rows[0]["price"].ToString();
            }
            if (dt.Columns["UnitRate1"] != null)
            {
                unitRate = decimal.Parse(dt.Rows[0]["UnitRate1"].ToString());
            }

            if (dt.Columns["unit1"] != null)
            {
                Unit1 = dt.Rows[0]["unit1"].ToString();
            }
            if (dt.Columns["unit2"] != null)
            {
                Unit2 = dt.Rows[0]["unit2"].ToString();
            }
            // Example: price "10" and UnitRate1 12 give items ("unit1", "10") and ("unit2",
            // toRoundTrz(120, 2)); decimal.Parse throws if price is not numeric.
            MobileListItem li = new MobileListItem(Unit1, price);
            drpUnit.Items.Add(li);
            if (Common.HasValue(Unit2))
            {
                MobileListItem li2 = new MobileListItem(Unit2, NumberUtils.toRoundTrz(decimal.Parse(price) * unitRate, digits));
                drpUnit.Items.Add(li2);
            }
        }



        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs args = (ObjectListSelectEventArgs)obj;
            if (args.ListItem["recprice"] != null)
            {
                price = args.ListItem["recprice"].ToString();
            }

            if (args.ListItem["UnitRate1"] != null)
            {
                unitRate = decimal.Parse(args.ListItem["UnitRate1"].ToString());
            }
            if (args.ListItem["unit1"] != null)
            {
                Unit1 = args.ListItem["unit1"].ToString();
            }
            if (args.ListItem["unit2"] != null)
            {
                Unit2 = args.ListItem["unit2"].ToString();
            }
            MobileListItem li = new MobileListItem(Unit1, price);
            drpUnit.Items.Add(li);
           
            if (Common.HasValue(Unit2))
            {
                MobileListItem li2 = new MobileListItem(Unit2, NumberUtils.toRoundTrz(decimal.Parse(price) * unitRate, digits));
                drpUnit.Items.Add(li2);
            }
        }

        // For a UnitNumByQF the price comes only from the session product (else "0"); the second
        // unit is selected when it equals SelectdUnit, and isNormal turns false so BigUnit's
        // default choice does not overwrite it.
        if (obj is UnitNumByQF)
        {
            UnitNumByQF mu = (UnitNumByQF)obj;
            MobileListItem li = new MobileListItem(mu.Unit1, price);
            drpUnit.Items.Add(li);
            drpUnit.SelectedIndex = 0;
            if (Common.HasValue(mu.Unit2))
            {
                MobileListItem li2 = new MobileListItem(mu.Unit2, NumberUtils.toRoundTrz((decimal.Parse(price) * decimal.Parse(mu.UnitRate1.ToString())), digits));
                drpUnit.Items.Add(li2);
                if (mu.Unit2 == mu.SelectdUnit)
                {
                    drpUnit.SelectedIndex = 1;
                }
            }
            if (drpUnit.Parent.FindControl("lblUnit") != null)
            {
                Label lblUnit = (Label)drpUnit.Parent.FindControl("lblUnit");
                if (drpUnit.SelectedIndex != -1)
                {
                    lblUnit.Text = drpUnit.Items[drpUnit.SelectedIndex].Text;
                }
                else
                {
                    // With no selection the label falls back to the first unit's text.
                    lblUnit.Text = drpUnit.Items[0].Text;
                }

            }
            isNormal = false;
        }

        // Every input other than UnitNumByQF, including unmatched types, gets BigUnit's default
        // selection.
        if (isNormal)
        {
            BigUnit(drpUnit);
        }
    }
    /// <summary>
    /// 刷新单位价格
    /// </summary>
    /// <param name="firstPrice"></param>
    /// <param name="drpUnit"></param>
    public static void RefreshUnitPrice(string firstPrice, SelectionList drpUnit)
    {
        // Expects drpUnit to hold at least one item, as SetDUnit leaves it; item 0 gets the
        // rounded base price and item 1, if present, price × UnitRate1.
        int digits = 2;//表示保留2位

        #region 
        string price = firstPrice;
        string Unit1 = "";
        string Unit2 = "";
        decimal unitRate = 0;
        // The unrounded firstPrice is also saved into the session product, so a later SetDUnit
        // starts from this price.
        if (HttpContext.Current.Session["ptype"] != null)
        {
            PType pt = (PType)HttpContext.Current.Session["ptype"];
            Unit1 = pt.Unit1;
            Unit2 = pt.Unit2;
            // With no session product unitRate stays 0, so a second unit's price becomes 0.
            unitRate = pt.UnitRate1;
            ((PType)HttpContext.Current.Session["ptype"]).Price = firstPrice;
        }
        #endregion

        drpUnit.Items[0].Value = NumberUtils.toRoundTrz(decimal.Parse(price), digits);
        if (drpUnit.Items.Count > 1)
        {
            drpUnit.Items[1].Value = NumberUtils.toRoundTrz(decimal.Parse(price) * unitRate, digits);
        }

        // The text box shows the selected unit's new price; when it is missing or nothing is
        // selected, only the list values change.
        TextBox TBPrice = (TextBox)drpUnit.Parent.FindControl("TBPrice");
        if (TBPrice != null && drpUnit.SelectedIndex != -1)
        {
            TBPrice.Text = drpUnit.Items[drpUnit.SelectedIndex].Value;
        }
    }
    /// <summary>
    /// 设置的默认的单位和价格
    /// </summary>
    /// <param name="drpUnit"></param>
    private static void BigUnit(SelectionList drpUnit)
    {
        // Needs App.LoginUser set; with HasTwoUnits and two units the second unit is selected and
        // its price written to TBPrice at 4 places, and without HasTwoUnits the selection is left
        // as it is.
        if (App.LoginUser.HasTwoUnits)
        {
            if (drpUnit.Items.Count > 1)
            {
                drpUnit.SelectedIndex = 1;
                TextBox TBPrice = (TextBox)drpUnit.Parent.FindControl("TBPrice");
                if (TBPrice != null)
                {
                    TBPrice.Text = NumberUtils.toRoundTrz(drpUnit.Items[1].Value, 4);
                }
            }
            else
            {
                drpUnit.SelectedIndex = 0;
            }
        }
        // The label shows the selected unit, or the first item if none is selected, so the list
        // must not be empty.
        if (drpUnit.Parent.FindControl("lblUnit") != null)
        {
            Label lblUnit = (Label)drpUnit.Parent.FindControl("lblUnit");
            if (drpUnit.SelectedIndex != -1)
            {
                lblUnit.Text = drpUnit.Items[drpUnit.SelectedIndex].Text;
            }
            else
            {
                lblUnit.Text = drpUnit.Items[0].Text;
            }

        }
    }
    /// <summary>
    /// 设置选择的商品到session中
    /// </summary>
    /// <param name="obj"></param>
    public static void SetPtypeToSession(object obj)
    {
        // A new PType replaces the stored one on each call; an unmatched object type stores an
        // empty PType.
        PType pt = new PType();
        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;
            pt.FullName = dt.Rows[0]["FullName"].ToString();
            pt.UserCode = dt.Rows[0]["UserCode"].ToString();
            pt.TypeId = dt.Rows[0]["TypeId"].ToString();
            pt.UnitRate1 = decimal.Parse(dt.Rows[0]["UnitRate1"].ToString());
            pt.Price = NumberUtils.toRoundTrz(dt.Rows[0]["recprice"].ToString(),4);
            pt.Unit1 = dt.Rows[0]["Unit1"].ToString();
            pt.Unit2 = dt.Rows[0]["Unit2"].ToString();
        }

        // A DataRow uses the column names PTypeId and price and keeps the price unrounded, while a
        // table or list selection uses TypeId and recprice rounded to 4 places.
        if (obj is DataRow)
        {
            DataRow dr = (DataRow)obj;
            pt.FullName = dr["FullName"].ToString();
            pt.UserCode = dr["UserCode"].ToString();
            pt.TypeId = dr["PTypeId"].ToString();
            pt.Price = dr["price"].ToString();
            pt.UnitRate1 = decimal.Parse(dr["UnitRate1"].ToString());
            pt.Unit1 = dr["Unit1"].ToString();
            pt.Unit2 = dr["Unit2"].ToString();
        }


        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs args = (ObjectListSelectEventArgs)obj;
            pt.FullName = args.ListItem["FullName"].ToString();
            pt.UserCode = args.ListItem["UserCode"].ToString();
            pt.Unit1 = args.ListItem["Unit1"].ToString();
            pt.Unit2 = args.ListItem["Unit2"].ToString();
            pt.TypeId = args.ListItem["TypeId"].ToString();
            pt.Price = NumberUtils.toRoundTrz(args.ListItem["recprice"].ToString(), 4);
            pt.UnitRate1 = decimal.Parse(args.ListItem["UnitRate1"].ToString());
        }

        HttpContext.Current.Session.Contents["ptype"] = pt;
    }
    /// <summary>
    /// 设置价格类型
    /// </summary>
    /// <returns></returns>
    private static string GetPriceType()
    {
        // Unlike the HH helpers, any other discount value falls back to preprice1.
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
            default:
                priceType = "preprice1";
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
        string priceType = GetPriceType();

        // The tracked price is queried before the type checks, for any obj, so session "ptype"
        // must already hold the selected product.
        string trackprice = GetTrackSalePrice();
        // 有跟踪价才保留两位，无跟踪价仍为空
        if (Common.HasValue(trackprice)) trackprice = NumberUtils.toRoundTrz(trackprice, 2);

        // A tracked price, when present, takes precedence over the discount-level price.
        if (obj is ObjectListSelectEventArgs)
        {
            ObjectListSelectEventArgs args = (ObjectListSelectEventArgs)obj;
            if (string.IsNullOrEmpty(priceType))
            {
                txtPrice.Text = "0";
            }
            else if (Common.HasValue(trackprice))
            {
                txtPrice.Text = trackprice;
            }
            else
            {
                txtPrice.Text = NumberUtils.toRoundTrz(args.ListItem[priceType].ToString(), 2);
            }
        }

        if (obj is DataTable)
        {
            DataTable dt = (DataTable)obj;
            if (string.IsNullOrEmpty(priceType))
            {
                txtPrice.Text = "0";
            }
            else if (Common.HasValue(trackprice))
            {
                txtPrice.Text = trackprice;
            }
            else
            {
                txtPrice.Text = NumberUtils.toRoundTrz(dt.Rows[0][priceType].ToString(), 2);
            }
        }

        // When a "SelectionListPrice" list sits beside the text box, its unit prices are
        // recomputed from the final text, which therefore must parse as a decimal.
        if (txtPrice.Parent.FindControl("SelectionListPrice") != null)
        {

            SelectionList ctrSelectionListPrice = (SelectionList)txtPrice.Parent.FindControl("SelectionListPrice");

            ProductCommonByQf.RefreshUnitPrice(txtPrice.Text, ctrSelectionListPrice);
        }

    }

    /// <summary>
    /// 获得跟踪销售价,如果没有返回"",那么就按照登录用户看到的销售价进行处理
    /// </summary>
    /// <returns></returns>
    public static string GetTrackSalePrice()
    {
        string saleprice = "";
        // Both session entries must be set; a missing one makes the TypeId read throw.
        BType btype = (BType)HttpContext.Current.Session["btype"];
        PType ptype = (PType)HttpContext.Current.Session["ptype"];
        // Points the static DBHelper at the current connection string before the query runs.
        DBHelper.connectionString = App.GetConStr();
        StringBuilder sql = new StringBuilder();
        sql.Append(" select SalePrice from tracksaleprice");
        sql.Append(" where ");
        sql.Append(" Btypeid = @btypeid ");
        sql.Append(" and ");
        sql.Append(" Ptypeid = @ptypeid ");
        SqlParameter[] parameter = new SqlParameter[2];
        parameter[0] = new SqlParameter("@btypeid", btype.TypeId);
        parameter[1] = new SqlParameter("@ptypeid", ptype.TypeId);
        // No result from GetSingle (null) gives an empty string, which callers read as no tracked
        // price.
        object obj = DBHelper.GetSingle(sql.ToString(), parameter);
        if (obj != null)
        {
            return obj.ToString();
        }
        else
        {
            return saleprice;
        }
    }
}
#endregion
