/*
 * Mobile web page that shows the stock of goods in warehouses as a paged list. The user picks a
 * warehouse in one of two ways: the user's default is used, or the user searches by name and picks
 * from a second paged list. The warehouse name and id are kept in ViewState. A query pairs goods
 * whose code and name contain the typed text with each warehouse parent id and expands each pair
 * through two query helpers. It then filters to the chosen warehouse, rounds the values, appends
 * totals and shows 14 rows per page. The paged sources and a stack of earlier pages live in
 * ViewState, so the paging and layer buttons keep working across postbacks.
 */
using System;
using System.Web;
using System.Web.Profile;
using System.Web.UI.MobileControls;
using System.Data.SqlClient;
using System.Data;

using MobileClassLibrary;
using DBUtility;

using Model;
using BLL;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using AppCodeCommon;

public partial class MobileWeb_Stock_StockState : GoodsBill
{
    /// <summary>
    /// Set from the code text box at the start of each query and kept only in a field, so the value
    /// lasts for one request.
    /// </summary>
    private string _Usercode;
    public string usercode
    {
        get
        {
            return _Usercode;
        }
        set
        {
            _Usercode = value;
        }
    }

    private string _Fullname;
    public string fullname
    {
        get
        {
            return _Fullname;
        }
        set
        {
            _Fullname = value;
        }
    }
    private string _KtypeId;
    public string ktypeId
    {
        get
        {
            return _KtypeId;
        }
        set
        {
            _KtypeId = value;
        }
    }
    private string _StockName;
    public string stockName
    {
        get
        {
            return _StockName;
        }
        set
        {
            _StockName = value;
        }
    }

    /// <summary>
    /// Hides the inherited Profile with the application's typed profile; the cast throws if the
    /// context profile is of another type.
    /// </summary>
    protected new DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)(object)this.Context.Profile;
        }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)(object)this.Context.ApplicationInstance;

        }
    }


    #region

    /// <summary>
    /// Paged source of the status list, kept in ViewState so that the paging and layer handlers on
    /// later postbacks see the same data and page index.
    /// </summary>
    private PagedDataSource PagedViewState
    {
        get { return ViewState["pds"] as PagedDataSource; }
        set { ViewState["pds"] = value; }
    }

    private PagedDataSource Stock_PagedViewState
    {
        get { return ViewState["stock_pds"] as PagedDataSource; }
        set { ViewState["stock_pds"] = value; }
    }

    /// <summary>
    /// Stack of earlier status pages used by the previous-layer button. When nothing is stored yet,
    /// the getter returns a new list that is not in ViewState, so AddCache and PopCache write the
    /// list back after changing it.
    /// </summary>
    private IList<PagedDataSource> CacheList
    {
        get
        {
            IList<PagedDataSource> list = ViewState["list"] as IList<PagedDataSource> ?? new List<PagedDataSource>();
            return list;
        }
        set
        {
            ViewState["list"] = value;
        }

    }

    #endregion


    /// <summary>
    /// Loads the default warehouse only on the first request, so a warehouse picked later is not
    /// replaced on postbacks.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (!IsPostBack)
        {
            GetDefaultStock();
        }
    }


    /// <summary>
    /// 加载默认仓库
    /// </summary>
    private void GetDefaultStock()
    {
        // Trim is called on DefaultStock directly, so the default must not be null here; a blank
        // default leaves StockName and KtypeId unset, and CheckStock then rejects the query.
        if (!string.IsNullOrEmpty(App.LoginUser.DefaultStock.Trim()))
        {
            ViewState["StockName"] = App.LoginUser.DefaultStock.Trim();
            ViewState["KtypeId"] = BLL_ProductHH.GetStockTypeID(App.LoginUser.DefaultStock.Trim());
        }

    }




    /// <summary>
    /// Searches the warehouses that match the typed text for the session user and, if any match,
    /// shows them in the selection form.
    /// </summary>
    protected void ChooseStock_Click(object sender, EventArgs e)
    {
        string kname = "";
        DataTable dt = MobileClassLibrary.SelBaseInfo.ReturnDt(App.GetConStr(),
            App.LoginAccountTtype, MobileClassLibrary.BaseType.Stock,
            TBStock.Text.Trim(),
            ((User)Session.Contents["CurUser"]).TypeId,
            ref kname);
        // With a null or empty result, only a message is shown and the current form stays active.
        if (dt == null || dt.Rows.Count <= 0)
        {
            MobileClassLibrary.Common.MessageBox("库存中无此数据！");
            return;
        }
        Stock_SetPagedDataSource(dt);
        ActiveForm = HHStockForm;
    }


    protected void Stock_CmdPreviousPage_Click(object sender, EventArgs e)
    {
        PagedDataSource pds = Stock_PagedViewState;
        if (pds == null)
        {
            return;
        }
        // Page 0 has no previous page, so clicking there changes nothing.
        if (pds.CurrentPageIndex > 0 && pds.CurrentPageIndex <= pds.PageCount - 1)
        {
            Stock_SetValueToPager(pds, pds.CurrentPageIndex - 1);
        }
    }

    protected void Stock_CmdNextPage_Click(object sender, EventArgs e)
    {
        PagedDataSource pds = Stock_PagedViewState;
        if (pds == null)
        {
            return;
        }
        // Nothing happens on the last page (index PageCount - 1). For example, 30 rows give 3
        // pages, so Next works only from indexes 0 and 1.
        if (pds.CurrentPageIndex < pds.PageCount - 1)
        {
            Stock_SetValueToPager(pds, pds.CurrentPageIndex + 1);
        }
    }



    /// <summary>
    /// Binds page 0 before storing the source, so the saved object already carries that page index.
    /// </summary>
    private void Stock_SetPagedDataSource(DataTable dt)
    {
        PagedDataSource pds = Stock_GetPagedDataSource(dt);
        Stock_SetValueToPager(pds, 0);
        Stock_PagedViewState = pds;
    }

    private PagedDataSource Stock_GetPagedDataSource(DataTable dt)
    {
        PagedDataSource pds = new PagedDataSource();
        pds.DataSource = dt.DefaultView;
        pds.AllowPaging = true;
        // 14 rows per page: a 30-row table gives PageCount 3, and the last page holds 2 rows.
        pds.PageSize = 14;
        return pds;
    }

    private void Stock_SetValueToPager(PagedDataSource pds, int currentPageIndex)
    {
        pds.CurrentPageIndex = currentPageIndex;
        ViewState["Stock_PageCount"] = pds.PageCount;
        ViewState["Stock_CurrentPageIndex"] = currentPageIndex;
        Stock_LabelPageCount.Text = pds.PageCount.ToString();
        Stock_LabelCurrentPageIndex.Text = (currentPageIndex + 1).ToString();
        HHStockList.TableFields = "No;UserCode;FullName";
        HHStockList.DataSource = pds;
        HHStockList.DataBind();
    }


    /// <summary>
    /// Handles a pick from the warehouse list: field 3 becomes the shown and stored name, field 1
    /// the warehouse id, and the status form becomes active again.
    /// </summary>
    protected void GetDataBack(object sender, ObjectListSelectEventArgs e)
    {
        TBStock.Text = e.ListItem[3];
        ViewState["StockName"] = e.ListItem[3];
        ViewState["KtypeId"] = e.ListItem[1];
        ActiveForm = StockStatusForm;
    }

    /// <summary>
    /// The PageChecker calls throw with a message on failure; the message is shown and false is
    /// returned, so callers only need to stop.
    /// </summary>
    private bool CheckStock
    {
        get
        {
            try
            {
                // The text box, the stored name and the stored id must all be set. A name typed by
                // hand, without a picked or default warehouse, fails the null checks.
                PageChecker.CheckEmptyField(this.TBStock, "仓库");
                PageChecker.CheckNull(ViewState["StockName"], "仓库");
                PageChecker.CheckNull(ViewState["KtypeId"], "仓库");
                return true;
            }
            catch (Exception err)
            {
                Common.MessageBox(err.Message);
                return false;
            }

        }
    }


    /// <summary>
    /// Fails only when both the product code and the name are blank; either one alone is enough.
    /// </summary>
    private bool CheckPtype
    {
        get
        {
            try
            {
                string code = TBCode.Text.Trim();
                string name = TBPtype.Text.Trim();
                bool ptype = string.IsNullOrEmpty(name);
                bool pcode = string.IsNullOrEmpty(code);
                //只选择仓库查询库存是不允许的
                PageChecker.ThrowException(ptype && pcode,
                        "请输入商品条码或名称，否则数据过大影响你的查询！");
               
                return true;
            }
            catch (Exception err)
            {
                Common.MessageBox(err.Message);
                return false;
            }

        }
    }


    /// <summary>
    /// The warehouse check runs before the product check, so each click shows at most one message.
    /// The text-box values come first; stockName and ktypeId are then replaced by the ViewState
    /// values when those exist.
    /// </summary>
    protected void CommandQurey_Click(object sender, EventArgs e)
    {

        string connstr = App.GetConStr();
        usercode = TBCode.Text.Trim();
        fullname = TBPtype.Text.Trim();
        stockName = TBStock.Text;
        ktypeId = "";
        if (!CheckStock)
        {
            return;
        }
        if (!CheckPtype)
        {
            return;
        }
        if (ViewState["KtypeId"] != null)
        {
            ktypeId = ViewState["KtypeId"].ToString();
        }
        if (ViewState["StockName"] != null)
        {
            stockName = ViewState["StockName"].ToString();
        }
        DataTable dt = GetStockStatusHH2005();
        if (dt == null || dt.Rows.Count == 0)
        {
            Common.MessageBox("库存中无此数据！");
            StockStatusLine.Items.Clear();
            return;
        }
        // Rounds qty, costprice and total through the precision helper, then appends a footer row
        // with the sums of qty and total.
        dt = PrecisionHelper.RoundHH(dt, new string[] { "qty" },
            new string[] { "costprice" }, new string[] { "total" });
        string[] sums = new string[] { "qty", "total" };
        MobileTable.DataTableAddFooterTotal(dt, sums);

        SetPagedDataSource(dt);
    }

    /// <summary>
    /// Doubles single quotes so that the value fits inside a quoted SQL string literal, e.g. a'b
    /// becomes a''b; null is returned unchanged.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    /// <summary>
    /// Returns the distinct parent ids of stock rows with sonnum 0 whose name contains the text; an
    /// empty text matches every such row.
    /// </summary>
    private DataTable GetStockList(string kname)
    {
        string strSql = "select Distinct parid from stock where sonnum=0 and name like '%" + EscapeSqlLiteral(kname) + "%'";
        return DbHelperSQL.ProductDbHelper().QueryTable(strSql);
    }

    /// <summary>
    /// Reads TBCode, TBPtype and TBStock directly rather than the fields set in CommandQurey_Click,
    /// so NextLayer runs the same search again with whatever the text boxes hold at that time.
    /// </summary>
    private DataTable GetStockStatusHH2005()
    {
 
        string code = this.TBCode.Text;
        string name = this.TBPtype.Text;
        // Only goods rows with sonnum 0 are taken, and both filters match on "contains", so an
        // empty box matches every goods row.
        string strSql = string.Format(@"select typeid ,usercode,fullname,parid,sonnum from ptype where usercode like '%{0}%' and fullname like '%{1}%' and sonnum=0",
            EscapeSqlLiteral(code), EscapeSqlLiteral(name));

        DataTable dtStock = GetStockList(this.TBStock.Text);
        // The warehouse table is stored in ViewState and read back from there for each goods row
        // in the loop below.
        ViewState["dtStock"] = dtStock;

        DataTable presult = DbHelperSQL.ProductDbHelper().QueryTable(strSql);

        DataTable ptb = new DataTable();
        ptb.Columns.Add("stockfullname");
        ptb.Columns.Add("usercode"); ptb.Columns.Add("fullname");

        ptb.Columns.Add("qty");
        ptb.Columns.Add("costprice");
        ptb.Columns.Add("total");

        ptb.Columns.Add("sonnum");
        ptb.Columns.Add("ksonnum");
        ptb.Columns.Add("typeid");
        ptb.Columns.Add("ktypeid");

        // Every goods row is paired with every warehouse parent id. For example, 3 goods and 2
        // parent ids whose lookups return 4 rows each give 24 rows before filtering.
        for (int p = 0; p < presult.Rows.Count; p++)
        {
            string goodsId = presult.Rows[p]["typeid"].ToString();
            string goodsParentId = presult.Rows[p]["parid"].ToString();
            DataTable dt = (DataTable)ViewState["dtStock"];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string stockPId = dt.Rows[i]["parid"].ToString();
                //这个DataTable中的数据结构：stockfullname,qty,total,costprice,sonnum,ktypeid
                DataTable dt2 = CombineDataTable(goodsId, goodsParentId, stockPId);

                for (int k = 0; k < dt2.Rows.Count; k++)
                {
                    DataRow row = ptb.NewRow();
                    row["stockfullname"] = dt2.Rows[k]["stockfullname"].ToString();
                    row["usercode"] = presult.Rows[p]["usercode"].ToString();
                    row["fullname"] = presult.Rows[p]["fullname"].ToString();
                    row["qty"] = dt2.Rows[k]["qty"].ToString();
                    row["costprice"] = dt2.Rows[k]["costprice"].ToString();
                    row["total"] = dt2.Rows[k]["total"].ToString();
                    row["ksonnum"] = dt2.Rows[k]["sonnum"].ToString();
                    row["sonnum"] = presult.Rows[p]["sonnum"].ToString();
                    row["ktypeid"] = dt2.Rows[k]["ktypeid"].ToString();
                    row["typeid"] = presult.Rows[p]["typeid"].ToString();
                    ptb.Rows.Add(row);
                }

            }

        }


        // Keeps the rows of the chosen warehouse id that have ksonnum 0; without an id, only the
        // ksonnum filter applies. ToTable copies the rows that pass into a new table.
        if (ViewState["KtypeId"] != null)
        {//根据仓库过滤
            DataView dv = ptb.DefaultView;
            dv.RowFilter = "ktypeid ='" + ViewState["KtypeId"].ToString() + "' and ksonnum=0";
            return dv.ToTable();
        }
        else
        {
            DataView dv = ptb.DefaultView;
            dv.RowFilter = " ksonnum=0";
            return dv.ToTable();
        }
    }

    /// <summary>
    /// The two-argument form calls the three-argument version with a fixed warehouse parent id.
    /// </summary>
    private DataTable CombineDataTable(string goodsId, string goodsParentId)
    {
        return CombineDataTable(goodsId, goodsParentId, "00000");
    }


    /// <summary>
    /// Builds one output row per row of the first lookup. It copies the name, qty, total, sonnum
    /// and id, then fills costprice from a second lookup.
    /// </summary>
    private DataTable CombineDataTable(string goodsId, string goodsParentId, string stockPId)
    {
        DataTable dt = HH_StockAmountQuery.P_hh_GetOnePFenBu.Exec(goodsId, stockPId);

        DataTable dt2 = new DataTable();
        dt2.Columns.Add("stockfullname"); dt2.Columns.Add("qty");
        dt2.Columns.Add("total"); dt2.Columns.Add("costprice");
        dt2.Columns.Add("sonnum");
        dt2.Columns.Add("ktypeid");
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            string typeid = dt.Rows[i]["typeid"].ToString(); string name = dt.Rows[i]["fullname"].ToString();
            DataRow row = dt2.NewRow();
            row["stockfullname"] = dt.Rows[i]["fullname"].ToString();
            row["qty"] = dt.Rows[i]["qty"].ToString();
            row["total"] = dt.Rows[i]["total"].ToString();
            row["sonnum"] = dt.Rows[i]["sonnum"].ToString();
            row["ktypeid"] = typeid;

            DataTable dt3 = new DataTable();
            // The second lookup is keyed by the goods parent id and the warehouse id. The first
            // row whose TypeID equals goodsId gives costprice rounded to 4 places, e.g. 12.345678
            // becomes 12.3457; with no match, costprice stays empty.
            dt3 = HH_StockAmountQuery.p_hh_PkuCunList.Exec(goodsParentId, typeid);
            for (int j = 0; j < dt3.Rows.Count; j++)
            {
                if (goodsId.Equals(dt3.Rows[j]["TypeID"].ToString()))
                {
                    row["costprice"] = decimal.Round(Convert.ToDecimal(dt3.Rows[j]["costprice"]), 4);
                    break;
                }
            }

            dt2.Rows.Add(row);
        }
        return dt2;
    }

    protected void CmdPreviousPage_Click(object sender, EventArgs e)
    {
        PagedDataSource pds = PagedViewState;
        if (pds == null)
        {
            return;
        }
        // Same bounds as the warehouse list pager, applied here to the status list.
        if (pds.CurrentPageIndex > 0 && pds.CurrentPageIndex <= pds.PageCount - 1)
        {
            SetValueToPager(pds, pds.CurrentPageIndex - 1);
        }
    }

    protected void CmdNextPage_Click(object sender, EventArgs e)
    {
        PagedDataSource pds = PagedViewState;
        if (pds == null)
        {
            return;
        }
        if (pds.CurrentPageIndex < pds.PageCount - 1)
        {
            SetValueToPager(pds, pds.CurrentPageIndex + 1);
        }
    }

    /// <summary>
    /// Restores the most recently stacked page at its saved page index; with an empty stack nothing
    /// happens.
    /// </summary>
    protected void CmdPreviousLayer_Click(object sender, EventArgs e)
    {
        PagedDataSource pds = new PagedDataSource();
        pds = PopCache();
        if (pds == null)
        {
            return;
        }
        SetValueToPager(pds, pds.CurrentPageIndex);
        PagedViewState = pds;
    }

    /// <summary>
    /// Drills into the first row of the current page.
    /// </summary>
    protected void CmdNextLayer_Click(object sender, EventArgs e)
    {
        NextLayer(0);
    }

    /// <summary>
    /// Turns off the default item details view. The selected row's index within the current page is
    /// used to drill down, and a row whose No is 合计 is ignored.
    /// </summary>
    protected void StockStatusLine_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        e.UseDefaultHandling = false;
        int index = e.ListItem.Index;
        if ("合计".Equals(e.ListItem["No"].ToString()))
        {
            return;
        }
        NextLayer(index);
    }

    /// <summary>
    /// Does nothing when the list is empty or the chosen row has sonnum of 0 or less. Otherwise it
    /// pushes the current source on the stack, runs the status query again and shows the new table
    /// from page 0.
    /// </summary>
    private void NextLayer(int index)
    {
        if (StockStatusLine.Items.Count > 0)
        {
            PagedDataSource pds = PagedViewState;
            if (!HasSonItems(pds, index))
            {
                return;
            }
            AddCache(pds);
            string typeId = GetCellValue(pds, 0, "TypeId").ToString();

            DataTable dt = GetStockStatusHH2005();
            SetPagedDataSource(dt);
        }
    }

    private void AddCache(PagedDataSource pds)
    {
        IList<PagedDataSource> list = CacheList;
        list.Add(pds);
        CacheList = list;
    }

    private PagedDataSource PopCache()
    {
        IList<PagedDataSource> list = CacheList;
        if (list == null || list.Count == 0)
        {
            return null;
        }
        PagedDataSource pds = list[list.Count - 1];
        list.Remove(pds);
        CacheList = list;
        return pds;
    }

    /// <summary>
    /// The table stores sonnum as text, so "2" gives true and "0" gives false; an empty or
    /// non-numeric value makes Convert.ToInt32 throw.
    /// </summary>
    private bool HasSonItems(PagedDataSource pds, int index)
    {
        object sonNum = GetCellValue(pds, index, "sonnum");
        int num = Convert.ToInt32(sonNum);
        if (num <= 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Maps a row index within the current page to a row of the underlying table. With 14 rows per
    /// page, page index 1 and row 3 give table row 14*1+3 = 17. The source must wrap a DataView, as
    /// GetPagedDataSource sets it.
    /// </summary>
    private static object GetCellValue(PagedDataSource pds, int index, string fieldName)
    {
        int selIndex = pds.PageSize * pds.CurrentPageIndex + index;
        object typeId = ((DataView)pds.DataSource).Table.Rows[selIndex][fieldName];
        return typeId;
    }

    /// <summary>
    /// Binds page 0 and stores the source, replacing the one the paging buttons use.
    /// </summary>
    private void SetPagedDataSource(DataTable dt)
    {
        PagedDataSource pds = GetPagedDataSource(dt);
        SetValueToPager(pds, 0);
        PagedViewState = pds;
    }

    private PagedDataSource GetPagedDataSource(DataTable dt)
    {
        PagedDataSource pds = new PagedDataSource();
        pds.DataSource = dt.DefaultView;
        pds.AllowPaging = true;
        pds.PageSize = 14;
        return pds;
    }

    private void SetValueToPager(PagedDataSource pds, int currentPageIndex)
    {
        pds.CurrentPageIndex = currentPageIndex;
        ViewState["PageCount"] = pds.PageCount;
        ViewState["CurrentPageIndex"] = currentPageIndex;
        LabelPageCount.Text = pds.PageCount.ToString();
        LabelCurrentPageIndex.Text = (currentPageIndex + 1).ToString();
        StockStatusLine.DataSource = pds;
        StockStatusLine.DataBind();
    }

    /// <summary>
    /// Clears the chosen warehouse name and id, then redirects to the main page.
    /// </summary>
    protected void CommandExit_Click(object sender, EventArgs e)
    {
        ClearViewState();
        Common.Redirect("../Main.aspx");
    }

    private void ClearViewState()
    {
        ViewState["StockName"] = null;
        ViewState["KtypeId"] = null;
    }

    /// <summary>
    /// Returns from the warehouse list to the status form without changing the selection.
    /// </summary>
    protected void commandSBack_Click(object sender, EventArgs e)
    {
        ActiveForm = StockStatusForm;
    }
}
