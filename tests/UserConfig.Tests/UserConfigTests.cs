using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DBUtility;
using UserConfig;
using Xunit;

namespace UserConfig.Tests
{
    /// <summary>
    /// The administrator's jobs in the configuration tool, each through the handler its button runs.
    /// </summary>
    public class UserConfigTests : IClassFixture<ToolFixture>
    {
        readonly ToolFixture tool;

        public UserConfigTests(ToolFixture tool)
        {
            this.tool = tool;
            // xUnit builds a new instance of this class for every test, so the shared fixture is
            // reset before each one and the messages asserted belong to that test alone.
            tool.Reset();
        }

        static T Field<T>(object form, string name)
        {
            // The name must match a private instance field of the form. A wrong name makes
            // GetField return null and the test fails with a NullReferenceException.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        static void Click(object form, string handler)
        {
            // Handlers get a null sender, so they must not rely on it. Exceptions thrown inside
            // them arrive wrapped in a TargetInvocationException.
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        static string[] Column(ListView list, int column)
        {
            // Every item needs more sub-items than the index asked for. These tests read the
            // database name from column 2.
            return list.Items.Cast<ListViewItem>().Select(item => item.SubItems[column].Text).ToArray();
        }

        frmUserConfig UserForm(string userName, string password)
        {
            frmUserConfig form = new frmUserConfig();
            Field<TextBox>(form, "txtUserName").Text = userName;
            Field<TextBox>(form, "txtPassword").Text = password;
            return form;
        }

        /// <summary>
        /// Step 1 of the account-set form, "Next", with the stand-in's server and login.
        /// </summary>
        frmAccountConfig Next(string server, string login, string password)
        {
            frmAccountConfig form = new frmAccountConfig();
            // The form is shown first because Control.Visible stays false while the form is
            // hidden, and later tests assert on panel visibility.
            form.Show();
            Field<ComboBox>(form, "cmbServerIP").Text = server;
            Field<TextBox>(form, "txtUserName").Text = login;
            Field<TextBox>(form, "txtPwd").Text = password;
            Click(form, "btnSelectVersion_Click");
            return form;
        }

        frmAccountConfig NextToTheSqlStandIn()
        {
            // This fails with a readable reason instead of passing a null server name to the form.
            Assert.True(tool.SqlServer != null, "stubs/SqlServer/bin/SqlServer.exe is not built");
            return Next(tool.SqlServer, ToolFixture.SqlLogin, ToolFixture.SqlPassword);
        }

        static void Check(ListView list, string dbName)
        {
            // First throws when no row has this database name in column 2.
            list.Items.Cast<ListViewItem>().First(item => item.SubItems[2].Text == dbName).Checked = true;
        }

        [Fact]
        public void NextAsksForTheServerNameAndTheLogin()
        {
            // The blank checks also reject a single space, and the expected messages follow the
            // order of these two calls.
            Next(" ", ToolFixture.SqlLogin, "");
            Next("127.0.0.1", " ", "");

            Assert.Equal(new[] { "服务器名不能为空，请录入服务器名！", "登陆用户不能为空，请录入登陆用户！" }, tool.Messages);
        }

        [Fact]
        public void NextWithAWrongPasswordCannotConnect()
        {
            Assert.True(tool.SqlServer != null, "stubs/SqlServer/bin/SqlServer.exe is not built");
            frmAccountConfig form = Next(tool.SqlServer, ToolFixture.SqlLogin, "wrong");

            Assert.Equal(new[] { "连接数据库失败，请检查登录用户名及登录口令后重试！" }, tool.Messages);
            Assert.True(Field<Panel>(form, "gpBoxStep1").Visible);
        }

        [Fact]
        public void NextRunsTheMasterScriptAndListsTheServersAccountSets()
        {
            frmAccountConfig form = NextToTheSqlStandIn();

            Assert.Empty(tool.Messages);
            Assert.True(Field<Panel>(form, "panel1").Visible);
            // The settings file names no product yet, so the V3 account sets are offered.
            Assert.True(Field<RadioButton>(form, "rbtnV3").Checked);
            Assert.Equal(new[] { ToolFixture.V3Database }, Column(Field<ListView>(form, "lstOldAccount"), 2));
            Assert.Equal(new[] { "v3_41" }, Column(Field<ListView>(form, "lstOldAccount"), 3));
            Assert.NotNull(DbHelperSQL.MasterDbHelper().GetSingle("SELECT name FROM sysobjects WHERE name = 'MB_GraspcwZt'"));
        }

        [Fact]
        public void AddPutsTheCheckedAccountSetsIntoTheMobileList()
        {
            frmAccountConfig form = NextToTheSqlStandIn();
            string dbName = ToolFixture.V3Database;

            Check(Field<ListView>(form, "lstOldAccount"), dbName);
            Click(form, "btnAcccountAdd_Click");

            Assert.Contains(dbName, Column(Field<ListView>(form, "lstAccount"), 2));
            Assert.DoesNotContain(dbName, Column(Field<ListView>(form, "lstOldAccount"), 2));
        }

        [Fact]
        public void DeleteRemovesTheCheckedAccountSetOnceConfirmed()
        {
            frmAccountConfig form = NextToTheSqlStandIn();
            string dbName = ToolFixture.V3Database;
            Check(Field<ListView>(form, "lstOldAccount"), dbName);
            Click(form, "btnAcccountAdd_Click");

            Check(Field<ListView>(form, "lstAccount"), dbName);
            // The confirmation is modal: a timer on the same thread presses its OK button.
            Timer confirm = new Timer { Interval = 100 };
            confirm.Tick += delegate
            {
                // The open forms are copied first because pressing OK closes the dialog while the
                // collection is being walked.
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (open is frmDelConfirm)
                    {
                        // The timer is stopped before the click so a later tick cannot press the
                        // button a second time.
                        confirm.Stop();
                        open.AcceptButton.PerformClick();
                    }
                }
            };
            confirm.Start();
            Click(form, "btnDel_Click");

            Assert.DoesNotContain(dbName, Column(Field<ListView>(form, "lstAccount"), 2));
            Assert.Contains(dbName, Column(Field<ListView>(form, "lstOldAccount"), 2));
        }

        [Fact]
        public void SaveRunsEachAccountSetsScriptAndWritesTheSettingsTheSiteReads()
        {
            frmAccountConfig form = NextToTheSqlStandIn();
            string dbName = ToolFixture.V3Database;
            Check(Field<ListView>(form, "lstOldAccount"), dbName);
            Click(form, "btnAcccountAdd_Click");

            Click(form, "btnComplet_Click");

            Assert.Equal(new[] { "配置完成！" }, tool.Messages);
            // The three-part name looks inside the account-set database, where the save ran its
            // script.
            Assert.NotNull(DbHelperSQL.MasterDbHelper().GetSingle("SELECT name FROM [" + dbName + "]..sysobjects WHERE name = 'MB_CheckLogin'"));
            XmlDocument settings = new XmlDocument();
            settings.Load(ConfigurationHelper.XmlInfoFilePath);
            // Every node is stored encoded. A missing node makes SelectSingleNode return null.
            Func<string, string> node = name => Encrypt.Decode(settings.SelectSingleNode("root/" + name).InnerText);
            Assert.Equal("V3", node("softtype"));
            Assert.Equal(tool.SqlServer, node("servername"));
            Assert.Equal(ToolFixture.SqlPassword, node("pwd"));
            // The site's login page lists the account sets of master, through the server part of constr.
            DbHelperSQL.ServerConnectionString = node("constr");
            DataTable listed = global::Account.CreateAccount(MobileClassLibrary.AccountTtype.V3).GetAccountDBList(true);
            Assert.Contains(dbName, listed.Rows.Cast<DataRow>().Select(row => row["dbname"].ToString()));
        }

        [Fact]
        public void SaveAsksForAnAccountNameAndAPasswordOfSixCharacters()
        {
            Click(UserForm("", "secret1"), "btnSaveUserInfo_Click");
            // Five characters is one short of the minimum, while "secret1" has seven.
            Click(UserForm("mobileuser", "12345"), "btnSaveUserInfo_Click");

            Assert.Equal(new[] { "请录入用户名！", "密码不能少于6位！" }, tool.Messages);
        }

        [Fact]
        public void SaveShowsTheAccountServicesRefusal()
        {
            frmUserConfig form = UserForm("mobileuser", "secret1");

            Click(form, "btnSaveUserInfo_Click");

            Assert.Equal(new[] { "账号或密码错误,请修改后重试！" }, tool.Messages);
            // After a refusal the unlock button stays disabled.
            Assert.False(Field<Button>(form, "btnUnLock").Enabled);
        }

        [Fact]
        public void UpdateShowsTheAccountServicesRefusal()
        {
            Click(UserForm("mobileuser", "secret1"), "btnUpdateUserInfo_Click");

            Assert.Equal(new[] { "未能获取到对应用户信息，请检查后重试！" }, tool.Messages);
        }

        [Fact]
        public void RegisterOpensTheAccountSetFormWhileTheDatabaseSettingsAreBlank()
        {
            Click(UserForm("", ""), "btnRegister_Click");

            Assert.IsType<frmAccountConfig>(frmHost.RegisterAccountConfigForm);
            Assert.True(frmHost.RegisterAccountConfigForm.Visible);
            // The static property keeps the form beyond this test, so it is closed here.
            frmHost.RegisterAccountConfigForm.Close();
        }
    }
}
