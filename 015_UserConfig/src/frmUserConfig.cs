/*
 * Lets the user enter an account and password, checks them against a web service, binds or unbinds
 * the account to this machine's ConfigurationHelper.PcNo, and copies the returned user record into
 * the local XML config. The btnUnLock button switches its Click handler between btnUnLock_Click
 * (unbind) and btnLock_Click (bind), driven by Frozen == 1 meaning bound. Saving stores the
 * credentials and then runs UpdateUserInfo and BindUserInfo in that order.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Web.Services.Protocols;
using UserConfig.UserService;

namespace UserConfig
{
    public partial class frmUserConfig : FormBase
    {
        public frmUserConfig()
        {
            InitializeComponent();
        }

        private void frmMain_Load(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Runs on every CustomShow, so both handlers are removed first to keep repeated shows from
        /// stacking them; removing a handler that is not attached does nothing. The service is
        /// queried only when the trimmed user name and the password are both non-empty.
        /// </summary>
        public override void LoadData()
        {
            btnUnLock.Click -= this.btnUnLock_Click;
            btnUnLock.Click -= this.btnLock_Click;
            txtUserName.Text = ConfigurationHelper.UserName;
            txtPassword.Text = ConfigurationHelper.Password;
            if (!string.IsNullOrEmpty(txtUserName.Text.Trim()) && !string.IsNullOrEmpty(txtPassword.Text))
            {
                EncodUserInfo userinfo = FormHelper.service.GetEncodeUserInfo(txtUserName.Text.Trim(), txtPassword.Text);
                if (userinfo!=null)
                {
                     // Frozen == 1 means the account is bound: the button offers unbinding; any
                     // other value offers binding.
                     if (userinfo.Frozen == 1)
                    {
                        btnUnLock.Text = "解绑";
                        lblInfo.Text = "已绑定";
                        btnUnLock.Click += btnUnLock_Click;
                    }
                    else
                    {
                        btnUnLock.Text = "绑定";
                        lblInfo.Text = "未绑定";
                        btnUnLock.Click += btnLock_Click;
                    }
                    btnUpdateUserInfo.Enabled = true;
                    btnUnLock.Enabled = true;
                }
                else
                {
                    lblInfo.Text = "未能获取到对应用户信息，请检查后重试！";
                }
            }
        }
        /// <summary>
        /// Checks run in order: empty user name, empty password, then both length checks with limit
        /// 6. The first failing check ends the handler.
        /// </summary>
        private void btnSaveUserInfo_Click(object sender, EventArgs e)
        {
            if (!FormHelper.CheckEmptyField(txtUserName, "用户名")) return;
            if (!FormHelper.CheckEmptyField(txtPassword, "密码")) return;

            if (!FormHelper.CheckFieldLength(txtUserName, "用户名", 6)) return;
            if (!FormHelper.CheckFieldLength(txtPassword, "密码", 6)) return;
            EncodUserInfo userinfo = FormHelper.service.GetEncodeUserInfo(txtUserName.Text.Trim(), txtPassword.Text);
            // A null record means the service rejected the credentials, and nothing is stored.
            if (userinfo == null)
            {
                FormHelper.ShowErrorMsg("账号或密码错误,请修改后重试！");
                return;
            }
            else
            {
                btnUnLock.Click -= this.btnUnLock_Click;
                btnUnLock.Click -= this.btnLock_Click;
                if (userinfo.Frozen == 1)
                {
                    btnUnLock.Text = "解绑";
                    lblInfo.Text = "已绑定";
                    btnUnLock.Click += btnUnLock_Click;
                }
                else
                {
                    btnUnLock.Text = "绑定";
                    lblInfo.Text = "未绑定";
                    btnUnLock.Click += btnLock_Click;
                }
                btnUpdateUserInfo.Enabled = true;
                btnUnLock.Enabled = true;
            }
            // Credentials reach ConfigurationHelper only after the service has returned a record
            // for them.
            ConfigurationHelper.UserName = txtUserName.Text.Trim();
            ConfigurationHelper.Password = txtPassword.Text;
            // These properties do the work when read. UpdateUserInfo refuses an account bound to
            // another PcNo, so binding is never tried in that case; the success message appears
            // only when both return true.
            if (!UpdateUserInfo) 
                return;
            if (!BindUserInfo)
                return;
            FormHelper.ShowInfomationMsg("保存成功");
        }

        /// <summary>
        /// Fetches the record again; a null record throws inside the try and ends as the update
        /// error. A bound account (Frozen 1) whose DecodePcNo differs from the local PcNo is
        /// refused; an unbound account is written to the config directly.
        /// </summary>
        bool UpdateUserInfo
        {
            get
            {
                try
                {
                    EncodUserInfo info = FormHelper.service.GetEncodeUserInfo(txtUserName.Text.Trim(), txtPassword.Text);
                    if (1 == info.Frozen)
                    {
                        if (info.DecodePcNo != ConfigurationHelper.PcNo)
                        {
                            FormHelper.ShowErrorMsg("监测到你的账户不是绑定在此服务器上,请先解除绑定.");
                            return false;
                        }
                    }
                    UpdateUserConfig(info);
                    return true;
                }
                catch
                {
                    FormHelper.ShowErrorMsg("更新用户信息错误！");
                    return false;
                }
            }
        }

        /// <summary>
        /// Binds to the local PcNo and discards the service message, switches the button to
        /// unbinding, then fetches the record again so the config holds the values after binding.
        /// Any exception returns false.
        /// </summary>
        bool BindUserInfo
        {
            get
            {
                try
                {
                    string msg = FormHelper.service.Bind(txtUserName.Text.Trim(), txtPassword.Text, ConfigurationHelper.PcNo);
                    btnUnLock.Text = "解绑";
                    lblInfo.Text = "已绑定";
                    btnUnLock.Click -= this.btnLock_Click;
                    btnUnLock.Click -= this.btnUnLock_Click;
                    btnUnLock.Click += btnUnLock_Click;
                    EncodUserInfo info = FormHelper.service.GetEncodeUserInfo(txtUserName.Text.Trim(), txtPassword.Text);
                    UpdateUserConfig(info);
                    return true;
                }
                catch
                {
                    FormHelper.ShowErrorMsg("绑定用户失败！");
                    return false;
                }
            }

        }
        /// <summary>
        /// Unlike UpdateUserInfo, the PcNo match is required here whatever Frozen is, and
        /// Message.xml must already exist at XmlInfoFilePath.
        /// </summary>
        private void btnUpdateUserInfo_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtUserName.Text.Trim()))
                {
                    FormHelper.ShowErrorMsg("请录入用户名！");
                    txtUserName.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(txtPassword.Text))
                {
                    FormHelper.ShowErrorMsg("请录入密码！");
                    txtPassword.Focus();
                    return;
                }
                if (!FormHelper.CheckFieldLength(txtUserName, "用户名", 6)) return;
                if (!FormHelper.CheckFieldLength(txtPassword, "密码", 6)) return;
                if (!File.Exists(ConfigurationHelper.XmlInfoFilePath))
                {
                    FormHelper.ShowErrorMsg("缺少用户配置文件Message.xml");
                    return;
                }

                EncodUserInfo userinfo = FormHelper.service.GetEncodeUserInfo(txtUserName.Text.Trim(), txtPassword.Text);
                if (userinfo == null)
                {
                    FormHelper.ShowErrorMsg("未能获取到对应用户信息，请检查后重试！");
                    return;
                }
                if (userinfo.DecodePcNo != ConfigurationHelper.PcNo)
                {
                    FormHelper.ShowErrorMsg("监测到你的账户不是绑定在此服务器上，无法更新资料。");
                    return;
                }
                UpdateUserConfig(userinfo);
                FormHelper.ShowInfomationMsg("用户信息已成功更新！");
            }
            catch
            {
                FormHelper.ShowErrorMsg("更新用户信息错误！");
            }
        }

        /// <summary>
        /// 更新本地配置
        /// </summary>
        private static void UpdateUserConfig(EncodUserInfo userinfo)
        {
            // Writes hardwarekey from PcNo, usernum from UseCount, cardnum from Username, cardpwd
            // from Pwd and dognum from DogNo; a node missing under root is skipped without error,
            // and the whole document is then saved.
            XmlDocument doc = ConfigurationHelper.Document;
            XmlNode hdNode = doc.SelectSingleNode("root/hardwarekey");
            if (hdNode != null)
            hdNode.InnerText = userinfo.PcNo;
            XmlNode dateNode = doc.SelectSingleNode("root/usernum");
            if (dateNode != null)
                dateNode.InnerText = userinfo.UseCount;
            XmlNode countNode = doc.SelectSingleNode("root/cardnum");
            if (countNode != null)
                countNode.InnerText = userinfo.Username;
            XmlNode cardpwdNode = doc.SelectSingleNode("root/cardpwd");
            if (cardpwdNode != null)
                cardpwdNode.InnerText = userinfo.Pwd;
            XmlNode dognumNode = doc.SelectSingleNode("root/dognum");
            if (dognumNode != null)
                dognumNode.InnerText = userinfo.DogNo;
            doc.Save(ConfigurationHelper.XmlInfoFilePath);
        }

        /// <summary>
        /// Uses the same input checks as the update button. The local XML is not changed here; if
        /// UnchainBind throws, the button keeps its unbind handler.
        /// </summary>
        private void btnUnLock_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(txtUserName.Text.Trim()))
                {
                    FormHelper.ShowErrorMsg("请录入用户名！");
                    txtUserName.Focus();
                    return;
                }
                if (string.IsNullOrEmpty(txtPassword.Text))
                {
                    FormHelper.ShowErrorMsg("请录入密码！");
                    txtPassword.Focus();
                    return;
                }
                if (!FormHelper.CheckFieldLength(txtUserName, "用户名", 6)) return;
                if (!FormHelper.CheckFieldLength(txtPassword, "密码", 6)) return;

                string msg = FormHelper.service.UnchainBind(txtUserName.Text.Trim(), txtPassword.Text);
                FormHelper.ShowInfomationMsg(msg);
                btnUnLock.Text = "绑定";
                lblInfo.Text = "未绑定";
                // Both handlers are removed before adding the bind one, so a click fires only one
                // of them.
                btnUnLock.Click -= this.btnUnLock_Click;
                btnUnLock.Click -= this.btnLock_Click;
                btnUnLock.Click += btnLock_Click;
            }
            catch
            {
                FormHelper.ShowErrorMsg("解绑用户时错误！");
            }

        }

        /// <summary>
        /// No input checks are done here. An exception at any step shows the bind failure, but
        /// steps already done, such as the handler swap, stay in effect.
        /// </summary>
        private void btnLock_Click(object sender, EventArgs e)
        {
            try
            {
                string msg = FormHelper.service.Bind(txtUserName.Text.Trim(), txtPassword.Text, ConfigurationHelper.PcNo);
                btnUnLock.Text = "解绑";
                lblInfo.Text = "已绑定";
                btnUnLock.Click -= this.btnLock_Click;
                btnUnLock.Click += btnUnLock_Click;
                EncodUserInfo userinfo = FormHelper.service.GetEncodeUserInfo(txtUserName.Text.Trim(), txtPassword.Text);
                UpdateUserConfig(userinfo);
                FormHelper.ShowInfomationMsg(msg);
            }
            catch
            {
                FormHelper.ShowErrorMsg("绑定用户失败！");
            }
           
        }
        /// <summary>
        /// If any of the database user, default soft type or database server settings is blank
        /// after trimming, the account config form opens instead of the register form.
        /// </summary>
        private void btnRegister_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(ConfigurationHelper.DbUserName.Trim()) ||
                string.IsNullOrEmpty(ConfigurationHelper.DefaulSoftType.Trim()) ||
                string.IsNullOrEmpty(ConfigurationHelper.DbServer.Trim()))
            {
                frmHost.RegisterAccountConfigForm.CustomShow();

            }
            else
            {
                frmHost.RegisterForm.CustomShow();

            }
        }
    }
}
