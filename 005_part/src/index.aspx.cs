/*
 * This is the login page. On the first load it shows a setup notice if UserConfig is empty, a
 * placeholder item if no account sets exist, or otherwise binds the account-set list and prefills
 * the user name from a cookie. Logging in points App and DbHelperSQL at the chosen account set's
 * database and checks the credentials. It then enforces the operator limit for non-administrators,
 * stores the user in Session and App, and saves the name cookie. Any trial-period message is shown
 * before the redirect to Main.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.UI.MobileControls;
using Model;
using BLL;
using ProductCommon;
using DBUtility;

public partial class Default : System.Web.UI.MobileControls.MobilePage
{
    /// <summary>
    /// Placeholder list item, which CommandLogin_Click treats like an empty selection.
    /// </summary>
    private const string EMPTYACCOUNT = "请创建账套";

    #region 事件
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            lblCaption.Text = ProductVersion.Caption;

            ZTList.Items.Clear();
            if (UserConfig.IsUserConfigEmpty)
            {
                MobileClassLibrary.Common.MessageBox("请先在手机版服务端配置后才能正常使用!");
                // An empty item keeps the list from being empty, and the early return skips
                // loading the account sets.
                ZTList.Items.Add("");
                return;
            }
            App.LoginAccountTtype = Product.SoftType;

            if (MobileClassLibrary.Common.IsTableNullOrEmpty(MobileClassLibrary.ZT.MobileAccountList))
            {
                ZTList.Items.Add(EMPTYACCOUNT);
                return;
            }

            ZTList.DataSource = MobileClassLibrary.ZT.MobileAccountList;
            ZTList.DataBind();
            TBPwd1.Text = string.Empty;

            GetCookiesName();
        }
    }

    /// <summary>
    /// 获得Cookies保存的名称（姓名）
    /// </summary>
    private void GetCookiesName()
    {
        string s = Product.SoftTypeToString;
        TBUser.Text = string.Empty;

        if (Request.Cookies[s] != null)
        {
            HttpCookie cookie = Request.Cookies[s];
            // The cookie value is HTML-encoded and then passed to Encrypt.Decode, the counterpart
            // of the Encode used in SaveCookies.
            TBUser.Text = Encrypt.Decode(Server.HtmlEncode(cookie.Value));
        }
    }
    /// <summary>
    /// 保存名称到Cookies
    /// </summary>
    private void SaveCookies()
    {
        HttpCookie myCookie;
        // The first item of isUserName is the remember choice. When it is off, an encoded empty
        // name is written, which replaces any stored name for a year instead of deleting the
        // cookie.
        if (isUserName.Items[0].Selected)
        {
            myCookie = new HttpCookie(Product.SoftTypeToString);
            myCookie.Value = Encrypt.Encode(TBUser.Text);
            myCookie.Expires = DateTime.Now.AddYears(1);
            Response.Cookies.Add(myCookie);
        }
        else
        {
            myCookie = new HttpCookie(Product.SoftTypeToString);
            myCookie.Value = Encrypt.Encode("");
            myCookie.Expires = DateTime.Now.AddYears(1);
            Response.Cookies.Add(myCookie);
        }

    }

    #endregion

    /// <summary>
    /// Returns false, after showing the message, when the server's UseCount is less than the local
    /// App.UserCount. For example, server 5 and local 6 give isTrue true, while 6 and 6 pass. If
    /// neither IsNewUser nor IsOldUser holds, no comparison is made and it returns true.
    /// </summary>
    public bool CheckUserCount
    {
        get
        {
            try
            {
                if (ServiceHelper.IsNewUser || ServiceHelper.IsOldUser)
                {
                    int serverCount = ServiceHelper.ServerUserInfo.UseCount;
                    int localCount = App.UserCount;

                    bool isTrue = serverCount < localCount;

                    AppCodeCommon.PageChecker.ThrowException(isTrue, "对不起！操作员数量超过上限！请用管理员登陆删除多余操作员！");
                }
                return true;
            }
            catch (Exception ex)
            {
                MobileClassLibrary.Common.MessageBox(ex.Message);
                return false;
            }
        }
    }
    protected void CommandLogin_Click(object sender, EventArgs e)
    {
        // Cleared at the start, so the check after GetValidateMsg only reacts to a value set
        // during this attempt.
        Session["UserState"] = null;
        //登录首先要获得数据库地址
        string ss = ZTList.Selection.Value.Trim();
        if (string.IsNullOrEmpty(ss) || ss == EMPTYACCOUNT)
        {
            MobileClassLibrary.Common.MessageBox("请先创建一个账套!");
            return;
        }
        // Sets the database target for App and DbHelperSQL before the credential check below.
        SetAccountDBName(ZTList.Selection.Value.ToString());

        //验证用户名是否正确
        Model.User curUser = BLL.BLL_Login.GetLoginUser(TBUser.Text, TBPwd1.Text);
        if (curUser != null)
        {
            SetAppSoftVer(ZTList.Selection.Value);
            // Administrators short-circuit the &&, so CheckUserCount and its service lookup run
            // only for other operators.
            if (!App.CheckAdmin(curUser.TypeId, App.LoginAccountTtype) && !CheckUserCount)//检查不是管理员并且操作员数量不超过上限
            {
                return;
            }

            ConfigCommon.SetConfig(curUser);//保存操作员配置文件

            this.Session.Contents.Add("CurUser", curUser);
            App.LoginUser = curUser;

            SaveCookies();

            //验证试用期
            MobileClassLibrary.ZT.orderDate = Product.FirstOrderDate;//加载订货日期(全局变量)
            string errinfo = "";
            errinfo = MobileClassLibrary.Validates.GetValidateMsg();
            // A non-empty message is shown, but login still goes on to Main.aspx unless UserState
            // was set.
            if (errinfo != "")
            {
                MobileClassLibrary.Common.MessageBox(errinfo);
                if (Session["UserState"] != null)//密码修改过
                {
                    MobileClassLibrary.Common.Redirect("Default.aspx");
                    return;
                }
            }


            //登录
            MobileClassLibrary.Common.Redirect("Main.aspx");
        }
        else
        {
            MobileClassLibrary.Common.MessageBox("用户名或密码错误，请重新输入!");
        }
    }
    /// <summary>
    /// 数据库名称
    /// </summary>
    /// <param name="AccountDBName"></param> 
    private void SetAccountDBName(string AccountDBName)
    {
        App.GetConStr(AccountDBName);//服务器使用

        App.SetLoginAccountDBName(AccountDBName);//保存到APPlication
        DBUtility.DbHelperSQL.SetProductDBName(AccountDBName);
    }
    private void SetAppSoftVer(string dbname)
    {
        string softVer = MobileClassLibrary.ZT.getVersion(dbname);
        // The version string read for the account database is mapped by Product.Version and kept
        // in App.softVertion.
        App.softVertion = Product.Version(softVer);
    }

    protected void CommandOut_Click(object sender, EventArgs e)
    {
        //关闭登录页面
        Response.Write("<script>window.close()</script>");
    }

    protected void CommandRecharge_Click(object sender, EventArgs e)
    {
        MobileClassLibrary.Common.Redirect("Recharge.aspx");
    }
}
