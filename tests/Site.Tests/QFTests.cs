using System;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// The pages of the QF menu, run as a phone browser runs them on the QF sample account set (qfdemo), each job
    /// checked by what it stored in the account database or what the page showed.
    /// </summary>
    public class QFTests : IDisposable
    {
        const string AccountSet = "QF 示例账套";
        readonly SiteSettings settings = new SiteSettings();

        public QFTests()
        {
            settings.Configure("qfbj");
        }

        public void Dispose()
        {
            settings.Dispose();
        }

        /// <summary>Logs the administrator in and opens the page of the main menu's entry with this name.</summary>
        static Browser Open(string menuEntry)
        {
            Browser browser = LoginTests.LogIn(AccountSet, "admin", "123");
            browser.Get("Main.aspx");
            Match link = Regex.Match(browser.Html, "<a href=\"([^\"]*)\">" + Regex.Escape(menuEntry) + "</a>");
            Assert.True(link.Success, "no menu entry " + menuEntry);
            browser.Get(HttpUtility.HtmlDecode(link.Groups[1].Value));
            return browser;
        }

        /// <summary>The first value of a query on the QF sample account database.</summary>
        static object Scalar(string sql, params SqlParameter[] parameters)
        {
            string connection = string.Format("Persist Security Info=False;User ID={0};pwd={1};Data Source={2};Initial Catalog=qfdemo",
                SiteSettings.User, SiteSettings.Password, SiteSettings.Server);
            using (var con = new SqlConnection(connection))
            using (var com = new SqlCommand(sql, con))
            {
                com.Parameters.AddRange(parameters);
                con.Open();
                return com.ExecuteScalar();
            }
        }

        [Fact]
        public void TheOperatorLogsInWithTheTrialMessageAndEveryMenuPageOpens()
        {
            Browser browser = LoginTests.LogIn(AccountSet, "admin", "123");

            Assert.Equal(new[] { LoginTests.Trial }, browser.Alerts());
            Assert.Equal("Main.aspx", browser.RedirectTarget());
            browser.Get("Main.aspx");
            MatchCollection links = Regex.Matches(browser.Html, "<a href=\"([^\"]*)\">([^<]*)</a>");
            Assert.True(links.Count >= 8);
            foreach (Match link in links)
            {
                string html = browser.Get(HttpUtility.HtmlDecode(link.Groups[1].Value));
                Assert.False(html.Contains("Server Error") || html.Contains("Exception"), link.Groups[2].Value + " " + link.Groups[1].Value);
            }
        }
    }
}
