/*
 * Fills a selection list with a product's base unit and, when one exists, its second unit, and
 * stores each unit's price as the item value. Price and Unit then read back the chosen item.
 * DataBind must run before either property is read, because both index Items by SelectedIndex.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;

/// <summary>
/// 修改单位操作控件 用于3.0的商品输入操作
/// </summary>
public partial class WebControls_ChengeUnitControlV3 : System.Web.UI.MobileControls.MobileUserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }

    public void DataBind(bool issale,string ptypeid, string btypeid)
    {
        // Only the first row of the result is used, and an empty result table makes the Rows[0]
        // lookup throw.
        DataRow dr = MB_GETPTYPEUNIT.Exec(issale, ptypeid, btypeid).Rows[0];


        MobileListItem item = new MobileListItem();
        
        SelectUnit.Items.Clear();

        item.Text = dr["unit1"].ToString();
        
        item.Value = dr["price"].ToString();
        SelectUnit.Items.Add(item);
        if (dr["unit2"] != null && !string.IsNullOrEmpty(dr["unit2"].ToString()))
        {
            MobileListItem item2 = new MobileListItem();

            item2.Text = dr["unit2"].ToString();
            // The second unit is priced as the base price times unitrate, so a price of 2.5 with
            // unitrate 12 gives 30.
            item2.Value =( Convert.ToDouble(dr["price"]) * Convert.ToDouble(dr["unitrate"])).ToString();
            SelectUnit.Items.Add(item2);
        }
        // The base unit is selected by default, so Price and Unit return the base unit until the
        // user picks another.
        SelectUnit.SelectedIndex = 0;
    }
   
    public decimal Price
    {
        get
        {
            return Convert.ToDecimal(SelectUnit.Items[SelectUnit.SelectedIndex].Value);
        }
    }

    public string Unit
    {
        get
        {
            return SelectUnit.Items[SelectUnit.SelectedIndex].Text ;
        }
    }
}
