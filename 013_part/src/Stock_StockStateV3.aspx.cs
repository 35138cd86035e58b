/*
 * Mobile page that browses stock quantities by product category, one level at a time, in pages of
 * 14 rows. The warehouse is picked through StypeControl, whose selection event is wired on each
 * load and stores the name and id in ViewState. CommandQurey_Click checks that selection, saves
 * the search criteria in ViewState and loads the top level. Drilling into a row (NextLayer) pushes
 * the current PagedDataSource onto a stack kept in ViewState and loads that row's children with
 * the saved criteria, while V3CmdPreviousLayer_Click pops the stack to go back. SetValueToPager is
 * where a page gets bound to StockStatusLine and the page labels are updated.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using System.Xml.Linq;
using MobileClassLibrary;
using Model;

public partial class Stock_StockStateV3 : GoodsBill
{
    /// <summary>
    /// Backing fields for the query criteria; they last for one request only, and SetViewState
    /// copies them into ViewState for the drill-down.
    /// </summary>
    private string _Usercode;
    private string _Fullname;
    private string _KtypeId;
    private string _StockName;

    public string usercode
    {
        get { return _Usercode; }
        set { _Usercode = value; }
    }

    public string fullname
    {
        get { return _Fullname; }
        set { _Fullname = value; }
    }

    public string ktypeId
    {
        get { return _KtypeId; }
        set { _KtypeId = value; }
    }

    public string stockName
    {
        get { return _StockName; }
        set { _StockName = value; }
    }

    /// <summary>
    /// The current result set and its page position, kept in ViewState under "pds" between
    /// postbacks.
    /// </summary>
    private PagedDataSource PagedViewState
    {
        get { return this.ViewState["pds"] as PagedDataSource; }
        set { this.ViewState["pds"] = value; }
    }

    /// <summary>
    /// Stack of earlier levels for layer navigation. The getter returns a new empty list when
    /// nothing is stored, so AddCache and PopCache must assign the list back for a change to
    /// persist.
    /// </summary>
    private IList<PagedDataSource> CacheList
    {
        get
        {
            IList<PagedDataSource> list = this.ViewState["list"] as IList<PagedDataSource> ?? new List<PagedDataSource>();
            return list;
        }
        set { this.ViewState["list"] = value; }
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        if (!IsPostBack)
        {
            User user = (User)Session.Contents["CurUser"];
            //初始化表单

            IniForm(user);
            // The login account type sets the title of field 4: cost accounts see average cost,
            // all others see retail price.
            MobileClassLibrary.AccountTtype searchtype = App.LoginAccountTtype;
            //如果是成本价账号,列表显示调整为成本价
            if (searchtype == MobileClassLibrary.AccountTtype.Cost)
            {
                StockStatusLine.Fields[4].Title = "成本均价";
            }
            else
            {
                StockStatusLine.Fields[4].Title = "零售价";
            }
        }        
        // Handlers attached in code are not kept between requests, so this one is attached on
        // every load, postbacks included, so that the selection event reaches this page.
        StypeControl.SelectedStype_Click += new WebControls_StypeControl.SelectedStypeHandle(StypeControl_SelectedStype_Click);
    }

    /// <summary>
    ///激活仓库查询
    /// </summary>
    protected void CommandK_Click(object sender, EventArgs e)
    {
        //参数执行查询 并且显示选择界面
        //传入查询仓库处理参数
        //仓库为一级目录
        SearchStype searchModel = new SearchStype();
        // The search runs at the top level (empty Parid) for the current operator. When text is
        // entered, the mode matches it against full name or user code; otherwise the mode is
        // empty.
        searchModel.SearchType = "stock";
        searchModel.Parid = "";
        searchModel.OperatorID = App.LoginUser.TypeId;
        string strFindStr = TBStock.Text.Trim();
        string percompare = "";

        searchModel.FullName = strFindStr;
        searchModel.BillName = Label16.Text.Trim();
        if (strFindStr != "")
            percompare = "FullNameOrUserCode";

        searchModel.SearchMode = percompare;
        StypeControl.ExecuteSearch(searchModel); //执行查询 
        ActiveForm = FormStock;
    }

    /// <summary>
    /// 所选的仓库将保存到相关控件上
    /// </summary>
    private void StypeControl_SelectedStype_Click(object sender, EventArgs e)
    {
        string szErrorMessage = "";
        stockName = StypeControl.RetStypeInfo.FullName;
        // Name and id go into ViewState; CommandQurey_Click later accepts the warehouse only while
        // the box text still equals this stored name.
        this.ViewState["StockName"] = stockName;
        this.ViewState["ktypeId"] = StypeControl.RetStypeInfo.TypeID;
        TBStock.Text = stockName;


        // The full warehouse record is also looked up by name and kept in Session under "ktype".
        this.Session.Contents["ktype"] = BaseConvert.GetBaseByName(stockName, BaseType.StockInfo, App.GetConStr(), ref szErrorMessage);
        this.ActiveForm = FormStockStatus;
    }

    protected void SelBase_Click(object sender, EventArgs e)
    {
        String strFindStr = TBStock.Text.Trim();
        string Parid = ((User)Session["CurUser"]).TypeId;
        // Searches the warehouses allowed for the logged-in user's TypeId; one hit fills the box
        // and LabelKtypeId, several switch to FormStock.
        dt = BllByV3.GetLegalStock(Parid, strFindStr);

        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
        }
        else
        {
            //如果检索到的指针数只有一个
            if (dt.Rows.Count == 1)
            {
                TBStock.Text = dt.Rows[0]["FullName"].ToString();
                LabelKtypeId.Text = BaseConvert.GetBase(dt.Rows[0], BaseType.StockInfo).TypeId;
                return;
            }
            else
            {
                this.ActiveForm = FormStock;
            }
        }
    }

    protected void CommandQurey_Click(object sender, EventArgs e)
    {
        App.GetConStr();
        String strPtype = TBPtype.Text;
        string szErrorMessage = "";
        // Criteria are read fresh from the boxes; ktypeId starts empty and stays empty when the
        // warehouse box is blank.
        usercode = TBCode.Text.Trim();
        fullname = TBPtype.Text.Trim();
        stockName = TBStock.Text;
        ktypeId = "";
        if (string.IsNullOrEmpty(fullname) && string.IsNullOrEmpty(usercode))
        {
            Common.MessageBox("请输入商品条码或名称，否则数据过大影响你的查询！");
        }
        else
        {
            // A non-empty warehouse box must match a warehouse chosen through StypeControl or the
            // default from IniForm. For example, with stored name A and the box changed to B, the
            // user is asked to select a warehouse.
            if (!string.IsNullOrEmpty(TBStock.Text))
            {
                if (this.ViewState["StockName"] == null)
                {
                    Common.MessageBox("请选择仓库！");
                    return;
                }
                stockName = this.ViewState["StockName"].ToString();

                if (TBStock.Text != stockName)
                {
                    Common.MessageBox("请选择仓库！");
                    return;
                }
                //如果仓库编号不为空
                if (this.ViewState["ktypeId"] != null)
                {
                    ktypeId = this.ViewState["ktypeId"].ToString();
                }
            }
            // Criteria are saved before the query so that NextLayer can repeat the same search for
            // a child level.
            SetViewState();
            DataTable dt = GetV3DataTable(usercode, fullname, ktypeId, "00000");
            if (dt == null || dt.Rows.Count == 0)
            {
                Common.MessageBox("库存中无此数据！");
                StockStatusLine.Items.Clear();
                return;
            }
            else
            {
                // A new result starts at page 0 and replaces the current one in PagedViewState.
                SetPagedDataSource(dt);
            }
        }
    }

    private void SetViewState()
    {
        this.ViewState["userCode"] = usercode;
        this.ViewState["fullname"] = fullname;
        this.ViewState["kTypeId"] = ktypeId;
    }

    private static DataTable GetV3DataTable(string usercode, string fullname, string ktypeId, string parid)
    {
        DataTable dt = new DataTable();
        SearchKtype modelKtype = GetSearchKtype(usercode, fullname, ktypeId, parid);
        // The installed software version decides which query class builds the table; both take the
        // same search model.
        if( App.softVertion == MobileClassLibrary.SoftVersion.V15 )
        {
            dt = Gp_qrStockAll.Gp_qrStockAll_Line23.Exec(modelKtype);
        }
        else
        {
            dt = Gp_qrStockAll_Line.Exec(modelKtype);
        }
        return dt;

    }


    private static SearchKtype GetSearchKtype(string usercode, string fullname, string ktypeId, string parid)
    {
        SearchKtype modelKtype = new SearchKtype();
        modelKtype.OperatorID = App.LoginUser.TypeId;
        // 上级编号：查询时为根 "00000"，进入下层时为所选行的 TypeId
        modelKtype.Parid = parid;
        modelKtype.SzPEntryCode = usercode;
        modelKtype.Fullname = fullname;
        modelKtype.SzKtypeId = ktypeId;
        return modelKtype;
    }
    #region 点击<<上一页
    protected void V3CmdPreviousPage_Click(object sender, EventArgs e)
    {
        PagedDataSource pds = PagedViewState;
        if (pds == null)
        {
            return;
        }
        // Going back works only from the second page onward and while the index is inside the page
        // range; on the first page the click does nothing.
        if (pds.CurrentPageIndex > 0 && pds.CurrentPageIndex <= pds.PageCount - 1)
        {
            //不在第1页时，点击[前一页]将回到上一页
            SetValueToPager(pds, pds.CurrentPageIndex - 1);
        }
    }
    #endregion

    #region 点击下一页>>
    protected void V3CmdNextPage_Click(object sender, EventArgs e)
    {
        PagedDataSource pds = PagedViewState;
        if (pds == null)
        {
            return;
        }
        // Example: 30 rows at 14 per page give 3 pages, indexes 0 to 2, so Next moves on from
        // index 0 and 1 and does nothing at index 2.
        if (pds.CurrentPageIndex < pds.PageCount - 1)
        {
            // 而在第1页时，并有超过1页以上，点击[下一页]后将跳到第2页
            SetValueToPager(pds, pds.CurrentPageIndex + 1);
        }
    }
    #endregion

    #region 点击返回上层
    protected void V3CmdPreviousLayer_Click(object sender, EventArgs e)
    {
        PagedDataSource pds = new PagedDataSource();
        pds = PopCache();
        // An empty stack means the top level is showing, so nothing changes.
        if (pds == null)
        {
            return;
        }
        // The popped level is shown on the page it was left on and becomes the current result
        // again.
        SetValueToPager(pds, pds.CurrentPageIndex);
        PagedViewState = pds;
    }


    protected void V3CmdNextLayer_Click(object sender, EventArgs e)
    {
        // The button drills into the first row of the current page.
        NextLayer(0);
    }
    protected void StockStatusLine_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // Selecting the total row, whose no field is 合计, is ignored.
        if ("合计" == e.ListItem["no"].Trim())
        {
            PagedDataSource pds = PagedViewState;
            e.UseDefaultHandling = false;
            return;
        }
        // Turning off default handling keeps the ObjectList from opening its details view; the
        // item index counts from the top of the current page.
        e.UseDefaultHandling = false;
        int index = e.ListItem.Index;
        NextLayer(index);
    }
    #endregion

    #region 点击下层,加载子类
    /// <summary>
    /// 增加子类
    /// </summary>
    private void NextLayer(int index)
    {
        // NextLayer needs a prior CommandQurey_Click, because the saved userCode, fullname and
        // kTypeId ViewState entries are read with ToString. Rows without children return before
        // anything is pushed, so the stack only gains levels that were actually entered.
        if (StockStatusLine.Items.Count > 0)
        {
            PagedDataSource pds = PagedViewState;
            if (!HasSonItems(pds, index))
            {
                return;
            }
            AddCache(pds);
            string typeId = GetCellValue(pds, index, "TypeId").ToString();
            SetPagedDataSource(  //修改数据集
                GetV3DataTable(this.ViewState["userCode"].ToString(), this.ViewState["fullname"].ToString(), this.ViewState["kTypeId"].ToString(), typeId));

        }

    }

    private void AddCache(PagedDataSource pds)
    {
        IList<PagedDataSource> list = this.CacheList;
        list.Add(pds);
        CacheList = list;
    }

    private PagedDataSource PopCache()
    {
        IList<PagedDataSource> list = this.CacheList;
        if (list == null || list.Count == 0)
        {
            return null;
        }
        // The most recently pushed level is taken, so repeated clicks walk back one level at a
        // time.
        PagedDataSource pds = list[list.Count - 1];
        list.Remove(pds);
        CacheList = list;
        return pds;
    }

    private bool HasSonItems(PagedDataSource pds, int index)
    {
        object val = GetCellValue(pds, index, "sonnum");
        // A sonnum of zero or less means the row has no child level to open.
        int iSonnum = Convert.ToInt32(val);
        if (iSonnum <= 0)
        {
            return false;
        }
        return true;
    }

    private static object GetCellValue(PagedDataSource pds, int index, string fieldName)
    {
        // The list shows one page, so the row index is offset by the rows on earlier pages.
        // Example: page size 14, page index 1 and item 3 give table row 14*1+3 = 17.
        int location = pds.PageSize * pds.CurrentPageIndex + index;
        // The value is read from the DataView's underlying table, so fields such as TypeId and
        // sonnum can be read even though they are not displayed.
        object typeId = (pds.DataSource as DataView).Table.Rows[location][fieldName];
        return typeId;
    }

    #endregion


    #region Common Method 通用方法
    /// <summary>
    /// 设置PagedDataSource对象。使它具备分页方式
    /// </summary>
    /// <param name="dt">指定数据集</param>
    private void SetPagedDataSource(DataTable dt)
    {
        PagedDataSource pds = GetPagedDataSource(dt);
        SetValueToPager(pds, 0);
        PagedViewState = pds;
    }


    private PagedDataSource GetPagedDataSource(DataTable dt)
    {
        PagedDataSource pds = new PagedDataSource();
        // Price, qty and total are rounded through PrecisionHelper before MobileTable adds footer
        // totals for the qty and total columns.
        dt = PrecisionHelper.RoundV3(dt, new string[] { "price", "qty" }, new string[] { "total" });
        string[] strRow = new string[] { "qty", "total" };
        MobileTable.DataTableAddFooterTotal(dt, strRow);
        //指定数据集
        pds.DataSource = dt.DefaultView;
        //设置启用分页控件功能
        pds.AllowPaging = true;
        //每页设置显示14行数据。
        pds.PageSize = 14;
        return pds;
    }
    /// <summary>
    /// 将此对象的属性设置值到页面中的各个控件中
    /// </summary>   
    private void SetValueToPager(PagedDataSource pds, int currentPageIndex)
    {
        // Page count and index are also stored in ViewState; the labels show the index one-based,
        // so index 0 displays as page 1.
        pds.CurrentPageIndex = currentPageIndex;
        //将总共a页设置到相应控件上
        this.ViewState["PageCount"] = pds.PageCount;
        this.ViewState["CurrentPageIndex"] = currentPageIndex;
        LabelPageCount.Text = pds.PageCount.ToString();
        LabelCurrentPageIndex.Text = (currentPageIndex + 1).ToString();
        //V3查询结果中有TypeId字段 用于查找子类的值
        StockStatusLine.TableFields = "No;usercode;fullname;qty;price;total";
        StockStatusLine.DataSource = pds;
        StockStatusLine.DataBind();
    }
    #endregion
    //查询条件中的仓库的选择赋值与激活表单
    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e)
    {
        TBStock.Text = e.ListItem[3];
        LabelKtypeId.Text = e.ListItem[1];
        ActiveForm = FormStockStatus;
    }
    //初始化仓库
    protected void IniForm(User user)
    {
        if (user.DefaultStock != "")
        {
            // The default warehouse name and id are stored the same way as a StypeControl
            // selection, so CommandQurey_Click accepts it while the box text equals this name.
            this.ViewState["StockName"] = user.DefaultStock;
            // TBStock is filled with the same default name by GoodsBill when the page loads.
            this.ViewState["ktypeId"] = BLL.BLL_ProductV3.GetStockTypeID(user.DefaultStock);
        }
    }
    protected void Command1_Click(object sender, EventArgs e)
    {
        // The stored warehouse selection is cleared before leaving for the main page.
        ClearViewState();
        MobileClassLibrary.Common.Redirect("../Main.aspx");
    }

    private void ClearViewState()
    {
        this.ViewState["ktypeId"] = null;
        this.ViewState["StockName"] = null;
    }
    protected void Back_Form(object sender, EventArgs e)
    {
        // Returns to the query form without querying again or rebinding the list.
        ActiveForm = FormStockStatus;
    }
}
