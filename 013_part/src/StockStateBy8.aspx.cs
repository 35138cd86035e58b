/*
 * Looks up warehouse stock levels for mobile users and pages the results. A warehouse is chosen by
 * typed name or by picking from a paged list, and its name and id are kept in ViewState under
 * StockName and KtypeId. CommandQurey_Click reads those keys, checks the inputs and asks for stock
 * status for each matching leaf warehouse. It merges the answers into one table, formats it and
 * binds it to a second pager. Each pager keeps its PagedDataSource in its own ViewState key, so
 * the previous and next handlers of one list never move the other.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.MobileControls;
using System.Web.UI.WebControls;

using MobileClassLibrary;
using DBUtility;
using AppCodeCommon;

public partial class MobileWeb_Stock_StockStateBy8 : GoodsBill
{

    protected DataTable dt;
    /// <summary>
    /// Holds the pager for the warehouse picker list; it is null until a lookup returns more than
    /// one warehouse, and the picker page handlers then do nothing.
    /// </summary>
    private PagedDataSource PagedViewState
    {
        get
        {
            return ViewState["pds"] as PagedDataSource;
        }
        set
        {
            ViewState["pds"] = value;
        }
    }

    /// <summary>
    /// Holds the pager for the stock status results; it stays null until a query returns at least
    /// one row.
    /// </summary>
    private PagedDataSource Stock_PagedViewState
    {
        get
        {
            return ViewState["stock_pds"] as PagedDataSource;
        }
        set
        {
            ViewState["stock_pds"] = value;
        }
    }
    protected override void OnLoad(EventArgs e)
    {
        // Without a logged-in user in the session the page sends the user back to the login page,
        // because the later steps cast CurUser to Model.User.
        if (Session.Count == 0 || Session.Contents["CurUser"] == null)
        {
            MobileClassLibrary.Common.ShowAndRedirect("你尚未登陆或登陆会话超时，请重新登陆！", "../Default.aspx");
        }
        if (!IsPostBack)
        {
            // The default warehouse is filled in only on the first request, so a warehouse the
            // user picks later is not overwritten on postback.
            IniForm((Model.User)Session.Contents["CurUser"]);
        }
        if (!IsPostBack)
        {
            OrderHelper.SetShowObjectListFields(StockList);
        }

    }


    /// <summary>
    /// Resolves the typed warehouse name. No match shows a message, one match is filled in
    /// directly, and several matches open FormStock with a paged list for BaseSelEd to handle.
    /// </summary>
    protected void SelBase_Click(object sender, EventArgs e)
    {
        string lstype = "";
        string strStockName = TBStock.Text.Trim();

        try
        {
            dt = MobileClassLibrary.SelBaseInfo.ReturnDt_FArapCxList(App.GetConStr(),
               App.LoginAccountTtype, MobileClassLibrary.BaseType.Stock, strStockName,
               ((Model.User)Session.Contents["CurUser"]).TypeId,
               ref lstype);
        }
        catch (Exception ex)
        {
            MobileClassLibrary.Common.MessageBox(ex.Message);
            return;
        }
        if (dt.Rows.Count == 0)
        {
            MobileClassLibrary.Common.MessageBox("无记录！");
            return;
        }
        else if (dt.Rows.Count == 1)
        {
            // With a single match, the name and typeid go to the text box, the label and
            // ViewState, so CheckStock passes without opening the list.
            string stockname = dt.Rows[0]["FullName"].ToString();
            LabelKtypeId.Text = dt.Rows[0]["typeid"].ToString();
            TBStock.Text = stockname;
            ViewState["StockName"] = stockname;
            ViewState["KtypeId"] = LabelKtypeId.Text;
        }
        else
        {
            SetPagedDataSource(dt);
            ActiveForm = FormStock;
        }
    }

    protected void CmdPreviousPage_Click(object sender, System.EventArgs e)
    {
        PagedDataSource objPds = PagedViewState;
        if (objPds == null)
        {
            return;
        }

        // Moves back only when the current page is past the first and still inside the page range.
        // For example, page index 2 of 3 pages becomes index 1.
        if ((objPds.CurrentPageIndex > 0) && (objPds.CurrentPageIndex <= (objPds.PageCount - 1)))
        {
            SetValueToPager(objPds, objPds.CurrentPageIndex - 1);
        }
    }

    protected void CmdNextPage_Click(object sender, System.EventArgs e)
    {
        PagedDataSource objPds = PagedViewState;
        if (objPds == null)
        {
            return;
        }
        // Moves forward only while a later page exists. With 3 pages, index 2 is the last and the
        // click is ignored.
        if (objPds.CurrentPageIndex < (objPds.PageCount - 1))
        {
            SetValueToPager(objPds, objPds.CurrentPageIndex + 1);
        }
    }

    /// <summary>
    /// Sets the page index and shows it 1-based with the page count. It also saves both in
    /// ViewState and rebinds the picker list to the page.
    /// </summary>
    private void SetValueToPager(PagedDataSource pds, int currentPageIndex)
    {
        pds.CurrentPageIndex = currentPageIndex;
        this.ViewState["PageCount"] = pds.PageCount;
        this.ViewState["CurrentPageIndex"] = currentPageIndex;
        LabelPageCount.Text = pds.PageCount.ToString();
        LabelCurrentPageIndex.Text = (currentPageIndex + 1).ToString();

        StockList.TableFields = "No;UserCode;FullName";
        StockList.DataSource = pds;
        StockList.DataBind();
    }

    /// <summary>
    /// Binds the first page before saving the pager, so every new lookup starts at page 1.
    /// </summary>
    private void SetPagedDataSource(DataTable dt)
    {
        PagedDataSource pds = GetPagedDataSource(dt);
        SetValueToPager(pds, 0);
        PagedViewState = pds;
    }


    private PagedDataSource GetPagedDataSource(DataTable dt)
    {
        PagedDataSource objPds = new PagedDataSource();

        objPds.DataSource = dt.DefaultView;
        objPds.AllowPaging = true;
        // Fourteen rows make a page, so PageCount rounds up. For example, 30 warehouses give 3
        // pages and the last page holds 2 rows.
        objPds.PageSize = 14;
        return objPds;
    }

    /// <summary>
    /// Takes the name from field index 3 and the id from field index 1 of the chosen item. It
    /// stores them like the single-match case in SelBase_Click and then returns to the status form.
    /// </summary>
    protected void BaseSelEd(Object sender, ObjectListSelectEventArgs e)
    {

        TBStock.Text = e.ListItem[3];
        LabelKtypeId.Text = e.ListItem[1];
        ViewState["StockName"] = e.ListItem[3];
        ViewState["KtypeId"] = e.ListItem[1];
        ActiveForm = FormStockStatus;
    }
    /// <summary>
    /// Turns any exception from the checks into a message box and false, so the caller can just
    /// return. It requires text in the box and both ViewState keys to be set.
    /// </summary>
    private bool CheckStock
    {
        get
        {
            try
            {
                PageChecker.CheckEmptyField(TBStock, "仓库");
                PageChecker.CheckNull(ViewState["StockName"], "仓库");
                PageChecker.CheckNull(ViewState["KtypeId"], "仓库");
                return true;
            }
            catch (Exception ex)
            {
                MobileClassLibrary.Common.MessageBox(ex.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// Fails only when both the barcode and the product name or code are empty. One of the two is
    /// enough to run the query.
    /// </summary>
    private bool CheckPtype
    {
        get
        {
            try
            {
                string barcode = TBCode.Text.Trim();
                string strUserCodeName = TBPtype.Text.Trim();

                bool isEmptyGdName = string.IsNullOrEmpty(strUserCodeName);
                bool isEmptyBarcode = string.IsNullOrEmpty(barcode);

                PageChecker.ThrowException(isEmptyGdName && isEmptyBarcode,"请输入商品条码或名称，否则数据过大影响你的查询！");
                return true;
            }
            catch (Exception ex)
            {
                MobileClassLibrary.Common.MessageBox(ex.Message);
                return false;
            }
        }
    }


    protected void CommandQurey_Click(object sender, System.EventArgs e)
    {
        string connStr = App.GetConStr();
        string barcode = TBCode.Text.Trim();
        string strUserCodeName = TBPtype.Text.Trim();
        string strStockName = TBStock.Text;

        // The checks run before any database work. When a check fails, its message has already
        // been shown and nothing is queried or cleared.
        if (!CheckStock) return;
        if (!CheckPtype) return;

        string typeid = ViewState["KtypeId"] == null
            ? "" : ViewState["KtypeId"].ToString();

        string stockname = ViewState["StockName"] == null
           ? "" : ViewState["StockName"].ToString();

        //创建表结构
        DataTable dtStockStatusTmp = new DataTable();
        dtStockStatusTmp.Columns.Add(new DataColumn("No"));
        dtStockStatusTmp.Columns.Add(new DataColumn("stockname"));
        dtStockStatusTmp.Columns.Add(new DataColumn("usercode"));
        dtStockStatusTmp.Columns.Add(new DataColumn("fullname"));
        dtStockStatusTmp.Columns.Add(new DataColumn("qty"));
        dtStockStatusTmp.Columns.Add(new DataColumn("price1"));
        dtStockStatusTmp.Columns.Add(new DataColumn("total"));
        dtStockStatusTmp.Columns.Add(new DataColumn("price"));
        dtStockStatusTmp.Columns.Add(new DataColumn("preprice4"));
        DataTable dtAllKtypeStockStatus;
        string cmdtextStock;
        // An empty name selects every warehouse with soncount=0. Otherwise a single non-deleted
        // warehouse is chosen by exact full name, with single quotes doubled so the name stays
        // inside the SQL string literal.
        if (string.IsNullOrEmpty(strStockName))
        {
            cmdtextStock = string.Format("select ktypeid,kfullname from stock where soncount=0");
        }
        else
        {
            cmdtextStock = string.Format("select ktypeid,kfullname from stock where soncount=0 and deleted=0 and kfullname = '{0}'", strStockName.Replace("'", "''"));
        }
        DataTable dtStocks = DbHelperSQL.ProductDbHelper().QueryTable(cmdtextStock);
        // Queries stock status once per warehouse and copies each row into the shared table,
        // tagging it with that warehouse's full name. The results of several warehouses are
        // therefore merged into one list.
        for (int i = 0; i < dtStocks.Rows.Count; i++)
        {
            string ktypeidOne = dtStocks.Rows[i]["ktypeid"].ToString();
            dtAllKtypeStockStatus = StockStatus.GetStockStatusHH8(ktypeidOne, barcode, strUserCodeName);

            //将对应的数据插入到表中
            for (int j = 0; j < dtAllKtypeStockStatus.Rows.Count; j++)
            {
                DataRow dr = dtStockStatusTmp.NewRow();
                dr["stockname"] = dtStocks.Rows[i]["kfullname"].ToString();
                dr["usercode"] = dtAllKtypeStockStatus.Rows[j]["usercode"];
                dr["fullname"] = dtAllKtypeStockStatus.Rows[j]["fullname"];
                dr["qty"] = dtAllKtypeStockStatus.Rows[j]["QTY"];
                dr["price1"] = dtAllKtypeStockStatus.Rows[j]["price1"];
                dr["total"] = dtAllKtypeStockStatus.Rows[j]["TOTAL"];
                dr["price"] = dtAllKtypeStockStatus.Rows[j]["price"];
                dr["preprice4"] = dtAllKtypeStockStatus.Rows[j]["preprice4"];

                dtStockStatusTmp.Rows.Add(dr);
            }
        }

        if (dtStockStatusTmp == null || dtStockStatusTmp.Rows.Count == 0)
        {
            MobileClassLibrary.Common.MessageBox("库存中无此数据！");
            // Clears the old results so an empty query does not leave the previous warehouse's
            // lines on screen.
            StockStatusLine.Items.Clear();
            return;
        }
        else
        {
            // Formatting runs in a fixed order: LiteDtcz with 4, then rounding of quantity, price
            // and money columns in their separate groups, then GeSumHH8. The paged result is bound
            // last.
            DataFormat.LiteDtcz(dtStockStatusTmp, 4);
            string[] QtyColumns = { "qty" };
            string[] PriceColumns = { "price1", "price", "preprice4" };
            string[] TotalMoneyColumns = { "total" };
            dtStockStatusTmp = PrecisionHelper.RoundHH(dtStockStatusTmp, QtyColumns, PriceColumns, TotalMoneyColumns);
            MobileTable.GeSumHH8(dtStockStatusTmp);
            Stock_SetPagedDataSource(dtStockStatusTmp);
        }
    }

    protected void Stock_CmdPreviousPage_Click(object sender, System.EventArgs e)
    {
        PagedDataSource objPds = Stock_PagedViewState;
        if (objPds == null)
        {
            return;
        }

        // Same range rule as the picker pager, applied to the results pager.
        if ((objPds.CurrentPageIndex > 0) && (objPds.CurrentPageIndex <= (objPds.PageCount - 1)))
        {
            Stock_SetValueToPager(objPds, objPds.CurrentPageIndex - 1);
        }
    }

    protected void Stock_CmdNextPage_Click(object sender, System.EventArgs e)
    {
        PagedDataSource objPds = Stock_PagedViewState;
        if (objPds == null)
        {
            return;
        }
        if (objPds.CurrentPageIndex < (objPds.PageCount - 1))
        {
            Stock_SetValueToPager(objPds, objPds.CurrentPageIndex + 1);
        }
    }

    private void Stock_SetPagedDataSource(DataTable dt)
    {
        PagedDataSource pds = Stock_GetPagedDataSource(dt);
        Stock_SetValueToPager(pds, 0);
        Stock_PagedViewState = pds;
    }

    private PagedDataSource Stock_GetPagedDataSource(DataTable dt)
    {
        PagedDataSource objPds = new PagedDataSource();

        objPds.DataSource = dt.DefaultView;
        objPds.AllowPaging = true;
        objPds.PageSize = 14;
        return objPds;
    }

    /// <summary>
    /// Unlike the picker pager, this one does not save page count or index in ViewState. It
    /// reapplies the field settings on every bind before setting the data source.
    /// </summary>
    private void Stock_SetValueToPager(PagedDataSource pds, int currentPageIndex)
    {
        pds.CurrentPageIndex = currentPageIndex;
        Stock_LabelPageCount.Text = pds.PageCount.ToString();
        Stock_LabelCurrentPageIndex.Text = (currentPageIndex + 1).ToString();

        StockStatusLine.TableFields = "No;stockname;usercode;fullname;qty;price1;total;price;preprice4";
        OrderHelper.SetShowObjectListFields(StockStatusLine);
        StockStatusLine.DataSource = pds;
        StockStatusLine.DataBind();
    }

    /// <summary>
    /// Fills the warehouse from the user's default stock. The label gets the id looked up by name,
    /// while ViewState gets DefaultStockID from the user record.
    /// </summary>
    protected void IniForm(Model.User user)
    {
        string lstype = "";
        if (user.DefaultStock != "")
        {
            TBStock.Text = user.DefaultStock;
            LabelKtypeId.Text = MobileClassLibrary.BaseConvert.GetBaseByName(TBStock.Text, MobileClassLibrary.BaseType.Stock, App.GetConStr(),
                ref lstype).TypeId;
            ViewState["StockName"] = user.DefaultStock;
            ViewState["KtypeId"] = user.DefaultStockID;
        }
    }

    /// <summary>
    /// Clears the stored warehouse before leaving for the main page.
    /// </summary>
    protected void Command1_Click(object sender, System.EventArgs e)
    {
        ClearViewState();
        MobileClassLibrary.Common.Redirect("../Main.aspx");
    }
    protected void Back_Form(object sender, System.EventArgs e)
    {
        ActiveForm = FormStockStatus;
    }

    protected void StockStatusList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // Resets the results list to list view after an item is selected.
        StockStatusLine.ViewMode = ObjectListViewMode.List;
    }
    private void ClearViewState()
    {
        ViewState["StockName"] = null;
        ViewState["KtypeId"] = null;
    }
}
