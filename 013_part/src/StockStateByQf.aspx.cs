/*
 * Mobile page that looks up stock levels for one warehouse and, from there, batch and in/out
 * detail for a product. OnLoad sends users without a CurUser session entry to the login page. On
 * first load it fills the default warehouse and a seven-day date range. The chosen warehouse id is
 * carried between postbacks in LabelKtypeId: SelBase_Click or BaseSelEd set it, and
 * CommandQurey_Click, StockStatusList_ItemSelect and GetStock read it. Selecting a stock row opens
 * its batches on FormPC, and picking a batch copies product id, barcode and name back to the query
 * form, which Command4_Click uses to list detail rows for the date range.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.MobileControls;
using MobileClassLibrary;
using Model;
using BLL;

public partial class MobileWeb_Stock_StockStateByQf  : GoodsBill 
{
    /// <summary>
    /// Result of the last warehouse search; only SelBase_Click assigns it, and it is not kept
    /// across postbacks.
    /// </summary>
    protected DataTable dt;

    protected override void OnLoad(EventArgs e)
    {
        // An empty session and a missing CurUser entry both count as not logged in.
        if (Session.Count == 0 || Session.Contents["CurUser"] == null)
        {
            Common.ShowAndRedirect("你尚未登陆或登陆会话超时，请重新登陆！", "../Default.aspx");
        }
        // Defaults are set only on the first request, so later postbacks keep what the user typed
        // or picked.
        if (!IsPostBack)
        {
            IniForm((User)Session.Contents["CurUser"]);//初始化表单

            // The begin date is seven days before today and the end date is today, both as short
            // date text in the server's current culture; GetStock passes these strings on as they
            // are.
            txtBeginDate.Text = System.DateTime.Now.AddDays(-7).ToShortDateString();
            txtEndDate.Text = System.DateTime.Now.ToShortDateString();
        }
        base.OnLoad(e);        
    }
    //查询查询条件中的库存信息
    protected void SelBase_Click(object sender, EventArgs e)
    {
        String strFindStr = TBStock.Text.Trim();
        // Matching warehouses are bound to StockList so that FormStock can list them when more
        // than one matches.
        dt = BLLByQF.GetStock(strFindStr);
        StockList.DataSource = dt;
        StockList.DataBind();
        
        if (dt.Rows.Count == 0)
        {
            Common.MessageBox("无记录！");
            return;
        }

        //如果检索到的指针数只有一个,就直接赋值
        else if (dt.Rows.Count == 1)
        {
            // A single match is taken directly: its full name goes into the box and its type id
            // into LabelKtypeId, and the list is not shown.
            TBStock.Text = dt.Rows[0]["FullName"].ToString();
            LabelKtypeId.Text = BaseConvert.GetBase(dt.Rows[0], BaseType.StockInfo).TypeId;
            return;
        }
        else
        {
            // With several matches FormStock is shown, and choosing a row there runs BaseSelEd.
            ActiveForm = FormStock;
        }
    }
    //查询条件中的仓库的选择赋值与激活表单
    protected void BaseSelEd(object sender, ObjectListSelectEventArgs e)
    {
        // The selected item's fourth field becomes the warehouse name and its second field becomes
        // the id kept in LabelKtypeId.
        TBStock.Text = e.ListItem[3];
        LabelKtypeId.Text = e.ListItem[1];
        ActiveForm = FormStockStatus;
    }

    //查询条件中的商品设定
    protected void CommandQurey_Click(object sender, EventArgs e)
    {
      String ktypeId=LabelKtypeId.Text.ToString();
        // An empty LabelKtypeId means no warehouse has been chosen yet, so the query stops here.
        if (ktypeId=="")
        {
            Common.MessageBox("请选择仓库！");
            return;
        }
        else
        {
            String ptypeName = TBPtype.Text;           
            String barCode = TBCode.Text;
            // At least one of product name or barcode is required, to keep the result small.
            if (ptypeName=="" && barCode=="")
            {
                Common.MessageBox("请输入商品编码或名称，否则数据过大影响你的查询！");
                return;
            }
          

            // Stock is queried for the barcode and name within the selected warehouse; a null
            // result is handled like an empty one.
            DataTable dtTemp = BLLByQF.Gp_qrStockAll(barCode, ptypeName, LabelKtypeId.Text);
            if (dtTemp == null || dtTemp.Rows.Count == 0)
            {
                Common.MessageBox("库存中无此数据！");
                // The list is cleared so that old rows do not stay on screen under the no-data
                // message.
                StockStatusLineByQf.Items.Clear();
                return;
            }
            else
            {
                DataFormat.LiteDt(dtTemp);
                StockStatusLineByQf.DataSource = dtTemp;
                StockStatusLineByQf.DataBind();
                // The table is kept in ViewState so that Back_Form can rebind the list without
                // querying again.
                ViewState["dt"] = dtTemp;
            }
        }
    }

    //初始化仓库
    protected void IniForm(User user)
    {
        String szErrorMessage = "";
        // Only a non-empty default warehouse is applied; otherwise the box and id stay empty until
        // the user selects one.
        if (user.DefaultStock != "")
        {
            TBStock.Text = user.DefaultStock;
            //转换得到仓库信息。
            
            LabelKtypeId.Text = BaseConvert.GetBaseByName(TBStock.Text, BaseType.StockInfo,App.GetConStr(),ref szErrorMessage).TypeId;
        }

    }

    protected void Command1_Click(object sender, EventArgs e)
    {
        Common.Redirect("../Main.aspx");
    }
    protected void Back_Form(object sender, EventArgs e)
    {
        // The list is rebound only when a query result was stored; either way the status form
        // becomes active.
        if (ViewState["dt"] != null)
        {
            DataTable dtTemp = (DataTable)ViewState["dt"];
            DataFormat.LiteDt(dtTemp);
            StockStatusLineByQf.DataSource = dtTemp;
            StockStatusLineByQf.DataBind();
        }
        ActiveForm = FormStockStatus;
    }

    //点击表格，查询批次
    protected void StockStatusList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // A batch lookup needs both the row's typeid and a selected warehouse; without a warehouse
        // id the click does nothing.
        if (LabelKtypeId.Text != "")
        {
            String typeId = e.ListItem["typeid"].ToString();
            String ktypeId = LabelKtypeId.Text;
            DataTable dtTemp = BLLByQF.GetBatchOrder(typeId, ktypeId);
            PtypeListsPC.DataSource = DataFormat.LiteDtcz(dtTemp);
            PtypeListsPC.DataBind();
            ActiveForm = FormPC;
        }
    }

    //查询批次点击表格后，查询商品
    protected void PtypeList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // The product id goes into txtPtypeID, which GetStock uses as its product filter.
        txtPtypeID.Text = e.ListItem["typeid"].ToString();
        TBCode.Text = e.ListItem["barcode"].ToString();
        TBPtype.Text = e.ListItem["fullname"].ToString();
        ActiveForm = FormStockStatus;
    }


    /// <summary>
    ///  按商品查询库存情况
    /// </summary>
    private void GetStock()
    {
        String d1 = txtBeginDate.Text.Trim();
        String d2 = txtEndDate.Text.Trim();


        String PtypeID = txtPtypeID.Text;//商品ID
        // With no warehouse chosen, the id becomes "00000". Because it is written into the label,
        // later handlers see that value too.
        if (string.IsNullOrEmpty(LabelKtypeId.Text))
        {
            LabelKtypeId.Text = "00000";
        }
        String stockID = LabelKtypeId.Text;//仓库编号

        DataTable dtable = BLLByQF.GetQueryMx(d1, d2, PtypeID, stockID);

        if (dtable.Rows.Count > 0)
        {
            // The list's column set is switched to the detail columns before this table is bound.
            StockStatusLineByQf.TableFields = "No;usercode;Ptype;InQty;outQty;ystotal;ysmoney";
            StockStatusLineByQf.DataSource = dtable;
            StockStatusLineByQf.DataBind();
        }
        else
            Common.MessageBox("无库存信息！");

    }

    protected void Calendar1_SelectionChanged(object sender, EventArgs e)
    {
        // Each calendar writes its date as short text and returns to the query form;
        // CmdBDate_Click and CmdEDate_Click open them.
        txtBeginDate.Text = Calendar1.SelectedDate.ToShortDateString();
        this.ActiveForm = FormStockStatus;
    }

    protected void Calendar2_SelectionChanged(object sender, EventArgs e)
    {
        txtEndDate.Text = Calendar2.SelectedDate.ToShortDateString();
        this.ActiveForm = FormStockStatus;
    }

    protected void CmdEDate_Click(object sender, EventArgs e)
    {
        ActiveForm = FormE;
    }
    protected void CmdBDate_Click(object sender, EventArgs e)
    {
        this.ActiveForm = FormB;
    }

    protected void Command4_Click(object sender, EventArgs e)
    {

        GetStock();
    }
}
