using System;
using System.IO;
using Xunit;

// The tests share the settings file and the running site, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Site.Tests
{
    /// <summary>
    /// The site reads its server settings from db\Message.xml, each value written through DBUtility.Encrypt.
    /// </summary>
    public class SettingsFileTests
    {
        internal static void WriteSettings(string softType, string server, string user, string pwd)
        {
            // The site reads BaseDirectory + @"db\Message.xml"; the test writes where that path leads.
            string dir = AppDomain.CurrentDomain.BaseDirectory + "db";
            Directory.CreateDirectory(dir);
            SiteSettings.Write(Path.Combine(dir, "Message.xml"), softType, server, user, pwd);
        }

        [Fact]
        public void UserConfigReadsTheEncodedSettingsFile()
        {
            WriteSettings("HHuang", "127.0.0.1", "sa", "秘密pw");

            Assert.False(UserConfig.IsUserConfigEmpty);
            Assert.Equal("HHuang", UserConfig.SoftType);
            Assert.Equal("秘密pw", UserConfig.DBPwd);
            Assert.EndsWith("Data Source=127.0.0.1;Initial Catalog=", UserConfig.ConnectionString);
            Assert.Equal(MobileClassLibrary.AccountTtype.HHuang, Product.SoftType);
            Assert.Equal("3.0", UserConfig.MobileVersion);
            Assert.Equal(string.Empty, UserConfig.CardNo);
        }
    }
}
