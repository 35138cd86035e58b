using System;
using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// The pages of the V3 menu, run as a phone browser runs them on the V3 sample account sets.
    /// </summary>
    public class V3Tests : IDisposable
    {
        readonly SiteSettings settings = new SiteSettings();

        public V3Tests()
        {
            settings.Configure("V3");
        }

        public void Dispose()
        {
            settings.Dispose();
        }

        [Fact]
        public void TheProfitReportOpensTheDetailsOfTheChosenLine()
        {
            Browser browser = LoginTests.LogIn("V3 4.1 示例账套", "admin", "123");
            browser.Get("Account/GainReport.aspx");
            Assert.Contains("<td>销售收入</td><td>480.00</td>", browser.Html);

            browser.PostEvent("GainList", "1");
            browser.Post("CommandOk", "txtBeginDate", "2011-01-01", "txtEndDate", "2011-12-31");
            Assert.Empty(browser.Alerts());
            Assert.Contains("XS-20110105-0001", browser.Html);
            browser.Post("CmdNextPage");
            Assert.Contains("XS-20110105-0001", browser.Html);
        }
    }
}
