/// <summary>
/// Fills mobile form controls with unit and price choices for a chosen product, and builds an order
/// detail row from the page's inputs. SetPtypeUnit and DisplayPtypeTwoUnits fill a unit list and a
/// price list whose positions line up: index 0 is the first unit and index 1 the second. GetDetails
/// later finds controls on the page by ID and reads the product stored in the session under
/// "ptype". It also parses the typed price, quantity and discount, and returns a new row of the
/// given table. Shared state comes from App's login settings and from the session.
/// </summary>
public class V3Common
{
    #region 构造函数
    public V3Common()
    {
    }
    #endregion
    #region 设置商品单位
    /// <summary>
    /// 设置商品单位及单价
    /// </summary>
    /// <param name="e"></param>
    /// <param name="drpUnit1"></param>
    /// <param name="SelectionListPrice1"></param>
    /// <param name="lblUnit1"></param>
    /// <param name="TBPrice"></param>
    public static void SetPtypeUnit(System.Web.UI.MobileControls.ObjectListSelectEventArgs e,
        System.Web.UI.MobileControls.SelectionList drpUnit1,
        System.Web.UI.MobileControls.SelectionList SelectionListPrice1,
        System.Web.UI.MobileControls.Label lblUnit1,
        System.Web.UI.MobileControls.TextBox TBPrice)
    {
        // The lists are refilled only for the normal account type; for other types every control
        // is left as it was.
        if (App.LoginAccountTtype == MobileClassLibrary.AccountTtype.Normal)
        {
            drpUnit1.Items.Clear();
            System.Web.UI.MobileControls.MobileListItem lis1 = new System.Web.UI.MobileControls.MobileListItem();
            lis1.Text = e.ListItem["unit1"].ToString();
            // The first unit's value is its rate of 1, which matches the second unit's value of
            // UnitRate1.
            lis1.Value = "1";
            drpUnit1.Items.Add(lis1);
            lblUnit1.Text = e.ListItem["unit1"].ToString();
            SelectionListPrice1.Items.Clear();
            System.Web.UI.MobileControls.MobileListItem lis2 = new System.Web.UI.MobileControls.MobileListItem();
            lis2.Text = e.ListItem["unit1"].ToString();
            // The first unit's price entry carries the price box text unchanged.
            lis2.Value = TBPrice.Text;
            SelectionListPrice1.Items.Add(lis2);

            // In two-unit mode the second unit is always added to the unit list, even with a blank
            // name. It gets a price entry only when its trimmed name is non-empty, so the two
            // lists can differ in length.
            if (App.LoginUser.HasTwoUnits)
            {
                System.Web.UI.MobileControls.MobileListItem lis3 = new System.Web.UI.MobileControls.MobileListItem();
                lis3.Text = e.ListItem["unit2"].ToString();
                lis3.Value = e.ListItem["UnitRate1"];
                drpUnit1.Items.Add(lis3);
                if (!string.IsNullOrEmpty(e.ListItem["unit2"].ToString().Trim()))
                {
                    System.Web.UI.MobileControls.MobileListItem lis4 = new System.Web.UI.MobileControls.MobileListItem();
                    lis4.Text = e.ListItem["unit2"].ToString();
                    // Second-unit price is rate times base price, rounded to 4 places, e.g. rate
                    // 12 at price 2.5 gives 30. A non-numeric price box counts as 0.
                    decimal decPrice = new decimal(0);
                    decimal.TryParse(TBPrice.Text, out decPrice);
                    lis4.Value = NumberUtils.toRoundTrz(decimal.Parse(e.ListItem["UnitRate1"].ToString()) * decPrice, 4);
                    SelectionListPrice1.Items.Add(lis4);
                }
            }
            // After each refill, both lists point back at the first unit.
            drpUnit1.SelectedIndex = 0;
            SelectionListPrice1.SelectedIndex = 0;
        }
    }
    #endregion
    #region 有两种单位
    /// <summary>
    /// 有两种单位
    /// </summary>
    /// <param name="drpUnit1"></param>
    /// <param name="SelectionListPrice1"></param>
    /// <param name="lblUnit1"></param>
    public static void DisplayPtypeTwoUnits(int i,
        System.Collections.Hashtable hsTable, MobileClassLibrary.PtypeDt ptypeDt1,
        System.Web.UI.MobileControls.SelectionList drpUnit1,
        System.Web.UI.MobileControls.SelectionList SelectionListPrice1,
        System.Web.UI.MobileControls.Label lblUnit1)
    {
        // Appends the second unit to a unit list that should already hold the first. It then
        // restores the choice saved in hsTable for this row.
        System.Web.UI.MobileControls.MobileListItem lis2 = new System.Web.UI.MobileControls.MobileListItem();
        lis2.Text = ptypeDt1.Rows[i]["unit2"].ToString();
        lis2.Value = ptypeDt1.Rows[i]["UnitRate2"].ToString();
        drpUnit1.Items.Add(lis2);
        // hsTable is keyed by the row's "No" column. gup.No is the saved index, applied to both
        // lists so that unit and price stay paired.
        MobileClassLibrary.GetUnitPrice gup = ((MobileClassLibrary.GetUnitPrice)hsTable[ptypeDt1.Rows[i]["No"]]);
        drpUnit1.SelectedIndex = gup.No;
        System.Web.UI.MobileControls.MobileListItem lis3 = new System.Web.UI.MobileControls.MobileListItem();
        lis3.Text = gup.Unit1;
        lis3.Value = gup.Price1.ToString();
        SelectionListPrice1.Items.Add(lis3);
        if (!string.IsNullOrEmpty(gup.Unit2))
        {
            System.Web.UI.MobileControls.MobileListItem lis4 = new System.Web.UI.MobileControls.MobileListItem();
            lis4.Text = gup.Unit2;
            lis4.Value = gup.Price2.ToString();
            SelectionListPrice1.Items.Add(lis4);
        }
        SelectionListPrice1.SelectedIndex = gup.No;
        // The label shows the text of the selected price entry, which is the chosen unit's name.
        lblUnit1.Text = SelectionListPrice1.Selection.Text;
    }
    #endregion

    #region 获取商品信息
    public static System.Data.DataRow GetDetails(MobileClassLibrary.PtypeDt ptypeDt, System.Web.UI.MobileControls.MobilePage page)
    {
        // Controls are looked up by fixed IDs and cast to fixed types, so the page must contain
        // controls with exactly these IDs and types.
        System.Web.UI.MobileControls.SelectionList drpUnit = (System.Web.UI.MobileControls.SelectionList)page.FindControl("drpUnit");
        System.Web.UI.MobileControls.SelectionList SelectionListPrice = (System.Web.UI.MobileControls.SelectionList)page.FindControl("SelectionListPrice");
        System.Web.UI.MobileControls.TextBox TBPrice = (System.Web.UI.MobileControls.TextBox)page.FindControl("TBPrice");
        System.Web.UI.MobileControls.TextBox TBDiscount = (System.Web.UI.MobileControls.TextBox)page.FindControl("TBDiscount"); ;
        System.Web.UI.MobileControls.Label TBTotal = (System.Web.UI.MobileControls.Label)page.FindControl("TBTotal");
        System.Web.UI.MobileControls.TextBox TBBar = (System.Web.UI.MobileControls.TextBox)page.FindControl("TBBar");
        System.Web.UI.MobileControls.TextBox TBQty = (System.Web.UI.MobileControls.TextBox)page.FindControl("TBQty");
        // The product must already be in the session under "ptype".
        MobileClassLibrary.PType ptype = (MobileClassLibrary.PType)(System.Web.HttpContext.Current.Session.Contents["ptype"]);
        // NewRow gives a row with the table's columns but does not add it to the table; adding it
        // is left to the caller.
        System.Data.DataRow dr = ptypeDt.NewRow();
        dr["PTypeId"] = ptype.TypeId;
        dr["UserCode"] = ptype.UserCode;
        dr["FullName"] = ptype.FullName;
        dr["unit1"] = ptype.Unit1;
        dr["UnitRate1"] = drpUnit.Selection.Value;
        dr["unit"] = drpUnit.Selection.Text;
        if (App.LoginUser.HasTwoUnits)
        {
            // In two-unit mode the price list's selected item replaces the unit list's text for
            // "unit". That item's value, a price entry, becomes UnitRate2.
            dr["unit"] = SelectionListPrice.Selection;
            dr["unit2"] = ptype.Unit2;
            dr["UnitRate2"] = SelectionListPrice.Selection.Value;
        }
        decimal decPrice = new decimal(0);
        // A price that cannot be parsed counts as 0 before HHPrice formats it.
        decimal.TryParse(TBPrice.Text, out decPrice);
        decPrice = MobileClassLibrary.DataFormat.HHPrice(decPrice);
        dr["recPrice"] = decPrice.ToString();
        decimal decQty = new decimal(0);
        // Only a parsed quantity goes through HHQty. When TryParse fails, it leaves 0.
        if (decimal.TryParse(TBQty.Text, out decQty))
        {
            decQty = MobileClassLibrary.DataFormat.HHQty(decQty);
        }
        dr["Qty"] = decQty.ToString();
        decimal decDiscount = new decimal(0);
        if (decimal.TryParse(TBDiscount.Text, out decDiscount))
        {
            decDiscount = MobileClassLibrary.DataFormat.HHDiscount(decDiscount);
        }
        dr["Discount"] = decDiscount.ToString();
        // Total copies the label text as shown. jsTotal is recomputed from the formatted price,
        // quantity and discount: for example, 2.5 × 4 × 0.9 = 9 before HHTotal. The two values can
        // therefore differ.
        dr["Total"] = TBTotal.Text;
        dr["jsTotal"] = MobileClassLibrary.DataFormat.HHTotal(decPrice * decQty * decDiscount).ToString();
        dr["EntryCode"] = TBBar.Text;
        return dr;
    }
    #endregion
}
