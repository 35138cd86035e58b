/*
 * Drives the V3 menu's pages on two sample sets, 4.1 and 6.0, each with its own database. Pages
 * are reached by URL with a webid, and calendar picks are posted as "d" followed by yyyyMMdd. The
 * constructor writes settings with soft type "V3", and Dispose restores the previous file. Tests
 * that save a bill take the generated code from the page with a regex and look up the stored rows
 * by it. They also read the trial counter through TrialBills before and after, expecting one more
 * per saved bill and no change when saving is refused. Sample rows that a test alters are set back
 * in a finally block.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// The pages of the V3 menu, run as a phone browser runs them on the V3 sample account sets.
    /// </summary>
    public class V3Tests : IDisposable
    {
        /// <summary>
        /// The name used to log in and the database checked must stay in step: every data row pairs
        /// V41 with Db41 and V60 with Db60.
        /// </summary>
        const string V41 = "V3 4.1 示例账套", V60 = "V3 6.0 示例账套";
        const string Db41 = "v3_41demo", Db60 = "v3_60demo";
        /// <summary>
        /// The current settings file is read when the instance is built, so Dispose can put it
        /// back.
        /// </summary>
        readonly SiteSettings settings = new SiteSettings();

        public V3Tests()
        {
            // This must run before any login, since the site finds its server through this file.
            settings.Configure("V3");
        }

        public void Dispose()
        {
            // xUnit calls this after each test, so the file is restored even when an assertion
            // fails.
            settings.Dispose();
        }

        /// <summary>The bills saved in the trial, as the site's trial check reads them.</summary>
        static int TrialBills(string db)
        {
            // Reads the rounding value of the first Mb_StartEnddate row, decodes it with
            // DBUtility.Encrypt.Decode and parses the result as an integer. A null column makes
            // the string cast throw, and decoded text that is not a whole number makes int.Parse
            // throw.
            return int.Parse(DBUtility.Encrypt.Decode((string)SampleDatabase.Value(db, "select top 1 rounding from Mb_StartEnddate")));
        }

        [Fact]
        public void TheProfitReportOpensTheDetailsOfTheChosenLine()
        {
            Browser browser = LoginTests.LogIn(V41, "admin", "123");
            browser.Get("Account/GainReport.aspx");
            // The report's first view already shows the 480.00 sales income for the 4.1 set.
            Assert.Contains("<td>销售收入</td><td>480.00</td>", browser.Html);

            // Row 1 of the report is opened, and the date range is then posted with the OK button.
            browser.PostEvent("GainList", "1");
            browser.Post("CommandOk", "txtBeginDate", "2011-01-01", "txtEndDate", "2011-12-31");
            Assert.Empty(browser.Alerts());
            Assert.Contains("XS-20110105-0001", browser.Html);
            browser.Post("CmdNextPage");
            // After moving to the next page, the page still contains bill XS-20110105-0001.
            Assert.Contains("XS-20110105-0001", browser.Html);
        }

        [Fact]
        public void TheProfitReportTakesAnEndDatePickedOnTheCalendar()
        {
            Browser browser = LoginTests.LogIn(V60, "admin", "123");
            browser.Get("Account/GainReport.aspx");
            browser.PostEvent("GainList", "1");
            // Only the start date is typed. The end date comes from the calendar pick below.
            browser.Post("CmdEDate", "txtBeginDate", "2011-01-01");
            browser.PostEvent("Calendar2", "d20110131");
            // The assertion only rules out that exact text in the end-date field. The report that
            // follows must still include the sale of 2011-01-05.
            Assert.NotEqual("2011-01-31", browser.Field("txtEndDate"));
            browser.Post("CommandOk");
            Assert.Empty(browser.Alerts());
            Assert.Contains("XS-20110105-0001", browser.Html);
        }

        [Theory]
        [InlineData(V41, Db41)]
        [InlineData(V60, Db60)]
        public void ASaleBillIsSavedWithItsHeaderAndEditedLinesInOneGo(string accountSet, string db)
        {
            // One run per sample set, each with its own trial counter.
            Browser browser = LoginTests.LogIn(accountSet, "admin", "123");
            int trialBills = TrialBills(db);
            browser.Get("Bill/SaleBill.aspx?billtype=XK&webid=1");
            // The code is taken from the page: M-XK-, eight date digits, then four digits.
            string code = Regex.Match(browser.Html, @"M-XK-\d{8}-\d{4}").Value;
            // Yesterday is picked so that the stored billdate shows the calendar pick was used
            // rather than today's default.
            DateTime day = DateTime.Today.AddDays(-1);
            browser.Post("CommandDate");
            browser.PostEvent("Calendar1", "d" + day.ToString("yyyyMMdd"));
            browser.Post("CommandEtype", "TBE", "张三");
            // A list inside a user control posts its events under the control's prefix, here
            // EtypeControl1$.
            browser.PostEvent("EtypeControl1$EList", "0");
            browser.Post("CommandBtype", "TBBtype", "华东");
            browser.PostEvent("BtypeControl$BtypeList", "0");
            browser.Post("CommandK", "TBStock", "门店");
            browser.PostEvent("StypeControl$StockList", "0");
            // The VIP card and the comment are posted together, and the VIP insert reports its own
            // alert.
            browser.Post("CommandVip", "TBVip", "VIP001", "TBComment", "手机开单");
            Assert.Equal(new[] { "VIP卡号插入成功！" }, browser.Alerts());

            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6901234500011");
            browser.PostEvent("PtypeControl$PtypeList", "0");
            // The product picked by barcode shows a discount of 0.9, which the stored line
            // repeats.
            Assert.Contains("value=\"0.9\"", browser.Html);
            browser.Post("CommandAdd", "TBQty", "10");
            browser.Post("CommandP", "TBPtype", "绿茶");
            browser.PostEvent("PtypeControl$PtypeList", "0");
            browser.Post("CommandAdd", "TBQty", "5");
            Assert.Contains(">绿茶</td>", browser.Html);
            browser.PostEvent("PtypeLists", "0");
            browser.Post("CommandAdd", "TBQty", "12");
            browser.Post("CommandDel");
            browser.Post("CommandConfirm");

            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());
            // A successful save sends the browser to ../Main.aspx.
            Assert.Equal("../Main.aspx", browser.RedirectTarget());
            DataRow bill = SampleDatabase.Row(db, "select * from billindex where billcode = @code", "@code", code);
            // totalmoney 21.6 is 12 × 2 × 0.9, and totalqty is 12, the one line left.
            Assert.Equal(new object[] { 11, "0000100001", "00002", "00002", 21.6m, 12m, "手机开单", "VIP001", day },
                new[] { bill["billtype"], bill["btypeid"], bill["etypeid"], bill["ktypeid"], bill["totalmoney"], bill["totalqty"], bill["Comment"], bill["vipcode"], bill["billdate"] });
            // Exactly one line row is stored for the bill.
            Assert.Equal(1, Convert.ToInt32(SampleDatabase.Value(db, "select count(*) from salebill where BillNumberID = @id", "@id", bill["BillNumberID"])));
            DataRow line = SampleDatabase.Row(db, "select * from salebill where BillNumberID = @id", "@id", bill["BillNumberID"]);
            Assert.Equal(new object[] { "0000100001", 12m, 2m, 0.9m, 21.6m },
                new[] { line["PtypeId"], line["Qty"], line["SalePrice"], line["Discount"], line["Total"] });
            Assert.Equal(trialBills + 1, TrialBills(db));
        }

        [Fact]
        public void ASaleBillWithoutCustomerIsRefusedAndNothingIsStored()
        {
            Browser browser = LoginTests.LogIn(V41, "admin", "123");
            int trialBills = TrialBills(Db41);
            // The number of bills is read before the attempt, so the test can show nothing was
            // added.
            int bills = Convert.ToInt32(SampleDatabase.Value(Db41, "select count(*) from billindex"));
            browser.Get("Bill/SaleBill.aspx?billtype=XK&webid=1");
            browser.Post("CommandEtype", "TBE", "张三");
            browser.PostEvent("EtypeControl1$EList", "0");
            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6901234500011");
            // No customer was chosen, so entering a barcode already raises this alert.
            Assert.Equal(new[] { "请选择往来单位" }, browser.Alerts());
            browser.Post("CommandConfirm");

            // Saving gives the same alert and no redirect.
            Assert.Equal(new[] { "请选择往来单位" }, browser.Alerts());
            Assert.Null(browser.RedirectTarget());
            Assert.Equal(bills, Convert.ToInt32(SampleDatabase.Value(Db41, "select count(*) from billindex")));
            // Neither the bill count nor the trial counter moved.
            Assert.Equal(trialBills, TrialBills(Db41));
        }

        /// <summary>4.1 saves the order through the add-on's procedures, 6.0 through the product's (which fill the tax price).</summary>
        [Theory]
        [InlineData(V41, Db41, 0)]
        [InlineData(V60, Db60, 7.125)]
        public void ASaleOrderIsSavedWithItsDeliveryDateWhichMayNotBeBeforeTheBillDate(string accountSet, string db, decimal taxPrice)
        {
            // One run per set; taxPrice is the TaxPrice each set stores for the same line.
            Browser browser = LoginTests.LogIn(accountSet, "admin", "123");
            int trialBills = TrialBills(db);
            browser.Get("Sale/SaleOrder.aspx?billtype=XD&webid=2");
            string code = Regex.Match(browser.Html, @"M-XD-\d{8}-\d{4}").Value;
            browser.Post("CommandBtype", "TBBtype", "城西");
            browser.PostEvent("BtypeControl$BtypeList", "0");
            browser.Post("CommandEtype", "TBE", "李四");
            browser.PostEvent("EtypeControl1$EList", "0");
            browser.Post("CommandK", "TBStock", "总仓");
            browser.PostEvent("StypeControl$StockList", "0");
            browser.Post("CommandArrive");
            // A delivery date of yesterday is refused when leaving the header for the lines, not
            // at save time.
            browser.PostEvent("Calendar2", "d" + DateTime.Today.AddDays(-1).ToString("yyyyMMdd"));
            browser.Post("Commandbody");
            Assert.Equal(new[] { "发货日期不能小于录单日期" }, browser.Alerts());

            // A week ahead passes the check.
            DateTime delivery = DateTime.Today.AddDays(7);
            browser.Post("CommandArrive");
            browser.PostEvent("Calendar2", "d" + delivery.ToString("yyyyMMdd"));
            browser.Post("Commandbody", "TBComment", "周五送货");
            Assert.Empty(browser.Alerts());
            // A partial barcode lists several products, and index 1 is picked.
            browser.Post("CmdBar", "TBBar", "LS00");
            browser.PostEvent("PtypeControl$PtypeList", "1");
            browser.Post("CommandAdd", "TBQty", "3", "TBDiscount", "0.95");
            browser.Post("CommandConfirm");

            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());
            DataRow order = SampleDatabase.Row(db, "select * from orderindex where billcode = @code", "@code", code);
            // 3 × 7.5 × 0.95 = 21.375, stored as 21.38.
            Assert.Equal(new object[] { "0000100002", "00003", "00001", 21.38m, 3m, "周五送货", delivery },
                new[] { order["btypeid"], order["etypeid"], order["ktypeid"], order["totalmoney"], order["totalqty"], order["Comment"], order["reachdate"] });
            DataRow line = SampleDatabase.Row(db, "select * from orderbill where BillNumberID = @id", "@id", order["BillNumberID"]);
            // 6.0 stores a TaxPrice of 7.125 = 7.5 × 0.95, while 4.1 stores 0.
            Assert.Equal(new object[] { "0000200002", 3m, 7.5m, 0.95m, 21.38m, taxPrice },
                new[] { line["PtypeId"], line["Qty"], line["Price"], line["Discount"], line["Total"], line["TaxPrice"] });
            Assert.Equal(trialBills + 1, TrialBills(db));
        }

        [Fact]
        public void ASaleOrderIsSavedWithTheLinesLeftAfterADeleteAndTheirTotal()
        {
            // Uses only the 6.0 set, with no trial counter check.
            Browser browser = LoginTests.LogIn(V60, "admin", "123");
            browser.Get("Sale/SaleOrder.aspx?billtype=XD&webid=2");
            string code = Regex.Match(browser.Html, @"M-XD-\d{8}-\d{4}").Value;
            browser.Post("CommandBtype", "TBBtype", "城西");
            browser.PostEvent("BtypeControl$BtypeList", "0");
            browser.Post("CommandEtype", "TBE", "李四");
            browser.PostEvent("EtypeControl1$EList", "0");
            browser.Post("CommandK", "TBStock", "总仓");
            browser.PostEvent("StypeControl$StockList", "0");
            browser.Post("Commandbody");
            browser.Post("CommandP", "TBPtype", "饼干");
            browser.PostEvent("PtypeControl$PtypeList", "0");
            browser.Post("CommandAdd", "TBQty", "3");
            browser.Post("CommandP", "TBPtype", "绿茶");
            browser.PostEvent("PtypeControl$PtypeList", "0");
            browser.Post("CommandAdd", "TBQty", "5");
            // Two lines are entered, 饼干 3 and 绿茶 5, and then CommandDel runs.
            browser.Post("CommandDel");
            browser.Post("CommandConfirm");

            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());
            DataRow order = SampleDatabase.Row(Db60, "select * from orderindex where billcode = @code", "@code", code);
            DataTable lines = SampleDatabase.Query(Db60, "select PtypeId, Qty, Total from orderbill where BillNumberID = @id", "@id", order["BillNumberID"]);
            // One line is left, for product 0000200002 with quantity 3.
            Assert.Equal(1, lines.Rows.Count);
            // The order's total money and total quantity equal those of the remaining line, so the
            // deleted line counts in neither.
            Assert.Equal(new object[] { "0000200002", 3m, order["totalmoney"], 3m },
                new[] { lines.Rows[0]["PtypeId"], lines.Rows[0]["Qty"], lines.Rows[0]["Total"], order["totalqty"] });
        }

        [Fact]
        public void APurchaseBillTakesTheSupplierFromTheTreeAndThePurchasePriceInTheChosenUnit()
        {
            Browser browser = LoginTests.LogIn(V41, "admin", "123");
            int trialBills = TrialBills(Db41);
            browser.Get("Buy/BuyBill.aspx?billtype=CG&webid=3");
            string code = Regex.Match(browser.Html, @"M-JK-\d{8}-\d{4}").Value;
            // An empty search shows the top of the partner tree, where only the supplier branch
            // appears.
            browser.Post("CommandBtype", "TBBtype", "");
            Assert.Contains(">供应商</td>", browser.Html);
            Assert.DoesNotContain("客户", browser.Html);
            browser.PostEvent("BtypeControl$BtypeList", "0");
            // Opening node 0 and then posting "back" returns to the level that lists 明达食品厂.
            browser.PostEvent("BtypeControl$BtypeList", "back");
            Assert.Contains(">明达食品厂</td>", browser.Html);
            // Index 1 on that level is the supplier stored as 0000200002.
            browser.PostEvent("BtypeControl$BtypeList", "1");
            browser.Post("CommandEtype", "TBE", "王五");
            browser.PostEvent("EtypeControl1$EList", "0");
            browser.Post("CommandK", "TBStock", "");
            browser.PostEvent("StypeControl$StockList", "1");
            browser.Post("Commandbody");
            browser.Post("CommandP", "TBPtype", "饼干");
            browser.PostEvent("PtypeControl$PtypeList", "0");
            // 5 is the price in the unit shown first.
            Assert.Equal("5", browser.Field("TBPrice"));
            browser.Post("cmdPriceForm");
            // Choosing price entry 1 in the unit form changes the price to 100.
            browser.Post("MultiUnitsCtr$CmdSetPrice", "MultiUnitsCtr$SelectionListPrice", "1");
            Assert.Equal("100", browser.Field("TBPrice"));
            browser.Post("CommandAdd", "TBQty", "2");
            browser.Post("CommandConfirm");

            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());
            DataRow bill = SampleDatabase.Row(Db41, "select * from billindex where billcode = @code", "@code", code);
            // 200 is 2 × 100. The bill is stored with billtype 34 and ifaudit 0.
            Assert.Equal(new object[] { 34, "0000200002", "00004", "00002", 200m, 0 },
                new[] { bill["billtype"], bill["btypeid"], bill["etypeid"], bill["ktypeid"], bill["totalmoney"], bill["ifaudit"] });
            DataRow line = SampleDatabase.Row(Db41, "select * from buybill where BillNumberID = @id", "@id", bill["BillNumberID"]);
            // The line's SalePrice column holds the purchase price of 100.
            Assert.Equal(new object[] { "0000200002", 2m, 100m, 200m }, new[] { line["PtypeId"], line["Qty"], line["SalePrice"], line["Total"] });
            Assert.Equal(trialBills + 1, TrialBills(Db41));
        }

        /// <summary>Opens a stock count of the 总仓 warehouse by 王五 and goes to its lines; gives the count's number.</summary>
        static string StartStockCount(Browser browser)
        {
            // The code is read as soon as the page opens. Warehouse and handler must be chosen
            // before Commandbody moves on to the lines.
            browser.Get("Stock/StockCheck.aspx?billtype=pd&webid=4");
            string code = Regex.Match(browser.Html, @"M-PD-\d{8}-\d{4}").Value;
            browser.Post("CommandK", "TBStock", "总仓");
            browser.PostEvent("StypeControl$StockList", "0");
            browser.Post("CommandEtype", "TBE", "王五");
            browser.PostEvent("EtypeControl1$EList", "0");
            browser.Post("Commandbody");
            return code;
        }

        [Fact]
        public void AStockCountShowsTheBookQuantityAndTheSurplusOrLossAndIsSaved()
        {
            Browser browser = LoginTests.LogIn(V41, "admin", "123");
            int trialBills = TrialBills(Db41);
            string code = StartStockCount(browser);
            browser.Post("CommandP", "TBPtype", "矿泉水");
            browser.PostEvent("PtypeControl$PtypeList", "0");
            // Picking the product shows its book quantity, 240, in TBQty. The counted quantity is
            // posted as PDQty instead.
            Assert.Equal("240", browser.Field("TBQty"));
            browser.Post("CommandAdd", "PDQty", "236");
            browser.Post("CommandP", "TBPtype", "薯片");
            browser.PostEvent("PtypeControl$PtypeList", "0");
            browser.Post("CommandAdd", "PDQty", "52");
            // Each row shows book, counted and difference: 236 − 240 = −4.
            Assert.Contains("<td>瓶</td><td>240</td><td>236</td><td>-4</td>", browser.Html);
            // 52 − 50 = 2.
            Assert.Contains("<td>袋</td><td>50</td><td>52</td><td>2</td>", browser.Html);
            browser.Post("CommandConfirm");

            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());
            DataRow count = SampleDatabase.Row(Db41, "select * from StockCheckIndex where BillCode = @code", "@code", code);
            // ifWX 0 marks an ordinary stock count.
            Assert.Equal(new object[] { "00004", "00001", 0 }, new[] { count["ETypeID"], count["KTypeID"], count["ifWX"] });
            DataRow line = SampleDatabase.Row(Db41, "select sum(Qty), count(*) from StockCheck where StockCheckID = @id", "@id", count["StockCheckID"]);
            // The two lines sum to 236 + 52 = 288.
            Assert.Equal(new object[] { 288m, 2 }, new[] { line[0], Convert.ToInt32(line[1]) });
            Assert.Equal(trialBills + 1, TrialBills(Db41));
        }

        /// <summary>The 6.0 sample set costs by purchase batch: each counted product is counted for a batch picked from its batches.</summary>
        [Fact]
        public void WithBatchCostingAStockCountLineIsForTheBatchPicked()
        {
            Browser browser = LoginTests.LogIn(V60, "admin", "123");
            string code = StartStockCount(browser);
            browser.Post("CommandP", "TBPtype", "矿泉水");
            browser.PostEvent("PtypeControl$PtypeList", "0");
            // The first batch listed is P20101201, with 140 in stock at cost 1.1.
            Assert.Contains(">P20101201</td><td>140.0000</td><td>1.1000</td>", browser.Html);
            // Index 1 picks a different batch from the one listed first.
            browser.PostEvent("BuySequenceControl1$BuySequenceList", "1");
            browser.Post("CommandAdd", "PDQty", "98");
            // That batch's book stock is 100, so counting 98 gives −2.
            Assert.Contains("<td>100.0000</td><td>98</td><td>-2.0000</td>", browser.Html);
            browser.Post("CommandConfirm");

            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());
            DataRow line = SampleDatabase.Row(Db60, "select l.* from StockCheck l inner join StockCheckIndex i on i.StockCheckID = l.StockCheckID where i.BillCode = @code", "@code", code);
            // The stored line carries the picked batch P20110106, its date as text and its cost
            // 1.34, not the first batch listed.
            Assert.Equal(new object[] { "0000100001", 98m, "P20110106", "2011-01-06", 1.34m },
                new[] { line["PTypeID"], line["Qty"], line["GoodsNumber"], line["ProduceDate"], line["GoodsCostPrice"] });
        }

        /// <summary>6.0 can count the goods in for repair instead: their book quantity, no batch, and the count marked so.</summary>
        [Fact]
        public void ACountOfTheGoodsInForRepairUsesTheirQuantityAndIsMarked()
        {
            Browser browser = LoginTests.LogIn(V60, "admin", "123");
            browser.Get("Stock/StockCheck.aspx?billtype=pd&webid=4");
            string code = Regex.Match(browser.Html, @"M-PD-\d{8}-\d{4}").Value;
            browser.Post("CommandEtype", "TBE", "王五");
            browser.PostEvent("EtypeControl1$EList", "0");
            // No warehouse is chosen. Posting ifwx "0" with Commandbody switches the count to the
            // goods in for repair.
            browser.Post("Commandbody", "ifwx", "0");
            browser.Post("CommandP", "TBPtype", "矿泉水");
            browser.PostEvent("PtypeControl$PtypeList", "0");
            browser.Post("CommandAdd", "PDQty", "5");
            // Their book quantity is 6, so counting 5 gives −1.
            Assert.Contains("<td>瓶</td><td>6</td><td>5</td><td>-1</td>", browser.Html);
            browser.Post("CommandConfirm");

            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());
            // The saved count has ifWX set to 1.
            Assert.Equal(1, Convert.ToInt32(SampleDatabase.Value(Db60, "select ifWX from StockCheckIndex where BillCode = @code", "@code", code)));
        }

        [Fact]
        public void TheStockStatusListsTheStockOfTheChosenWarehouseForTheGoodsAskedFor()
        {
            Browser browser = LoginTests.LogIn(V41, "admin", "123");
            browser.Get("Stock/StockStateV3.aspx?webid=5");
            browser.Post("CommandQurey");
            // A query with neither name nor code is refused.
            Assert.Equal(new[] { "请输入商品条码或名称，否则数据过大影响你的查询！" }, browser.Alerts());
            browser.Post("CommandQurey", "TBPtype", "水");
            // A name fragment finds 矿泉水: 240 × 2 = 480.
            Assert.Contains("<td>SP001</td><td>矿泉水</td><td>240</td><td>2</td><td>480</td>", browser.Html);

            browser.Post("CommandK", "TBStock", "");
            // Warehouse index 1 is chosen, where the same product has 48, so the value is 48 × 2 =
            // 96.
            browser.PostEvent("StypeControl$StockList", "1");
            // A code prefix alone finds products by code, and 绿茶 is not listed for this warehouse.
            browser.Post("CommandQurey", "TBPtype", "", "TBCode", "SP");
            Assert.Contains("<td>SP001</td><td>矿泉水</td><td>48</td><td>2</td><td>96</td>", browser.Html);
            Assert.DoesNotContain("绿茶", browser.Html);
            browser.Post("CommandQurey", "TBPtype", "绿茶", "TBCode", "");
            // 绿茶 in this warehouse gives the no-data alert.
            Assert.Equal(new[] { "库存中无此数据！" }, browser.Alerts());
        }

        /// <summary>
        /// A partner's balance, then its bills from the start date with the running balance, which begins at the balance
        /// before that date, cents included; payables show as positive amounts owed.
        /// </summary>
        [Theory]
        [InlineData("ys", "华东", "KH001</td><td>华东商场</td><td>1180.25</td>", "20110110", "<td>SK-20110120-0001</td><td>收款单</td><td>0</td><td>300</td><td>1180.25</td>")]
        [InlineData("yf", "明达", "GYS001</td><td>明达食品厂</td><td>800.25</td>", "20110105", "<td>CG-20110106-0001</td><td>采购入库单</td><td>300</td><td>0</td><td>800.25</td>")]
        public void APartnersBalanceAndItsBillsSinceADateAreShownAndTheDatesMustBeInOrder(string type, string partner, string balance, string start, string bill)
        {
            // Opening balances with cents are written before the run, so the page must keep the
            // .25. The finally block sets them back to 1000 and 500.
            SampleDatabase.Execute(Db41, "UPDATE btype SET arTotal00 = 1000.25 WHERE usercode = 'KH001'; UPDATE btype SET apTotal00 = 500.25 WHERE usercode = 'GYS001'");
            try
            {
                Browser browser = LoginTests.LogIn(V41, "admin", "123");
                // type "ys" opens receivables and "yf" payables.
                browser.Get("Account/FArapCxList.aspx?type=" + type + "&webid=6");
                browser.Post("CommandU", "txtbtypeName", partner);
                browser.PostEvent("BtypeControl$BtypeList", "0");
                browser.Post("CmdSearch");
                Assert.Contains(balance, browser.Html);

                browser.PostEvent("FArapCx", "0");
                browser.Post("CmdStart");
                // Only the start date is picked here.
                browser.PostEvent("Calendar1", "d" + start);
                browser.Post("CmdOK");
                Assert.Empty(browser.Alerts());
                Assert.Contains(bill, browser.Html);
                // One DetailList postback link means one bill is listed from the start date.
                Assert.Equal(1, Regex.Matches(browser.Html, "__doPostBack\\('DetailList'").Count);

                browser.Post("CmdEnd");
                // An end date of 2010-12-31 falls before the start date, and the OK button refuses
                // it.
                browser.PostEvent("Calendar2", "d20101231");
                browser.Post("CmdOK");
                Assert.Equal(new[] { "开始日期不能大于结束日期" }, browser.Alerts());
            }
            finally
            {
                SampleDatabase.Execute(Db41, "UPDATE btype SET arTotal00 = 1000 WHERE usercode = 'KH001'; UPDATE btype SET apTotal00 = 500 WHERE usercode = 'GYS001'");
            }
        }

        [Fact]
        public void CashAndBankShowTheAccountBalancesALayerDownAndBackUp()
        {
            Browser browser = LoginTests.LogIn(V41, "admin", "123");
            browser.Get("Bank/CashBank.aspx?webid=9");
            // The "..." link marks 102 as having sub-accounts, while 101 has none.
            Assert.Contains("...</a></td><td>102</td><td>银行存款</td><td>6700.00</td>", browser.Html);
            Assert.Contains("<td>101</td><td>现金</td><td>1730.00</td>", browser.Html);

            browser.Post("CmdNextLayer");
            // The next layer shows the two banks, 4700 + 2000 = 6700, the total of 102.
            Assert.Contains("<td>10201</td><td>工商银行</td><td>4700.00</td>", browser.Html);
            Assert.Contains("<td>10202</td><td>建设银行</td><td>2000.00</td>", browser.Html);
            // 现金 is not on this layer.
            Assert.DoesNotContain("现金", browser.Html);
            browser.Post("CmdPreviousLayer");
            Assert.Contains("<td>101</td><td>现金</td><td>1730.00</td>", browser.Html);

            browser.PostEvent("MoneyList", "0");
            // Opening row 0 and posting "back" lands on a list that shows 工商银行's 4700.00.
            browser.PostEvent("MoneyList", "back");
            Assert.Contains("<td>10201</td><td>工商银行</td><td>4700.00</td>", browser.Html);
        }

        /// <summary>
        /// The sample sale of 2011-01-12 (城西超市, 李四, waiting) is listed by state, type and dates, opened with its lines,
        /// passed, taken back, refused, and cannot be passed once refused. 4.1 lists the partner and handler by code, 6.0 by name.
        /// </summary>
        [Theory]
        [InlineData(V41, Db41, "<td>销售单</td><td>0000100002</td><td>00003</td>")]
        [InlineData(V60, Db60, "<td>销售单</td><td>城西超市</td><td>李四</td>")]
        public void ABillIsListedOpenedPassedTakenBackAndRefusedInTheApprovalPage(string accountSet, string db, string listed)
        {
            // The bill is set to waiting before the run, so every run starts from the same state.
            const string sale = "XS-20110112-0001";
            SampleDatabase.Execute(db, "update billindex set ifaudit = 0 where billcode = @code", "@code", sale);
            try
            {
                Browser browser = LoginTests.LogIn(accountSet, "admin", "123");
                browser.Get("Apply/CheckV3.aspx?webid=10");
                browser.Post("CommandEnddate");
                browser.PostEvent("Calendar2", "d20110131");
                // AuditState 0 lists waiting bills, with the range ending on the 2011-01-31 picked
                // above.
                browser.Post("Command_Qurrey", "AuditState", "0", "AuditSelect", "3");
                Assert.Contains("2011-01-12</td>" + listed + "<td>待审核</td>", browser.Html);
                // The bill of 2011-01-13 is not in this list.
                Assert.DoesNotContain("2011-01-13", browser.Html);

                browser.PostEvent("draftList", "0");
                // The opened sale's line: 75 × 3.2 = 240.
                Assert.Contains(">SP002</a></td><td>绿茶</td><td>瓶</td><td>75</td><td>3.2</td><td>1</td><td>240</td>", browser.Html);
                // checkSelect 0 passes the bill, storing ifaudit 1 with the explanation.
                browser.Post("command1", "TbCheckAbout", "同意发货", "checkSelect", "0");
                Assert.Equal(new[] { "审核完成" }, browser.Alerts());
                Assert.Equal(new object[] { 1, "同意发货" }, Audit(db, sale));

                browser.Post("Command_Qurrey", "AuditState", "1", "AuditSelect", "3");
                Assert.Contains("2011-01-12</td>" + listed + "<td>审核通过</td>", browser.Html);
                browser.PostEvent("draftList", "1");
                // checkSelect 2 takes the approval back, setting ifaudit to 0.
                browser.Post("command1", "TbCheckAbout", "", "checkSelect", "2");
                Assert.Equal(new[] { "反审核完成" }, browser.Alerts());
                Assert.Equal(0, Audit(db, sale)[0]);

                browser.Post("Command_Qurrey", "AuditState", "0", "AuditSelect", "3");
                browser.PostEvent("draftList", "0");
                // checkSelect 1 refuses the bill, storing −1 and the reason.
                browser.Post("command1", "TbCheckAbout", "价格不对", "checkSelect", "1");
                Assert.Equal(new[] { "审核完成" }, browser.Alerts());
                Assert.Equal(new object[] { -1, "价格不对" }, Audit(db, sale));

                // AuditState 2 lists refused bills. Trying to pass this one is refused, and its
                // state stays −1.
                browser.Post("Command_Qurrey", "AuditState", "2", "AuditSelect", "3");
                browser.PostEvent("draftList", "0");
                browser.Post("command1", "TbCheckAbout", "", "checkSelect", "0");
                Assert.Equal(new[] { "此单据状态已经为审核不通过 ,不能进行审核操作" }, browser.Alerts());
                Assert.Equal(-1, Audit(db, sale)[0]);
            }
            finally
            {
                // The explanation is cleared as well as the state.
                SampleDatabase.Execute(db, "update billindex set ifaudit = 0, auditexplain = '' where billcode = @code", "@code", sale);
            }
        }

        static object[] Audit(string db, string billCode)
        {
            // Returns the ifaudit and auditexplain values. Row gives null when no bill has this
            // code, and indexing it would then throw.
            DataRow bill = SampleDatabase.Row(db, "select ifaudit, auditexplain from billindex where billcode = @code", "@code", billCode);
            return new[] { bill[0], bill[1] };
        }

        [Fact]
        public void TheTestPagesProductPickerFindsGoodsByNameAndByCode()
        {
            Browser browser = LoginTests.LogIn(V41, "admin", "123");
            browser.Get("test.aspx");
            // A name fragment lists 绿茶 and leaves out 矿泉水.
            browser.Post("Command1", "txtPtypeName", "茶");
            Assert.Contains(">SP002</td><td>绿茶</td>", browser.Html);
            Assert.DoesNotContain("矿泉水", browser.Html);
            browser.PostEvent("PtypeControl1$PtypeList", "0");
            // Picking the listed product fills its barcode.
            Assert.Equal("6901234500028", browser.Field("txtPtypeCode"));

            // With the name emptied, the search goes by barcode and finds 饼干.
            browser.Post("Command1", "txtPtypeName", "", "txtPtypeCode", "6901234500042");
            browser.PostEvent("PtypeControl1$PtypeList", "0");
            Assert.Equal("饼干", browser.Field("txtPtypeName"));
        }
    }
}
