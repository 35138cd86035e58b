using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.SessionState;
using DBUtility;
using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// The site's data layer against the SQL Server stand-in that ./start.sh runs, through the code's own classes.
    /// </summary>
    public class DataTests
    {
        const string V3Set = "v3_41demo";

        public DataTests()
        {
            // The settings file is written first because UserConfig.ConnectionString is read from
            // it on the next line, so the connection uses these server, user and password values.
            SettingsFileTests.WriteSettings("V3", SiteSettings.Server, SiteSettings.User, SiteSettings.Password);
            DbHelperSQL.ServerConnectionString = UserConfig.ConnectionString;
            // These settings are static. Every test in this class uses the product database
            // v3_41demo unless it builds its own DbHelperSQL.
            DbHelperSQL.SetProductDBName(V3Set);
        }

        /// <summary>A request context with a session, as the site's pages have.</summary>
        static void NewRequest()
        {
            var context = new HttpContext(new HttpRequest("Default.aspx", "http://127.0.0.1/Default.aspx", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
        }

        [Fact]
        public void ScriptsRunThroughXpCmdshellIntoMasterAndAnAccountDatabase()
        {
            // Procedure reads the scripts where the site keeps them: BaseDirectory + @"db\...".
            string db = AppDomain.CurrentDomain.BaseDirectory + "db";
            // From the test output directory, four levels up reaches the web project's db folder.
            // The copies are overwritten on every run, so the latest scripts are always the ones
            // executed.
            string web = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../web/db"));
            foreach (string file in new[] { "master.sql", "v3/v3_41.sql" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(db, file)));
                File.Copy(Path.Combine(web, file), Path.Combine(db, file), true);
            }
            // Ticks make the name new on each run, so a database left behind by an earlier run
            // cannot collide with this one.
            string account = "scripttest" + DateTime.Now.Ticks;
            DbHelperSQL.MasterDbHelper().ExecuteSql("CREATE DATABASE " + account);
            NewRequest();
            App.softVertion = MobileClassLibrary.SoftVersion.V3_41;

            Assert.True(Procedure.AddMasterProcedure());
            Assert.True(Procedure.AddProductProcedure(account));

            Assert.NotNull(DbHelperSQL.MasterDbHelper().GetSingle("select name from sysobjects where name = 'MB_SolmevelZt'"));
            Assert.NotNull(new DbHelperSQL(DbHelperSQL.ServerConnectionString + account).GetSingle("select name from sysobjects where name = 'MB_CheckLogin'"));
            DbHelperSQL.MasterDbHelper().ExecuteSql("DROP DATABASE " + account);
        }

        [Fact]
        public void ProcedureParametersComeInDeclarationOrderWithTheOutputMarked()
        {
            // Values are matched to parameters by position. The sixth value, empty, fills the
            // @BCode output parameter.
            SqlParameter[] p = Procedure.GetParameterAddWithValue("MB_GetBillCode", new[] { "0", "销售单", "12", "13", "2026-12-13", "" });

            Assert.Equal(new[] { "@Type", "@BillName", "@MONTH", "@DAY", "@Date", "@BCode" }, Array.ConvertAll(p, x => x.ParameterName));
            Assert.Equal(ParameterDirection.InputOutput, p[5].Direction);
            Assert.Equal(ParameterDirection.Input, p[0].Direction);
        }

        [Fact]
        public void LoginFindsTheOperatorOnlyWithTheRightPassword()
        {
            Model.User admin = BLL.BLL_Login.GetLoginUser("admin", "123");

            Assert.NotNull(admin);
            Assert.Equal("00001", admin.TypeId);
            Assert.Null(BLL.BLL_Login.GetLoginUser("admin", "124"));
        }

        [Fact]
        public void AFailedTransactionLeavesNothingBehind()
        {
            // 900000 plus the current millisecond (0 to 999) gives an id from 900000 to 900999.
            string webId = (900000 + DateTime.Now.Millisecond).ToString();
            var statements = new List<string>
            {
                "insert into MB_Fields(WebID,FieldName,FieldData) values(" + webId + ",'t','t')",
                "insert into MB_NoSuchTable(x) values(1)"
            };

            // The second statement names a table that does not exist. A return of 0 and no
            // MB_Fields row show that the first insert was rolled back with it.
            Assert.Equal(0, DbHelperSQL.ProductDbHelper().ExecuteSqlTran(statements));
            Assert.Null(DbHelperSQL.ProductDbHelper().GetSingle("select WebID from MB_Fields where WebID = " + webId));
        }

        [Fact]
        public void AWrongServerPasswordFailsTheConnectionCheck()
        {
            // The connection is checked first, so the next failure can only come from the
            // password, not from an unreachable server.
            Assert.True(DBChecker.IsConnected);
            Assert.False(DBChecker.IsValidParams(SiteSettings.Server, SiteSettings.User, SiteSettings.Password + "x"));
        }
    }
}
