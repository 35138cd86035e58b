using System;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// Logging in and the main menu, as a phone browser runs them against the running site and its stand-ins.
    /// </summary>
    public class LoginTests : IDisposable
    {
        /// <summary>
        /// The alert a trial installation raises on a successful login, and the only alert such a
        /// login shows.
        /// </summary>
        internal const string Trial = "您正在使用试用版，可以录单50条，试用时间为60天，为了不影响你的操作,请注册正版";
        /// <summary>
        /// xUnit makes a new instance for each test, so each test configures its own settings and
        /// Dispose runs after each one.
        /// </summary>
        readonly SiteSettings settings = new SiteSettings();

        public void Dispose()
        {
            settings.Dispose();
        }

        internal static string OptionValue(string html, string text)
        {
            // The text is escaped so names such as "V3 4.1 示例账套" match literally, and it must be
            // the whole option text. A missing option fails the test here instead of posting an
            // empty value.
            Match m = Regex.Match(html, "<option value=\"(\\d+)\"[^>]*>" + Regex.Escape(text) + "</option>");
            Assert.True(m.Success, "no account set " + text);
            return m.Groups[1].Value;
        }

        /// <summary>
        /// Loads the login page first because ZTList takes the option's numeric value, which is
        /// read from that page, not the account set's name.
        /// </summary>
        internal static Browser LogIn(string accountSet, string user, string password, bool remember = false)
        {
            var browser = new Browser();
            browser.Get("Default.aspx");
            // The extra isUserName field is what makes the next visit fill in the user name.
            if (remember)
                browser.Post("CommandLogin", "ZTList", OptionValue(browser.Html, accountSet), "TBUser", user, "TBPwd1", password, "isUserName", "0");
            else
                browser.Post("CommandLogin", "ZTList", OptionValue(browser.Html, accountSet), "TBUser", user, "TBPwd1", password);
            return browser;
        }

        [Fact]
        public void AnUnconfiguredServerIsReportedOnTheLoginPage()
        {
            var browser = new Browser();
            // No Configure call here, so the site runs with no server settings.
            browser.Get("");

            Assert.Equal(new[] { "请先在手机版服务端配置后才能正常使用!" }, browser.Alerts());
            Assert.Contains("name=\"CommandLogin\"", browser.Html);
        }

        [Theory]
        [InlineData("V3", "V3 4.1 示例账套", "admin", "123", 10)]
        [InlineData("HHuang", "HH 366 8.1 示例账套", "admin", "123", 10)]
        [InlineData("qfbj", "QF 示例账套", "admin", "123", 8)]
        [InlineData("cmsq", "CM 示例账套", "zhangsan", "111", 6)]
        public void TheOperatorLogsInWithTheTrialMessageAndEveryMenuLinkOpens(string softType, string accountSet, string user, string password, int leastMenuLinks)
        {
            settings.Configure(softType);
            Browser browser = LogIn(accountSet, user, password);

            Assert.Equal(new[] { Trial }, browser.Alerts());
            Assert.Equal("Main.aspx", browser.RedirectTarget());
            browser.Get("Main.aspx");
            // Menus differ by family, so only a lower bound on the link count is checked.
            MatchCollection links = Regex.Matches(browser.Html, "<a href=\"([^\"]*)\">([^<]*)</a>");
            Assert.True(links.Count >= leastMenuLinks);
            foreach (Match link in links)
            {
                // The href is HTML-decoded because an ampersand in the query string arrives as
                // &amp; in the attribute.
                string html = browser.Get(HttpUtility.HtmlDecode(link.Groups[1].Value));
                Assert.False(html.Contains("Server Error") || html.Contains("Exception"), link.Groups[2].Value + " " + link.Groups[1].Value);
            }
        }

        [Fact]
        public void AWrongPasswordIsRefusedOnTheLoginPage()
        {
            settings.Configure("V3");
            Browser browser = LogIn("V3 6.0 示例账套", "zhangsan", "999");

            Assert.Equal(new[] { "用户名或密码错误，请重新输入!" }, browser.Alerts());
            // A refused login redirects nowhere, and Main.aspx still sends the browser back to the
            // login page.
            Assert.Null(browser.RedirectTarget());
            browser.Get("Main.aspx");
            Assert.Equal("Default.aspx", browser.RedirectTarget());
        }

        [Fact]
        public void WithNoAccountSetTheLoginAsksForOne()
        {
            // A server with no CM account set: the sample set is taken off master's list for the test.
            settings.Configure("CMSQ");
            // Prefixing 'off-' stops the CM rows matching LIKE 'cm%'. SUBSTRING from position 5
            // strips the four prefix characters again, so 'off-cmsq' becomes 'cmsq'. It runs in
            // finally so master is restored even when an assert fails.
            SampleDatabase.Execute("master", "UPDATE MB_GraspcwZt SET zttype = 'off-' + zttype WHERE zttype LIKE 'cm%'");
            try
            {
                var browser = new Browser();
                browser.Get("Default.aspx");
                browser.Post("CommandLogin", "ZTList", OptionValue(browser.Html, "请创建账套"), "TBUser", "admin", "TBPwd1", "123");

                Assert.Equal(new[] { "请先创建一个账套!" }, browser.Alerts());
            }
            finally
            {
                SampleDatabase.Execute("master", "UPDATE MB_GraspcwZt SET zttype = SUBSTRING(zttype, 5, 50) WHERE zttype LIKE 'off-%'");
            }
        }

        [Fact]
        public void ARememberedUserNameIsFilledInOnTheNextVisit()
        {
            settings.Configure("HHuang");
            Browser browser = LogIn("HH2005 示例账套", "lisi", "222", remember: true);
            Assert.Equal("Main.aspx", browser.RedirectTarget());

            // The same browser is reused for the next visit.
            browser.Get("Default.aspx");
            Assert.Equal("lisi", browser.Field("TBUser"));
        }

        [Fact]
        public void LoggingOutReturnsToTheLoginPage()
        {
            settings.Configure("V3");
            Browser browser = LogIn("V3 4.1 示例账套", "zhangsan", "111");
            browser.Get("Main.aspx");
            Assert.Contains("name=\"CommandCancel\"", browser.Html);

            browser.Post("CommandCancel");
            Assert.Equal("Default.aspx", browser.RedirectTarget());
            // After logging out, the main page no longer opens and redirects to the login page.
            browser.Get("Main.aspx");
            Assert.Equal("Default.aspx", browser.RedirectTarget());
        }

        [Fact]
        public void TheAboutAndErrorPagesShowTheirInformation()
        {
            settings.Configure("V3");
            var browser = new Browser();
            browser.Get("MobileVersion.aspx");
            Assert.Contains("（未注册用户）", browser.Html);
            Assert.Contains("版本号: 3.0", browser.Html);

            browser.Get("Error.aspx");
            Assert.Equal(new[] { "由于网络延长或者操作错误，引起会话超时,请重新登陆" }, browser.Alerts());
            Assert.Equal("Default.aspx", browser.RedirectTarget());
        }
    }
}
