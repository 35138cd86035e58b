using System;
using System.IO;
using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// Registration, new-user registration and recharge against the licence stand-in, which always refuses: each page
    /// checks its fields, then shows the service's refusal, and nothing is written to the settings file.
    /// </summary>
    public class RegistrationTests : IDisposable
    {
        /// <summary>
        /// The refusal text the licence service gives; each page wraps it in its own message.
        /// </summary>
        const string Reason = "本机无法连接软件厂商的注册服务器";
        /// <summary>
        /// Four folders up from the test output folder, into the site's web/db folder.
        /// </summary>
        static readonly string settingsFile = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/db/Message.xml"));
        readonly SiteSettings settings = new SiteSettings();

        public void Dispose()
        {
            settings.Dispose();
        }

        [Fact]
        public void RegisteringAndUnregisteringTheCardAreRefused()
        {
            settings.Configure("V3");
            // Read after Configure, so the final check compares with the configured file rather
            // than the file from before the test.
            string configured = File.ReadAllText(settingsFile);
            Browser browser = LoginTests.LogIn("V3 4.1 示例账套", "admin", "123");

            browser.Get("Reg.aspx");
            // Without isreg the page has no unregister button; it appears only with isreg=true, as
            // below.
            Assert.DoesNotContain("name=\"CommandReReg\"", browser.Html);
            browser.Post("CommandReg", "TBCardNum", "A0001", "TBPwd", "secret");
            Assert.Equal(new[] { "软件注册失败（" + Reason + "）" }, browser.Alerts());

            browser.Get("Reg.aspx?isreg=true");
            browser.Post("CommandReReg", "TBCardNum", "A0001", "TBPwd", "secret");
            Assert.Equal(new[] { "软件反注册失败！请联系供应商！（" + Reason + "）" }, browser.Alerts());
            Assert.Equal(configured, File.ReadAllText(settingsFile));
        }

        [Fact]
        public void TheNewUserFormChecksItsFieldsThenShowsTheRefusal()
        {
            settings.Configure("HHuang");
            string configured = File.ReadAllText(settingsFile);
            Browser browser = LoginTests.LogIn("HH2005 示例账套", "admin", "123");
            browser.Get("Register.aspx");
            string[] form = { "company", "示例公司", "area", "华东", "address", "示例路1号", "tel", "021-1234", "contact", "张三",
                "email", "a@example.test", "registerId", "user01", "registerPwd", "pass01", "RegisterPwd_2", "pass01" };

            Assert.Equal(new[] { "单位名称不能为空" }, PostWith(browser, form, "company", ""));
            Assert.Equal(new[] { "邮箱格式不正确" }, PostWith(browser, form, "email", "a.example.test"));
            Assert.Equal(new[] { "注册账号不能少于6位" }, PostWith(browser, form, "registerId", "user1"));
            Assert.Equal(new[] { "两次密码输入不一致，请重新输入！" }, PostWith(browser, form, "RegisterPwd_2", "pass02"));
            // With every field valid, the only alert left is the service's refusal.
            Assert.Equal(new[] { Reason + "——注册失败！" }, PostWith(browser, form, null, null));
            Assert.Equal(configured, File.ReadAllText(settingsFile));
        }

        [Fact]
        public void RechargeFromTheLoginPageChecksItsFieldsThenShowsTheRefusal()
        {
            settings.Configure("V3");
            string configured = File.ReadAllText(settingsFile);
            var browser = new Browser();
            browser.Get("Default.aspx");
            browser.Post("CommandRecharge");
            Assert.Equal("Recharge.aspx", browser.RedirectTarget());

            browser.Get("Recharge.aspx");
            browser.Post("CommandRecharge", "registerId", "", "rechargePwd", "");
            Assert.Equal(new[] { "您还未注册，无法充值！信息不能为空" }, browser.Alerts());
            browser.Post("CommandRecharge", "registerId", "user01", "rechargePwd", "card-123");
            Assert.Equal(new[] { Reason + "——充值失败！" }, browser.Alerts());
            Assert.Equal(configured, File.ReadAllText(settingsFile));
        }

        static string[] PostWith(Browser browser, string[] form, string field, string value)
        {
            // Each call starts from the full valid form, so exactly one field is wrong at a time.
            string[] fields = (string[])form.Clone();
            // Names sit at even positions with their values right after them. A null field matches
            // no entry, so the form posts unchanged.
            int i = Array.IndexOf(fields, field);
            if (i >= 0) fields[i + 1] = value;
            browser.Post("CommandConfirm", fields);
            return browser.Alerts().ToArray();
        }
    }
}
