-- Sample data for the SQL Server stand-in (not main code): the QF product's own tables and procedures that
-- the mobile site's QF pages call (sale bill, purchase return, stock count, stock status, receivables and
-- payables), with a few rows. Run into each sample QF account database before web/db/v3/v3_41.sql, whose
-- add-on objects (MB_*) the QF sets use, and web/db/qf/qf.sql; then seed/qfdemo.sql. Re-runnable.
-- Bills: BillIndex holds every header (Draft 1 = saved from the phone, not yet posted; only posted bills,
-- Draft 0, move stock and balances), SaleBill / BuyBill / BuyBackBill their lines. Batches in stock:
-- GoodsStocks (one row per batch and storage location, Klocation). A stock count is saved into
-- CheckStockM/D, a count by storage location into CheckLocationM/D (lines go through CheckLocationDTemp);
-- CheckStockStatM/CheckStocktable and GoodsLocationsCheck are the book stock of the open counts.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'sysdata')
CREATE TABLE sysdata (subno int NOT NULL, subname varchar(50) NOT NULL, SubValue nvarchar(100) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'employee')
CREATE TABLE employee (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, PinYinCode varchar(50) NOT NULL DEFAULT '', sonnum int NOT NULL DEFAULT 0,
	soncount int NOT NULL DEFAULT 0, deleted int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'stock')
CREATE TABLE stock (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, PinYinCode varchar(50) NOT NULL DEFAULT '', sonnum int NOT NULL DEFAULT 0,
	soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'Klocation')
CREATE TABLE Klocation (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, ktypeid varchar(50) NOT NULL,
	usercode varchar(50) NOT NULL, fullname nvarchar(50) NOT NULL, PinYinCode varchar(50) NOT NULL DEFAULT '')
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'btype')
CREATE TABLE btype (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, PinYinCode varchar(50) NOT NULL DEFAULT '', sonnum int NOT NULL DEFAULT 0,
	price varchar(10) NOT NULL DEFAULT '0', soncount int NOT NULL DEFAULT 0, artotal00 decimal(18, 4) NOT NULL DEFAULT 0,
	aptotal00 decimal(18, 4) NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptype')
CREATE TABLE ptype (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, PinYinCode varchar(50) NOT NULL DEFAULT '', BarCode varchar(50) NOT NULL DEFAULT '',
	Standard nvarchar(50) NOT NULL DEFAULT '', Unit1 nvarchar(10) NOT NULL DEFAULT '', Unit2 nvarchar(10) NOT NULL DEFAULT '',
	UnitRate1 decimal(18, 4) NOT NULL DEFAULT 1, recprice decimal(18, 4) NOT NULL DEFAULT 0,
	preprice1 decimal(18, 4) NOT NULL DEFAULT 0, preprice2 decimal(18, 4) NOT NULL DEFAULT 0,
	preprice3 decimal(18, 4) NOT NULL DEFAULT 0, preprice4 decimal(18, 4) NOT NULL DEFAULT 0,
	ltax decimal(18, 4) NOT NULL DEFAULT 0, sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'tracksaleprice')
CREATE TABLE tracksaleprice (Btypeid varchar(50) NOT NULL, Ptypeid varchar(50) NOT NULL, SalePrice decimal(18, 4) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'GoodsStocks')
CREATE TABLE GoodsStocks (StockUniqueID varchar(50) NOT NULL PRIMARY KEY, ptypeid varchar(50) NOT NULL, ktypeid varchar(50) NOT NULL,
	GTypeID varchar(50) NOT NULL DEFAULT '', JobNumber varchar(50) NOT NULL DEFAULT '', OutFactoryDate datetime NOT NULL DEFAULT '',
	ValidityPeriod datetime NOT NULL DEFAULT '', qty decimal(18, 4) NOT NULL DEFAULT 0, price decimal(18, 4) NOT NULL DEFAULT 0,
	ProviderID varchar(50) NOT NULL DEFAULT '', GoodsOrder int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'billname')
CREATE TABLE billname (billtype int NOT NULL PRIMARY KEY, billname nvarchar(50) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'BillIndex')
CREATE TABLE BillIndex (BillNumberId int IDENTITY(1, 1) NOT NULL PRIMARY KEY, BillDate datetime NOT NULL,
	BillCode varchar(50) NOT NULL, BillType int NOT NULL, Comment nvarchar(200) NOT NULL DEFAULT '',
	btypeid varchar(50) NOT NULL DEFAULT '', etypeid varchar(50) NOT NULL DEFAULT '', ktypeid varchar(50) NOT NULL DEFAULT '',
	CheckE varchar(50) NOT NULL DEFAULT '', BillE varchar(50) NOT NULL DEFAULT '', TotalMoney decimal(18, 4) NOT NULL DEFAULT 0,
	TotalQty decimal(18, 4) NOT NULL DEFAULT 0, Tax decimal(18, 4) NOT NULL DEFAULT 0, Draft int NOT NULL DEFAULT 0,
	RedWord int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'OrderIndex')
CREATE TABLE OrderIndex (BillNumberId int IDENTITY(1, 1) NOT NULL PRIMARY KEY, BillDate datetime NOT NULL, BillCode varchar(50) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'SaleBill')
CREATE TABLE SaleBill (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, BillNumberId int NOT NULL, PtypeId varchar(50) NOT NULL,
	Qty decimal(18, 4) NOT NULL, SalePrice decimal(18, 4) NOT NULL DEFAULT 0, Discount decimal(18, 4) NOT NULL DEFAULT 1,
	DiscountPrice decimal(18, 4) NOT NULL DEFAULT 0, Total decimal(18, 4) NOT NULL DEFAULT 0, TaxPrice decimal(18, 4) NOT NULL DEFAULT 0,
	TaxTotal decimal(18, 4) NOT NULL DEFAULT 0, Tax decimal(18, 4) NOT NULL DEFAULT 0, CostPrice decimal(18, 4) NOT NULL DEFAULT 0,
	JobNumber varchar(50) NOT NULL DEFAULT '', OutFactoryDate datetime NOT NULL DEFAULT '', ValidityPeriod datetime NOT NULL DEFAULT '',
	GoodsNo int NOT NULL DEFAULT 0, unit int NOT NULL DEFAULT 1, KtypeId varchar(50) NOT NULL DEFAULT '', GTypeID varchar(50) NOT NULL DEFAULT '',
	StockUniqueID varchar(50) NOT NULL DEFAULT '', ProviderId varchar(50) NOT NULL DEFAULT '', SaleETypeID varchar(50) NOT NULL DEFAULT '',
	Ord int NOT NULL DEFAULT 1)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'BuyBill')
CREATE TABLE BuyBill (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, BillNumberId int NOT NULL, PtypeId varchar(50) NOT NULL,
	Qty decimal(18, 4) NOT NULL, Price decimal(18, 4) NOT NULL DEFAULT 0, Total decimal(18, 4) NOT NULL DEFAULT 0,
	JobNumber varchar(50) NOT NULL DEFAULT '', KtypeId varchar(50) NOT NULL DEFAULT '', GTypeID varchar(50) NOT NULL DEFAULT '')
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'BuyBackBill')
CREATE TABLE BuyBackBill (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, BillNumberId int NOT NULL, PtypeId varchar(50) NOT NULL,
	Qty decimal(18, 4) NOT NULL, Price decimal(18, 4) NOT NULL DEFAULT 0, Discount decimal(18, 4) NOT NULL DEFAULT 1,
	Total decimal(18, 4) NOT NULL DEFAULT 0, TaxPrice decimal(18, 4) NOT NULL DEFAULT 0, TaxTotal decimal(18, 4) NOT NULL DEFAULT 0,
	Tax decimal(18, 4) NOT NULL DEFAULT 0, CostPrice decimal(18, 4) NOT NULL DEFAULT 0, JobNumber varchar(50) NOT NULL DEFAULT '',
	OutFactoryDate datetime NOT NULL DEFAULT '', ValidityPeriod datetime NOT NULL DEFAULT '', GoodsNo int NOT NULL DEFAULT 0,
	unit int NOT NULL DEFAULT 1, KtypeId varchar(50) NOT NULL DEFAULT '', GTypeID varchar(50) NOT NULL DEFAULT '',
	StockUniqueID varchar(50) NOT NULL DEFAULT '', ProviderId varchar(50) NOT NULL DEFAULT '')
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'BillCodeNo')
CREATE TABLE BillCodeNo (BillType int NOT NULL, BillDay varchar(8) NOT NULL, LastNo int NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'CheckStockStatM')
CREATE TABLE CheckStockStatM (Statid int NOT NULL PRIMARY KEY, KTypeID varchar(50) NOT NULL, StatDate datetime NOT NULL,
	AutoCheck int NOT NULL DEFAULT 0, checkend int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'CheckStocktable')
CREATE TABLE CheckStocktable (StatID int NOT NULL, PTypeID varchar(50) NOT NULL, jobnumber varchar(50) NOT NULL DEFAULT '',
	OutFactoryDate datetime NOT NULL DEFAULT '', ValidityPeriod datetime NOT NULL DEFAULT '', qty decimal(18, 4) NOT NULL DEFAULT 0,
	stopUse int NOT NULL DEFAULT 0, JobCode varchar(50) NOT NULL DEFAULT '', CostPrice decimal(18, 4) NOT NULL DEFAULT 0,
	GermJobNumber varchar(50) NOT NULL DEFAULT '', CheckReportNo varchar(50) NOT NULL DEFAULT '')
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'GoodsLocationsCheck')
CREATE TABLE GoodsLocationsCheck (Statid int NOT NULL DEFAULT 0, PTypeID varchar(50) NOT NULL, KTypeID varchar(50) NOT NULL,
	GTypeID varchar(50) NOT NULL, jobnumber varchar(50) NOT NULL DEFAULT '', OutFactoryDate datetime NOT NULL DEFAULT '',
	ValidityPeriod datetime NOT NULL DEFAULT '', qty decimal(18, 4) NOT NULL DEFAULT 0, stopuse int NOT NULL DEFAULT 0,
	JobCode varchar(50) NOT NULL DEFAULT '', CostPrice decimal(18, 4) NOT NULL DEFAULT 0, GermJobNumber varchar(50) NOT NULL DEFAULT '',
	CheckReportNo varchar(50) NOT NULL DEFAULT '')
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'CheckStockM')
CREATE TABLE CheckStockM (CheckID int IDENTITY(1, 1) NOT NULL PRIMARY KEY, BillDate datetime NOT NULL, BillCode varchar(50) NOT NULL,
	KTypeID varchar(50) NOT NULL, CheckE varchar(50) NOT NULL DEFAULT '', BillE varchar(50) NOT NULL DEFAULT '',
	Comment nvarchar(200) NOT NULL DEFAULT '', AuditingE varchar(50) NOT NULL DEFAULT '')
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'CheckStockD')
CREATE TABLE CheckStockD (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, CheckID int NOT NULL, PTypeID varchar(50) NOT NULL,
	JobNumber varchar(50) NOT NULL DEFAULT '', OutFactoryDate datetime NOT NULL DEFAULT '', ValidityPeriod datetime NOT NULL DEFAULT '',
	CheckQty decimal(18, 4) NOT NULL DEFAULT 0, Unit nvarchar(10) NOT NULL DEFAULT '', Rate int NOT NULL DEFAULT 1,
	CostPrice decimal(18, 4) NOT NULL DEFAULT 0, Ord int NOT NULL DEFAULT 1)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'CheckLocationM')
CREATE TABLE CheckLocationM (CheckID int IDENTITY(1, 1) NOT NULL PRIMARY KEY, InputDate datetime NOT NULL, CheckCode varchar(50) NOT NULL,
	KTypeID varchar(50) NOT NULL, LocationID varchar(50) NOT NULL DEFAULT '', CheckE varchar(50) NOT NULL DEFAULT '',
	BillE varchar(50) NOT NULL DEFAULT '', Comment nvarchar(200) NOT NULL DEFAULT '', AuditingE varchar(50) NOT NULL DEFAULT '',
	Rows int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'CheckLocationDTemp')
CREATE TABLE CheckLocationDTemp (CheckID int NOT NULL, PTypeID varchar(50) NOT NULL, JobNumber varchar(50) NOT NULL DEFAULT '',
	OutFactoryDate datetime NOT NULL DEFAULT '', ValidityPeriod datetime NOT NULL DEFAULT '', CheckQty decimal(18, 4) NOT NULL DEFAULT 0,
	Unit nvarchar(10) NOT NULL DEFAULT '', CostPrice decimal(18, 4) NOT NULL DEFAULT 0, Ord int NOT NULL DEFAULT 1)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'CheckLocationD')
CREATE TABLE CheckLocationD (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, CheckID int NOT NULL, KTypeID varchar(50) NOT NULL,
	GTypeID varchar(50) NOT NULL, PTypeID varchar(50) NOT NULL, JobNumber varchar(50) NOT NULL DEFAULT '',
	OutFactoryDate datetime NOT NULL DEFAULT '', ValidityPeriod datetime NOT NULL DEFAULT '', CheckQty decimal(18, 4) NOT NULL DEFAULT 0,
	BookQty decimal(18, 4) NOT NULL DEFAULT 0, Unit nvarchar(10) NOT NULL DEFAULT '', CostPrice decimal(18, 4) NOT NULL DEFAULT 0)
GO

-- Records of the selection lists: employees, warehouses or the storage locations of warehouse @KtypeId
-- (@DbName employee / stock / Klocation) below @Parid; employees that are deleted are left out. The other
-- parameters are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'selb')
DROP PROCEDURE selb
GO
CREATE PROCEDURE selb
	@Parid varchar(50) = '00000',
	@DbName varchar(50),
	@KtypeId varchar(50) = '',
	@ptypeid varchar(50) = '',
	@UserID varchar(50) = '',
	@IfShowTiny varchar(10) = '',
	@type bigint = 0,
	@ifszposition bigint = 0,
	@iOfUnit bigint = 0,
	@ifRetailStoreCheck bigint = 0,
	@posid bigint = -1
AS
IF @DbName = 'employee'
	SELECT typeid, parid, usercode, fullname, PinYinCode FROM employee
	WHERE parid = @Parid AND deleted = 0 ORDER BY typeid
ELSE IF @DbName = 'stock'
	SELECT typeid, parid, usercode, fullname, PinYinCode FROM stock WHERE parid = @Parid ORDER BY typeid
ELSE IF @DbName = 'Klocation'
	SELECT typeid, parid, usercode, fullname, PinYinCode FROM Klocation
	WHERE parid = @Parid AND ktypeid = @KtypeId ORDER BY typeid
ELSE
	SELECT typeid, parid, usercode, fullname, PinYinCode FROM employee WHERE 1 = 0
GO

-- Next number of a bill type (@nBillType: 6 purchase return JT, 11 sale XS, 45 sale return XT, 402 stock
-- count PD, others DJ): <head>-yyyyMMdd-NNNN, counted per type and day. The other parameters are accepted
-- and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'z_CteateBillCode')
DROP PROCEDURE z_CteateBillCode
GO
CREATE PROCEDURE z_CteateBillCode
	@nBillId int = 0,
	@nBillType int,
	@szBillCode varchar(50) = '' OUTPUT,
	@nbillId1 int = NULL,
	@machineId int = 0,
	@userid varchar(50) = '',
	@PosId int = NULL
AS
DECLARE @Day varchar(8), @No int
SET @Day = CONVERT(varchar(8), GETDATE(), 112)
SELECT @No = LastNo FROM BillCodeNo WHERE BillType = @nBillType AND BillDay = @Day
IF @No IS NULL
BEGIN
	SET @No = 0
	INSERT INTO BillCodeNo (BillType, BillDay, LastNo) VALUES (@nBillType, @Day, 0)
END
SET @No = @No + 1
UPDATE BillCodeNo SET LastNo = @No WHERE BillType = @nBillType AND BillDay = @Day
SET @szBillCode = CASE @nBillType WHEN 6 THEN 'JT' WHEN 11 THEN 'XS' WHEN 45 THEN 'XT' WHEN 402 THEN 'PD' ELSE 'DJ' END
	+ '-' + @Day + '-' + RIGHT('000' + CONVERT(varchar(10), @No), 4)
GO

-- A bill header; the phone saves drafts (@Draft 1). The new BillNumberId is the identity the caller reads
-- with @@IDENTITY. Parameters the QF tables have no column for are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Gp_InsertBillIndex')
DROP PROCEDURE Gp_InsertBillIndex
GO
CREATE PROCEDURE Gp_InsertBillIndex
	@BillDate datetime,
	@BillCode varchar(50),
	@BillType int,
	@Comment nvarchar(200) = '',
	@AtypeId varchar(50) = '',
	@PtypeId varchar(50) = '',
	@BtypeId varchar(50) = '',
	@EtypeId varchar(50) = '',
	@KtypeId varchar(50) = '',
	@KtypeId2 varchar(50) = '',
	@IfCheck varchar(10) = '',
	@CheckE varchar(50) = '',
	@BillE varchar(50) = '',
	@TotalMoney decimal(18, 4) = 0,
	@TotalQty decimal(18, 4) = 0,
	@TotalInMoney decimal(18, 4) = 0,
	@Tax decimal(18, 4) = 0,
	@szPeriod int = 1,
	@Explain varchar(200) = '',
	@Draft int = 1,
	@RedWord bit = 0,
	@OrderId decimal(18, 0) = 0,
	@posid int = 0,
	@MoneyDate datetime = NULL,
	@szQualityStatus varchar(10) = '',
	@GSPID varchar(50) = '',
	@gbillid uniqueidentifier = NULL,
	@UniqueBillid uniqueidentifier = NULL,
	@BillStatus tinyint = 0,
	@PrintTime int = 0,
	@szAtypeid2 varchar(50) = '',
	@dTotalMoney2 decimal(18, 4) = 0,
	@dDisTiny decimal(18, 4) = 0,
	@nSysFlag decimal(18, 0) = 0,
	@NextBillId varchar(50) = NULL,
	@OfficeId int = 0,
	@OutStockLaw varchar(10) = '',
	@RelatedID varchar(50) = NULL,
	@SendWay varchar(50) = '',
	@IsRedWordNew varchar(10) = '',
	@BillDetailCount int = 1,
	@CanDelete tinyint = 1,
	@InvoiceID varchar(50) = NULL,
	@HandOverTime varchar(50) = NULL,
	@nGbillid int = 0,
	@Buyinvoice varchar(50) = '',
	@JsFlag varchar(10) = ''
AS
INSERT INTO BillIndex (BillDate, BillCode, BillType, Comment, btypeid, etypeid, ktypeid, CheckE, BillE, TotalMoney, TotalQty, Tax,
	Draft, RedWord)
VALUES (@BillDate, @BillCode, @BillType, ISNULL(@Comment, ''), ISNULL(@BtypeId, ''), ISNULL(@EtypeId, ''), ISNULL(@KtypeId, ''),
	ISNULL(@CheckE, ''), ISNULL(@BillE, ''), @TotalMoney, @TotalQty, @Tax, @Draft, @RedWord)
GO

-- A line of sale bill @BillNumberId.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'gp_InsertSaleBill')
DROP PROCEDURE gp_InsertSaleBill
GO
CREATE PROCEDURE gp_InsertSaleBill
	@BillNumberId bigint,
	@PtypeId varchar(50),
	@Qty decimal(18, 4),
	@SalePrice decimal(18, 4),
	@Discount decimal(18, 4) = 1,
	@DiscountPrice decimal(18, 4) = 0,
	@Jobnumber varchar(50) = '',
	@Total decimal(18, 4) = 0,
	@OutFactoryDate varchar(20) = '',
	@TaxPrice decimal(18, 4) = 0,
	@TaxTotal decimal(18, 4) = 0,
	@Goodsno varchar(20) = '0',
	@Comment varchar(200) = '',
	@CostPrice varchar(50) = '0',
	@Eligible nvarchar(20) = '',
	@ValidityPeriod varchar(20) = '',
	@unit int = 1,
	@RetailPrice decimal(18, 4) = 0,
	@szKtypeid varchar(50) = '',
	@Ord int = 1,
	@goodsover bit = 0,
	@ProviderId varchar(50) = '',
	@PtypeSource tinyint = 0,
	@GTypeID varchar(50) = '',
	@StockUniqueID varchar(50) = '',
	@OperCostPrice varchar(50) = '0',
	@Tax decimal(18, 4) = 0,
	@JobCode varchar(50) = '',
	@SaleETypeID varchar(50) = '',
	@GermJobNumber varchar(50) = '',
	@CheckReportNo varchar(50) = ''
AS
INSERT INTO SaleBill (BillNumberId, PtypeId, Qty, SalePrice, Discount, DiscountPrice, Total, TaxPrice, TaxTotal, Tax, CostPrice,
	JobNumber, OutFactoryDate, ValidityPeriod, GoodsNo, unit, KtypeId, GTypeID, StockUniqueID, ProviderId, SaleETypeID, Ord)
VALUES (@BillNumberId, @PtypeId, @Qty, @SalePrice, @Discount, @DiscountPrice, @Total, @TaxPrice, @TaxTotal, @Tax,
	CASE WHEN ISNUMERIC(@CostPrice) = 1 THEN CAST(@CostPrice AS decimal(18, 4)) ELSE 0 END,
	ISNULL(@Jobnumber, ''), ISNULL(@OutFactoryDate, ''), ISNULL(@ValidityPeriod, ''),
	CASE WHEN ISNUMERIC(@Goodsno) = 1 THEN CAST(@Goodsno AS int) ELSE 0 END, @unit, ISNULL(@szKtypeid, ''), ISNULL(@GTypeID, ''),
	ISNULL(@StockUniqueID, ''), ISNULL(@ProviderId, ''), ISNULL(@SaleETypeID, ''), @Ord)
GO

-- A line of purchase return @BillNumberId.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'gp_insertBuybackBill')
DROP PROCEDURE gp_insertBuybackBill
GO
CREATE PROCEDURE gp_insertBuybackBill
	@BillNumberId bigint,
	@PtypeId varchar(50),
	@Qty decimal(18, 4),
	@SalePrice decimal(18, 4),
	@Discount decimal(18, 4) = 1,
	@DiscountPrice decimal(18, 4) = 0,
	@JobNo varchar(50) = '',
	@Total decimal(18, 4) = 0,
	@MakeDate varchar(20) = '',
	@TaxPrice decimal(18, 4) = 0,
	@TaxTotal decimal(18, 4) = 0,
	@GoodsNo varchar(20) = '0',
	@Comment varchar(200) = '',
	@costprice varchar(50) = '0',
	@Eligible nvarchar(20) = '',
	@unit int = 1,
	@ValidityPeriod varchar(20) = '',
	@RetailPrice decimal(18, 4) = 0,
	@ktypeid varchar(50) = '',
	@ord int = 1,
	@goodsover bit = 0,
	@ProviderId varchar(50) = '',
	@PtypeSource tinyint = 0,
	@SourceBillID uniqueidentifier = NULL,
	@OldOrd int = 0,
	@SourceQty decimal(18, 4) = 0,
	@GTypeID varchar(50) = '',
	@StockUniqueID varchar(50) = '',
	@OperCostPrice varchar(50) = '0',
	@Tax decimal(18, 4) = 0,
	@JobCode varchar(50) = '',
	@GermJobNumber varchar(50) = '',
	@CheckReportNo varchar(50) = ''
AS
INSERT INTO BuyBackBill (BillNumberId, PtypeId, Qty, Price, Discount, Total, TaxPrice, TaxTotal, Tax, CostPrice, JobNumber,
	OutFactoryDate, ValidityPeriod, GoodsNo, unit, KtypeId, GTypeID, StockUniqueID, ProviderId)
VALUES (@BillNumberId, @PtypeId, @Qty, @SalePrice, @Discount, @Total, @TaxPrice, @TaxTotal, @Tax,
	CASE WHEN ISNUMERIC(@costprice) = 1 THEN CAST(@costprice AS decimal(18, 4)) ELSE 0 END,
	ISNULL(@JobNo, ''), ISNULL(@MakeDate, ''), ISNULL(@ValidityPeriod, ''),
	CASE WHEN ISNUMERIC(@GoodsNo) = 1 THEN CAST(@GoodsNo AS int) ELSE 0 END, @unit, ISNULL(@ktypeid, ''), ISNULL(@GTypeID, ''),
	ISNULL(@StockUniqueID, ''), ISNULL(@ProviderId, ''))
GO

-- The batches in stock of product @PtypeId in warehouse @KtypeId ('' or '00000': every warehouse): batch,
-- dates, storage location (GTypeID, Gfullname), supplier, cost price (price, OperCostPrice), the price with
-- the product's tax (taxprice), qty and the quantity that can still leave (recqty; drafts move no stock, so
-- it is qty). The other parameters are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Gp_SelectBatchOrder')
DROP PROCEDURE Gp_SelectBatchOrder
GO
CREATE PROCEDURE Gp_SelectBatchOrder
	@PtypeId varchar(50),
	@KtypeId varchar(50) = '',
	@PeriodFlag varchar(10) = '',
	@BillNumberid bigint = 0,
	@RealTimeBillID bigint = 0,
	@Ord bigint = 0,
	@provideridStock varchar(50) = '0'
AS
SELECT g.ptypeid AS typeid, p.usercode, p.fullname, p.BarCode AS barcode, g.ktypeid, g.JobNumber, g.OutFactoryDate,
	g.ValidityPeriod, g.GoodsOrder, g.StockUniqueID, g.ProviderID, g.GTypeID, ISNULL(l.fullname, '') AS Gfullname,
	g.qty, g.qty AS recqty, g.price, g.price AS OperCostPrice,
	CAST(g.price * (1 + p.ltax / 100) AS decimal(18, 4)) AS taxprice
FROM GoodsStocks g INNER JOIN ptype p ON p.typeid = g.ptypeid LEFT JOIN Klocation l ON l.typeid = g.GTypeID
WHERE g.ptypeid = @PtypeId AND g.qty > 0 AND (ISNULL(@KtypeId, '') IN ('', '00000') OR g.ktypeid = @KtypeId)
ORDER BY g.OutFactoryDate, g.JobNumber
GO

-- Posted bills of one product (@nFlag 1 and the others but 11 and 12) or the receivables (@nFlag 11) /
-- payables (@nFlag 12) of one customer or supplier, dated @BeginDate to @EndDate, by date.
-- Product: the lines of product @PtypeId in warehouse @KtypeId ('' or '00000': every warehouse):
-- InQty / InCostTotal (purchases) and outQty / outCostTotal (sales and purchase returns, at cost);
-- @PreQty / @PreTotal = the stock and its cost before @BeginDate.
-- Receivables / payables: the bills of @BtypeId that add to (IncTotal: sale 11 / purchase 34) or take from
-- (decTotal: sale return 45 and receipt 4 / purchase return 6 and payment 66) the balance, ystotal 0 (the
-- caller fills it); @PreTotal = the opening balance of btype plus the bills before @BeginDate.
-- The other parameters are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'gp_QueryMx')
DROP PROCEDURE gp_QueryMx
GO
CREATE PROCEDURE gp_QueryMx
	@BeginDate datetime,
	@EndDate datetime,
	@AtypeId varchar(50) = '',
	@PtypeId varchar(50) = '',
	@BtypeId varchar(50) = '',
	@KtypeId varchar(50) = '',
	@cMode varchar(10) = '',
	@PreQty decimal(18, 4) = 0 OUTPUT,
	@PreTotal decimal(18, 4) = 0 OUTPUT,
	@UserID varchar(50) = '',
	@nFlag tinyint = 1,
	@nOfficeID int = 0,
	@ETypeID varchar(50) = '',
	@BillE varchar(50) = '',
	@InKTypeID varchar(50) = '',
	@BillType varchar(50) = '',
	@ProviderID varchar(50) = '',
	@PtypeSource varchar(10) = '',
	@Mergerd bit = 0
AS
DECLARE @End datetime, @Inc int, @Dec1 int, @Dec2 int
SET @End = DATEADD(day, 1, @EndDate)
IF @nFlag = 11 OR @nFlag = 12
BEGIN
	IF @nFlag = 12
		SELECT @Inc = 34, @Dec1 = 6, @Dec2 = 66
	ELSE
		SELECT @Inc = 11, @Dec1 = 45, @Dec2 = 4
	SELECT @PreTotal = CASE WHEN @nFlag = 12 THEN b.aptotal00 ELSE b.artotal00 END
		+ ISNULL((SELECT SUM(CASE WHEN i.BillType = @Inc THEN i.TotalMoney ELSE -i.TotalMoney END) FROM BillIndex i
			WHERE i.btypeid = b.typeid AND i.Draft = 0 AND i.BillType IN (@Inc, @Dec1, @Dec2) AND i.BillDate < @BeginDate), 0)
	FROM btype b WHERE b.typeid = @BtypeId
	SET @PreTotal = ISNULL(@PreTotal, 0)
	SET @PreQty = 0
	SELECT CONVERT(varchar(10), i.BillDate, 23) AS BillDate, i.BillCode, ISNULL(n.billname, '') AS BillType, i.Comment,
		CAST(CASE WHEN i.BillType = @Inc THEN i.TotalMoney ELSE 0 END AS decimal(18, 4)) AS IncTotal,
		CAST(CASE WHEN i.BillType = @Inc THEN 0 ELSE i.TotalMoney END AS decimal(18, 4)) AS decTotal,
		CAST(0 AS decimal(18, 4)) AS ystotal
	FROM BillIndex i LEFT JOIN billname n ON n.billtype = i.BillType
	WHERE i.btypeid = @BtypeId AND i.Draft = 0 AND i.BillType IN (@Inc, @Dec1, @Dec2) AND i.BillDate >= @BeginDate AND i.BillDate < @End
	ORDER BY i.BillDate, i.BillNumberId
END
ELSE
BEGIN
	SELECT @PreQty = ISNULL(SUM(d.InQty - d.outQty), 0), @PreTotal = ISNULL(SUM(d.InCostTotal - d.outCostTotal), 0)
	FROM (SELECT BillNumberId, PtypeId, KtypeId, Qty AS InQty, 0 AS outQty, Total AS InCostTotal, 0 AS outCostTotal FROM BuyBill
		UNION ALL SELECT BillNumberId, PtypeId, KtypeId, 0, Qty, 0, Qty * CostPrice FROM SaleBill
		UNION ALL SELECT BillNumberId, PtypeId, KtypeId, 0, Qty, 0, Qty * CostPrice FROM BuyBackBill) d
		INNER JOIN BillIndex i ON i.BillNumberId = d.BillNumberId
	WHERE i.Draft = 0 AND d.PtypeId = @PtypeId AND (ISNULL(@KtypeId, '') IN ('', '00000') OR d.KtypeId = @KtypeId)
		AND i.BillDate < @BeginDate
	SELECT CONVERT(varchar(10), i.BillDate, 23) AS BillDate, i.BillCode, ISNULL(n.billname, '') AS BillType,
		p.usercode, p.fullname AS Ptype,
		CAST(d.InQty AS decimal(18, 4)) AS InQty, CAST(d.outQty AS decimal(18, 4)) AS outQty,
		CAST(d.InCostTotal AS decimal(18, 4)) AS InCostTotal, CAST(d.outCostTotal AS decimal(18, 4)) AS outCostTotal
	FROM (SELECT BillNumberId, PtypeId, KtypeId, Qty AS InQty, 0 AS outQty, Total AS InCostTotal, 0 AS outCostTotal FROM BuyBill
		UNION ALL SELECT BillNumberId, PtypeId, KtypeId, 0, Qty, 0, Qty * CostPrice FROM SaleBill
		UNION ALL SELECT BillNumberId, PtypeId, KtypeId, 0, Qty, 0, Qty * CostPrice FROM BuyBackBill) d
		INNER JOIN BillIndex i ON i.BillNumberId = d.BillNumberId
		INNER JOIN ptype p ON p.typeid = d.PtypeId
		LEFT JOIN billname n ON n.billtype = i.BillType
	WHERE i.Draft = 0 AND d.PtypeId = @PtypeId AND (ISNULL(@KtypeId, '') IN ('', '00000') OR d.KtypeId = @KtypeId)
		AND i.BillDate >= @BeginDate AND i.BillDate < @End
	ORDER BY i.BillDate, i.BillNumberId
END
GO

-- Header of a stock count; @CheckID returns its number.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'zwj_InsertCheckStockM')
DROP PROCEDURE zwj_InsertCheckStockM
GO
CREATE PROCEDURE zwj_InsertCheckStockM
	@CheckID int = 0 OUTPUT,
	@BillDate datetime,
	@BillCode varchar(50),
	@KTypeID varchar(50),
	@CheckE varchar(50) = '',
	@BillE varchar(50) = '',
	@Comment nvarchar(200) = '',
	@AuditingE varchar(50) = ''
AS
INSERT INTO CheckStockM (BillDate, BillCode, KTypeID, CheckE, BillE, Comment, AuditingE)
VALUES (@BillDate, @BillCode, @KTypeID, ISNULL(@CheckE, ''), ISNULL(@BillE, ''), ISNULL(@Comment, ''), ISNULL(@AuditingE, ''))
SET @CheckID = SCOPE_IDENTITY()
GO

-- A counted batch of stock count @CheckId. @TinyFlag, @StopUse and the codes are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'zwj_InsertCheckStockD')
DROP PROCEDURE zwj_InsertCheckStockD
GO
CREATE PROCEDURE zwj_InsertCheckStockD
	@CheckId bigint,
	@PTypeID varchar(50),
	@JobNumber varchar(50) = '',
	@OutFactoryDate varchar(20) = '',
	@ValidityPeriod varchar(20) = '',
	@Checkqty decimal(18, 4),
	@Ord int = 1,
	@Unit nvarchar(10) = '',
	@Rate smallint = 1,
	@TinyFlag tinyint = 0,
	@StopUse int = 0,
	@JobCode varchar(50) = '',
	@CostPrice decimal(18, 4) = 0,
	@RetailPrice decimal(18, 4) = 0,
	@GermJobNumber varchar(50) = '',
	@CheckReportNo varchar(50) = ''
AS
INSERT INTO CheckStockD (CheckID, PTypeID, JobNumber, OutFactoryDate, ValidityPeriod, CheckQty, Unit, Rate, CostPrice, Ord)
VALUES (@CheckId, @PTypeID, ISNULL(@JobNumber, ''), ISNULL(@OutFactoryDate, ''), ISNULL(@ValidityPeriod, ''), @Checkqty,
	ISNULL(@Unit, ''), @Rate, ISNULL(@CostPrice, 0), @Ord)
GO

-- Header of a stock count of storage location @LocationID of warehouse @KTypeID: a new one (@CheckID 0) or
-- the one @CheckID names; @CheckID returns its number, @Return 0.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'zwj_InsertUpdateCheckLocationM')
DROP PROCEDURE zwj_InsertUpdateCheckLocationM
GO
CREATE PROCEDURE zwj_InsertUpdateCheckLocationM
	@CheckID int = 0 OUTPUT,
	@InputDate datetime,
	@CheckCode varchar(50),
	@KTypeID varchar(50),
	@LocationID varchar(50) = '',
	@CheckE varchar(50) = '',
	@BillE varchar(50) = '',
	@Comment nvarchar(200) = '',
	@Return tinyint = 0 OUTPUT,
	@AuditingE varchar(50) = ''
AS
IF ISNULL(@CheckID, 0) > 0 AND EXISTS (SELECT * FROM CheckLocationM WHERE CheckID = @CheckID)
	UPDATE CheckLocationM SET InputDate = @InputDate, KTypeID = @KTypeID, LocationID = ISNULL(@LocationID, ''),
		CheckE = ISNULL(@CheckE, ''), BillE = ISNULL(@BillE, ''), Comment = ISNULL(@Comment, ''), AuditingE = ISNULL(@AuditingE, '')
	WHERE CheckID = @CheckID
ELSE
BEGIN
	INSERT INTO CheckLocationM (InputDate, CheckCode, KTypeID, LocationID, CheckE, BillE, Comment, AuditingE)
	VALUES (@InputDate, @CheckCode, @KTypeID, ISNULL(@LocationID, ''), ISNULL(@CheckE, ''), ISNULL(@BillE, ''), ISNULL(@Comment, ''),
		ISNULL(@AuditingE, ''))
	SET @CheckID = SCOPE_IDENTITY()
END
SET @Return = 0
GO

-- A counted batch of location count @CheckId, kept aside until zwj_InsertCheckLocationD takes the count's
-- lines over. @Rate, @StopUse and the codes are accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'zwj_InsertCheckLocationDTemp')
DROP PROCEDURE zwj_InsertCheckLocationDTemp
GO
CREATE PROCEDURE zwj_InsertCheckLocationDTemp
	@CheckId bigint,
	@PTypeID varchar(50),
	@JobNumber varchar(50) = '',
	@OutFactoryDate varchar(20) = '',
	@ValidityPeriod varchar(20) = '',
	@Checkqty decimal(18, 4),
	@Ord int = 1,
	@Unit nvarchar(10) = '',
	@Rate smallint = 1,
	@StopUse int = 0,
	@JobCode varchar(50) = '',
	@CostPrice decimal(18, 4) = 0,
	@RetailPrice decimal(18, 4) = 0,
	@GermJobNumber varchar(50) = '',
	@CheckReportNo varchar(50) = ''
AS
INSERT INTO CheckLocationDTemp (CheckID, PTypeID, JobNumber, OutFactoryDate, ValidityPeriod, CheckQty, Unit, CostPrice, Ord)
VALUES (@CheckId, @PTypeID, ISNULL(@JobNumber, ''), ISNULL(@OutFactoryDate, ''), ISNULL(@ValidityPeriod, ''), @Checkqty,
	ISNULL(@Unit, ''), ISNULL(@CostPrice, 0), @Ord)
GO

-- Takes the kept lines of location count @CheckID over, each with the book stock of its batch at the count's
-- warehouse and location (GoodsLocationsCheck), and counts them in the header. @Row is accepted and not used.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'zwj_InsertCheckLocationD')
DROP PROCEDURE zwj_InsertCheckLocationD
GO
CREATE PROCEDURE zwj_InsertCheckLocationD
	@CheckID int,
	@Row int = 1
AS
INSERT INTO CheckLocationD (CheckID, KTypeID, GTypeID, PTypeID, JobNumber, OutFactoryDate, ValidityPeriod, CheckQty, BookQty, Unit, CostPrice)
SELECT t.CheckID, m.KTypeID, m.LocationID, t.PTypeID, t.JobNumber, t.OutFactoryDate, t.ValidityPeriod, t.CheckQty,
	ISNULL((SELECT SUM(c.qty) FROM GoodsLocationsCheck c WHERE c.Statid = 0 AND c.PTypeID = t.PTypeID AND c.KTypeID = m.KTypeID
		AND c.GTypeID = m.LocationID AND c.jobnumber = t.JobNumber), 0),
	t.Unit, t.CostPrice
FROM CheckLocationDTemp t INNER JOIN CheckLocationM m ON m.CheckID = t.CheckID
WHERE t.CheckID = @CheckID
ORDER BY t.Ord
UPDATE CheckLocationM SET Rows = (SELECT COUNT(*) FROM CheckLocationD WHERE CheckID = @CheckID) WHERE CheckID = @CheckID
DELETE FROM CheckLocationDTemp WHERE CheckID = @CheckID
GO

-- Sample rows: employees (管理员 00000 is the QF administrator), warehouses and their storage locations,
-- customers (opening receivable) and suppliers (opening payable), two products; posted purchases, a sale,
-- a receipt and a payment of January and February 2011, and the batches in stock they leave.
IF NOT EXISTS (SELECT * FROM sysdata)
BEGIN
	INSERT INTO sysdata (subno, subname, SubValue) VALUES (18, 'version', 'QFBJ')
	INSERT INTO sysdata (subno, subname, SubValue) VALUES (1, 'DogNumber', 'QF-000001')
END
IF NOT EXISTS (SELECT * FROM employee)
BEGIN
	INSERT INTO employee (typeid, parid, usercode, fullname, PinYinCode) VALUES ('00000', '00000', 'admin', N'管理员', 'gly')
	INSERT INTO employee (typeid, parid, usercode, fullname, PinYinCode) VALUES ('00001', '00000', 'zhangsan', N'张三', 'zs')
	INSERT INTO employee (typeid, parid, usercode, fullname, PinYinCode) VALUES ('00002', '00000', 'lisi', N'李四', 'ls')
	INSERT INTO employee (typeid, parid, usercode, fullname, PinYinCode) VALUES ('00003', '00000', 'wangwu', N'王五', 'ww')
	INSERT INTO employee (typeid, parid, usercode, fullname, PinYinCode, deleted) VALUES ('00004', '00000', 'zhaoliu', N'赵六', 'zl', 1)
END
IF NOT EXISTS (SELECT * FROM stock)
BEGIN
	INSERT INTO stock (typeid, parid, usercode, fullname, PinYinCode) VALUES ('00001', '00000', 'K01', N'总仓', 'zc')
	INSERT INTO stock (typeid, parid, usercode, fullname, PinYinCode) VALUES ('00002', '00000', 'K02', N'门店仓', 'mdc')
END
IF NOT EXISTS (SELECT * FROM Klocation)
BEGIN
	INSERT INTO Klocation (typeid, parid, ktypeid, usercode, fullname, PinYinCode) VALUES ('00001', '00000', '00001', 'A01', N'A区01货架', 'aq01')
	INSERT INTO Klocation (typeid, parid, ktypeid, usercode, fullname, PinYinCode) VALUES ('00002', '00000', '00001', 'A02', N'A区02货架', 'aq02')
	INSERT INTO Klocation (typeid, parid, ktypeid, usercode, fullname, PinYinCode) VALUES ('00003', '00000', '00002', 'M01', N'门店货架', 'mdhj')
END
IF NOT EXISTS (SELECT * FROM btype)
BEGIN
	INSERT INTO btype (typeid, parid, usercode, fullname, PinYinCode, sonnum, soncount) VALUES ('00001', '00000', 'KH', N'客户', 'kh', 2, 2)
	INSERT INTO btype (typeid, parid, usercode, fullname, PinYinCode, artotal00) VALUES ('0000100001', '00001', 'KH001', N'华东商场', 'hdsc', 200)
	INSERT INTO btype (typeid, parid, usercode, fullname, PinYinCode) VALUES ('0000100002', '00001', 'KH002', N'城西超市', 'cxcs')
	INSERT INTO btype (typeid, parid, usercode, fullname, PinYinCode, sonnum, soncount) VALUES ('00002', '00000', 'GYS', N'供应商', 'gys', 2, 2)
	INSERT INTO btype (typeid, parid, usercode, fullname, PinYinCode, aptotal00) VALUES ('0000200001', '00002', 'GYS001', N'明达食品厂', 'mdspc', 500)
	INSERT INTO btype (typeid, parid, usercode, fullname, PinYinCode) VALUES ('0000200002', '00002', 'GYS002', N'清泉饮料公司', 'qqylgs')
END
IF NOT EXISTS (SELECT * FROM ptype)
BEGIN
	INSERT INTO ptype (typeid, parid, usercode, fullname, PinYinCode, sonnum, soncount) VALUES ('00001', '00000', 'SP', N'饮料', 'yl', 2, 2)
	INSERT INTO ptype (typeid, parid, usercode, fullname, PinYinCode, BarCode, Standard, Unit1, Unit2, UnitRate1, recprice,
		preprice1, preprice2, preprice3, preprice4, ltax)
		VALUES ('0000100001', '00001', 'SP001', N'矿泉水', 'kqs', '6901234500011', '550ml', N'瓶', N'箱', 24, 1.5, 2, 1.9, 1.8, 1.7, 13)
	INSERT INTO ptype (typeid, parid, usercode, fullname, PinYinCode, BarCode, Standard, Unit1, Unit2, UnitRate1, recprice,
		preprice1, preprice2, preprice3, preprice4, ltax)
		VALUES ('0000100002', '00001', 'SP002', N'绿茶', 'lc', '6901234500028', '500ml', N'瓶', N'箱', 12, 2.5, 3.5, 3.3, 3.2, 3, 13)
END
IF NOT EXISTS (SELECT * FROM tracksaleprice)
	INSERT INTO tracksaleprice (Btypeid, Ptypeid, SalePrice) VALUES ('0000100002', '0000100001', 1.9)
IF NOT EXISTS (SELECT * FROM billname)
BEGIN
	INSERT INTO billname (billtype, billname) VALUES (4, N'收款单')
	INSERT INTO billname (billtype, billname) VALUES (6, N'进货退货单')
	INSERT INTO billname (billtype, billname) VALUES (11, N'销售单')
	INSERT INTO billname (billtype, billname) VALUES (34, N'进货单')
	INSERT INTO billname (billtype, billname) VALUES (45, N'销售退货单')
	INSERT INTO billname (billtype, billname) VALUES (66, N'付款单')
END
IF NOT EXISTS (SELECT * FROM BillIndex WHERE BillCode = 'JH-20110103-0001')
BEGIN
	INSERT INTO BillIndex (BillDate, BillCode, BillType, Comment, btypeid, etypeid, ktypeid, TotalMoney, TotalQty)
		VALUES ('2011-01-03', 'JH-20110103-0001', 34, N'明达进货', '0000200001', '00001', '00001', 150, 100)
	INSERT INTO BuyBill (BillNumberId, PtypeId, Qty, Price, Total, JobNumber, KtypeId, GTypeID)
		SELECT BillNumberId, '0000100001', 100, 1.5, 150, 'B2011A', '00001', '00001' FROM BillIndex WHERE BillCode = 'JH-20110103-0001'
	INSERT INTO BillIndex (BillDate, BillCode, BillType, Comment, btypeid, etypeid, ktypeid, TotalMoney, TotalQty)
		VALUES ('2011-01-03', 'JH-20110103-0002', 34, N'清泉进货', '0000200002', '00001', '00001', 180, 72)
	INSERT INTO BuyBill (BillNumberId, PtypeId, Qty, Price, Total, JobNumber, KtypeId, GTypeID)
		SELECT BillNumberId, '0000100002', 60, 2.5, 150, 'L2011A', '00001', '00001' FROM BillIndex WHERE BillCode = 'JH-20110103-0002'
	INSERT INTO BuyBill (BillNumberId, PtypeId, Qty, Price, Total, JobNumber, KtypeId, GTypeID)
		SELECT BillNumberId, '0000100002', 12, 2.5, 30, 'L2011A', '00002', '00003' FROM BillIndex WHERE BillCode = 'JH-20110103-0002'
	INSERT INTO BillIndex (BillDate, BillCode, BillType, Comment, btypeid, etypeid, ktypeid, TotalMoney, TotalQty)
		VALUES ('2011-01-10', 'XS-20110110-0001', 11, N'华东商场销售', '0000100001', '00001', '00001', 40, 20)
	INSERT INTO SaleBill (BillNumberId, PtypeId, Qty, SalePrice, Total, TaxPrice, TaxTotal, CostPrice, JobNumber, KtypeId, GTypeID)
		SELECT BillNumberId, '0000100001', 20, 2, 40, 2, 40, 1.5, 'B2011A', '00001', '00001' FROM BillIndex WHERE BillCode = 'XS-20110110-0001'
	INSERT INTO BillIndex (BillDate, BillCode, BillType, Comment, btypeid, etypeid, TotalMoney)
		VALUES ('2011-01-15', 'SK-20110115-0001', 4, N'华东商场货款', '0000100001', '00001', 30)
	INSERT INTO BillIndex (BillDate, BillCode, BillType, Comment, btypeid, etypeid, TotalMoney)
		VALUES ('2011-01-20', 'FK-20110120-0001', 66, N'明达货款', '0000200001', '00001', 100)
	INSERT INTO BillIndex (BillDate, BillCode, BillType, Comment, btypeid, etypeid, ktypeid, TotalMoney, TotalQty)
		VALUES ('2011-02-01', 'JH-20110201-0001', 34, N'明达进货', '0000200001', '00001', '00001', 64, 40)
	INSERT INTO BuyBill (BillNumberId, PtypeId, Qty, Price, Total, JobNumber, KtypeId, GTypeID)
		SELECT BillNumberId, '0000100001', 40, 1.6, 64, 'B2011B', '00001', '00002' FROM BillIndex WHERE BillCode = 'JH-20110201-0001'
END
IF NOT EXISTS (SELECT * FROM GoodsStocks)
BEGIN
	INSERT INTO GoodsStocks (StockUniqueID, ptypeid, ktypeid, GTypeID, JobNumber, OutFactoryDate, ValidityPeriod, qty, price, ProviderID, GoodsOrder)
		VALUES ('6B1E2C10-0000-4000-8000-000000000001', '0000100001', '00001', '00001', 'B2011A', '2011-01-02', '2012-01-02', 80, 1.5, '0000200001', 1)
	INSERT INTO GoodsStocks (StockUniqueID, ptypeid, ktypeid, GTypeID, JobNumber, OutFactoryDate, ValidityPeriod, qty, price, ProviderID, GoodsOrder)
		VALUES ('6B1E2C10-0000-4000-8000-000000000002', '0000100001', '00001', '00002', 'B2011B', '2011-01-25', '2012-01-25', 40, 1.6, '0000200001', 2)
	INSERT INTO GoodsStocks (StockUniqueID, ptypeid, ktypeid, GTypeID, JobNumber, OutFactoryDate, ValidityPeriod, qty, price, ProviderID, GoodsOrder)
		VALUES ('6B1E2C10-0000-4000-8000-000000000003', '0000100002', '00001', '00001', 'L2011A', '2011-01-01', '2011-07-01', 60, 2.5, '0000200002', 3)
	INSERT INTO GoodsStocks (StockUniqueID, ptypeid, ktypeid, GTypeID, JobNumber, OutFactoryDate, ValidityPeriod, qty, price, ProviderID, GoodsOrder)
		VALUES ('6B1E2C10-0000-4000-8000-000000000004', '0000100002', '00002', '00003', 'L2011A', '2011-01-01', '2011-07-01', 12, 2.5, '0000200002', 4)
END
-- The open count of 总仓 and the book stock of every storage location, taken from the batches.
IF NOT EXISTS (SELECT * FROM CheckStockStatM)
BEGIN
	INSERT INTO CheckStockStatM (Statid, KTypeID, StatDate) VALUES (1, '00001', '2011-02-28')
	INSERT INTO CheckStocktable (StatID, PTypeID, jobnumber, OutFactoryDate, ValidityPeriod, qty, CostPrice)
		SELECT 1, ptypeid, JobNumber, OutFactoryDate, ValidityPeriod, qty, price FROM GoodsStocks WHERE ktypeid = '00001' ORDER BY GoodsOrder
END
IF NOT EXISTS (SELECT * FROM GoodsLocationsCheck)
	INSERT INTO GoodsLocationsCheck (Statid, PTypeID, KTypeID, GTypeID, jobnumber, OutFactoryDate, ValidityPeriod, qty, CostPrice)
		SELECT 0, ptypeid, ktypeid, GTypeID, JobNumber, OutFactoryDate, ValidityPeriod, qty, price FROM GoodsStocks ORDER BY GoodsOrder
GO
