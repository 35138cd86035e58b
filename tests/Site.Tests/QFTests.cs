/*
 * Drives the QF menu's pages on the qfdemo sample set as a phone browser would. Each test logs in,
 * posts fields, buttons and list events in the order the pages expect, then checks the alerts, the
 * rendered HTML or the rows read back through SampleDatabase. The constructor points the site at
 * the test server with soft type "qfbj", and Dispose writes the previous settings file back. Tests
 * that change shared sample rows put them back in a finally block. Tests that save a bill find
 * their row by the code the page showed, or by an id above the maximum read before the run.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// The pages of the QF menu, run as a phone browser runs them on the QF sample account set (qfdemo), each job
    /// checked by what it stored in the account database or what the page showed.
    /// </summary>
    public class QFTests : IDisposable
    {
        /// <summary>
        /// AccountSet is the name picked at login and Db is the database SampleDatabase opens for
        /// that same set, so the two must name the same sample data.
        /// </summary>
        const string AccountSet = "QF 示例账套", Db = "qfdemo";
        /// <summary>
        /// Constructing SiteSettings reads the current settings file at once, so Dispose restores
        /// whatever was there before this test configured it.
        /// </summary>
        readonly SiteSettings settings = new SiteSettings();

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own
        /// configure-and-restore pair.
        /// </summary>
        public QFTests()
        {
            // The settings must be written before any login, because the site reads this file to
            // find its database server.
            settings.Configure("qfbj");
        }

        public void Dispose()
        {
            // xUnit calls Dispose after each test, passed or failed, so the file is restored
            // either way.
            settings.Dispose();
        }

        /// <summary>Logs the administrator in and opens the page of the main menu's entry with this name.</summary>
        static Browser Open(string menuEntry)
        {
            // Every call is a fresh admin login with password "123". The operator test changes
            // that password and sets it back in its finally block; if that reset did not run,
            // later logins here would fail.
            return LoginTests.LogIn(AccountSet, "admin", "123").OpenMenu(menuEntry);
        }

        /// <summary>操作员设置 of the QF menu is the operator page every family shares: the operators, a trial refuses a new
        /// one, an operator's menus and list columns at his next login, and the password with its checks.</summary>
        [Fact]
        public void TheOperatorPageSetsAnOperatorsMenusAndColumnsAndThePassword()
        {
            // The menu rows and page-3 field rows of operator 00001 are snapshotted as text before
            // the test rewrites them, so the finally block can insert the same rows again.
            string[] menus = SampleDatabase.Column(Db, "SELECT WebID FROM MB_UserMenuRelation WHERE ETypeId = '00001' ORDER BY WebID");
            string[] fields = SampleDatabase.Column(Db, "SELECT FieldID FROM MB_UserFieldRelation WHERE EtypeID = '00001' AND WebID = 3");
            try
            {
                // The operator page is driven by named submit buttons, so the page OpenMenu
                // returns is used as a FormBrowser.
                var admin = (FormBrowser)FormBrowser.LogIn(AccountSet, "admin", "123").OpenMenu("操作员设置");
                // The third cell of each operator row holds the name: the three sample operators,
                // in list order.
                Assert.Equal(new[] { "管理员", "张三", "李四" }, admin.Rows().Select(r => r[2]));
                admin.Submit("CommandAdd", "添加");
                // A trial refuses to add an operator, and it shows exactly this one alert.
                Assert.Equal(new[] { "对不起，试用版不能添加用户，请注册正式版！" }, admin.Alerts());

                // 张三 is selected by his item index, which the page needs before the menu
                // checkboxes below apply to him.
                admin.Event("OperatorList", admin.ItemIndex("OperatorList", "张三"));
                // The field name is repeated once for each ticked value, as a form posts a
                // checkbox list. Only 销售单 and 库存盘点 are ticked, so these two become his whole menu.
                admin.Submit("SaleConfigList", admin.CheckBoxValue("SaleConfigList", "销售单"),
                    "SaleConfigList", admin.CheckBoxValue("SaleConfigList", "库存盘点"), "CommandYes", "确定");
                Assert.Equal(new[] { "修改用户权限成功！" }, admin.Alerts());
                admin.Event("OperatorList", admin.ItemIndex("OperatorList", "张三"));
                // The column settings are opened for the operator selected just before.
                admin.Submit("CommandColumnsConfig", "字段配置");
                admin.Event("btn3", "");
                // These are the columns already ticked for 张三 on this list before any change.
                Assert.Equal(new[] { "序号", "编号", "商品", "单位", "数量", "批号" }, admin.CheckedLabels("SelectionColumnsList"));
                // Only 商品 and 批号 are posted as ticked, so the saved field set shrinks to these
                // two.
                admin.Submit("SelectionColumnsList", admin.CheckBoxValue("SelectionColumnsList", "商品"),
                    "SelectionColumnsList", admin.CheckBoxValue("SelectionColumnsList", "批号"), "CommandColConfig", "保存");
                Assert.Equal(new[] { "修改用户类配置成功！" }, admin.Alerts());

                // A separate login as 张三 reads the menu and columns stored for him, not the admin
                // session's state.
                FormBrowser zhangsan = FormBrowser.LogIn(AccountSet, "zhangsan", "111");
                zhangsan.Get("Main.aspx");
                // The regex takes the text of each link on Main.aspx, so the exact two-item
                // sequence also proves that no other entry is shown.
                Assert.Equal(new[] { "销售单", "库存盘点" }, Regex.Matches(zhangsan.Html, "<a href=\"[^\"]*\">([^<]*)</a>").Cast<Match>().Select(m => m.Groups[1].Value));
                zhangsan.OpenMenu("库存盘点");
                // The count runs in the page's order: handler, warehouse with location mode "1",
                // lines, product, batch at index 1, then quantity 39.
                zhangsan.Post("CommandE", "TBE", "张");
                zhangsan.Post("CommandK", "TBStock", "总仓", "drDownHW", "1");
                zhangsan.Post("Commandbody");
                zhangsan.Post("CommandP", "TBPtype", "矿泉水");
                zhangsan.Post("CmdBH");
                zhangsan.PostEvent("BatchOrderList", "1");
                zhangsan.Post("CommandAdd", "TBQty", "39");
                // Because only 商品 and 批号 were kept, the first line has just these two cells.
                Assert.Equal(new[] { "矿泉水", "B2011B" }, zhangsan.Rows()[0]);

                // The admin session is still open, so the operator page is fetched again to reach
                // its password form.
                admin.Get("Config/OperatorConfig.aspx");
                admin.Submit("CommandModifyPwd", "修改密码");
                // The two new passwords differ (456 against 465), and the page answers with the
                // mismatch alert.
                admin.Submit("TBPwdOld", "123", "TBpwdnew", "456", "TBpwdnew1", "465", "CommandInsertPwd", "确定");
                Assert.Equal(new[] { "两次输入的密码不一致！" }, admin.Alerts());
                // Here the new passwords agree but the old one is wrong.
                admin.Submit("TBPwdOld", "124", "TBpwdnew", "456", "TBpwdnew1", "456", "CommandInsertPwd", "确定");
                Assert.Equal(new[] { "旧密码错误，请重新输入!" }, admin.Alerts());
                // All three fields are right this time, so the change is stored.
                admin.Submit("TBPwdOld", "123", "TBpwdnew", "456", "TBpwdnew1", "456", "CommandInsertPwd", "确定");
                Assert.Equal(new[] { "用户密码修改成功!" }, admin.Alerts());
                // A login with the new password is redirected to Main.aspx, which shows the new
                // password was stored.
                Assert.Equal("Main.aspx", FormBrowser.LogIn(AccountSet, "admin", "456").RedirectTarget());
            }
            finally
            {
                // This runs whether the test passed or failed. It sets operator 00000's password
                // back to '123' and deletes 00001's menu rows and page-3 field rows, leaving the
                // table empty for the re-inserts below.
                SampleDatabase.Execute(Db, "UPDATE MB_LoginUser SET PassWord = '123' WHERE ETypeId = '00000'; " +
                    "DELETE FROM MB_UserMenuRelation WHERE ETypeId = '00001'; DELETE FROM MB_UserFieldRelation WHERE EtypeID = '00001' AND WebID = 3");
                // Each snapshot value is text, and int.Parse turns it back into a number before it
                // is joined into the SQL. A value that is not a number would throw and stop the
                // restore there.
                foreach (string menu in menus)
                    SampleDatabase.Execute(Db, "INSERT INTO MB_UserMenuRelation (ETypeId, WebID) VALUES ('00001', " + int.Parse(menu) + ")");
                foreach (string field in fields)
                    SampleDatabase.Execute(Db, "INSERT INTO MB_UserFieldRelation (EtypeID, FieldID, WebID) VALUES ('00001', " + int.Parse(field) + ", 3)");
            }
        }

        /// <summary>单据设置 picks the default warehouse and staff member from their lists and saves them.</summary>
        [Fact]
        public void TheBillDefaultsTakeAWarehouseAndAStaffMemberPickedFromTheirLists()
        {
            // Saving writes a new Mb_SysConfig row and login defaults, so the finally block resets
            // both.
            try
            {
                Browser browser = Open("单据设置");
                // An empty search text lists all staff, and 李四 is then chosen by the index the
                // page gives him rather than a fixed position.
                browser.Post("CommandEtype", "TBE", "");
                browser.PostEvent("EList", browser.ItemIndex("EList", "李四"));
                // Same for warehouses: an empty search lists them all, and 门店仓 is found by its
                // text.
                browser.Post("CommandK", "TBStock", "");
                browser.PostEvent("StockList", browser.ItemIndex("StockList", "门店仓"));
                browser.Post("CommandConfirm");

                Assert.Equal(new[] { "设置成功！" }, browser.Alerts());
                // The newest row by id is the one just saved. Both picked entries carry id 00002
                // in the sample data.
                Assert.Equal(new[] { "00002", "00002", "门店仓", "李四" }, SampleDatabase.Row(Db,
                    "SELECT TOP 1 DefStockID, DefEtypeID, DefStock, DefEtype FROM Mb_SysConfig ORDER BY id DESC").ItemArray.Select(o => o.ToString()));
            }
            finally
            {
                // Empties Mb_SysConfig and puts back a single row with 总仓 and 张三 as the defaults.
                // It also clears DefStock and DefEtype for every login user, whatever they held
                // before.
                SampleDatabase.Execute(Db, "DELETE FROM Mb_SysConfig; UPDATE MB_LoginUser SET DefStock = '', DefEtype = ''; " +
                    "INSERT INTO Mb_SysConfig (DefStockID, DefEtypeID, isUnit, isPriceTrack, DefXsQty, DefRkQty, isSalediscount, DefStock, DefEtype) " +
                    "VALUES ('00001', '00001', 0, 0, '1', '1', 0, N'总仓', N'张三')");
            }
        }

        /// <summary>
        /// A sale bill walks through handler, customer, warehouse, product, batch and storage
        /// location before it is saved.
        /// </summary>
        [Fact]
        public void ASaleBillIsSavedWithItsNumberBatchStorageLocationAndTax()
        {
            Browser browser = Open("销售单");
            string code = browser.Field("TBCode");
            // The page generates the code when it opens: M-XS-, today's date by the machine clock,
            // then a suffix. The code read here is used later to find the stored row.
            Assert.StartsWith("M-XS-" + DateTime.Now.ToString("yyyyMMdd") + "-", code);

            browser.Post("CommandE");
            // Index 1 of the staff list is 张三, as the next line checks.
            browser.PostEvent("EList", "1");
            Assert.Equal("张三", browser.Field("TBE"));
            browser.Post("CommandBtype", "TBBtype", "华东");
            browser.Post("CommandK", "TBStock", "总仓");
            browser.Post("Commandbody");
            browser.Post("CommandP", "TBPtype", "矿泉水");
            // For customer 华东 the price is 2, against 1.9 for 城西 in the next test, and the tax
            // rate is 13.
            Assert.Equal("2", browser.Field("TBPrice"));
            Assert.Equal("13", browser.Field("txtTax"));
            browser.Post("CmdBH");
            // Batch index 0 gives B2011A. The storage location is then picked from its own list.
            browser.PostEvent("BatchOrderList", "0");
            Assert.Equal("B2011A", browser.Field("txtBH"));
            browser.Post("CmdSHHW");
            browser.PostEvent("SHHWList", "1");
            Assert.Equal("A区02货架", browser.Field("txtSHHW"));
            browser.Post("CommandAdd", "TBQty", "10");
            browser.Post("CommandConfirm");

            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());
            // The bill index is joined to its lines by BillNumberId and filtered by the code
            // parameter, so exactly this bill's line is read.
            DataRow line = SampleDatabase.Row(Db, "select i.BillType, i.btypeid, i.etypeid, i.ktypeid, i.TotalMoney, i.Draft, s.Qty, s.SalePrice, s.Tax, s.TaxTotal, " +
                "s.JobNumber, s.GTypeID, s.StockUniqueID from BillIndex i join SaleBill s on s.BillNumberId = i.BillNumberId where i.BillCode = @code",
                "@code", code);
            Assert.NotNull(line);
            Assert.Equal(11, Convert.ToInt32(line["BillType"]));
            Assert.Equal("0000100001", line["btypeid"]);
            Assert.Equal("00001", line["etypeid"]);
            Assert.Equal("00001", line["ktypeid"]);
            Assert.Equal(1, Convert.ToInt32(line["Draft"]));
            Assert.Equal(10m, Convert.ToDecimal(line["Qty"]));
            Assert.Equal(2m, Convert.ToDecimal(line["SalePrice"]));
            Assert.Equal(13m, Convert.ToDecimal(line["Tax"]));
            // 10 × 2 = 20, plus 13 percent tax, gives 22.6. The index total is the same because
            // the bill has one line.
            Assert.Equal(22.6m, Convert.ToDecimal(line["TaxTotal"]));
            Assert.Equal(22.6m, Convert.ToDecimal(line["TotalMoney"]));
            Assert.Equal("B2011A", line["JobNumber"]);
            Assert.Equal("00002", line["GTypeID"]);
            Assert.Equal("6B1E2C10-0000-4000-8000-000000000001", line["StockUniqueID"]);
        }

        /// <summary>
        /// The same steps with customer 城西 show a different price, and no batch is picked.
        /// </summary>
        [Fact]
        public void ASaleLineTakesTheCustomersTrackedPriceAndNeedsABatch()
        {
            Browser browser = Open("销售单");
            browser.Post("CommandE");
            browser.PostEvent("EList", "1");
            browser.Post("CommandBtype", "TBBtype", "城西");
            browser.Post("CommandK", "TBStock", "总仓");
            browser.Post("Commandbody");
            browser.Post("CommandP", "TBPtype", "矿泉水");
            // 城西 gets 1.9, not the 2 that 华东 gets.
            Assert.Equal("1.9", browser.Field("TBPrice"));

            browser.Post("CommandAdd", "TBQty", "10");
            // With no batch chosen, the line is refused.
            Assert.Equal(new[] { "批号不能为空，请选择！" }, browser.Alerts());
            browser.Post("CommandConfirm");
            // The bill therefore has no lines, and saving it is refused.
            Assert.Equal(new[] { "请至少选择一种商品！" }, browser.Alerts());
        }

        [Fact]
        public void APurchaseReturnAboveTheBatchStockIsRefusedAndOneWithinItIsSaved()
        {
            Browser browser = Open("采购退货单");
            string code = browser.Field("TBCode");
            // A purchase return's code starts with M-JT- instead of M-XS-.
            Assert.StartsWith("M-JT-" + DateTime.Now.ToString("yyyyMMdd") + "-", code);
            browser.Post("CommandE");
            browser.PostEvent("EList", "1");
            browser.Post("CommandBtype", "TBBtype", "明达");
            browser.Post("CommandK", "TBStock", "总仓");
            browser.Post("Commandbody");
            browser.Post("CommandP", "TBPtype", "矿泉水");
            browser.Post("CmdBH");
            // Picking batch B2011B also fills its storage location and the price 1.6, with no
            // CmdSHHW step.
            browser.PostEvent("BatchOrderList", "1");
            Assert.Equal("B2011B", browser.Field("txtBH"));
            Assert.Equal("A区02货架", browser.Field("txtSHHW"));
            Assert.Equal("1.6", browser.Field("TBPrice"));

            browser.Post("CommandAdd", "TBQty", "50", "TBDiscount", "1");
            // 50 is refused because this batch has 40 available, and the alert names both numbers.
            Assert.Equal(new[] { "矿泉水,数量50大于可销售量40!!!" }, browser.Alerts());
            browser.Post("CommandAdd", "TBQty", "5", "TBDiscount", "1");
            browser.Post("CommandConfirm");

            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());
            DataRow line = SampleDatabase.Row(Db, "select i.BillType, i.btypeid, i.ktypeid, i.TotalMoney, l.Qty, l.Price, l.TaxTotal, l.JobNumber, l.GTypeID, " +
                "l.ProviderId from BillIndex i join BuyBackBill l on l.BillNumberId = i.BillNumberId where i.BillCode = @code",
                "@code", code);
            Assert.NotNull(line);
            Assert.Equal(6, Convert.ToInt32(line["BillType"]));
            Assert.Equal("0000200001", line["btypeid"]);
            Assert.Equal("00001", line["ktypeid"]);
            Assert.Equal(5m, Convert.ToDecimal(line["Qty"]));
            Assert.Equal(1.6m, Convert.ToDecimal(line["Price"]));
            // 5 × 1.6 = 8, plus 13 percent, gives 9.04.
            Assert.Equal(9.04m, Convert.ToDecimal(line["TaxTotal"]));
            Assert.Equal(9.04m, Convert.ToDecimal(line["TotalMoney"]));
            Assert.Equal("B2011B", line["JobNumber"]);
            Assert.Equal("00002", line["GTypeID"]);
            // The line's ProviderId is the same id as the index's btypeid, the supplier found by
            // 明达.
            Assert.Equal("0000200001", line["ProviderId"]);
        }

        [Fact]
        public void AStockCountByStorageLocationIsSavedWithTheBatchItsDatesAndTheLocationsBookStock()
        {
            // isnull turns the maximum of an empty table into 0. Rows saved by this test are then
            // the ones with a larger CheckID.
            int before = Convert.ToInt32(SampleDatabase.Value(Db, "select isnull(max(CheckID), 0) from CheckLocationM"));
            Browser browser = Open("库存盘点");
            browser.Post("CommandE", "TBE", "张");
            // drDownHW "0" counts by storage location, so the rows land in CheckLocationM and
            // CheckLocationD. The next test posts "1" and reads CheckStockM and CheckStockD
            // instead.
            browser.Post("CommandK", "TBStock", "总仓", "drDownHW", "0");
            browser.Post("Commandbody");
            browser.Post("CommandP", "TBPtype", "绿茶");
            browser.Post("CmdSHHW");
            browser.PostEvent("SHHWList", "0");
            browser.Post("CmdBH");
            browser.PostEvent("BatchOrderList", "0");
            Assert.Equal("L2011A", browser.Field("txtBH"));
            // The date is parsed with the invariant culture, so the check does not depend on the
            // machine's culture settings.
            Assert.Equal(new DateTime(2011, 1, 1), DateTime.Parse(browser.Field("txtOutFactoryDate"), System.Globalization.CultureInfo.InvariantCulture));
            browser.Post("CmdValidityPeriod");
            // A calendar event takes "d" followed by yyyyMMdd. Here it sets the validity date to
            // 2011-06-30, which is later read back from the stored line.
            browser.PostEvent("CalValidityPeriod", "d20110630");
            browser.Post("CommandAdd", "TBQty", "58");
            // After the line is added, the location list is opened again and index 0 picked before
            // saving. The stored LocationID is 00001.
            browser.Post("CmdSHHW");
            browser.PostEvent("SHHWList", "0");
            browser.Post("CommandConfirm");

            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());
            DataRow line = SampleDatabase.Row(Db, "select m.CheckCode, m.KTypeID, m.LocationID, m.CheckE, m.Rows, d.PTypeID, d.JobNumber, d.OutFactoryDate, " +
                "d.ValidityPeriod, d.CheckQty, d.BookQty, d.CostPrice from CheckLocationM m join CheckLocationD d on d.CheckID = m.CheckID " +
                "where m.CheckID > @before", "@before", before);
            Assert.NotNull(line);
            Assert.StartsWith("M-PD-" + DateTime.Now.ToString("yyyyMMdd") + "-", (string)line["CheckCode"]);
            Assert.Equal("00001", line["KTypeID"]);
            Assert.Equal("00001", line["LocationID"]);
            Assert.Equal("00001", line["CheckE"]);
            Assert.Equal(1, Convert.ToInt32(line["Rows"]));
            Assert.Equal("0000100002", line["PTypeID"]);
            Assert.Equal("L2011A", line["JobNumber"]);
            Assert.Equal(new DateTime(2011, 1, 1), line["OutFactoryDate"]);
            Assert.Equal(new DateTime(2011, 6, 30), line["ValidityPeriod"]);
            Assert.Equal(58m, Convert.ToDecimal(line["CheckQty"]));
            // The saved line keeps the book stock of 60 beside the counted 58.
            Assert.Equal(60m, Convert.ToDecimal(line["BookQty"]));
            Assert.Equal(2.5m, Convert.ToDecimal(line["CostPrice"]));
        }

        [Fact]
        public void AStockCountWithoutStorageLocationsTakesItsNumberWhileItsTransactionIsOpenAndIsSaved()
        {
            // This uses the same max-id approach as the test above, but on CheckStockM.
            int before = Convert.ToInt32(SampleDatabase.Value(Db, "select isnull(max(CheckID), 0) from CheckStockM"));
            Browser browser = Open("库存盘点");
            browser.Post("CommandE", "TBE", "张");
            // Location mode "1" counts without storage locations.
            browser.Post("CommandK", "TBStock", "总仓", "drDownHW", "1");
            browser.Post("Commandbody");
            browser.Post("CommandP", "TBPtype", "矿泉水");
            browser.Post("CmdBH");
            browser.PostEvent("BatchOrderList", "1");
            browser.Post("CommandAdd", "TBQty", "39");
            browser.Post("CommandConfirm");

            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());
            DataRow line = SampleDatabase.Row(Db, "select m.BillCode, m.KTypeID, d.PTypeID, d.JobNumber, d.OutFactoryDate, d.ValidityPeriod, d.CheckQty, d.CostPrice " +
                "from CheckStockM m join CheckStockD d on d.CheckID = m.CheckID where m.CheckID > @before", "@before", before);
            Assert.NotNull(line);
            Assert.StartsWith("M-PD-" + DateTime.Now.ToString("yyyyMMdd") + "-", (string)line["BillCode"]);
            Assert.Equal("00001", line["KTypeID"]);
            Assert.Equal("0000100001", line["PTypeID"]);
            Assert.Equal("B2011B", line["JobNumber"]);
            // Neither date was entered. Both come with batch B2011B.
            Assert.Equal(new DateTime(2011, 1, 25), line["OutFactoryDate"]);
            Assert.Equal(new DateTime(2012, 1, 25), line["ValidityPeriod"]);
            Assert.Equal(39m, Convert.ToDecimal(line["CheckQty"]));
            Assert.Equal(1.6m, Convert.ToDecimal(line["CostPrice"]));
        }

        [Fact]
        public void TheStockStatusShowsTheStockInBothUnitsItsBatchesAndTheMovementsOfADateRange()
        {
            Browser browser = Open("库存状况");
            browser.Post("CommandK", "TBStock", "总仓");
            browser.Post("CommandQurey", "TBPtype", "矿泉水");
            // The 120 in the base unit is also shown as 5箱0瓶, which holds for 24 to a box.
            Assert.Contains("<td>SP001</td><td>矿泉水</td><td>120</td><td>5箱0瓶</td>", browser.Html);

            browser.PostEvent("StockStatusLineByQf", "0");
            Assert.Equal(2, Regex.Matches(browser.Html, "__doPostBack\\('PtypeListsPC'").Count);
            browser.PostEvent("PtypeListsPC", "0");
            // Picking the first batch fills its barcode into TBCode.
            Assert.Equal("6901234500011", browser.Field("TBCode"));
            browser.Post("Command4", "txtBeginDate", "2011-01-01", "txtEndDate", "2011-01-31");

            Assert.Empty(browser.Alerts());
            // The two January movement rows chain: the first ends at 100 after 100 in, and the
            // second ends at 100 − 20 = 80.
            Assert.Contains("<td>SP001</td><td>矿泉水</td><td>100.0000</td><td>0.0000</td><td>100.0000</td><td>150.0000</td>", browser.Html);
            Assert.Contains("<td>SP001</td><td>矿泉水</td><td>0.0000</td><td>20.0000</td><td>80.0000</td><td>120.0000</td>", browser.Html);
            // No cell showing 40.0000 is listed for this range.
            Assert.DoesNotContain("<td>40.0000</td>", browser.Html);
        }

        /// <summary>
        /// One run for receivables and one for payables. The receivable balance 210 is 240 − 30;
        /// the payable balance 614 is 550 + 64.
        /// </summary>
        [Theory]
        [InlineData("应收款", "华东", "KH001", "210", "<td>2011-01-10</td><td>XS-20110110-0001</td><td>销售单</td><td>40</td><td>0</td><td>240</td>",
            "<td>2011-01-15</td><td>SK-20110115-0001</td><td>收款单</td><td>0</td><td>30</td><td>210</td>")]
        [InlineData("应付款", "明达", "GYS001", "614", "<td>2011-01-20</td><td>FK-20110120-0001</td><td>付款单</td><td>0</td><td>100</td><td>550</td>",
            "<td>2011-02-01</td><td>JH-20110201-0001</td><td>进货单</td><td>64</td><td>0</td><td>614</td>")]
        public void ReceivablesAndPayablesShowThePartysBalanceAndItsBillsFromTheBalanceBeforeTheRange(string menuEntry, string party,
            string userCode, string balance, string firstBill, string secondBill)
        {
            Browser browser = Open(menuEntry);
            browser.Post("CmdSelBase", "txtbtypeName", party);
            // Choosing the party by name fills its user code.
            Assert.Equal(userCode, browser.Field("txtUserCode"));
            browser.Post("CmdSearch");
            Assert.Contains("<td>" + userCode + "</td><td>", browser.Html);
            // The balance is the last cell of the party's row.
            Assert.Contains("</td><td>" + balance + "</td></tr>", browser.Html);

            browser.PostEvent("FArapCx", "0");
            // The range starts on 2011-01-05, so the running balance on the first bill already
            // includes what was owed before that date.
            browser.Post("CmdOK", "txtStartDate", "2011-01-05", "txtEndDate", "2011-12-31");

            Assert.Empty(browser.Alerts());
            Assert.Contains(firstBill, browser.Html);
            Assert.Contains(secondBill, browser.Html);
            // Two DetailList postback links mean exactly two bills in the range.
            Assert.Equal(2, Regex.Matches(browser.Html, "__doPostBack\\('DetailList'").Count);
        }
    }
}
