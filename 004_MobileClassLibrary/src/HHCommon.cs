/*
 * Helpers for a mobile web page that takes goods quantities in up to three units. They read the
 * page's text boxes, labels and the SelectionListPrice list, plus the PType stored in
 * Session["ptype"]. jsNumber splits one quantity across the three unit boxes, GetUnitNum adds
 * those boxes back into one total in the selected unit, and GetDetails copies the entered price,
 * quantity, discount and unit data into a new PtypeDt row. List positions stand for units: item 0
 * is the base unit, item 1 is worth UnitRate1 base units and item 2 is worth UnitRate2. The two
 * Exists methods return a fresh bill code when an order number is already taken.
 */
using System;
using MobileClassLibrary;
using HH_StockAmountQuery;
using System.Data.SqlClient;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.MobileControls;


/// <summary>
///HHCommon 的摘要说明
/// </summary>
public class HHCommon
{
    public HHCommon()
    {
    }
    /// <summary>
    /// Converts txtNum, given in the unit shown in lblUnit, to base units, then fills txtUnit3,
    /// txtUnit2 and txtUnit1 from the largest unit down, carrying each remainder to the next
    /// smaller unit. Example with UnitRate1 12, UnitRate2 144, three list items and lblUnit equal
    /// to item 1: entering 2 gives 24 base units, 24 % 144 leaves 24 for the middle unit, and 24 %
    /// 12 leaves 0.
    /// </summary>
    public static void jsNumber(MobilePage page)
    {
         TextBox txtNum = (TextBox)page.FindControl("txtNum");
         TextBox txtUnit1 = (TextBox)page.FindControl("txtUnit1");
         TextBox txtUnit2 = (TextBox)page.FindControl("txtUnit2");
         TextBox txtUnit3 = (TextBox)page.FindControl("txtUnit3");
         Label lblUnit = (Label)page.FindControl("lblUnit");
         SelectionList slist = (SelectionList)page.FindControl("SelectionListPrice");
         PType m = (PType)page.Session["ptype"];

         // An empty box is written back as 0 so the parse below succeeds; other non-numeric text
         // makes Decimal.Parse throw.
         if (string.IsNullOrEmpty(txtNum.Text.Trim()))
         {
             txtNum.Text = "0";
         }

         decimal r = 1;
         if (slist.Items.Count>1&&lblUnit.Text == slist.Items[1].Text)
         {
             r = m.UnitRate1;
         }
         // Checked after item 1, so if the label matches both items the larger rate wins; with no
         // match r stays 1, the base unit.
         if (slist.Items.Count > 2 && lblUnit.Text == slist.Items[2].Text)
         {
             r = m.UnitRate2;
         }
         
        Decimal i = Decimal.Parse(txtNum.Text) * r;

        // Only units present in the list get a box value; a rate of zero here throws
        // DivideByZeroException.
        if (slist.Items.Count > 2)
        {
            txtUnit3.Text = NumberUtils.toCutZero(i / m.UnitRate2);
            i = i % m.UnitRate2;
        }
        if (slist.Items.Count > 1)
        {
            txtUnit2.Text = NumberUtils.toCutZero(i / m.UnitRate1);
            i = i % m.UnitRate1;
        }
        if (slist.Items.Count > 0)
        {
            txtUnit1.Text = NumberUtils.toRoundTrz(i / 1, 4);
            i = i % 1;
        }
    }

    /// <summary>
    /// Builds a new row from the page inputs but does not add it to ptypeDt. Price, quantity or
    /// discount text that fails to parse stays 0, because TryParse yields 0 on failure, and only
    /// parsed values go through the DataFormat rounding.
    /// </summary>
    public static DataRow GetDetails(PtypeDt ptypeDt, MobilePage page)
    {
        DataRow dr = ptypeDt.NewRow();
        TextBox recPricetbx = (TextBox)page.FindControl("TBPrice");
        TextBox qtytbx = (TextBox)page.FindControl("TBQty");
        TextBox discounttbx = (TextBox)page.FindControl("TBDiscount");
        TextBox entrycodetbx = (TextBox)page.FindControl("TBBar");
        Label unitlbl = (Label)page.FindControl("lblUnit");
        PType m = (PType)page.Session.Contents["ptype"];
        dr["PTypeId"] = m.TypeId;
        dr["UserCode"] = m.UserCode;
        dr["FullName"] = m.FullName;
        decimal recPrice = new decimal(0);
        if (decimal.TryParse(recPricetbx.Text, out recPrice))
        {
            recPrice = DataFormat.HHPrice(recPrice);
        }
        dr["recPrice"] = recPrice.ToString();
        decimal qty = new decimal(0);
        if (decimal.TryParse(qtytbx.Text, out qty))
        {
            qty = DataFormat.HHQty(qty);
        }
        dr["Qty"] = qty.ToString();
        decimal discount = new decimal(0);
        if (decimal.TryParse(discounttbx.Text, out discount))
        {
            discount = DataFormat.HHDiscount(discount);
        }
        dr["Discount"] = discount.ToString();
        dr["EntryCode"] = entrycodetbx.Text;
        dr["unit"] = unitlbl.Text;
        dr["unit1"] = m.Unit1;
        dr["unit2"] = m.Unit2;
        dr["unit3"] = m.Unit3;
        dr["UnitRate1"] = m.UnitRate1;
        dr["UnitRate2"] = m.UnitRate2;
        // For a new line (Modify is F) the number is the table's current row count; when editing,
        // it is the RowNow hidden value plus one.
        if (page.HiddenVariables["Modify"].ToString() == "F")
        {
            dr["No"] = ptypeDt.Rows.Count;
        }
        else
        {
            dr["No"] = Convert.ToInt32(page.HiddenVariables["RowNow"]) + 1;
        }
        return dr;

    }

    /// <summary>
    /// Adds the three unit boxes back into base units, then converts the sum to the unit selected
    /// in the list. Example with UnitRate1 12: 5 in unit 1 and 2 in unit 2 give 5 + 24 = 29, and
    /// with item 1 selected the result is 29 / 12 rounded by RoundTrz to four places.
    /// </summary>
    private void GetUnitNum(MobilePage page, DataRow dr, out GetUnitPrice ptype, out decimal decSum)
    {

        TextBox txtUnit1 = (TextBox)page.FindControl("txtUnit1");
        TextBox txtUnit2 = (TextBox)page.FindControl("txtUnit2");
        TextBox txtUnit3 = (TextBox)page.FindControl("txtUnit3");
        SelectionList slist = (SelectionList)page.FindControl("SelectionListPrice");
        Label lblUnit1 = (Label)page.FindControl("lblUnit1");
        Label lblUnit2 = (Label)page.FindControl("lblUnit2");
        Label lblUnit3 = (Label)page.FindControl("lblUnit3");
        PType m = (PType)page.Session.Contents["ptype"];

        ptype = new GetUnitPrice();
        decSum = new decimal(0);

        if (!string.IsNullOrEmpty(txtUnit1.Text.Trim()))
        {
            Decimal x = Decimal.Parse(txtUnit1.Text);
            ptype.IntUnit1 = x;
            ptype.Unit1 = lblUnit1.Text;
            decSum += x;

        }
        if (!string.IsNullOrEmpty(txtUnit2.Text.Trim()))
        {
            Decimal x = m.UnitRate1 * Decimal.Parse(txtUnit2.Text);
            ptype.IntUnit2 = Decimal.Parse(txtUnit2.Text);
            ptype.Unit2 = lblUnit2.Text;
            decSum += x;

        }
        if (!string.IsNullOrEmpty(txtUnit3.Text.Trim()))
        {
            Decimal x = m.UnitRate2 * Decimal.Parse(txtUnit3.Text);
            ptype.IntUnit3 = Decimal.Parse(txtUnit3.Text);
            ptype.Unit3 = lblUnit3.Text;
            decSum += x;

        }


        switch (slist.SelectedIndex)
        {
            case 0:
                decSum = NumberUtils.RoundTrz(decSum, 4);
                break;
            case 1:
                decSum = NumberUtils.RoundTrz(decSum / m.UnitRate1, 4);
                break;
            case 2:
                decSum = NumberUtils.RoundTrz(decSum / m.UnitRate2, 4);
                break;
            // No selection (index -1) leaves the sum in base units.
            default:
                break;
        }
        if (slist.Items.Count > 0)
        {
            ptype.Price1 = NumberUtils.RoundTrz(slist.Items[0].Value, 4);
        }
        if (slist.Items.Count > 1)
        {
            ptype.Price2 = NumberUtils.RoundTrz(slist.Items[1].Value, 4);
        }
        if (slist.Items.Count > 2)
        {
            ptype.Price3 = NumberUtils.RoundTrz(slist.Items[2].Value, 4);
        }
        // Unit names are set again here so they are filled even when their boxes were blank.
        ptype.Unit1 = lblUnit1.Text;
        ptype.Unit2 = lblUnit2.Text;
        ptype.Unit3 = lblUnit3.Text;

    }

    /// <summary>
    /// 是否已存在工单单号
    /// </summary>
    /// <param name="OrderType"></param>
    /// <param name="OrderID"></param>
    /// <returns></returns>
    public static string ExistsOrderID(string OrderType, string OrderID)
    {
        // Sales orders (销售订单) are checked against a different store than other order types.
        bool flags = false;
        if ("销售订单".Equals(OrderType))
        {
            flags = BLLByHH2008.ExistsDlyNdxOrderID(OrderID);

        }
        else
        {
            flags = BLLByHH2008.ExistsOrderID(OrderID);
        }
        // A taken number yields a code from BillOperation.GetBillCode for this type, the current
        // time and the login account type; a free number yields an empty string.
        if (flags == true)
        {
            BillOperation.GetBillCode(App.GetConStr(), OrderType, DateTime.Now, App.LoginAccountTtype);
            return BillOperation.GetBillCode(App.GetConStr(), OrderType, DateTime.Now, App.LoginAccountTtype);

        }
        return string.Empty;

    }


    /// <summary>
    /// 是否已存在订单单号
    /// </summary>
    /// <param name="OrderType"></param>
    public static string ExistsDlyNdxOrderID(string OrderType, string OrderID)
    {
        // Same as ExistsOrderID but always checks the sales order store, whatever OrderType is.
        bool flags = BLLByHH2008.ExistsDlyNdxOrderID(OrderID);
        if (flags == true)
        {
            return BillOperation.GetBillCode(App.GetConStr(), OrderType, DateTime.Now, App.LoginAccountTtype);

        }
        return string.Empty;
    }

}
