using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// The site as a phone browser meets it through the running host.
    /// </summary>
    public class HostTests
    {
        [Fact]
        public void PostBackRunsTheCommandAndSwitchesTheActiveForm()
        {
            var browser = new Browser();
            string first = browser.Get("test.aspx");
            Assert.Contains("name=\"Command1\"", first);
            Assert.DoesNotContain("name=\"Command2\"", first);

            string second = browser.Post("Command1");
            Assert.Contains("name=\"Command2\"", second);
            Assert.DoesNotContain("name=\"Command1\"", second);
        }
    }
}
