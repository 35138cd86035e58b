-- Sample data for the SQL Server stand-in (not main code): the V3 product's own tables that the mobile
-- site's login, menu, operator, rights, bill-number and trial code reads, and the tables and procedures
-- of its pickers, bill, order, purchase, stock count, stock status, receivables, profit, cash-and-bank and
-- bill-audit pages, with a few rows (goods with units, barcodes and price levels, customers, suppliers,
-- employees, warehouses with stock, earlier bills). Run into each sample V3 account database before
-- web/db/v3/<version>.sql; re-runnable.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'sysdata')
CREATE TABLE sysdata (subno int NOT NULL, subname varchar(50) NOT NULL, subvalue varchar(100) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'sysdata1')
CREATE TABLE sysdata1 (SubName varchar(50) NOT NULL, SubValue nvarchar(100) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'V3ZTInfo')
CREATE TABLE V3ZTInfo (ZTName nvarchar(100) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'employee')
CREATE TABLE employee (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0, deleted int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'stock')
CREATE TABLE stock (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'btype')
CREATE TABLE btype (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, price varchar(10) NOT NULL DEFAULT '0', sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0,
	kind int NOT NULL DEFAULT 0, arTotal00 decimal(18, 4) NOT NULL DEFAULT 0, apTotal00 decimal(18, 4) NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptype')
CREATE TABLE ptype (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, Unit1 nvarchar(10) NOT NULL DEFAULT '', Unit2 nvarchar(10) NOT NULL DEFAULT '',
	UnitRate1 decimal(18, 4) NOT NULL DEFAULT 0, preprice1 decimal(18, 4) NOT NULL DEFAULT 0, preprice2 decimal(18, 4) NOT NULL DEFAULT 0,
	preprice3 decimal(18, 4) NOT NULL DEFAULT 0, preprice4 decimal(18, 4) NOT NULL DEFAULT 0, preprice5 decimal(18, 4) NOT NULL DEFAULT 0,
	sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0, barcode varchar(50) NOT NULL DEFAULT '',
	pycode varchar(50) NOT NULL DEFAULT '')
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'loginuser')
CREATE TABLE loginuser (etypeid varchar(50) NOT NULL PRIMARY KEY)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'monthproc')
CREATE TABLE monthproc (monthno nvarchar(20) NOT NULL, startDate datetime NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'billindex')
CREATE TABLE billindex (BillNumberID int IDENTITY(1, 1) NOT NULL PRIMARY KEY, billcode varchar(50) NOT NULL, billdate datetime NULL,
	etypeid varchar(50) NULL, Comment nvarchar(200) NULL, ID int NULL, billtype int NOT NULL DEFAULT 0,
	btypeid varchar(50) NOT NULL DEFAULT '', ktypeid varchar(50) NOT NULL DEFAULT '', totalmoney decimal(18, 4) NOT NULL DEFAULT 0,
	ifaudit int NOT NULL DEFAULT 0, auditingtype int NOT NULL DEFAULT 1, totalqty decimal(18, 4) NOT NULL DEFAULT 0,
	checke varchar(50) NOT NULL DEFAULT '', vipcode varchar(50) NOT NULL DEFAULT '', vipdiscount decimal(18, 4) NOT NULL DEFAULT 1,
	auditexplain nvarchar(200) NOT NULL DEFAULT '')
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'orderindex')
CREATE TABLE orderindex (BillNumberID int IDENTITY(1, 1) NOT NULL PRIMARY KEY, billcode varchar(50) NOT NULL, billdate datetime NULL,
	billtype int NOT NULL DEFAULT 151, btypeid varchar(50) NOT NULL DEFAULT '', etypeid varchar(50) NOT NULL DEFAULT '',
	ktypeid varchar(50) NOT NULL DEFAULT '', totalmoney decimal(18, 4) NOT NULL DEFAULT 0, totalqty decimal(18, 4) NOT NULL DEFAULT 0,
	Comment nvarchar(200) NOT NULL DEFAULT '', checke varchar(50) NOT NULL DEFAULT '', reachdate datetime NULL)
-- Lines of the bills (salebill: sales, buybill: purchases) and of the sale orders (orderbill).
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'salebill')
CREATE TABLE salebill (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, BillNumberID int NOT NULL, PtypeId varchar(50) NOT NULL,
	Qty decimal(18, 4) NOT NULL, SalePrice decimal(18, 4) NOT NULL, Discount decimal(18, 4) NOT NULL DEFAULT 1,
	DiscountPrice decimal(18, 4) NOT NULL, Total decimal(18, 4) NOT NULL, SaleTotal decimal(18, 4) NOT NULL,
	DiscountTotal decimal(18, 4) NOT NULL, IsUnitTwo int NOT NULL DEFAULT 0, Date datetime NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'buybill')
CREATE TABLE buybill (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, BillNumberID int NOT NULL, PtypeId varchar(50) NOT NULL,
	Qty decimal(18, 4) NOT NULL, SalePrice decimal(18, 4) NOT NULL, Discount decimal(18, 4) NOT NULL DEFAULT 1,
	DiscountPrice decimal(18, 4) NOT NULL, Total decimal(18, 4) NOT NULL, SaleTotal decimal(18, 4) NOT NULL,
	DiscountTotal decimal(18, 4) NOT NULL, IsUnitTwo int NOT NULL DEFAULT 0, Date datetime NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'orderbill')
CREATE TABLE orderbill (OrderID int IDENTITY(1, 1) NOT NULL PRIMARY KEY, BillNumberID int NOT NULL, PtypeId varchar(50) NOT NULL,
	Qty decimal(18, 4) NOT NULL, Price decimal(18, 4) NOT NULL, Discount decimal(18, 4) NOT NULL DEFAULT 1,
	DiscountPrice decimal(18, 4) NOT NULL, Total decimal(18, 4) NOT NULL, DiscountTotal decimal(18, 4) NOT NULL,
	TaxPrice decimal(18, 4) NOT NULL DEFAULT 0, TaxTotal decimal(18, 4) NOT NULL DEFAULT 0, ReachQty decimal(18, 4) NOT NULL DEFAULT 0,
	IsUnitTwo int NOT NULL DEFAULT 0, Comment nvarchar(200) NOT NULL DEFAULT '')
-- Stock per warehouse and product (qty in the first unit, price = average cost, wxqty = goods in for repair),
-- and per purchase batch (for the batch costing method, sysdata costing 3).
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'goodsstocks')
CREATE TABLE goodsstocks (ktypeid varchar(50) NOT NULL, ptypeid varchar(50) NOT NULL, qty decimal(18, 4) NOT NULL,
	price decimal(18, 4) NOT NULL, total decimal(18, 4) NOT NULL, wxqty decimal(18, 4) NOT NULL DEFAULT 0, PRIMARY KEY (ktypeid, ptypeid))
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'goodsbatch')
CREATE TABLE goodsbatch (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, ktypeid varchar(50) NOT NULL, ptypeid varchar(50) NOT NULL,
	GoodsNumber varchar(50) NOT NULL, qty decimal(18, 4) NOT NULL, price decimal(18, 4) NOT NULL, producedate datetime NULL,
	validdate datetime NULL)
-- Stock counts: one index row per count, one line per counted product.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'StockCheckIndex')
CREATE TABLE StockCheckIndex (StockCheckID int NOT NULL PRIMARY KEY, BillDate datetime NULL, BillCode varchar(50) NOT NULL,
	ETypeID varchar(50) NOT NULL, KTypeID varchar(50) NOT NULL, Comment nvarchar(200) NOT NULL, ifWX int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'StockCheck')
CREATE TABLE StockCheck (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, StockCheckID bigint NOT NULL, PTypeID varchar(50) NOT NULL,
	Qty decimal(18, 4) NOT NULL, GoodsNumber varchar(50) NULL, ProduceDate varchar(20) NULL, ValidDate varchar(20) NULL,
	GoodsCostPrice decimal(18, 4) NULL)
-- Last prices per customer / supplier and product; settings of the product (pricetrack, btypeall).
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'PriceTrack')
CREATE TABLE PriceTrack (BtypeID varchar(50) NOT NULL, PtypeID varchar(50) NOT NULL, SalePrice decimal(18, 4) NOT NULL DEFAULT 0,
	SaleOrderPrice decimal(18, 4) NOT NULL DEFAULT 0, CostPrice decimal(18, 4) NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'userconfig')
CREATE TABLE userconfig (configname varchar(50) NOT NULL PRIMARY KEY, value varchar(50) NOT NULL)
-- Bill columns an operator hides in the product's audit view.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'loginusercol')
CREATE TABLE loginusercol (etypeid varchar(50) NOT NULL, billtype int NOT NULL, coldatafield varchar(50) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'vipcardtypes')
CREATE TABLE vipcardtypes (cardtypeid int NOT NULL PRIMARY KEY, cardkind nvarchar(50) NOT NULL, discount decimal(18, 4) NOT NULL,
	discounttype int NOT NULL DEFAULT 1)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'vipcards')
CREATE TABLE vipcards (cardid int NOT NULL PRIMARY KEY, cardno varchar(50) NOT NULL, btypeid varchar(50) NOT NULL,
	cardtypeid int NOT NULL, ValidDate datetime NOT NULL, deleted int NOT NULL DEFAULT 0)
-- Bill types by number and name; accounts (5 characters a level; Total00 = opening balance); the account
-- lines of the bills (audited = 1 once posted).
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'billname')
CREATE TABLE billname (billtype int NOT NULL PRIMARY KEY, billname nvarchar(50) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'atype')
CREATE TABLE atype (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0,
	Total00 decimal(18, 4) NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'listtable')
CREATE TABLE listtable (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, BillNumberID int NOT NULL, atypeid varchar(50) NOT NULL,
	EtypeId varchar(50) NOT NULL DEFAULT '', total decimal(18, 4) NOT NULL DEFAULT 0, audited int NOT NULL DEFAULT 0)
GO

IF NOT EXISTS (SELECT * FROM sysdata WHERE subname = 'costing')
	INSERT INTO sysdata (subno, subname, subvalue) VALUES (1, 'costing', '1')
IF NOT EXISTS (SELECT * FROM sysdata1)
BEGIN
	INSERT INTO sysdata1 (SubName, SubValue) VALUES ('AreaName', N'示例地区')
	INSERT INTO sysdata1 (SubName, SubValue) VALUES ('Company', N'示例商贸有限公司')
	INSERT INTO sysdata1 (SubName, SubValue) VALUES ('DogNo', 'V3-000001')
	INSERT INTO sysdata1 (SubName, SubValue) VALUES ('ZCDate', '2011-01-01')
	INSERT INTO sysdata1 (SubName, SubValue) VALUES ('SeriaNo', 'SN-000001')
	INSERT INTO sysdata1 (SubName, SubValue) VALUES ('UseDate', '2011-01-01')
END
IF NOT EXISTS (SELECT * FROM employee)
BEGIN
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00001', '00000', 'admin', N'管理员')
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00002', '00000', 'zhangsan', N'张三')
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00003', '00000', 'lisi', N'李四')
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00004', '00000', 'wangwu', N'王五')
	INSERT INTO employee (typeid, parid, usercode, fullname, deleted) VALUES ('00005', '00000', 'zhaoliu', N'赵六', 1)
END
IF NOT EXISTS (SELECT * FROM stock)
BEGIN
	INSERT INTO stock (typeid, parid, usercode, fullname) VALUES ('00001', '00000', 'K01', N'总仓')
	INSERT INTO stock (typeid, parid, usercode, fullname) VALUES ('00002', '00000', 'K02', N'门店仓')
END
-- Customers (kind 1) under 00001 and suppliers (kind 2) under 00002; price = the customer's price level
-- (preprice1..4 of ptype); arTotal00 / apTotal00 = opening receivable / payable.
IF NOT EXISTS (SELECT * FROM btype)
BEGIN
	INSERT INTO btype (typeid, parid, usercode, fullname, sonnum, soncount, kind) VALUES ('00001', '00000', 'KH', N'客户', 2, 2, 1)
	INSERT INTO btype (typeid, parid, usercode, fullname, price, kind, arTotal00) VALUES ('0000100001', '00001', 'KH001', N'华东商场', '1', 1, 1000)
	INSERT INTO btype (typeid, parid, usercode, fullname, price, kind, arTotal00) VALUES ('0000100002', '00001', 'KH002', N'城西超市', '2', 1, 200)
	INSERT INTO btype (typeid, parid, usercode, fullname, sonnum, soncount, kind) VALUES ('00002', '00000', 'GYS', N'供应商', 2, 2, 2)
	INSERT INTO btype (typeid, parid, usercode, fullname, kind, apTotal00) VALUES ('0000200001', '00002', 'GYS001', N'明达食品厂', 2, 500)
	INSERT INTO btype (typeid, parid, usercode, fullname, kind) VALUES ('0000200002', '00002', 'GYS002', N'清源饮料公司', 2)
END
-- Goods in two classes; Unit2 / UnitRate1 = the second unit and how many first units it holds; preprice1..4 =
-- sale price levels, preprice5 = purchase price; barcode and pycode (initials of the name) for the searches.
IF NOT EXISTS (SELECT * FROM ptype)
BEGIN
	INSERT INTO ptype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00001', '00000', 'SP', N'饮料', 2, 2)
	INSERT INTO ptype (typeid, parid, usercode, fullname, Unit1, Unit2, UnitRate1, preprice1, preprice2, preprice3, preprice4, preprice5, barcode, pycode)
		VALUES ('0000100001', '00001', 'SP001', N'矿泉水', N'瓶', N'箱', 24, 2, 1.8, 1.6, 1.5, 1.2, '6901234500011', 'KQS')
	INSERT INTO ptype (typeid, parid, usercode, fullname, Unit1, Unit2, UnitRate1, preprice1, preprice2, preprice3, preprice4, preprice5, barcode, pycode)
		VALUES ('0000100002', '00001', 'SP002', N'绿茶', N'瓶', N'箱', 12, 3.5, 3.2, 3, 2.8, 2.2, '6901234500028', 'LC')
	INSERT INTO ptype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00002', '00000', 'LS', N'零食', 2, 2)
	INSERT INTO ptype (typeid, parid, usercode, fullname, Unit1, preprice1, preprice2, preprice3, preprice4, preprice5, barcode, pycode)
		VALUES ('0000200001', '00002', 'LS001', N'薯片', N'袋', 5, 4.8, 4.5, 4.2, 3, '6901234500035', 'SP')
	INSERT INTO ptype (typeid, parid, usercode, fullname, Unit1, Unit2, UnitRate1, preprice1, preprice2, preprice3, preprice4, preprice5, barcode, pycode)
		VALUES ('0000200002', '00002', 'LS002', N'饼干', N'盒', N'箱', 20, 8, 7.5, 7, 6.5, 5, '6901234500042', 'BG')
END
IF NOT EXISTS (SELECT * FROM goodsstocks)
BEGIN
	INSERT INTO goodsstocks (ktypeid, ptypeid, qty, price, total, wxqty) VALUES ('00001', '0000100001', 240, 1.2, 288, 6)
	INSERT INTO goodsstocks (ktypeid, ptypeid, qty, price, total) VALUES ('00001', '0000100002', 120, 2.2, 264)
	INSERT INTO goodsstocks (ktypeid, ptypeid, qty, price, total) VALUES ('00001', '0000200001', 50, 3, 150)
	INSERT INTO goodsstocks (ktypeid, ptypeid, qty, price, total) VALUES ('00002', '0000100001', 48, 1.2, 57.6)
	INSERT INTO goodsstocks (ktypeid, ptypeid, qty, price, total) VALUES ('00002', '0000200002', 30, 5, 150)
END
IF NOT EXISTS (SELECT * FROM goodsbatch)
BEGIN
	INSERT INTO goodsbatch (ktypeid, ptypeid, GoodsNumber, qty, price, producedate, validdate)
		VALUES ('00001', '0000100001', 'P20101201', 140, 1.1, '2010-12-01', '2011-12-01')
	INSERT INTO goodsbatch (ktypeid, ptypeid, GoodsNumber, qty, price, producedate, validdate)
		VALUES ('00001', '0000100001', 'P20110106', 100, 1.34, '2011-01-06', '2012-01-06')
END
IF NOT EXISTS (SELECT * FROM PriceTrack)
	INSERT INTO PriceTrack (BtypeID, PtypeID, SalePrice, SaleOrderPrice, CostPrice) VALUES ('0000100001', '0000100001', 1.9, 1.9, 1.2)
IF NOT EXISTS (SELECT * FROM userconfig)
BEGIN
	INSERT INTO userconfig (configname, value) VALUES ('pricetrack', '0')
	INSERT INTO userconfig (configname, value) VALUES ('btypeall', '0')
END
IF NOT EXISTS (SELECT * FROM loginuser)
	INSERT INTO loginuser (etypeid) VALUES ('00001')
IF NOT EXISTS (SELECT * FROM monthproc)
	INSERT INTO monthproc (monthno, startDate) VALUES (N'本期', '2011-01-01')
IF NOT EXISTS (SELECT * FROM vipcardtypes)
	INSERT INTO vipcardtypes (cardtypeid, cardkind, discount, discounttype) VALUES (1, N'金卡', 0.9, 1)
IF NOT EXISTS (SELECT * FROM vipcards)
	INSERT INTO vipcards (cardid, cardno, btypeid, cardtypeid, ValidDate) VALUES (1, 'VIP001', '0000100001', 1, '2030-12-31')
GO

-- Bill types, accounts and sample bills with their account lines: an audited sale, purchase and expense, and
-- a sale and a purchase waiting for audit (billindex.ifaudit 0 waiting, 1 passed, -1 refused; auditingtype
-- 1 in order, 2 any, 3 all auditors).
IF NOT EXISTS (SELECT * FROM billname)
BEGIN
	INSERT INTO billname (billtype, billname) VALUES (4, N'收款单')
	INSERT INTO billname (billtype, billname) VALUES (6, N'采购退货单')
	INSERT INTO billname (billtype, billname) VALUES (11, N'销售单')
	INSERT INTO billname (billtype, billname) VALUES (34, N'采购入库单')
	INSERT INTO billname (billtype, billname) VALUES (45, N'销售退货单')
	INSERT INTO billname (billtype, billname) VALUES (66, N'付款单')
	INSERT INTO billname (billtype, billname) VALUES (115, N'费用单')
	INSERT INTO billname (billtype, billname) VALUES (151, N'销售订单')
	INSERT INTO billname (billtype, billname) VALUES (306, N'库存盘点单')
END
IF NOT EXISTS (SELECT * FROM atype)
BEGIN
	INSERT INTO atype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00001', '00000', '1', N'资产类', 2, 2)
	INSERT INTO atype (typeid, parid, usercode, fullname, Total00) VALUES ('0000100002', '00001', '101', N'现金', 1000)
	INSERT INTO atype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('0000100001', '00001', '102', N'银行存款', 2, 2)
	INSERT INTO atype (typeid, parid, usercode, fullname, Total00) VALUES ('000010000100001', '0000100001', '10201', N'工商银行', 5000)
	INSERT INTO atype (typeid, parid, usercode, fullname, Total00) VALUES ('000010000100002', '0000100001', '10202', N'建设银行', 2000)
	INSERT INTO atype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00003', '00000', '3', N'收入类', 2, 2)
	INSERT INTO atype (typeid, parid, usercode, fullname) VALUES ('0000300001', '00003', '301', N'销售收入')
	INSERT INTO atype (typeid, parid, usercode, fullname) VALUES ('0000300002', '00003', '302', N'其他收入')
	INSERT INTO atype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00004', '00000', '4', N'支出类', 2, 2)
	INSERT INTO atype (typeid, parid, usercode, fullname) VALUES ('0000400001', '00004', '401', N'销售成本')
	INSERT INTO atype (typeid, parid, usercode, fullname) VALUES ('0000400002', '00004', '402', N'费用')
END
IF NOT EXISTS (SELECT * FROM billindex WHERE billcode = 'XS-20110105-0001')
BEGIN
	INSERT INTO billindex (billcode, billdate, etypeid, Comment, billtype, btypeid, ktypeid, totalmoney, ifaudit, auditingtype)
		VALUES ('XS-20110105-0001', '2011-01-05', '00002', N'华东商场', 11, '0000100001', '00001', 480, 1, 1)
	INSERT INTO billindex (billcode, billdate, etypeid, Comment, billtype, btypeid, ktypeid, totalmoney, ifaudit, auditingtype)
		VALUES ('CG-20110106-0001', '2011-01-06', '00002', N'明达食品厂', 34, '0000200001', '00001', 300, 1, 1)
	INSERT INTO billindex (billcode, billdate, etypeid, Comment, billtype, btypeid, ktypeid, totalmoney, ifaudit, auditingtype)
		VALUES ('FY-20110110-0001', '2011-01-10', '00003', N'办公用品', 115, '', '', 50, 1, 1)
	INSERT INTO billindex (billcode, billdate, etypeid, Comment, billtype, btypeid, ktypeid, totalmoney, ifaudit, auditingtype)
		VALUES ('XS-20110112-0001', '2011-01-12', '00003', N'城西超市', 11, '0000100002', '00002', 240, 0, 1)
	INSERT INTO billindex (billcode, billdate, etypeid, Comment, billtype, btypeid, ktypeid, totalmoney, ifaudit, auditingtype)
		VALUES ('CG-20110113-0001', '2011-01-13', '00002', N'明达食品厂', 34, '0000200001', '00001', 120, 0, 2)
	INSERT INTO billindex (billcode, billdate, etypeid, Comment, billtype, btypeid, ktypeid, totalmoney, ifaudit, auditingtype)
		VALUES ('SK-20110120-0001', '2011-01-20', '00002', N'华东商场货款', 4, '0000100001', '', 300, 1, 1)
	UPDATE billindex SET ID = BillNumberID WHERE ID IS NULL AND billcode IN ('XS-20110105-0001', 'CG-20110106-0001',
		'FY-20110110-0001', 'XS-20110112-0001', 'CG-20110113-0001', 'SK-20110120-0001')
	UPDATE billindex SET totalqty = 240 WHERE billcode = 'XS-20110105-0001'
	UPDATE billindex SET totalqty = 250 WHERE billcode = 'CG-20110106-0001'
	UPDATE billindex SET totalqty = 75 WHERE billcode = 'XS-20110112-0001'
	UPDATE billindex SET totalqty = 40 WHERE billcode = 'CG-20110113-0001'
	INSERT INTO salebill (BillNumberID, PtypeId, Qty, SalePrice, Discount, DiscountPrice, Total, SaleTotal, DiscountTotal, Date)
		SELECT BillNumberID, '0000100001', 240, 2, 1, 2, 480, 480, 480, billdate FROM billindex WHERE billcode = 'XS-20110105-0001'
	INSERT INTO salebill (BillNumberID, PtypeId, Qty, SalePrice, Discount, DiscountPrice, Total, SaleTotal, DiscountTotal, Date)
		SELECT BillNumberID, '0000100002', 75, 3.2, 1, 3.2, 240, 240, 240, billdate FROM billindex WHERE billcode = 'XS-20110112-0001'
	INSERT INTO buybill (BillNumberID, PtypeId, Qty, SalePrice, Discount, DiscountPrice, Total, SaleTotal, DiscountTotal, Date)
		SELECT BillNumberID, '0000100001', 250, 1.2, 1, 1.2, 300, 300, 300, billdate FROM billindex WHERE billcode = 'CG-20110106-0001'
	INSERT INTO buybill (BillNumberID, PtypeId, Qty, SalePrice, Discount, DiscountPrice, Total, SaleTotal, DiscountTotal, Date)
		SELECT BillNumberID, '0000200001', 40, 3, 1, 3, 120, 120, 120, billdate FROM billindex WHERE billcode = 'CG-20110113-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '0000100002', '00001', 300, 1 FROM billindex WHERE billcode = 'SK-20110120-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '0000300001', '00001', 480, 1 FROM billindex WHERE billcode = 'XS-20110105-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '0000100002', '00001', 480, 1 FROM billindex WHERE billcode = 'XS-20110105-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '0000400001', '00001', 300, 1 FROM billindex WHERE billcode = 'XS-20110105-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '000010000100001', '00001', -300, 1 FROM billindex WHERE billcode = 'CG-20110106-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '0000400002', '00001', 50, 1 FROM billindex WHERE billcode = 'FY-20110110-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '0000100002', '00001', -50, 1 FROM billindex WHERE billcode = 'FY-20110110-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '0000300001', '00001', 240, 0 FROM billindex WHERE billcode = 'XS-20110112-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '0000100002', '00001', 240, 0 FROM billindex WHERE billcode = 'XS-20110112-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '000010000100002', '00001', -120, 0 FROM billindex WHERE billcode = 'CG-20110113-0001'
END
GO

-- Accounts below @parid with their balance: opening balances of the account and its sub-accounts plus
-- their account lines (@cFlag '1': audited lines only). @MagEType and @szPeriod are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Gp_qrAccountAll_CashBank')
DROP PROCEDURE Gp_qrAccountAll_CashBank
GO
CREATE PROCEDURE Gp_qrAccountAll_CashBank
	@MagEType varchar(50) = '',
	@parid varchar(50) = '00000',
	@cFlag char(1) = '1',
	@szPeriod char(10) = ''
AS
SELECT a.typeid AS TypeId, a.parid AS ParId, a.usercode AS UserCode, a.fullname AS FullName, a.sonnum, a.soncount,
	CAST((SELECT SUM(s.Total00) FROM atype s WHERE s.typeid LIKE a.typeid + '%')
		+ ISNULL((SELECT SUM(l.total) FROM listtable l
			WHERE l.atypeid LIKE a.typeid + '%' AND (l.audited = 1 OR @cFlag <> '1')), 0) AS decimal(18, 2)) AS Total
FROM atype a
WHERE a.parid = @parid
ORDER BY a.typeid
GO

-- Profit (@szFlag 'gain'): the income class (00003) and the expense class (00004), each as a row
-- 【name】 followed by its accounts; total = the audited lines of the account and its sub-accounts,
-- bqtotal = those of bills dated in the current period (monthproc 本期) or later.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Gp_qrDealinCircs')
DROP PROCEDURE Gp_qrDealinCircs
GO
CREATE PROCEDURE Gp_qrDealinCircs
	@szFlag varchar(20) = 'gain'
AS
DECLARE @Begin datetime
SELECT @Begin = MAX(startDate) FROM monthproc WHERE monthno = N'本期'
SET @Begin = ISNULL(@Begin, '1900-01-01')
SELECT a.typeid, a.parid, a.usercode, a.sonnum,
	CASE WHEN a.parid = '00000' THEN N'【' + a.fullname + N'】' ELSE a.fullname END AS fullname,
	CAST(ISNULL((SELECT SUM(l.total) FROM listtable l
		WHERE l.atypeid LIKE a.typeid + '%' AND l.audited = 1), 0) AS decimal(18, 2)) AS total,
	CAST(ISNULL((SELECT SUM(l.total) FROM listtable l INNER JOIN billindex i ON i.BillNumberID = l.BillNumberID
		WHERE l.atypeid LIKE a.typeid + '%' AND l.audited = 1 AND i.billdate >= @Begin), 0) AS decimal(18, 2)) AS bqtotal
FROM atype a
WHERE @szFlag = 'gain' AND (a.typeid IN ('00003', '00004') OR a.parid IN ('00003', '00004'))
ORDER BY a.typeid
GO

-- Bills to audit: bills dated @BeginDate to @EndDate, of type @BillType ('' = all) in audit state
-- @IfAudit (0 waiting, 1 passed, -1 refused; '' = all), of customer @BtypeID, employee @EtypeID, warehouse
-- @KtypeID and code @BillCode when given; ordered by date. @OperatorID, @Comment, @OrderBy and @Mode are
-- accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Gp_BillAuditingQueryDetail')
DROP PROCEDURE Gp_BillAuditingQueryDetail
GO
CREATE PROCEDURE Gp_BillAuditingQueryDetail
	@OperatorID varchar(50),
	@BeginDate datetime,
	@EndDate datetime,
	@BtypeID varchar(50) = '',
	@EtypeID varchar(50) = '',
	@BillType varchar(10) = '',
	@KtypeID varchar(50) = '',
	@IfAudit varchar(10) = '',
	@BillCode varchar(50) = '',
	@Comment varchar(200) = '',
	@OrderBy varchar(50) = 'BillDate',
	@Mode varchar(10) = '1'
AS
SELECT i.BillNumberID AS BillNumberId, i.billcode, i.billdate, i.billtype, i.btypeid, i.etypeid, i.ktypeid,
	i.totalmoney, i.ifaudit, i.auditingtype, i.Comment
FROM billindex i
WHERE i.billdate >= @BeginDate AND i.billdate < DATEADD(day, 1, @EndDate)
	AND (ISNULL(@BillType, '') = '' OR i.billtype = @BillType)
	AND (ISNULL(@IfAudit, '') = '' OR i.ifaudit = @IfAudit)
	AND (ISNULL(@BtypeID, '') = '' OR i.btypeid = @BtypeID)
	AND (ISNULL(@EtypeID, '') = '' OR i.etypeid = @EtypeID)
	AND (ISNULL(@KtypeID, '') = '' OR i.ktypeid = @KtypeID)
	AND (ISNULL(@BillCode, '') = '' OR i.billcode = @BillCode)
ORDER BY i.billdate, i.BillNumberID
GO

-- Employees (@chvDBName 'employee') or warehouses ('stock') for the pickers: with @chvPOS empty the level
-- below @chvParid ('' = the top level, 00000), else the records whose user code or name contains @chvPOS
-- (warehouses: only those without sub-warehouses). Page @intPageNo of @intPageSize rows (no size: all);
-- @chvPageMode '1' returns the number of rows instead; @intRowCount = the number of rows. @Limit 1 keeps
-- the warehouses operator @chvOperatorID may use (MB_LoginUser / MB_KType_L of the mobile add-on).
-- The other parameters are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Web_SearchOneEKDA')
DROP PROCEDURE Web_SearchOneEKDA
GO
CREATE PROCEDURE Web_SearchOneEKDA
	@chvDBName varchar(20),
	@chvParid varchar(50) = '',
	@chvKeyNo varchar(50) = '',
	@chvPOS varchar(50) = '',
	@chvMode varchar(50) = '',
	@intBillType varchar(10) = '',
	@chvHasQty varchar(10) = '',
	@chvDefKType varchar(50) = '',
	@chvDefEType varchar(50) = '',
	@intPageNo varchar(10) = '',
	@intPageSize varchar(10) = '',
	@chvPageMode varchar(10) = '',
	@chvOperatorID varchar(50) = '',
	@chvImage varchar(10) = '',
	@chvOther1 varchar(50) = '',
	@chvOther2 varchar(50) = '',
	@intRowCount int = 0 OUTPUT,
	@Limit int = 0
AS
DECLARE @Parid varchar(50), @Page int, @Size int, @All int
SET @Parid = CASE WHEN ISNULL(@chvParid, '') = '' THEN '00000' ELSE @chvParid END
SET @chvPOS = ISNULL(@chvPOS, '')
SET @Page = CASE WHEN ISNUMERIC(@intPageNo) = 1 THEN CONVERT(int, @intPageNo) ELSE 1 END
SET @Size = CASE WHEN ISNUMERIC(@intPageSize) = 1 THEN CONVERT(int, @intPageSize) ELSE 0 END
SET @All = CASE WHEN @Limit = 0 OR EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = @chvOperatorID AND MangerKTypeID = '00000')
	THEN 1 ELSE 0 END
IF @chvDBName = 'employee'
BEGIN
	SELECT @intRowCount = COUNT(*) FROM employee t
	WHERE t.deleted = 0 AND ((@chvPOS = '' AND t.parid = @Parid)
		OR (@chvPOS <> '' AND (t.usercode LIKE '%' + @chvPOS + '%' OR t.fullname LIKE '%' + @chvPOS + '%')))
	IF @chvPageMode = '1'
		SELECT @intRowCount AS RowsCount
	ELSE
		SELECT x.TypeId, x.ParId, x.UserCode, x.FullName, x.sonnum FROM (
			SELECT ROW_NUMBER() OVER (ORDER BY t.usercode) AS RowNo, t.typeid AS TypeId, t.parid AS ParId,
				t.usercode AS UserCode, t.fullname AS FullName,
				(SELECT COUNT(*) FROM employee c WHERE c.parid = t.typeid AND c.deleted = 0) AS sonnum
			FROM employee t
			WHERE t.deleted = 0 AND ((@chvPOS = '' AND t.parid = @Parid)
				OR (@chvPOS <> '' AND (t.usercode LIKE '%' + @chvPOS + '%' OR t.fullname LIKE '%' + @chvPOS + '%')))) x
		WHERE @Size <= 0 OR (x.RowNo > (@Page - 1) * @Size AND x.RowNo <= @Page * @Size)
		ORDER BY x.RowNo
END
ELSE
BEGIN
	SELECT @intRowCount = COUNT(*) FROM stock t
	WHERE ((@chvPOS = '' AND t.parid = @Parid)
		OR (@chvPOS <> '' AND NOT EXISTS (SELECT * FROM stock c WHERE c.parid = t.typeid)
			AND (t.usercode LIKE '%' + @chvPOS + '%' OR t.fullname LIKE '%' + @chvPOS + '%')))
		AND (@All = 1 OR EXISTS (SELECT * FROM MB_KType_L k WHERE k.etypeid = @chvOperatorID AND k.typeid LIKE t.typeid + '%'))
	IF @chvPageMode = '1'
		SELECT @intRowCount AS RowsCount
	ELSE
		SELECT x.TypeId, x.ParId, x.UserCode, x.FullName, x.sonnum FROM (
			SELECT ROW_NUMBER() OVER (ORDER BY t.usercode) AS RowNo, t.typeid AS TypeId, t.parid AS ParId,
				t.usercode AS UserCode, t.fullname AS FullName, (SELECT COUNT(*) FROM stock c WHERE c.parid = t.typeid) AS sonnum
			FROM stock t
			WHERE ((@chvPOS = '' AND t.parid = @Parid)
				OR (@chvPOS <> '' AND NOT EXISTS (SELECT * FROM stock c WHERE c.parid = t.typeid)
					AND (t.usercode LIKE '%' + @chvPOS + '%' OR t.fullname LIKE '%' + @chvPOS + '%')))
				AND (@All = 1 OR EXISTS (SELECT * FROM MB_KType_L k WHERE k.etypeid = @chvOperatorID AND k.typeid LIKE t.typeid + '%'))) x
		WHERE @Size <= 0 OR (x.RowNo > (@Page - 1) * @Size AND x.RowNo <= @Page * @Size)
		ORDER BY x.RowNo
END
GO
-- As Web_SearchOneEKDA, warehouses limited to those the operator may use.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Web_SearchOneEKDA_Limit')
DROP PROCEDURE Web_SearchOneEKDA_Limit
GO
CREATE PROCEDURE Web_SearchOneEKDA_Limit
	@chvDBName varchar(20),
	@chvParid varchar(50) = '',
	@chvKeyNo varchar(50) = '',
	@chvPOS varchar(50) = '',
	@chvMode varchar(50) = '',
	@intBillType varchar(10) = '',
	@chvHasQty varchar(10) = '',
	@chvDefKType varchar(50) = '',
	@chvDefEType varchar(50) = '',
	@intPageNo varchar(10) = '',
	@intPageSize varchar(10) = '',
	@chvPageMode varchar(10) = '',
	@chvOperatorID varchar(50) = '',
	@chvImage varchar(10) = '',
	@chvOther1 varchar(50) = '',
	@chvOther2 varchar(50) = '',
	@intRowCount int = 0 OUTPUT
AS
EXEC Web_SearchOneEKDA @chvDBName, @chvParid, @chvKeyNo, @chvPOS, @chvMode, @intBillType, @chvHasQty, @chvDefKType, @chvDefEType,
	@intPageNo, @intPageSize, @chvPageMode, @chvOperatorID, @chvImage, @chvOther1, @chvOther2, @intRowCount OUTPUT, 1
GO

-- Customers / suppliers for the picker: @chvBType '1' customers, '2' suppliers, other values both (btype.kind
-- 1 / 2, classes of both kinds 0). Levels, search, paging and the count as Web_SearchOneEKDA; PriceType = the
-- customer's price level. @Limit 1 keeps the partners operator @chvOperatorID may use (MB_BType_L).
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Web_SearchOneB')
DROP PROCEDURE Web_SearchOneB
GO
CREATE PROCEDURE Web_SearchOneB
	@chvDBName varchar(20),
	@chvParid varchar(50) = '',
	@chvBType varchar(10) = '',
	@chvPOS varchar(50) = '',
	@chvMode varchar(50) = '',
	@chvOther1 varchar(50) = '',
	@chvOther2 varchar(50) = '',
	@chvOther3 varchar(50) = '',
	@chvOther4 varchar(50) = '',
	@intPageNo varchar(10) = '',
	@intPageSize varchar(10) = '',
	@chvPageMode varchar(10) = '',
	@chvOperatorID varchar(50) = '',
	@chvOther5 varchar(50) = '',
	@chvOther6 varchar(50) = '',
	@chvOther7 varchar(50) = '',
	@intRowCount int = 0 OUTPUT,
	@Limit int = 0
AS
DECLARE @Parid varchar(50), @Page int, @Size int, @Kind int, @All int
SET @Parid = CASE WHEN ISNULL(@chvParid, '') = '' THEN '00000' ELSE @chvParid END
SET @chvPOS = ISNULL(@chvPOS, '')
SET @Kind = CASE WHEN @chvBType IN ('1', '2') THEN CONVERT(int, @chvBType) ELSE 0 END
SET @Page = CASE WHEN ISNUMERIC(@intPageNo) = 1 THEN CONVERT(int, @intPageNo) ELSE 1 END
SET @Size = CASE WHEN ISNUMERIC(@intPageSize) = 1 THEN CONVERT(int, @intPageSize) ELSE 0 END
SET @All = CASE WHEN @Limit = 0 OR EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = @chvOperatorID AND MangerBTypeID = '00001')
	THEN 1 ELSE 0 END
SELECT @intRowCount = COUNT(*) FROM btype t
WHERE ((@chvPOS = '' AND t.parid = @Parid)
	OR (@chvPOS <> '' AND NOT EXISTS (SELECT * FROM btype c WHERE c.parid = t.typeid)
		AND (t.usercode LIKE '%' + @chvPOS + '%' OR t.fullname LIKE '%' + @chvPOS + '%')))
	AND (@Kind = 0 OR t.kind = 0 OR t.kind = @Kind)
	AND (@All = 1 OR EXISTS (SELECT * FROM MB_BType_L k WHERE k.etypeid = @chvOperatorID AND k.typeid LIKE t.typeid + '%'))
IF @chvPageMode = '1'
	SELECT @intRowCount AS RowsCount
ELSE
	SELECT x.TypeId, x.ParId, x.UserCode, x.FullName, x.sonnum, x.PriceType FROM (
		SELECT ROW_NUMBER() OVER (ORDER BY t.usercode) AS RowNo, t.typeid AS TypeId, t.parid AS ParId,
			t.usercode AS UserCode, t.fullname AS FullName, (SELECT COUNT(*) FROM btype c WHERE c.parid = t.typeid) AS sonnum,
			t.price AS PriceType
		FROM btype t
		WHERE ((@chvPOS = '' AND t.parid = @Parid)
			OR (@chvPOS <> '' AND NOT EXISTS (SELECT * FROM btype c WHERE c.parid = t.typeid)
				AND (t.usercode LIKE '%' + @chvPOS + '%' OR t.fullname LIKE '%' + @chvPOS + '%')))
			AND (@Kind = 0 OR t.kind = 0 OR t.kind = @Kind)
			AND (@All = 1 OR EXISTS (SELECT * FROM MB_BType_L k WHERE k.etypeid = @chvOperatorID AND k.typeid LIKE t.typeid + '%'))) x
	WHERE @Size <= 0 OR (x.RowNo > (@Page - 1) * @Size AND x.RowNo <= @Page * @Size)
	ORDER BY x.RowNo
GO
-- As Web_SearchOneB, limited to the partners the operator may use.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Web_SearchOneB_Limit')
DROP PROCEDURE Web_SearchOneB_Limit
GO
CREATE PROCEDURE Web_SearchOneB_Limit
	@chvDBName varchar(20),
	@chvParid varchar(50) = '',
	@chvBType varchar(10) = '',
	@chvPOS varchar(50) = '',
	@chvMode varchar(50) = '',
	@chvOther1 varchar(50) = '',
	@chvOther2 varchar(50) = '',
	@chvOther3 varchar(50) = '',
	@chvOther4 varchar(50) = '',
	@intPageNo varchar(10) = '',
	@intPageSize varchar(10) = '',
	@chvPageMode varchar(10) = '',
	@chvOperatorID varchar(50) = '',
	@chvOther5 varchar(50) = '',
	@chvOther6 varchar(50) = '',
	@chvOther7 varchar(50) = '',
	@intRowCount int = 0 OUTPUT
AS
EXEC Web_SearchOneB @chvDBName, @chvParid, @chvBType, @chvPOS, @chvMode, @chvOther1, @chvOther2, @chvOther3, @chvOther4,
	@intPageNo, @intPageSize, @chvPageMode, @chvOperatorID, @chvOther5, @chvOther6, @chvOther7, @intRowCount OUTPUT, 1
GO

-- Goods for the product pickers, the body every product search below runs: with @POS empty the level below
-- @Parid ('' = every product without sub-products), else the products whose code or barcode (@Mode
-- 'UserCode' / 'entrycode') or name, initials or code (other modes) match @POS. Qty = the stock in warehouse
-- @KTypeName (all warehouses when empty); VipDiscount / VipPrice = the discount of member card @VipCardCode
-- (-1 = none). Paging and @RowsReturn '1' (the count) as Web_SearchOneEKDA; @WithIds 0 leaves out TypeId and
-- sonnum, which the 4.1 keyword search's caller adds itself.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Web_SearchPtypeRows')
DROP PROCEDURE Web_SearchPtypeRows
GO
CREATE PROCEDURE Web_SearchPtypeRows
	@Parid varchar(50),
	@POS varchar(50),
	@Mode varchar(50),
	@KTypeName varchar(50),
	@VipCardCode varchar(50),
	@intPageNo varchar(10),
	@intPageSize varchar(10),
	@RowsReturn varchar(10),
	@WithIds int,
	@intRowCount int OUTPUT
AS
DECLARE @Page int, @Size int, @Code int, @VipDiscount decimal(18, 4)
SET @Parid = ISNULL(@Parid, '')
SET @POS = ISNULL(@POS, '')
SET @KTypeName = ISNULL(@KTypeName, '')
SET @Code = CASE WHEN @Mode IN ('UserCode', 'entrycode') THEN 1 ELSE 0 END
SET @Page = CASE WHEN ISNUMERIC(@intPageNo) = 1 THEN CONVERT(int, @intPageNo) ELSE 1 END
SET @Size = CASE WHEN ISNUMERIC(@intPageSize) = 1 THEN CONVERT(int, @intPageSize) ELSE 0 END
SET @VipDiscount = -1
SELECT @VipDiscount = t.discount FROM vipcards c INNER JOIN vipcardtypes t ON t.cardtypeid = c.cardtypeid
WHERE c.cardno = @VipCardCode AND c.deleted = 0
SELECT @intRowCount = COUNT(*) FROM ptype t
WHERE (@POS = '' AND ((@Parid = '' AND NOT EXISTS (SELECT * FROM ptype c WHERE c.parid = t.typeid)) OR t.parid = @Parid))
	OR (@POS <> '' AND NOT EXISTS (SELECT * FROM ptype c WHERE c.parid = t.typeid)
		AND ((@Code = 1 AND (t.usercode LIKE @POS + '%' OR t.barcode = @POS))
		OR (@Code = 0 AND (t.fullname LIKE '%' + @POS + '%' OR t.pycode LIKE '%' + @POS + '%' OR t.usercode LIKE '%' + @POS + '%'))))
IF @RowsReturn = '1'
	SELECT @intRowCount AS RowsCount
ELSE IF @WithIds = 1
	SELECT x.TypeId, x.ParId, x.UserCode, x.FullName, x.Unit1, x.Unit2, x.UnitRate1, x.EntryCode, x.PyCode, x.sonnum, x.Qty,
		x.WxQty, x.preprice1, x.VipDiscount, x.VipPrice FROM (
		SELECT ROW_NUMBER() OVER (ORDER BY t.usercode) AS RowNo, t.typeid AS TypeId, t.parid AS ParId, t.usercode AS UserCode,
			t.fullname AS FullName, t.Unit1, t.Unit2, t.UnitRate1, t.barcode AS EntryCode, t.pycode AS PyCode,
			(SELECT COUNT(*) FROM ptype c WHERE c.parid = t.typeid) AS sonnum,
			(SELECT ISNULL(SUM(g.qty), 0) FROM goodsstocks g INNER JOIN stock k ON k.typeid = g.ktypeid
				WHERE g.ptypeid = t.typeid AND (@KTypeName = '' OR k.fullname = @KTypeName)) AS Qty,
			(SELECT ISNULL(SUM(g.wxqty), 0) FROM goodsstocks g INNER JOIN stock k ON k.typeid = g.ktypeid
				WHERE g.ptypeid = t.typeid AND (@KTypeName = '' OR k.fullname = @KTypeName)) AS WxQty,
			t.preprice1, @VipDiscount AS VipDiscount, -1 AS VipPrice
		FROM ptype t
		WHERE (@POS = '' AND ((@Parid = '' AND NOT EXISTS (SELECT * FROM ptype c WHERE c.parid = t.typeid)) OR t.parid = @Parid))
			OR (@POS <> '' AND NOT EXISTS (SELECT * FROM ptype c WHERE c.parid = t.typeid)
				AND ((@Code = 1 AND (t.usercode LIKE @POS + '%' OR t.barcode = @POS))
				OR (@Code = 0 AND (t.fullname LIKE '%' + @POS + '%' OR t.pycode LIKE '%' + @POS + '%' OR t.usercode LIKE '%' + @POS + '%'))))) x
	WHERE @Size <= 0 OR (x.RowNo > (@Page - 1) * @Size AND x.RowNo <= @Page * @Size)
	ORDER BY x.RowNo
ELSE
	SELECT x.UserCode, x.FullName, x.Unit1, x.Unit2, x.UnitRate1, x.EntryCode, x.PyCode, x.Qty, x.preprice1, x.VipDiscount,
		x.VipPrice FROM (
		SELECT ROW_NUMBER() OVER (ORDER BY t.usercode) AS RowNo, t.usercode AS UserCode,
			t.fullname AS FullName, t.Unit1, t.Unit2, t.UnitRate1, t.barcode AS EntryCode, t.pycode AS PyCode,
			(SELECT ISNULL(SUM(g.qty), 0) FROM goodsstocks g INNER JOIN stock k ON k.typeid = g.ktypeid
				WHERE g.ptypeid = t.typeid AND (@KTypeName = '' OR k.fullname = @KTypeName)) AS Qty,
			t.preprice1, @VipDiscount AS VipDiscount, -1 AS VipPrice
		FROM ptype t
		WHERE @POS <> '' AND NOT EXISTS (SELECT * FROM ptype c WHERE c.parid = t.typeid)
			AND ((@Code = 1 AND (t.usercode LIKE @POS + '%' OR t.barcode = @POS))
			OR (@Code = 0 AND (t.fullname LIKE '%' + @POS + '%' OR t.pycode LIKE '%' + @POS + '%' OR t.usercode LIKE '%' + @POS + '%')))) x
	WHERE @Size <= 0 OR (x.RowNo > (@Page - 1) * @Size AND x.RowNo <= @Page * @Size)
	ORDER BY x.RowNo
GO
-- Product browse of the 4.1 pickers (positional and named callers). The other parameters are accepted and
-- not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Web_SearchOneP_41')
DROP PROCEDURE Web_SearchOneP_41
GO
CREATE PROCEDURE Web_SearchOneP_41
	@chvDBName varchar(20),
	@chvParid varchar(50) = '',
	@chvPOS varchar(50) = '',
	@chvMode varchar(50) = '',
	@chrBTypeLx varchar(10) = '',
	@intBillType varchar(10) = '',
	@chrStyle varchar(10) = '',
	@chvKTypeName varchar(50) = '',
	@chvBTypeName varchar(50) = '',
	@intPageNo varchar(10) = '',
	@intPageSize varchar(10) = '',
	@chrRowsReturn varchar(10) = '',
	@chvOperatorID varchar(50) = '',
	@chvBillDate varchar(50) = '',
	@chvETypeName varchar(50) = '',
	@chvDtypeName varchar(50) = '',
	@chvVipCardCode varchar(50) = ''
AS
DECLARE @Count int
EXEC Web_SearchPtypeRows @chvParid, @chvPOS, @chvMode, @chvKTypeName, @chvVipCardCode, @intPageNo, @intPageSize, @chrRowsReturn, 1,
	@Count OUTPUT
GO
-- Product search by code or name of the 4.1 pickers.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Web_SearchMore_41')
DROP PROCEDURE Web_SearchMore_41
GO
CREATE PROCEDURE Web_SearchMore_41
	@chvDBName varchar(20),
	@chvParid varchar(50) = '',
	@chvPOS varchar(50) = '',
	@chvMode varchar(50) = '',
	@chvKTypeName varchar(50) = '',
	@chvBTypeName varchar(50) = '',
	@intPageNo varchar(10) = '',
	@intPageSize varchar(10) = '',
	@chrRowsReturn varchar(10) = '',
	@intBillType varchar(10) = '',
	@chvOperatorID varchar(50) = '',
	@chvBillDate varchar(50) = '',
	@chvETypeName varchar(50) = '',
	@chvDtypeName varchar(50) = '',
	@chvVipCardCode varchar(50) = ''
AS
DECLARE @Count int
EXEC Web_SearchPtypeRows '', @chvPOS, @chvMode, @chvKTypeName, @chvVipCardCode, @intPageNo, @intPageSize, @chrRowsReturn, 0,
	@Count OUTPUT
GO
-- Product browse of the 6.0 pickers; the last parameter returns the number of rows.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Web_SearchOneP')
DROP PROCEDURE Web_SearchOneP
GO
CREATE PROCEDURE Web_SearchOneP
	@chvDBName varchar(20),
	@chvParid varchar(50) = '',
	@chvTypeId varchar(50) = '',
	@chvMode varchar(50) = '',
	@intBillType varchar(10) = '',
	@chvKTypeName varchar(50) = '',
	@chvBTypeName varchar(50) = '',
	@intPageNo varchar(10) = '',
	@intPageSize varchar(10) = '',
	@chrRowsReturn varchar(10) = '',
	@chvOperatorID varchar(50) = '',
	@chvBillDate varchar(50) = '',
	@chvETypeName varchar(50) = '',
	@chvDtypeName varchar(50) = '',
	@chvVipCardCode varchar(50) = '',
	@SearchNumFlag varchar(10) = '0',
	@intRowCount int = 0 OUTPUT
AS
EXEC Web_SearchPtypeRows @chvParid, '', @chvMode, @chvKTypeName, @chvVipCardCode, @intPageNo, @intPageSize, @chrRowsReturn, 1,
	@intRowCount OUTPUT
GO
-- Product search by code or name of the 6.0 pickers.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Web_SearchMore')
DROP PROCEDURE Web_SearchMore
GO
CREATE PROCEDURE Web_SearchMore
	@chvDBName varchar(20),
	@chvPOS varchar(50) = '',
	@chvMode varchar(50) = '',
	@chvKTypeName varchar(50) = '',
	@chvBTypeName varchar(50) = '',
	@intPageNo varchar(10) = '',
	@intPageSize varchar(10) = '',
	@chrRowsReturn varchar(10) = '',
	@intBillType varchar(10) = '',
	@chvOperatorID varchar(50) = '',
	@chvBillDate varchar(50) = '',
	@chvETypeName varchar(50) = '',
	@chvDtypeName varchar(50) = '',
	@chvVipCardCode varchar(50) = '',
	@intInOrOut varchar(10) = '',
	@WxProperty varchar(10) = '',
	@intRowCount int = 0 OUTPUT
AS
EXEC Web_SearchPtypeRows '', @chvPOS, @chvMode, @chvKTypeName, @chvVipCardCode, @intPageNo, @intPageSize, @chrRowsReturn, 1,
	@intRowCount OUTPUT
GO
-- Goods list of the 6.0 stock count (every product, with the stock in warehouse @chvKTypeName).
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Web_SearchOnePv50')
DROP PROCEDURE Web_SearchOnePv50
GO
CREATE PROCEDURE Web_SearchOnePv50
	@chvDBName varchar(20),
	@chvParid varchar(50) = '',
	@chvPOS varchar(50) = '',
	@chvMode varchar(50) = '',
	@intBillType varchar(10) = '',
	@chvKTypeName varchar(50) = '',
	@chvBTypeName varchar(50) = '',
	@intPageNo varchar(10) = '',
	@intPageSize varchar(10) = '',
	@chrRowsReturn varchar(10) = '',
	@chvOperatorID varchar(50) = '',
	@chvBillDate varchar(50) = '',
	@chvETypeName varchar(50) = '',
	@chvDtypeName varchar(50) = '',
	@chvVipCardCode varchar(50) = '',
	@intRowCount varchar(10) = '0'
AS
DECLARE @Count int
EXEC Web_SearchPtypeRows @chvParid, @chvPOS, @chvMode, @chvKTypeName, @chvVipCardCode, @intPageNo, @intPageSize, @chrRowsReturn, 1,
	@Count OUTPUT
GO

-- Member card for the sale bill: no row when the card number is unknown; EndDate, deleted (0 in use),
-- discounttype (1..4 discount, 5 price) and the card type's discount.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Web_nVipcardExtend')
DROP PROCEDURE Web_nVipcardExtend
GO
CREATE PROCEDURE Web_nVipcardExtend
	@OperatorID varchar(50),
	@VipCardCode varchar(50),
	@szOther1 varchar(50) = '',
	@szOther2 varchar(50) = '',
	@szOther3 varchar(50) = '',
	@szOther4 varchar(50) = '',
	@szOther5 varchar(50) = '',
	@szOther6 varchar(50) = '',
	@szOther7 varchar(50) = '',
	@szOther8 varchar(50) = ''
AS
SELECT c.cardno AS VipCardCode, c.btypeid, c.ValidDate AS EndDate, c.deleted, t.discounttype, t.discount, t.cardkind
FROM vipcards c INNER JOIN vipcardtypes t ON t.cardtypeid = c.cardtypeid
WHERE c.cardno = @VipCardCode
GO

-- Sale order header of the 6.0 sale order page (positional parameters): stores the order in orderindex
-- and returns its number as the RETURN value. The period, number, source, link and finance parameters are
-- accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Gp_InsertOrderIndex')
DROP PROCEDURE Gp_InsertOrderIndex
GO
CREATE PROCEDURE Gp_InsertOrderIndex
	@BtypeID varchar(50),
	@EtypeID varchar(50),
	@KtypeID varchar(50),
	@BillDate varchar(20),
	@BillCode varchar(50),
	@BillType int,
	@TotalMoney decimal(18, 4),
	@TotalQty decimal(18, 4),
	@Period int = 1,
	@BillNo int = 0,
	@SourceVchCode int = 0,
	@Other varchar(50) = '',
	@ReachDate varchar(20) = '',
	@Explain varchar(200) = '',
	@CheckE varchar(50) = '',
	@LinkMode varchar(10) = '0',
	@Supply varchar(10) = '0',
	@Negative varchar(10) = '',
	@RedVchCode varchar(50) = '',
	@SourceVchCode2 varchar(50) = '',
	@ExchangeRate varchar(50) = '',
	@ExchangeRateDivide varchar(50) = '',
	@VchData varchar(50) = '',
	@ExplainCW varchar(200) = '',
	@Memo varchar(200) = ''
AS
DECLARE @Id int
INSERT INTO orderindex (billcode, billdate, billtype, btypeid, etypeid, ktypeid, totalmoney, totalqty, Comment, checke, reachdate)
VALUES (@BillCode, @BillDate, @BillType, @BtypeID, @EtypeID, @KtypeID, @TotalMoney, @TotalQty, ISNULL(@Explain, ''), ISNULL(@CheckE, ''),
	CASE WHEN ISNULL(@ReachDate, '') = '' THEN NULL ELSE CONVERT(datetime, @ReachDate) END)
SET @Id = @@IDENTITY
RETURN @Id
GO
-- A line of a 6.0 sale order: @intOrderID -1 adds it to order @intBillNumberID, another value changes that
-- line. @numTax and @intFlag are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Gp_UpdateOrderBill')
DROP PROCEDURE Gp_UpdateOrderBill
GO
CREATE PROCEDURE Gp_UpdateOrderBill
	@numTax bigint = 0,
	@intBillNumberID decimal(18, 0),
	@chvPTypeID varchar(50),
	@numQty decimal(18, 4),
	@numPrice decimal(18, 4),
	@numTotal decimal(18, 4),
	@numDiscountPrice decimal(18, 4),
	@numDiscount decimal(18, 4),
	@numTaxTotal decimal(18, 4),
	@chvComment varchar(200) = '',
	@intFlag bigint = 0,
	@intOrderID decimal(18, 0) = -1,
	@intIsUnitTow decimal(18, 0) = 0,
	@numReachQty decimal(18, 4) = 0,
	@numTaxPrice decimal(18, 4) = 0,
	@numSaleTotal decimal(18, 4) = 0
AS
IF @intOrderID = -1
	INSERT INTO orderbill (BillNumberID, PtypeId, Qty, Price, Discount, DiscountPrice, Total, DiscountTotal, TaxPrice, TaxTotal,
		ReachQty, IsUnitTwo, Comment)
	VALUES (@intBillNumberID, @chvPTypeID, @numQty, @numPrice, @numDiscount, @numDiscountPrice, @numTotal, @numTaxTotal, @numTaxPrice,
		@numTaxTotal, @numReachQty, @intIsUnitTow, ISNULL(@chvComment, ''))
ELSE
	UPDATE orderbill SET PtypeId = @chvPTypeID, Qty = @numQty, Price = @numPrice, Discount = @numDiscount,
		DiscountPrice = @numDiscountPrice, Total = @numTotal, DiscountTotal = @numTaxTotal, TaxPrice = @numTaxPrice, TaxTotal = @numTaxTotal,
		ReachQty = @numReachQty, IsUnitTwo = @intIsUnitTow, Comment = ISNULL(@chvComment, '')
	WHERE OrderID = @intOrderID AND BillNumberID = @intBillNumberID
GO

-- Purchase batches of a product in a warehouse for the batch picker of the stock count: batch number, quantity,
-- cost price, production and expiry date, oldest first. @OperatorID is accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Web_StockGoodsNumber')
DROP PROCEDURE Web_StockGoodsNumber
GO
CREATE PROCEDURE Web_StockGoodsNumber
	@OperatorID varchar(50),
	@KtypeID varchar(50),
	@PtypeID varchar(50)
AS
SELECT b.GoodsNumber, b.qty AS Qty, b.price AS Price, CONVERT(varchar(10), b.producedate, 120) AS producedate,
	CONVERT(varchar(10), b.validdate, 120) AS validdate
FROM goodsbatch b
WHERE b.ktypeid = @KtypeID AND b.ptypeid = @PtypeID AND b.qty > 0
ORDER BY b.producedate, b.id
GO

-- Stock status (positional parameters): the products with stock in warehouse @KtypeID (all warehouses when
-- empty) whose name contains @FullName and whose code or barcode starts with @PEntryCode; qty, price (the
-- retail price, preprice1) and total = qty x price, ordered by code. The other parameters are accepted and
-- not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Gp_qrStockAll_Line')
DROP PROCEDURE Gp_qrStockAll_Line
GO
CREATE PROCEDURE Gp_qrStockAll_Line
	@OperatorID varchar(50),
	@Period varchar(10) = '',
	@ParID varchar(50) = '00000',
	@KtypeID varchar(50) = '',
	@BtypeID varchar(50) = '',
	@UserCode varchar(50) = '',
	@FullName varchar(50) = '',
	@Standard varchar(50) = '',
	@OrderBy varchar(50) = 'usercode',
	@ShowAll varchar(10) = '1',
	@ShowZero varchar(10) = '0',
	@PEntryCode varchar(50) = '',
	@Other1 varchar(50) = '',
	@Other2 varchar(50) = '',
	@Other3 varchar(50) = '',
	@Flag varchar(10) = '0'
AS
SET @KtypeID = ISNULL(@KtypeID, '')
SET @FullName = ISNULL(@FullName, '')
SET @PEntryCode = ISNULL(@PEntryCode, '')
SELECT t.typeid AS TypeId, t.usercode, t.fullname, 0 AS sonnum, SUM(g.qty) AS qty, t.preprice1 AS price,
	SUM(g.qty) * t.preprice1 AS total
FROM ptype t INNER JOIN goodsstocks g ON g.ptypeid = t.typeid
WHERE (@KtypeID = '' OR g.ktypeid = @KtypeID)
	AND t.fullname LIKE '%' + @FullName + '%'
	AND (@PEntryCode = '' OR t.usercode LIKE @PEntryCode + '%' OR t.barcode = @PEntryCode)
GROUP BY t.typeid, t.usercode, t.fullname, t.preprice1
ORDER BY t.usercode
GO

-- Receivables and payables: the posted bills (billindex.ifaudit 1) of a customer or supplier change its
-- receivable (sale 11 +, sale return 45 -, receipt 4 -) or its payable (purchase 34 +, purchase return 6 -,
-- payment 66 -), on top of the opening balances btype.arTotal00 / apTotal00.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'vWeb_ArApLines')
DROP VIEW vWeb_ArApLines
GO
CREATE VIEW vWeb_ArApLines AS
SELECT i.btypeid, i.billdate, i.billcode, i.billtype,
	CASE WHEN i.billtype = 11 THEN i.totalmoney ELSE 0 END AS aradd,
	CASE WHEN i.billtype IN (45, 4) THEN i.totalmoney ELSE 0 END AS arreduce,
	CASE WHEN i.billtype = 34 THEN i.totalmoney ELSE 0 END AS apadd,
	CASE WHEN i.billtype IN (6, 66) THEN i.totalmoney ELSE 0 END AS apreduce
FROM billindex i
WHERE i.ifaudit = 1 AND i.billtype IN (11, 45, 4, 34, 6, 66)
GO
-- Balances of partner @ParId (itself, or the partners of class @ParId): araptotal = receivable - payable up to
-- @szEndDatePoint (all posted bills when empty). @OperatorID, @szEtypeIDS and @nType are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Gp_qrWl30625')
DROP PROCEDURE Gp_qrWl30625
GO
CREATE PROCEDURE Gp_qrWl30625
	@OperatorID varchar(50),
	@ParId varchar(50),
	@szEndDatePoint varchar(20) = '',
	@szEtypeIDS varchar(200) = '',
	@nType int = 1
AS
DECLARE @End datetime
SET @End = CASE WHEN ISNULL(@szEndDatePoint, '') = '' THEN '9999-12-31' ELSE CONVERT(datetime, @szEndDatePoint) END
SELECT b.typeid AS TypeId, b.usercode AS UserCode, b.fullname AS FullName,
	CAST(b.arTotal00 - b.apTotal00 + ISNULL((SELECT SUM(l.aradd - l.arreduce - l.apadd + l.apreduce) FROM vWeb_ArApLines l
		WHERE l.btypeid = b.typeid AND l.billdate <= @End), 0) AS decimal(18, 2)) AS araptotal
FROM btype b
WHERE (b.typeid = @ParId AND NOT EXISTS (SELECT * FROM btype c WHERE c.parid = b.typeid)) OR b.parid = @ParId
ORDER BY b.usercode
GO
-- The posted bills of partner @BtypeID dated @StartDate to @EndDate that change its receivable (@nType 1:
-- aradd / arreduce) or its payable (2: apadd / apreduce), by date, type and number; djlx = the bill type.
-- @OperatorID, @szEtypeIDS, @Orderby and @showRedWord are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'GP_WLDZ323')
DROP PROCEDURE GP_WLDZ323
GO
CREATE PROCEDURE GP_WLDZ323
	@OperatorID varchar(50),
	@BtypeID varchar(50),
	@szEtypeIDS varchar(200) = '',
	@nType int = 1,
	@Orderby varchar(100) = '',
	@showRedWord int = 0,
	@StartDate datetime,
	@EndDate datetime
AS
IF @nType = 2
	SELECT l.billdate AS BillDate, l.billcode AS BillCode, l.billtype AS djlx, CAST(l.apadd AS decimal(18, 2)) AS apadd,
		CAST(l.apreduce AS decimal(18, 2)) AS apreduce
	FROM vWeb_ArApLines l
	WHERE l.btypeid = @BtypeID AND l.billdate >= @StartDate AND l.billdate <= @EndDate AND (l.apadd <> 0 OR l.apreduce <> 0)
	ORDER BY l.billdate, l.billtype, l.billcode
ELSE
	SELECT l.billdate AS BillDate, l.billcode AS BillCode, l.billtype AS djlx, CAST(l.aradd AS decimal(18, 2)) AS aradd,
		CAST(l.arreduce AS decimal(18, 2)) AS arreduce
	FROM vWeb_ArApLines l
	WHERE l.btypeid = @BtypeID AND l.billdate >= @StartDate AND l.billdate <= @EndDate AND (l.aradd <> 0 OR l.arreduce <> 0)
	ORDER BY l.billdate, l.billtype, l.billcode
GO
-- Receivable (@nType 1) or payable (2) of partner @BtypeID before @StartDate, in @PreTotal. @OperatorID,
-- @ETypeId and @showZero are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'GP_GetBeforeDateAROrAPBalance23')
DROP PROCEDURE GP_GetBeforeDateAROrAPBalance23
GO
CREATE PROCEDURE GP_GetBeforeDateAROrAPBalance23
	@OperatorID varchar(50),
	@nType int,
	@StartDate datetime,
	@BtypeID varchar(50),
	@ETypeId varchar(50) = '',
	@showZero int = 0,
	@PreTotal decimal(18, 2) OUTPUT
AS
IF @nType = 2
	SELECT @PreTotal = b.apTotal00 + ISNULL((SELECT SUM(l.apadd - l.apreduce) FROM vWeb_ArApLines l
		WHERE l.btypeid = b.typeid AND l.billdate < @StartDate), 0)
	FROM btype b WHERE b.typeid = @BtypeID
ELSE
	SELECT @PreTotal = b.arTotal00 + ISNULL((SELECT SUM(l.aradd - l.arreduce) FROM vWeb_ArApLines l
		WHERE l.btypeid = b.typeid AND l.billdate < @StartDate), 0)
	FROM btype b WHERE b.typeid = @BtypeID
SET @PreTotal = ISNULL(@PreTotal, 0)
GO

-- Lines of bill @BillNumberID for the audit view, from the lines table @TableName ('SaleBill' or 'BuyBill';
-- the other bill kinds have no lines here): the product's code, name and unit with quantity, price, discount
-- and amount. @Mode is accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Web_StatDraftQuery')
DROP PROCEDURE Web_StatDraftQuery
GO
CREATE PROCEDURE Web_StatDraftQuery
	@BillNumberID int,
	@TableName varchar(50),
	@Mode int = 1
AS
IF @TableName = 'BuyBill'
	SELECT p.usercode, p.fullname, p.Unit1 AS unit, l.Qty, l.SalePrice, l.Discount, l.DiscountPrice, l.Total, l.PtypeId
	FROM buybill l INNER JOIN ptype p ON p.typeid = l.PtypeId WHERE l.BillNumberID = @BillNumberID ORDER BY l.id
ELSE
	SELECT p.usercode, p.fullname, p.Unit1 AS unit, l.Qty, l.SalePrice, l.Discount, l.DiscountPrice, l.Total, l.PtypeId
	FROM salebill l INNER JOIN ptype p ON p.typeid = l.PtypeId WHERE l.BillNumberID = @BillNumberID AND @TableName = 'SaleBill'
	ORDER BY l.id
GO
-- The index row of bill @BillNumberID.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'GP_SelectBillIndex')
DROP PROCEDURE GP_SelectBillIndex
GO
CREATE PROCEDURE GP_SelectBillIndex
	@BillNumberID int
AS
SELECT * FROM billindex WHERE BillNumberID = @BillNumberID
GO
-- Audits bill @AChildBillId: @AudStat 1 passes it (ifaudit 1), another value refuses it (-1), with the
-- reply @AudExplain. Only a bill waiting for audit can be audited: RETURN 1 when done, -1 otherwise.
-- @OperatorID and @BillIndexType are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'GP_BillAuditingDeal')
DROP PROCEDURE GP_BillAuditingDeal
GO
CREATE PROCEDURE GP_BillAuditingDeal
	@OperatorID varchar(50),
	@AChildBillId varchar(255),
	@AudStat bigint,
	@AudExplain varchar(1000) = '',
	@BillIndexType bigint = 0
AS
IF NOT EXISTS (SELECT * FROM billindex WHERE BillNumberID = @AChildBillId AND ifaudit = 0)
	RETURN -1
UPDATE billindex SET ifaudit = CASE WHEN @AudStat = 1 THEN 1 ELSE -1 END, auditexplain = ISNULL(@AudExplain, '')
WHERE BillNumberID = @AChildBillId
RETURN 1
GO
-- Takes the audit of bill @BillId back: a passed or refused bill waits for audit again (RETURN 1); a
-- bill already waiting gives -1. @OperatorID and @BillType are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Gp_UnCheckBill')
DROP PROCEDURE Gp_UnCheckBill
GO
CREATE PROCEDURE Gp_UnCheckBill
	@OperatorID varchar(50),
	@BillId varchar(50),
	@BillType varchar(10) = ''
AS
IF NOT EXISTS (SELECT * FROM billindex WHERE BillNumberID = @BillId AND ifaudit <> 0)
	RETURN -1
UPDATE billindex SET ifaudit = 0, auditexplain = '' WHERE BillNumberID = @BillId
RETURN 1
GO
