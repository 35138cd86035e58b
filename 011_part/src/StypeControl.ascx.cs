/*
 * Lets the user browse or search the stock category tree in a paged mobile list and pick a stock.
 * ExecuteSearch chooses the stored procedure from the operator's limit settings, binds the rows,
 * sets the page labels, and saves the row table and search settings in ViewState. Later postbacks
 * use that state to drill down, go up or change page. A row whose sonnum is "0" is a selectable
 * stock, which fills RetStypeInfo and raises SelectedStype_Click.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using MobileClassLibrary;
using System.Web.UI.MobileControls;
using BLL;
using Model;

public partial class WebControls_StypeControl : System.Web.UI.MobileControls.MobileUserControl
{
    /// <summary>
    /// Holds the page count worked out by SetPageCount, which lblPage carries to later requests.
    /// </summary>
    private decimal intPages = 1;//总页数
    private BaseStype Stype = new BaseStype();

    protected void Page_Load(object sender, EventArgs e)
    {
    }

    public void ExecuteSearch(Model.SearchStype searchStype)
    {
        if (searchStype == null) return;
        // Seller accounts get ZTtype "60" on versions other than Standard and "41" on Standard.
        // All other accounts get an empty ZTtype.
        if (App.LoginAccountTtype == AccountTtype.Seller)
        {
            searchStype.ZTtype = App.softVertion != SoftVersion.Standard ? "60" : "41";
        }
        else
            searchStype.ZTtype = "";
        //如果有搜索关键字则需要删除导航功能
        if (!string.IsNullOrEmpty(searchStype.SearchMode) && !string.IsNullOrEmpty(searchStype.FullName))
        {
            CmdNextLayer.Visible = CmdPreviousLayer.Visible = false;
        }
        else
            CmdNextLayer.Visible = CmdPreviousLayer.Visible = true;
        DataSet ds = new DataSet();
        // When the operator's limit procedure is "Web_SearchOneEKDA_Limit" and the user has the
        // all-stock permission, the operator id is replaced with "00001" and the unlimited
        // procedure is used. The changed id is saved to ViewState below, so later paging and layer
        // moves look up the procedure for "00001".
        string storageProc = LimArrangeHelper.GetLimitByStorageProc(searchStype.OperatorID);
        bool isNullPopedom = BLL_ProductV3.GetUserIsAllStockPopedom(searchStype.OperatorID);
        if (("Web_SearchOneEKDA_Limit" == storageProc.Trim()))
        {
            if (isNullPopedom)
            {
                searchStype.OperatorID = "00001";
                ds = BLL_ProductV3.GetStypeDataSet(searchStype, "Web_SearchOneEKDA");
            }
            else
            {
                ds = BLL_ProductV3.GetStypeDataSet(searchStype, storageProc);
            }
        }
        else
            ds = BLL_ProductV3.GetStypeDataSet(searchStype, LimArrangeHelper.GetLimitByStorageProc(searchStype.OperatorID));
        // Here Tables[0] holds the rows and Tables[1] holds the total count, the reverse of the
        // product list.
        StockList.DataSource = MobileTable.GetDataTableNo(ds.Tables[0]);
        StockList.DataBind();
        object pages = ds.Tables[1].Rows[0][0];

        SetPageCount(pages);
        this.ViewState["table"] = ds.Tables[0];
        this.ViewState["SearchStype"] = searchStype;
    }

    public BaseStype RetStypeInfo
    {
        get
        {
            return Stype;
        }
    }

    /// <summary>
    /// A category row loads its children with its TypeId as the parent. A stock row is reported
    /// through OnSelectedStype_Click, and the stored table is rebound.
    /// </summary>
    protected void StockList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        DataTable dt = (DataTable)this.ViewState["table"];
        if (e.ListItem["sonnum"].ToString() != "0")
        {

            Model.SearchStype s = GetSearchStype(this.ViewState["SearchStype"]);
            s.Parid = e.ListItem["TypeId"].ToString();
            DataSet ds = BLL_ProductV3.GetStypeDataSet(s, LimArrangeHelper.GetLimitByStorageProc(s.OperatorID));
            StockList.DataSource = MobileTable.GetDataTableNo(ds.Tables[0]);
            StockList.DataBind();
            object pages = ds.Tables[1].Rows[0][0];

            SetPageCount(pages);
            this.ViewState["table"] = ds.Tables[0];
            this.ViewState["SearchStype"] = s;
        }
        else
        {
            OnSelectedStype_Click(sender, e);
            StockList.DataSource = MobileTable.GetDataTableNo(dt);
            StockList.DataBind();
        }
    }

    /// <summary>
    /// Clears intPageNo so the next query starts at the first page, and returns null for any object
    /// that is not a SearchStype.
    /// </summary>
    private Model.SearchStype GetSearchStype(object obj)
    {
        if (obj is Model.SearchStype)
        {
            var so = (Model.SearchStype)obj;
            so.intPageNo = string.Empty;
            return so;
        }
        return null;
    }

    /// <summary>
    /// Uses 14 rows per page with the same rounding as the product list, so 30 rows give 3 pages.
    /// Unlike that list, 0 rows here give 0 pages. The current page is reset to 1.
    /// </summary>
    private void SetPageCount(object pages)
    {
        if (pages != null)
        {
            intPages = decimal.Round(decimal.Parse(pages.ToString()) / 14);
            if (intPages < decimal.Parse(pages.ToString()) / 14)
                intPages += 1;
            string.Format("共 {0} 页 当前第 {1} 页", intPages, 1);
            lblPage.Text = intPages.ToString();
            SetCPage(1);
        }
    }

    private void SetCPage(int cpage)
    {
        lblCPage.Text = cpage.ToString();
    }

    /// <summary>
    /// Reruns the stored query for the requested page with the limit procedure looked up again. The
    /// page count is left as it was.
    /// </summary>
    private void PageIndexChanged(int cpage)
    {
        Model.SearchStype s = GetSearchStype(this.ViewState["SearchStype"]);
        s.intPageNo = cpage.ToString();

        DataSet ds = BLL_ProductV3.GetStypeDataSet(s, LimArrangeHelper.GetLimitByStorageProc(s.OperatorID));
        StockList.DataSource = MobileTable.GetDataTableNo(ds.Tables[0]);
        StockList.DataBind();
        this.ViewState["table"] = ds.Tables[0];
        this.ViewState["SearchStype"] = s;
    }

    /// <summary>
    /// The parent id is looked up from the selected row, or the first row if none is selected. A
    /// result of "00000" is sent as an empty parent. If that level returns no rows, the list and
    /// state stay as they were.
    /// </summary>
    protected void CmdPreviousLayer_Click(object sender, EventArgs e)
    {
        if (StockList.Items.Count < 1) return;
        int i = StockList.SelectedIndex;
        i = i == -1 ? 0 : i;
        string typeid = StockList.Items[i]["TypeId"].ToString();
        Model.SearchStype s = GetSearchStype(this.ViewState["SearchStype"]);
        s.Parid = BLL_ProductV3.GetStockParid(typeid);
        if ("00000" == s.Parid)
            s.Parid = "";
        DataSet ds = BLL_ProductV3.GetStypeDataSet(s, LimArrangeHelper.GetLimitByStorageProc(s.OperatorID));
        if (ds.Tables[0].Rows.Count <= 0) return;
        object pages = ds.Tables[1].Rows[0][0];
       
        SetPageCount(pages);
        StockList.DataSource = MobileTable.GetDataTableNo(ds.Tables[0]);
        StockList.DataBind();
        this.ViewState["table"] = ds.Tables[0];
        this.ViewState["SearchStype"] = s;

    }

    /// <summary>
    /// Drills into the chosen row only when it has children. Otherwise the stored table is rebound
    /// without a query.
    /// </summary>
    protected void CmdNextLayer_Click(object sender, EventArgs e)
    {
        if (StockList.Items.Count < 1) return;
        int i = StockList.SelectedIndex;
        i = i == -1 ? 0 : i;
        string typeid = StockList.Items[i]["TypeId"].ToString();
        string son = StockList.Items[i]["sonnum"].ToString();

        DataTable table = (DataTable)this.ViewState["table"];
        if (son != "0")
        {
            Model.SearchStype s = GetSearchStype(this.ViewState["SearchStype"]);
            s.Parid = typeid;
            DataSet ds = BLL_ProductV3.GetStypeDataSet(s, LimArrangeHelper.GetLimitByStorageProc(s.OperatorID));
            object pages = ds.Tables[1].Rows[0][0];
            SetPageCount(pages);
            StockList.DataSource = MobileTable.GetDataTableNo(ds.Tables[0]);
            StockList.DataBind();
            this.ViewState["table"] = ds.Tables[0];
            this.ViewState["SearchStype"] = s;
        }
        else
        {
            StockList.DataSource = table;
            StockList.DataBind();
        }
    }

    /// <summary>
    /// Moves back only while the current page is above 1 and not beyond the total shown in lblPage.
    /// </summary>
    protected void CmdPreviousPage_Click(object sender, EventArgs e)
    {
        int cpage = 1;
        if (int.Parse(lblCPage.Text) > 1 && 
            int.Parse(lblCPage.Text) <= int.Parse(lblPage.Text))
        {
            cpage = int.Parse(lblCPage.Text) - 1;
            SetCPage(cpage);
        }
        else
            return;

        PageIndexChanged(cpage);
    }

    /// <summary>
    /// Moves forward only while the current page is below the total page count.
    /// </summary>
    protected void CmdNextPage_Click(object sender, EventArgs e)
    {
        int cpage = 1;
        if (int.Parse(lblCPage.Text) < int.Parse(lblPage.Text))
        {
            cpage = int.Parse(lblCPage.Text) + 1;
            SetCPage(cpage);
        }
        else
            return;

        PageIndexChanged(cpage);
    }
    #region event define

    /*************** SelectedStypeHandle event define *********************/

    public delegate void SelectedStypeHandle(object sender, System.EventArgs e);
    public event SelectedStypeHandle SelectedStype_Click;

    /// <summary>
    /// Stype is filled only when someone subscribes to the event. The EventArgs must be the
    /// ObjectListSelectEventArgs passed in by StockList_ItemSelect.
    /// </summary>
    private void OnSelectedStype_Click(object sender, System.EventArgs e)
    {
        if (SelectedStype_Click != null)
        {
            ObjectListSelectEventArgs obj = (ObjectListSelectEventArgs)e;
            Stype.FullName = obj.ListItem["FullName"];
            Stype.TypeID = obj.ListItem["TypeId"];
            Stype.UserCode = obj.ListItem["UserCode"];
            SelectedStype_Click(sender, e);
        }
    }
    #endregion
}
