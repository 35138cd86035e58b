/*
 * Lets the user browse a tree of product categories in a paged mobile list, or search it, and pick
 * a product. ExecuteSearch runs the first query from the root parent "00000", binds the rows and
 * sets the page labels. It stores the row table and the search settings in ViewState. Later
 * postbacks read that state to drill down (item select or next layer), go up, or change page, and
 * each rewrites it. A row whose sonnum is "0" counts as a product. Selecting one fills
 * RetPtypeInfo and a session object, then raises SelectedPtype_Click.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using BLL;
using Model;
public partial class WebUserControl2 : System.Web.UI.MobileControls.MobileUserControl
{
    /// <summary>
    /// Holds the page count worked out by SetPageCount. The label lblPage carries it to later
    /// requests.
    /// </summary>
    decimal intPages = 1;//总页数
    /// <summary>
    /// Filled from the selected row in OnSelectedPtype_Click and returned by RetPtypeInfo.
    /// </summary>
    private Model.BasePtype Ptype = new Model.BasePtype();

    protected void Page_Load(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// 执行查询
    /// </summary>
    public void ExecuteSearch(SearchPtype searchPtype)
    {
        if (searchPtype == null) return;
        // Each new search starts from the root category id "00000".
        string Parid = "00000";
        searchPtype.Parid = Parid;
        DataSet ds = new DataSet();
        // Versions other than Standard add a repair-stock column to the list and use the
        // GetPtypeDataSet60 query whether or not a search value is given.
        if (App.softVertion != MobileClassLibrary.SoftVersion.Standard)
        {
            ObjectListField wx = new ObjectListField();
            wx.DataField = "WxQty";
            wx.Name = "WxQty";
            wx.Title = "维修库存";
            PtypeList.Fields.Add(wx);
            PtypeList.TableFields = PtypeList.TableFields + "WxQty;";
            ds = BLL_ProductV3.GetPtypeDataSet60(searchPtype);

        }
        else if (string.IsNullOrEmpty(searchPtype.SearchValue))
            ds = BLL_ProductV3.GetPtypeDataSet(searchPtype);
        else
        {
            // Keyword results come without category ids or child counts, so AddPtypeId adds them
            // before the list is bound.
            ds = BLL_ProductV3.GetSearchMoreDataSet(searchPtype);
            AddPtypeId(ref ds);
        }
        //如果有搜索关键字则需要删除导航功能
        if (!string.IsNullOrEmpty(searchPtype.SearchMode) && !string.IsNullOrEmpty(searchPtype.SearchValue))
        {
            CmdNextLayer.Visible = CmdPreviousLayer.Visible = false;
        } else
            CmdNextLayer.Visible  = CmdPreviousLayer.Visible = true;
        // In this dataset Tables[1] holds the page of rows, and Tables[0] holds the total row
        // count in its first cell.
        PtypeList.DataSource = MobileTable.GetDataTableNo((ds.Tables[1]));
        PtypeList.DataBind();
        object pages = ds.Tables[0].Rows[0][0];

        SetPageCount(pages);

        // The table lets item selection rebind without a query, and the search settings let paging
        // and layer moves rerun the same query.
        this.ViewState["table"] = ds.Tables[1];
        this.ViewState["SearchPtype"] = searchPtype;
    }
    /// <summary>
    /// Collects the usercode of every row, resolves them to product ids in one BLL call, and writes
    /// each id into TypeId. Each row also gets sonnum 0, so selecting it picks the product instead
    /// of drilling down. Both columns are added before the null check, so on a null lookup they
    /// stay empty.
    /// </summary>
    private void AddPtypeId(ref DataSet ds)
    {
        int rowscount = ds.Tables[1].Rows.Count;
        string[] ptypestrarray = new string[rowscount];
        for (int i = 0; i < rowscount; i++)
        {
            string usercodestr = ds.Tables[1].Rows[i]["usercode"].ToString();
            ptypestrarray.SetValue(usercodestr, i);
        }
        Hashtable ht = BLL.BLL_ProductV3.GetPtypeidByPUserCode(ptypestrarray);
        ds.Tables[1].Columns.Add(new System.Data.DataColumn("TypeId"));
        ds.Tables[1].Columns.Add(new System.Data.DataColumn("sonnum"));
        if (ht == null) return;
        for (int j = 0; j < rowscount; j++)
        {
            // A usercode missing from the lookup gives a null Hashtable value, which the row
            // stores as an empty field.
            ds.Tables[1].Rows[j]["TypeId"] = ht[ds.Tables[1].Rows[j]["usercode"]];
            ds.Tables[1].Rows[j]["sonnum"] = 0;
        }

    }
    public BasePtype RetPtypeInfo
    {
        get
        {
            return Ptype;
        }
    }

    /// <summary>
    /// A non-zero sonnum means the row is a category, so its children are loaded with its TypeId as
    /// the parent. Otherwise the product is reported through OnSelectedPtype_Click, and the stored
    /// table is rebound so the list shows the same rows again.
    /// </summary>
    protected void PtypeList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        DataTable dt = (DataTable)this.ViewState["table"];
        if (e.ListItem["sonnum"].ToString() != "0")
        {

            Model.SearchPtype s = GetSearchPtype(this.ViewState["SearchPtype"]);
            s.Parid = e.ListItem["TypeId"].ToString();
            DataSet ds =null;
                if(App.softVertion != MobileClassLibrary.SoftVersion.Standard)
                
                ds = BLL_ProductV3.GetPtypeDataSet60(s);
                else
                ds = BLL_ProductV3.GetPtypeDataSet(s);
            PtypeList.DataSource = MobileTable.GetDataTableNo(ds.Tables[1]);
            PtypeList.DataBind();
            object pages = ds.Tables[0].Rows[0][0];

            SetPageCount(pages);
            this.ViewState["table"] = ds.Tables[1];
            this.ViewState["SearchPtype"] = s;
        }
        else
        {
            OnSelectedPtype_Click(sender, e);
            PtypeList.DataSource = MobileTable.GetDataTableNo(dt);
            PtypeList.DataBind();
        }
    }

    /// <summary>
    /// Clears intPageNo on the stored settings so the next query starts at the first page. Anything
    /// that is not a SearchPtype gives null.
    /// </summary>
    private Model.SearchPtype GetSearchPtype(object obj)
    {
        if (obj is Model.SearchPtype)
        {
            var so = (Model.SearchPtype)obj;
            so.intPageNo = string.Empty;
            return so;
        }
        return null;
    }

    /// <summary>
    /// Pages hold 14 rows. The count is rounded and then raised if it fell below the exact
    /// quotient. For 30 rows, 30/14 ≈ 2.14 rounds to 2, which is below 2.14, so the count is 3. For
    /// 40 rows, 2.86 rounds to 3 and stays 3. For 0 rows the count is forced to 1. The current page
    /// is reset to 1.
    /// </summary>
    private void SetPageCount(object pages)
    {
        if (pages != null)
        {
            intPages = decimal.Round(decimal.Parse(pages.ToString()) / 14);
            if (intPages < decimal.Parse(pages.ToString()) / 14)
                intPages += 1;
            if (intPages == 0) intPages = 1;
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
    /// Reruns the same query branch as ExecuteSearch for the requested page. It does not recompute
    /// the page count, because the total row count is unchanged.
    /// </summary>
    private void PageIndexChanged(int cpage)
    {
        Model.SearchPtype s = GetSearchPtype(this.ViewState["SearchPtype"]);
        s.intPageNo = cpage.ToString();
        DataSet ds = null;
        if (App.softVertion != MobileClassLibrary.SoftVersion.Standard)
            ds = BLL_ProductV3.GetPtypeDataSet60(s);
        else if (string.IsNullOrEmpty(s.SearchValue))
            ds = BLL_ProductV3.GetPtypeDataSet(s);
        else
        {
            ds = BLL_ProductV3.GetSearchMoreDataSet(s);
            AddPtypeId(ref ds);
        }
        PtypeList.DataSource = MobileTable.GetDataTableNo(ds.Tables[1]);
        PtypeList.DataBind();
        this.ViewState["table"] = ds.Tables[1];
        this.ViewState["SearchPtype"] = s;
    }

    /// <summary>
    /// Takes the selected row, or the first row if none is selected, and asks GetPtypeParid for a
    /// parent id from that row's TypeId. It then lists that level from its first page.
    /// </summary>
    protected void CmdPreviousLayer_Click(object sender, EventArgs e)
    {
        if (PtypeList.Items.Count < 1) return;
        int i = PtypeList.SelectedIndex;
        i = i == -1 ? 0 : i;
        string typeid = PtypeList.Items[i]["TypeId"].ToString();
        Model.SearchPtype s = GetSearchPtype(this.ViewState["SearchPtype"]);
        s.Parid = BLL_ProductV3.GetPtypeParid(typeid);
        DataSet ds =null;
            if(App.softVertion != MobileClassLibrary.SoftVersion.Standard)
            
            ds = BLL_ProductV3.GetPtypeDataSet60(s);
            else
            ds = BLL_ProductV3.GetPtypeDataSet(s);
        object pages = ds.Tables[0].Rows[0][0];
        SetPageCount(pages);
        PtypeList.DataSource = MobileTable.GetDataTableNo(ds.Tables[1]);
        PtypeList.DataBind();
        this.ViewState["table"] = ds.Tables[1];
        this.ViewState["SearchPtype"] = s;

    }

    /// <summary>
    /// Drills into the selected or first row only when it has children. For a product row, the
    /// stored table is rebound and no query runs.
    /// </summary>
    protected void CmdNextLayer_Click(object sender, EventArgs e)
    {
        if (PtypeList.Items.Count < 1) return;
        int i = PtypeList.SelectedIndex;
        i = i == -1 ? 0 : i;
        string typeid = PtypeList.Items[i]["TypeId"].ToString();
        string son = PtypeList.Items[i]["sonnum"].ToString();

        DataTable table = (DataTable)this.ViewState["table"];
        if (son != "0")
        {
            Model.SearchPtype s = GetSearchPtype(this.ViewState["SearchPtype"]);
            s.Parid = typeid;
            DataSet ds =null;
                if(App.softVertion != MobileClassLibrary.SoftVersion.Standard)
                
                ds = BLL_ProductV3.GetPtypeDataSet60(s);
                else
                ds = BLL_ProductV3.GetPtypeDataSet(s);
            object pages = ds.Tables[0].Rows[0][0];
            SetPageCount(pages);
            PtypeList.DataSource = MobileTable.GetDataTableNo(ds.Tables[1]);
            PtypeList.DataBind();
            this.ViewState["table"] = ds.Tables[1];
            this.ViewState["SearchPtype"] = s;
        }
        else
        {
            PtypeList.DataSource = table;
            PtypeList.DataBind();
        }
    }

    /// <summary>
    /// Moves back only while the current page is above 1 and not beyond the total. Both values are
    /// parsed from the page labels.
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
    /// Moves forward only while the current page label is below the total page label.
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

    /*************** SelectedPtypeHandle event define *********************/

    public delegate void SelectedPtypeHandle(object sender, System.EventArgs e);
    public event SelectedPtypeHandle SelectedPtype_Click;

    /// <summary>
    /// The selection is copied into Ptype and into Session "ptype" only when someone subscribes to
    /// the event. The EventArgs must be the ObjectListSelectEventArgs raised by the list's item
    /// select.
    /// </summary>
    private void OnSelectedPtype_Click(object sender, System.EventArgs e)
    {
        if (SelectedPtype_Click != null)
        {
            ObjectListSelectEventArgs obj = (ObjectListSelectEventArgs)e;
            Ptype.BarCode = obj.ListItem["EntryCode"];
            Ptype.FullName = obj.ListItem["FullName"];
            Ptype.TypeID = obj.ListItem["TypeId"];
            Ptype.UserCode = obj.ListItem["UserCode"];
            MobileClassLibrary.PType mbPtype = new MobileClassLibrary.PType();
            mbPtype.TypeId = obj.ListItem["TypeId"];
            mbPtype.UserCode = obj.ListItem["UserCode"];
            mbPtype.FullName = obj.ListItem["FullName"];
            mbPtype.Unit1 = obj.ListItem["Unit1"];
            mbPtype.Unit2 = obj.ListItem["Unit2"];
            Session.Contents["ptype"] = mbPtype;
            SelectedPtype_Click(sender, e);
        }
    }
    #endregion
}
