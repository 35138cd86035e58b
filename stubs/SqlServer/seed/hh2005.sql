-- Sample data for the SQL Server stand-in (not main code): the HH2005 product's own tables that the mobile
-- site's login, menu, operator, rights, bill-number and trial code reads, and the tables and procedures
-- of its sale bill, profit, cash-and-bank and draft-audit pages, with a few rows. A bill saved from the
-- phone is a draft: DlyNdx with draft = 1, its lines in BakDly. Run into the sample hh2005 account
-- database before web/db/hh/hh2005.sql; re-runnable.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'sysdata')
CREATE TABLE sysdata (subno int NOT NULL, SubName varchar(50) NOT NULL, SubValue nvarchar(100) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'employee')
CREATE TABLE employee (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, deleted int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'stock')
CREATE TABLE stock (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, name nvarchar(50) NOT NULL DEFAULT '', Namepy varchar(50) NOT NULL DEFAULT '',
	sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'btype')
CREATE TABLE btype (typeid varchar(50) NOT NULL PRIMARY KEY, ParId varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptype')
CREATE TABLE ptype (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, barcode varchar(50) NOT NULL DEFAULT '', Unit1 nvarchar(10) NOT NULL DEFAULT '',
	Unit2 nvarchar(10) NOT NULL DEFAULT '', UnitRate1 decimal(18, 4) NOT NULL DEFAULT 0,
	sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0, Namepy varchar(50) NOT NULL DEFAULT '',
	preprice1 decimal(18, 4) NOT NULL DEFAULT 0, costmode int NOT NULL DEFAULT 0, LSSERIAL int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'BakDly')
CREATE TABLE BakDly (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, date datetime NOT NULL, Vchcode int NOT NULL DEFAULT 0,
	vchtype int NOT NULL DEFAULT 0, ptypeid varchar(50) NOT NULL DEFAULT '', btypeid varchar(50) NOT NULL DEFAULT '',
	etypeid varchar(50) NOT NULL DEFAULT '', ktypeid varchar(50) NOT NULL DEFAULT '', atypeid varchar(50) NOT NULL DEFAULT '',
	qty decimal(18, 4) NOT NULL DEFAULT 0, price decimal(18, 4) NOT NULL DEFAULT 0, discount decimal(18, 4) NOT NULL DEFAULT 1,
	discountprice decimal(18, 4) NOT NULL DEFAULT 0, total decimal(18, 4) NOT NULL DEFAULT 0,
	discounttotal decimal(18, 4) NOT NULL DEFAULT 0, unit int NOT NULL DEFAULT 1, costmode int NOT NULL DEFAULT 0,
	GoodsOrder int NOT NULL DEFAULT 0, JobNumber varchar(20) NOT NULL DEFAULT '', OutFactoryDate varchar(20) NOT NULL DEFAULT '',
	costprice decimal(18, 4) NOT NULL DEFAULT 0, costtotal decimal(18, 4) NOT NULL DEFAULT 0, PStutas int NOT NULL DEFAULT 0,
	comment nvarchar(200) NOT NULL DEFAULT '')
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'DlyNdx')
CREATE TABLE DlyNdx (Vchcode int IDENTITY(1, 1) NOT NULL PRIMARY KEY, number varchar(50) NOT NULL, date datetime NULL,
	vchtype int NOT NULL DEFAULT 0, btypeid varchar(50) NOT NULL DEFAULT '', etypeid varchar(50) NOT NULL DEFAULT '',
	ktypeid varchar(50) NOT NULL DEFAULT '', dtypeid varchar(50) NOT NULL DEFAULT '', total decimal(18, 4) NOT NULL DEFAULT 0,
	summary nvarchar(200) NOT NULL DEFAULT '', draft int NOT NULL DEFAULT 0, inputno varchar(50) NOT NULL DEFAULT '',
	vipcardid int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'DlyNdxOrder')
CREATE TABLE DlyNdxOrder (Vchcode int IDENTITY(1, 1) NOT NULL PRIMARY KEY, number varchar(50) NOT NULL, date datetime NULL,
	vchtype int NOT NULL DEFAULT 151, btypeid varchar(50) NOT NULL DEFAULT '', etypeid varchar(50) NOT NULL DEFAULT '',
	ktypeid varchar(50) NOT NULL DEFAULT '', total decimal(18, 4) NOT NULL DEFAULT 0, qty decimal(18, 4) NOT NULL DEFAULT 0,
	summary nvarchar(200) NOT NULL DEFAULT '', inputno varchar(50) NOT NULL DEFAULT '', reachdate datetime NOT NULL DEFAULT '')
-- Lines of the orders (DlyNdxOrder.Vchcode); unit 2 = entered in the second unit, qty in the first.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'DlyOrder')
CREATE TABLE DlyOrder (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, Vchcode int NOT NULL, date datetime NOT NULL,
	ptypeid varchar(50) NOT NULL, btypeid varchar(50) NOT NULL DEFAULT '', etypeid varchar(50) NOT NULL DEFAULT '',
	ktypeid varchar(50) NOT NULL DEFAULT '', qty decimal(18, 4) NOT NULL DEFAULT 0, price decimal(18, 4) NOT NULL DEFAULT 0,
	discount decimal(18, 4) NOT NULL DEFAULT 1, discountprice decimal(18, 4) NOT NULL DEFAULT 0, total decimal(18, 4) NOT NULL DEFAULT 0,
	discounttotal decimal(18, 4) NOT NULL DEFAULT 0, unit int NOT NULL DEFAULT 1, costmode int NOT NULL DEFAULT 0,
	GoodsOrder int NOT NULL DEFAULT 0, JobNumber varchar(20) NOT NULL DEFAULT '', costprice decimal(18, 4) NOT NULL DEFAULT 0,
	costtotal decimal(18, 4) NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'vipcardtypes')
CREATE TABLE vipcardtypes (cardtypeid int NOT NULL PRIMARY KEY, cardkind nvarchar(50) NOT NULL, discount decimal(18, 4) NOT NULL,
	LimitCount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'vipcards')
CREATE TABLE vipcards (cardid int NOT NULL PRIMARY KEY, cardno varchar(50) NOT NULL, btypeid varchar(50) NOT NULL,
	cardtypeid int NOT NULL, ValidDate datetime NOT NULL, usedcount int NOT NULL DEFAULT 0, CardState int NOT NULL DEFAULT 0)
-- Stock of a product in a warehouse, one row a batch (GoodsOrder; JobNumber = batch number) for products
-- kept by batch (ptype.costmode 3); the price each customer last paid (price tracking).
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'GoodsStocks')
CREATE TABLE GoodsStocks (GoodsOrder int IDENTITY(1, 1) NOT NULL PRIMARY KEY, ptypeid varchar(50) NOT NULL,
	ktypeid varchar(50) NOT NULL, qty decimal(18, 4) NOT NULL DEFAULT 0, price decimal(18, 4) NOT NULL DEFAULT 0,
	total decimal(18, 4) NOT NULL DEFAULT 0, JobNumber varchar(20) NOT NULL DEFAULT '', OutFactoryDate varchar(20) NOT NULL DEFAULT '')
-- Stock counts: the back office starts a count of a warehouse (UpdateTag, its date) with a row a product
-- (and batch) holding the book quantity StockQty and amount Total; CheckedNumber is the counted quantity.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'CheckedCount')
CREATE TABLE CheckedCount (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, UpdateTag int NOT NULL, KTypeID varchar(50) NOT NULL,
	Date datetime NOT NULL, PtypeID varchar(50) NOT NULL, jobNumber varchar(20) NOT NULL DEFAULT '',
	OutFactoryDate varchar(20) NOT NULL DEFAULT '', GoodsNO int NOT NULL DEFAULT 0, CostMode int NOT NULL DEFAULT 0,
	StockQty decimal(18, 4) NOT NULL DEFAULT 0, Total decimal(18, 4) NOT NULL DEFAULT 0,
	CheckedNumber decimal(18, 4) NOT NULL DEFAULT 0, etypeid varchar(50) NOT NULL DEFAULT '', checkedmode int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'price')
CREATE TABLE price (BtypeID varchar(50) NOT NULL, PtypeID varchar(50) NOT NULL, saleprice decimal(18, 4) NOT NULL DEFAULT 0,
	salediscount decimal(18, 4) NOT NULL DEFAULT 1, CostPrice decimal(18, 4) NOT NULL DEFAULT 0, buydiscount decimal(18, 4) NOT NULL DEFAULT 1)
-- Accounts (5 characters a level; total00 = opening balance), departments, bill types (vchtype 0 = the
-- class of all bills; comment '1' = audited on the phone), the account lines of posted bills and the
-- audit steps of draft bills (one row a level with its auditor; Audited = 1 once passed).
-- Bills: DlyNdx.draft = 1 for a draft, not posted yet.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'atype')
CREATE TABLE atype (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0,
	total00 decimal(18, 4) NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'dtype')
CREATE TABLE dtype (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'vchtype')
CREATE TABLE vchtype (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, vchtype int NOT NULL,
	fullname nvarchar(50) NOT NULL, name nvarchar(50) NOT NULL, sonnum int NOT NULL DEFAULT 0, comment varchar(10) NOT NULL DEFAULT '')
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'dlya')
CREATE TABLE dlya (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, Vchcode int NOT NULL, date datetime NOT NULL,
	atypeid varchar(50) NOT NULL, btypeid varchar(50) NOT NULL DEFAULT '', etypeid varchar(50) NOT NULL DEFAULT '',
	total decimal(18, 4) NOT NULL DEFAULT 0, comment nvarchar(200) NOT NULL DEFAULT '')
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'VchAudit')
CREATE TABLE VchAudit (Vchcode int NOT NULL, AuditLevel int NOT NULL, etypeid varchar(50) NOT NULL, Audited int NOT NULL DEFAULT 0)
-- The audit steps each bill type goes through (its approvers by level), and which columns the bill
-- line lists of each bill type show (Vch<type>_Dis = 1), in the order of [Order].
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'VchAuditFlow')
CREATE TABLE VchAuditFlow (Vchtype int NOT NULL, AuditLevel int NOT NULL, etypeid varchar(50) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'Vchcon')
CREATE TABLE Vchcon ([Order] int NOT NULL PRIMARY KEY, DisName nvarchar(50) NOT NULL,
	Vch11_Self int NOT NULL DEFAULT 1, Vch11_Fix int NOT NULL DEFAULT 0, Vch11_Dis int NOT NULL DEFAULT 1,
	Vch34_Self int NOT NULL DEFAULT 1, Vch34_Fix int NOT NULL DEFAULT 0, Vch34_Dis int NOT NULL DEFAULT 1,
	Vch45_Self int NOT NULL DEFAULT 1, Vch45_Fix int NOT NULL DEFAULT 0, Vch45_Dis int NOT NULL DEFAULT 1,
	Vch6_Self int NOT NULL DEFAULT 1, Vch6_Fix int NOT NULL DEFAULT 0, Vch6_Dis int NOT NULL DEFAULT 1,
	Vch151_Self int NOT NULL DEFAULT 1, Vch151_Fix int NOT NULL DEFAULT 0, Vch151_Dis int NOT NULL DEFAULT 1)
GO

IF NOT EXISTS (SELECT * FROM sysdata WHERE SubName = 'DOG_DOGNO')
BEGIN
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (1, 'DOG_DOGNO', 'HH-000001')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (2, 'DOG_AREA', N'示例地区')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (3, 'companyfullname', N'示例商贸有限公司')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (4, 'address', N'示例路1号')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (5, 'tel', '010-00000000')
END
IF NOT EXISTS (SELECT * FROM employee)
BEGIN
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00000', '00000', 'admin', N'管理员')
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00001', '00000', 'zhangsan', N'张三')
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00002', '00000', 'lisi', N'李四')
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00003', '00000', 'wangwu', N'王五')
	INSERT INTO employee (typeid, parid, usercode, fullname, deleted) VALUES ('00004', '00000', 'zhaoliu', N'赵六', 1)
END
IF NOT EXISTS (SELECT * FROM stock)
BEGIN
	INSERT INTO stock (typeid, parid, usercode, fullname, name, Namepy) VALUES ('00001', '00000', 'K01', N'总仓', N'总仓', 'ZC')
	INSERT INTO stock (typeid, parid, usercode, fullname, name, Namepy) VALUES ('00002', '00000', 'K02', N'门店仓', N'门店仓', 'MDC')
END
IF NOT EXISTS (SELECT * FROM btype)
BEGIN
	INSERT INTO btype (typeid, ParId, usercode, fullname, sonnum, soncount) VALUES ('00001', '00000', 'KH', N'客户', 2, 2)
	INSERT INTO btype (typeid, ParId, usercode, fullname) VALUES ('0000100001', '00001', 'KH001', N'华东商场')
	INSERT INTO btype (typeid, ParId, usercode, fullname) VALUES ('0000100002', '00001', 'KH002', N'城西超市')
	INSERT INTO btype (typeid, ParId, usercode, fullname, sonnum, soncount) VALUES ('00002', '00000', 'GYS', N'供应商', 1, 1)
	INSERT INTO btype (typeid, ParId, usercode, fullname) VALUES ('0000200001', '00002', 'GYS001', N'明达食品厂')
END
IF NOT EXISTS (SELECT * FROM ptype)
BEGIN
	INSERT INTO ptype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00001', '00000', 'SP', N'饮料', 3, 3)
	INSERT INTO ptype (typeid, parid, usercode, fullname, barcode, Unit1, Unit2, UnitRate1, Namepy, preprice1)
		VALUES ('0000100001', '00001', 'SP001', N'矿泉水', '6900000000011', N'瓶', N'箱', 24, 'KQS', 2)
	INSERT INTO ptype (typeid, parid, usercode, fullname, barcode, Unit1, Unit2, UnitRate1, Namepy, preprice1)
		VALUES ('0000100002', '00001', 'SP002', N'绿茶', '6900000000028', N'瓶', N'箱', 12, 'LC', 3.5)
	INSERT INTO ptype (typeid, parid, usercode, fullname, barcode, Unit1, Unit2, UnitRate1, Namepy, preprice1, costmode)
		VALUES ('0000100003', '00001', 'SP003', N'纯牛奶', '6900000000035', N'盒', N'件', 20, 'CNN', 5, 3)
END
IF NOT EXISTS (SELECT * FROM GoodsStocks)
BEGIN
	INSERT INTO GoodsStocks (ptypeid, ktypeid, qty, price, total) VALUES ('0000100001', '00001', 240, 1.2, 288)
	INSERT INTO GoodsStocks (ptypeid, ktypeid, qty, price, total) VALUES ('0000100002', '00001', 60, 2, 120)
	INSERT INTO GoodsStocks (ptypeid, ktypeid, qty, price, total) VALUES ('0000100001', '00002', 48, 1.2, 57.6)
	INSERT INTO GoodsStocks (ptypeid, ktypeid, qty, price, total, JobNumber, OutFactoryDate)
		VALUES ('0000100003', '00001', 40, 3, 120, 'B2011A', '2011-01-03')
	INSERT INTO GoodsStocks (ptypeid, ktypeid, qty, price, total, JobNumber, OutFactoryDate)
		VALUES ('0000100003', '00001', 20, 3.2, 64, 'B2011B', '2011-02-10')
END
IF NOT EXISTS (SELECT * FROM price)
	INSERT INTO price (BtypeID, PtypeID, saleprice, salediscount) VALUES ('0000100001', '0000100001', 1.8, 0.95)
-- The count the back office started for 总仓 on 2011-01-31 (绿茶 came in after it).
IF NOT EXISTS (SELECT * FROM CheckedCount)
BEGIN
	INSERT INTO CheckedCount (UpdateTag, KTypeID, Date, PtypeID, StockQty, Total) VALUES (1, '00001', '2011-01-31', '0000100001', 240, 288)
	INSERT INTO CheckedCount (UpdateTag, KTypeID, Date, PtypeID, jobNumber, OutFactoryDate, CostMode, StockQty, Total)
		VALUES (1, '00001', '2011-01-31', '0000100003', 'B2011A', '2011-01-03', 3, 40, 120)
	INSERT INTO CheckedCount (UpdateTag, KTypeID, Date, PtypeID, jobNumber, OutFactoryDate, CostMode, StockQty, Total)
		VALUES (1, '00001', '2011-01-31', '0000100003', 'B2011B', '2011-02-10', 3, 20, 64)
END
IF NOT EXISTS (SELECT * FROM DlyNdxOrder)
BEGIN
	INSERT INTO DlyNdxOrder (number, date, btypeid, etypeid, ktypeid, total, qty, reachdate)
		VALUES ('XD-20110108-0001', '2011-01-08', '0000100001', '00001', '00001', 84, 24, '2011-01-10')
	INSERT INTO DlyOrder (Vchcode, date, ptypeid, btypeid, etypeid, ktypeid, qty, price, discountprice, total, discounttotal)
		SELECT Vchcode, date, '0000100002', btypeid, etypeid, ktypeid, 24, 3.5, 3.5, 84, 84 FROM DlyNdxOrder WHERE number = 'XD-20110108-0001'
END
IF NOT EXISTS (SELECT * FROM BakDly)
	INSERT INTO BakDly (date) VALUES ('2011-01-01')
IF NOT EXISTS (SELECT * FROM vipcardtypes)
	INSERT INTO vipcardtypes (cardtypeid, cardkind, discount) VALUES (1, N'金卡', 90)
IF NOT EXISTS (SELECT * FROM vipcards)
BEGIN
	INSERT INTO vipcards (cardid, cardno, btypeid, cardtypeid, ValidDate) VALUES (1, 'VIP001', '0000100001', 1, '2030-12-31')
	INSERT INTO vipcards (cardid, cardno, btypeid, cardtypeid, ValidDate, CardState) VALUES (2, 'VIP002', '0000100002', 1, '2030-12-31', 1)
END
GO

-- System values of the profit and cash pages, accounts, departments, bill types, three posted bills with
-- their account lines (cash and bank balances, income and expenses) and three drafts at different audit
-- steps of sales and purchases (张三, then 管理员): one waiting for 张三, one passed by 张三 and waiting for
-- 管理员, one passed by both.
IF NOT EXISTS (SELECT * FROM sysdata WHERE SubName = 'startdate')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (6, 'startdate', '2011-01-01')
IF NOT EXISTS (SELECT * FROM sysdata WHERE SubName = 'Period')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (7, 'Period', '1')
IF NOT EXISTS (SELECT * FROM atype)
BEGIN
	INSERT INTO atype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00001', '00000', '1', N'资产类', 3, 4)
	INSERT INTO atype (typeid, parid, usercode, fullname, total00) VALUES ('0000100001', '00001', '101', N'现金', 1000)
	INSERT INTO atype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('0000100002', '00001', '102', N'银行存款', 2, 2)
	INSERT INTO atype (typeid, parid, usercode, fullname, total00) VALUES ('000010000200001', '0000100002', '10201', N'工商银行', 5000)
	INSERT INTO atype (typeid, parid, usercode, fullname, total00) VALUES ('000010000200002', '0000100002', '10202', N'建设银行', 2000)
	INSERT INTO atype (typeid, parid, usercode, fullname) VALUES ('0000100005', '00001', '113', N'应收账款')
	INSERT INTO atype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00002', '00000', '2', N'负债类', 1, 1)
	INSERT INTO atype (typeid, parid, usercode, fullname) VALUES ('0000200001', '00002', '201', N'应付账款')
	INSERT INTO atype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00003', '00000', '3', N'收入类', 2, 2)
	INSERT INTO atype (typeid, parid, usercode, fullname) VALUES ('0000300001', '00003', '301', N'销售收入')
	INSERT INTO atype (typeid, parid, usercode, fullname) VALUES ('0000300002', '00003', '302', N'其他收入')
	INSERT INTO atype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00004', '00000', '4', N'费用类', 2, 2)
	INSERT INTO atype (typeid, parid, usercode, fullname) VALUES ('0000400001', '00004', '401', N'销售成本')
	INSERT INTO atype (typeid, parid, usercode, fullname) VALUES ('0000400002', '00004', '402', N'办公费用')
END
IF NOT EXISTS (SELECT * FROM dtype)
BEGIN
	INSERT INTO dtype (typeid, parid, usercode, fullname) VALUES ('00001', '00000', 'D01', N'销售部')
	INSERT INTO dtype (typeid, parid, usercode, fullname) VALUES ('00002', '00000', 'D02', N'采购部')
END
IF NOT EXISTS (SELECT * FROM vchtype)
BEGIN
	INSERT INTO vchtype (typeid, parid, vchtype, fullname, name, sonnum) VALUES ('00001', '00000', 0, N'所有单据', N'所有单据', 10)
	INSERT INTO vchtype (typeid, parid, vchtype, fullname, name, comment) VALUES ('0000100001', '00001', 11, N'销售单', N'销售单', '1')
	INSERT INTO vchtype (typeid, parid, vchtype, fullname, name, comment) VALUES ('0000100002', '00001', 34, N'进货单', N'进货单', '1')
	INSERT INTO vchtype (typeid, parid, vchtype, fullname, name, comment) VALUES ('0000100003', '00001', 45, N'销售退货单', N'销售退货单', '1')
	INSERT INTO vchtype (typeid, parid, vchtype, fullname, name, comment) VALUES ('0000100004', '00001', 6, N'进货退货单', N'进货退货单', '1')
	INSERT INTO vchtype (typeid, parid, vchtype, fullname, name, comment) VALUES ('0000100005', '00001', 151, N'销售订单', N'销售订单', '1')
	INSERT INTO vchtype (typeid, parid, vchtype, fullname, name, comment) VALUES ('0000100006', '00001', 36, N'费用单', N'费用单', '1')
	INSERT INTO vchtype (typeid, parid, vchtype, fullname, name, comment) VALUES ('0000100007', '00001', 93, N'其他收入单', N'其他收入单', '1')
	INSERT INTO vchtype (typeid, parid, vchtype, fullname, name, comment) VALUES ('0000100008', '00001', 125, N'库存盘点单', N'库存盘点单', '0')
	INSERT INTO vchtype (typeid, parid, vchtype, fullname, name) VALUES ('0000100009', '00001', 4, N'收款单', N'收款单')
	INSERT INTO vchtype (typeid, parid, vchtype, fullname, name) VALUES ('0000100010', '00001', 66, N'付款单', N'付款单')
END
IF NOT EXISTS (SELECT * FROM DlyNdx WHERE number = 'XS-20110105-0001')
BEGIN
	INSERT INTO DlyNdx (number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('XS-20110105-0001', '2011-01-05', 11, '0000100001', '00001', '00001', '00001', 480, N'华东商场销售', 0)
	INSERT INTO DlyNdx (number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('JH-20110106-0001', '2011-01-06', 34, '0000200001', '00001', '00001', '00002', 300, N'明达食品厂进货', 0)
	INSERT INTO DlyNdx (number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('FY-20110110-0001', '2011-01-10', 36, '', '00002', '', '00001', 50, N'办公用品', 0)
	INSERT INTO DlyNdx (number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('XS-20110112-0001', '2011-01-12', 11, '0000100002', '00002', '00002', '00001', 240, N'城西超市销售', 1)
	INSERT INTO DlyNdx (number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('JH-20110113-0001', '2011-01-13', 34, '0000200001', '00001', '00001', '00002', 120, N'明达食品厂进货', 1)
	INSERT INTO DlyNdx (number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('XS-20110114-0001', '2011-01-14', 11, '0000100001', '00001', '00001', '00001', 96, N'华东商场销售', 1)
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '0000300001', btypeid, etypeid, 480 FROM DlyNdx WHERE number = 'XS-20110105-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '0000100001', btypeid, etypeid, 480 FROM DlyNdx WHERE number = 'XS-20110105-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '0000400001', btypeid, etypeid, 300 FROM DlyNdx WHERE number = 'XS-20110105-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '000010000200001', btypeid, etypeid, -300 FROM DlyNdx WHERE number = 'JH-20110106-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total, comment)
		SELECT Vchcode, date, '0000400002', btypeid, etypeid, 50, summary FROM DlyNdx WHERE number = 'FY-20110110-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total, comment)
		SELECT Vchcode, date, '0000100001', btypeid, etypeid, -50, summary FROM DlyNdx WHERE number = 'FY-20110110-0001'
	INSERT INTO DlyNdx (number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('XS-20110115-0001', '2011-01-15', 11, '0000100001', '00001', '00001', '00001', 600, N'华东商场赊销', 0)
	INSERT INTO DlyNdx (number, date, vchtype, btypeid, etypeid, dtypeid, total, summary, draft)
		VALUES ('SK-20110120-0001', '2011-01-20', 4, '0000100001', '00001', '00001', 200, N'华东商场回款', 0)
	INSERT INTO DlyNdx (number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('JH-20110125-0001', '2011-01-25', 34, '0000200001', '00001', '00001', '00002', 150, N'明达食品厂赊购', 0)
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '0000300001', btypeid, etypeid, 600 FROM DlyNdx WHERE number = 'XS-20110115-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '0000100005', btypeid, etypeid, 600 FROM DlyNdx WHERE number = 'XS-20110115-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total, comment)
		SELECT Vchcode, date, '0000100005', btypeid, etypeid, -200, summary FROM DlyNdx WHERE number = 'SK-20110120-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total, comment)
		SELECT Vchcode, date, '000010000200001', btypeid, etypeid, 200, summary FROM DlyNdx WHERE number = 'SK-20110120-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '0000200001', btypeid, etypeid, 150 FROM DlyNdx WHERE number = 'JH-20110125-0001'
	INSERT INTO VchAudit (Vchcode, AuditLevel, etypeid, Audited) SELECT Vchcode, 1, '00001', 0 FROM DlyNdx WHERE number = 'XS-20110112-0001'
	INSERT INTO VchAudit (Vchcode, AuditLevel, etypeid, Audited) SELECT Vchcode, 2, '00000', 0 FROM DlyNdx WHERE number = 'XS-20110112-0001'
	INSERT INTO VchAudit (Vchcode, AuditLevel, etypeid, Audited) SELECT Vchcode, 1, '00001', 1 FROM DlyNdx WHERE number = 'JH-20110113-0001'
	INSERT INTO VchAudit (Vchcode, AuditLevel, etypeid, Audited) SELECT Vchcode, 2, '00000', 0 FROM DlyNdx WHERE number = 'JH-20110113-0001'
	INSERT INTO VchAudit (Vchcode, AuditLevel, etypeid, Audited) SELECT Vchcode, 1, '00001', 1 FROM DlyNdx WHERE number = 'XS-20110114-0001'
	INSERT INTO VchAudit (Vchcode, AuditLevel, etypeid, Audited) SELECT Vchcode, 2, '00000', 1 FROM DlyNdx WHERE number = 'XS-20110114-0001'
	INSERT INTO BakDly (Vchcode, date, vchtype, ptypeid, btypeid, etypeid, ktypeid, qty, price, discountprice, total, discounttotal)
		SELECT Vchcode, date, vchtype, '0000100001', btypeid, etypeid, ktypeid, 120, 2, 2, 240, 240 FROM DlyNdx WHERE number = 'XS-20110112-0001'
	INSERT INTO BakDly (Vchcode, date, vchtype, ptypeid, btypeid, etypeid, ktypeid, qty, price, discountprice, total, discounttotal)
		SELECT Vchcode, date, vchtype, '0000100002', btypeid, etypeid, ktypeid, 60, 2, 2, 120, 120 FROM DlyNdx WHERE number = 'JH-20110113-0001'
	INSERT INTO BakDly (Vchcode, date, vchtype, ptypeid, btypeid, etypeid, ktypeid, qty, price, discountprice, total, discounttotal, PStutas)
		SELECT Vchcode, date, vchtype, '0000100001', btypeid, etypeid, ktypeid, 48, 2, 2, 96, 96, 0 FROM DlyNdx WHERE number = 'XS-20110114-0001'
	INSERT INTO BakDly (Vchcode, date, vchtype, ptypeid, btypeid, etypeid, ktypeid, qty, PStutas)
		SELECT Vchcode, date, vchtype, '0000100002', btypeid, etypeid, ktypeid, 12, 1 FROM DlyNdx WHERE number = 'XS-20110114-0001'
END
IF NOT EXISTS (SELECT * FROM VchAuditFlow)
BEGIN
	INSERT INTO VchAuditFlow (Vchtype, AuditLevel, etypeid) VALUES (11, 1, '00001')
	INSERT INTO VchAuditFlow (Vchtype, AuditLevel, etypeid) VALUES (11, 2, '00000')
	INSERT INTO VchAuditFlow (Vchtype, AuditLevel, etypeid) VALUES (34, 1, '00001')
	INSERT INTO VchAuditFlow (Vchtype, AuditLevel, etypeid) VALUES (34, 2, '00000')
END
IF NOT EXISTS (SELECT * FROM Vchcon)
BEGIN
	INSERT INTO Vchcon ([Order], DisName) VALUES (1, N'商品编号')
	INSERT INTO Vchcon ([Order], DisName) VALUES (2, N'商品全名')
	INSERT INTO Vchcon ([Order], DisName) VALUES (3, N'数量')
	INSERT INTO Vchcon ([Order], DisName) VALUES (4, N'单价')
	INSERT INTO Vchcon ([Order], DisName, Vch34_Dis, Vch6_Dis) VALUES (5, N'折扣', 0, 0)
	INSERT INTO Vchcon ([Order], DisName) VALUES (6, N'金额')
	INSERT INTO Vchcon ([Order], DisName, Vch34_Dis, Vch6_Dis, Vch151_Dis) VALUES (7, N'状态', 0, 0, 0)
	INSERT INTO Vchcon ([Order], DisName, Vch11_Dis, Vch34_Dis, Vch45_Dis, Vch6_Dis, Vch151_Dis) VALUES (8, N'备注', 0, 0, 0, 0, 0)
END
GO

-- A system value by name (sysdata), '' when missing.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_GetSysValue')
DROP PROCEDURE p_hh_GetSysValue
GO
CREATE PROCEDURE p_hh_GetSysValue
	@szName varchar(50),
	@szReturn varchar(100) = '' OUTPUT
AS
SET @szReturn = NULL
SELECT @szReturn = SubValue FROM sysdata WHERE SubName = @szName
SET @szReturn = ISNULL(@szReturn, '')
GO

-- Accounts without sub-accounts below @szAtypeID ('00000' = all); @cMode 'S': those of the income (00003)
-- and expense (00004) classes only. @szPeriod is accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_GetAtypeInfo')
DROP PROCEDURE p_hh_GetAtypeInfo
GO
CREATE PROCEDURE p_hh_GetAtypeInfo
	@cMode char(1) = 'S',
	@szAtypeID varchar(50) = '00000',
	@szPeriod varchar(10) = ''
AS
SELECT a.typeid, a.parid, a.usercode, a.fullname, a.sonnum
FROM atype a
WHERE a.sonnum = 0 AND (ISNULL(@szAtypeID, '') IN ('', '00000') OR a.typeid LIKE @szAtypeID + '%')
	AND (@cMode <> 'S' OR a.typeid LIKE '00003%' OR a.typeid LIKE '00004%')
ORDER BY a.typeid
GO

-- Accounts without sub-accounts (@cMode 'C': those below cash 0000100001 and bank 0000100002; @szAtypeId:
-- that account only) with ttl00 = the balance when period @szPeriod began (its first day: sysdata startdate
-- plus @szPeriod - 1 months) and ttl = the account lines since.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'F_GetAllAtypeInfo')
DROP PROCEDURE F_GetAllAtypeInfo
GO
CREATE PROCEDURE F_GetAllAtypeInfo
	@cMode char(1) = 'C',
	@szAtypeId varchar(50) = '',
	@szPeriod varchar(10) = '1'
AS
DECLARE @Start varchar(20), @Begin datetime
SELECT @Start = SubValue FROM sysdata WHERE SubName = 'startdate'
SET @Begin = DATEADD(month, CASE WHEN ISNUMERIC(@szPeriod) = 1 THEN CAST(@szPeriod AS int) - 1 ELSE 0 END, ISNULL(@Start, '1900-01-01'))
SELECT a.typeid, a.usercode, a.fullname,
	CAST(a.total00 + ISNULL((SELECT SUM(d.total) FROM dlya d WHERE d.atypeid = a.typeid AND d.date < @Begin), 0) AS decimal(18, 2)) AS ttl00,
	CAST(ISNULL((SELECT SUM(d.total) FROM dlya d WHERE d.atypeid = a.typeid AND d.date >= @Begin), 0) AS decimal(18, 2)) AS ttl
FROM atype a
WHERE a.sonnum = 0 AND (@cMode <> 'C' OR a.typeid LIKE '0000100001%' OR a.typeid LIKE '0000100002%')
	AND (ISNULL(@szAtypeId, '') = '' OR a.typeid = @szAtypeId)
ORDER BY a.typeid
GO

-- Balance up to @szEndDate: 'ATYPE' of account @szAtypeid and its sub-accounts (opening balances and
-- lines), 'BTYPE' of customer or supplier @szBtypeid: what it owes (receivables 0000100005) less what
-- it is owed (payables 0000200001). @dQty = @dTotal.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'P_HH_GetCurrentTotal')
DROP PROCEDURE P_HH_GetCurrentTotal
GO
CREATE PROCEDURE P_HH_GetCurrentTotal
	@szSelect varchar(20),
	@szAtypeid varchar(25),
	@szPtypeid varchar(25) = '',
	@szBtypeid varchar(25) = '',
	@szEtypeid varchar(25) = '',
	@szKtypeid varchar(25) = '',
	@szEndDate varchar(10),
	@dQty money = 0 OUTPUT,
	@dTotal money = 0 OUTPUT
AS
DECLARE @End datetime
SET @End = DATEADD(day, 1, @szEndDate)
IF @szSelect = 'BTYPE'
	SELECT @dTotal = ISNULL(SUM(CASE WHEN d.atypeid LIKE '0000200001%' THEN -d.total ELSE d.total END), 0) FROM dlya d
	WHERE (d.atypeid LIKE '0000100005%' OR d.atypeid LIKE '0000200001%') AND d.btypeid = @szBtypeid AND d.date < @End
ELSE
	SELECT @dTotal = ISNULL((SELECT SUM(a.total00) FROM atype a WHERE a.typeid LIKE @szAtypeid + '%'), 0)
		+ ISNULL((SELECT SUM(d.total) FROM dlya d WHERE d.atypeid LIKE @szAtypeid + '%' AND d.date < @End), 0)
SET @dQty = @dTotal
GO

-- Account lines of posted bills dated @szBeginDate to @szEndDate on account @szAtypeId and its
-- sub-accounts, of customer @szBtypeId, employee @szEtypeId and bill type @Vchtype when given ('0' = all),
-- by date: Increase / Reduce = the amount the line adds to / takes from the account; aname = the employee.
-- The other filters are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'P_HH_GetDlyMemo')
DROP PROCEDURE P_HH_GetDlyMemo
GO
CREATE PROCEDURE P_HH_GetDlyMemo
	@cMode char(1) = 'A',
	@Vchtype varchar(10) = '0',
	@szAtypeId varchar(50) = '',
	@szPtypeId varchar(50) = '',
	@szBtypeId varchar(50) = '',
	@szEtypeId varchar(50) = '',
	@szKtypeId varchar(50) = '',
	@szDtypeId varchar(50) = '',
	@szZTypeID varchar(50) = '',
	@szPeriod varchar(10) = '',
	@szBeginDate datetime,
	@szEndDate datetime,
	@szKtypeId2 varchar(50) = ''
AS
SELECT n.Vchcode, n.date, n.number, n.vchtype, d.atypeid, d.btypeid, d.etypeid, e.fullname AS aname, d.comment,
	CAST(CASE WHEN d.total > 0 THEN d.total ELSE 0 END AS decimal(18, 4)) AS Increase,
	CAST(CASE WHEN d.total < 0 THEN -d.total ELSE 0 END AS decimal(18, 4)) AS Reduce
FROM dlya d INNER JOIN DlyNdx n ON n.Vchcode = d.Vchcode LEFT JOIN employee e ON e.typeid = d.etypeid
WHERE d.atypeid LIKE ISNULL(@szAtypeId, '') + '%'
	AND (ISNULL(@szBtypeId, '') = '' OR d.btypeid = @szBtypeId)
	AND (ISNULL(@szEtypeId, '') = '' OR d.etypeid = @szEtypeId)
	AND (ISNULL(@Vchtype, '') IN ('', '0') OR n.vchtype = @Vchtype)
	AND d.date >= @szBeginDate AND d.date < DATEADD(day, 1, @szEndDate)
ORDER BY d.date, d.id
GO

-- Bill types the phone audits: the class of all bills (vchtype 0) first, then (@nMode '1') the types marked
-- comment '1'; other modes: every type.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'P_HH_GetVchtype')
DROP PROCEDURE P_HH_GetVchtype
GO
CREATE PROCEDURE P_HH_GetVchtype
	@nMode varchar(10) = '1'
AS
SELECT typeid, vchtype, fullname, name FROM vchtype WHERE vchtype = 0
UNION ALL
SELECT typeid, vchtype, fullname, name FROM vchtype WHERE sonnum = 0 AND vchtype <> 0 AND (@nMode <> '1' OR comment = '1')
GO

-- Draft bills with their audit state for operator @Operatorid. @OperateType 'AuditPass' passes the step of
-- draft @VchCode that waits for @Operatorid; 'Refund' sends it back to its first step; other types only list.
-- State: 0 no audit steps, 1 none passed, 2 some passed, 3 all passed; MyState 1: the next step is
-- @Operatorid's; ICanDo: 2 @Operatorid passed a step, 1 has a step to pass; InputName1..5: the auditors.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'P_HH_MyAudit')
DROP PROCEDURE P_HH_MyAudit
GO
CREATE PROCEDURE P_HH_MyAudit
	@OperateType varchar(50),
	@VchCode int = 0,
	@Operatorid varchar(50) = ''
AS
IF @OperateType = 'AuditPass' AND @VchCode > 0
	UPDATE VchAudit SET Audited = 1
	WHERE Vchcode = @VchCode AND etypeid = @Operatorid AND Audited = 0
		AND AuditLevel = (SELECT MIN(v.AuditLevel) FROM VchAudit v WHERE v.Vchcode = @VchCode AND v.Audited = 0)
IF @OperateType = 'Refund' AND @VchCode > 0
	UPDATE VchAudit SET Audited = 0 WHERE Vchcode = @VchCode
SELECT n.Vchcode AS vchCode, n.date, n.number, n.vchtype, v.name AS cdjtype, b.fullname AS BType, e.fullname AS etype,
	d.fullname AS dType, n.total AS Total, n.summary AS SUMMARY,
	CASE WHEN NOT EXISTS (SELECT * FROM VchAudit x WHERE x.Vchcode = n.Vchcode) THEN 0
		WHEN NOT EXISTS (SELECT * FROM VchAudit x WHERE x.Vchcode = n.Vchcode AND x.Audited = 0) THEN 3
		WHEN EXISTS (SELECT * FROM VchAudit x WHERE x.Vchcode = n.Vchcode AND x.Audited = 1) THEN 2 ELSE 1 END AS State,
	CASE WHEN EXISTS (SELECT * FROM VchAudit x WHERE x.Vchcode = n.Vchcode AND x.Audited = 0 AND x.etypeid = @Operatorid
		AND x.AuditLevel = (SELECT MIN(y.AuditLevel) FROM VchAudit y WHERE y.Vchcode = n.Vchcode AND y.Audited = 0)) THEN 1 ELSE 0 END AS MyState,
	CASE WHEN EXISTS (SELECT * FROM VchAudit x WHERE x.Vchcode = n.Vchcode AND x.Audited = 1 AND x.etypeid = @Operatorid) THEN 2
		WHEN EXISTS (SELECT * FROM VchAudit x WHERE x.Vchcode = n.Vchcode AND x.etypeid = @Operatorid) THEN 1 ELSE 0 END AS ICanDo,
	ISNULL((SELECT MAX(a.fullname) FROM VchAudit x INNER JOIN employee a ON a.typeid = x.etypeid
		WHERE x.Vchcode = n.Vchcode AND x.AuditLevel = 1), '') AS InputName1,
	ISNULL((SELECT MAX(a.fullname) FROM VchAudit x INNER JOIN employee a ON a.typeid = x.etypeid
		WHERE x.Vchcode = n.Vchcode AND x.AuditLevel = 2), '') AS InputName2,
	ISNULL((SELECT MAX(a.fullname) FROM VchAudit x INNER JOIN employee a ON a.typeid = x.etypeid
		WHERE x.Vchcode = n.Vchcode AND x.AuditLevel = 3), '') AS InputName3,
	ISNULL((SELECT MAX(a.fullname) FROM VchAudit x INNER JOIN employee a ON a.typeid = x.etypeid
		WHERE x.Vchcode = n.Vchcode AND x.AuditLevel = 4), '') AS InputName4,
	ISNULL((SELECT MAX(a.fullname) FROM VchAudit x INNER JOIN employee a ON a.typeid = x.etypeid
		WHERE x.Vchcode = n.Vchcode AND x.AuditLevel = 5), '') AS InputName5
FROM DlyNdx n
	LEFT JOIN vchtype v ON v.vchtype = n.vchtype AND v.sonnum = 0
	LEFT JOIN btype b ON b.typeid = n.btypeid
	LEFT JOIN employee e ON e.typeid = n.etypeid
	LEFT JOIN dtype d ON d.typeid = n.dtypeid
WHERE n.draft = 1
ORDER BY n.date, n.Vchcode
GO

-- Price and discount a bill line starts with: the retail price preprice1 (when @nLoadPrice = 1) and no
-- discount; with @nLoadType 1 or 3 the price customer @szBtypeId last paid, with 2 or 3 its discount,
-- from price. @nDlyOrder: 1 when a traced row was used. The other parameters are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_GetOneTrackPrice')
DROP PROCEDURE p_hh_GetOneTrackPrice
GO
CREATE PROCEDURE p_hh_GetOneTrackPrice
	@szPtypeId varchar(50),
	@szKtypeid varchar(50) = '',
	@szDate varchar(10) = '',
	@szTime varchar(10) = '',
	@nVchtype int = 11,
	@nCardID int = 0,
	@szBtypeId varchar(50) = '',
	@nLoadType int = 0,
	@nLoadPrice int = 1,
	@dTracePrice float = 0 OUTPUT,
	@dTraceDiscount decimal(18, 4) = 1 OUTPUT,
	@nDlyOrder int = 0 OUTPUT
AS
SET @dTracePrice = 0
SET @dTraceDiscount = 1
SET @nDlyOrder = 0
IF @nLoadPrice = 1
	SELECT @dTracePrice = preprice1 FROM ptype WHERE typeid = @szPtypeId
IF (@nLoadType = 1 OR @nLoadType = 3) AND EXISTS (SELECT * FROM price WHERE BtypeID = @szBtypeId AND PtypeID = @szPtypeId)
BEGIN
	SELECT @dTracePrice = saleprice FROM price WHERE BtypeID = @szBtypeId AND PtypeID = @szPtypeId
	SET @nDlyOrder = 1
END
IF (@nLoadType = 2 OR @nLoadType = 3) AND EXISTS (SELECT * FROM price WHERE BtypeID = @szBtypeId AND PtypeID = @szPtypeId)
BEGIN
	SELECT @dTraceDiscount = salediscount FROM price WHERE BtypeID = @szBtypeId AND PtypeID = @szPtypeId
	SET @nDlyOrder = 1
END
GO

-- Batches of product @szPtypeid that have stock in warehouse @szKtypeid (or any of a comma list), oldest first.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'F_ROnePKGoodsStock')
DROP PROCEDURE F_ROnePKGoodsStock
GO
CREATE PROCEDURE F_ROnePKGoodsStock
	@cMode char(1) = 'R',
	@szTable varchar(50) = 'GoodsStocks',
	@szPtypeid varchar(50),
	@szBtypeid varchar(50) = '',
	@szKtypeid varchar(50),
	@szJobNumber varchar(50) = ''
AS
SELECT GoodsOrder, JobNumber, OutFactoryDate, qty, price, total
FROM GoodsStocks
WHERE ptypeid = @szPtypeid AND CHARINDEX(',' + ktypeid + ',', ',' + @szKtypeid + ',') > 0 AND qty > 0
ORDER BY OutFactoryDate, GoodsOrder
GO

-- Discount (percent) of the type of member card @VIPCardID.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_GetVIPDiscount')
DROP PROCEDURE p_hh_GetVIPDiscount
GO
CREATE PROCEDURE p_hh_GetVIPDiscount
	@VIPCardID int,
	@VIPDisCount decimal(10, 0) = 0 OUTPUT
AS
SET @VIPDisCount = NULL
SELECT @VIPDisCount = t.discount FROM vipcards c INNER JOIN vipcardtypes t ON t.cardtypeid = c.cardtypeid
WHERE c.cardid = @VIPCardID
GO

-- The count of warehouse @ktypeid the back office started last: @updatetag and @date (yyyy-MM-dd);
-- both are left as they came when there is none. @mode 0: a count of quantities.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_AddOneCheckTag')
DROP PROCEDURE p_hh_AddOneCheckTag
GO
CREATE PROCEDURE p_hh_AddOneCheckTag
	@ktypeid varchar(50),
	@date varchar(10) = NULL OUTPUT,
	@updatetag int = NULL OUTPUT,
	@etypeid varchar(50) = '',
	@mode int = 0 OUTPUT
AS
DECLARE @Tag int
SELECT @Tag = MAX(UpdateTag) FROM CheckedCount WHERE KTypeID = @ktypeid
SET @mode = 0
IF @Tag IS NOT NULL
BEGIN
	SET @updatetag = @Tag
	SELECT TOP 1 @date = CONVERT(varchar(10), Date, 120) FROM CheckedCount WHERE KTypeID = @ktypeid AND UpdateTag = @Tag
END
GO

-- Products of the count pages whose name, code or barcode is like @CUSTOM1, with their stock in warehouse
-- @SZKTYPEID; LSSERIAL 1 = kept by serial number. The other parameters are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_GetBSGoodsList')
DROP PROCEDURE p_hh_GetBSGoodsList
GO
CREATE PROCEDURE p_hh_GetBSGoodsList
	@NMODE int = 0,
	@CUSTOM1 varchar(500) = '%',
	@CUSTOM2 int = 0,
	@SZKTYPEID varchar(50) = '',
	@SZBTYPEID varchar(50) = '',
	@OPERATORID varchar(50) = ''
AS
SELECT t.typeid AS TypeId, t.usercode AS UserCode, t.fullname AS FullName, t.barcode AS BarCode, t.Unit1, t.costmode,
	t.LSSERIAL, ISNULL((SELECT SUM(g.qty) FROM GoodsStocks g WHERE g.ptypeid = t.typeid AND g.ktypeid = @SZKTYPEID), 0) AS Qty
FROM ptype t
WHERE t.sonnum = 0 AND (t.fullname LIKE @CUSTOM1 OR t.usercode LIKE @CUSTOM1 OR t.barcode LIKE @CUSTOM1)
ORDER BY t.usercode
GO

-- Stock of product @szPTypeID in warehouse @szKTypeID: @cMode 'JOB' one row a batch (JobNumber,
-- OutFactoryDate, QTY, price, TOTAL); otherwise one row, of batch @JobNumber when given, with 库存量
-- (quantity), 金额 (amount), 单价 (average price) and costmode.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'P_HH_QueryOneGoodsStocks')
DROP PROCEDURE P_HH_QueryOneGoodsStocks
GO
CREATE PROCEDURE P_HH_QueryOneGoodsStocks
	@cMode varchar(10) = '',
	@szKTypeID varchar(50),
	@szPTypeID varchar(50),
	@Price decimal(18, 4) = 0,
	@JobNumber varchar(20) = '',
	@OutFactoryDate varchar(20) = '',
	@Date varchar(20) = '',
	@Operator varchar(50) = ''
AS
IF @cMode = 'JOB'
	SELECT g.GoodsOrder, g.JobNumber, g.OutFactoryDate, g.qty AS QTY, g.price, g.total AS TOTAL
	FROM GoodsStocks g
	WHERE g.ptypeid = @szPTypeID AND g.ktypeid = @szKTypeID AND g.qty > 0
	ORDER BY g.OutFactoryDate, g.GoodsOrder
ELSE
	SELECT CAST(ISNULL(SUM(g.qty), 0) AS decimal(18, 4)) AS [库存量], CAST(ISNULL(SUM(g.total), 0) AS decimal(18, 4)) AS [金额],
		CAST(CASE WHEN ISNULL(SUM(g.qty), 0) = 0 THEN 0 ELSE SUM(g.total) / SUM(g.qty) END AS decimal(18, 4)) AS [单价],
		ISNULL((SELECT p.costmode FROM ptype p WHERE p.typeid = @szPTypeID), 0) AS costmode
	FROM GoodsStocks g
	WHERE g.ptypeid = @szPTypeID AND g.ktypeid = @szKTypeID AND (ISNULL(@JobNumber, '') = '' OR g.JobNumber = @JobNumber)
GO

-- A counted line the count @nUpdateTag of warehouse @szKTypeID has no row for: added with the counted
-- quantity @dQty, the book quantity @StockQty and amount @Total; @CheckedID = its id.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_SaveCheckedCount')
DROP PROCEDURE p_hh_SaveCheckedCount
GO
CREATE PROCEDURE p_hh_SaveCheckedCount
	@szKTypeID varchar(50),
	@szPTypeID varchar(50),
	@dQty decimal(18, 4),
	@lGoodsNO int = 0,
	@lCostMode int = 0,
	@Date varchar(10),
	@StockQty decimal(18, 4) = 0,
	@nUpdateTag int,
	@JobNumber varchar(20) = '',
	@OutFactoryDate varchar(20) = '',
	@Total decimal(18, 4) = 0,
	@etypeid varchar(50) = '',
	@checkedmode int = 0,
	@CheckedID int = 0 OUTPUT
AS
INSERT INTO CheckedCount (UpdateTag, KTypeID, Date, PtypeID, jobNumber, OutFactoryDate, GoodsNO, CostMode, StockQty, Total,
	CheckedNumber, etypeid, checkedmode)
VALUES (@nUpdateTag, @szKTypeID, @Date, @szPTypeID, ISNULL(@JobNumber, ''), ISNULL(@OutFactoryDate, ''), ISNULL(@lGoodsNO, 0),
	ISNULL(@lCostMode, 0), ISNULL(@StockQty, 0), ISNULL(@Total, 0), @dQty, ISNULL(@etypeid, ''), ISNULL(@checkedmode, 0))
SET @CheckedID = @@IDENTITY
GO

-- Distribution of product @szptypeid over the warehouses below @szparid: each warehouse (typeid,
-- fullname, sonnum) with the product's quantity and amount there and in the warehouses below it.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'P_hh_GetOnePFenBu')
DROP PROCEDURE P_hh_GetOnePFenBu
GO
CREATE PROCEDURE P_hh_GetOnePFenBu
	@szptypeid varchar(50),
	@szparid varchar(50) = '00000',
	@szPeriod varchar(10) = '',
	@OperatorID varchar(50) = ''
AS
SELECT s.typeid, s.fullname, s.sonnum,
	CAST(ISNULL((SELECT SUM(g.qty) FROM GoodsStocks g WHERE g.ptypeid = @szptypeid AND g.ktypeid LIKE s.typeid + '%'), 0) AS decimal(18, 4)) AS qty,
	CAST(ISNULL((SELECT SUM(g.total) FROM GoodsStocks g WHERE g.ptypeid = @szptypeid AND g.ktypeid LIKE s.typeid + '%'), 0) AS decimal(18, 4)) AS total
FROM stock s
WHERE s.parid = @szparid
ORDER BY s.typeid
GO

-- Stock in warehouse @szktypeid of the products below @szPtypeid: TypeID, fullname, qty, total and
-- the average cost price. @lPriceMode and the other parameters are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_PkuCunList')
DROP PROCEDURE p_hh_PkuCunList
GO
CREATE PROCEDURE p_hh_PkuCunList
	@szPtypeid varchar(50) = '00000',
	@szktypeid varchar(50),
	@szPeriod varchar(10) = '',
	@lPriceMode int = 1,
	@Operator varchar(50) = ''
AS
SELECT p.typeid AS TypeID, p.fullname, x.qty, x.total,
	CAST(CASE WHEN x.qty = 0 THEN 0 ELSE x.total / x.qty END AS decimal(18, 4)) AS costprice
FROM ptype p
	INNER JOIN (SELECT g.ptypeid, SUM(g.qty) AS qty, SUM(g.total) AS total FROM GoodsStocks g
		WHERE g.ktypeid = @szktypeid GROUP BY g.ptypeid) x ON x.ptypeid = p.typeid
WHERE p.parid = @szPtypeid
ORDER BY p.typeid
GO

-- Balances of customer or supplier @szTypeId (all below @szParId when it is empty): typeid, UserCode,
-- fullname, ArTotal (receivables 0000100005) and ApTotal (payables 0000200001). The other parameters
-- are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_GetBTypeIni2')
DROP PROCEDURE p_hh_GetBTypeIni2
GO
CREATE PROCEDURE p_hh_GetBTypeIni2
	@cZTypeID varchar(50) = '00000',
	@szParId varchar(50) = '00000',
	@szTypeId varchar(50) = '',
	@OperatorID varchar(50) = ''
AS
SELECT b.typeid, b.usercode AS UserCode, b.fullname,
	CAST(ISNULL((SELECT SUM(d.total) FROM dlya d WHERE d.btypeid = b.typeid AND d.atypeid LIKE '0000100005%'), 0) AS decimal(18, 2)) AS ArTotal,
	CAST(ISNULL((SELECT SUM(d.total) FROM dlya d WHERE d.btypeid = b.typeid AND d.atypeid LIKE '0000200001%'), 0) AS decimal(18, 2)) AS ApTotal
FROM btype b
WHERE b.sonnum = 0 AND (b.typeid = @szTypeId OR (ISNULL(@szTypeId, '') = '' AND b.ParId = @szParId))
ORDER BY b.typeid
GO

-- Lines of draft @Vchcode (@dbname: the table of draft lines, BakDly): product lines with the product's
-- code, name and unit; account lines (atypeid) with pfullname '' and the account's code and name.
-- PStutas 1 = a gift.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_LoadDly')
DROP PROCEDURE p_hh_LoadDly
GO
CREATE PROCEDURE p_hh_LoadDly
	@dbname varchar(50) = 'bakdly',
	@Vchcode float
AS
SELECT d.Vchcode, d.vchtype AS Vchtype, d.date, ISNULL(p.usercode, '') AS pusercode, ISNULL(p.fullname, '') AS pfullname,
	CASE WHEN d.unit = 2 THEN ISNULL(p.Unit2, '') ELSE ISNULL(p.Unit1, '') END AS unit1, ISNULL(p.UnitRate1, 1) AS unitrate1,
	d.qty AS Qty, d.price, d.discount, d.discountprice AS DiscountPrice, d.total, d.discounttotal, d.PStutas, d.JobNumber AS Blockno,
	d.OutFactoryDate AS ProDate, ISNULL(a.usercode, '') AS ausercode, ISNULL(a.fullname, '') AS afullname, d.comment
FROM BakDly d LEFT JOIN ptype p ON p.typeid = d.ptypeid LEFT JOIN atype a ON a.typeid = d.atypeid
WHERE d.Vchcode = @Vchcode
ORDER BY d.id
GO

-- Which columns the line lists of the bill types show (all of Vchcon); @nVchtype is accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_GetVchcon')
DROP PROCEDURE p_hh_GetVchcon
GO
CREATE PROCEDURE p_hh_GetVchcon
	@nVchtype varchar(10) = ''
AS
SELECT * FROM Vchcon ORDER BY [Order]
GO

-- Number of audit steps (InputN) of bill type @nVchtype. The other parameters are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'P_HH_GetBusinessFlow')
DROP PROCEDURE P_HH_GetBusinessFlow
GO
CREATE PROCEDURE P_HH_GetBusinessFlow
	@nVchtype varchar(10),
	@nVchcode varchar(10) = '0',
	@szBtypeid varchar(50) = '',
	@szEtypeid varchar(50) = '',
	@szKtypeid varchar(50) = '',
	@szDtypeid varchar(50) = '',
	@szBeginDate varchar(20) = '',
	@szEndDate varchar(20) = '',
	@szMode varchar(10) = 'VS'
AS
SELECT COUNT(*) AS InputN FROM VchAuditFlow WHERE Vchtype = @nVchtype
GO
