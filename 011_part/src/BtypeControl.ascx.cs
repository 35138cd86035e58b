/*
 * Searches business units for an operator, shows them in an object list page by page, and lets the
 * user walk the unit tree and pick one. ExecuteSearch adjusts the search model and picks a stored
 * query by permission. It then binds the first result table and keeps both that table and the
 * search model in ViewState. The layer, page and item-select handlers read the model back, change
 * its parent id or page number, query again and store it anew. The page count and the current page
 * live in the lblPage and lblCPage labels, and picking a leaf item fills RetBtypeInfo and raises
 * SelectedBtype_Click.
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

using MobileClassLibrary;
using BLL;

/// <summary>
///BtypeControl 的摘要说明
/// </summary>
public partial class WebControls_BtypeControl : System.Web.UI.MobileControls.MobileUserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// 判断是否统一往来单位
    /// </summary>
    static bool IsUinform = false;
    /// <summary>
    /// 验证是否统一往来单位
    /// </summary>
    private void CheckIsUniform()
    {
        string sql = "select value from userconfig where configname='btypeall'";
        // The flag is static, so every instance of the control in the application shares it; a
        // value that converts to 1 makes it true, and any other number makes it false.
        IsUinform = Convert.ToInt32(DBUtility.DbHelperSQL.ProductDbHelper().GetSingle(sql)) == 1;
    }
    /// <summary>
    /// 搜索走帐单位
    /// </summary>
    public void ExecuteSearch(Model.SearchBtype searchBtype)
    {
        // Without a search model nothing is queried, and the list keeps its old contents.
        if (null == searchBtype) return;

        // WholesailAccountTtype accounts get a ZTtype picked by software version: 41 for
        // V3_Super_FZ and 60 for any other version. Every other account type searches with an
        // empty ZTtype.
        if (App.LoginAccountTtype == AccountTtype.WholesailAccountTtype)
        {
            searchBtype.ZTtype = App.softVertion != SoftVersion.V3_Super_FZ ? "60" : "41";//顶轩--41/恒 --60
        }
        else
        {
            searchBtype.ZTtype = "";
        }

        // When the flag is set, both the numeric Btype and the SearchType name are forced to
        // UniFormBtype.Both, overriding whatever the caller passed.
        if (IsUinform)
        {
            searchBtype.Btype = ((int)UniFormBtype.Both).ToString();
            searchBtype.SearchType = UniFormBtype.Both.ToString();
        }

        // A search with both a mode and a name hides the layer buttons; any other search shows
        // them.
        if (!string.IsNullOrEmpty(searchBtype.SearchMode) && !string.IsNullOrEmpty(searchBtype.FullName))
        {
            CmdNextLayer.Visible = CmdPreviousLayer.Visible = false;
        }
        else
        {
            CmdNextLayer.Visible = CmdPreviousLayer.Visible = true;
        }

        DataSet ds;
        // For Btype "1", a user with the all-units permission is switched to operator "00001" and
        // the fixed Web_SearchOneB procedure, while other users get the procedure that
        // LimArrangeHelper names for them. For any other Btype, a user with permission keeps their
        // own id and a user without it is switched to "00001"; both use Web_SearchOneB.
        if ("1" == searchBtype.Btype)
        {
            if (BLL_ProductV3.GetUserIsAllBtypePopedom(searchBtype.OperatorID))
            {
                // The rewritten operator id is saved with the model below. Later paging and layer
                // calls all name their procedure from searchBtype.OperatorID, so they use "00001"
                // as well.
                searchBtype.OperatorID = "00001";

                ds = BLL_ProductV3.GetBtypeDataSet(searchBtype, "Web_SearchOneB");
            }
            else
            {
                ds = BLL_ProductV3.GetBtypeDataSet(searchBtype, LimArrangeHelper.GetLimitByCustomProc(searchBtype.OperatorID));
            }
        }
        else
        {
            if (LimArrangeHelper.GetUserIsPopedom(searchBtype.OperatorID))
            {
                ds = BLL_ProductV3.GetBtypeDataSet(searchBtype, "Web_SearchOneB");
            }
            else
            {
                searchBtype.OperatorID = "00001";
                ds = BLL_ProductV3.GetBtypeDataSet(searchBtype, "Web_SearchOneB");
            }
        }

        // Table 0 holds the rows, and the first cell of table 1 holds a count; one is added to
        // that count before the number of pages is worked out.
        BtypeList.DataSource = MobileTable.GetDataTableNo(ds.Tables[0]);
        BtypeList.DataBind();
       
        int pages = Convert.ToInt32(ds.Tables[1].Rows[0][0]) + 1;
        SetPageCount(pages);

        // The rows are kept so that a leaf selection can rebind the list without querying again.
        ViewState["table"] = ds.Tables[0];

        //保存搜索条件
        this.ViewState["SearchBtype"] = searchBtype;
    }

    public enum OrderType
    {
        V3,
        HHuang,
        QFBJ,
        CMSQ
    }

    OrderType _ordertype = OrderType.HHuang;
    public OrderType Type
    {
        get { return _ordertype; }
        set { _ordertype = value; }
    }


    Model.BasePtype Ptype=new Model.BasePtype();
    public Model.BasePtype PtypeInfo
    {
        get { return Ptype; }
    }

    /// <summary>
    /// Holds the page count for the current request only; between postbacks the count survives in
    /// lblPage.
    /// </summary>
    decimal intPages = 1;

    protected void BtypeList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // Needs a prior ExecuteSearch, since both the stored table and the search model are read
        // back from ViewState.
        DataTable dt = (DataTable)ViewState["table"];

        // A nonzero sonnum means the item has child units, so the list drills into them, using the
        // item's TypeId as the new parent id and the procedure named for the operator. A zero
        // sonnum marks a leaf: it is reported to the subscriber and the same rows are rebound.
        if (e.ListItem["sonnum"].ToString() != "0")
        {
            Model.SearchBtype searchBtype = GetSearchBtype(this.ViewState["SearchBtype"]);
            searchBtype.Parid = e.ListItem["TypeId"].ToString();
            DataSet ds = BLL_ProductV3.GetBtypeDataSet(searchBtype, LimArrangeHelper.GetLimitByCustomProc(searchBtype.OperatorID));

            BtypeList.DataSource = MobileTable.GetDataTableNo(ds.Tables[0]);
            BtypeList.DataBind();
            
            int pages = Convert.ToInt32(ds.Tables[1].Rows[0][0]) + 1;
            SetPageCount(pages);

            ViewState["table"] = ds.Tables[0];

            this.ViewState["SearchBtype"] = searchBtype;
        }
        else
        {
            OnSelectedBtype_Click(sender, e);
            BtypeList.DataSource = MobileTable.GetDataTableNo(dt);
            BtypeList.DataBind();
        }
    }

    /// <summary>
    /// Returns the stored search model with its page number cleared, so a new layer query starts
    /// from the first page; anything else in ViewState yields null. The cleared value is written
    /// back when the caller saves the model again.
    /// </summary>
    private Model.SearchBtype GetSearchBtype(object obj)
    {
        if (obj is Model.SearchBtype)
        {
            Model.SearchBtype serachbtype = (Model.SearchBtype)obj;
            serachbtype.intPageNo = string.Empty;
            return serachbtype;
        }
        return null;
    }

    private void SetPageCount(int pages)
    {
        // Rounds the quotient and adds one when rounding went down, which gives the ceiling of
        // pages / 14. For a count of 29, pages is 30, and 30/14 ≈ 2.14 rounds to 2; that is below
        // 2.14, so the result is 3 pages. For pages of 21, 21/14 = 1.5 rounds to 2 under banker's
        // rounding and stays 2. A zero leaves both labels as they were.
        if (pages != 0)
        {
            intPages = decimal.Round(decimal.Parse(pages.ToString()) / 14);

            if (intPages < decimal.Parse(pages.ToString()) / 14)
            {
                intPages = intPages + 1;
            }
            string CurMsg = string.Format("共 {0} 页 当前第 {1} 页", intPages, 1);
            lblPage.Text = intPages.ToString();
            SetCPage(1);
        }
    }

    private void SetCPage(int cpage)
    {
        lblCPage.Text = cpage.ToString();
    }

    /// <summary>
    /// Reruns the stored search at the given page without touching the page count labels; the
    /// caller has already moved lblCPage.
    /// </summary>
    private void PageIndexChanged(int cpage)
    {
        Model.SearchBtype searchBtype = GetSearchBtype(this.ViewState["SearchBtype"]);
        searchBtype.intPageNo = cpage.ToString();
        DataSet ds = BLL_ProductV3.GetBtypeDataSet(searchBtype, LimArrangeHelper.GetLimitByCustomProc(searchBtype.OperatorID));

        BtypeList.DataSource = MobileTable.GetDataTableNo(ds.Tables[0]);
        BtypeList.DataBind();

        ViewState["table"] = ds.Tables[0];

        //保存搜索条件
        this.ViewState["SearchBtype"] = searchBtype;
    }

    protected void CmdPreviousLayer_Click(object sender, EventArgs e)
    {
        // An empty list gives no item to take an id from.
        if (this.BtypeList.Items.Count < 1) return;

        int indexitem = BtypeList.SelectedIndex;
        // With nothing selected, the first item is used.
        indexitem = (indexitem == -1) ? 0 : indexitem;

        string btypeid = BtypeList.Items[indexitem]["TypeId"].ToString();
        
        Model.SearchBtype searchBtype = GetSearchBtype(this.ViewState["SearchBtype"]);
        // The parent id is whatever GetBtypeParid returns for the item's id. The new rows then
        // replace the list, and paging resets to page 1.
        searchBtype.Parid = BLL_ProductV3.GetBtypeParid(btypeid);

        DataSet ds = BLL_ProductV3.GetBtypeDataSet(searchBtype, LimArrangeHelper.GetLimitByCustomProc(searchBtype.OperatorID));
        
        int pages = Convert.ToInt32(ds.Tables[1].Rows[0][0]) + 1;
        SetPageCount(pages);

        BtypeList.DataSource = MobileTable.GetDataTableNo(ds.Tables[0]);
        BtypeList.DataBind();

        ViewState["table"] = ds.Tables[0];
        this.ViewState["SearchBtype"] = searchBtype;
    }

    protected void CmdNextLayer_Click(object sender, EventArgs e)
    {
        if (this.BtypeList.Items.Count < 1) return;

        DataTable dt = (DataTable)ViewState["table"];
        int indexitem = BtypeList.SelectedIndex;
        indexitem = (indexitem == -1) ? 0 : indexitem;

        string btypeid = BtypeList.Items[indexitem]["TypeId"].ToString();
        string sonnum = BtypeList.Items[indexitem]["sonnum"].ToString();

        // Only an item with children moves the list down a level. For a leaf, the stored table is
        // rebound as it is, without passing through GetDataTableNo as the other bindings do.
        if (sonnum != "0")
        {
            Model.SearchBtype searchBtype = GetSearchBtype(this.ViewState["SearchBtype"]);
            searchBtype.Parid = btypeid;
            DataSet ds = BLL_ProductV3.GetBtypeDataSet(searchBtype, LimArrangeHelper.GetLimitByCustomProc(searchBtype.OperatorID));
           
            int pages = Convert.ToInt32(ds.Tables[1].Rows[0][0]) + 1;
            SetPageCount(pages);

            BtypeList.DataSource = MobileTable.GetDataTableNo(ds.Tables[0]);
            BtypeList.DataBind();

            ViewState["table"] = ds.Tables[0];

            this.ViewState["SearchBtype"] = searchBtype;
        }
        else
        {
            BtypeList.DataSource = dt;
            BtypeList.DataBind();
        }
    }

    protected void CmdPreviousPage_Click(object sender, EventArgs e)
    {
        int cpage = 1;
        // Both labels must hold integers, which SetPageCount and SetCPage write. The page moves
        // back only from page 2 up to the total, for example from 3 of 3 to 2; on page 1 nothing
        // is queried.
        if (int.Parse(lblCPage.Text) > 1 && int.Parse(lblCPage.Text) <= int.Parse(lblPage.Text))
        {
            cpage = int.Parse(lblCPage.Text) - 1;
            SetCPage(cpage);
        }
        else return;

        this.PageIndexChanged(cpage);
    }

    protected void CmdNextPage_Click(object sender, EventArgs e)
    {
        int cpage = 1;
        // The page moves forward only while it is below the total, for example from 2 of 3 to 3;
        // on the last page nothing is queried.
        if (int.Parse(lblCPage.Text) < int.Parse(lblPage.Text))
        {
            cpage = int.Parse(lblCPage.Text) + 1;
            SetCPage(cpage);
        }
        else return;
     
        this.PageIndexChanged(cpage);
    }

    public delegate void SelectedBtypeHandle(object sender, EventArgs e);
    public event SelectedBtypeHandle SelectedBtype_Click;

    /// <summary>
    /// One instance is reused, so each selection overwrites the fields a caller read earlier
    /// through RetBtypeInfo.
    /// </summary>
    Model.BaseBtype Btype = new Model.BaseBtype();

    public Model.BaseBtype RetBtypeInfo
    {
        get { return Btype; }
    }
    /// <summary>
    /// 双击选择，会调用事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnSelectedBtype_Click(object sender, EventArgs e)
    {
        // The unit fields are filled only when something is subscribed, and e must be the list's
        // select arguments or the cast throws. An empty PriceType falls back to the int value of
        // PrePrice.Price1; any other text is converted to an int and mapped to a price key.
        if (SelectedBtype_Click != null)
        {
            ObjectListSelectEventArgs objlist = (ObjectListSelectEventArgs)e;
            Btype.FullName = objlist.ListItem["FullName"];
            Btype.TypeID = objlist.ListItem["TypeId"];
            Btype.UserCode = objlist.ListItem["UserCode"];
            int pricetype = objlist.ListItem["PriceType"] == "" ? (int)PrePrice.Price1 : Convert.ToInt32(objlist.ListItem["PriceType"]);

            Btype.Price = GetPrePriceKey(pricetype);
            SelectedBtype_Click(sender, e);
        }

    }

    static string GetPrePriceKey(int pricetype)
    {
        // Only 1 to 4 have their own key; any other number, such as 0 or 7, maps to preprice1.
        switch (pricetype)
        {
            case 1: return "preprice1";
            case 2: return "preprice2";
            case 3: return "preprice3";
            case 4: return "preprice4";
            default: return "preprice1";
        }
    }
}
