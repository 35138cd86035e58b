/*
 * Extends MobilePage so that, on load, it finds the forms with ids FormList and FormBtype and adds
 * navigation buttons to whichever exist. FormBtype is paginated, with 20 items per page in its
 * BtypeList, and gets a 返回 button. That button switches ActiveForm back to the first existing form
 * among FormBody, FormHead, FormStockStatus and FormBillConfig, in that order. FormList gets a 退出
 * button that redirects to ../Main.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using System.Web.UI.WebControls;
using MobileClassLibrary;
/// <summary>
///Page 的摘要说明
/// </summary>
public class V3Page : MobilePage
{
    public V3Page()
    {
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // FindControl returns null when the derived page has no control with that id, and each
        // case below is skipped then; a control with that id but another type makes the cast
        // throw.
        Form form = (Form)FindControl("FormList");
        Form formBtype = (Form)FindControl("FormBtype");
        if (formBtype != null)
        {
            formBtype.Paginate = true;
            ObjectList objectList = (ObjectList)FindControl("BtypeList");
            if (objectList != null)
            {
                objectList.ItemsPerPage = 20;
            }
        }
      
        if (form != null)
        {
            // The handlers are attached each time OnLoad runs, and the buttons are added later,
            // when each form raises its own Load event.
            form.Load += new EventHandler(FormPtype_Load);
        }
       
        if (formBtype != null)
        {
            formBtype.Load += new EventHandler(FormBtype_Load);
        }      
    }

    private void FormBtype_Load(object sender, EventArgs e)
    {
        Form form = (Form)sender;
        Button btn = new Button();
        btn.Text = "返回";
        btn.Click += new EventHandler(EbtnCancel_Click);
        form.Controls.Add(btn);
    }

    private void EbtnCancel_Click(object sender, EventArgs e)
    {

        Form formHead = (Form)FindControl("FormHead");
        Form formStockStatus = (Form)FindControl("FormStockStatus");
        Form formBillConfig = (Form)FindControl("FormBillConfig");
        Form formBody = (Form)FindControl("FormBody");
        // The checks are ordered, so FormBody wins when several forms exist; if none exist, the
        // click does nothing.
        if (formBody != null)
        {
            ActiveForm = formBody;
            return;
        }
        if (formHead != null)
        {
            ActiveForm = formHead;
            return;
        }
        if (formStockStatus != null)
        {
            ActiveForm = formStockStatus;
            return;
        }
        if (formBillConfig != null)
        {
            ActiveForm = formBillConfig;
        }
    }

    private void FormPtype_Load(object sender, EventArgs e)
    {
        Form form = (Form)sender;
        Button btn = new Button();
        btn.Text = "退出";
        btn.Click += new EventHandler(btnCancel_Click);
        form.Controls.Add(btn);
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        Form form = (Form)FindControl("FormList");
        // Redirects only when the page still has a FormList control.
        if (form != null)
        {
            Common.Redirect("../Main.aspx");
        }
    }
}
