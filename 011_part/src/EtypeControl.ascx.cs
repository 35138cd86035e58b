/*
 * Browses a tree of employee-type records page by page and layer by layer, and reports the leaf
 * the user picks. EtypeShow runs the first query, choosing the V5 or V6 business call from the
 * control's softVertion property and from whether a search value is given. It binds the second
 * result table and sizes the pager from the count in the first. It stores that table and the
 * search criteria in ViewState. The paging, layer and selection handlers reload the criteria,
 * change the page or parent id, query again through App.softVertion and store the new state.
 * Picking a row with children drills into it, while picking a leaf fills Etype and raises
 * SelectedEtype_Click.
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
using BLL;

/// <summary>
/// 选择字典控件
/// </summary>
public partial class WebControls_WebUserControl : System.Web.UI.MobileControls.MobileUserControl
{

    /// <summary>
    /// 选中事件
    /// </summary>
    public delegate void SelectedEtypeHandle(object sender, EventArgs e);
    public event SelectedEtypeHandle SelectedEtype_Click;

    MobileClassLibrary.SoftVersion _softVertion;
    /// <summary>
    /// Holds the page count computed by SetPageCount. Paging handlers read the count back from
    /// lblPage rather than from this field.
    /// </summary>
    private decimal intPages = 1;

    private bool _ShowLayer = true;
    private Model.BaseEtype Etype = new Model.BaseEtype();

    protected void Page_Load(object sender, EventArgs e)
    {

    }


    /// <summary>
    /// 显示字典
    /// </summary>
    public bool ShowLayer
    {
        get
        {
            return _ShowLayer;
        }
        set
        {
            _ShowLayer = value;
        }
    }

    /// <summary>
    /// 加载字典列表
    /// </summary>
    public void EtypeShow(Model.SearchEtype SEtype)
    {
        DataSet dsEtype = new DataSet();

        string searchvalue = SEtype.SearchValue;

        // When GetUserIsPopedom is false for the operator, the query runs under a fixed operator
        // id instead.
        if (!BLL_ProductV3.GetUserIsPopedom(SEtype.OperatorID))
            SEtype.OperatorID = "00001";

           // ---V5 V6 进行的处理方式---
            if (softVertion == MobileClassLibrary.SoftVersion.V5)
            {
                if (searchvalue != "")
                {
                    dsEtype = BLL_ProductV3.GetSelectEtypeMore(SEtype);
                }
                else
                {
                    dsEtype = BLL_ProductV3.GetEtypeSet(SEtype);
                }
            }
            else
            {
                //V5  params: @name nvarchar(10) = '',@dbname nvarchar(50) = '',@parid varchar(30) = '0'
                //v6  params: @isdeleted int =0, @name nvarchar(100)='', @userID varchar(100), @dbname varchar(20), @parid varchar(100)='0'
                if (searchvalue != "")
                {
                    // V6 search matches on full name or user code. Without a search value, the
                    // mode and value are both cleared so the set query lists the current layer.
                    SEtype.SearchMode = "FullNameOrUserCode";
                    dsEtype = BLL_ProductV3.GetV6EtypeMore(SEtype);
                }
                else
                {
                    SEtype.SearchMode = "";
                    SEtype.SearchValue = "";
                    dsEtype = BLL_ProductV3.GetV6EtypeSet(SEtype);
                }
            }

            // Layer navigation is offered only when listing by layer; with a search value both
            // layer buttons are hidden.
            if (!string.IsNullOrEmpty(SEtype.SearchValue))
                CmdNextLayer.Visible = CmdPreviousLayer.Visible = false;
            else
                CmdNextLayer.Visible = CmdPreviousLayer.Visible = true;


            EList.DataSource = MobileTable.GetDataTableNo(dsEtype.Tables[1]);
            EList.DataBind();

            // Each query returns two tables: the first cell of table 0 is the total row count used
            // for paging, and table 1 holds the rows to show.
            object pages = dsEtype.Tables[0].Rows[0][0];
            SetPageCount(pages);

            ViewState["table"] = dsEtype.Tables[1];
            ViewState["SearchEtype"] = SEtype;
    }

    /// <summary>
    /// 返回选中的部门信息
    /// </summary>
    public Model.BaseEtype RetPtypeInfo
    {
        get
        {
            return Etype;
        }
    }

    public MobileClassLibrary.SoftVersion softVertion
    {
        get
        {
            return _softVertion;
        }
        set
        {
            _softVertion = value;
        }
    }

    #region 分页
    private void SetPageCount(object pages)
    {
        if (pages != null)
        {
            // Ceiling of count/14 built from decimal.Round. A count of 30 gives 2.14, which rounds
            // to 2, and the larger quotient raises it to 3. A count of 21 gives 1.5, which
            // banker's rounding takes to 2 and leaves there. Zero rows still yield one page, and
            // the current page resets to 1.
            decimal f1 = decimal.Parse(pages.ToString()) / 14;
            intPages = decimal.Round(decimal.Parse(pages.ToString()) / 14);
            if (f1 > intPages)
                intPages++;

            if (intPages == 0)
                intPages = 1;
            lblPage.Text = intPages.ToString();

            SetCPage(1);
        }
    }

    private void SetCPage(int cpage)
    {
        lblCPage.Text = cpage.ToString();
    }

    protected void CmdPreviousPage_Click(object sender, EventArgs e)//上一页
    {
        int j = int.Parse(lblCPage.Text);

        // Bounds come from the labels: previous stops at page 1 and next stops at lblPage. Only a
        // changed page triggers a new query.
        if (j <= 1)
        {
            return;
        }
        else
        {
            j = int.Parse(lblCPage.Text) - 1;
            SetCPage(j);
        }
        PageIndexChanged(j);
    }


    protected void CmdNextPage_Click(object sender, EventArgs e)//下一页
    {
        int j = 1;
        if (int.Parse(lblCPage.Text) < int.Parse(lblPage.Text))
        {
            j = int.Parse(lblCPage.Text) + 1;
            SetCPage(j);
        }
        else
        {
            return;
        }
        PageIndexChanged(j);
    }
    /// <summary>
    /// 整合查询条件
    /// </summary>
    /// <param name="cpage">当前页数</param>
    private void PageIndexChanged(int cpage)
    {
        // GetSearchEtype clears intPageNo on the stored criteria, so the page number must be set
        // after it.
        Model.SearchEtype SEtype = GetSearchEtype(ViewState["SearchEtype"]);
        SEtype.intPageNo = cpage.ToString(); //修改为页码查询
        // Paging uses the same query as the listing for the soft version and search value, with
        // the page number set.
        DataSet ds;
        if (App.softVertion == MobileClassLibrary.SoftVersion.V5)
            ds = !string.IsNullOrEmpty(SEtype.SearchValue) ? BLL_ProductV3.GetSelectEtypeMore(SEtype) : BLL_ProductV3.GetEtypeSet(SEtype);
        else
            ds = !string.IsNullOrEmpty(SEtype.SearchValue) ? BLL_ProductV3.GetV6EtypeMore(SEtype) : BLL_ProductV3.GetV6EtypeSet(SEtype);
        EList.DataSource = MobileTable.GetDataTableNo(ds.Tables[1]);
        EList.DataBind();

        ViewState["table"] = ds.Tables[1];
        ViewState["SearchEtype"] = SEtype;

    }
    #endregion

    #region
    protected void CmdPreviousLayer_Click(object sender, EventArgs e)//上一层
    {
        if (EList.Items.Count < 1)
            return;

        // With no selection, the first row is used as the reference item.
        int j = EList.SelectedIndex;
        j = j == -1 ? 0 : j;

        DataSet ds = new DataSet();
        object pages = 0;
        //Bug53651 查下一层或者上一层时，将查询关键字置为空
        string sid = EList.Items[j]["TypeId"].ToString();
        Model.SearchEtype SEtype = GetSearchEtype(ViewState["SearchEtype"]);
        // The parent id is looked up from the reference item's TypeId and becomes the layer to
        // list. An empty id stops here without changing the list.
        SEtype.Parid = BLL_ProductV3.GetEtypeParid(sid);
        if (SEtype.Parid == "")
            return;

        if (App.softVertion == MobileClassLibrary.SoftVersion.V5)
        {
            ds = BLL_ProductV3.GetEtypeSet(SEtype);
            pages = ds.Tables[0].Rows[0][0];
        }
        else if (App.softVertion == MobileClassLibrary.SoftVersion.V6)
        {
            // Only the V6 branch clears the search value before listing the layer.
            SEtype.SearchValue = "";
            ds = BLL_ProductV3.GetV6EtypeSet(SEtype);
            pages = ds.Tables[0].Rows[0][0];
        }

        SetPageCount(pages);

        EList.DataSource = MobileTable.GetDataTableNo(ds.Tables[1]);
        EList.DataBind();
        ViewState["table"] = ds.Tables[1];
        ViewState["SearchEtype"] = SEtype;
    }

    protected void CmdNextLayer_Click(object sender, EventArgs e)//下一层
    {
        if (EList.Items.Count < 1)
            return;

        int j = EList.SelectedIndex;
        j = j == -1 ? 0 : j;

        DataTable dttemp = (DataTable)ViewState["table"];

        string Sid = EList.Items[j]["TypeId"].ToString();
        string Sonnum = EList.Items[j]["sonnum"].ToString();
        object pages = 0;
        DataSet ds = new DataSet();

        // A sonnum of "0" marks a row with no children. In that case the stored table is simply
        // rebound and the criteria stay unchanged.
        if (Sonnum != "0")
        {
            Model.SearchEtype SEtype = GetSearchEtype(ViewState["SearchEtype"]);
            SEtype.Parid = Sid;

            if (App.softVertion == MobileClassLibrary.SoftVersion.V6)
            {
                ds = BLL_ProductV3.GetV6EtypeSet(SEtype);
                pages = ds.Tables[0].Rows[0][0];
            }
            else if (App.softVertion == MobileClassLibrary.SoftVersion.V5)
            {
                ds = BLL_ProductV3.GetEtypeSet(SEtype);
                pages = ds.Tables[0].Rows[0][0];
            }
            
            SetPageCount(pages);
            EList.DataSource = MobileTable.GetDataTableNo(ds.Tables[1]);
            EList.DataBind();

            ViewState["table"] = ds.Tables[1];
            ViewState["SearchEtype"] = SEtype;
        }
        else
        {
            EList.DataSource = dttemp;
            EList.DataBind();
        }
    }

    #region 选中事件
    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e)
    {

        DataTable dttemp = (DataTable)ViewState["table"];
        object pages = 0;
        // Rows with children are opened as the new layer instead of being selected; only a leaf
        // reaches OnSelectedEtype_Click.
        if (e.ListItem["sonnum"].ToString() != "0")
        {
            int index = EList.SelectedIndex;
            if (index < 0)
                return;

            string Sid = EList.Items[index]["TypeId"].ToString();

            DataTable dt = new DataTable();
            Model.SearchEtype SEtype = GetSearchEtype(ViewState["SearchEtype"]);
            SEtype.Parid = Sid;

            if (App.softVertion == MobileClassLibrary.SoftVersion.V6)
            {
                // The V6 drill-down builds fresh criteria for the Employee dictionary, excluding
                // deleted rows, and uses the returned row count as the page total. The stored
                // criteria still receive the new Parid.
                Model.SearchEtype S = new Model.SearchEtype();
                SelE bsls = new SelE();
                S.OperatorID = SEtype.OperatorID;
                S.DbName = "Employee";
                S.ifDeleted = 0;
                S.Parid = Sid;
                dt = MobileTable.GetDataTableNo(bsls.GetV6Etype(S));
                pages = dt.Rows.Count;
            }
            else if (App.softVertion == MobileClassLibrary.SoftVersion.V5)
            {
                
                DataSet ds = BLL_ProductV3.GetEtypeSet(SEtype);
                dt = MobileTable.GetDataTableNo(ds.Tables[1]);
                pages = ds.Tables[0].Rows[0][0];
            }

            EList.DataSource = dt;
            EList.DataBind();
            SetPageCount(pages);

            ViewState["table"] = dt;
            ViewState["SearchEtype"] = SEtype;
        }
        else
        {
            this.OnSelectedEtype_Click(sender, e);
            EList.DataSource = MobileTable.GetDataTableNo(dttemp);
            EList.DataBind();
        }

    }

    private Model.SearchEtype GetSearchEtype(object obj)
    {
        // Returns the object held in ViewState itself, so clearing intPageNo also changes the
        // stored criteria. Anything other than a SearchEtype gives null.
        if (obj is Model.SearchEtype)
        {
            Model.SearchEtype s = (Model.SearchEtype)obj;
            s.intPageNo = string.Empty;
            return s;
        }
        return null;
    }

    private void OnSelectedEtype_Click(object sender, EventArgs e)
    {
        ObjectListSelectEventArgs arg = (ObjectListSelectEventArgs)e;

        // Etype is filled before the event is raised so handlers can read RetPtypeInfo.
        Etype.FullName = arg.ListItem["FullName"];
        Etype.TypeID = arg.ListItem["TypeId"];
        Etype.UserCode = arg.ListItem["UserCode"];

        SelectedEtype_Click(sender, e);//引发用户控件中选中项时自动执行主页面的类似event那样的方法

    }

    #endregion



    #endregion

}
