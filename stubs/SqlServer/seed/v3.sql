-- Sample data for the SQL Server stand-in (not main code): the V3 product's own tables that the mobile
-- site's login, menu, operator, rights, bill-number and trial code reads, and the tables and procedures
-- of its profit, cash-and-bank and bill-audit pages and its employee and warehouse pickers, with a few
-- rows. Run into each sample V3 account database before web/db/v3/<version>.sql; re-runnable.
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
	fullname nvarchar(50) NOT NULL, price varchar(10) NOT NULL DEFAULT '0', sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptype')
CREATE TABLE ptype (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, Unit1 nvarchar(10) NOT NULL DEFAULT '', Unit2 nvarchar(10) NOT NULL DEFAULT '',
	UnitRate1 decimal(18, 4) NOT NULL DEFAULT 0, preprice1 decimal(18, 4) NOT NULL DEFAULT 0, preprice2 decimal(18, 4) NOT NULL DEFAULT 0,
	preprice3 decimal(18, 4) NOT NULL DEFAULT 0, preprice4 decimal(18, 4) NOT NULL DEFAULT 0, preprice5 decimal(18, 4) NOT NULL DEFAULT 0,
	sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'loginuser')
CREATE TABLE loginuser (etypeid varchar(50) NOT NULL PRIMARY KEY)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'monthproc')
CREATE TABLE monthproc (monthno nvarchar(20) NOT NULL, startDate datetime NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'billindex')
CREATE TABLE billindex (BillNumberID int IDENTITY(1, 1) NOT NULL PRIMARY KEY, billcode varchar(50) NOT NULL, billdate datetime NULL,
	etypeid varchar(50) NULL, Comment nvarchar(200) NULL, ID int NULL, billtype int NOT NULL DEFAULT 0,
	btypeid varchar(50) NOT NULL DEFAULT '', ktypeid varchar(50) NOT NULL DEFAULT '', totalmoney decimal(18, 4) NOT NULL DEFAULT 0,
	ifaudit int NOT NULL DEFAULT 0, auditingtype int NOT NULL DEFAULT 1)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'orderindex')
CREATE TABLE orderindex (BillNumberID int IDENTITY(1, 1) NOT NULL PRIMARY KEY, billcode varchar(50) NOT NULL, billdate datetime NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'vipcardtypes')
CREATE TABLE vipcardtypes (cardtypeid int NOT NULL PRIMARY KEY, cardkind nvarchar(50) NOT NULL, discount decimal(18, 4) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'vipcards')
CREATE TABLE vipcards (cardid int NOT NULL PRIMARY KEY, cardno varchar(50) NOT NULL, btypeid varchar(50) NOT NULL,
	cardtypeid int NOT NULL, ValidDate datetime NOT NULL)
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
IF NOT EXISTS (SELECT * FROM btype)
BEGIN
	INSERT INTO btype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00001', '00000', 'KH', N'客户', 2, 2)
	INSERT INTO btype (typeid, parid, usercode, fullname, price) VALUES ('0000100001', '00001', 'KH001', N'华东商场', '1')
	INSERT INTO btype (typeid, parid, usercode, fullname, price) VALUES ('0000100002', '00001', 'KH002', N'城西超市', '2')
	INSERT INTO btype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00002', '00000', 'GYS', N'供应商', 1, 1)
	INSERT INTO btype (typeid, parid, usercode, fullname) VALUES ('0000200001', '00002', 'GYS001', N'明达食品厂')
END
IF NOT EXISTS (SELECT * FROM ptype)
BEGIN
	INSERT INTO ptype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00001', '00000', 'SP', N'饮料', 2, 2)
	INSERT INTO ptype (typeid, parid, usercode, fullname, Unit1, Unit2, UnitRate1, preprice1, preprice2, preprice3, preprice4, preprice5)
		VALUES ('0000100001', '00001', 'SP001', N'矿泉水', N'瓶', N'箱', 24, 2, 1.8, 1.6, 1.5, 1.2)
	INSERT INTO ptype (typeid, parid, usercode, fullname, Unit1, Unit2, UnitRate1, preprice1, preprice2, preprice3, preprice4, preprice5)
		VALUES ('0000100002', '00001', 'SP002', N'绿茶', N'瓶', N'箱', 12, 3.5, 3.2, 3, 2.8, 2.2)
END
IF NOT EXISTS (SELECT * FROM loginuser)
	INSERT INTO loginuser (etypeid) VALUES ('00001')
IF NOT EXISTS (SELECT * FROM monthproc)
	INSERT INTO monthproc (monthno, startDate) VALUES (N'本期', '2011-01-01')
IF NOT EXISTS (SELECT * FROM vipcardtypes)
	INSERT INTO vipcardtypes (cardtypeid, cardkind, discount) VALUES (1, N'金卡', 0.9)
IF NOT EXISTS (SELECT * FROM vipcards)
	INSERT INTO vipcards (cardid, cardno, btypeid, cardtypeid, ValidDate) VALUES (1, 'VIP001', '0000100001', 1, '2030-12-31')
GO

-- Bill types, accounts and sample bills with their account lines: an audited sale, purchase and expense, and
-- a sale and a purchase waiting for audit (billindex.ifaudit 0 waiting, 1 passed, -1 refused; auditingtype
-- 1 in order, 2 any, 3 all auditors).
IF NOT EXISTS (SELECT * FROM billname)
BEGIN
	INSERT INTO billname (billtype, billname) VALUES (6, N'采购退货单')
	INSERT INTO billname (billtype, billname) VALUES (11, N'销售单')
	INSERT INTO billname (billtype, billname) VALUES (34, N'采购入库单')
	INSERT INTO billname (billtype, billname) VALUES (45, N'销售退货单')
	INSERT INTO billname (billtype, billname) VALUES (115, N'费用单')
	INSERT INTO billname (billtype, billname) VALUES (151, N'销售订单')
	INSERT INTO billname (billtype, billname) VALUES (306, N'库存盘点单')
END
IF NOT EXISTS (SELECT * FROM atype)
BEGIN
	INSERT INTO atype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00001', '00000', '1', N'资产类', 2, 2)
	INSERT INTO atype (typeid, parid, usercode, fullname, Total00) VALUES ('0000100001', '00001', '101', N'现金', 1000)
	INSERT INTO atype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('0000100002', '00001', '102', N'银行存款', 2, 2)
	INSERT INTO atype (typeid, parid, usercode, fullname, Total00) VALUES ('000010000200001', '0000100002', '10201', N'工商银行', 5000)
	INSERT INTO atype (typeid, parid, usercode, fullname, Total00) VALUES ('000010000200002', '0000100002', '10202', N'建设银行', 2000)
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
	UPDATE billindex SET ID = BillNumberID WHERE ID IS NULL AND billcode IN ('XS-20110105-0001', 'CG-20110106-0001',
		'FY-20110110-0001', 'XS-20110112-0001', 'CG-20110113-0001')
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '0000300001', '00001', 480, 1 FROM billindex WHERE billcode = 'XS-20110105-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '0000100001', '00001', 480, 1 FROM billindex WHERE billcode = 'XS-20110105-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '0000400001', '00001', 300, 1 FROM billindex WHERE billcode = 'XS-20110105-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '000010000200001', '00001', -300, 1 FROM billindex WHERE billcode = 'CG-20110106-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '0000400002', '00001', 50, 1 FROM billindex WHERE billcode = 'FY-20110110-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '0000100001', '00001', -50, 1 FROM billindex WHERE billcode = 'FY-20110110-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '0000300001', '00001', 240, 0 FROM billindex WHERE billcode = 'XS-20110112-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '0000100001', '00001', 240, 0 FROM billindex WHERE billcode = 'XS-20110112-0001'
	INSERT INTO listtable (BillNumberID, atypeid, EtypeId, total, audited)
		SELECT BillNumberID, '000010000200002', '00001', -120, 0 FROM billindex WHERE billcode = 'CG-20110113-0001'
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

-- Employee (@chvDBName 'employee') or warehouse ('stock') pickers: the level below @chvParid ('' = the top,
-- 00000), or with @chvMode set the records whose name or code contains @chvPOS; employees not deleted.
-- Rows TypeId, UserCode, FullName, ParId, sonnum by type id, @intPageSize a page (page @intPageNo; '' = all);
-- @chvPageMode '1' gives the number of rows instead. @intRowCount returns the number of rows. The other
-- parameters are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Web_SearchOneEKDA')
DROP PROCEDURE Web_SearchOneEKDA
GO
CREATE PROCEDURE Web_SearchOneEKDA
	@chvDBName varchar(50) = 'stock',
	@chvParid varchar(50) = '',
	@chvKeyNo varchar(50) = '',
	@chvPOS varchar(100) = '',
	@chvMode varchar(50) = '',
	@chvBillType varchar(50) = '',
	@chvHasStock varchar(50) = '',
	@chvStockName varchar(50) = '',
	@chvBtypeId varchar(50) = '',
	@intPageNo varchar(10) = '',
	@intPageSize varchar(10) = '',
	@chvPageMode varchar(10) = '',
	@chvOperatorID varchar(50) = '',
	@chvPosQueryImg varchar(50) = '',
	@chvReserve1 varchar(50) = '',
	@chvReserve2 varchar(50) = '',
	@intRowCount int = 0 OUTPUT
AS
DECLARE @ParId varchar(50), @Search varchar(100), @First int, @Last int
SET @ParId = ISNULL(NULLIF(@chvParid, ''), '00000')
SET @Search = CASE WHEN ISNULL(@chvMode, '') = '' THEN '' ELSE ISNULL(@chvPOS, '') END
SET @First = 1
SET @Last = 2147483647
IF ISNULL(@intPageNo, '') <> '' AND ISNULL(@intPageSize, '') <> ''
BEGIN
	SET @First = (CAST(@intPageNo AS int) - 1) * CAST(@intPageSize AS int) + 1
	SET @Last = CAST(@intPageNo AS int) * CAST(@intPageSize AS int)
END
IF @chvDBName = 'employee'
BEGIN
	SELECT @intRowCount = COUNT(*) FROM employee
	WHERE deleted = 0 AND (@Search = '' AND parid = @ParId OR @Search <> '' AND (fullname LIKE '%' + @Search + '%' OR usercode LIKE '%' + @Search + '%'))
	IF @chvPageMode = '1'
		SELECT @intRowCount AS AllCount
	ELSE
		SELECT TypeId, UserCode, FullName, ParId, sonnum FROM (
			SELECT ROW_NUMBER() OVER (ORDER BY typeid) AS RowNo, typeid AS TypeId, usercode AS UserCode, fullname AS FullName,
				parid AS ParId, sonnum
			FROM employee
			WHERE deleted = 0 AND (@Search = '' AND parid = @ParId OR @Search <> '' AND (fullname LIKE '%' + @Search + '%' OR usercode LIKE '%' + @Search + '%'))
		) t WHERE t.RowNo BETWEEN @First AND @Last ORDER BY t.RowNo
END
ELSE
BEGIN
	SELECT @intRowCount = COUNT(*) FROM stock
	WHERE @Search = '' AND parid = @ParId OR @Search <> '' AND (fullname LIKE '%' + @Search + '%' OR usercode LIKE '%' + @Search + '%')
	IF @chvPageMode = '1'
		SELECT @intRowCount AS AllCount
	ELSE
		SELECT TypeId, UserCode, FullName, ParId, sonnum FROM (
			SELECT ROW_NUMBER() OVER (ORDER BY typeid) AS RowNo, typeid AS TypeId, usercode AS UserCode, fullname AS FullName,
				parid AS ParId, sonnum
			FROM stock
			WHERE @Search = '' AND parid = @ParId OR @Search <> '' AND (fullname LIKE '%' + @Search + '%' OR usercode LIKE '%' + @Search + '%')
		) t WHERE t.RowNo BETWEEN @First AND @Last ORDER BY t.RowNo
END
GO
