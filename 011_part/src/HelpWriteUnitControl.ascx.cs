/*
 * Shows a product's units in up to three rows of name, rate and quantity, lets the user type a
 * quantity per unit, and turns those into one quantity in the current unit. InitialData rebuilds
 * the position maps, prefills the three boxes from three database function calls and shows one row
 * per unit found. Cmdsubmit_Click reads the boxes and the rate labels, stores the result in
 * ConvertQty and raises GetCurrentQty_Click; the back button raises Back_Click. The current unit
 * index is kept in lblcurrentuint so that it survives the postback between load and submit.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;

/// <summary>
///HelpWriteUnitControl 的摘要说明
/// </summary>
public partial class WebControls_HelpWriteUnitControl : System.Web.UI.MobileControls.MobileUserControl
{

    /// <summary>
    /// These maps belong to this control instance; each InitialData and submit
    /// rebuilds or clears them for the current control instance.
    /// </summary>
    private IDictionary<int, System.Web.UI.MobileControls.Label> diunit = new Dictionary<int, System.Web.UI.MobileControls.Label>();

    /// <summary>
    /// Rate labels, keyed like diunit by the unit's position in the sorted unit list.
    /// </summary>
    private IDictionary<int, System.Web.UI.MobileControls.Label> direlation = new Dictionary<int, System.Web.UI.MobileControls.Label>();

    /// <summary>
    /// Quantity boxes keyed the same way, so position i ties together a unit name, its rate and its
    /// quantity.
    /// </summary>
    private IDictionary<int, System.Web.UI.MobileControls.TextBox> txtList = new Dictionary<int, System.Web.UI.MobileControls.TextBox>();

    protected void Page_Load(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Doubles single quotes so the id can sit inside a quoted SQL literal; null stays null, which
    /// string.Format writes as an empty string.
    /// </summary>
    private static string SqlValue(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// 单位控件加载
    /// </summary>
    /// <param name="ptypeid"></param>
    /// <param name="unitindex"></param>
    /// <param name="qty"></param>
    public void InitialData(string ptypeid, int unitindex, decimal qty)
    {
        //初始化
        InititalTxbAndLbl(unitindex);
        // The three calls differ only in their last argument, and their results prefill the three
        // boxes in order. An empty result shows as 0, and a missing row leaves the boxes
        // unchanged. unitindex and qty are written into the SQL text unquoted.
        string sqlText1 = string.Format(@"select BaseQTY = dbo.f_UnitPricefuzhu('{0}',{1},{2},4),SecQTY1 = dbo.f_UnitPricefuzhu('{0}',{1},{2},5),SecQTY2 = dbo.f_UnitPricefuzhu('{0}',{1},{2},6)", SqlValue(ptypeid), unitindex, qty);
        DataRow drUnits = DBUtility.DbHelperSQL.ProductDbHelper().QueryDataRow(sqlText1);
        if (drUnits != null)
        {
            txtUnit1.Text = drUnits["BaseQTY"].ToString() == "" ? "0" : drUnits["BaseQTY"].ToString();
            txtUnit2.Text = drUnits["SecQTY1"].ToString() == "" ? "0" : drUnits["SecQTY1"].ToString();
            txtUnit3.Text = drUnits["SecQTY2"].ToString() == "" ? "0" : drUnits["SecQTY2"].ToString();
        }
        //查询参数数据绑定
        string sqlText = string.Format(@"select * from (select 1 as UCode, Unit1 as UName, 1 as URate from Ptype where ptypeID = '{0}' union all select UCode, UName, URate from UnitPrice where ptypeID = '{0}') a order by UCode asc", SqlValue(ptypeid));
        DataTable dtUnits = DBUtility.DbHelperSQL.ProductDbHelper().QueryTable(sqlText);
        if (dtUnits == null) return;
        // Only positions 0 to 2 exist in the maps, so the loop relies on there being at most three
        // units; positions without a row stay hidden.
        for (int i = 0; i < dtUnits.Rows.Count; i++)
        {
            diunit[i].Text = dtUnits.Rows[i]["UName"].ToString();
            direlation[i].Text = dtUnits.Rows[i]["URate"].ToString();
            direlation[i].Visible = true;
            diunit[i].Visible = true;
            txtList[i].Visible = true;
        }
    }

    /// <summary>
    /// Must run before the maps are read. It clears the maps and refills them with the fixed
    /// controls, records the current unit for the submit, and hides every row so that only the
    /// units found by the query show.
    /// </summary>
    private void InititalTxbAndLbl(int i)
    {
        diunit.Clear();
        direlation.Clear();
        txtList.Clear();
        lblcurrentuint.Text = i.ToString();
        direlation.Add(0, lblrelation1);
        direlation.Add(1, lblrelation2);
        direlation.Add(2, lblrelation3);
        diunit.Add(0, lblUnit1);
        diunit.Add(1, lblUnit2);
        diunit.Add(2, lblUnit3);
        txtList.Add(0, txtUnit1);
        txtList.Add(1, txtUnit2);
        txtList.Add(2, txtUnit3);
        for (int j = 0; j < 3; j++)
        {
            diunit[j].Visible = false;
            direlation[j].Visible = false;
            txtList[j].Visible = false;
        }
    }

    protected void cmdback_Click(object sender, EventArgs e)
    {
        OnBack_Cilick(sender, e);
    }

    private decimal convertqty;
    /// <summary>
    /// 要返回的数量
    /// </summary>
    public decimal ConvertQty
    {
        get { return convertqty; }
        set { convertqty = value; }
    }
    protected void Cmdsubmit_Click(object sender, EventArgs e)
    {
        decimal tmp1 = 0;
        decimal tmp2 = 0;
        decimal tmp3 = 0;

        try
        {
            // Each box is trimmed for the empty check and otherwise parsed and passed through
            // HHQty; any parse failure shows a message and stops without raising the event.
            tmp1 = string.IsNullOrEmpty(txtUnit1.Text.Trim()) ? 0 : MobileClassLibrary.DataFormat.HHQty(Convert.ToDecimal(txtUnit1.Text));
            tmp2 = string.IsNullOrEmpty(txtUnit2.Text.Trim()) ? 0 : MobileClassLibrary.DataFormat.HHQty(Convert.ToDecimal(txtUnit2.Text));
            tmp3 = string.IsNullOrEmpty(txtUnit3.Text.Trim()) ? 0 : MobileClassLibrary.DataFormat.HHQty(Convert.ToDecimal(txtUnit3.Text));
        }
        catch (Exception)
        {
            MobileClassLibrary.Common.MessageBox("请输入数字!");
            return;
        }
        // An empty rate label counts as 0, so the matching box adds nothing to the sum.
        decimal relation1 = string.IsNullOrEmpty(lblrelation1.Text.Trim()) ? 0 : MobileClassLibrary.DataFormat.HHQty(Convert.ToDecimal(lblrelation1.Text));
        decimal relation2 = string.IsNullOrEmpty(lblrelation2.Text.Trim()) ? 0 : MobileClassLibrary.DataFormat.HHQty(Convert.ToDecimal(lblrelation2.Text));
        decimal relation3 = string.IsNullOrEmpty(lblrelation3.Text.Trim()) ? 0 : MobileClassLibrary.DataFormat.HHQty(Convert.ToDecimal(lblrelation3.Text));
        int cuint = string.IsNullOrEmpty(lblcurrentuint.Text.Trim()) ? 0 : Convert.ToInt32(lblcurrentuint.Text);
        // All quantities are summed in base units and then divided by the current unit's rate.
        // With rates 1 and 12, entering 5 in the first box and 2 in the second gives 5 + 24 = 29,
        // and a current unit of 2 gives 29 / 12 ≈ 2.417. The divisor is the raw label text, so
        // cuint must be 1 to 3 and its label must hold a nonzero number.
        convertqty = tmp1 * relation1 + tmp2 * relation2 + tmp3 * relation3;
        convertqty = convertqty / Convert.ToDecimal(new System.Web.UI.MobileControls.Label[] { lblrelation1, lblrelation2, lblrelation3 }[cuint - 1].Text);
        OnGetCurrentQty_Click(sender, e);
    }
    /// <summary>
    /// 委托 获得当前数量
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void HelpUnitConfigHandle(object sender, EventArgs e);
    public event HelpUnitConfigHandle GetCurrentQty_Click;

    public delegate void HelpUnitBackHandle(object sender, EventArgs e);
    public event HelpUnitBackHandle Back_Click;

    /// <summary>
    /// 获取当前数量 点击事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnGetCurrentQty_Click(object sender, EventArgs e)
    {
        // The maps are cleared only after a subscriber has read ConvertQty; with no subscriber,
        // nothing happens.
        if (GetCurrentQty_Click != null)
        {
            GetCurrentQty_Click(sender, e);
            clearunit();
        }
    }

    /// <summary>
    /// Empties the position maps only; the controls keep their text and visibility until the next
    /// InitialData.
    /// </summary>
    private void clearunit()
    {
        diunit.Clear();
        direlation.Clear();
        txtList.Clear();
    }

    /// <summary>
    /// 返回点击事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnBack_Cilick(object sender, EventArgs e)
    {
        if (Back_Click != null)
        {
            Back_Click(sender, e);
            clearunit();
        }
    }
}
