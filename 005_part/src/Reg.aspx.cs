/*
 * Registers or unregisters this installation with the remote RegService. The application-wide
 * IsReg flag decides which of the two commands is shown on the first load, and each successful
 * command flips that flag. Registration sends the card number, certificate password, the machine's
 * hardware id and a dog number, then saves the returned details to db/Message.xml. Unregistration
 * also calls BasicUser.UnRegist.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;

public partial class Reg : System.Web.UI.MobileControls.MobilePage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Skipped on postbacks and when the query string carries isreg=true. A missing isreg or
        // IsReg value converts to false, so an application that has never set the flag shows the
        // registration command.
        if (!this.IsPostBack && !Convert.ToBoolean(Request.QueryString["isreg"]))
        {
            if (Convert.ToBoolean(Application["IsReg"]) == false)
            {
                Label1.Text = "软件注册";
                CommandReReg.Visible = false;
            }
            else
            {
                Label1.Text = "软件反注册";
                CommandReg.Visible = false;
            }
        }
    }
    protected void CommandReg_Click(object sender, EventArgs e)
    {
        RegService.Service webReg = new RegService.Service();
        string msg = "";
        RegService.DogInfo di = new RegService.DogInfo();
        RegService.RegInfo ri = new RegService.RegInfo();
        ri.CardNo = TBCardNum.Text.Trim();
        ri.CertPassword = TBPwd.Text.Trim();
        ri.HardWarekey = new MobileClassLibrary.HardIdHelper().GetHardId();

        // msg is passed by ref and receives any message from the dog-number lookup.
        ri.DogNo = MobileClassLibrary.Reg.GetDogNum(App.LoginAccountTtype, App.GetConStr(), ref msg);

        try
        {
            // Register fills di and may update ri through ref, so the values stored below,
            // including the user count, come from these objects after the call.
            if (webReg.Register(ref ri, ref di))
            {
                Hashtable ht = new Hashtable();
                ht.Add("cardnum", ri.CardNo);
                ht.Add("usercount", di.Usercount);
                ht.Add("dognum", ri.DogNo);
                ht.Add("cardpwd", ri.CertPassword);
                ht.Add("hardwarekey", ri.HardWarekey);
                MobileClassLibrary.ZT.WriteSoftWareInfo(Request.MapPath("db/Message.xml"), ht, 1);
                MobileClassLibrary.Common.ShowAndRedirect("软件注册成功！", "main.aspx");

                // Setting IsReg makes later first loads show the unregister command instead.
                Application.Contents["IsReg"] = true;
            }
            else
            {
                string str = System.String.Format("软件注册失败{0}", ri.Error);
                MobileClassLibrary.Common.MessageBox(str);
            }
        }
        catch (Exception ex)
        {
            MobileClassLibrary.Common.MessageBox("注册失败！");
        }
    }
    protected void CommandReReg_Click(object sender, EventArgs e)
    {
        RegService.Service webReg = new RegService.Service();
        RegService.RegInfo ri = new RegService.RegInfo();

        ri.CardNo = TBCardNum.Text.Trim();
        ri.CertPassword = TBPwd.Text.Trim();
        ri.HardWarekey = new MobileClassLibrary.HardIdHelper().GetHardId();
        ri.DogNo = "test";

        try
        {
            if (webReg.Unregister(ref ri))
            {
                ProductCommon.BasicUser bu = new ProductCommon.BasicUser();
                bu.UnRegist();
                MobileClassLibrary.Common.ShowAndRedirect("软件反注册注册成功！", "main.aspx");

                // Resetting IsReg brings the registration command back on later first loads.
                Application.Contents["IsReg"] = false;
            }
            else
            {
                string str = System.String.Format("软件反注册失败！请联系供应商！{0}", ri.Error);
                MobileClassLibrary.Common.MessageBox(str);
            }
        }
        catch (Exception ex)
        {
            MobileClassLibrary.Common.MessageBox(ex.Message);
        }
    }
    protected void CommandCancel_Click(object sender, EventArgs e)
    {
        MobileClassLibrary.Common.Redirect("Main.aspx");
    }
}
