/*
 * Collects company and account details for a new user registration and submits them through
 * ServiceHelper.NewRegister. Every load, postbacks included, refills the soft type, dog number, PC
 * number and end date from Validates.GetBaseInfo. GetUserInfo later reads these back from the
 * controls together with the typed fields. The same data is saved locally through BasicUser only
 * when the service reply starts with "true".
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using RegService;
using Model;
using ProductCommon;
using AppCodeCommon;

/*----Session Variables
 * CurUser：当前登录用户信息
 * 
 *-----ApplicationVariables
 * IsReg:true已经注册
 */
public partial class Register : System.Web.UI.MobileControls.MobilePage
{
    protected void Page_Load(object sender, EventArgs e)
    {
        BaseReg baseInfo = MobileClassLibrary.Validates.GetBaseInfo();
        SetPage(baseInfo);
    }

    protected void CommandConfirm_Click(object sender, EventArgs e)
    {
        if (!IsValidFields())
        {
            return;
        }
        string rtn = ServiceHelper.NewRegister(GetUserInfo());
        string[] rtns = rtn.Split('|');

        if ("true".Equals(rtns[0]))
        {
            MobileClassLibrary.Common.MessageBox("注册成功！");
            SaveUserInfo();//保存注册信息
        }
        else
        {
            MobileClassLibrary.Common.MessageBox(string.Format("{0}——注册失败！", rtns[1]));
        }

    }
    private void SaveUserInfo()
    {
        BasicUser basicUser = new BasicUser();
        // GetUserInfo is called again, so the saved record is built from the current control
        // values, not from the object sent to the service.
        basicUser.SaveUserInfo(GetUserInfo());
    }

    protected void CommandCancel_Click(object sender, EventArgs e)
    {
        MobileClassLibrary.Common.Redirect("./Main.aspx");
    }

    private void SetPage(BaseReg pageInfo)
    {
        softName.Text = App.LoginAccountTtype.ToString();
        dogNo.Text = pageInfo.DogNum;
        pcNum.Text = pageInfo.PcNum;
        endDate.Text = MobileClassLibrary.Validates.SendTestEnddate();
        // Input is capped at 20 characters here, and IsValidFields passes 6 to CheckFieldLength
        // for both fields.
        registerId.MaxLength = 20;
        registerPwd.MaxLength = 20;
    }

    private bool IsValidFields()
    {
        // Checks run in order, and the first one that throws supplies the single message shown, so
        // the user sees one problem at a time.
        try
        {
            PageChecker.CheckEmptyField(company, "单位名称");
            PageChecker.CheckEmptyField(area, "地区");
            PageChecker.CheckEmptyField(address, "地址");
            PageChecker.CheckEmptyField(tel, "电话");
            PageChecker.CheckEmptyField(contact, "联系人");
            PageChecker.CheckEmptyField(area, "地区");
            PageChecker.CheckIsValidEmail(email, "邮箱");
            PageChecker.CheckEmptyField(registerId, "注册账号");
            PageChecker.CheckFieldLength(registerId, "注册账号", 6);
            PageChecker.CheckEmptyField(registerPwd, "注册密码");
            PageChecker.CheckFieldLength(registerPwd, "注册密码", 6);
            PageChecker.CheckSameFields(registerPwd, RegisterPwd_2, "两次密码输入不一致，请重新输入！");
        }
        catch (Exception ex)
        {
            MobileClassLibrary.Common.MessageBox(ex.Message);
            return false;
        }
        return true;
    }
    private UserInfo GetUserInfo()
    {
        UserInfo rtn = new UserInfo();
        rtn.DogNo = dogNo.Text;
        rtn.CompanyName = company.Text;
        rtn.AreaName = area.Text;
        rtn.Address = address.Text;
        rtn.Tel = tel.Text;
        rtn.Linkman = contact.Text;
        rtn.Email = email.Text;
        rtn.UserName = registerId.Text;
        rtn.UserPwd = registerPwd.Text;
        rtn.PcNo = pcNum.Text;
        // endDate holds the text from Validates.SendTestEnddate. Convert.ToDateTime parses it with
        // the current culture and throws if it is not a date.
        rtn.EndDate = Convert.ToDateTime(endDate.Text);
        return rtn;
    }
}
