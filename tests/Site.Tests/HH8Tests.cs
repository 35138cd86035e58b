using System;
using System.Data;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// The pages of the HH 8.1 menus (versions hh366_81 and hhⅡ_81), run as a phone browser runs them on the sample
    /// account sets; what a page stored is read back from the SQL Server stand-in. The HH II set takes quantities in
    /// several units and the customer's own prices (its Mb_SysConfig), the HH 366 set does not.
    /// </summary>
    public class HH8Tests : IDisposable
    {
        const string HH366 = "HH 366 8.1 示例账套", HH366Db = "hh366_81demo";
        const string HH2 = "HH II 8.1 示例账套", HH2Db = "hh2_81demo";
        readonly SiteSettings settings = new SiteSettings();

        public HH8Tests()
        {
            settings.Configure("HHuang");
        }

        public void Dispose()
        {
            settings.Dispose();
        }

        /// <summary>Logs in and follows the menu link of the page.</summary>
        static Browser Open(string accountSet, string page, string user = "admin", string password = "123")
        {
            // Pages are opened by the URL of their menu link.
            return LoginTests.LogIn(accountSet, user, password).OpenMenu(page);
        }

        [Fact]
        public void ASaleBillIsSavedAsADraftWithItsLinesBatchAndStoredValueCard()
        {
            Browser browser = Open(HH366, "Bill/SaleBillByhh8.aspx");
            string number = browser.Field("TBCode");
            // VIP002 asks for a password; the wrong one is refused before the right one is
            // accepted.
            browser.Post("CommandVip", "TBVip", "VIP002");
            browser.Post("cmdVipOK", "txtVipPwd", "000");
            Assert.Equal(new[] { "密码错误,请重新输入！" }, browser.Alerts());
            browser.Post("cmdVipOK", "txtVipPwd", "666");
            Assert.Equal(new[] { "会员卡操作成功。" }, browser.Alerts());
            browser.Post("CommandBtype", "TBBtype", "华东");
            // The typed 华东 is completed to the full customer name.
            Assert.Equal("华东商场", browser.Field("TBBtype"));
            browser.Post("Commandbody");

            browser.Post("CommandP", "TBPtype", "酸奶");
            Assert.Contains("B20110110", browser.Html);
            // Entry 1 is batch B20110110.
            browser.PostEvent("HHBatchControl$BatchList", "1");
            browser.Post("CommandAdd", "TBQty", "5");
            browser.Post("CommandEntryCode", "TBBar", "6900000000011");
            Assert.Equal("矿泉水", browser.Field("TBPtype"));
            Assert.Equal("0.85", browser.Field("TBDiscount"));
            browser.Post("CommandAdd", "TBQty", "3");
            browser.PostEvent("PtypeLists", "0");
            browser.Post("CommandAdd", "TBQty", "6");
            browser.PostEvent("PtypeLists", "1");
            browser.Post("CommandDel");
            browser.Post("CommandConfirm");
            number = browser.SavedNumber(number);

            DataTable bill = SampleDatabase.Query(HH366Db, "select Vchcode, vchtype, btypeid, total, draft, SaveCardID from DlyNdx where Number = @number", "@number", number);
            Assert.Equal(1, bill.Rows.Count);
            // 6 × 5 × 0.85 = 25.5. SaveCardID records the stored value card used on the bill.
            Assert.Equal(new object[] { 11, "0000100001", 25.5m, 1, 2 },
                new object[] { Convert.ToInt32(bill.Rows[0]["vchtype"]), bill.Rows[0]["btypeid"], Convert.ToDecimal(bill.Rows[0]["total"]),
                    Convert.ToInt32(bill.Rows[0]["draft"]), Convert.ToInt32(bill.Rows[0]["SaveCardID"]) });
            DataTable lines = SampleDatabase.Query(HH366Db, "select ptypeid, qty, price, discount, discounttotal, goodsorder, jobnumber from BakDly where Vchcode = @vchcode",
                "@vchcode", bill.Rows[0]["Vchcode"]);
            Assert.Equal(1, lines.Rows.Count);
            // The yoghurt line carries the same 0.85 discount shown for the water.
            Assert.Equal(new object[] { "0000100003", 6m, 5m, 0.85m, 25.5m, 2, "B20110110" },
                new object[] { lines.Rows[0]["ptypeid"], Convert.ToDecimal(lines.Rows[0]["qty"]), Convert.ToDecimal(lines.Rows[0]["price"]),
                    Convert.ToDecimal(lines.Rows[0]["discount"]), Convert.ToDecimal(lines.Rows[0]["discounttotal"]),
                    Convert.ToInt32(lines.Rows[0]["goodsorder"]), lines.Rows[0]["jobnumber"] });
        }

        [Fact]
        public void ASaleBillLineTakesTheCustomersPriceOfAnotherUnitAndAQuantityInSeveralUnits()
        {
            Browser browser = Open(HH2, "Bill/SaleBillByhh8.aspx");
            string number = browser.Field("TBCode");
            browser.Post("CommandBtype", "TBBtype", "华东");
            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6900000000011");
            // In the HH II set, 华东 has its own price and discount.
            Assert.Equal(new[] { "1.8", "0.95" }, new[] { browser.Field("TBPrice"), browser.Field("TBDiscount") });

            browser.Post("cmdPriceForm");
            browser.Post("MultiUnitsControl1$CmdSetPrice", "MultiUnitsControl1$SelectionListPrice", "1");
            // This is the customer's own box price of 42 at 0.9, not 24 × 1.8 = 43.2.
            Assert.Equal(new[] { "42", "0.9" }, new[] { browser.Field("TBPrice"), browser.Field("TBDiscount") });
            browser.Post("CmdNum", "txtNum", "1");
            // One box is shown as 0 base units and 1 box.
            Assert.Equal(new[] { "0", "1" }, new[] { browser.Field("HelpWriteUnitControl1$txtUnit1"), browser.Field("HelpWriteUnitControl1$txtUnit2") });
            browser.Post("HelpWriteUnitControl1$Cmdsubmit", "HelpWriteUnitControl1$txtUnit1", "6", "HelpWriteUnitControl1$txtUnit2", "1");
            // 6 + 24 = 30 base units, which is 1.25 boxes of 24.
            Assert.Equal("1.25", browser.Field("txtNum"));
            browser.Post("CommandAdd");
            browser.Post("CommandConfirm");
            number = browser.SavedNumber(number);

            DataTable lines = SampleDatabase.Query(HH2Db, "select l.unit, l.qty, l.price, l.discount, l.discounttotal from BakDly l inner join DlyNdx n on n.Vchcode = l.Vchcode"
                + " where n.Number = @number", "@number", number);
            Assert.Equal(1, lines.Rows.Count);
            // Unlike HH2005, the quantity stays in the chosen unit: 1.25 × 42 × 0.9 = 47.25.
            Assert.Equal(new object[] { 2, 1.25m, 42m, 0.9m, 47.25m },
                new object[] { Convert.ToInt32(lines.Rows[0]["unit"]), Convert.ToDecimal(lines.Rows[0]["qty"]), Convert.ToDecimal(lines.Rows[0]["price"]),
                    Convert.ToDecimal(lines.Rows[0]["discount"]), Convert.ToDecimal(lines.Rows[0]["discounttotal"]) });
        }

        [Fact]
        public void APurchaseBillIsSavedAsADraftAtTheSuppliersPrice()
        {
            Browser browser = Open(HH2, "Buy/BuyBillByhh8.aspx");
            string number = browser.Field("TBCode");
            browser.Post("CommandBtype", "TBBtype", "明达");
            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6900000000011");
            Assert.Equal(new[] { "1.2", "0.98" }, new[] { browser.Field("TBPrice"), browser.Field("TBDiscount") });
            browser.Post("CommandAdd", "txtNum", "24");
            browser.Post("CommandConfirm");
            number = browser.SavedNumber(number);

            DataTable bill = SampleDatabase.Query(HH2Db, "select n.vchtype, n.btypeid, n.total, l.ptypeid, l.qty, l.discounttotal from DlyNdx n"
                + " inner join BakDly l on l.Vchcode = n.Vchcode where n.Number = @number", "@number", number);
            Assert.Equal(1, bill.Rows.Count);
            // 24 × 1.2 × 0.98 = 28.224, stored as 28.22. Purchase bills are vchtype 34, sale bills
            // 11.
            Assert.Equal(new object[] { 34, "0000200001", 28.22m, "0000100001", 24m, 28.22m },
                new object[] { Convert.ToInt32(bill.Rows[0]["vchtype"]), bill.Rows[0]["btypeid"], Convert.ToDecimal(bill.Rows[0]["total"]),
                    bill.Rows[0]["ptypeid"], Convert.ToDecimal(bill.Rows[0]["qty"]), Convert.ToDecimal(bill.Rows[0]["discounttotal"]) });
        }

        [Fact]
        public void ASaleOrderIsSavedWithItsArrivalDateAndLines()
        {
            Browser browser = Open(HH366, "Sale/SaleOrderByhh8.aspx");
            string number = Regex.Match(browser.Html, "M-SHD-\\d{8}-\\d{4}").Value;
            DateTime arrival = DateTime.Today.AddDays(7);
            browser.Post("CommandBtype", "TBBtype", "城西");
            browser.Post("CommandArrive");
            browser.PostEvent("Calendar2", "d" + arrival.ToString("yyyyMMdd"));
            browser.Post("Commandbody");
            browser.Post("CommandP", "TBPtype", "绿茶");
            browser.Post("CommandAdd", "TBQty", "12");
            browser.Post("CommandConfirm");
            number = browser.SavedNumber(number);

            DataTable order = SampleDatabase.Query(HH366Db, "select n.btypeid, n.total, n.ReachDate, l.ptypeid, l.qty, l.price from DlyNdxOrder n"
                + " inner join BakDlyOrder l on l.Vchcode = n.Vchcode where n.Number = @number", "@number", number);
            Assert.Equal(1, order.Rows.Count);
            // 12 × 3.5 = 42. ReachDate is compared with arrival, a date with no time part.
            Assert.Equal(new object[] { "0000100002", 42m, arrival, "0000100002", 12m, 3.5m },
                new object[] { order.Rows[0]["btypeid"], Convert.ToDecimal(order.Rows[0]["total"]), order.Rows[0]["ReachDate"],
                    order.Rows[0]["ptypeid"], Convert.ToDecimal(order.Rows[0]["qty"]), Convert.ToDecimal(order.Rows[0]["price"]) });
        }

        /// <summary>The counted quantity of a product (and batch) in the open count 1 of 总仓, 0 when not counted yet.</summary>
        static decimal Counted(string db, string ptypeid, string jobNumber = "")
        {
            // jobNumber is empty for goods not kept in batches, so the default "" finds their row.
            DataTable rows = SampleDatabase.Query(db, "select CheckedNumber from CheckedCount where UpdateTag = 1 and KTypeID = '00001' and PtypeID = @ptypeid and jobNumber = @jobNumber",
                "@ptypeid", ptypeid, "@jobNumber", jobNumber);
            return rows.Rows.Count == 0 ? 0 : Convert.ToDecimal(rows.Rows[0][0]);
        }

        [Fact]
        public void AStockCountStoresTheCountedQuantitiesOfGoodsAndBatchesInTheOpenCount()
        {
            // These values change from run to run (200 to 259 and 40 to 49), so a save that stored
            // nothing cannot pass on what a previous run left.
            decimal water = 200 + DateTime.Now.Second, yoghurt = 40 + DateTime.Now.Minute % 10;
            Browser browser = Open(HH366, "Stock/StockCheckByhh8.aspx");
            Assert.Equal(new[] { "总仓", "2011-01-31" }, new[] { browser.Field("TBStock"), browser.Field("TBDate") });
            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6900000000011");
            Assert.Equal(240m, decimal.Parse(browser.Field("TBQty")));
            browser.Post("CommandAdd", "PDQty", water.ToString());
            browser.Post("CommandP", "TBPtype", "酸奶");
            Assert.Contains("B20110110", browser.Html);
            // Entry 0 is batch B20110101, with a book quantity of 48, even though B20110110 is
            // listed too.
            browser.PostEvent("BlockList", "0");
            Assert.Equal(48m, decimal.Parse(browser.Field("TBQty")));
            browser.Post("CommandAdd", "PDQty", yoghurt.ToString());
            browser.Post("CommandConfirm");
            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());

            // This page replaces the counted quantity with the one entered, since the stored value
            // equals this run's value.
            Assert.Equal(new[] { water, yoghurt }, new[] { Counted(HH366Db, "0000100001"), Counted(HH366Db, "0000100003", "B20110101") });
        }

        [Fact]
        public void TheHHIIStockCountAddsTheCountedQuantityToTheOpenCount()
        {
            // The value is read first because this page adds the entry to what is already counted.
            decimal before = Counted(HH2Db, "0000100001");
            Browser browser = Open(HH2, "Stock/StockCheckByhhII.aspx");
            browser.Post("CommandK", "TBStock", "总仓");
            Assert.Equal("2011-01-31", browser.Field("TBDate"));
            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6900000000011");
            Assert.Equal("240", browser.Field("TBQty"));
            browser.Post("CommandAdd", "PDQty", "230");
            browser.Post("CommandConfirm");
            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());

            Assert.Equal(before + 230, Counted(HH2Db, "0000100001"));
        }

        [Fact]
        public void TheStockCountRefusesADateBeforeTheYearStartAndAWarehouseWithoutAnOpenCount()
        {
            Browser browser = Open(HH366, "Stock/StockCheckByhh8.aspx");
            browser.Post("CommandDate");
            browser.PostEvent("Calendar1", "d20110105");
            // 2011-01-05 falls before the year start and is refused; 2011-01-31 is accepted.
            Assert.Equal(new[] { "盘点截止日期不能小于本年开始时间，请重新选择截止日期！" }, browser.Alerts());
            browser.PostEvent("Calendar1", "d20110131");
            Assert.Empty(browser.Alerts());
            browser.Post("CommandK", "TBStock", "门店");
            // 门店 has no open count, so no date is offered.
            Assert.Equal("", browser.Field("TBDate"));
            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6900000000011");
            Assert.Equal(new[] { "只能处理总量盘点模式，新盘点前，请先到后台系统上做“新盘点”的处理 " }, browser.Alerts());
        }

        [Fact]
        public void TheStockStatusShowsAProductsStockOfAWarehouseByNameOrBarcode()
        {
            Browser browser = Open(HH2, "Stock/StockStateBy8.aspx");
            Assert.Equal("总仓", browser.Field("TBStock"));
            browser.Post("CommandQurey");
            Assert.Equal(new[] { "请输入商品条码或名称，否则数据过大影响你的查询！" }, browser.Alerts());
            browser.Post("CommandQurey", "TBPtype", "酸奶");
            Assert.Contains("<td>总仓</td><td>SP003</td><td>酸奶</td><td>72</td>", browser.Html);
            Assert.Contains("<td>258</td><td>5</td><td>6</td>", browser.Html);
            browser.Post("CommandK", "TBStock", "门店");
            // TBPtype is cleared so the barcode alone selects the product.
            browser.Post("CommandQurey", "TBPtype", "", "TBCode", "6900000000011");
            // 48 × 1.5 = 72, and only rows of 门店仓 are listed.
            Assert.Contains("<td>门店仓</td><td>SP001</td><td>矿泉水</td><td>48</td><td>1.5</td><td>72</td>", browser.Html);
            Assert.DoesNotContain("总仓", browser.Html);
        }

        [Fact]
        public void TheReceivablesOfACustomerShowItsBalanceAndTheMovementsOfAPeriod()
        {
            Browser browser = Open(HH2, "Account/FArapCxListByhhII.aspx?type=ys");
            // On this page the partner is chosen with CommandU, where the HH366 page uses
            // CmdSelBase.
            browser.Post("CommandU", "txtbtypeName", "华东");
            browser.Post("CmdSearch");
            Assert.Contains("<td>KH001</td><td>华东商场</td><td>30</td><td>0</td>", browser.Html);
            browser.PostEvent("FArapCx", "0");
            browser.Post("CmdOK", "txtStartDate", "2011-01-01", "txtEndDate", "2011-12-31");
            Assert.Contains("<td>XS-20110105-0001</td><td>80</td><td>0</td><td>80</td>", browser.Html);
            // 80 − 50 = 30, the balance listed above.
            Assert.Contains("<td>XS-20110105-0001</td><td>0</td><td>50</td><td>30</td>", browser.Html);
        }

        [Fact]
        public void ThePayablesOfASupplierShowItsBalanceAndTheMovementsOfAPeriod()
        {
            Browser browser = Open(HH366, "Account/FArapCxListByhh8.aspx?type=yf");
            browser.Post("CmdSelBase", "txtbtypeName", "明达");
            browser.Post("CmdSearch");
            Assert.Contains("<td>GYS001</td><td>明达食品厂</td><td>0</td><td>200</td>", browser.Html);
            browser.PostEvent("FArapCx", "0");
            browser.Post("CmdOK", "txtStartDate", "2011-01-01", "txtEndDate", "2011-12-31");
            Assert.Contains("<td>JH-20110108-0001</td><td>200</td><td>0</td><td>200</td>", browser.Html);
            // The supplier's only movement falls in January, so a period from February has no
            // details.
            browser.Post("CmdOK", "txtStartDate", "2011-02-01", "txtEndDate", "2011-12-31");
            Assert.Equal(new[] { "该单位在该时段还没有明细！" }, browser.Alerts());
        }

        [Fact]
        public void TheProfitReportListsTheIncomeAndExpenseAccountsAndTheDetailsOfOneForADateRange()
        {
            Browser browser = Open(HH366, "Account/GainReportByhh8.aspx");
            Assert.Contains("<td>301</td><td>销售收入</td>", browser.Html);
            Assert.Contains("<td>402</td><td>办公费用</td>", browser.Html);
            browser.PostEvent("GainList", "0");
            browser.Post("CommandOk", "txtBeginDate", "2011-01-01", "txtEndDate", "2011-12-31");
            Assert.Contains("<td>XS-20110105-0001</td><td>销售单</td><td>张三</td><td>480.0000</td><td>0.0000</td><td>480.0000</td>", browser.Html);
            // The page is reopened so the account can be chosen again before a new range.
            browser.OpenMenu("Account/GainReportByhh8.aspx");
            browser.PostEvent("GainList", "0");
            browser.Post("CommandOk", "txtBeginDate", "2011-02-01", "txtEndDate", "2011-12-31");
            Assert.DoesNotContain("XS-20110105-0001", browser.Html);
        }

        [Fact]
        public void TheCashAndBankBalancesAreTheOpeningBalancesWithTheMovementsOfThePeriod()
        {
            Browser browser = Open(HH2, "Bank/CashBankByhh8.aspx");
            Assert.Contains("<td>101</td><td>现金</td><td>1000.00</td><td>450.00</td><td>1450.00</td>", browser.Html);
            // 1000 + 450 = 1450 and 5000 − 300 = 4700.
            Assert.Contains("<td>10201</td><td>工商银行</td><td>5000.00</td><td>-300.00</td><td>4700.00</td>", browser.Html);
            Assert.Contains("<td>10202</td><td>建设银行</td><td>2000.00</td><td>0.00</td><td>2000.00</td>", browser.Html);
        }

        /// <summary>The draft approval page of 张三 (the first auditor of sales and purchases) listing January 2011.</summary>
        static Browser OpenDrafts(string accountSet)
        {
            Browser browser = Open(accountSet, "Check/CHkBillHH81.aspx", "zhangsan", "111");
            browser.Post("CommandBegindate");
            // Calendar2 serves both ends of the range; the command posted just before it decides
            // which date is set.
            browser.PostEvent("Calendar2", "d20110101");
            browser.Post("CommandEnddate");
            browser.PostEvent("Calendar2", "d20110131");
            return browser;
        }

        /// <summary>The bill numbers the draft list shows.</summary>
        static string[] Numbers(Browser browser)
        {
            var numbers = new System.Collections.Generic.List<string>();
            foreach (Match m in Regex.Matches(browser.Html, "<td>((?:XS|JH)-\\d{8}-\\d{4})</td>")) numbers.Add(m.Groups[1].Value);
            return numbers.ToArray();
        }

        [Fact]
        public void TheDraftsAreListedByStateTypeAndDatesFivePerPage()
        {
            Browser browser = OpenDrafts(HH366);
            browser.Post("Command_Qurrey", "AuditState", "0", "AuditSelect", "0");
            // Drafts are listed five per page in date order; the sixth is on the next page.
            Assert.Equal(new[] { "XS-20110112-0001", "JH-20110113-0001", "XS-20110114-0001", "XS-20110115-0001", "XS-20110116-0001" }, Numbers(browser));
            Assert.Contains("<td>XS-20110112-0001</td><td>销售单</td><td>销售部</td><td>城西超市</td><td>张三</td><td>李四</td><td>240.0000</td><td>待审核</td>",
                browser.Html);
            browser.Post("CmdNextPage");
            Assert.Equal(new[] { "JH-20110117-0001" }, Numbers(browser));
            browser.Post("Command_Qurrey", "AuditState", "4", "AuditSelect", "0");
            Assert.Equal(new[] { "XS-20110112-0001" }, Numbers(browser));
            browser.Post("Command_Qurrey", "AuditState", "5", "AuditSelect", "0");
            // AuditState 5 lists drafts that are partly approved.
            Assert.Equal(new[] { "JH-20110113-0001", "XS-20110114-0001" }, Numbers(browser));
            browser.Post("Command_Qurrey", "AuditState", "0", "AuditSelect", "2");
            // AuditSelect 2 lists purchase bills only, and 1 lists sale bills only.
            Assert.Equal(new[] { "JH-20110113-0001", "JH-20110117-0001" }, Numbers(browser));
        }

        [Fact]
        public void ADraftShowsItsLinesAndAuditorsAndIsApprovedThenSentBack()
        {
            const string steps = "select v.AuditLevel, v.Audited from VchAudit v inner join DlyNdx n on n.Vchcode = v.Vchcode"
                + " where n.Number = 'XS-20110112-0001' order by v.AuditLevel";
            Browser browser = OpenDrafts(HH2);
            browser.Post("Command_Qurrey", "AuditState", "4", "AuditSelect", "1");
            Assert.Equal(new[] { "XS-20110112-0001" }, Numbers(browser));
            browser.PostEvent("draftList", "0");
            // Carriage returns are removed so the match holds whatever line ending the page
            // writes.
            Assert.Contains("一级审核人<br/>\n\n    张三", browser.Html.Replace("\r", ""));
            Assert.Contains("二级审核人<br/>\n\n    管理员", browser.Html.Replace("\r", ""));
            Assert.DoesNotContain("三级审核人", browser.Html);
            // Audit 0 approves level 1 only, and the draft leaves the waiting list.
            browser.Post("AuditSave", "Audit", "0");
            Assert.Equal(new[] { 1, 0 }, Array.ConvertAll(SampleDatabase.Query(HH2Db, steps).Select(), r => Convert.ToInt32(r["Audited"])));
            Assert.Empty(Numbers(browser));

            browser.Post("Command_Qurrey", "AuditState", "2", "AuditSelect", "1");
            Assert.Contains("<td>XS-20110112-0001</td>", browser.Html);
            Assert.Contains("<td>审核中</td>", browser.Html);
            browser.PostEvent("draftList", "0");
            // Audit 1 sends the draft back, and both levels return to 0.
            browser.Post("AuditSave", "Audit", "1");
            Assert.Equal(new[] { 0, 0 }, Array.ConvertAll(SampleDatabase.Query(HH2Db, steps).Select(), r => Convert.ToInt32(r["Audited"])));
        }

        [Fact]
        public void TheDraftListAndDetailShowTheColumnsChosenAndTheAdministratorCannotApprove()
        {
            try
            {
                Browser browser = OpenDrafts(HH366);
                browser.Post("Command_Qurrey", "AuditState", "0", "AuditSelect", "1");
                browser.Post("CmdConfig");
                // ShowConfig 1 leaves only the 序号 and number columns.
                browser.Post("ShowColumn", "ShowConfig", "1");
                Assert.Contains("<tr><th>序号</th><th>单据编号</th></tr>", browser.Html);
                browser.PostEvent("draftList", "0");
                browser.Post("CmdDetailConfig");
                browser.Post("ShowDetailColumn", "DetailConfig", "1");
                Assert.Contains("<td>绿茶</td></tr>", browser.Html);

                // The page is reopened as admin; the chosen columns are still applied.
                browser = Open(HH366, "Check/CHkBillHH81.aspx");
                Assert.Contains("<tr><th>序号</th><th>单据编号</th></tr>", browser.Html);
                browser.Post("CommandBegindate");
                browser.PostEvent("Calendar2", "d20110101");
                browser.Post("Command_Qurrey", "AuditState", "0", "AuditSelect", "1");
                browser.PostEvent("draftList", "0");
                Assert.Equal(new[] { "对不起，辉煌版管理员不能审核单据！" }, browser.Alerts());
                Assert.Contains("<td>绿茶</td></tr>", browser.Html);
                Assert.DoesNotContain("name=\"AuditSave\"", browser.Html);
            }
            finally
            {
                // This runs in finally so that a failed assertion still removes the columns chosen
                // for hh366_81.
                SampleDatabase.Execute(HH366Db, "delete from Mb_SaveConfigInfo where producttype = 'hh366_81'");
            }
        }

        /// <summary>The line of a saved bill or order: unit, quantity, price, discount and discounted amount.</summary>
        static object[] Line(string lines, string bills, string number)
        {
            // lines and bills are table names placed into the SQL text; the number is passed as a
            // parameter. The query always reads the HH II database.
            DataTable rows = SampleDatabase.Query(HH2Db, "select l.unit, l.qty, l.price, l.discount, l.discounttotal from " + lines + " l inner join " + bills
                + " n on n.Vchcode = l.Vchcode where n.Number = @number", "@number", number);
            Assert.Equal(1, rows.Rows.Count);
            DataRow r = rows.Rows[0];
            return new object[] { Convert.ToInt32(r["unit"]), Convert.ToDecimal(r["qty"]), Convert.ToDecimal(r["price"]), Convert.ToDecimal(r["discount"]),
                Convert.ToDecimal(r["discounttotal"]) };
        }

        [Fact]
        public void The2008SaleBillTakesAQuantityInSeveralUnitsAndSavesItsLines()
        {
            Browser browser = Open(HH2, "Bill/SaleBillByhh2008.aspx");
            string number = browser.Field("TBCode");
            browser.Post("CommandBtype", "TBBtype", "华东");
            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6900000000011");
            Assert.Equal(new[] { "1.8", "0.95" }, new[] { browser.Field("TBPrice"), browser.Field("TBDiscount") });
            browser.Post("cmdPriceForm");
            browser.Post("CmdSetPrice");
            // With the default choice the price stays in the base unit at 1.8.
            Assert.Equal("1.8", browser.Field("TBPrice"));
            browser.Post("CmdNum");
            browser.Post("CmdSetNum", "txtUnit1", "6", "txtUnit2", "1");
            // txtNum is in the unit whose price was chosen: the base unit here, so 6 + 24 = 30; in
            // the purchase test it is the box, so 1.25.
            Assert.Equal("30", browser.Field("txtNum"));
            browser.Post("CommandAdd");
            browser.Post("CommandConfirm");
            // Confirming is refused until the line is chosen in PtypeLists.
            Assert.Equal(new[] { "商品不能为空" }, browser.Alerts());
            browser.PostEvent("PtypeLists", "0");
            browser.Post("CommandConfirm");
            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());

            // 30 × 1.8 × 0.95 = 51.3, in unit 1.
            Assert.Equal(new object[] { 1, 30m, 1.8m, 0.95m, 51.3m }, Line("BakDly", "DlyNdx", number));
        }

        [Fact]
        public void The2008PurchaseBillTakesTheCasePriceAndAQuantityInSeveralUnits()
        {
            Browser browser = Open(HH2, "Buy/BuyBillByhh2008.aspx");
            string number = browser.Field("TBCode");
            browser.Post("CommandBtype", "TBBtype", "明达");
            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6900000000011");
            Assert.Equal(new[] { "1.2", "0.98" }, new[] { browser.Field("TBPrice"), browser.Field("TBDiscount") });
            browser.Post("CmdSetPrice");
            Assert.Contains("<option value=\"1\">箱</option>", browser.Html);
            browser.Post("CmdPrice", "SelectionListPrice", "1");
            // This is the supplier's box price of 36, not 24 × 1.2 = 28.8.
            Assert.Equal("36", browser.Field("TBPrice"));
            browser.Post("CmdNum");
            browser.Post("CmdSetNum", "txtUnit1", "6", "txtUnit2", "1");
            Assert.Equal("1.25", browser.Field("txtNum"));
            browser.Post("CommandAdd");
            browser.Post("CommandConfirm");
            Assert.Equal(new[] { "保存成功！" }, browser.Alerts());

            // 1.25 × 36 × 0.98 = 44.1.
            Assert.Equal(new object[] { 2, 1.25m, 36m, 0.98m, 44.1m }, Line("BakDly", "DlyNdx", number));

            // After a line is deleted, the lines below it keep their own goods' unit prices.
            browser.OpenMenu("Buy/BuyBillByhh2008.aspx");
            browser.Post("CommandBtype", "TBBtype", "明达");
            browser.Post("Commandbody");
            foreach (string barcode in new[] { "6900000000011", "6900000000028", "6900000000011" })
            {
                browser.Post("CommandEntryCode", "TBBar", barcode);
                browser.Post("CommandAdd");
            }
            browser.PostEvent("PtypeLists", "0");
            browser.Post("CommandDel");
            browser.PostEvent("PtypeLists", "0");
            browser.Post("CmdSetPrice");
            browser.Post("CmdPrice", "SelectionListPrice", "1");
            Assert.Equal("33.6", browser.Field("TBPrice"));
        }

        [Fact]
        public void The2008SaleOrderTakesTheCustomersCasePriceAndAQuantityInSeveralUnits()
        {
            Browser browser = Open(HH2, "Sale/SaleOrderByhh2008.aspx");
            string number = browser.Field("TBCode");
            browser.Post("CommandBtype", "TBBtype", "华东");
            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6900000000011");
            browser.Post("cmdPrice");
            browser.Post("CmdSetPrice", "SelectionListPrice", "1");
            Assert.Equal(new[] { "42", "0.9" }, new[] { browser.Field("TBPrice"), browser.Field("TBDiscount") });
            browser.Post("CmdNum");
            Assert.Equal(new[] { "0", "1" }, new[] { browser.Field("txtUnit1"), browser.Field("txtUnit2") });
            browser.Post("CmdSetNum", "txtUnit1", "6", "txtUnit2", "1");
            Assert.Equal("1.25", browser.Field("txtNum"));
            browser.Post("CommandAdd");
            browser.Post("CommandConfirm");
            Assert.Contains("保存成功！", browser.Alerts());

            // 1.25 × 42 × 0.9 = 47.25, in unit 2.
            Assert.Equal(new object[] { 2, 1.25m, 42m, 0.9m, 47.25m }, Line("BakDlyOrder", "DlyNdxOrder", number));
        }

        [Fact]
        public void The2008BillsAndOrderRefuseGoodsWithoutACustomer()
        {
            foreach (string page in new[] { "Bill/SaleBillByhh2008.aspx", "Buy/BuyBillByhh2008.aspx", "Sale/SaleOrderByhh2008.aspx" })
            {
                Browser browser = Open(HH2, page);
                browser.Post("Commandbody");
                browser.Post("CommandEntryCode", "TBBar", "6900000000011");
                Assert.Contains("请选择往来单位！", browser.Alerts());
                // The refusal leaves the customer field empty.
                Assert.Equal("", browser.Field("TBBtype"));
            }
        }

        [Fact]
        public void The2008ProfitReportShowsAnAccountsDetailsAndCashAndBankTheirBalances()
        {
            Browser browser = Open(HH2, "Account/GainReportByhh2008.aspx");
            Assert.Contains("<td>301</td><td>销售收入</td>", browser.Html);
            browser.PostEvent("GainList", "0");
            browser.Post("CommandOk", "txtBeginDate", "2011-01-01", "txtEndDate", "2011-12-31");
            Assert.Contains("<td>XS-20110105-0001</td><td>销售单</td><td>480.0000</td><td>0.0000</td><td>480.0000</td>", browser.Html);
            browser.OpenMenu("Account/GainReportByhh2008.aspx");
            browser.PostEvent("GainList", "0");
            browser.Post("CommandOk", "txtBeginDate", "2011-01-06", "txtEndDate", "2011-12-31");
            Assert.DoesNotContain("XS-20110105-0001", browser.Html);

            browser.OpenMenu("Bank/CashBankByhh2008.aspx");
            Assert.Contains("<td>101</td><td>现金</td><td>1000.00</td><td>450.00</td><td>1450.00</td>", browser.Html);
            Assert.Contains("<td>10201</td><td>工商银行</td><td>5000.00</td><td>-300.00</td><td>4700.00</td>", browser.Html);
        }

        [Fact]
        public void TheSaleBillRefusesGoodsWithoutACustomerAndCardsThatAreUnknownOrStopped()
        {
            Browser browser = Open(HH366, "Bill/SaleBillByhh8.aspx");
            browser.Post("CommandVip", "TBVip", "VIP009");
            Assert.Equal(new[] { "没有找到符合条件的会员卡。" }, browser.Alerts());
            browser.Post("CommandVip", "TBVip", "VIP003");
            Assert.Equal(new[] { "该卡无效。" }, browser.Alerts());
            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6900000000011");
            Assert.Equal(new[] { "请选择往来单位" }, browser.Alerts());
            // The refused barcode does not fill in the product.
            Assert.Equal("", browser.Field("TBPtype"));
        }
    }
}
