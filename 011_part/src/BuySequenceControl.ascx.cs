/*
 * Lists the current user's buy sequence for a warehouse and product in pages of 14 rows and
 * forwards the chosen row to the host page. ExecuteSearch queries the full result once and keeps
 * it in ViewState. SetPage and the previous and next handlers then slice pages out of that stored
 * table, using the page labels as the paging state, so no further query runs while paging.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.MobileControls;


/// <summary>
/// 选择购买序列控件
/// </summary>
public partial class WebControls_BuySequenceControl : System.Web.UI.MobileControls.MobileUserControl
{
    private int showrow = 14;

    /// <summary>
    /// 选中事件
    /// </summary>
    public delegate void SelectedBuySequence(object sender, ObjectListSelectEventArgs e);
    public event SelectedBuySequence SelectedBuySequence_Click;

    protected void Page_Load(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// 数据查询及显示
    /// </summary>
    public void ExecuteSearch(string ktypeid, string ptypeid)
    {
        string UserID = App.LoginUser.TypeId;
        DataTable dt = BLL.BLL_ProductV3.GetBuySequence(UserID, ktypeid, ptypeid);

        ViewState["data"] = dt;//存储查询得到的总数据
        SetPage(1);//分页显示

    }

    #region 分页
    protected void CmdPreviousPage_Click(object sender, EventArgs e)
    {
        int currentpage = Convert.ToInt32(lblCPage.Text);
        currentpage--;

        // The page number is read back from lblCPage, so going back from page 1 does nothing.
        if (currentpage < 1)
            return;

        SetPage(currentpage);
    }

    protected void CmdNextPage_Click(object sender, EventArgs e)
    {
        int currentpage = Convert.ToInt32(lblCPage.Text);
        currentpage++;

        // When the table is empty lblPage holds 0, so next-page does nothing.
        if (currentpage > Convert.ToInt32(lblPage.Text))
            return;

        SetPage(currentpage);
    }

    /// <summary>
    /// 分页显示
    /// </summary>
    /// <param name="currentpage">当前页</param>
    private void SetPage(int currentpage)
    {
        DataTable dt = ViewState["data"] as DataTable;
        if (dt == null)
            return;

        //实例化一个新的dt,然后把需要显示的行数据拷贝进来,最后再显示出来
        DataTable newdt = dt.Clone();

        int totalrow = dt.Rows.Count;

        // Copies rows showrow*(page-1) through showrow*page-1, so page 2 takes rows 14 to 27,
        // stopping early at the end of the table.
        for (int i = showrow * (currentpage - 1); i < showrow * currentpage; i++)
        {
            if (i >= totalrow)
                break;

            newdt.ImportRow(dt.Rows[i]);
        }

        BuySequenceList.DataSource = newdt;
        BuySequenceList.DataBind();

        lblCPage.Text = currentpage.ToString();
        // Ceiling of rows over 14: 30 rows give 2 with remainder 2, so 3 pages, while 28 rows give
        // exactly 2.
        lblPage.Text = (totalrow % showrow > 0 ? totalrow / showrow + 1 : totalrow / showrow).ToString();
    }
    #endregion

    /// <summary>
    /// 选中购买序列触发事件，通过事件把选中项传到主页面
    /// </summary>
    protected void BuySequenceList_ItemCommand(object sender, ObjectListSelectEventArgs e)
    {
        if (SelectedBuySequence_Click != null)//检查是否注册事件
            SelectedBuySequence_Click(sender, e);//引发用户控件中选中项时自动执行主页面的类似event那样的方法
    }
}
