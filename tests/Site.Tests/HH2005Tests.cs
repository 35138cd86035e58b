using System;
using System.Data;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// The pages of the HH2005 menu, run as a phone browser runs them on the sample account set "HH2005 示例账套"
    /// (database hh2005demo), with what they stored read back from the SQL Server stand-in.
    /// </summary>
    public class HH2005Tests : IDisposable
    {
        const string AccountSet = "HH2005 示例账套", Db = "hh2005demo";
        readonly SiteSettings settings = new SiteSettings();

        public HH2005Tests()
        {
            settings.Configure("HHuang");
        }

        public void Dispose()
        {
            settings.Dispose();
        }

        /// <summary>Logs in and opens an entry of the main menu by its caption.</summary>
        static Browser Open(string menu, string user = "zhangsan", string password = "111")
        {
            Browser browser = LoginTests.LogIn(AccountSet, user, password);
            // Checking the redirect makes a failed login fail here rather than when the menu is
            // opened.
            Assert.Equal("Main.aspx", browser.RedirectTarget());
            return browser.OpenMenu(menu);
        }

        [Fact]
        public void ASaleBillWithATracedPriceASecondUnitAndABatchIsStoredAsADraftWithItsLines()
        {
            Browser browser = Open("销售单");
            // This is the number the page offers when it opens. The query below goes through
            // SavedNumber rather than using it directly.
            string number = Regex.Match(browser.Html, "M-XS-\\d{8}-\\d{4}").Value;
            Assert.Contains("value=\"张三\"", browser.Html);
            browser.Post("CommandBtype", "TBBtype", "华东");
            browser.Post("Commandbody");

            // By barcode: the price and discount the customer last got; then the second unit, a box of 24.
            browser.Post("CommandEntryCode", "TBBar", "6900000000011");
            Assert.Equal("1.8", browser.Field("TBPrice"));
            Assert.Equal("0.95", browser.Field("TBDiscount"));
            browser.Post("cmdPriceForm", "TBQty", "2");
            browser.Post("MultiUnitsCtr$CmdSetPrice", "MultiUnitsCtr$SelectionListPrice", "1");
            // The box of 24 at the traced unit price: 24 × 1.8 = 43.2.
            Assert.Equal("43.2", browser.Field("TBPrice"));
            browser.Post("CommandAdd");
            // A product kept in batches, by barcode: the second batch; then one by name.
            browser.Post("CommandEntryCode", "TBBar", "6900000000035");
            Assert.Contains("B2011B", browser.Html);
            browser.PostEvent("HHBatchControl$BatchList", "1");
            // The typed discount replaces the traced one: 3 × 5 × 0.9 = 13.5.
            browser.Post("CommandAdd", "TBQty", "3", "TBDiscount", "0.9");
            browser.Post("CommandP", "TBPtype", "绿茶");
            browser.Post("CommandAdd", "TBQty", "5");
            // 48 × 1.8 × 0.95 = 82.08, plus 13.5 for the batch line, plus 5 × 3.5 = 17.5 for the
            // tea, gives 113.08.
            Assert.Contains("<td>113.08</td>", browser.Html);
            // The last line goes; the second is changed to 4.
            browser.Post("CommandDel");
            browser.PostEvent("PtypeLists", "1");
            browser.Post("CommandAdd", "TBQty", "4");

            browser.Post("CommandConfirm");
            Assert.Contains("保存成功！", browser.Alerts());
            DataTable bill = SampleDatabase.Query(Db, "select Vchcode, vchtype, btypeid, etypeid, ktypeid, total, draft from DlyNdx where number = @n",
                "@n", browser.SavedNumber(number));
            Assert.Equal(1, bill.Rows.Count);
            // 82.08 + 18 = 100.08. A draft value of 1 means the bill is kept as a draft.
            Assert.Equal("11 0000100001 00001 00001 100.08 1", string.Join(" ", bill.Rows[0]["vchtype"], bill.Rows[0]["btypeid"],
                bill.Rows[0]["etypeid"], bill.Rows[0]["ktypeid"], Convert.ToDecimal(bill.Rows[0]["total"]).ToString("0.##"), bill.Rows[0]["draft"]));
            DataTable lines = SampleDatabase.Query(Db, "select ptypeid, qty, price, discount, discounttotal, unit, JobNumber from BakDly where Vchcode = @v order by id",
                "@v", bill.Rows[0]["Vchcode"]);
            Assert.Equal(2, lines.Rows.Count);
            // The line keeps the quantity in base units (2 boxes = 48) and the unit price 1.8,
            // with unit 2 stored next to them. The empty JobNumber leaves the trailing space.
            Assert.Equal("0000100001 48 1.8 0.95 82.08 2 ", Line(lines.Rows[0]));
            Assert.Equal("0000100003 4 5 0.9 18 1 B2011B", Line(lines.Rows[1]));
        }

        [Fact]
        public void ASaleBillNeedsACustomerAndKeepsItsDateSummaryAndTheDiscountOfAValidMemberCardOnly()
        {
            Browser browser = Open("销售单");
            string number = Regex.Match(browser.Html, "M-XS-\\d{8}-\\d{4}").Value;
            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6900000000028");
            // With no customer chosen yet, the barcode is refused.
            Assert.Equal(new[] { "请选择往来单位" }, browser.Alerts());

            browser.Post("Commandhead");
            browser.Post("CommandVip", "TBVip", "VIP002");
            Assert.Equal(new[] { "该卡已经过期停用或不存在，如果有疑问，请与VIP卡管理中心联系！" }, browser.Alerts());
            browser.Post("CommandVip", "TBVip", "VIP001");
            Assert.Equal(new[] { "会员卡操作成功。" }, browser.Alerts());
            DateTime first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            browser.Post("CommandDate");
            // The postback argument for a calendar day is "d" followed by yyyyMMdd.
            browser.PostEvent("Calendar1", "d" + first.ToString("yyyyMMdd"));
            browser.Post("CommandBtype", "TBBtype", "城西", "TBComment", "会员购物");
            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6900000000028");
            Assert.Equal("3.5", browser.Field("TBPrice"));
            Assert.Equal("0.9", browser.Field("TBDiscount"));
            browser.Post("CommandAdd", "TBQty", "10");
            browser.Post("CommandConfirm");

            Assert.Contains("保存成功！", browser.Alerts());
            DataTable bill = SampleDatabase.Query(Db, "select n.date, n.summary, n.btypeid, n.vipcardid, n.total, d.discount from DlyNdx n " +
                "inner join BakDly d on d.Vchcode = n.Vchcode where n.number = @n", "@n", browser.SavedNumber(number));
            Assert.Equal(first, Convert.ToDateTime(bill.Rows[0]["date"]));
            // 10 × 3.5 × 0.9 = 31.5, stored together with the accepted card and the typed summary.
            Assert.Equal("会员购物 0000100002 1 31.5 0.9", string.Join(" ", bill.Rows[0]["summary"], bill.Rows[0]["btypeid"], bill.Rows[0]["vipcardid"],
                Convert.ToDecimal(bill.Rows[0]["total"]).ToString("0.##"), Convert.ToDecimal(bill.Rows[0]["discount"]).ToString("0.##")));
        }

        [Fact]
        public void ASaleOrderIsStoredWithItsArrivalDateAndLines()
        {
            Browser browser = Open("销售订单");
            string number = browser.Field("TBCode");
            browser.Post("CommandArrive");
            browser.PostEvent("Calendar2", "d20270115");
            browser.Post("CommandBtype", "TBBtype", "华东", "TBComment", "月底送货");
            browser.Post("Commandbody");
            browser.Post("CommandEntryCode", "TBBar", "6900000000011");
            browser.Post("CmdSetPrice", "TBQty", "2");
            browser.Post("MultiUnitsCtr$CmdSetPrice", "MultiUnitsCtr$SelectionListPrice", "1");
            browser.Post("CommandAdd");
            browser.Post("CommandEntryCode", "TBBar", "6900000000035");
            browser.PostEvent("HHBatchControl$BatchList", "0");
            browser.Post("CommandAdd", "TBQty", "3");
            browser.Post("CommandConfirm");

            Assert.Contains("保存成功！", browser.Alerts());
            DataTable order = SampleDatabase.Query(Db, "select Vchcode, vchtype, btypeid, total, qty, summary, reachdate from DlyNdxOrder where number = @n",
                "@n", browser.SavedNumber(number));
            // 82.08 + 15 (3 × 5 with no discount typed, so 1) = 97.08. The header qty of 5 is 2 +
            // 3 as entered, while the first line stores 48 base units.
            Assert.Equal("151 0000100001 97.08 5 月底送货", string.Join(" ", order.Rows[0]["vchtype"], order.Rows[0]["btypeid"],
                Convert.ToDecimal(order.Rows[0]["total"]).ToString("0.##"), Convert.ToDecimal(order.Rows[0]["qty"]).ToString("0.##"), order.Rows[0]["summary"]));
            // reachdate comes back as a DateTime and is compared as a whole value.
            Assert.Equal(new DateTime(2027, 1, 15), order.Rows[0]["reachdate"]);
            DataTable lines = SampleDatabase.Query(Db, "select ptypeid, qty, price, discount, discounttotal, unit, JobNumber from DlyOrder where Vchcode = @v order by id",
                "@v", order.Rows[0]["Vchcode"]);
            Assert.Equal(2, lines.Rows.Count);
            Assert.Equal("0000100001 48 1.8 0.95 82.08 2 ", Line(lines.Rows[0]));
            Assert.Equal("0000100003 3 5 1 15 1 B2011A", Line(lines.Rows[1]));
        }

        [Fact]
        public void ASaleOrderNeedsALineAndATakenNumberIsReplaced()
        {
            Browser browser = Open("销售订单");
            // The typed number already belongs to a stored order.
            browser.Post("CommandBtype", "TBBtype", "城西", "TBCode", "XD-20110108-0001");
            browser.Post("CommandConfirm");
            // Confirming is refused while the order has no lines.
            Assert.Equal(new[] { "请至少选择一种商品！" }, browser.Alerts());

            browser.Post("Commandbody");
            browser.Post("CommandP", "TBPtype", "绿茶");
            browser.Post("CommandAdd", "TBQty", "6");
            browser.Post("CommandConfirm");
            string[] alerts = browser.Alerts().ToArray();
            Assert.Equal(2, alerts.Length);
            // The new order is saved under a replacement number, so the stored order keeps the
            // typed number as its only holder.
            Assert.StartsWith("单据编号XD-20110108-0001已存在，系统自动修改为M-SHD-", alerts[0]);
            Assert.Equal("保存成功！", alerts[1]);
            Assert.Equal(1, SampleDatabase.Query(Db, "select Vchcode from DlyNdxOrder where number = 'XD-20110108-0001'").Rows.Count);
            DataTable order = SampleDatabase.Query(Db, "select btypeid, total from DlyNdxOrder where number = @n", "@n", browser.SavedNumber(null));
            // 6 × 3.5 = 21, charged to 城西.
            Assert.Equal("0000100002 21", order.Rows[0]["btypeid"] + " " + Convert.ToDecimal(order.Rows[0]["total"]).ToString("0.##"));
        }

        [Fact]
        public void AStockCountNeedsACountStartedInTheBackOfficeAndStoresTheCountedQuantities()
        {
            Browser browser = Open("库存盘点");
            // 门店 has no count started in the back office, so the first product is refused.
            browser.Post("CommandK", "TBStock", "门店");
            browser.Post("Commandbody");
            browser.Post("CommandP", "TBPtype", "矿泉水");
            Assert.Equal(new[] { "只能处理总量盘点模式，新盘点前，请先到后台系统上做“新盘点”的处理 " }, browser.Alerts());

            browser.Post("Commandhead");
            browser.Post("CommandK", "TBStock", "总仓");
            // The date is taken from the open count of 总仓.
            Assert.Equal("2011-01-31", browser.Field("TBDate"));
            browser.Post("Commandbody");
            browser.Post("CommandP", "TBPtype", "矿泉水");
            // This is the book quantity offered for the count.
            Assert.Equal("240.0000", browser.Field("TBQty"));
            browser.Post("CommandAdd", "PDQty", "238");
            // A product kept in batches: its batches in the warehouse, the second one counted.
            browser.Post("CommandP", "TBPtype", "纯牛奶");
            Assert.Contains("B2011A", browser.Html);
            // Entry 1 is batch B2011B, with a book quantity of 20.
            browser.PostEvent("BlockList", "1");
            Assert.Equal("20", browser.Field("TBQty"));
            browser.Post("CommandAdd", "PDQty", "19");
            // One the back office's count has no row for.
            browser.Post("CommandP", "TBPtype", "绿茶");
            browser.Post("CommandAdd", "PDQty", "61");
            // -2 belongs to the water line: 238 counted against a book quantity of 240.
            Assert.Contains("<td>-2</td>", browser.Html);
            browser.Post("CommandConfirm");

            Assert.Contains("保存成功！", browser.Alerts());
            DataTable counted = SampleDatabase.Query(Db, "select PtypeID, jobNumber, StockQty, CheckedNumber from CheckedCount " +
                "where UpdateTag = 1 and KTypeID = '00001' and Date = '2011-01-31' order by id");
            // Rows are in id order. Batch B2011A was not counted and stays at 0. 绿茶 had no row, so
            // it comes last with its book quantity of 60.
            Assert.Equal(new[] { "0000100001  240 238", "0000100003 B2011A 40 0", "0000100003 B2011B 20 19", "0000100002  60 61" },
                new[] { Counted(counted.Rows[0]), Counted(counted.Rows[1]), Counted(counted.Rows[2]), Counted(counted.Rows[3]) });
        }

        [Fact]
        public void TheStockStatusListsTheChosenWarehousesShareOfEachFoundProduct()
        {
            Browser browser = Open("库存状况");
            browser.Post("CommandQurey", "TBStock", "总仓");
            // A warehouse alone is refused; a code or name must be given.
            Assert.Equal(new[] { "请输入商品条码或名称，否则数据过大影响你的查询！" }, browser.Alerts());
            // The operator's default warehouse, every product whose code has SP.
            browser.Post("CommandQurey", "TBCode", "SP");
            // 240 × 1.2 = 288 and 60 × 3.0667 ≈ 184.
            Assert.Contains("<td>总仓</td><td>SP001</td><td>矿泉水</td><td>240</td><td>1.2</td><td>288</td>", browser.Html);
            Assert.Contains("<td>总仓</td><td>SP003</td><td>纯牛奶</td><td>60</td><td>3.0667</td><td>184</td>", browser.Html);
            // The totals cover every product whose code contains SP, not only the two rows above.
            // 360 − 300 and 592 − 472 leave 60 and 120 for the rest.
            Assert.Contains("<td>360</td><td></td><td>592</td>", browser.Html);

            browser.Post("ChooseStock", "TBStock", "仓");
            browser.PostEvent("HHStockList", "1");
            // TBCode is cleared, otherwise SP would still narrow the search. 绿茶 does not contain
            // 水, so it drops out.
            browser.Post("CommandQurey", "TBCode", "", "TBPtype", "水");
            // 48 × 1.2 = 57.6.
            Assert.Contains("<td>门店仓</td><td>SP001</td><td>矿泉水</td><td>48</td><td>1.2</td><td>57.6</td>", browser.Html);
            Assert.DoesNotContain("绿茶", browser.Html);
        }

        [Fact]
        public void ReceivablesAndPayablesShowTheBalanceAndTheBillsWithTheRunningBalance()
        {
            Browser browser = Open("应收款");
            browser.Post("CmdSelBase", "txtbtypeName", "城西");
            browser.Post("CmdSearch");
            // 城西 has no receivable in this set.
            Assert.Equal(new[] { "数据库中没有符合要求的数据" }, browser.Alerts());
            // A name typed over the chosen partner's is not searched as that partner.
            browser.Post("CmdSearch", "txtbtypeName", "华东商场");
            Assert.Equal(new[] { "请选择正确的单位名称或者单位编码！" }, browser.Alerts());

            browser.Post("CmdSelBase", "txtbtypeName", "华东");
            browser.Post("CmdSearch");
            Assert.Contains("<td>KH001</td><td>华东商场</td><td>400</td><td>0</td>", browser.Html);
            browser.PostEvent("FArapCx", "0");
            browser.Post("CmdOK");
            // The running balance is 600 after the sale and 600 − 200 = 400 after the receipt.
            Assert.Matches("XS-20110115-0001</td><td>600</td><td>0</td><td>600</td>.*SK-20110120-0001</td><td>0</td><td>200</td><td>400</td>",
                browser.Html.Replace("\n", ""));
            browser.Post("CmdStart");
            browser.PostEvent("Calendar1", "d20110116");
            browser.Post("CmdOK");
            Assert.DoesNotContain("XS-20110115-0001", browser.Html);
            // Starting from 2011-01-16 the sale drops out of the list, yet the receipt still ends
            // at 400. The earlier sale is carried in the opening balance.
            Assert.Contains("SK-20110120-0001</td><td>0</td><td>200</td><td>400</td>", browser.Html);

            browser.OpenMenu("应付款");
            browser.Post("CmdSelBase", "txtbtypeName", "明达");
            browser.Post("CmdSearch");
            Assert.Contains("<td>GYS001</td><td>明达食品厂</td><td>0</td><td>150</td>", browser.Html);
            browser.PostEvent("FArapCx", "0");
            browser.Post("CmdOK");
            // The balance column is headed as a payable on this page.
            Assert.Contains("<th>应付余额</th>", browser.Html);
            Assert.Contains("JH-20110125-0001</td><td>150</td><td>0</td><td>150</td>", browser.Html);
        }

        [Fact]
        public void TheProfitReportShowsTheBillsOfAnIncomeOrExpenseAccountBetweenTwoDates()
        {
            Browser browser = Open("经营利润");
            Assert.Contains("<td>301</td><td>销售收入</td>", browser.Html);
            browser.PostEvent("GainList", "0");
            browser.Post("CommandOk");
            // The running total is 480, then 480 + 600 = 1080.
            Assert.Matches("XS-20110105-0001</td><td>销售单</td><td>480</td><td>0.0000</td><td>480</td>.*" +
                "XS-20110115-0001</td><td>销售单</td><td>600</td><td>0.0000</td><td>1080</td>", browser.Html.Replace("\n", ""));

            browser.Post("Command1");
            browser.OpenMenu("经营利润");
            // Entry 3 is 402 办公费用.
            browser.PostEvent("GainList", "3");
            browser.Post("CmdEDate");
            browser.PostEvent("Calendar2", "d20110109");
            browser.Post("CommandOk");
            // Account 402 has no bills up to 2011-01-09.
            Assert.Equal(new[] { "无信息" }, browser.Alerts());
            Assert.Contains("<td>402</td><td>办公费用</td>", browser.Html);
        }

        [Fact]
        public void CashAndBankListsEachAccountsOpeningBalanceMovementsAndBalance()
        {
            Browser browser = Open("现金银行");
            // Opening balance plus movement gives the balance: 1000 + 430 = 1430 and 5000 − 100 =
            // 4900.
            Assert.Contains("<td>101</td><td>现金</td><td>1000.00</td><td>430.00</td><td>1430.00</td>", browser.Html);
            Assert.Contains("<td>10201</td><td>工商银行</td><td>5000.00</td><td>-100.00</td><td>4900.00</td>", browser.Html);
            Assert.Contains("<td>10202</td><td>建设银行</td><td>2000.00</td><td>0.00</td><td>2000.00</td>", browser.Html);
            // Only cash and bank accounts are listed.
            Assert.DoesNotContain("应收账款", browser.Html);
        }

        /// <summary>Opens the draft approval page with the drafts from 2011-01-01 on, in the columns it shows when none are chosen.</summary>
        static Browser OpenDrafts(string user, string password)
        {
            // This clears the columns saved for hh2005, so the page starts with its default
            // columns whatever an earlier test chose.
            SampleDatabase.Execute(Db, "delete from Mb_SaveConfigInfo where producttype = 'hh2005'");
            Browser browser = Open("单据审核", user, password);
            browser.Post("CommandBegindate");
            browser.PostEvent("Calendar2", "d20110101");
            return browser;
        }

        static string Audited(string number)
        {
            DataTable steps = SampleDatabase.Query(Db, "select a.Audited from VchAudit a inner join DlyNdx n on n.Vchcode = a.Vchcode where n.number = @n order by a.AuditLevel",
                "@n", number);
            // Only the first two levels are read, and the approval test asserts exactly two
            // approvers.
            return string.Join(" ", steps.Rows[0][0], steps.Rows[1][0]);
        }

        [Fact]
        public void ADraftWaitingForTheOperatorShowsItsLinesAndApproversAndIsApprovedAndSentBack()
        {
            Browser browser = OpenDrafts("zhangsan", "111");
            // AuditSelect 2 lists purchase bills only.
            browser.Post("Command_Qurrey", "AuditSelect", "2");
            Assert.Contains("JH-20110113-0001", browser.Html);
            Assert.DoesNotContain("XS-20110112-0001", browser.Html);
            // AuditState 4 lists drafts still waiting for approval, and 5 lists those partly
            // approved.
            browser.Post("Command_Qurrey", "AuditSelect", "0", "AuditState", "4");
            Assert.Contains("<td>XS-20110112-0001</td><td>销售单</td><td>城西超市</td><td>张三</td><td>李四</td><td>销售部</td><td>240.0000</td><td>城西超市销售</td><td>待审核</td>", browser.Html);
            Assert.DoesNotContain("JH-20110113-0001", browser.Html);

            browser.PostEvent("draftList", "0");
            Assert.Contains("SP001</a></td><td>矿泉水</td><td>120.0000</td><td>2.0000</td><td>1.0000</td><td>240.0000</td>", browser.Html);
            Assert.Matches("一级审核人.*张三.*二级审核人.*管理员", browser.Html.Replace("\n", ""));
            Assert.DoesNotContain("三级审核人", browser.Html);
            // AuditPass 0 approves: level 1 becomes 1, level 2 (管理员) stays 0, and the draft leaves
            // the waiting list.
            browser.Post("command1", "AuditPass", "0");
            Assert.Equal("1 0", Audited("XS-20110112-0001"));
            Assert.DoesNotContain("XS-20110112-0001", browser.Html);

            browser.Post("Command_Qurrey", "AuditState", "5");
            Assert.Contains("<td>XS-20110112-0001</td><td>销售单</td><td>城西超市</td><td>张三</td><td>李四</td><td>销售部</td><td>240.0000</td><td>城西超市销售</td><td>审核中</td>", browser.Html);
            browser.PostEvent("draftList", "0");
            // AuditPass 1 sends the draft back, and both levels return to 0.
            browser.Post("command1", "AuditPass", "1");
            Assert.Equal("0 0", Audited("XS-20110112-0001"));
        }

        [Fact]
        public void TheAdministratorCannotApproveADraftAndTheChosenColumnsAreKept()
        {
            Browser browser = OpenDrafts("admin", "123");
            browser.Post("Command_Qurrey", "AuditState", "2");
            browser.PostEvent("draftList", "0");
            // admin is refused, but the draft's lines are still shown, without the approve button.
            Assert.Equal(new[] { "辉煌版管理员不能审核单据" }, browser.Alerts());
            Assert.Contains("SP002", browser.Html);
            Assert.DoesNotContain("name=\"command1\"", browser.Html);

            browser.Post("command5");
            browser.Post("command2");
            browser.Post("ShowComumn", "ShowConfig", "1");
            // The column choice is saved in Mb_SaveConfigInfo under hh2005 and is applied again
            // when the page is reopened.
            browser.Post("Hide");
            browser.OpenMenu("单据审核");
            browser.Post("CommandBegindate");
            browser.PostEvent("Calendar2", "d20110101");
            browser.Post("Command_Qurrey");
            Assert.Contains("<tr><th>序号</th><th>单据编号</th></tr>", browser.Html);
            Assert.Contains("<td>JH-20110113-0001</td></tr>", browser.Html);
            // This removes the saved choice so later tests see the default columns.
            SampleDatabase.Execute(Db, "delete from Mb_SaveConfigInfo where producttype = 'hh2005'");
        }

        static string Counted(DataRow row)
        {
            // The "0.##" format drops the trailing zeros of decimal columns, so 238.0000 reads
            // 238. An empty jobNumber leaves two spaces.
            return string.Join(" ", row["PtypeID"], row["jobNumber"], Convert.ToDecimal(row["StockQty"]).ToString("0.##"),
                Convert.ToDecimal(row["CheckedNumber"]).ToString("0.##"));
        }

        static string Line(DataRow row)
        {
            return string.Join(" ", row["ptypeid"], Convert.ToDecimal(row["qty"]).ToString("0.##"), Convert.ToDecimal(row["price"]).ToString("0.##"),
                Convert.ToDecimal(row["discount"]).ToString("0.##"), Convert.ToDecimal(row["discounttotal"]).ToString("0.##"), row["unit"], row["JobNumber"]);
        }
    }
}
