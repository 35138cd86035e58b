/*
 * Drives the administration pages of the running site with FormBrowser and checks the results both
 * in the returned HTML and in the sample databases through SampleDatabase. Each test first
 * configures SiteSettings for the software type and logs in. It then posts forms and post-back
 * events in the order the pages expect, and finally queries the tables the pages write. Rows a
 * test changes are saved beforehand or rebuilt from known values, usually in a finally block, so
 * later tests see the same sample data. FormBrowser rebuilds each page's form from its HTML, so
 * every post carries the page's hidden state along with the fields a test names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// The administration pages through the running site, logged in as the administrator of a V3 and of an HH sample
    /// set (the bill defaults as an operator): operators, their menus and list columns, their customer and warehouse
    /// ranges, and the bill defaults. What a test changes in the sample data it puts back.
    /// </summary>
    public class AdminTests : IDisposable
    {
        /// <summary>
        /// Each pair is the account set's label in the login page's ZTList drop-down and the
        /// database name SampleDatabase uses for the same set.
        /// </summary>
        const string V3 = "V3 4.1 示例账套", V3Db = "v3_41demo";
        const string HH = "HH 366 8.1 示例账套", HHDb = "hh366_81demo";
        /// <summary>
        /// LogIn configures this before every login; xUnit builds a new test class instance per
        /// test and calls Dispose after it.
        /// </summary>
        readonly SiteSettings settings = new SiteSettings();

        public void Dispose()
        {
            settings.Dispose();
        }

        /// <summary>
        /// The settings are configured before the login page is fetched, so the login already runs
        /// against the chosen software type; later logins in the same test go straight to
        /// FormBrowser.LogIn.
        /// </summary>
        FormBrowser LogIn(string softType, string set, string user = "admin", string password = "123")
        {
            settings.Configure(softType);
            return FormBrowser.LogIn(set, user, password);
        }

        /// <summary>
        /// Runs once per software type; the database column read before the click is compared after
        /// it to prove that the refused add inserted nothing.
        /// </summary>
        [Theory]
        [InlineData("V3", V3, V3Db)]
        [InlineData("HHuang", HH, HHDb)]
        public void AddingAnOperatorIsAnsweredWithTheTrialMessage(string softType, string set, string db)
        {
            string[] operators = SampleDatabase.Column(db, "SELECT ETypeId FROM MB_LoginUser ORDER BY ETypeId");
            FormBrowser admin = LogIn(softType, set);
            admin.Get("Config/OperatorConfig.aspx");
            // The operator grid has one row per MB_LoginUser row, and its third cell holds the
            // operator's name.
            Assert.Equal(operators.Length, admin.Rows().Count);
            Assert.Equal("管理员", admin.Rows()[0][2]);

            // Submit skips the page's own submit inputs, so the pressed button's name and value
            // must be posted explicitly.
            admin.Submit("CommandAdd", "添加");
            Assert.Equal(new[] { "对不起，试用版不能添加用户，请注册正式版！" }, admin.Alerts());
            Assert.Contains("name=\"CommandAdd\"", admin.Html);
            Assert.Equal(operators, SampleDatabase.Column(db, "SELECT ETypeId FROM MB_LoginUser ORDER BY ETypeId"));
        }

        /// <summary>
        /// The setup deletes any earlier rows for 00003 first, so the inserts succeed however the
        /// previous run ended.
        /// </summary>
        [Fact]
        public void ADeletedOperatorLosesHisMenusAndRangesAndCannotLogIn()
        {
            // 王五 (00003 in the HH set) is made an operator with a menu and a warehouse for this test.
            SampleDatabase.Execute(HHDb, "DELETE FROM MB_LoginUser WHERE ETypeId = '00003'; DELETE FROM MB_UserMenuRelation WHERE ETypeId = '00003'; " +
                "DELETE FROM MB_KType_L WHERE etypeid = '00003'; INSERT INTO MB_LoginUser (ETypeId, PassWord, MangerKTypeID) VALUES ('00003', '444', ''); " +
                "INSERT INTO MB_UserMenuRelation (ETypeId, WebID) VALUES ('00003', 1); INSERT INTO MB_KType_L (etypeid, typeid) VALUES ('00003', '00001')");
            FormBrowser admin = LogIn("HHuang", HH);
            admin.Get("Config/OperatorConfig.aspx");
            // Picking the administrator's row is refused with an alert; the "back" event returns
            // the page to the operator list before the next pick.
            admin.Event("OperatorList", admin.ItemIndex("OperatorList", "管理员"));
            Assert.Equal(new[] { "管理员权限不能修改！" }, admin.Alerts());
            admin.Event("OperatorList", "back");

            admin.Event("OperatorList", admin.ItemIndex("OperatorList", "王五"));
            admin.Submit("CommandDel", "删除");
            Assert.Equal(new[] { "删除用户成功！" }, admin.Alerts());
            // Only the deleted operator disappears from the grid; the other operators stay listed.
            Assert.DoesNotContain("王五", admin.Rows().Select(r => r[2]));
            Assert.Contains("张三", admin.Rows().Select(r => r[2]));
            // UNION ALL over the login, menu and warehouse tables: an empty result means the login
            // row and both kinds of grant were removed together.
            Assert.Empty(SampleDatabase.Column(HHDb, "SELECT ETypeId FROM MB_LoginUser WHERE ETypeId = '00003' UNION ALL " +
                "SELECT ETypeId FROM MB_UserMenuRelation WHERE ETypeId = '00003' UNION ALL SELECT etypeid FROM MB_KType_L WHERE etypeid = '00003'"));
            // A new session with the deleted operator's old password gets the wrong-credentials
            // alert.
            Assert.Equal(new[] { "用户名或密码错误，请重新输入!" }, FormBrowser.LogIn(HH, "wangwu", "444").Alerts());
        }

        [Fact]
        public void ThePasswordChangesOnlyWithTheOldOneAndTwoEqualNewOnes()
        {
            // The finally block sets 00001's password back to 123 whatever fails, because every
            // other test logs in as admin with 123.
            try
            {
                FormBrowser admin = LogIn("V3", V3);
                admin.Get("Config/OperatorConfig.aspx");
                admin.Submit("CommandModifyPwd", "修改密码");
                // The old password is right here, but the two new ones differ (456 vs 465), so the
                // mismatch is reported first.
                admin.Submit("TBPwdOld", "123", "TBpwdnew", "456", "TBpwdnew1", "465", "CommandInsertPwd", "确定");
                Assert.Equal(new[] { "两次输入的密码不一致！" }, admin.Alerts());
                admin.Submit("TBPwdOld", "124", "TBpwdnew", "456", "TBpwdnew1", "456", "CommandInsertPwd", "确定");
                Assert.Equal(new[] { "旧密码错误，请重新输入!" }, admin.Alerts());
                // A fresh session with 123 still reaches Main.aspx, proving the two refused
                // attempts changed nothing.
                Assert.Equal("Main.aspx", FormBrowser.LogIn(V3, "admin", "123").RedirectTarget());

                admin.Submit("TBPwdOld", "123", "TBpwdnew", "456", "TBpwdnew1", "456", "CommandInsertPwd", "确定");
                Assert.Equal(new[] { "用户密码修改成功!" }, admin.Alerts());
                // No redirect target means the login was refused: after the change, 123 no longer
                // works and 456 does.
                Assert.Null(FormBrowser.LogIn(V3, "admin", "123").RedirectTarget());
                Assert.Equal("Main.aspx", FormBrowser.LogIn(V3, "admin", "456").RedirectTarget());
            }
            finally
            {
                SampleDatabase.Execute(V3Db, "UPDATE MB_LoginUser SET PassWord = '123' WHERE ETypeId = '00001'");
            }
        }

        [Fact]
        public void TheMenusGrantedToAnOperatorAreHisMenuAtHisNextLogin()
        {
            // Operator 00001's menu ids are saved before the grant so the finally block can
            // rebuild exactly those rows.
            string[] menus = SampleDatabase.Column(HHDb, "SELECT WebID FROM MB_UserMenuRelation WHERE ETypeId = '00001' ORDER BY WebID");
            try
            {
                FormBrowser admin = LogIn("HHuang", HH);
                admin.Get("Config/OperatorConfig.aspx");
                admin.Event("OperatorList", admin.ItemIndex("OperatorList", "张三"));
                // Before the change the operator's first three checked menus are these bill pages,
                // in the list's order.
                Assert.Equal(new[] { "销售单", "销售订单", "进货单" }, admin.CheckedLabels("SaleConfigList").Take(3));
                // Naming SaleConfigList replaces every check box of that name on the page, so only
                // these two boxes are posted checked and all others end up cleared.
                admin.Submit("SaleConfigList", admin.CheckBoxValue("SaleConfigList", "销售单"),
                    "SaleConfigList", admin.CheckBoxValue("SaleConfigList", "库存状况"), "CommandYes", "确定");
                Assert.Equal(new[] { "修改用户权限成功！" }, admin.Alerts());

                FormBrowser zhangsan = FormBrowser.LogIn(HH, "zhangsan", "111");
                zhangsan.Get("Main.aspx");
                // The regex collects the text of each link on Main.aspx; exactly the two granted
                // menus must appear, in this order.
                Assert.Equal(new[] { "销售单", "库存状况" }, Regex.Matches(zhangsan.Html, "<a href=\"[^\"]*\">([^<]*)</a>").Cast<Match>().Select(m => m.Groups[1].Value));
            }
            finally
            {
                SampleDatabase.Execute(HHDb, "DELETE FROM MB_UserMenuRelation WHERE ETypeId = '00001'");
                // Each saved id passes through int.Parse before it is joined into the SQL, so only
                // a number goes into the statement.
                foreach (string menu in menus)
                    SampleDatabase.Execute(HHDb, "INSERT INTO MB_UserMenuRelation (ETypeId, WebID) VALUES ('00001', " + int.Parse(menu) + ")");
            }
        }

        [Fact]
        public void AnOperatorsColumnsOfAMenuAreTheChosenOnes()
        {
            // Operator 00002's chosen columns for menu 1 are saved here and put back in the
            // finally block.
            string[] fields = SampleDatabase.Column(V3Db, "SELECT FieldID FROM MB_UserFieldRelation WHERE EtypeID = '00002' AND WebID = 1");
            try
            {
                FormBrowser admin = LogIn("V3", V3);
                admin.Get("Config/OperatorConfig.aspx");
                admin.Event("OperatorList", admin.ItemIndex("OperatorList", "张三"));
                admin.Submit("CommandColumnsConfig", "字段配置");
                // The btn1 post-back comes before the column list is read; the default column set
                // is all checked at that point.
                admin.Event("btn1", "");
                Assert.Equal(new[] { "序号", "商品", "单位", "单价", "数量", "折扣", "金额" }, admin.CheckedLabels("SelectionColumnsList"));
                // As with the menu list, only the two named boxes are posted, so every other
                // column is unchecked on save.
                admin.Submit("SelectionColumnsList", admin.CheckBoxValue("SelectionColumnsList", "商品"),
                    "SelectionColumnsList", admin.CheckBoxValue("SelectionColumnsList", "数量"), "CommandColConfig", "保存");
                Assert.Equal(new[] { "修改用户类配置成功！" }, admin.Alerts());

                // Joining to MB_Fields turns the saved ids into their field names; ordering by
                // FieldID gives FullName before Qty.
                Assert.Equal(new[] { "FullName", "Qty" }, SampleDatabase.Column(V3Db, "SELECT f.FieldData FROM MB_UserFieldRelation r INNER JOIN MB_Fields f " +
                    "ON f.FieldID = r.FieldID WHERE r.EtypeID = '00002' AND r.WebID = 1 ORDER BY f.FieldID"));
                // Posting btn2 and then btn1 makes the page build the list again, which must now
                // show only the two saved columns checked.
                admin.Event("btn2", "");
                admin.Event("btn1", "");
                Assert.Equal(new[] { "商品", "数量" }, admin.CheckedLabels("SelectionColumnsList"));

                // 张三's next sale bill lists its goods lines in the chosen columns alone.
                FormBrowser zhangsan = FormBrowser.LogIn(V3, "zhangsan", "111");
                // The bill is opened with webid=1, the same WebID under which the columns were
                // saved.
                zhangsan.Get("Bill/SaleBill.aspx?billtype=XK&webid=1");
                // A customer is searched by 华东 and the first hit picked, then the body is opened
                // and goods are found by barcode, picked, and added with quantity 10.
                zhangsan.Submit("TBBtype", "华东", "CommandBtype", "查往来单位");
                zhangsan.Event("BtypeControl$BtypeList", "0");
                zhangsan.Submit("Commandbody", "表体");
                zhangsan.Submit("TBBar", "6901234500011", "CommandEntryCode", "条码查询");
                zhangsan.Event("PtypeControl$PtypeList", "0");
                zhangsan.Submit("TBQty", "10", "CommandAdd", "添加");
                // The goods grid's header holds just the two chosen columns, and its first row
                // holds their values.
                Assert.Contains("<tr><th>名称</th><th>数量</th></tr>", zhangsan.Html);
                Assert.Equal(new[] { "矿泉水", "10" }, zhangsan.Rows()[0]);
            }
            finally
            {
                SampleDatabase.Execute(V3Db, "DELETE FROM MB_UserFieldRelation WHERE EtypeID = '00002' AND WebID = 1");
                foreach (string field in fields)
                    SampleDatabase.Execute(V3Db, "INSERT INTO MB_UserFieldRelation (EtypeID, FieldID, WebID) VALUES ('00002', " + int.Parse(field) + ", 1)");
            }
        }

        /// <summary>李四 (00003) as the V3 sample sets have him: one customer (华东商场) and one warehouse (门店仓).</summary>
        const string LisiRanges = "UPDATE MB_LoginUser SET MangerBTypeID = '', MangerKTypeID = '' WHERE ETypeId = '00003'; " +
            "DELETE FROM MB_BType_L WHERE etypeid = '00003'; DELETE FROM MB_KType_L WHERE etypeid = '00003'; " +
            "INSERT INTO MB_BType_L (etypeid, typeid) VALUES ('00003', '0000100001'); INSERT INTO MB_KType_L (etypeid, typeid) VALUES ('00003', '00002')";

        [Fact]
        public void AnOperatorsRangesAreListedDeletedAndGrantedWhole()
        {
            // LisiRanges runs both before and after the test, so the test starts from one known
            // customer and one known warehouse and leaves them that way.
            SampleDatabase.Execute(V3Db, LisiRanges);
            try
            {
                FormBrowser admin = LogIn("V3", V3);
                admin.Get("Config/OperatorConfig.aspx");
                admin.Event("OperatorList", admin.ItemIndex("OperatorList", "李四"));
                admin.Submit("CommandRange", "权限范围");
                // The 权限范围 button answers with a redirect script; Follow opens the page it names.
                admin.Follow();
                Assert.Contains("【李四】 所拥有的权限范围", admin.Html);
                // Cells 1 and 2 of each GVLimArrange row are the code and the name.
                Assert.Equal(new[] { "KH001 华东商场" }, admin.Rows("GVLimArrange").Select(r => r[1] + " " + r[2]));

                // "Delete$0" is the grid command argument for deleting row 0.
                admin.Event("GVLimArrange", "Delete$0");
                Assert.Equal(new[] { "用户删除权限成功！" }, admin.Alerts());
                Assert.Empty(admin.Rows("GVLimArrange"));
                Assert.Empty(SampleDatabase.Column(V3Db, "SELECT typeid FROM MB_BType_L WHERE etypeid = '00003'"));

                // Posting the RBList$1 event with RBList set to "S" switches the grid to the
                // warehouse ranges, which list 门店仓 alone.
                admin.Event("RBList$1", "", "RBList", "S");
                Assert.Equal(new[] { "K02 门店仓" }, admin.Rows("GVLimArrange").Select(r => r[1] + " " + r[2]));
                // Granting all warehouses is stored as MangerKTypeID 00000, and the
                // single-warehouse rows in MB_KType_L are removed.
                admin.Submit("ButtonAddList", "拥有所有【仓库】权限范围");
                Assert.Equal(new[] { "添加所有仓库权限成功！" }, admin.Alerts());
                Assert.Equal(new[] { "全部仓库" }, admin.Rows("GVLimArrange").Select(r => r[2]));
                Assert.Equal(new[] { "00000" }, SampleDatabase.Column(V3Db, "SELECT MangerKTypeID FROM MB_LoginUser WHERE ETypeId = '00003'"));
                Assert.Empty(SampleDatabase.Column(V3Db, "SELECT typeid FROM MB_KType_L WHERE etypeid = '00003'"));

                // The name shows as text
                admin.Get("Config/LimArrange.aspx?ETypeId=00003&FullName=" + Uri.EscapeDataString("李四<组长>"));
                // The angle brackets come back HTML-encoded, so the name shows as text rather than
                // as markup.
                Assert.Contains("【李四&lt;组长&gt;】 所拥有的权限范围", admin.Html);
            }
            finally
            {
                SampleDatabase.Execute(V3Db, LisiRanges);
            }
        }

        [Fact]
        public void CustomersPickedOnTwoLevelsOfThePickerAreGrantedTogether()
        {
            // A second level of customers for this test: 华北区 with 北方商贸 under 客户.
            SampleDatabase.Execute(V3Db, LisiRanges + "; DELETE FROM btype WHERE typeid LIKE '0000100003%'; " +
                "INSERT INTO btype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('0000100003', '00001', 'KH003', N'华北区', 1, 1); " +
                "INSERT INTO btype (typeid, parid, usercode, fullname) VALUES ('000010000300001', '0000100003', 'KH00301', N'北方商贸')");
            try
            {
                FormBrowser admin = LogIn("V3", V3);
                admin.Get("BaseInfo/MultiBaseSel.aspx?ETypeId=00003&FullName=" + Uri.EscapeDataString("李四") + "&type=K");
                // Cells 0, 2 and 3 give the index, code and name; the inserted 华北区 row has
                // children, and its index reads "2...".
                Assert.Equal(new[] { "0 KH001 华东商场", "1 KH002 城西超市", "2... KH003 华北区" }, admin.Rows("GVBase").Select(r => r[0] + " " + r[2] + " " + r[3]));
                // 华东商场 is already granted by LisiRanges, so its box comes up checked.
                Assert.Contains("checked", admin.RowOf("华东商场"));

                // 城西超市 is checked on the first level before the picker moves to the next level.
                admin.Submit(admin.CheckBoxOfRow("城西超市"), "on", "id", "3", "ButtonNext", "下一层");
                Assert.Equal(new[] { "0 KH00301 北方商贸" }, admin.Rows("GVBase").Select(r => r[0] + " " + r[2] + " " + r[3]));
                // 北方商贸 is checked on the second level; going back must keep the first level's
                // pick.
                admin.Submit(admin.CheckBoxOfRow("北方商贸"), "on", "ButtonPre", "上一层");
                Assert.Contains("checked", admin.RowOf("城西超市"));
                // Picking a child does not check its parent row on the level above.
                Assert.DoesNotContain("checked", admin.RowOf("华北区"));

                admin.Submit("Add", "确定");
                Assert.Equal(new[] { "添加用户权限成功" }, admin.Alerts());
                // The grant combines the old customer with the picks from both levels, ordered by
                // typeid.
                Assert.Equal(new[] { "0000100001", "0000100002", "000010000300001" },
                    SampleDatabase.Column(V3Db, "SELECT typeid FROM MB_BType_L WHERE etypeid = '00003' ORDER BY typeid"));
            }
            finally
            {
                // Besides restoring 李四, the cleanup deletes the two inserted customer rows, which
                // share the typeid prefix 0000100003.
                SampleDatabase.Execute(V3Db, LisiRanges + "; DELETE FROM btype WHERE typeid LIKE '0000100003%'");
            }
        }

        [Theory]
        [InlineData("V3", "V3 6.0 示例账套", "v3_60demo", "00003", "Bill/SaleBill.aspx?billtype=XK&webid=1", "TBQty")]
        [InlineData("HHuang", HH, HHDb, "00002", "Bill/SaleBillByhh8.aspx?billtype=XK&webid=1", "txtNum")]
        public void TheBillDefaultsAnOperatorSavesAreOnTheNextBillHeOpens(string softType, string set, string db, string lisi, string bill, string quantity)
        {
            // The newest Mb_SysConfig row is kept so the finally block can insert it again after
            // clearing the table.
            DataRow config = SampleDatabase.Row(db, "SELECT TOP 1 * FROM Mb_SysConfig ORDER BY id DESC");
            bool v3 = softType == "V3";
            try
            {
                FormBrowser zhangsan = LogIn(softType, set, "zhangsan", "111");
                zhangsan.Get("Config/BillConfig.aspx?webid=11");
                // An empty search text followed by 选择仓库 opens the warehouse list, and the item is
                // then picked by its label.
                zhangsan.Submit("TBStock", "", "CommandK", "选择仓库");
                // On V3 the lists sit inside user controls, so their post-back names carry the
                // control prefix.
                string list = v3 ? "StypeControl$StockList" : "StockList";
                zhangsan.Event(list, zhangsan.ItemIndex(list, "门店仓"));
                zhangsan.Submit("TBE", "", "CommandEtype", "选择经手人");
                list = v3 ? "EtypeControl1$EList" : "EList";
                zhangsan.Event(list, zhangsan.ItemIndex(list, "李四"));
                // V3 6.0 offers the price levels; the other versions none.
                zhangsan.Submit("txtDefXsQty", "3", "txtDefRkQty", "5", "PriceTypeList", v3 ? "2" : "", "CommandConfirm", "确定");
                Assert.Equal(new[] { "设置成功！" }, zhangsan.Alerts());
                Assert.Equal("../Main.aspx", zhangsan.RedirectTarget());
                zhangsan.Get("Config/BillConfig.aspx?webid=11");
                zhangsan.Submit("CmdSysConfig", "系统配置");
                // V3 sets show no discount switch.
                Assert.Equal(!v3, zhangsan.Html.Contains("销售折扣"));
                // The discount select is posted only where the page shows it, which is the HH set.
                zhangsan.Submit(v3 ? new[] { "sltunit", "0", "_CommandConfirm", "确定" } : new[] { "sltunit", "0", "sltdiscount", "0", "_CommandConfirm", "确定" });
                Assert.Equal(new[] { "设置成功！" }, zhangsan.Alerts());

                // Values in query order: stock id, handler id, unit, price tracking, discount,
                // sale quantity, purchase quantity.
                Assert.Equal(new[] { "00002", lisi, "1", "0", v3 ? "0" : "1", "3", "5" },
                    SampleDatabase.Row(db, "SELECT TOP 1 DefStockID, DefEtypeID, isUnit, isPriceTrack, isSalediscount, DefXsQty, DefRkQty FROM Mb_SysConfig ORDER BY id DESC").ItemArray.Select(o => o.ToString()));
                // A new session opens the bill, so the defaults must come from what was stored
                // rather than from the old session's state.
                zhangsan = FormBrowser.LogIn(set, "zhangsan", "111");
                zhangsan.Get(bill);
                Assert.Equal(new[] { "门店仓", "李四" }, new[] { zhangsan.Field("TBStock"), zhangsan.Field("TBE") });
                zhangsan.Submit("Commandbody", "表体");
                zhangsan.Submit("TBPtype", "", "CommandP", "查商品");
                // Looking up goods fills the quantity box with the stored sale default of 3.
                Assert.Equal("3", zhangsan.Field(quantity));

                zhangsan.Get("Config/BillConfig.aspx?webid=11");
                Assert.Equal(new[] { "3", "5" }, new[] { zhangsan.Field("txtDefXsQty"), zhangsan.Field("txtDefRkQty") });
                // Selected returns the chosen option's label; the HH page has no selected price
                // level, so it returns null.
                Assert.Equal(v3 ? "预设售价2" : null, zhangsan.Selected("PriceTypeList"));

                // Another operator typing in his own warehouse box leaves this page's default name as it is
                FormBrowser admin = FormBrowser.LogIn(set, "admin", "123");
                admin.Get("Config/BillConfig.aspx?webid=11");
                admin.Submit("TBStock", "门", "CommandK", "选择仓库");
                // 张三's page is posted after the admin's search, and the stored warehouse name must
                // still be 门店仓.
                zhangsan.Submit("CommandConfirm", "确定");
                Assert.Equal("门店仓", SampleDatabase.Value(db, "SELECT TOP 1 DefStock FROM Mb_SysConfig ORDER BY id DESC"));
            }
            finally
            {
                // Every config row is removed and the per-operator defaults are reset before the
                // saved row is inserted again through parameters, so its values go in exactly as
                // they were read.
                SampleDatabase.Execute(db, "DELETE FROM Mb_SysConfig; UPDATE MB_LoginUser SET DefStock = '', DefEtype = '', isUnit = 0, isPriceTrack = 0, " +
                    "isSalediscount = 0, DefXsQty = '1', DefRkQty = '1', DefXsPrice = ''");
                SampleDatabase.Execute(db, "INSERT INTO Mb_SysConfig (DefStockID, DefEtypeID, isUnit, isPriceTrack, DefXsQty, DefRkQty, isSalediscount, DefStock, DefEtype) " +
                    "VALUES (@s, @e, @u, @t, @x, @r, @d, @sn, @en)", "@s", config["DefStockID"], "@e", config["DefEtypeID"], "@u", config["isUnit"],
                    "@t", config["isPriceTrack"], "@x", config["DefXsQty"], "@r", config["DefRkQty"], "@d", config["isSalediscount"],
                    "@sn", config["DefStock"], "@en", config["DefEtype"]);
            }
        }
    }

    /// <summary>
    /// A browser that posts a page's whole form as a desktop browser does: its hidden and text fields, checked boxes and
    /// radio buttons and chosen options, names repeated where several boxes are checked; the administration pages need
    /// check-box lists, and the desktop pages (LimArrange, MultiBaseSel) carry ASP.NET's own hidden fields.
    /// </summary>
    internal class FormBrowser : Browser
    {
        /// <summary>
        /// Loads Default.aspx, turns the account set's label into its ZTList option value, and
        /// posts the credentials. The browser is returned whether or not the login succeeded, and
        /// callers check Alerts or RedirectTarget.
        /// </summary>
        public static FormBrowser LogIn(string accountSet, string user, string password)
        {
            var browser = new FormBrowser();
            browser.Get("Default.aspx");
            browser.Submit("ZTList", LoginTests.OptionValue(browser.Html, accountSet), "TBUser", user, "TBPwd1", password, "CommandLogin", "登录");
            return browser;
        }

        /// <summary>Opens the page the code's redirect script names, relative to the current page.</summary>
        public string Follow()
        {
            // The target is resolved against the current url, so a relative path in the script
            // lands beside the current page; Send gets no body.
            url = new Uri(url, RedirectTarget());
            return Send(null);
        }

        /// <summary>Posts the form with the given fields (a name given replaces the page's fields of that name; names may repeat).</summary>
        public string Submit(params string[] nameValues)
        {
            // These names are collected first so the page's own fields with the same names can be
            // left out below.
            var given = new HashSet<string>();
            for (int i = 0; i < nameValues.Length; i += 2)
                given.Add(nameValues[i]);
            var fields = new List<KeyValuePair<string, string>>();
            // Fields without a type count as text. Nameless inputs, given names and buttons are
            // skipped, and so are check boxes and radios whose tag holds no "checked".
            foreach (Match input in Regex.Matches(Html, "<input([^>]*)>"))
            {
                string type = Attribute(input.Value, "type") ?? "text", name = Attribute(input.Value, "name");
                if (name == null || given.Contains(name) || type == "submit" || type == "button" || type == "image") continue;
                if ((type == "checkbox" || type == "radio") && !input.Value.Contains("checked")) continue;
                // A checked box without a value posts "on"; any other input without a value posts
                // an empty string.
                fields.Add(new KeyValuePair<string, string>(name, Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : "")));
            }
            // Each select posts the value of its first option marked selected; a select with no
            // such option posts nothing.
            foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                Match option = Regex.Match(select.Groups[2].Value, "<option[^>]*selected[^>]*>");
                if (!given.Contains(select.Groups[1].Value) && option.Success)
                    fields.Add(new KeyValuePair<string, string>(select.Groups[1].Value, Attribute(option.Value, "value")));
            }
            // The given pairs go last, in order, so a name given twice posts two values; an
            // odd-length list throws on its last name.
            for (int i = 0; i < nameValues.Length; i += 2)
                fields.Add(new KeyValuePair<string, string>(nameValues[i], nameValues[i + 1]));
            // The action is HTML-decoded (for example &amp; back to &) and resolved against the
            // current url before it becomes the new url.
            Match action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"");
            url = new Uri(url, HttpUtility.HtmlDecode(action.Groups[1].Value));
            // The body is form-urlencoded in UTF-8, with every key and value encoded by
            // HttpUtility.UrlEncode.
            return Send(Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value)))));
        }

        /// <summary>Follows a post-back link (a list item, a grid's command, a link-style button).</summary>
        public string Event(string target, string argument, params string[] nameValues)
        {
            // The event target and argument are given names, so they replace the page's own hidden
            // fields of the same names; any further pairs follow them in the post.
            return Submit(new[] { "__EVENTTARGET", target, "__EVENTARGUMENT", argument }.Concat(nameValues).ToArray());
        }
    }
}
