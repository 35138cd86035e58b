/*
 * Fills the mobile unit and price pickers for a chosen product, builds a detail row for a product
 * line from page controls and the session, and turns a selected list item or data row into a
 * PType. The two SetPtypeUnit overloads do the same work, one from an object list selection and
 * one from the first row of a DataTable. The two GetPtypeInfo overloads mirror each other in the
 * same way. GetDetails needs drpUnit to hold at least one unit item, as SetPtypeUnit leaves it,
 * and a PType stored in session under "ptype", because it reads unit names and rates back out of
 * both.
 */
using System;
using System.Web.UI.MobileControls;
using System.Web;
using static App;
using MobileClassLibrary;
using System.Data;

/// <summary>
///HH2005Common 的摘要说明
/// </summary>
public class HH2005Common
{
	public HH2005Common()
	{
	}

    /// <summary>
    /// When unit2 is non-blank, drpUnit and SelectionListPrice line up by index: item 0 is unit1 in
    /// both and item 1 is unit2, so the same index picks a unit and its price.
    /// </summary>
    public static void SetPtypeUnit(ObjectListSelectEventArgs e, SelectionList drpUnit, SelectionList SelectionListPrice, Label lblUnit, TextBox TBPrice)
    {
        drpUnit.Items.Clear();

        MobileListItem ml = new MobileListItem();
        ml.Text = e.ListItem["unit1"].ToString();
        // Value "1" is the rate of unit1 to itself; GetDetails copies the selected unit's value
        // into UnitRate1.
        ml.Value = "1";
        drpUnit.Items.Add(ml);
        SelectionListPrice.Items.Clear();
        lblUnit.Text = e.ListItem["unit1"].ToString();

        MobileListItem ml1 = new MobileListItem();
        ml1.Text = e.ListItem["unit1"].ToString();
        ml1.Value = TBPrice.Text;
        SelectionListPrice.Items.Add(ml1);

        if (LoginUser.HasTwoUnits)
        {
            MobileListItem ml2 = new MobileListItem();
            ml2.Text = e.ListItem["unit2"].ToString();
            // The unit2 item's value is its rate against unit1, not a price.
            ml2.Value = e.ListItem["UnitRate1"];
            drpUnit.Items.Add(ml2);
            // With two units on but a blank unit2 name, drpUnit still gets the unit2 item while
            // the price list keeps a single entry.
            if (!string.IsNullOrEmpty(e.ListItem["unit2"].ToString().Trim()))
            {
                MobileListItem ml3 = new MobileListItem();
                ml3.Text = e.ListItem["unit2"].ToString();
                // The unit2 price is the rate times the unit1 price, rounded to 4 places. For
                // example, a rate of 12 and a price of 2.5 give 30. A price that does not parse
                // counts as 0; a non-numeric rate makes decimal.Parse throw.
                decimal unitPrice = new decimal(0);
                decimal.TryParse(TBPrice.Text, out unitPrice);
                ml3.Value = NumberUtils.toRoundTrz(decimal.Parse(e.ListItem["UnitRate1"].ToString()) * unitPrice, 4); ;
                SelectionListPrice.Items.Add(ml3);
            }
        }

        // Both lists start on unit1, so a later read of Selection sees the first unit.
        SelectionListPrice.SelectedIndex = 0;
        drpUnit.SelectedIndex = 0;
    }

    /// <summary>
    /// Does the same work as the overload above but reads only dt.Rows[0], so an empty table makes
    /// the row index throw.
    /// </summary>
    public static void SetPtypeUnit(DataTable dt, SelectionList drpUnit, SelectionList SelectionListPrice, Label lblUnit, TextBox TBPrice)
    {
        drpUnit.Items.Clear();

        MobileListItem ml = new MobileListItem();
        ml.Text = dt.Rows[0]["unit1"].ToString();
        ml.Value = "1";
        drpUnit.Items.Add(ml);
        SelectionListPrice.Items.Clear();
        lblUnit.Text = dt.Rows[0]["unit1"].ToString();

        MobileListItem ml1 = new MobileListItem();
        ml1.Text = dt.Rows[0]["unit1"].ToString();
        ml1.Value = TBPrice.Text;
        SelectionListPrice.Items.Add(ml1);

        if (LoginUser.HasTwoUnits)
        {
            MobileListItem ml2 = new MobileListItem();
            ml2.Text = dt.Rows[0]["unit2"].ToString();
            ml2.Value = dt.Rows[0]["UnitRate1"].ToString();
            drpUnit.Items.Add(ml2);
            if (!string.IsNullOrEmpty(dt.Rows[0]["unit2"].ToString().Trim()))
            {
                MobileListItem ml3 = new MobileListItem();
                ml3.Text = dt.Rows[0]["unit2"].ToString();
                decimal unitPrice = new decimal(0);
                decimal.TryParse(TBPrice.Text, out unitPrice);
                ml3.Value = NumberUtils.toRoundTrz(decimal.Parse(dt.Rows[0]["UnitRate1"].ToString()) * unitPrice, 4);
                SelectionListPrice.Items.Add(ml3);
            }
        }

        SelectionListPrice.SelectedIndex = 0;
        drpUnit.SelectedIndex = 0;
    }

    /// <summary>
    /// Builds a row from ptypeDt.NewRow and returns it without adding it to ptypeDt.
    /// </summary>
    public static System.Data.DataRow GetDetails(PtypeDt ptypeDt, MobilePage page)
    {
        System.Data.DataRow dr = ptypeDt.NewRow();
        // Controls are looked up by ID on the page, so each of these IDs must exist there, or a
        // later property read throws.
        SelectionList drpUnit = (SelectionList)page.FindControl("drpUnit");
        TextBox TBPrice = (TextBox)page.FindControl("TBPrice");
        TextBox TBQty = (TextBox)page.FindControl("TBQty");
        TextBox TBDiscount = (TextBox)page.FindControl("TBDiscount");
        TextBox TBTotal = (TextBox)page.FindControl("TBTotal");
        TextBox TBBar = (TextBox)page.FindControl("TBBar");
        
        PType ptype = (PType)HttpContext.Current.Session.Contents["ptype"];
        dr["PTypeId"] = ptype.TypeId;
        dr["UserCode"] = ptype.UserCode;
        dr["FullName"] = ptype.FullName;
        dr["unit1"] = ptype.Unit1;
        // With nothing selected, the first unit (unit1) supplies both the name and, below, the
        // rate.
        if (drpUnit.Selection == null)
        {
            dr["unit"] = drpUnit.Items[0].Text;
        }
        else
        {
            dr["unit"] = drpUnit.Selection.Text;
        }

        if (drpUnit.Selection == null)
        {
            dr["UnitRate1"] = drpUnit.Items[0].Value;
        }
        else
        {
            dr["UnitRate1"] = drpUnit.Selection.Value;
        }
        // unit2 and its rate always come from the second drpUnit item, whichever unit is selected.
        if (LoginUser.HasTwoUnits && drpUnit.Items.Count > 1)
        {
            dr["unit2"] = drpUnit.Items[1].Text;
            dr["UnitRate2"] = drpUnit.Items[1].Value;
        }

        
        decimal price = new decimal(0);
        // A failed parse leaves price at 0, which HHPrice then formats.
        decimal.TryParse(TBPrice.Text, out price);
        price = DataFormat.HHPrice(price);
        dr["recPrice"] = price.ToString();

        decimal qty = new decimal(0);
        // Qty and discount pass through their formatters only when they parse; otherwise they stay
        // 0.
        if (decimal.TryParse(TBQty.Text, out qty)) { qty = DataFormat.HHQty(qty); }
        dr["Qty"] = qty.ToString();
        decimal discount = new decimal(0);
        if (decimal.TryParse(TBDiscount.Text, out discount)) { discount = DataFormat.HHDiscount(discount); }
        dr["jobNumber"] = ptype.Batchnumber;
        dr["batchs"] = ptype.Batchs;
        dr["Discount"] = discount.ToString();
        dr["Total"] = TBTotal.Text;
        // Total is the text as typed, while jsTotal is recomputed: price 2.5, qty 4 and discount 1
        // give 10 before HHTotal, and a discount that fails to parse makes jsTotal 0.
        dr["jsTotal"] = DataFormat.HHTotal(price * qty * discount).ToString();
        dr["EntryCode"] = TBBar.Text;

        return dr;
    }

    public static PType GetPtypeInfo(ObjectListSelectEventArgs e)
    {
        PType pt = new PType();
        pt.FullName = e.ListItem["FullName"];
        pt.TypeId = e.ListItem["TypeId"];
        pt.Unit1 = e.ListItem["unit1"];
        pt.Unit2 = e.ListItem["unit2"];
        decimal unit1 = new decimal(0);
        // A missing or non-numeric rate becomes 0.
        decimal.TryParse(e.ListItem["UnitRate1"], out unit1);
        pt.UnitRate1 = unit1;
        pt.UserCode = e.ListItem["UserCode"];
        return pt;
    }

    /// <summary>
    /// The id column may be named TypeId or PTypeId; TypeId wins when both exist, and with neither,
    /// TypeId is not assigned.
    /// </summary>
    public static PType GetPtypeInfo(DataRow dr)
    {
        PType pt = new PType();
        pt.FullName = dr["FullName"].ToString();
        if(dr.Table.Columns["TypeId"] != null)
        {
            pt.TypeId = dr["TypeId"].ToString();
        }
        else if(dr.Table.Columns["PTypeId"] != null)
        {
            pt.TypeId = dr["PTypeId"].ToString();
        }
        // unit1, unit2, UnitRate1, FullName and UserCode must be columns of the row's table, or
        // the indexer throws.
        pt.Unit1 = dr["unit1"].ToString();
        pt.Unit2 = dr["unit2"].ToString();
        decimal unit1 = new decimal(0);
        decimal.TryParse(dr["UnitRate1"].ToString(), out unit1);
        pt.UnitRate1 = unit1;
        pt.UserCode = dr["UserCode"].ToString();
        return pt;
    }
}
