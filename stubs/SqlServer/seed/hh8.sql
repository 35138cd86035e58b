-- Sample data for the SQL Server stand-in (not main code): the HH 8.1 products' own tables (hh366_81 and
-- hhⅡ_81: prefixed column names) that the mobile site's login, menu, operator, rights, bill-number and
-- trial code reads, and the tables, procedures and function of its bill, order, stock-count, stock, account,
-- profit, cash-and-bank and bill-audit pages, with a few rows. Run into each sample HH 8.1 account database before
-- web/db/hh/<version>.sql; re-runnable.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'sysdata')
CREATE TABLE sysdata (subno int NOT NULL, SubName varchar(50) NOT NULL, SubValue nvarchar(100) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'employee')
CREATE TABLE employee (etypeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, eusercode varchar(50) NOT NULL,
	efullname nvarchar(50) NOT NULL, deleted int NOT NULL DEFAULT 0, isstop int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'stock')
CREATE TABLE stock (ktypeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, kusercode varchar(50) NOT NULL,
	kfullname nvarchar(50) NOT NULL, kNamepy varchar(50) NOT NULL DEFAULT '', sonnum int NOT NULL DEFAULT 0,
	soncount int NOT NULL DEFAULT 0, deleted int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'btype')
CREATE TABLE btype (btypeid varchar(50) NOT NULL PRIMARY KEY, ParId varchar(50) NOT NULL, busercode varchar(50) NOT NULL,
	bfullname nvarchar(50) NOT NULL, TelAndAddress nvarchar(100) NOT NULL DEFAULT '', Area nvarchar(50) NOT NULL DEFAULT '',
	price varchar(10) NOT NULL DEFAULT '1', sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptype')
CREATE TABLE ptype (ptypeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, pusercode varchar(50) NOT NULL,
	pfullname nvarchar(50) NOT NULL, pnamepy varchar(50) NOT NULL DEFAULT '', BarCode varchar(50) NOT NULL DEFAULT '',
	Unit1 nvarchar(10) NOT NULL DEFAULT '', Unit2 nvarchar(10) NOT NULL DEFAULT '', Unit3 nvarchar(10) NOT NULL DEFAULT '',
	UnitRate1 decimal(18, 4) NOT NULL DEFAULT 0, UnitRate2 decimal(18, 4) NOT NULL DEFAULT 0,
	preprice1 decimal(18, 4) NOT NULL DEFAULT 0, preprice2 decimal(18, 4) NOT NULL DEFAULT 0, preprice3 decimal(18, 4) NOT NULL DEFAULT 0,
	preprice4 decimal(18, 4) NOT NULL DEFAULT 0, costmode int NOT NULL DEFAULT 0,
	sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
-- Customers: price = the price level they buy at (1 to 4). Products: preprice1 = wholesale price, preprice2
-- and preprice3 = the second and third price levels, preprice4 = retail price. Units of a product beyond its first (UCode
-- 2 = Unit2, 3 = Unit3; URate = first units in one), customer / supplier prices by unit (price) and the stock
-- of each warehouse by batch (GoodsOrder 0 = no batch).
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'UnitPrice')
CREATE TABLE UnitPrice (ptypeID varchar(50) NOT NULL, UCode int NOT NULL, UName nvarchar(10) NOT NULL, URate decimal(18, 4) NOT NULL,
	BarCode varchar(50) NOT NULL DEFAULT '', preprice1 decimal(18, 4) NOT NULL DEFAULT 0, preprice4 decimal(18, 4) NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'price')
CREATE TABLE price (BtypeID varchar(50) NOT NULL, PtypeID varchar(50) NOT NULL, UCode int NOT NULL DEFAULT 1,
	saleprice decimal(18, 4) NOT NULL DEFAULT 0, salediscount decimal(18, 4) NOT NULL DEFAULT 1,
	costPrice decimal(18, 4) NOT NULL DEFAULT 0, buydiscount decimal(18, 4) NOT NULL DEFAULT 1)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'GoodsStocks')
CREATE TABLE GoodsStocks (ktypeid varchar(50) NOT NULL, ptypeid varchar(50) NOT NULL, GoodsOrder int NOT NULL DEFAULT 0,
	JobNumber varchar(50) NOT NULL DEFAULT '', OutFactoryDate varchar(10) NOT NULL DEFAULT '', qty decimal(18, 4) NOT NULL DEFAULT 0,
	price decimal(18, 4) NOT NULL DEFAULT 0, total decimal(18, 4) NOT NULL DEFAULT 0)
-- Lines of draft bills (Vchcode of DlyNdx; unit = UCode; goodsorder / jobnumber / outfactorydate = the batch).
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'BakDly')
CREATE TABLE BakDly (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, Vchcode int NOT NULL DEFAULT 0, date datetime NOT NULL,
	vchtype int NOT NULL DEFAULT 0, btypeid varchar(50) NOT NULL DEFAULT '', etypeid varchar(50) NOT NULL DEFAULT '',
	ktypeid varchar(50) NOT NULL DEFAULT '', ptypeid varchar(50) NOT NULL DEFAULT '', unit int NOT NULL DEFAULT 1,
	qty decimal(18, 4) NOT NULL DEFAULT 0, price decimal(18, 4) NOT NULL DEFAULT 0, total decimal(18, 4) NOT NULL DEFAULT 0,
	discount decimal(18, 4) NOT NULL DEFAULT 1, discountprice decimal(18, 4) NOT NULL DEFAULT 0,
	discounttotal decimal(18, 4) NOT NULL DEFAULT 0, costmode int NOT NULL DEFAULT 0, costprice decimal(18, 4) NOT NULL DEFAULT 0,
	costtotal decimal(18, 4) NOT NULL DEFAULT 0, goodsorder int NOT NULL DEFAULT 0, jobnumber varchar(50) NOT NULL DEFAULT '',
	outfactorydate varchar(10) NOT NULL DEFAULT '')
-- Bills (draft = 1: not posted yet; checke = who entered it; VipCardID / SaveCardID = member and stored-value card).
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'DlyNdx')
CREATE TABLE DlyNdx (Vchcode int IDENTITY(1, 1) NOT NULL PRIMARY KEY, Number varchar(50) NOT NULL, date datetime NULL,
	vchtype int NOT NULL DEFAULT 0, btypeid varchar(50) NOT NULL DEFAULT '', etypeid varchar(50) NOT NULL DEFAULT '',
	ktypeid varchar(50) NOT NULL DEFAULT '', dtypeid varchar(50) NOT NULL DEFAULT '', total decimal(18, 4) NOT NULL DEFAULT 0,
	summary nvarchar(200) NOT NULL DEFAULT '', draft int NOT NULL DEFAULT 0, checke varchar(50) NOT NULL DEFAULT '',
	VipCardID int NOT NULL DEFAULT 0, VipDiscount decimal(18, 4) NOT NULL DEFAULT 0, SaveCardID int NOT NULL DEFAULT 0)
-- Sale orders and their lines.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'DlyNdxOrder')
CREATE TABLE DlyNdxOrder (Vchcode int IDENTITY(1, 1) NOT NULL PRIMARY KEY, Number varchar(50) NOT NULL, date datetime NULL,
	vchtype int NOT NULL DEFAULT 151, btypeid varchar(50) NOT NULL DEFAULT '', etypeid varchar(50) NOT NULL DEFAULT '',
	ktypeid varchar(50) NOT NULL DEFAULT '', total decimal(18, 4) NOT NULL DEFAULT 0, qty decimal(18, 4) NOT NULL DEFAULT 0,
	summary nvarchar(200) NOT NULL DEFAULT '', checke varchar(50) NOT NULL DEFAULT '', ReachDate datetime NOT NULL DEFAULT '')
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'BakDlyOrder')
CREATE TABLE BakDlyOrder (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, Vchcode int NOT NULL, date datetime NOT NULL,
	btypeid varchar(50) NOT NULL DEFAULT '', etypeid varchar(50) NOT NULL DEFAULT '', ktypeid varchar(50) NOT NULL DEFAULT '',
	ptypeid varchar(50) NOT NULL, unit int NOT NULL DEFAULT 1, qty decimal(18, 4) NOT NULL DEFAULT 0, price decimal(18, 4) NOT NULL DEFAULT 0,
	total decimal(18, 4) NOT NULL DEFAULT 0, discount decimal(18, 4) NOT NULL DEFAULT 1, discountprice decimal(18, 4) NOT NULL DEFAULT 0,
	discounttotal decimal(18, 4) NOT NULL DEFAULT 0, costmode int NOT NULL DEFAULT 0, costprice decimal(18, 4) NOT NULL DEFAULT 0,
	goodsorder int NOT NULL DEFAULT 0, jobnumber varchar(50) NOT NULL DEFAULT '', outfactorydate varchar(10) NOT NULL DEFAULT '')
-- Member cards: cardstate 0 in use, 1 stopped, 2 lost; a card type with lsSave = 1 is a stored-value card
-- (SavePass its password); discount in percent; LimitCount = uses allowed (0 = no limit).
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'VIPCardTypes')
CREATE TABLE VIPCardTypes (CardTypeID int NOT NULL PRIMARY KEY, cardkind nvarchar(50) NOT NULL, discount decimal(18, 4) NOT NULL,
	lsSave int NOT NULL DEFAULT 0, LimitCount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'VIPCards')
CREATE TABLE VIPCards (cardid int NOT NULL PRIMARY KEY, cardno varchar(50) NOT NULL, btypeid varchar(50) NOT NULL,
	CardTypeID int NOT NULL, ValidDate datetime NOT NULL, SavePass varchar(20) NOT NULL DEFAULT '', usedcount int NOT NULL DEFAULT 0,
	cardstate int NOT NULL DEFAULT 0)
-- Accounts (5 characters a level; total00 = opening balance), departments, bill types (VCHTYPE 0 = the
-- class of all bills; comment '1' = audited on the phone), the account lines of posted bills, the audit
-- steps of draft bills (one row a level with its auditor; Audited = 1 once passed) and the stock counts
-- opened per warehouse (closed = 1 once finished).
-- Bills: DlyNdx.draft = 1 for a draft, not posted yet.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'atype')
CREATE TABLE atype (atypeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, ausercode varchar(50) NOT NULL,
	afullname nvarchar(50) NOT NULL, sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0,
	total00 decimal(18, 4) NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'dtype')
CREATE TABLE dtype (dtypeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, dusercode varchar(50) NOT NULL,
	dfullname nvarchar(50) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'vchtype')
CREATE TABLE vchtype (vTYPEID varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, VCHTYPE int NOT NULL,
	vFULLNAME nvarchar(50) NOT NULL, vName nvarchar(50) NOT NULL, vSONNUM int NOT NULL DEFAULT 0, comment varchar(10) NOT NULL DEFAULT '')
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'dlya')
CREATE TABLE dlya (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, Vchcode int NOT NULL, date datetime NOT NULL,
	atypeid varchar(50) NOT NULL, btypeid varchar(50) NOT NULL DEFAULT '', etypeid varchar(50) NOT NULL DEFAULT '',
	total decimal(18, 4) NOT NULL DEFAULT 0, comment nvarchar(200) NOT NULL DEFAULT '')
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'VchAudit')
CREATE TABLE VchAudit (Vchcode int NOT NULL, AuditLevel int NOT NULL, etypeid varchar(50) NOT NULL, Audited int NOT NULL DEFAULT 0)
-- The audit steps each bill type goes through (one row a level with its auditor).
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'VchAuditFlow')
CREATE TABLE VchAuditFlow (vchtype int NOT NULL, AuditLevel int NOT NULL, etypeid varchar(50) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'CheckTag')
CREATE TABLE CheckTag (ktypeid varchar(50) NOT NULL, date datetime NOT NULL, updatetag int NOT NULL, etypeid varchar(50) NOT NULL DEFAULT '',
	closed int NOT NULL DEFAULT 0)
-- The counted quantities of an open stock count (UpdateTag of CheckTag), by product and batch, with the book
-- quantity and amount when counted.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'CheckedCount')
CREATE TABLE CheckedCount (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, UpdateTag int NOT NULL, KTypeID varchar(50) NOT NULL,
	Date datetime NOT NULL, PtypeID varchar(50) NOT NULL, GoodsNo int NOT NULL DEFAULT 0, jobNumber varchar(50) NOT NULL DEFAULT '',
	OutFactoryDate varchar(10) NOT NULL DEFAULT '', CheckedNumber decimal(18, 4) NOT NULL DEFAULT 0, StockQty decimal(18, 4) NOT NULL DEFAULT 0,
	checkSideQty decimal(18, 4) NOT NULL DEFAULT 0, Total decimal(18, 4) NOT NULL DEFAULT 0, etypeid varchar(50) NOT NULL DEFAULT '')
GO

IF NOT EXISTS (SELECT * FROM sysdata WHERE SubName = 'DOG_DOGNO')
BEGIN
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (1, 'DOG_DOGNO', 'HH-000002')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (2, 'DOG_AREA', N'示例地区')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (3, 'companyfullname', N'示例商贸有限公司')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (4, 'address', N'示例路1号')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (5, 'tel', '010-00000000')
END
IF NOT EXISTS (SELECT * FROM employee)
BEGIN
	INSERT INTO employee (etypeid, parid, eusercode, efullname) VALUES ('00000', '00000', 'admin', N'管理员')
	INSERT INTO employee (etypeid, parid, eusercode, efullname) VALUES ('00001', '00000', 'zhangsan', N'张三')
	INSERT INTO employee (etypeid, parid, eusercode, efullname) VALUES ('00002', '00000', 'lisi', N'李四')
	INSERT INTO employee (etypeid, parid, eusercode, efullname) VALUES ('00003', '00000', 'wangwu', N'王五')
	INSERT INTO employee (etypeid, parid, eusercode, efullname, isstop) VALUES ('00004', '00000', 'zhaoliu', N'赵六', 1)
END
IF NOT EXISTS (SELECT * FROM stock)
BEGIN
	INSERT INTO stock (ktypeid, parid, kusercode, kfullname, kNamepy) VALUES ('00001', '00000', 'K01', N'总仓', 'ZC')
	INSERT INTO stock (ktypeid, parid, kusercode, kfullname, kNamepy) VALUES ('00002', '00000', 'K02', N'门店仓', 'MDC')
END
IF NOT EXISTS (SELECT * FROM btype)
BEGIN
	INSERT INTO btype (btypeid, ParId, busercode, bfullname, sonnum, soncount) VALUES ('00001', '00000', 'KH', N'客户', 2, 2)
	INSERT INTO btype (btypeid, ParId, busercode, bfullname, Area) VALUES ('0000100001', '00001', 'KH001', N'华东商场', N'城东')
	INSERT INTO btype (btypeid, ParId, busercode, bfullname, Area, price) VALUES ('0000100002', '00001', 'KH002', N'城西超市', N'城西', '2')
	INSERT INTO btype (btypeid, ParId, busercode, bfullname, sonnum, soncount) VALUES ('00002', '00000', 'GYS', N'供应商', 1, 1)
	INSERT INTO btype (btypeid, ParId, busercode, bfullname) VALUES ('0000200001', '00002', 'GYS001', N'明达食品厂')
END
IF NOT EXISTS (SELECT * FROM ptype)
BEGIN
	INSERT INTO ptype (ptypeid, parid, pusercode, pfullname, sonnum, soncount) VALUES ('00001', '00000', 'SP', N'饮料', 3, 3)
	INSERT INTO ptype (ptypeid, parid, pusercode, pfullname, pnamepy, BarCode, Unit1, Unit2, UnitRate1, preprice1, preprice2, preprice3, preprice4)
		VALUES ('0000100001', '00001', 'SP001', N'矿泉水', 'KQS', '6900000000011', N'瓶', N'箱', 24, 2, 2.2, 2.3, 2.5)
	INSERT INTO ptype (ptypeid, parid, pusercode, pfullname, pnamepy, BarCode, Unit1, Unit2, UnitRate1, preprice1, preprice2, preprice3, preprice4)
		VALUES ('0000100002', '00001', 'SP002', N'绿茶', 'LC', '6900000000028', N'瓶', N'箱', 12, 3.5, 3.8, 4, 4.5)
	-- Kept by batch (costmode 3), in cups, trays of 4 and cases of 24.
	INSERT INTO ptype (ptypeid, parid, pusercode, pfullname, pnamepy, BarCode, Unit1, Unit2, Unit3, UnitRate1, UnitRate2, preprice1, preprice2, preprice3, preprice4, costmode)
		VALUES ('0000100003', '00001', 'SP003', N'酸奶', 'SN', '6900000000035', N'杯', N'板', N'箱', 4, 24, 5, 5.3, 5.6, 6, 3)
	INSERT INTO UnitPrice (ptypeID, UCode, UName, URate, BarCode, preprice1, preprice4) VALUES ('0000100001', 2, N'箱', 24, '6900000000110', 45, 55)
	INSERT INTO UnitPrice (ptypeID, UCode, UName, URate, BarCode, preprice1, preprice4) VALUES ('0000100002', 2, N'箱', 12, '6900000000127', 40, 50)
	INSERT INTO UnitPrice (ptypeID, UCode, UName, URate, BarCode, preprice1, preprice4) VALUES ('0000100003', 2, N'板', 4, '6900000000134', 19, 23)
	INSERT INTO UnitPrice (ptypeID, UCode, UName, URate, BarCode, preprice1, preprice4) VALUES ('0000100003', 3, N'箱', 24, '6900000000141', 110, 135)
	-- 华东商场's own prices of 矿泉水 by bottle and by case; 明达食品厂's purchase price.
	INSERT INTO price (BtypeID, PtypeID, UCode, saleprice, salediscount, costPrice, buydiscount) VALUES ('0000100001', '0000100001', 1, 1.8, 0.95, 0, 1)
	INSERT INTO price (BtypeID, PtypeID, UCode, saleprice, salediscount, costPrice, buydiscount) VALUES ('0000100001', '0000100001', 2, 42, 0.9, 0, 1)
	INSERT INTO price (BtypeID, PtypeID, UCode, saleprice, salediscount, costPrice, buydiscount) VALUES ('0000200001', '0000100001', 1, 0, 1, 1.2, 0.98)
	INSERT INTO GoodsStocks (ktypeid, ptypeid, qty, price, total) VALUES ('00001', '0000100001', 240, 1.5, 360)
	INSERT INTO GoodsStocks (ktypeid, ptypeid, qty, price, total) VALUES ('00001', '0000100002', 60, 2.8, 168)
	INSERT INTO GoodsStocks (ktypeid, ptypeid, qty, price, total) VALUES ('00002', '0000100001', 48, 1.5, 72)
	INSERT INTO GoodsStocks (ktypeid, ptypeid, GoodsOrder, JobNumber, OutFactoryDate, qty, price, total)
		VALUES ('00001', '0000100003', 1, 'B20110101', '2011-01-01', 48, 3.5, 168)
	INSERT INTO GoodsStocks (ktypeid, ptypeid, GoodsOrder, JobNumber, OutFactoryDate, qty, price, total)
		VALUES ('00001', '0000100003', 2, 'B20110110', '2011-01-10', 24, 3.75, 90)
END
IF NOT EXISTS (SELECT * FROM VIPCardTypes)
BEGIN
	INSERT INTO VIPCardTypes (CardTypeID, cardkind, discount) VALUES (1, N'金卡', 90)
	INSERT INTO VIPCardTypes (CardTypeID, cardkind, discount, lsSave) VALUES (2, N'储值卡', 85, 1)
END
IF NOT EXISTS (SELECT * FROM VIPCards)
BEGIN
	INSERT INTO VIPCards (cardid, cardno, btypeid, CardTypeID, ValidDate) VALUES (1, 'VIP001', '0000100001', 1, '2030-12-31')
	INSERT INTO VIPCards (cardid, cardno, btypeid, CardTypeID, ValidDate, SavePass) VALUES (2, 'VIP002', '0000100002', 2, '2030-12-31', '666')
	INSERT INTO VIPCards (cardid, cardno, btypeid, CardTypeID, ValidDate, cardstate) VALUES (3, 'VIP003', '0000100001', 1, '2030-12-31', 1)
END
GO

-- System values of the profit, cash and account pages, accounts, departments, bill types, an open stock
-- count of 总仓, five posted bills with their account lines (cash and bank balances, income and expenses,
-- a customer's receivable and advance, a supplier's payable), the audit steps of sales and purchases (张三,
-- then 管理员) and six drafts: one waiting for 张三, one passed by 张三 and waiting for 管理员, one passed by
-- both, three not entered into the audit.
IF NOT EXISTS (SELECT * FROM sysdata WHERE SubName = 'startdate')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (6, 'startdate', '2011-01-01')
IF NOT EXISTS (SELECT * FROM sysdata WHERE SubName = 'Period')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (7, 'Period', '1')
IF NOT EXISTS (SELECT * FROM atype)
BEGIN
	INSERT INTO atype (atypeid, parid, ausercode, afullname, sonnum, soncount) VALUES ('00001', '00000', '1', N'资产类', 3, 4)
	INSERT INTO atype (atypeid, parid, ausercode, afullname, total00) VALUES ('0000100001', '00001', '101', N'现金', 1000)
	INSERT INTO atype (atypeid, parid, ausercode, afullname, sonnum, soncount) VALUES ('0000100002', '00001', '102', N'银行存款', 2, 2)
	INSERT INTO atype (atypeid, parid, ausercode, afullname, total00) VALUES ('000010000200001', '0000100002', '10201', N'工商银行', 5000)
	INSERT INTO atype (atypeid, parid, ausercode, afullname, total00) VALUES ('000010000200002', '0000100002', '10202', N'建设银行', 2000)
	INSERT INTO atype (atypeid, parid, ausercode, afullname) VALUES ('0000100005', '00001', '113', N'应收账款')
	INSERT INTO atype (atypeid, parid, ausercode, afullname, sonnum, soncount) VALUES ('00002', '00000', '2', N'负债类', 2, 2)
	INSERT INTO atype (atypeid, parid, ausercode, afullname) VALUES ('0000200001', '00002', '201', N'应付账款')
	INSERT INTO atype (atypeid, parid, ausercode, afullname) VALUES ('0000200002', '00002', '202', N'预收账款')
	INSERT INTO atype (atypeid, parid, ausercode, afullname, sonnum, soncount) VALUES ('00003', '00000', '3', N'收入类', 2, 2)
	INSERT INTO atype (atypeid, parid, ausercode, afullname) VALUES ('0000300001', '00003', '301', N'销售收入')
	INSERT INTO atype (atypeid, parid, ausercode, afullname) VALUES ('0000300002', '00003', '302', N'其他收入')
	INSERT INTO atype (atypeid, parid, ausercode, afullname, sonnum, soncount) VALUES ('00004', '00000', '4', N'费用类', 2, 2)
	INSERT INTO atype (atypeid, parid, ausercode, afullname) VALUES ('0000400001', '00004', '401', N'销售成本')
	INSERT INTO atype (atypeid, parid, ausercode, afullname) VALUES ('0000400002', '00004', '402', N'办公费用')
END
IF NOT EXISTS (SELECT * FROM dtype)
BEGIN
	INSERT INTO dtype (dtypeid, parid, dusercode, dfullname) VALUES ('00001', '00000', 'D01', N'销售部')
	INSERT INTO dtype (dtypeid, parid, dusercode, dfullname) VALUES ('00002', '00000', 'D02', N'采购部')
END
IF NOT EXISTS (SELECT * FROM vchtype)
BEGIN
	INSERT INTO vchtype (vTYPEID, parid, VCHTYPE, vFULLNAME, vName, vSONNUM) VALUES ('00001', '00000', 0, N'所有单据', N'所有单据', 9)
	INSERT INTO vchtype (vTYPEID, parid, VCHTYPE, vFULLNAME, vName, comment) VALUES ('0000100001', '00001', 11, N'销售单', N'销售单', '1')
	INSERT INTO vchtype (vTYPEID, parid, VCHTYPE, vFULLNAME, vName, comment) VALUES ('0000100002', '00001', 34, N'进货单', N'进货单', '1')
	INSERT INTO vchtype (vTYPEID, parid, VCHTYPE, vFULLNAME, vName, comment) VALUES ('0000100003', '00001', 45, N'销售退货单', N'销售退货单', '1')
	INSERT INTO vchtype (vTYPEID, parid, VCHTYPE, vFULLNAME, vName, comment) VALUES ('0000100004', '00001', 6, N'进货退货单', N'进货退货单', '1')
	INSERT INTO vchtype (vTYPEID, parid, VCHTYPE, vFULLNAME, vName, comment) VALUES ('0000100005', '00001', 151, N'销售订单', N'销售订单', '1')
	INSERT INTO vchtype (vTYPEID, parid, VCHTYPE, vFULLNAME, vName, comment) VALUES ('0000100006', '00001', 36, N'费用单', N'费用单', '1')
	INSERT INTO vchtype (vTYPEID, parid, VCHTYPE, vFULLNAME, vName, comment) VALUES ('0000100007', '00001', 93, N'其他收入单', N'其他收入单', '1')
	INSERT INTO vchtype (vTYPEID, parid, VCHTYPE, vFULLNAME, vName, comment) VALUES ('0000100008', '00001', 125, N'库存盘点单', N'库存盘点单', '0')
	INSERT INTO vchtype (vTYPEID, parid, VCHTYPE, vFULLNAME, vName, comment) VALUES ('0000100009', '00001', 4, N'收款单', N'收款单', '0')
END
IF NOT EXISTS (SELECT * FROM CheckTag)
	INSERT INTO CheckTag (ktypeid, date, updatetag, etypeid) VALUES ('00001', '2011-01-31', 1, '00000')
IF NOT EXISTS (SELECT * FROM DlyNdx WHERE Number = 'XS-20110105-0001')
BEGIN
	INSERT INTO DlyNdx (Number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('SK-20110103-0001', '2011-01-03', 4, '0000100001', '00001', '', '00001', 100, N'华东商场预收款', 0)
	INSERT INTO DlyNdx (Number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('XS-20110105-0001', '2011-01-05', 11, '0000100001', '00001', '00001', '00001', 480, N'华东商场销售', 0)
	INSERT INTO DlyNdx (Number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('JH-20110106-0001', '2011-01-06', 34, '0000200001', '00001', '00001', '00002', 300, N'明达食品厂进货', 0)
	INSERT INTO DlyNdx (Number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('JH-20110108-0001', '2011-01-08', 34, '0000200001', '00001', '00001', '00002', 200, N'明达食品厂赊购', 0)
	INSERT INTO DlyNdx (Number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('FY-20110110-0001', '2011-01-10', 36, '', '00002', '', '00001', 50, N'办公用品', 0)
	INSERT INTO DlyNdx (Number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('XS-20110112-0001', '2011-01-12', 11, '0000100002', '00002', '00002', '00001', 240, N'城西超市销售', 1)
	INSERT INTO DlyNdx (Number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('JH-20110113-0001', '2011-01-13', 34, '0000200001', '00001', '00001', '00002', 120, N'明达食品厂进货', 1)
	INSERT INTO DlyNdx (Number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('XS-20110114-0001', '2011-01-14', 11, '0000100001', '00001', '00001', '00001', 96, N'华东商场销售', 1)
	-- Account lines: debit positive, credit negative. 华东商场 pays an advance of 100 in cash; the sale of 480
	-- (cost 300): 400 in cash, 80 on account, of which 50 is then taken from the advance.
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '0000100001', btypeid, etypeid, 100 FROM DlyNdx WHERE Number = 'SK-20110103-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '0000200002', btypeid, etypeid, -100 FROM DlyNdx WHERE Number = 'SK-20110103-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '0000300001', btypeid, etypeid, -480 FROM DlyNdx WHERE Number = 'XS-20110105-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '0000100001', btypeid, etypeid, 400 FROM DlyNdx WHERE Number = 'XS-20110105-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '0000100005', btypeid, etypeid, 80 FROM DlyNdx WHERE Number = 'XS-20110105-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '0000200002', btypeid, etypeid, 50 FROM DlyNdx WHERE Number = 'XS-20110105-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '0000100005', btypeid, etypeid, -50 FROM DlyNdx WHERE Number = 'XS-20110105-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '0000400001', btypeid, etypeid, 300 FROM DlyNdx WHERE Number = 'XS-20110105-0001'
	-- Purchases from 明达食品厂: 300 paid from the bank, 200 on account.
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '000010000200001', btypeid, etypeid, -300 FROM DlyNdx WHERE Number = 'JH-20110106-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total)
		SELECT Vchcode, date, '0000200001', btypeid, etypeid, -200 FROM DlyNdx WHERE Number = 'JH-20110108-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total, comment)
		SELECT Vchcode, date, '0000400002', btypeid, etypeid, 50, summary FROM DlyNdx WHERE Number = 'FY-20110110-0001'
	INSERT INTO dlya (Vchcode, date, atypeid, btypeid, etypeid, total, comment)
		SELECT Vchcode, date, '0000100001', btypeid, etypeid, -50, summary FROM DlyNdx WHERE Number = 'FY-20110110-0001'
	INSERT INTO DlyNdx (Number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('XS-20110115-0001', '2011-01-15', 11, '0000100002', '00002', '00002', '00001', 35, N'城西超市销售', 1)
	INSERT INTO DlyNdx (Number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('XS-20110116-0001', '2011-01-16', 11, '0000100001', '00001', '00001', '00001', 40, N'华东商场销售', 1)
	INSERT INTO DlyNdx (Number, date, vchtype, btypeid, etypeid, ktypeid, dtypeid, total, summary, draft)
		VALUES ('JH-20110117-0001', '2011-01-17', 34, '0000200001', '00001', '00001', '00002', 84, N'明达食品厂进货', 1)
	INSERT INTO VchAuditFlow (vchtype, AuditLevel, etypeid) VALUES (11, 1, '00001')
	INSERT INTO VchAuditFlow (vchtype, AuditLevel, etypeid) VALUES (11, 2, '00000')
	INSERT INTO VchAuditFlow (vchtype, AuditLevel, etypeid) VALUES (34, 1, '00001')
	INSERT INTO VchAuditFlow (vchtype, AuditLevel, etypeid) VALUES (34, 2, '00000')
	INSERT INTO VchAudit (Vchcode, AuditLevel, etypeid, Audited) SELECT Vchcode, 1, '00001', 0 FROM DlyNdx WHERE Number = 'XS-20110112-0001'
	INSERT INTO VchAudit (Vchcode, AuditLevel, etypeid, Audited) SELECT Vchcode, 2, '00000', 0 FROM DlyNdx WHERE Number = 'XS-20110112-0001'
	INSERT INTO VchAudit (Vchcode, AuditLevel, etypeid, Audited) SELECT Vchcode, 1, '00001', 1 FROM DlyNdx WHERE Number = 'JH-20110113-0001'
	INSERT INTO VchAudit (Vchcode, AuditLevel, etypeid, Audited) SELECT Vchcode, 2, '00000', 0 FROM DlyNdx WHERE Number = 'JH-20110113-0001'
	INSERT INTO VchAudit (Vchcode, AuditLevel, etypeid, Audited) SELECT Vchcode, 1, '00001', 1 FROM DlyNdx WHERE Number = 'XS-20110114-0001'
	INSERT INTO VchAudit (Vchcode, AuditLevel, etypeid, Audited) SELECT Vchcode, 2, '00000', 1 FROM DlyNdx WHERE Number = 'XS-20110114-0001'
	-- The lines of the drafts.
	INSERT INTO BakDly (Vchcode, date, vchtype, btypeid, etypeid, ktypeid, ptypeid, qty, price, total, discountprice, discounttotal)
		SELECT Vchcode, date, vchtype, btypeid, etypeid, ktypeid, '0000100002', 60, 4, 240, 4, 240 FROM DlyNdx WHERE Number = 'XS-20110112-0001'
	INSERT INTO BakDly (Vchcode, date, vchtype, btypeid, etypeid, ktypeid, ptypeid, qty, price, total, discountprice, discounttotal)
		SELECT Vchcode, date, vchtype, btypeid, etypeid, ktypeid, '0000100001', 80, 1.5, 120, 1.5, 120 FROM DlyNdx WHERE Number = 'JH-20110113-0001'
	INSERT INTO BakDly (Vchcode, date, vchtype, btypeid, etypeid, ktypeid, ptypeid, qty, price, total, discountprice, discounttotal)
		SELECT Vchcode, date, vchtype, btypeid, etypeid, ktypeid, '0000100001', 48, 2, 96, 2, 96 FROM DlyNdx WHERE Number = 'XS-20110114-0001'
	INSERT INTO BakDly (Vchcode, date, vchtype, btypeid, etypeid, ktypeid, ptypeid, qty, price, total, discountprice, discounttotal)
		SELECT Vchcode, date, vchtype, btypeid, etypeid, ktypeid, '0000100002', 10, 3.5, 35, 3.5, 35 FROM DlyNdx WHERE Number = 'XS-20110115-0001'
	INSERT INTO BakDly (Vchcode, date, vchtype, btypeid, etypeid, ktypeid, ptypeid, qty, price, total, discountprice, discounttotal)
		SELECT Vchcode, date, vchtype, btypeid, etypeid, ktypeid, '0000100001', 20, 2, 40, 2, 40 FROM DlyNdx WHERE Number = 'XS-20110116-0001'
	INSERT INTO BakDly (Vchcode, date, vchtype, btypeid, etypeid, ktypeid, ptypeid, qty, price, total, discountprice, discounttotal)
		SELECT Vchcode, date, vchtype, btypeid, etypeid, ktypeid, '0000100001', 56, 1.5, 84, 1.5, 84 FROM DlyNdx WHERE Number = 'JH-20110117-0001'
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

-- Period @lPeriod (@lMode 1: the current one, sysdata Period) and its first and last day: the month that
-- begins sysdata startdate plus @lPeriod - 1 months. No dates when the account set has no start date.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_GetPeriodOrDate')
DROP PROCEDURE p_hh_GetPeriodOrDate
GO
CREATE PROCEDURE p_hh_GetPeriodOrDate
	@lMode int = 1,
	@lPeriod int = 0 OUTPUT,
	@szBeginDate varchar(10) = '' OUTPUT,
	@szEndDate varchar(10) = '' OUTPUT
AS
DECLARE @Start varchar(20), @Value varchar(20), @Begin datetime
SELECT @Start = SubValue FROM sysdata WHERE SubName = 'startdate'
SELECT @Value = SubValue FROM sysdata WHERE SubName = 'Period'
IF @lMode = 1
	SET @lPeriod = CASE WHEN ISNUMERIC(@Value) = 1 THEN CAST(@Value AS int) ELSE 1 END
IF ISNULL(@Start, '') = '' OR ISNULL(@lPeriod, 0) < 1
BEGIN
	SET @szBeginDate = ''
	SET @szEndDate = ''
END
ELSE
BEGIN
	SET @Begin = DATEADD(month, @lPeriod - 1, @Start)
	SET @szBeginDate = CONVERT(varchar(10), @Begin, 23)
	SET @szEndDate = CONVERT(varchar(10), DATEADD(day, -1, DATEADD(month, 1, @Begin)), 23)
END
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
SELECT a.atypeid, a.parid, a.ausercode AS usercode, a.afullname AS fullname, a.sonnum
FROM atype a
WHERE a.sonnum = 0 AND (ISNULL(@szAtypeID, '') IN ('', '00000') OR a.atypeid LIKE @szAtypeID + '%')
	AND (@cMode <> 'S' OR a.atypeid LIKE '00003%' OR a.atypeid LIKE '00004%')
ORDER BY a.atypeid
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
SELECT a.atypeid, a.ausercode AS usercode, a.afullname AS fullname,
	CAST(a.total00 + ISNULL((SELECT SUM(d.total) FROM dlya d WHERE d.atypeid = a.atypeid AND d.date < @Begin), 0) AS decimal(18, 2)) AS ttl00,
	CAST(ISNULL((SELECT SUM(d.total) FROM dlya d WHERE d.atypeid = a.atypeid AND d.date >= @Begin), 0) AS decimal(18, 2)) AS ttl
FROM atype a
WHERE a.sonnum = 0 AND (@cMode <> 'C' OR a.atypeid LIKE '0000100001%' OR a.atypeid LIKE '0000100002%')
	AND (ISNULL(@szAtypeId, '') = '' OR a.atypeid = @szAtypeId)
ORDER BY a.atypeid
GO

-- Balance up to @szEndDate (debit positive, credit negative): 'ATYPE' of account @szAtypeid and its
-- sub-accounts (opening balances and lines), 'BTYPE' of customer or supplier @szBtypeid on that account (its
-- lines); @dQty = @dTotal; @YSdTotal = the customer's balance on the advance account 0000200002. @OPERATORID
-- is accepted and not used.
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
	@OPERATORID varchar(50) = '',
	@dQty money = 0 OUTPUT,
	@dTotal money = 0 OUTPUT,
	@YSdTotal money = 0 OUTPUT
AS
DECLARE @End datetime
SET @End = DATEADD(day, 1, @szEndDate)
IF @szSelect = 'BTYPE'
	SELECT @dTotal = ISNULL(SUM(d.total), 0) FROM dlya d
	WHERE d.atypeid LIKE @szAtypeid + '%' AND d.btypeid = @szBtypeid AND d.date < @End
ELSE
	SELECT @dTotal = ISNULL((SELECT SUM(a.total00) FROM atype a WHERE a.atypeid LIKE @szAtypeid + '%'), 0)
		+ ISNULL((SELECT SUM(d.total) FROM dlya d WHERE d.atypeid LIKE @szAtypeid + '%' AND d.date < @End), 0)
SET @dQty = @dTotal
SELECT @YSdTotal = ISNULL(SUM(d.total), 0) FROM dlya d
WHERE d.atypeid = '0000200002' AND d.btypeid = ISNULL(@szBtypeid, '') AND d.date < @End
GO

-- Account lines of posted bills dated @szBeginDate to @szEndDate on account @szAtypeId and its
-- sub-accounts, of customer @szBtypeId, employee @szEtypeId and bill type @Vchtype when given ('0' = all),
-- by date: Increase / Reduce = the amount the line adds to / takes from the account's balance (debits of
-- assets and expenses, credits of liabilities (00002) and income (00003)); Total3 / Total4 = what the same
-- bill adds to / takes from the customer's advance (account 0000200002, a liability); aname = the employee.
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
	@szKtypeId2 varchar(50) = '',
	@OPERATORID varchar(50) = ''
AS
SELECT n.Vchcode, n.date, n.Number AS number, n.vchtype, d.atypeid, d.btypeid, d.etypeid, e.efullname AS aname, d.comment,
	CAST(CASE WHEN d.total * (CASE WHEN d.atypeid LIKE '00002%' OR d.atypeid LIKE '00003%' THEN -1 ELSE 1 END) > 0
		THEN ABS(d.total) ELSE 0 END AS decimal(18, 4)) AS Increase,
	CAST(CASE WHEN d.total * (CASE WHEN d.atypeid LIKE '00002%' OR d.atypeid LIKE '00003%' THEN -1 ELSE 1 END) < 0
		THEN ABS(d.total) ELSE 0 END AS decimal(18, 4)) AS Reduce,
	CAST(ISNULL((SELECT -SUM(y.total) FROM dlya y WHERE y.Vchcode = d.Vchcode AND y.btypeid = d.btypeid
		AND y.atypeid = '0000200002' AND y.total < 0), 0) AS decimal(18, 4)) AS Total3,
	CAST(ISNULL((SELECT SUM(y.total) FROM dlya y WHERE y.Vchcode = d.Vchcode AND y.btypeid = d.btypeid
		AND y.atypeid = '0000200002' AND y.total > 0), 0) AS decimal(18, 4)) AS Total4
FROM dlya d INNER JOIN DlyNdx n ON n.Vchcode = d.Vchcode LEFT JOIN employee e ON e.etypeid = d.etypeid
WHERE d.atypeid LIKE ISNULL(@szAtypeId, '') + '%'
	AND (ISNULL(@szBtypeId, '') = '' OR d.btypeid = @szBtypeId)
	AND (ISNULL(@szEtypeId, '') = '' OR d.etypeid = @szEtypeId)
	AND (ISNULL(@Vchtype, '') IN ('', '0') OR n.vchtype = @Vchtype)
	AND d.date >= @szBeginDate AND d.date < DATEADD(day, 1, @szEndDate)
ORDER BY d.date, d.id
GO

-- The open stock count of warehouse @ktypeid (@mode 0) and its date and number; when none is open and @date
-- is given, one is opened for that date (@mode 1); none open and no date: @mode -1, no date.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_AddOneCheckTag')
DROP PROCEDURE p_hh_AddOneCheckTag
GO
CREATE PROCEDURE p_hh_AddOneCheckTag
	@ktypeid varchar(50),
	@date varchar(10) = '' OUTPUT,
	@updatetag int = 0 OUTPUT,
	@etypeid varchar(50) = '',
	@mode int = 0 OUTPUT
AS
DECLARE @Tag int
SELECT @Tag = MAX(updatetag) FROM CheckTag WHERE ktypeid = @ktypeid AND closed = 0
SET @mode = 0
IF @Tag IS NULL AND ISNULL(@date, '') <> ''
BEGIN
	SELECT @Tag = ISNULL(MAX(updatetag), 0) + 1 FROM CheckTag
	INSERT INTO CheckTag (ktypeid, date, updatetag, etypeid) VALUES (@ktypeid, @date, @Tag, ISNULL(@etypeid, ''))
	SET @mode = 1
END
IF @Tag IS NULL
BEGIN
	SET @date = ''
	SET @updatetag = NULL
	SET @mode = -1
END
ELSE
	SELECT @date = CONVERT(varchar(10), date, 23), @updatetag = updatetag FROM CheckTag WHERE ktypeid = @ktypeid AND updatetag = @Tag
GO

-- Draft bills with their audit state for operator @Operatorid. @OperateType 'AuditPass' passes the step of
-- draft @VchCode that waits for @Operatorid; 'Refund' sends it back to its first step; other types only list.
-- State: 0 no audit steps, 1 none passed, 2 some passed, 3 all passed; MyState 1: the next step is
-- @Operatorid's; ICanDo: 2 @Operatorid passed a step, 1 has a step to pass; InputName1..5: the auditors.
-- @Mode is accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'P_HH_MyAudit')
DROP PROCEDURE P_HH_MyAudit
GO
CREATE PROCEDURE P_HH_MyAudit
	@OperateType varchar(50),
	@VchCode int = 0,
	@Operatorid varchar(50) = '',
	@Mode varchar(10) = '1'
AS
IF @OperateType = 'AuditPass' AND @VchCode > 0
	UPDATE VchAudit SET Audited = 1
	WHERE Vchcode = @VchCode AND etypeid = @Operatorid AND Audited = 0
		AND AuditLevel = (SELECT MIN(v.AuditLevel) FROM VchAudit v WHERE v.Vchcode = @VchCode AND v.Audited = 0)
IF @OperateType = 'Refund' AND @VchCode > 0
	UPDATE VchAudit SET Audited = 0 WHERE Vchcode = @VchCode
SELECT n.Vchcode AS vchCode, n.date, n.Number AS number, n.vchtype, v.vName AS cdjtype, b.bfullname AS BType,
	e.efullname AS etype, d.dfullname AS dtype, n.total AS Total, n.summary AS SUMMARY,
	CASE WHEN NOT EXISTS (SELECT * FROM VchAudit x WHERE x.Vchcode = n.Vchcode) THEN 0
		WHEN NOT EXISTS (SELECT * FROM VchAudit x WHERE x.Vchcode = n.Vchcode AND x.Audited = 0) THEN 3
		WHEN EXISTS (SELECT * FROM VchAudit x WHERE x.Vchcode = n.Vchcode AND x.Audited = 1) THEN 2 ELSE 1 END AS State,
	CASE WHEN EXISTS (SELECT * FROM VchAudit x WHERE x.Vchcode = n.Vchcode AND x.Audited = 0 AND x.etypeid = @Operatorid
		AND x.AuditLevel = (SELECT MIN(y.AuditLevel) FROM VchAudit y WHERE y.Vchcode = n.Vchcode AND y.Audited = 0)) THEN 1 ELSE 0 END AS MyState,
	CASE WHEN EXISTS (SELECT * FROM VchAudit x WHERE x.Vchcode = n.Vchcode AND x.Audited = 1 AND x.etypeid = @Operatorid) THEN 2
		WHEN EXISTS (SELECT * FROM VchAudit x WHERE x.Vchcode = n.Vchcode AND x.etypeid = @Operatorid) THEN 1 ELSE 0 END AS ICanDo,
	ISNULL((SELECT MAX(a.efullname) FROM VchAudit x INNER JOIN employee a ON a.etypeid = x.etypeid
		WHERE x.Vchcode = n.Vchcode AND x.AuditLevel = 1), '') AS InputName1,
	ISNULL((SELECT MAX(a.efullname) FROM VchAudit x INNER JOIN employee a ON a.etypeid = x.etypeid
		WHERE x.Vchcode = n.Vchcode AND x.AuditLevel = 2), '') AS InputName2,
	ISNULL((SELECT MAX(a.efullname) FROM VchAudit x INNER JOIN employee a ON a.etypeid = x.etypeid
		WHERE x.Vchcode = n.Vchcode AND x.AuditLevel = 3), '') AS InputName3,
	ISNULL((SELECT MAX(a.efullname) FROM VchAudit x INNER JOIN employee a ON a.etypeid = x.etypeid
		WHERE x.Vchcode = n.Vchcode AND x.AuditLevel = 4), '') AS InputName4,
	ISNULL((SELECT MAX(a.efullname) FROM VchAudit x INNER JOIN employee a ON a.etypeid = x.etypeid
		WHERE x.Vchcode = n.Vchcode AND x.AuditLevel = 5), '') AS InputName5
FROM DlyNdx n
	LEFT JOIN vchtype v ON v.VCHTYPE = n.vchtype AND v.vSONNUM = 0
	LEFT JOIN btype b ON b.btypeid = n.btypeid
	LEFT JOIN employee e ON e.etypeid = n.etypeid
	LEFT JOIN dtype d ON d.dtypeid = n.dtypeid
WHERE n.draft = 1
ORDER BY n.date, n.Vchcode
GO

-- A quantity of @dQty in unit @nUCode of product @szPtypeID told in whole larger units, largest first:
-- @nMode 6 = cases of Unit3, 5 = units of Unit2 left over, 4 = first units left over.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'f_UnitPricefuzhu')
DROP FUNCTION f_UnitPricefuzhu
GO
CREATE FUNCTION f_UnitPricefuzhu (@szPtypeID varchar(50), @nUCode int, @dQty numeric(18, 4), @nMode int)
RETURNS numeric(18, 4)
AS
BEGIN
	RETURN (SELECT CASE @nMode WHEN 6 THEN c.q3 WHEN 5 THEN c.q2 ELSE c.b - c.q3 * ISNULL(c.r3, 0) - c.q2 * ISNULL(c.r2, 0) END
		FROM (SELECT b.b, b.r2, b.r3, ISNULL(FLOOR(b.b / b.r3), 0) AS q3,
				ISNULL(FLOOR((b.b - ISNULL(FLOOR(b.b / b.r3) * b.r3, 0)) / b.r2), 0) AS q2
			FROM (SELECT @dQty * ISNULL((SELECT u.URate FROM UnitPrice u WHERE u.ptypeID = @szPtypeID AND u.UCode = @nUCode), 1) AS b,
				(SELECT u.URate FROM UnitPrice u WHERE u.ptypeID = @szPtypeID AND u.UCode = 2) AS r2,
				(SELECT u.URate FROM UnitPrice u WHERE u.ptypeID = @szPtypeID AND u.UCode = 3) AS r3) b) c)
END
GO

-- The member card of number @szCardNo (CardID, its customer and type). @szBtypeID and @szOperatorID are
-- accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_GetVipSelect')
DROP PROCEDURE p_hh_GetVipSelect
GO
CREATE PROCEDURE p_hh_GetVipSelect
	@szCardNo varchar(50),
	@szBtypeID varchar(50) = '',
	@szOperatorID varchar(50) = ''
AS
SELECT c.cardid AS CardID, c.cardno, c.btypeid, c.CardTypeID, t.cardkind, c.ValidDate
FROM VIPCards c INNER JOIN VIPCardTypes t ON t.CardTypeID = c.CardTypeID
WHERE c.cardno = @szCardNo
GO

-- The discount (percent) card @VIPCardID gives on a bill of type @nVchType; @iAutoDiscount 0.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_GetVIPDiscount')
DROP PROCEDURE p_hh_GetVIPDiscount
GO
CREATE PROCEDURE p_hh_GetVIPDiscount
	@nVchType int,
	@VIPCardID varchar(50),
	@VIPDisCount numeric(18, 4) = 0 OUTPUT,
	@iAutoDiscount numeric(18, 4) = 0 OUTPUT
AS
SET @VIPDisCount = NULL
SELECT @VIPDisCount = t.discount FROM VIPCards c INNER JOIN VIPCardTypes t ON t.CardTypeID = c.CardTypeID
WHERE CONVERT(varchar(20), c.cardid) = @VIPCardID
SET @VIPDisCount = ISNULL(@VIPDisCount, 100)
SET @iAutoDiscount = 0
GO

-- The batches of product @szPtypeID in warehouse @szKtypeID with stock (@cMode 'R', @szTable 'GoodsStocks'):
-- GoodsOrder, JobNumber, OutFactoryDate, qty, price, total. The other parameters are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_ROnePKGoodsStock')
DROP PROCEDURE p_hh_ROnePKGoodsStock
GO
CREATE PROCEDURE p_hh_ROnePKGoodsStock
	@cMode char(1),
	@szTable varchar(50),
	@szPtypeID varchar(50),
	@szBtypeID varchar(50) = '',
	@szKtypeID varchar(50),
	@szJobNumber varchar(50) = '',
	@OperatorID varchar(50) = ''
AS
SELECT g.GoodsOrder, g.JobNumber, g.OutFactoryDate, g.qty, g.price, g.total
FROM GoodsStocks g
WHERE g.ptypeid = @szPtypeID AND g.ktypeid = @szKtypeID AND g.GoodsOrder > 0 AND g.qty <> 0
ORDER BY g.GoodsOrder
GO

-- Stock of product @szPTypeID in warehouse @szKTypeID: @cMode 'JOB' one row a batch (Batchs = GoodsOrder,
-- JobNumber, OutFactoryDate, QTY, price, TOTAL); otherwise one row over the batches of @JobNumber (all when
-- empty): StockQty, total, PrePrice4 and PreTotal (the stock at the product's retail price). The other
-- parameters are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'P_HH_QueryOneGoodsStocks')
DROP PROCEDURE P_HH_QueryOneGoodsStocks
GO
CREATE PROCEDURE P_HH_QueryOneGoodsStocks
	@cMode varchar(10) = '',
	@szKTypeID varchar(50),
	@szPTypeID varchar(50),
	@Price numeric(18, 4) = 0,
	@JobNumber varchar(50) = '',
	@OutFactoryDate varchar(10) = '',
	@GoodsOrder varchar(10) = '0',
	@qty numeric(18, 4) = 0,
	@Date varchar(20) = '',
	@Operator varchar(50) = ''
AS
IF @cMode = 'JOB'
	SELECT g.GoodsOrder AS Batchs, g.JobNumber, g.OutFactoryDate, g.qty AS QTY, g.price, g.total AS TOTAL
	FROM GoodsStocks g
	WHERE g.ktypeid = @szKTypeID AND g.ptypeid = @szPTypeID AND g.GoodsOrder > 0 AND g.qty <> 0
	ORDER BY g.GoodsOrder
ELSE
	SELECT CAST(ISNULL(SUM(g.qty), 0) AS decimal(18, 4)) AS StockQty, CAST(ISNULL(SUM(g.total), 0) AS decimal(18, 4)) AS total,
		MAX(p.preprice4) AS PrePrice4, CAST(ISNULL(SUM(g.qty), 0) * MAX(p.preprice4) AS decimal(18, 4)) AS PreTotal
	FROM ptype p LEFT JOIN GoodsStocks g ON g.ptypeid = p.ptypeid AND g.ktypeid = @szKTypeID
		AND (ISNULL(@JobNumber, '') = '' OR g.JobNumber = @JobNumber)
	WHERE p.ptypeid = @szPTypeID
GO

-- Adds a counted quantity @dQty of product @szPTypeID (batch @lGoodsNO, @JobNumber, @OutFactoryDate) to the
-- open stock count @nUpdateTag of warehouse @szKTypeID, with the book quantity @StockQty and amount @Total.
-- @lCostMode, @checkedmode and @CheckedID are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_SaveCheckedCount')
DROP PROCEDURE p_hh_SaveCheckedCount
GO
CREATE PROCEDURE p_hh_SaveCheckedCount
	@szKTypeID varchar(50),
	@szPTypeID varchar(50),
	@dQty numeric(18, 4),
	@lGoodsNO int = 0,
	@lCostMode int = 0,
	@Date varchar(20),
	@StockQty numeric(18, 4) = 0,
	@checkSideQty numeric(18, 4) = 0,
	@nUpdateTag varchar(20),
	@JobNumber varchar(50) = '',
	@OutFactoryDate varchar(10) = '',
	@Total numeric(18, 4) = 0,
	@etypeid varchar(50) = '',
	@checkedmode int = 0,
	@CheckedID int = 0
AS
INSERT INTO CheckedCount (UpdateTag, KTypeID, Date, PtypeID, GoodsNo, jobNumber, OutFactoryDate, CheckedNumber, StockQty, checkSideQty, Total, etypeid)
VALUES (CONVERT(int, @nUpdateTag), @szKTypeID, @Date, @szPTypeID, ISNULL(@lGoodsNO, 0), ISNULL(@JobNumber, ''), ISNULL(@OutFactoryDate, ''),
	@dQty, ISNULL(@StockQty, 0), ISNULL(@checkSideQty, 0), ISNULL(@Total, 0), ISNULL(@etypeid, ''))
GO

-- Receivable (ArTotal: account 0000100005) and payable (ApTotal: account 0000200001, credit shown positive)
-- balances of customer or supplier @szTypeId, or of those below it when it is a class. @cZTypeID, @szParId
-- and @OperatorID are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_hh_GetBTypeIni2')
DROP PROCEDURE p_hh_GetBTypeIni2
GO
CREATE PROCEDURE p_hh_GetBTypeIni2
	@cZTypeID varchar(50) = '00000',
	@szParId varchar(50) = '00000',
	@szTypeId varchar(50),
	@OperatorID varchar(50) = ''
AS
SELECT b.btypeid,
	CAST(ISNULL((SELECT SUM(d.total) FROM dlya d WHERE d.btypeid = b.btypeid AND d.atypeid = '0000100005'), 0) AS decimal(18, 4)) AS ArTotal,
	CAST(-ISNULL((SELECT SUM(d.total) FROM dlya d WHERE d.btypeid = b.btypeid AND d.atypeid = '0000200001'), 0) AS decimal(18, 4)) AS ApTotal
FROM btype b
WHERE (b.btypeid = @szTypeId OR b.btypeid LIKE @szTypeId + '_%') AND NOT EXISTS (SELECT * FROM btype c WHERE c.ParId = b.btypeid)
ORDER BY b.btypeid
GO

-- The audit flow of bill type @VchType (@cFlowType 'VS'): InputN = its number of levels, with the auditor of
-- each level. The other parameters are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'P_HH_GetBusinessFlow')
DROP PROCEDURE P_HH_GetBusinessFlow
GO
CREATE PROCEDURE P_HH_GetBusinessFlow
	@VchType int,
	@Mode varchar(10) = '0',
	@szBtypeID varchar(50) = '',
	@szEtypeID varchar(50) = '',
	@szKtypeID varchar(50) = '',
	@szPtypeID varchar(50) = '',
	@szDtypeID varchar(50) = '',
	@szOperatorID varchar(50) = '',
	@cFlowType varchar(10) = 'VS'
AS
SELECT ISNULL((SELECT MAX(f.AuditLevel) FROM VchAuditFlow f WHERE f.vchtype = @VchType), 0) AS InputN,
	ISNULL((SELECT MAX(e.efullname) FROM VchAuditFlow f INNER JOIN employee e ON e.etypeid = f.etypeid
		WHERE f.vchtype = @VchType AND f.AuditLevel = 1), '') AS InputName1,
	ISNULL((SELECT MAX(e.efullname) FROM VchAuditFlow f INNER JOIN employee e ON e.etypeid = f.etypeid
		WHERE f.vchtype = @VchType AND f.AuditLevel = 2), '') AS InputName2
GO
