/*
 * Runs the CM menu pages of the site end to end as a phone would, each test logging in anew
 * through a Browser, filling a page's form with a post-back per step, and then reading what was
 * stored straight from the cmdemo database with SampleDatabase. xUnit builds a fresh instance for
 * each test, so the constructor configures the site under "cmsq" before every test and Dispose
 * undoes it afterwards. The asserted numbers all come from the cmdemo sample data, so changing
 * that data changes the expected rows.
 */
using System;
using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// The pages of the CM menu, run as a phone browser runs them on the CM sample account set (cmdemo), with what
    /// they stored read back from the SQL Server stand-in.
    /// </summary>
    public class CMTests : IDisposable
    {
        const string AccountSet = "CM 示例账套", Db = "cmdemo";
        readonly SiteSettings settings = new SiteSettings();

        public CMTests()
        {
            settings.Configure("cmsq");
        }

        public void Dispose()
        {
            settings.Dispose();
        }

        /// <summary>Logs the administrator in and opens the menu page whose link begins with this address.</summary>
        static Browser Open(string url)
        {
            // Each call logs in again and returns the same Browser already on the page, so a test
            // carries one session from start to finish.
            return LoginTests.LogIn(AccountSet, "admin", "123").OpenMenu(url);
        }

        [Fact]
        public void ASaleBillInTheSecondUnitIsSavedWithItsHeaderAndTaxedLineInBaseUnits()
        {
            Browser browser = Open("Bill/SaleBillByCM.aspx");
            // Each lookup posts the typed text together with its command, and the page resolves
            // it: "华联" becomes "华联超市", as the next assert checks.
            browser.Post("CommandE", "TBE", "张三");
            browser.Post("CommandBtype", "TBBtype", "华联");
            browser.Post("CommandK", "TBStock", "总仓");
            Assert.Equal("华联超市", browser.Field("TBBtype"));
            // The bill number is read off the header now because the saved rows are later found by
            // it.
            string number = browser.Field("TBCode");
            browser.Post("Commandbody");
            browser.Post("CommandP", "TBPtype", "可乐");
            // 华联超市 buys at its price level preprice1.
            Assert.Equal("2.5", browser.Field("TBPrice"));
            browser.Post("cmdPriceForm");
            Assert.Contains(">箱</option>", browser.Html);
            // Option 1 of the price form is the case unit 箱 that the previous assert found, so the
            // price switches from 2.5 a bottle to 60 a case.
            browser.Post("CmdSetPrice", "SelectionListPrice", "1");
            Assert.Equal("60", browser.Field("TBPrice"));
            browser.Post("CommandAdd", "TBQty", "2", "txtTax", "13");
            // Two cases at 60 give the line total of 120.
            Assert.Contains("<td>可乐</td><td>箱</td><td>60</td><td>2</td><td>1</td><td>120</td>", browser.Html);

            browser.Post("CommandConfirm");

            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());
            // The tax price is 2.5 × 1.13 = 2.825, and 48 × 2.825 = 135.6 is the taxed total.
            Assert.Equal(new[] { new[] { "11", "0000100001", "00002", "00001", "1", "120" } },
                SampleDatabase.Texts(Db, "SELECT VchType, btypeid, etypeid, ktypeid, draft, total FROM DlyNdx WHERE Number = @n", "@n", number));
            // Two cases of 24 bottles at 60 a case are stored as 48 bottles at 2.5, taxed at 13%.
            Assert.Equal(new[] { new[] { "0000100001", "48", "2.5", "2", "13", "2.825", "135.6", "120", "11" } },
                SampleDatabase.Texts(Db, "SELECT b.ptypeid, b.qty, b.price, b.unit, b.tax, b.taxprice, b.taxtotal, b.total, b.vchtype FROM bakdly b"
                    + " INNER JOIN DlyNdx d ON d.Vchcode = b.vchcode WHERE d.Number = @n", "@n", number));
        }

        [Fact]
        public void ASaleOrderTakesTheCustomersListPriceAndDiscountAndIsSavedWithItsLine()
        {
            Browser browser = Open("Sale/SaleOrderByCM.aspx");
            browser.Post("CommandE", "TBE", "李四");
            browser.Post("CommandBtype", "TBBtype", "新华");
            browser.Post("CommandK", "TBStock", "门店");
            string number = browser.Field("TBCode");
            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6901000000011");
            Assert.Equal("可乐", browser.Field("TBPtype"));
            Assert.Equal("0.95", browser.Field("TBDiscount"));
            browser.Post("CommandAdd", "TBQty", "3", "txtTax", "17");

            browser.Post("CommandConfirm", "TBComment", "月底到货");

            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());
            Assert.Equal(new[] { new[] { "151", "月底到货", "0000100002", "00003", "00002", "7.98" } },
                SampleDatabase.Texts(Db, "SELECT VchType, Summary, btypeid, etypeid, ktypeid, total FROM DlyNdx WHERE Number = @n", "@n", number));
            // The list price 2.8 at discount 0.95 gives 2.66 each and 3 × 2.66 = 7.98; with 17%
            // tax this is 2.66 × 1.17 = 3.1122 each and 9.3366 for the line.
            Assert.Equal(new[] { new[] { "0000100001", "3", "2.8", "0.95", "2.66", "7.98", "3.1122", "9.3366", "1" } },
                SampleDatabase.Texts(Db, "SELECT b.ptypeid, b.qty, b.price, b.discount, b.discountprice, b.total, b.taxprice, b.taxtotal, b.unit FROM bakdly b"
                    + " INNER JOIN DlyNdx d ON d.Vchcode = b.vchcode WHERE d.Number = @n", "@n", number));

            // A total typed for the line gives its discount, and the case price is the customer's.
            browser.OpenMenu("Sale/SaleOrderByCM.aspx");
            browser.Post("CommandE", "TBE", "李四");
            browser.Post("CommandBtype", "TBBtype", "新华");
            browser.Post("CommandK", "TBStock", "门店");
            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6901000000011");
            // No command is pressed, so only the typed quantity and total go back: 7.56 / 3 = 2.52
            // each, and 2.52 / 2.8 gives the discount 0.9.
            browser.Post(null, "TBQty", "3", "TBTotal", "7.56");
            Assert.Equal("0.9", browser.Field("TBDiscount"));
            browser.Post("cmdPriceForm");
            browser.Post("CmdSetPrice", "SelectionListPrice", "1");
            // 67.2 is 24 bottles at this customer's 2.8.
            Assert.Equal("67.2", browser.Field("TBPrice"));
        }

        [Fact]
        public void AStockCountSavesASurplusDraftAndALossDraft()
        {
            Browser browser = Open("Stock/StockCheckByCM.aspx");
            browser.Post("CommandK", "TBStock", "总仓");
            browser.Post("Commandbody");
            browser.Post("CommandAdd", "TBPtype", "可乐", "PDQty", "1");
            // The product name typed in the field is not enough to add a line; it must first be
            // chosen with CommandP.
            Assert.Equal(new[] { "请先选择商品！" }, browser.Alerts());
            browser.Post("CommandP", "TBPtype", "可乐");
            // The system quantity of 可乐 in 总仓 is 120, so a count of 118 leaves a loss of 2; 雪碧 at
            // 40 counted as 43 gives the surplus of 3 in the row asserted below.
            Assert.Equal("120", browser.Field("TBQty"));
            browser.Post("CommandAdd", "PDQty", "118");
            browser.Post("CommandEntryCode", "TBBar", "6901000000028");
            browser.Post("CommandAdd", "PDQty", "43");
            Assert.Contains("<td>雪碧</td><td>瓶</td><td>40</td><td>43</td><td>3</td>", browser.Html);
            // The highest voucher before saving (0 on an empty table) separates the drafts this
            // save creates from older vouchers.
            int last = Convert.ToInt32(SampleDatabase.Value(Db, "SELECT ISNULL(MAX(Vchcode), 0) FROM DlyNdx"));

            browser.Post("CommandConfirm");

            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());
            var drafts = SampleDatabase.Texts(Db, "SELECT d.VchType, d.Summary, d.ktypeid, d.draft, b.ptypeid, b.qty FROM DlyNdx d INNER JOIN bakdly b ON b.vchcode = d.Vchcode"
                + " WHERE d.Vchcode > @last ORDER BY d.VchType", "@last", last);
            // Ordered by VchType, the loss of 可乐 is stored as type 9 and the surplus of 雪碧 as type
            // 14, both as drafts.
            Assert.Equal(new[] {
                new[] { "9", "库存盘点生成的草稿", "00001", "1", "0000100001", "2" },
                new[] { "14", "库存盘点生成的草稿", "00001", "1", "0000100002", "3" } }, drafts);
        }

        [Fact]
        public void TheStockStatusListsTheGoodsInStockInTheChosenWarehouse()
        {
            Browser browser = Open("Stock/StockStateByCM.aspx");
            browser.Post("CommandQurey", "TBPtype", "可乐");
            Assert.Equal(new[] { "请选择仓库！" }, browser.Alerts());
            // An empty warehouse text brings up the warehouse list, and its item 0 is 总仓.
            browser.Post("CommandK", "TBStock", "");
            browser.PostEvent("StockList", "0");
            Assert.Equal("总仓", browser.Field("TBStock"));

            browser.Post("CommandQurey", "TBPtype", "", "TBCode", "69010");

            // Each amount is the stock quantity times the price: 120 × 2 = 240 and 40 × 2.5 = 100.
            Assert.Equal(new[] { "SP001|可乐|120|2|240", "SP002|雪碧|40|2.5|100" }, browser.Lines());

            // An amount rounds half up to the cent
            SampleDatabase.Execute(Db, "UPDATE goodsstocks SET total = 100.125 WHERE ptypeid = '0000100002' AND ktypeid = '00001'");
            try
            {
                browser.Post("CommandQurey", "TBPtype", "", "TBCode", "69010");
                // The stored 100.125 is shown as 100.13.
                Assert.EndsWith("|100.13", browser.Lines()[1]);
            }
            finally
            {
                // The stored total is put back even when the assert fails, so other tests still
                // see 100.
                SampleDatabase.Execute(Db, "UPDATE goodsstocks SET total = 100 WHERE ptypeid = '0000100002' AND ktypeid = '00001'");
            }
        }

        [Theory]
        [InlineData("ys", "华联超市", "KH001|华联超市|500.0000|480|300|680", "2011-01-05|XS-2011-01-05-0001|销售|480|0|980", "2011-01-20|SK-2011-01-20-0001|收货款|0|300|680")]
        [InlineData("yf", "光明食品厂", "GYS001|光明食品厂|300.0000|1000|600|700", "2011-01-03|JH-2011-01-03-0001|进货|1000|0|1300", "2011-01-25|FK-2011-01-25-0001|付货款|0|600|700")]
        public void ReceivablesAndPayablesShowTheBalanceAndTheBillsOfTheChosenParty(string type, string party, string balance, string first, string second)
        {
            Browser browser = Open("Account/FArapCxListByCM.aspx?type=" + type);
            browser.Post("CmdSelBase", "txtbtypeName", party);
            browser.Post("CmdSearch");
            // The balance column is the opening amount plus the first column less the second: 500
            // + 480 − 300 = 680, and 300 + 1000 − 600 = 700.
            Assert.Equal(new[] { balance }, browser.Lines());

            // Item 0 of the balance list picks the party whose bills CmdOK then lists, running on
            // from 500 to 980 and then 680.
            browser.PostEvent("FArapCx", "0");
            browser.Post("CmdOK");

            Assert.Empty(browser.Alerts());
            Assert.Equal(new[] { first, second }, browser.Lines());
        }
    }
}
