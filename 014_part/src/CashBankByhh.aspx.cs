/*
 * On the first load, fetches rows from BLLByHH2005.GetAllAtpeInfo, binds them to MoneyList and
 * keeps them in ViewState. Postbacks reuse the stored table without fetching again.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Profile;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.MobileControls;
using System.Data.SqlClient;

public partial class MobileWeb_Bank_CashBankByhh : HHPage
{
    protected override void OnLoad(EventArgs e)
    {
        if (!IsPostBack)
        {
            DataTable dt = BLLByHH2005.GetAllAtpeInfo();
            MoneyList.DataSource = dt;
            MoneyList.DataBind();
            ViewState["dt"] = dt; //保存到视图，下次查询父项时用到  
        }
        // base.OnLoad raises Load after the list has been bound.
        base.OnLoad(e);
    }




    protected void BankList_ItemSelect(object sender, ObjectListSelectEventArgs e)
    {
        // Selecting an item binds the stored table again, so the same first-load rows are shown.
        MoneyList.DataSource = (DataTable)ViewState["dt"];
        MoneyList.DataBind();
    }
    protected void Command1_Click(object sender, EventArgs e)
    {
        ActiveForm = FormList;
    }
    protected void Command2_Click(object sender, EventArgs e)
    {
        MobileClassLibrary.Common.Redirect("../Main.aspx");
    }
}
