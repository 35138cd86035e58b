-- Sample data for the SQL Server stand-in (not main code): the CM product's own tables that the mobile
-- site's CM pages read and write (settings, employees, warehouses, customers and suppliers, goods, stock,
-- price list, bill headers DlyNdx and lines bakdly), the procedures they call, and a few rows. Run into the
-- sample CM account database before web/db/v3/v3_41.sql and web/db/cm/cm.sql (the project's MB objects);
-- re-runnable.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 't_gbl_sysdatacw')
CREATE TABLE t_gbl_sysdatacw (SubName varchar(50) NOT NULL PRIMARY KEY, SubValue nvarchar(100) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'employee')
CREATE TABLE employee (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, Namepy varchar(50) NOT NULL DEFAULT '', sonnum int NOT NULL DEFAULT 0,
	soncount int NOT NULL DEFAULT 0, deleted int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'stock')
CREATE TABLE stock (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, Namepy varchar(50) NOT NULL DEFAULT '', sonnum int NOT NULL DEFAULT 0,
	soncount int NOT NULL DEFAULT 0, deleted int NOT NULL DEFAULT 0)
-- isclient 1 = customer, 0 = supplier; preprice = the customer's price: 0 price90, 1 the price list (price),
-- 2..6 preprice1..preprice5 (7 preprice4, 8 none); ARTotal00 / APTotal00 = opening receivable / payable.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'btype')
CREATE TABLE btype (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, Namepy varchar(50) NOT NULL DEFAULT '', isclient int NOT NULL DEFAULT 1,
	preprice varchar(10) NOT NULL DEFAULT '0', sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0,
	ARTotal00 decimal(18, 4) NOT NULL DEFAULT 0, APTotal00 decimal(18, 4) NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptype')
CREATE TABLE ptype (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, Namepy varchar(50) NOT NULL DEFAULT '', barcode varchar(50) NOT NULL DEFAULT '',
	unit1 nvarchar(10) NOT NULL DEFAULT '', unit2 nvarchar(10) NOT NULL DEFAULT '', UnitRate1 decimal(18, 4) NOT NULL DEFAULT 1,
	price90 decimal(18, 4) NOT NULL DEFAULT 0, preprice1 decimal(18, 4) NOT NULL DEFAULT 0, preprice2 decimal(18, 4) NOT NULL DEFAULT 0,
	preprice3 decimal(18, 4) NOT NULL DEFAULT 0, preprice4 decimal(18, 4) NOT NULL DEFAULT 0, preprice5 decimal(18, 4) NOT NULL DEFAULT 0,
	preprice6 decimal(18, 4) NOT NULL DEFAULT 0, sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'goodsstocks')
CREATE TABLE goodsstocks (ptypeid varchar(50) NOT NULL, ktypeid varchar(50) NOT NULL, qty decimal(18, 4) NOT NULL DEFAULT 0,
	total decimal(18, 4) NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'price')
CREATE TABLE price (ptypeid varchar(50) NOT NULL, btypeid varchar(50) NOT NULL, saleprice decimal(18, 4) NOT NULL DEFAULT 0,
	costprice decimal(18, 4) NOT NULL DEFAULT 0, discount decimal(18, 4) NOT NULL DEFAULT 1)
-- Bill headers (VchType 11 sale, 151 sale order, 34 purchase, 14 stock surplus, 9 stock loss, 4 receipt,
-- 66 payment; draft 1 = not posted) and their lines.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'DlyNdx')
CREATE TABLE DlyNdx (Vchcode int IDENTITY(1, 1) NOT NULL PRIMARY KEY, Date datetime NOT NULL, Number varchar(50) NOT NULL,
	VchType int NOT NULL, Summary nvarchar(200) NOT NULL DEFAULT '', Comment nvarchar(200) NOT NULL DEFAULT '',
	btypeid varchar(50) NOT NULL DEFAULT '', etypeid varchar(50) NOT NULL DEFAULT '', ktypeid varchar(50) NOT NULL DEFAULT '',
	draft int NOT NULL DEFAULT 0, redword varchar(1) NOT NULL DEFAULT '', total decimal(18, 4) NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'bakdly')
CREATE TABLE bakdly (vchcode int NOT NULL, atypeid varchar(50) NULL, btypeid varchar(50) NULL, etypeid varchar(50) NULL,
	ktypeid varchar(50) NULL, ptypeid varchar(50) NOT NULL, qty decimal(18, 4) NOT NULL DEFAULT 0, discount decimal(18, 4) NULL,
	discountprice decimal(18, 4) NULL, goodsno int NULL, price decimal(18, 4) NULL, total decimal(18, 4) NULL,
	taxprice decimal(18, 4) NULL, taxtotal decimal(18, 4) NULL, date datetime NULL, usedtype varchar(10) NULL,
	tax_total decimal(18, 4) NULL, tax decimal(18, 4) NULL, discounttotal decimal(18, 4) NULL, vchtype int NOT NULL,
	projectid varchar(50) NULL, custom5 varchar(50) NULL, unit int NULL, readonly varchar(1) NULL)
GO

IF NOT EXISTS (SELECT * FROM t_gbl_sysdatacw)
BEGIN
	INSERT INTO t_gbl_sysdatacw (SubName, SubValue) VALUES ('version', 'GJPCW50')
	INSERT INTO t_gbl_sysdatacw (SubName, SubValue) VALUES ('Versionno', 'GJPCW959501')
	INSERT INTO t_gbl_sysdatacw (SubName, SubValue) VALUES ('inidate', '2011-01-01')
	INSERT INTO t_gbl_sysdatacw (SubName, SubValue) VALUES ('Reg_Dog', 'CM-000001')
END
IF NOT EXISTS (SELECT * FROM employee)
BEGIN
	INSERT INTO employee (typeid, parid, usercode, fullname, Namepy) VALUES ('00001', '00000', 'admin', N'管理员', 'GLY')
	INSERT INTO employee (typeid, parid, usercode, fullname, Namepy) VALUES ('00002', '00000', 'zhangsan', N'张三', 'ZS')
	INSERT INTO employee (typeid, parid, usercode, fullname, Namepy) VALUES ('00003', '00000', 'lisi', N'李四', 'LS')
	INSERT INTO employee (typeid, parid, usercode, fullname, Namepy) VALUES ('00004', '00000', 'wangwu', N'王五', 'WW')
	INSERT INTO employee (typeid, parid, usercode, fullname, Namepy, deleted) VALUES ('00005', '00000', 'zhaoliu', N'赵六', 'ZL', 1)
END
IF NOT EXISTS (SELECT * FROM stock)
BEGIN
	INSERT INTO stock (typeid, parid, usercode, fullname, Namepy) VALUES ('00001', '00000', 'K01', N'总仓', 'ZC')
	INSERT INTO stock (typeid, parid, usercode, fullname, Namepy) VALUES ('00002', '00000', 'K02', N'门店仓', 'MDC')
END
IF NOT EXISTS (SELECT * FROM btype)
BEGIN
	INSERT INTO btype (typeid, parid, usercode, fullname, Namepy, sonnum, soncount) VALUES ('00001', '00000', 'KH', N'客户', 'KH', 2, 2)
	INSERT INTO btype (typeid, parid, usercode, fullname, Namepy, preprice, ARTotal00)
		VALUES ('0000100001', '00001', 'KH001', N'华联超市', 'HLCS', '2', 500)
	INSERT INTO btype (typeid, parid, usercode, fullname, Namepy, preprice) VALUES ('0000100002', '00001', 'KH002', N'新华书店', 'XHSD', '1')
	INSERT INTO btype (typeid, parid, usercode, fullname, Namepy, isclient, sonnum, soncount) VALUES ('00002', '00000', 'GYS', N'供应商', 'GYS', 0, 1, 1)
	INSERT INTO btype (typeid, parid, usercode, fullname, Namepy, isclient, APTotal00)
		VALUES ('0000200001', '00002', 'GYS001', N'光明食品厂', 'GMSPC', 0, 300)
END
IF NOT EXISTS (SELECT * FROM ptype)
BEGIN
	INSERT INTO ptype (typeid, parid, usercode, fullname, Namepy, sonnum, soncount) VALUES ('00001', '00000', 'SP', N'饮料', 'YL', 3, 3)
	INSERT INTO ptype (typeid, parid, usercode, fullname, Namepy, barcode, unit1, unit2, UnitRate1, price90, preprice1, preprice2)
		VALUES ('0000100001', '00001', 'SP001', N'可乐', 'KL', '6901000000011', N'瓶', N'箱', 24, 3, 2.5, 2.4)
	INSERT INTO ptype (typeid, parid, usercode, fullname, Namepy, barcode, unit1, unit2, UnitRate1, price90, preprice1, preprice2)
		VALUES ('0000100002', '00001', 'SP002', N'雪碧', 'XB', '6901000000028', N'瓶', '', 1, 3, 2.6, 2.5)
	INSERT INTO ptype (typeid, parid, usercode, fullname, Namepy, barcode, unit1, unit2, UnitRate1, price90, preprice1, preprice2)
		VALUES ('0000100003', '00001', 'SP003', N'橙汁', 'CZ', '6901000000035', N'瓶', N'箱', 12, 5, 4.5, 4.2)
END
IF NOT EXISTS (SELECT * FROM goodsstocks)
BEGIN
	INSERT INTO goodsstocks (ptypeid, ktypeid, qty, total) VALUES ('0000100001', '00001', 120, 240)
	INSERT INTO goodsstocks (ptypeid, ktypeid, qty, total) VALUES ('0000100002', '00001', 40, 100)
	INSERT INTO goodsstocks (ptypeid, ktypeid, qty, total) VALUES ('0000100001', '00002', 24, 48)
END
IF NOT EXISTS (SELECT * FROM price)
	INSERT INTO price (ptypeid, btypeid, saleprice, costprice, discount) VALUES ('0000100001', '0000100002', 2.8, 2, 0.95)
-- Posted bills of the customer 华联超市 (a sale and a receipt) and the supplier 光明食品厂 (a purchase and a
-- payment), with the lines of the sale and the purchase.
IF NOT EXISTS (SELECT * FROM DlyNdx WHERE Number = 'XS-2011-01-05-0001')
BEGIN
	INSERT INTO DlyNdx (Date, Number, VchType, Summary, btypeid, etypeid, ktypeid, total)
		VALUES ('2011-01-05', 'XS-2011-01-05-0001', 11, N'销售', '0000100001', '00002', '00001', 480)
	INSERT INTO bakdly (vchcode, atypeid, btypeid, etypeid, ktypeid, ptypeid, qty, discount, discountprice, price, total, date, vchtype, unit)
		SELECT Vchcode, '0000100001', btypeid, etypeid, ktypeid, '0000100001', 160, 1, 3, 3, 480, Date, 11, 1
		FROM DlyNdx WHERE Number = 'XS-2011-01-05-0001'
	INSERT INTO DlyNdx (Date, Number, VchType, Summary, btypeid, etypeid, total)
		VALUES ('2011-01-20', 'SK-2011-01-20-0001', 4, N'收货款', '0000100001', '00002', 300)
	INSERT INTO DlyNdx (Date, Number, VchType, Summary, btypeid, etypeid, ktypeid, total)
		VALUES ('2011-01-03', 'JH-2011-01-03-0001', 34, N'进货', '0000200001', '00002', '00001', 1000)
	INSERT INTO bakdly (vchcode, atypeid, btypeid, etypeid, ktypeid, ptypeid, qty, discount, discountprice, price, total, date, vchtype, unit)
		SELECT Vchcode, '0000100001', btypeid, etypeid, ktypeid, '0000100002', 500, 1, 2, 2, 1000, Date, 34, 1
		FROM DlyNdx WHERE Number = 'JH-2011-01-03-0001'
	INSERT INTO DlyNdx (Date, Number, VchType, Summary, btypeid, etypeid, total)
		VALUES ('2011-01-25', 'FK-2011-01-25-0001', 66, N'付货款', '0000200001', '00002', 600)
END
GO

-- Writes a bill header (draft) and leaves its Vchcode in @@IDENTITY. The parameters the pages send that
-- this stand-in keeps no column for are accepted and not stored.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_jxc_insertdlyndx')
DROP PROCEDURE p_jxc_insertdlyndx
GO
CREATE PROCEDURE p_jxc_insertdlyndx
	@Date datetime, @Number varchar(50), @VchType int, @Summary nvarchar(200), @Comment nvarchar(200),
	@btypeid varchar(50), @etypeid varchar(50), @ktypeid varchar(50), @ktypeid2 varchar(50), @ifcheck varchar(10),
	@checke varchar(50), @Period int, @accounte varchar(50), @inputno varchar(50), @draft int, @redword varchar(1),
	@attach int, @BillType int, @GatheringDate datetime, @Projectid varchar(50), @Custom1 varchar(50),
	@Custom2 varchar(50), @Custom3 varchar(50), @Custom4 varchar(50), @Custom5 varchar(50), @ETypeID2 varchar(50),
	@SourceNumber varchar(50), @SourceVchcode int, @SourceVchtype int, @CashOver int, @dTotal decimal(18, 4),
	@szTemp1 varchar(50), @szTemp2 varchar(50), @UserDefined01 varchar(50), @UserDefined02 varchar(50),
	@UserDefined03 varchar(50), @Audit varchar(10), @BTypeID2 varchar(50)
AS
INSERT INTO DlyNdx (Date, Number, VchType, Summary, Comment, btypeid, etypeid, ktypeid, draft, redword, total)
VALUES (@Date, @Number, @VchType, ISNULL(@Summary, ''), ISNULL(@Comment, ''), ISNULL(@btypeid, ''), ISNULL(@etypeid, ''),
	ISNULL(@ktypeid, ''), @draft, ISNULL(@redword, ''), ISNULL(@dTotal, 0))
GO

-- Receivables (sales less receipts and sale returns) and payables (purchases less payments and purchase
-- returns) of @szBTypeID from its posted bills: arl / apl added and ard / apd taken off from @szBeginDate to
-- @szEndDate, ar / ap the balance at @szEndDate with the opening balance. @lIsClient, @Custom1, @OperatorID
-- and @Custom4 are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_Jxc_ARAPGroup')
DROP PROCEDURE p_Jxc_ARAPGroup
GO
CREATE PROCEDURE p_Jxc_ARAPGroup
	@szBTypeID varchar(50), @szBeginDate datetime, @szEndDate datetime, @lIsClient int, @Custom1 int,
	@OperatorID varchar(50), @Custom4 int
AS
SELECT b.typeid, b.usercode AS UserCode, b.fullname AS FullName,
	CAST(ISNULL((SELECT SUM(d.total) FROM DlyNdx d WHERE d.btypeid = b.typeid AND d.draft = 0 AND d.VchType = 11
		AND d.Date >= @szBeginDate AND d.Date <= @szEndDate), 0) AS decimal(18, 2)) AS arl,
	CAST(ISNULL((SELECT SUM(d.total) FROM DlyNdx d WHERE d.btypeid = b.typeid AND d.draft = 0 AND d.VchType IN (4, 45)
		AND d.Date >= @szBeginDate AND d.Date <= @szEndDate), 0) AS decimal(18, 2)) AS ard,
	CAST(b.ARTotal00 + ISNULL((SELECT SUM(CASE WHEN d.VchType = 11 THEN d.total ELSE -d.total END) FROM DlyNdx d
		WHERE d.btypeid = b.typeid AND d.draft = 0 AND d.VchType IN (11, 4, 45) AND d.Date <= @szEndDate), 0) AS decimal(18, 2)) AS ar,
	CAST(ISNULL((SELECT SUM(d.total) FROM DlyNdx d WHERE d.btypeid = b.typeid AND d.draft = 0 AND d.VchType = 34
		AND d.Date >= @szBeginDate AND d.Date <= @szEndDate), 0) AS decimal(18, 2)) AS apl,
	CAST(ISNULL((SELECT SUM(d.total) FROM DlyNdx d WHERE d.btypeid = b.typeid AND d.draft = 0 AND d.VchType IN (66, 6)
		AND d.Date >= @szBeginDate AND d.Date <= @szEndDate), 0) AS decimal(18, 2)) AS apd,
	CAST(b.APTotal00 + ISNULL((SELECT SUM(CASE WHEN d.VchType = 34 THEN d.total ELSE -d.total END) FROM DlyNdx d
		WHERE d.btypeid = b.typeid AND d.draft = 0 AND d.VchType IN (34, 66, 6) AND d.Date <= @szEndDate), 0) AS decimal(18, 2)) AS ap
FROM btype b
WHERE b.typeid = @szBTypeID
GO

-- The posted bills of customer or supplier @szBtypeId dated @szbeginDate to @szendDate, oldest first:
-- ATotal = the debit of its account (sale, payment), DTotal = the credit (receipt, purchase, returns).
-- The other parameters are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'p_jxc_Memo')
DROP PROCEDURE p_jxc_Memo
GO
CREATE PROCEDURE p_jxc_Memo
	@cMode varchar(10), @lMode varchar(10), @Vchtype varchar(10), @szAtypeId varchar(50), @szPtypeId varchar(50),
	@szBtypeId varchar(50), @szEtypeId varchar(50), @szKtypeId varchar(50), @szDtypeId varchar(50),
	@cZTypeID varchar(50), @szPeriod varchar(10), @szbeginDate datetime, @szendDate datetime, @OperatorID varchar(50),
	@szPinPai varchar(50)
AS
SELECT CONVERT(varchar(10), d.Date, 120) AS Date, d.Number, d.Summary, d.VchType,
	CAST(CASE WHEN d.VchType IN (11, 66) THEN d.total ELSE 0 END AS decimal(18, 2)) AS ATotal,
	CAST(CASE WHEN d.VchType IN (4, 45, 34, 6) THEN d.total ELSE 0 END AS decimal(18, 2)) AS DTotal
FROM DlyNdx d
WHERE d.btypeid = @szBtypeId AND d.draft = 0 AND d.VchType IN (11, 4, 45, 34, 66, 6)
	AND d.Date >= @szbeginDate AND d.Date <= @szendDate
ORDER BY d.Date, d.Vchcode
GO
