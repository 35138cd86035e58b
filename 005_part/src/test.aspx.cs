/*
 * Test page for the product picker control. The search command queries by code or by name and
 * switches to Form2, where the control shows its results. Picking a product fills the name and
 * barcode boxes and returns to Form1. Command2 switches to Form3.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using ProductCommon;

public partial class Test : System.Web.UI.MobileControls.MobilePage
{
    /// <summary>
    /// Event handlers added in code are not kept between requests, so the handler has to be
    /// re-added on every load, postbacks included, before the control raises its event.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // 每次加载都挂上商品选中事件
        this.PtypeControl1.SelectedPtype_Click += new WebUserControl2.SelectedPtypeHandle(PtypeControl1_SelectedPtype_Click);
    }
    #region 商品
    private void PtypeControl1_SelectedPtype_Click(object sender, System.EventArgs e)
    {
        txtPtypeName.Text = this.PtypeControl1.RetPtypeInfo.FullName;
        txtPtypeCode.Text = this.PtypeControl1.RetPtypeInfo.BarCode;
        this.ActiveForm = this.Form1;
    }
    #endregion
    #region 往来单位
    protected void Command1_Click(object sender, EventArgs e)
    {
        // 填了编号按编号（条码）查商品，填了名称按名称查
        bool byCode = txtPtypeCode.Text.Trim() != "";
        // A non-empty code wins. With code "6901" and any name, SearchMode becomes "UserCode", and
        // with only a name filled in it is "fullname".
        string value = byCode ? txtPtypeCode.Text.Trim() : txtPtypeName.Text.Trim();
        if (value != "")
        {
            Model.SearchPtype search = new Model.SearchPtype("11", "", "ptype", "", DateTime.Now.ToString("yyyy-MM-dd"), "", "",
                value, App.LoginUser.TypeId);
            search.SearchMode = byCode ? "UserCode" : "fullname";
            this.PtypeControl1.ExecuteSearch(search);
        }
        // Form2 is shown even when both boxes are empty and no search ran.
        this.ActiveForm = this.Form2;
    }
    protected void Command2_Click(object sender, EventArgs e)
    {
        this.ActiveForm = this.Form3;
    }
    #endregion
}
