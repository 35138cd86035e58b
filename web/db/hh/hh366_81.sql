-- 手机版在辉煌账套数据库中的对象（版本 hh366_81），由配置工具和 Procedure.AddProductProcedure 以 osql -d <账套库> 执行；
-- 可重复执行：表保留原有数据，存储过程重建。
-- 读取产品自己的表 employee、stock、btype、ptype、DlyNdx、DlyNdxOrder、vipcards、vipcardtypes，
-- 列名按 8.1（etypeid、efullname、eusercode、ktypeid、kfullname、btypeid、bfullname、ptypeid、pfullname 等）
-- 单据、库存、往来与审核的过程另读 UnitPrice、price、GoodsStocks、dlya、atype，并把手机单据写入 DlyNdx、BakDly、
-- DlyNdxOrder、BakDlyOrder。

-- 手机版操作员：可登录的职员及其密码、默认值
-- MangerBTypeID '00001' 为全部客户，MangerKTypeID '00000' 为全部仓库，'' 为 MB_BType_L / MB_KType_L 中的记录
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_LoginUser')
CREATE TABLE MB_LoginUser (
	ETypeId varchar(50) NOT NULL PRIMARY KEY,
	PassWord varchar(10) NOT NULL DEFAULT '',
	Lim varchar(10) NOT NULL DEFAULT '',
	Arrange varchar(200) NOT NULL DEFAULT '',
	DefStock varchar(50) NOT NULL DEFAULT '',
	DefEtype varchar(50) NOT NULL DEFAULT '',
	isUnit int NOT NULL DEFAULT 0,
	isPriceTrack int NOT NULL DEFAULT 0,
	isSalediscount int NOT NULL DEFAULT 0,
	DefXsQty varchar(50) NOT NULL DEFAULT '1',
	DefRkQty varchar(50) NOT NULL DEFAULT '1',
	DefXsPrice varchar(50) NOT NULL DEFAULT '',
	MangerBTypeID varchar(50) NOT NULL DEFAULT '00001',
	MangerKTypeID varchar(50) NOT NULL DEFAULT '00000'
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_BType_L')
CREATE TABLE MB_BType_L (
	etypeid varchar(50) NOT NULL,
	typeid varchar(50) NOT NULL
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_KType_L')
CREATE TABLE MB_KType_L (
	etypeid varchar(50) NOT NULL,
	typeid varchar(50) NOT NULL
)
GO
-- 菜单：isvisible = 0 显示该项；WebUrl 相对网站根目录
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_WebMenu')
CREATE TABLE MB_WebMenu (
	WebID int NOT NULL PRIMARY KEY,
	WebName nvarchar(50) NOT NULL,
	WebUrl varchar(200) NOT NULL,
	isvisible int NOT NULL DEFAULT 0
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_UserMenuRelation')
CREATE TABLE MB_UserMenuRelation (
	ETypeId varchar(50) NOT NULL,
	WebID int NOT NULL
)
GO
-- 菜单页面列表可显示的列（FieldData 为列表的数据字段），及各操作员看到的列
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_Fields')
CREATE TABLE MB_Fields (
	FieldID int IDENTITY(1, 1) NOT NULL PRIMARY KEY,
	WebID int NOT NULL,
	FieldName nvarchar(50) NOT NULL,
	FieldData varchar(50) NOT NULL,
	isvisible int NOT NULL DEFAULT 0
)
GO
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_UserFieldRelation')
CREATE TABLE MB_UserFieldRelation (
	EtypeID varchar(50) NOT NULL,
	FieldID int NOT NULL,
	WebID int NOT NULL
)
GO
-- 单据审核页面保存的列布局，按产品版本和单据类型
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'Mb_SaveConfigInfo')
CREATE TABLE Mb_SaveConfigInfo (
	producttype varchar(50) NOT NULL,
	billtype varchar(50) NOT NULL,
	configstr varchar(4000) NOT NULL
)
GO
-- 整个账套的单据默认值（以最新一行为准）
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'Mb_SysConfig')
CREATE TABLE Mb_SysConfig (
	id int IDENTITY(1, 1) NOT NULL PRIMARY KEY,
	DefStockID varchar(50) NULL,
	DefEtypeID varchar(50) NULL,
	isUnit int NULL,
	isPriceTrack int NULL,
	DefXsQty varchar(50) NULL,
	DefRkQty varchar(50) NULL,
	isSalediscount int NULL,
	DefStock varchar(50) NULL,
	DefEtype varchar(50) NULL
)
GO
-- 账套的试用期，各值由网站编码；只有一行，首次登录时写入
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'Mb_StartEnddate')
CREATE TABLE Mb_StartEnddate (
	begindate varchar(100) NULL,
	enddate varchar(100) NULL,
	limitday varchar(100) NULL,
	billcount varchar(100) NULL,
	usercount varchar(100) NULL,
	rounding varchar(100) NULL
)
GO
-- 各单据编号头（前缀-yyyyMMdd）已发出的最后序号
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_BillCodeNo')
CREATE TABLE MB_BillCodeNo (
	BillHead varchar(50) NOT NULL PRIMARY KEY,
	LastNo int NOT NULL
)
GO

-- 安装后管理员即可登录（密码为空），可见全部菜单
IF NOT EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = '00000')
	INSERT INTO MB_LoginUser (ETypeId) SELECT etypeid FROM employee WHERE etypeid = '00000'
GO
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 1) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (1, N'销售单', 'Bill/SaleBillByhh8.aspx?billtype=XK')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 2) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (2, N'销售订单', 'Sale/SaleOrderByhh8.aspx?billtype=XD')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 3) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (3, N'进货单', 'Buy/BuyBillByhh8.aspx?billtype=CG')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 4) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (4, N'库存盘点', 'Stock/StockCheckByhh8.aspx?billtype=pd')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 5) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (5, N'库存状况', 'Stock/StockStateBy8.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 6) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (6, N'应收款', 'Account/FArapCxListByhh8.aspx?type=ys')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 7) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (7, N'应付款', 'Account/FArapCxListByhh8.aspx?type=yf')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 8) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (8, N'经营利润', 'Account/GainReportByhh8.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 9) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (9, N'现金银行', 'Bank/CashBankByhh8.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 10) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (10, N'单据审核', 'Check/CHkBillHH81.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 11) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (11, N'单据设置', 'Config/BillConfig.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 12) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (12, N'操作员设置', 'Config/OperatorConfig.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 20) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (20, N'软件注册', 'Reg.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 21) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (21, N'新用户注册', 'Register.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 22) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (22, N'关于', 'MobileVersion.aspx')
GO
IF NOT EXISTS (SELECT * FROM MB_UserMenuRelation WHERE ETypeId = '00000')
	INSERT INTO MB_UserMenuRelation (ETypeId, WebID) SELECT '00000', WebID FROM MB_WebMenu ORDER BY WebID
GO
-- 各菜单页面列表可显示的列（单据表体、库存盘点、库存状况），只写入一次；管理员看到全部列，如同全部菜单。
-- *Byhh8* 单据页面、盘点及库存状况自行编序号，不设序号列
IF NOT EXISTS (SELECT * FROM MB_Fields)
BEGIN
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'商品', 'FullName' FROM MB_WebMenu m WHERE m.WebID IN (1, 2, 3)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'单位', 'unit' FROM MB_WebMenu m WHERE m.WebID IN (1, 2, 3)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'单价', 'recPrice' FROM MB_WebMenu m WHERE m.WebID IN (1, 2, 3)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'数量', 'Qty' FROM MB_WebMenu m WHERE m.WebID IN (1, 2, 3)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'折扣', 'Discount' FROM MB_WebMenu m WHERE m.WebID IN (1, 2, 3)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'金额', 'Total' FROM MB_WebMenu m WHERE m.WebID IN (1, 2, 3)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'编号', 'UserCode' FROM MB_WebMenu m WHERE m.WebID = 4
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'商品', 'FullName' FROM MB_WebMenu m WHERE m.WebID = 4
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'单位', 'Unit1' FROM MB_WebMenu m WHERE m.WebID = 4
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'账面数量', 'QTY' FROM MB_WebMenu m WHERE m.WebID = 4
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'盘点数量', 'PDQty' FROM MB_WebMenu m WHERE m.WebID = 4
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'盈亏数量', 'YKQty' FROM MB_WebMenu m WHERE m.WebID = 4
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'仓库', 'stockname' FROM MB_WebMenu m WHERE m.WebID = 5
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'编号', 'usercode' FROM MB_WebMenu m WHERE m.WebID = 5
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'名称', 'fullname' FROM MB_WebMenu m WHERE m.WebID = 5
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'数量', 'qty' FROM MB_WebMenu m WHERE m.WebID = 5
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'成本均价', 'price1' FROM MB_WebMenu m WHERE m.WebID = 5
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'金额', 'total' FROM MB_WebMenu m WHERE m.WebID = 5
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'单价', 'price' FROM MB_WebMenu m WHERE m.WebID = 5
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'零售价', 'preprice4' FROM MB_WebMenu m WHERE m.WebID = 5
END
GO
IF NOT EXISTS (SELECT * FROM MB_UserFieldRelation WHERE EtypeID = '00000')
	INSERT INTO MB_UserFieldRelation (EtypeID, FieldID, WebID) SELECT '00000', FieldID, WebID FROM MB_Fields ORDER BY FieldID
GO

-- 登录：按全名或编号及密码查操作员，无记录即拒绝
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_CheckLogin')
DROP PROCEDURE MB_CheckLogin
GO
CREATE PROCEDURE MB_CheckLogin
	@loginerName varchar(50),
	@PassWord varchar(10)
AS
SELECT e.efullname AS FullName, e.etypeid AS typeId, e.eusercode AS UserCode,
	l.DefStock, l.DefEtype, l.DefXsQty, l.DefRkQty, l.DefXsPrice,
	l.isUnit, l.isPriceTrack, l.isSalediscount AS IsSaleDiscount
FROM MB_LoginUser l INNER JOIN employee e ON e.etypeid = l.ETypeId
WHERE e.deleted = 0 AND e.isstop = 0 AND (e.efullname = @loginerName OR e.eusercode = @loginerName)
	AND l.PassWord = ISNULL(@PassWord, '')
ORDER BY l.ETypeId
GO

-- 操作员（含管理员）及其权限；MBTypePath / MKTypePath 由页面填写
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_LoginUserList')
DROP PROCEDURE MB_LoginUserList
GO
CREATE PROCEDURE MB_LoginUserList
AS
SELECT l.ETypeId, e.eusercode AS UserCode, e.efullname AS FullName, l.Arrange, l.Lim,
	l.MangerBTypeID, l.MangerKTypeID, '' AS MBTypePath, '' AS MKTypePath
FROM MB_LoginUser l INNER JOIN employee e ON e.etypeid = l.ETypeId
WHERE e.deleted = 0 AND e.isstop = 0
ORDER BY l.ETypeId
GO

-- 将职员设为操作员（密码为空，全部客户和仓库）；已是操作员时影响 0 行
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_AddLoginUser')
DROP PROCEDURE MB_AddLoginUser
GO
CREATE PROCEDURE MB_AddLoginUser
	@EtypeId varchar(50)
AS
INSERT INTO MB_LoginUser (ETypeId)
SELECT e.etypeid FROM employee e
WHERE e.etypeid = @EtypeId AND e.deleted = 0 AND e.isstop = 0
	AND NOT EXISTS (SELECT * FROM MB_LoginUser l WHERE l.ETypeId = @EtypeId)
GO

-- 删除操作员及其客户、仓库权限；管理员不删
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_DelLoginUser')
DROP PROCEDURE MB_DelLoginUser
GO
CREATE PROCEDURE MB_DelLoginUser
	@EtypeId varchar(50)
AS
DELETE FROM MB_BType_L WHERE etypeid = @EtypeId AND @EtypeId <> '00000'
DELETE FROM MB_KType_L WHERE etypeid = @EtypeId AND @EtypeId <> '00000'
DELETE FROM MB_LoginUser WHERE ETypeId = @EtypeId AND ETypeId <> '00000'
GO

-- 修改操作员的一项设置：@Type 0 默认仓库和经手人，1 权限串，3 密码，4 列布局
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_ModifyLim')
DROP PROCEDURE MB_ModifyLim
GO
CREATE PROCEDURE MB_ModifyLim
	@Type int,
	@EtypeId varchar(50),
	@DefStock varchar(50) = NULL,
	@DefEtype varchar(50) = NULL,
	@Lim varchar(10) = NULL,
	@PassWord varchar(10) = NULL,
	@Arrange varchar(200) = NULL
AS
IF @Type = 0
	UPDATE MB_LoginUser SET DefStock = ISNULL(@DefStock, ''), DefEtype = ISNULL(@DefEtype, '') WHERE ETypeId = @EtypeId
ELSE IF @Type = 1
	UPDATE MB_LoginUser SET Lim = ISNULL(@Lim, '') WHERE ETypeId = @EtypeId
ELSE IF @Type = 3
	UPDATE MB_LoginUser SET PassWord = ISNULL(@PassWord, '') WHERE ETypeId = @EtypeId
ELSE IF @Type = 4
	UPDATE MB_LoginUser SET Arrange = ISNULL(@Arrange, '') WHERE ETypeId = @EtypeId
GO

-- 授予客户（@Type 0）或仓库（@Type 3）权限：@TypeIDs 为 '00000' 时授予全部，否则为逗号分隔的 typeid，加入操作员的列表
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_UserRange_Insert')
DROP PROCEDURE MB_UserRange_Insert
GO
CREATE PROCEDURE MB_UserRange_Insert
	@UserID varchar(50),
	@Type int,
	@TypeIDs varchar(4000)
AS
SET @TypeIDs = ISNULL(@TypeIDs, '')
IF @Type = 3
BEGIN
	IF @TypeIDs = '00000'
	BEGIN
		DELETE FROM MB_KType_L WHERE etypeid = @UserID
		UPDATE MB_LoginUser SET MangerKTypeID = '00000' WHERE ETypeId = @UserID
	END
	ELSE
	BEGIN
		UPDATE MB_LoginUser SET MangerKTypeID = '' WHERE ETypeId = @UserID
		INSERT INTO MB_KType_L (etypeid, typeid)
		SELECT @UserID, s.ktypeid FROM stock s
		WHERE CHARINDEX(',' + s.ktypeid + ',', ',' + @TypeIDs + ',') > 0
			AND NOT EXISTS (SELECT * FROM MB_KType_L k WHERE k.etypeid = @UserID AND k.typeid = s.ktypeid)
	END
END
ELSE
BEGIN
	IF @TypeIDs = '00000'
	BEGIN
		DELETE FROM MB_BType_L WHERE etypeid = @UserID
		UPDATE MB_LoginUser SET MangerBTypeID = '00001' WHERE ETypeId = @UserID
	END
	ELSE
	BEGIN
		UPDATE MB_LoginUser SET MangerBTypeID = '' WHERE ETypeId = @UserID
		INSERT INTO MB_BType_L (etypeid, typeid)
		SELECT @UserID, b.btypeid FROM btype b
		WHERE CHARINDEX(',' + b.btypeid + ',', ',' + @TypeIDs + ',') > 0
			AND NOT EXISTS (SELECT * FROM MB_BType_L k WHERE k.etypeid = @UserID AND k.typeid = b.btypeid)
	END
END
GO

-- 取消一个客户（@Type 0）或仓库（@Type 3）的权限，按全名或 typeid 指定；"全部"一行（typeid 00000）取消全部授权
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_UserRange_Del')
DROP PROCEDURE MB_UserRange_Del
GO
CREATE PROCEDURE MB_UserRange_Del
	@UserID varchar(50),
	@Type int,
	@FullName varchar(50)
AS
IF @Type = 3
BEGIN
	IF @FullName = '00000' OR @FullName = N'全部仓库'
		UPDATE MB_LoginUser SET MangerKTypeID = '' WHERE ETypeId = @UserID AND MangerKTypeID = '00000'
	ELSE
		DELETE FROM MB_KType_L WHERE etypeid = @UserID
			AND (typeid = @FullName OR typeid IN (SELECT ktypeid FROM stock WHERE kfullname = @FullName))
END
ELSE
BEGIN
	IF @FullName = '00000' OR @FullName = N'全部客户'
		UPDATE MB_LoginUser SET MangerBTypeID = '' WHERE ETypeId = @UserID AND MangerBTypeID = '00001'
	ELSE
		DELETE FROM MB_BType_L WHERE etypeid = @UserID
			AND (typeid = @FullName OR typeid IN (SELECT btypeid FROM btype WHERE bfullname = @FullName))
END
GO

-- 操作员可用的客户（@Type 0）或仓库（@Type 3）：typeid、fullname、usercode；授予全部时只有 typeid 为 00000 的一行
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_UserRange_Query')
DROP PROCEDURE MB_UserRange_Query
GO
CREATE PROCEDURE MB_UserRange_Query
	@UserID varchar(50),
	@Type int
AS
IF @Type = 3
BEGIN
	IF EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = @UserID AND MangerKTypeID = '00000')
		SELECT '00000' AS typeid, N'全部仓库' AS fullname, '' AS usercode
	ELSE
		SELECT s.ktypeid AS typeid, s.kfullname AS fullname, s.kusercode AS usercode FROM MB_KType_L k INNER JOIN stock s ON s.ktypeid = k.typeid
		WHERE k.etypeid = @UserID ORDER BY s.ktypeid
END
ELSE
BEGIN
	IF EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = @UserID AND MangerBTypeID = '00001')
		SELECT '00000' AS typeid, N'全部客户' AS fullname, '' AS usercode
	ELSE
		SELECT b.btypeid AS typeid, b.bfullname AS fullname, b.busercode AS usercode FROM MB_BType_L k INNER JOIN btype b ON b.btypeid = k.typeid
		WHERE k.etypeid = @UserID ORDER BY b.btypeid
END
GO

-- 操作员可用的 typeid，每个一行（列 typeid）；00000 为全部
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_UserRangeTypeID_Query')
DROP PROCEDURE MB_UserRangeTypeID_Query
GO
CREATE PROCEDURE MB_UserRangeTypeID_Query
	@UserID varchar(50),
	@Type int
AS
IF @Type = 3
BEGIN
	IF EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = @UserID AND MangerKTypeID = '00000')
		SELECT '00000' AS typeid
	ELSE
		SELECT DISTINCT typeid FROM MB_KType_L WHERE etypeid = @UserID
END
ELSE
BEGIN
	IF EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = @UserID AND MangerBTypeID = '00001')
		SELECT '00000' AS typeid
	ELSE
		SELECT DISTINCT typeid FROM MB_BType_L WHERE etypeid = @UserID
END
GO

-- 按编号（或 typeid）取基本资料的 typeid（0/1 客户或供应商，2 职员，3 仓库，4 商品）；没有时返回 ''
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_GetTypeIds')
DROP PROCEDURE MB_GetTypeIds
GO
CREATE PROCEDURE MB_GetTypeIds
	@UserCode varchar(50),
	@BaseType int,
	@TypeId varchar(50) OUTPUT
AS
SET @TypeId = NULL
IF @BaseType = 3
	SELECT TOP 1 @TypeId = ktypeid FROM stock WHERE kusercode = @UserCode OR ktypeid = @UserCode ORDER BY ktypeid
ELSE IF @BaseType = 2
	SELECT TOP 1 @TypeId = etypeid FROM employee WHERE eusercode = @UserCode OR etypeid = @UserCode ORDER BY etypeid
ELSE IF @BaseType = 4
	SELECT TOP 1 @TypeId = ptypeid FROM ptype WHERE pusercode = @UserCode OR ptypeid = @UserCode ORDER BY ptypeid
ELSE
	SELECT TOP 1 @TypeId = btypeid FROM btype WHERE busercode = @UserCode OR btypeid = @UserCode ORDER BY btypeid
SET @TypeId = ISNULL(@TypeId, '')
GO

-- 权限选择用的客户（默认）/ 仓库（'S'、'KType'、'Stock'）/ 商品 / 职员树的一层：
-- @PreOrNext 0 或 2 为 @TypeId 的下级，1 为 @TypeId 所在的一层。列 typeid、usercode、fullname、parid、SonNum（下级个数）
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_SelBaseForUser')
DROP PROCEDURE MB_SelBaseForUser
GO
CREATE PROCEDURE MB_SelBaseForUser
	@Type int,
	@BaseType varchar(10),
	@TypeId varchar(50),
	@PreOrNext int = 0
AS
DECLARE @ParId varchar(50)
SET @ParId = @TypeId
IF UPPER(@BaseType) IN ('S', 'KTYPE', 'STOCK')
BEGIN
	IF @PreOrNext = 1
		SELECT @ParId = parid FROM stock WHERE ktypeid = @TypeId
	SELECT t.ktypeid AS typeid, t.kusercode AS usercode, t.kfullname AS fullname, t.parid,
		(SELECT COUNT(*) FROM stock c WHERE c.parid = t.ktypeid) AS SonNum
	FROM stock t WHERE t.parid = @ParId ORDER BY t.ktypeid
END
ELSE IF UPPER(@BaseType) IN ('PTYPE', 'P')
BEGIN
	IF @PreOrNext = 1
		SELECT @ParId = parid FROM ptype WHERE ptypeid = @TypeId
	SELECT t.ptypeid AS typeid, t.pusercode AS usercode, t.pfullname AS fullname, t.parid,
		(SELECT COUNT(*) FROM ptype c WHERE c.parid = t.ptypeid) AS SonNum
	FROM ptype t WHERE t.parid = @ParId ORDER BY t.ptypeid
END
ELSE IF UPPER(@BaseType) IN ('EMPLOYEE', 'ETYPE', 'E')
BEGIN
	IF @PreOrNext = 1
		SELECT @ParId = parid FROM employee WHERE etypeid = @TypeId
	SELECT t.etypeid AS typeid, t.eusercode AS usercode, t.efullname AS fullname, t.parid,
		(SELECT COUNT(*) FROM employee c WHERE c.parid = t.etypeid) AS SonNum
	FROM employee t WHERE t.parid = @ParId AND t.deleted = 0 AND t.isstop = 0 ORDER BY t.etypeid
END
ELSE
BEGIN
	IF @PreOrNext = 1
		SELECT @ParId = parid FROM btype WHERE btypeid = @TypeId
	SELECT t.btypeid AS typeid, t.busercode AS usercode, t.bfullname AS fullname, t.parid,
		(SELECT COUNT(*) FROM btype c WHERE c.parid = t.btypeid) AS SonNum
	FROM btype t WHERE t.parid = @ParId ORDER BY t.btypeid
END
GO

-- 按编号或名称查基本资料，全名完全相同的排在前面。@typeName 为 MobileClassLibrary.BaseType 的名称
-- （同一值的任一名称，不分大小写）；@ETypeId、@PriceMode 接受但不使用。返回表自己的列，只含无下级的记录（职员：所有未删除的）
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Mb_SelBaseInfo')
DROP PROCEDURE Mb_SelBaseInfo
GO
CREATE PROCEDURE Mb_SelBaseInfo
	@typeName varchar(50),
	@oldData varchar(50) = '',
	@ETypeId varchar(50) = '',
	@PriceMode varchar(50) = '0'
AS
DECLARE @Kind varchar(10)
SET @oldData = ISNULL(@oldData, '')
SET @Kind = CASE
	WHEN UPPER(@typeName) IN ('BTYPE', 'B', 'SUPPLIER', N'往来单位', N'单位', N'收银机类', N'供应商类') THEN 'B'
	WHEN UPPER(@typeName) IN ('EMPLOYEE', 'ETYPE', 'E', 'SELE', N'职员', N'员工', N'会员类') THEN 'E'
	WHEN UPPER(@typeName) = 'OPERATOR' THEN 'O'
	WHEN UPPER(@typeName) IN ('STOCK', 'KTYPE', 'K', 'STOCKINFO', N'仓库', N'库类') THEN 'K'
	WHEN UPPER(@typeName) IN ('PTYPE', 'P', 'PRODUCT', N'商品', N'物流类') THEN 'P'
	ELSE '' END
IF @Kind = 'B'
	SELECT t.btypeid AS TypeId, t.busercode AS UserCode, t.bfullname AS FullName, t.* FROM btype t
	WHERE NOT EXISTS (SELECT * FROM btype c WHERE c.parid = t.btypeid)
		AND (t.bfullname = @oldData OR t.busercode LIKE '%' + @oldData + '%' OR t.bfullname LIKE '%' + @oldData + '%')
	ORDER BY CASE WHEN t.bfullname = @oldData THEN 0 ELSE 1 END, t.busercode
ELSE IF @Kind = 'E' OR @Kind = 'O'
	SELECT t.etypeid AS TypeId, t.eusercode AS UserCode, t.efullname AS FullName, t.* FROM employee t
	WHERE t.deleted = 0 AND t.isstop = 0
		AND (@Kind = 'E' OR EXISTS (SELECT * FROM MB_LoginUser l WHERE l.ETypeId = t.etypeid))
		AND (t.efullname = @oldData OR t.eusercode LIKE '%' + @oldData + '%' OR t.efullname LIKE '%' + @oldData + '%')
	ORDER BY CASE WHEN t.efullname = @oldData THEN 0 ELSE 1 END, t.eusercode
ELSE IF @Kind = 'K'
	SELECT t.ktypeid AS TypeId, t.kusercode AS UserCode, t.kfullname AS FullName, t.* FROM stock t
	WHERE NOT EXISTS (SELECT * FROM stock c WHERE c.parid = t.ktypeid)
		AND (t.kfullname = @oldData OR t.kusercode LIKE '%' + @oldData + '%' OR t.kfullname LIKE '%' + @oldData + '%')
	ORDER BY CASE WHEN t.kfullname = @oldData THEN 0 ELSE 1 END, t.kusercode
ELSE IF @Kind = 'P'
	SELECT t.ptypeid AS TypeId, t.pusercode AS UserCode, t.pfullname AS FullName, t.* FROM ptype t
	WHERE NOT EXISTS (SELECT * FROM ptype c WHERE c.parid = t.ptypeid)
		AND (t.pfullname = @oldData OR t.pusercode LIKE '%' + @oldData + '%' OR t.pfullname LIKE '%' + @oldData + '%')
	ORDER BY CASE WHEN t.pfullname = @oldData THEN 0 ELSE 1 END, t.pusercode
ELSE
	SELECT t.etypeid AS TypeId, t.eusercode AS UserCode, t.efullname AS FullName FROM employee t WHERE 1 = 0
GO

-- 同 Mb_SelBaseInfo，含有下级的类别
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Mb_SelBaseInfo_FArapCxList')
DROP PROCEDURE Mb_SelBaseInfo_FArapCxList
GO
CREATE PROCEDURE Mb_SelBaseInfo_FArapCxList
	@typeName varchar(50),
	@oldData varchar(50) = '',
	@ETypeId varchar(50) = ''
AS
DECLARE @Kind varchar(10)
SET @oldData = ISNULL(@oldData, '')
SET @Kind = CASE
	WHEN UPPER(@typeName) IN ('BTYPE', 'B', 'SUPPLIER', N'往来单位', N'单位', N'收银机类', N'供应商类') THEN 'B'
	WHEN UPPER(@typeName) IN ('EMPLOYEE', 'ETYPE', 'E', 'SELE', 'OPERATOR', N'职员', N'员工', N'会员类') THEN 'E'
	WHEN UPPER(@typeName) IN ('STOCK', 'KTYPE', 'K', 'STOCKINFO', N'仓库', N'库类') THEN 'K'
	WHEN UPPER(@typeName) IN ('PTYPE', 'P', 'PRODUCT', N'商品', N'物流类') THEN 'P'
	ELSE '' END
IF @Kind = 'B'
	SELECT t.btypeid AS TypeId, t.busercode AS UserCode, t.bfullname AS FullName, t.* FROM btype t
	WHERE t.bfullname = @oldData OR t.busercode LIKE '%' + @oldData + '%' OR t.bfullname LIKE '%' + @oldData + '%'
	ORDER BY CASE WHEN t.bfullname = @oldData THEN 0 ELSE 1 END, t.busercode
ELSE IF @Kind = 'E'
	SELECT t.etypeid AS TypeId, t.eusercode AS UserCode, t.efullname AS FullName, t.* FROM employee t
	WHERE t.deleted = 0
		AND (t.efullname = @oldData OR t.eusercode LIKE '%' + @oldData + '%' OR t.efullname LIKE '%' + @oldData + '%')
	ORDER BY CASE WHEN t.efullname = @oldData THEN 0 ELSE 1 END, t.eusercode
ELSE IF @Kind = 'K'
	SELECT t.ktypeid AS TypeId, t.kusercode AS UserCode, t.kfullname AS FullName, t.* FROM stock t
	WHERE t.kfullname = @oldData OR t.kusercode LIKE '%' + @oldData + '%' OR t.kfullname LIKE '%' + @oldData + '%'
	ORDER BY CASE WHEN t.kfullname = @oldData THEN 0 ELSE 1 END, t.kusercode
ELSE IF @Kind = 'P'
	SELECT t.ptypeid AS TypeId, t.pusercode AS UserCode, t.pfullname AS FullName, t.* FROM ptype t
	WHERE t.pfullname = @oldData OR t.pusercode LIKE '%' + @oldData + '%' OR t.pfullname LIKE '%' + @oldData + '%'
	ORDER BY CASE WHEN t.pfullname = @oldData THEN 0 ELSE 1 END, t.pusercode
ELSE
	SELECT t.etypeid AS TypeId, t.eusercode AS UserCode, t.efullname AS FullName FROM employee t WHERE 1 = 0
GO

-- HH 单据页按 @NMODE 查商品：0 条码包含，1 编号、名称或拼音码包含，2 名称包含；只取末级商品。返回 ptype 各列，
-- 及条码 EntryCode、仓库 @SZKTYPEID 的库存 factqty、往来单位 @SZBTYPEID 的首单位价格 price 与折扣 discount
-- （客户取售价，供应商取进价；无则取 preprice1 与 1），以及各单位的进价 recprice1、recprice2、recprice3
-- （库存成本均价乘单位换算率）。@OPERATORID、@VipCode 接收而不用。
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_hh_GetBSGoodsList')
DROP PROCEDURE MB_hh_GetBSGoodsList
GO
CREATE PROCEDURE MB_hh_GetBSGoodsList
	@NMODE int,
	@CUSTOM1 varchar(500),
	@SZKTYPEID varchar(50) = '',
	@SZBTYPEID varchar(50) = '',
	@OPERATORID varchar(50) = '',
	@VipCode varchar(50) = ''
AS
SET @CUSTOM1 = ISNULL(@CUSTOM1, '')
SELECT t.ptypeid AS TypeId, t.pusercode AS UserCode, t.pfullname AS FullName, t.BarCode AS EntryCode, t.*,
	ISNULL((SELECT SUM(g.qty) FROM GoodsStocks g WHERE g.ptypeid = t.ptypeid AND g.ktypeid = @SZKTYPEID), 0) AS factqty,
	ISNULL((SELECT MAX(CASE WHEN r.saleprice > 0 THEN r.saleprice ELSE r.costPrice END) FROM price r
		WHERE r.BtypeID = @SZBTYPEID AND r.PtypeID = t.ptypeid AND r.UCode = 1), t.preprice1) AS price,
	ISNULL((SELECT MAX(CASE WHEN r.saleprice > 0 THEN r.salediscount ELSE r.buydiscount END) FROM price r
		WHERE r.BtypeID = @SZBTYPEID AND r.PtypeID = t.ptypeid AND r.UCode = 1), 1) AS discount,
	ISNULL((SELECT SUM(g.total) / SUM(g.qty) FROM GoodsStocks g WHERE g.ptypeid = t.ptypeid HAVING SUM(g.qty) <> 0), 0) AS recprice1,
	ISNULL((SELECT SUM(g.total) / SUM(g.qty) FROM GoodsStocks g WHERE g.ptypeid = t.ptypeid HAVING SUM(g.qty) <> 0), 0) * t.UnitRate1 AS recprice2,
	ISNULL((SELECT SUM(g.total) / SUM(g.qty) FROM GoodsStocks g WHERE g.ptypeid = t.ptypeid HAVING SUM(g.qty) <> 0), 0) * t.UnitRate2 AS recprice3
FROM ptype t
WHERE NOT EXISTS (SELECT * FROM ptype c WHERE c.parid = t.ptypeid)
	AND ((@NMODE = 0 AND t.BarCode LIKE '%' + @CUSTOM1 + '%')
		OR (@NMODE = 1 AND (t.pusercode LIKE '%' + @CUSTOM1 + '%' OR t.pfullname LIKE '%' + @CUSTOM1 + '%' OR t.pnamepy LIKE '%' + @CUSTOM1 + '%'))
		OR (@NMODE = 2 AND t.pfullname LIKE '%' + @CUSTOM1 + '%'))
ORDER BY t.pusercode
GO

-- 单据录入的商品列表：@szparid 下的末级商品（'00000' 为全部），附多单位、单价、成本方式（3 为批次）及仓库 @szktypeid 的库存数量；
-- @bhaveqty、@operatorid、@displaystop 接收而不用。
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'mb_p_hh_GetBSGoodsTree')
DROP PROCEDURE mb_p_hh_GetBSGoodsTree
GO
CREATE PROCEDURE mb_p_hh_GetBSGoodsTree
	@szparid varchar(50) = '00000',
	@szktypeid varchar(50) = '',
	@bhaveqty varchar(10) = '1',
	@operatorid varchar(50) = '',
	@displaystop int = 0
AS
SELECT t.ptypeid, t.pusercode, t.pfullname, t.pnamepy, t.BarCode AS barcode, t.Unit1 AS unit1, t.Unit2 AS unit2, t.Unit3 AS unit3,
	t.UnitRate1, t.UnitRate2, t.costmode, t.preprice1 AS recPrice, t.preprice4,
	ISNULL((SELECT SUM(g.qty) FROM GoodsStocks g WHERE g.ptypeid = t.ptypeid AND g.ktypeid = @szktypeid), 0) AS qty
FROM ptype t
WHERE NOT EXISTS (SELECT * FROM ptype c WHERE c.parid = t.ptypeid)
	AND (ISNULL(@szparid, '') IN ('', '00000') OR t.ptypeid LIKE @szparid + '%')
ORDER BY t.pusercode
GO

-- 跟踪单价与折扣：@istraceprice = 1 时先取往来单位 @szBtypeId 该商品该单位（@nUCode）的价格（进货类 34、6 取进价与进货折扣，
-- 其余取售价与销售折扣）；没有时销售取该单位的批发价 preprice1，进货取库存成本均价乘单位换算率，折扣 1。
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_p_hh_GetTracePrice')
DROP PROCEDURE MB_p_hh_GetTracePrice
GO
CREATE PROCEDURE MB_p_hh_GetTracePrice
	@szPtypeId varchar(50),
	@nVchtype int,
	@szBtypeId varchar(50),
	@nUCode int = 1,
	@istraceprice int = 0,
	@dTracePrice numeric(18, 4) = 0 OUTPUT,
	@dTraceDiscount numeric(18, 4) = 1 OUTPUT
AS
DECLARE @Buy int
SET @Buy = CASE WHEN @nVchtype IN (34, 6) THEN 1 ELSE 0 END
SET @dTracePrice = NULL
SET @dTraceDiscount = NULL
IF @istraceprice = 1
	SELECT @dTracePrice = CASE WHEN @Buy = 1 THEN p.costPrice ELSE p.saleprice END,
		@dTraceDiscount = CASE WHEN @Buy = 1 THEN p.buydiscount ELSE p.salediscount END
	FROM price p WHERE p.BtypeID = @szBtypeId AND p.PtypeID = @szPtypeId AND p.UCode = @nUCode
IF ISNULL(@dTracePrice, 0) = 0 AND @Buy = 1
	SELECT @dTracePrice = CASE WHEN SUM(g.qty) = 0 THEN 0 ELSE SUM(g.total) / SUM(g.qty) END
		* ISNULL((SELECT u.URate FROM UnitPrice u WHERE u.ptypeID = @szPtypeId AND u.UCode = @nUCode), 1)
	FROM GoodsStocks g WHERE g.ptypeid = @szPtypeId
ELSE IF ISNULL(@dTracePrice, 0) = 0
BEGIN
	IF ISNULL(@nUCode, 1) = 1
		SELECT @dTracePrice = t.preprice1 FROM ptype t WHERE t.ptypeid = @szPtypeId
	ELSE
		SELECT @dTracePrice = u.preprice1 FROM UnitPrice u WHERE u.ptypeID = @szPtypeId AND u.UCode = @nUCode
END
SET @dTracePrice = ISNULL(@dTracePrice, 0)
SET @dTraceDiscount = ISNULL(@dTraceDiscount, 1)
GO

-- 仓库 @szktypeid 有库存的末级商品（@szPtypeid 下，'00000' 为全部）：数量、金额、预设售价 price、预设进价 preprice4；
-- @szPeriod、@lPriceMode、@Ucode、@Operator 接收而不用。
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_p_hh_PkuCunList')
DROP PROCEDURE MB_p_hh_PkuCunList
GO
CREATE PROCEDURE MB_p_hh_PkuCunList
	@szPtypeid varchar(50) = '00000',
	@szktypeid varchar(50),
	@szPeriod char(1) = '',
	@lPriceMode int = 1,
	@Ucode int = 0,
	@Operator varchar(50) = ''
AS
SELECT t.ptypeid, t.pusercode AS usercode, t.pfullname AS fullname, t.pnamepy AS namepy, t.BarCode AS barcode,
	CAST((SELECT SUM(g.qty) FROM GoodsStocks g WHERE g.ptypeid = t.ptypeid AND g.ktypeid = @szktypeid) AS decimal(18, 4)) AS qty,
	t.preprice1 AS price,
	CAST((SELECT SUM(g.total) FROM GoodsStocks g WHERE g.ptypeid = t.ptypeid AND g.ktypeid = @szktypeid) AS decimal(18, 4)) AS total,
	t.preprice4
FROM ptype t
WHERE NOT EXISTS (SELECT * FROM ptype c WHERE c.parid = t.ptypeid)
	AND (ISNULL(@szPtypeid, '') IN ('', '00000') OR t.ptypeid LIKE @szPtypeid + '%')
	AND EXISTS (SELECT * FROM GoodsStocks g WHERE g.ptypeid = t.ptypeid AND g.ktypeid = @szktypeid)
ORDER BY t.pusercode
GO

-- 按单据名称取下一个单据编号：M-SHD（销售订单）、M-XS（销售单）、M-PD（盘点单）、M-DJ（其他）加 -yyyyMMdd-NNNN，
-- 序号排在此前发出的及单据表中已有的所有编号之后
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_GetBillCode')
DROP PROCEDURE MB_GetBillCode
GO
CREATE PROCEDURE MB_GetBillCode
	@Type int,
	@BillName varchar(50),
	@MONTH varchar(5),
	@DAY varchar(5),
	@Date varchar(20),
	@BCode varchar(200) OUTPUT
AS
DECLARE @Head varchar(50), @No int, @Max varchar(50)
SET @Head = CASE WHEN @BillName = N'销售订单' THEN 'M-SHD' WHEN @BillName = N'销售单' THEN 'M-XS'
	WHEN @BillName = N'盘点单' THEN 'M-PD' ELSE 'M-DJ' END
SET @Head = @Head + '-' + CONVERT(varchar(4), YEAR(GETDATE())) + RIGHT('0' + @MONTH, 2) + RIGHT('0' + @DAY, 2)
IF NOT EXISTS (SELECT * FROM MB_BillCodeNo WHERE BillHead = @Head)
	INSERT INTO MB_BillCodeNo (BillHead, LastNo) VALUES (@Head, 0);
SELECT @No = LastNo FROM MB_BillCodeNo WHERE BillHead = @Head
SELECT @Max = MAX(number) FROM DlyNdxOrder WHERE number LIKE @Head + '-____'
IF ISNUMERIC(RIGHT(ISNULL(@Max, ''), 4)) = 1
	IF CONVERT(int, RIGHT(@Max, 4)) > @No
		SET @No = CONVERT(int, RIGHT(@Max, 4))
SET @Max = NULL
SELECT @Max = MAX(number) FROM DlyNdx WHERE number LIKE @Head + '-____'
IF ISNUMERIC(RIGHT(ISNULL(@Max, ''), 4)) = 1
	IF CONVERT(int, RIGHT(@Max, 4)) > @No
		SET @No = CONVERT(int, RIGHT(@Max, 4))
SET @No = @No + 1
UPDATE MB_BillCodeNo SET LastNo = @No WHERE BillHead = @Head
SET @BCode = @Head + '-' + RIGHT('000' + CONVERT(varchar(10), @No), 4)
GO

-- 手机单据存为草稿（DlyNdx.draft = 1）：单据名称定单据类型（销售单 11，入库单、进货单 34）；
-- @MVipCode 为会员卡号或卡 ID，@MBillNumberID 返回新单据的 Vchcode。@Type 接收而不用。
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_InsertBillIndex')
DROP PROCEDURE MB_InsertBillIndex
GO
CREATE PROCEDURE MB_InsertBillIndex
	@Type int = 1,
	@MBillDate varchar(10),
	@MBillCode varchar(200),
	@MBillName varchar(50),
	@MExplain varchar(50) = '',
	@MBtypeId varchar(50),
	@MEtypeId varchar(50),
	@MKtypeId varchar(50),
	@MCheckE varchar(50) = '',
	@MTotalMoney numeric(18, 4) = 0,
	@MTotalQty numeric(18, 4) = 0,
	@MVipCode varchar(50) = '',
	@MVIPDisCount numeric(18, 4) = 0,
	@MBillNumberID int = 0 OUTPUT,
	@MSaveCardID int = 0
AS
INSERT INTO DlyNdx (Number, date, vchtype, btypeid, etypeid, ktypeid, total, summary, draft, checke, VipCardID, VipDiscount, SaveCardID)
VALUES (@MBillCode, @MBillDate,
	CASE WHEN @MBillName = N'销售单' THEN 11 WHEN @MBillName IN (N'入库单', N'进货单') THEN 34 ELSE 0 END,
	ISNULL(@MBtypeId, ''), ISNULL(@MEtypeId, ''), ISNULL(@MKtypeId, ''), ISNULL(@MTotalMoney, 0), ISNULL(@MExplain, ''), 1,
	ISNULL(@MCheckE, ''), CASE WHEN ISNUMERIC(@MVipCode) = 1 THEN CONVERT(int, @MVipCode) ELSE 0 END,
	ISNULL(@MVIPDisCount, 0), ISNULL(@MSaveCardID, 0))
SET @MBillNumberID = @@IDENTITY
GO

-- 草稿单据的一行商品（BakDly）：金额 total 为折前金额 @MSaleTotal，折后为 @Mdiscounttotal；@unit 为单位序号，
-- @batchs、@batchnumber、@MProdate 为批次。@Type、@MTotal 接收而不用。
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_InsertSaleBill')
DROP PROCEDURE MB_InsertSaleBill
GO
CREATE PROCEDURE MB_InsertSaleBill
	@Type int = 1,
	@Mbtypeid varchar(50),
	@Metypeid varchar(50),
	@Mktypeid varchar(50),
	@MBillName varchar(10),
	@MDate varchar(10),
	@MBillNumberId numeric(18, 0),
	@MPtypeId varchar(50),
	@MQty numeric(18, 4),
	@MSalePrice numeric(18, 4),
	@MTotal numeric(18, 4) = 0,
	@MDiscount numeric(18, 4) = 1,
	@MDiscountPrice numeric(18, 4) = 0,
	@MnCostMode int = 0,
	@Mdiscounttotal numeric(18, 4) = 0,
	@MSaleTotal numeric(18, 4) = 0,
	@unit int = 1,
	@batchs int = 0,
	@batchnumber varchar(50) = '',
	@MCostPrice numeric(18, 4) = 0,
	@MCostTotal numeric(18, 4) = 0,
	@MProdate varchar(10) = ''
AS
INSERT INTO BakDly (Vchcode, date, vchtype, btypeid, etypeid, ktypeid, ptypeid, unit, qty, price, total, discount, discountprice,
	discounttotal, costmode, costprice, costtotal, goodsorder, jobnumber, outfactorydate)
VALUES (@MBillNumberId, @MDate, CASE WHEN @MBillName = N'销售单' THEN 11 WHEN @MBillName IN (N'入库单', N'进货单') THEN 34 ELSE 0 END,
	ISNULL(@Mbtypeid, ''), ISNULL(@Metypeid, ''), ISNULL(@Mktypeid, ''), @MPtypeId, ISNULL(@unit, 1), @MQty, @MSalePrice,
	ISNULL(@MSaleTotal, 0), ISNULL(@MDiscount, 1), ISNULL(@MDiscountPrice, 0), ISNULL(@Mdiscounttotal, 0), ISNULL(@MnCostMode, 0),
	ISNULL(@MCostPrice, 0), ISNULL(@MCostTotal, 0), ISNULL(@batchs, 0), ISNULL(@batchnumber, ''), ISNULL(@MProdate, ''))
GO

-- 销售订单（DlyNdxOrder，类型 151）：@MBillNumberID 返回新订单的 Vchcode。@Type、@MBillName 接收而不用。
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_InsertOrderIndex')
DROP PROCEDURE MB_InsertOrderIndex
GO
CREATE PROCEDURE MB_InsertOrderIndex
	@Type int = 1,
	@MBtypeId varchar(50),
	@MEtypeId varchar(50),
	@MKtypeId varchar(50),
	@MBillDate varchar(50),
	@MBillCode varchar(50),
	@MBillName varchar(50) = '',
	@MTotalMoney numeric(18, 4) = 0,
	@MTotalQty numeric(18, 4) = 0,
	@MComment varchar(200) = '',
	@MChecke varchar(200) = '',
	@MReachDate varchar(200) = '',
	@MBillNumberID int = 0 OUTPUT
AS
INSERT INTO DlyNdxOrder (Number, date, vchtype, btypeid, etypeid, ktypeid, total, qty, summary, checke, ReachDate)
VALUES (@MBillCode, @MBillDate, 151, ISNULL(@MBtypeId, ''), ISNULL(@MEtypeId, ''), ISNULL(@MKtypeId, ''), ISNULL(@MTotalMoney, 0),
	ISNULL(@MTotalQty, 0), ISNULL(@MComment, ''), ISNULL(@MChecke, ''), ISNULL(@MReachDate, ''))
SET @MBillNumberID = @@IDENTITY
GO

-- 销售订单的一行商品（BakDlyOrder）：@numTotal 为折前金额，@discounttotal 为折后金额，@intIsUnitTow 为单位序号。
-- @Type 接收而不用。
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_UpdateOrderBill')
DROP PROCEDURE MB_UpdateOrderBill
GO
CREATE PROCEDURE MB_UpdateOrderBill
	@Type int = 1,
	@intBillNumberID numeric(18, 0),
	@Mbtypeid varchar(50),
	@Metypeid varchar(50),
	@Mktypeid varchar(50),
	@chvPTypeID varchar(50),
	@numQty numeric(18, 4),
	@numPrice numeric(18, 4),
	@numTotal numeric(18, 4) = 0,
	@numDiscount numeric(18, 4) = 1,
	@numDiscountPrice numeric(18, 4) = 0,
	@Mdate varchar(10),
	@discounttotal numeric(18, 4) = 0,
	@intIsUnitTow int = 1,
	@batchs int = 0,
	@batchnumber varchar(50) = '',
	@MnCostMode int = 0,
	@MCostPrice numeric(18, 4) = 0,
	@MProdate varchar(10) = ''
AS
INSERT INTO BakDlyOrder (Vchcode, date, btypeid, etypeid, ktypeid, ptypeid, unit, qty, price, total, discount, discountprice,
	discounttotal, costmode, costprice, goodsorder, jobnumber, outfactorydate)
VALUES (@intBillNumberID, @Mdate, ISNULL(@Mbtypeid, ''), ISNULL(@Metypeid, ''), ISNULL(@Mktypeid, ''), @chvPTypeID,
	ISNULL(@intIsUnitTow, 1), @numQty, @numPrice, ISNULL(@numTotal, 0), ISNULL(@numDiscount, 1), ISNULL(@numDiscountPrice, 0),
	ISNULL(@discounttotal, 0), ISNULL(@MnCostMode, 0), ISNULL(@MCostPrice, 0), ISNULL(@batchs, 0), ISNULL(@batchnumber, ''),
	ISNULL(@MProdate, ''))
GO

-- 会员卡折扣：卡号不存在时无记录；discount（百分数，第一列），EndDate（有效期至）
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_GetVippreference')
DROP PROCEDURE MB_GetVippreference
GO
CREATE PROCEDURE MB_GetVippreference
	@Type int,
	@MVipCode varchar(50),
	@PtypeId varchar(50) = ''
AS
SELECT t.discount AS discount, c.ValidDate AS EndDate
FROM vipcards c INNER JOIN vipcardtypes t ON t.cardtypeid = c.cardtypeid
WHERE c.cardno = @MVipCode
GO

-- 试用期：账套还没有时保存网站传来的值（已编码），并返回保存的一行（begindate、enddate、limitday、billcount、usercount、rounding）
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_InsertDate')
DROP PROCEDURE MB_InsertDate
GO
CREATE PROCEDURE MB_InsertDate
	@BeginDate varchar(100),
	@EndDate varchar(100),
	@LimitDay varchar(100),
	@BillCount varchar(100),
	@UserCount varchar(100),
	@Rounding varchar(100)
AS
IF NOT EXISTS (SELECT * FROM Mb_StartEnddate)
	INSERT INTO Mb_StartEnddate (begindate, enddate, limitday, billcount, usercount, rounding)
	VALUES (@BeginDate, @EndDate, @LimitDay, @BillCount, @UserCount, @Rounding);
SELECT TOP 1 begindate, enddate, limitday, billcount, usercount, rounding FROM Mb_StartEnddate
GO

-- 单据审核的明细：@cOperateType 为 bakdlyAudit 或 BakCount 时取草稿 @Vchcode 的商品行，为 bakbankcash 时取其现金银行科目行。
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_p_hh_loaddly')
DROP PROCEDURE MB_p_hh_loaddly
GO
CREATE PROCEDURE MB_p_hh_loaddly
	@cOperateType varchar(50),
	@Vchcode int
AS
IF @cOperateType = 'bakbankcash'
	SELECT d.Vchcode AS vchcode, a.ausercode, a.afullname, d.total, d.comment
	FROM dlya d INNER JOIN atype a ON a.atypeid = d.atypeid
	WHERE d.Vchcode = @Vchcode AND (d.atypeid LIKE '0000100001%' OR d.atypeid LIKE '0000100002%')
	ORDER BY d.id
ELSE
	SELECT l.Vchcode AS vchcode, p.pusercode, p.pfullname, k.kusercode, k.kfullname,
		CASE l.unit WHEN 2 THEN p.Unit2 WHEN 3 THEN p.Unit3 ELSE p.Unit1 END AS UName,
		l.outfactorydate AS Prodate, l.jobnumber AS Blockno, l.qty AS QTY, l.price AS Price, l.total, l.discount AS Discount,
		l.discountprice AS DiscountPrice, l.discounttotal AS DiscountTotal, l.costprice, l.costtotal, p.preprice4 AS RetailPrice
	FROM BakDly l
		LEFT JOIN ptype p ON p.ptypeid = l.ptypeid
		LEFT JOIN stock k ON k.ktypeid = l.ktypeid
	WHERE l.Vchcode = @Vchcode
	ORDER BY l.id
GO

-- 保存产品版本和单据类型的列布局（@configstr），并返回保存的一行
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_AddConfigInfo')
DROP PROCEDURE MB_AddConfigInfo
GO
CREATE PROCEDURE MB_AddConfigInfo
	@producttype varchar(50),
	@configstr varchar(4000),
	@billtype varchar(50)
AS
IF EXISTS (SELECT * FROM Mb_SaveConfigInfo WHERE producttype = @producttype AND billtype = @billtype)
	UPDATE Mb_SaveConfigInfo SET configstr = ISNULL(@configstr, '') WHERE producttype = @producttype AND billtype = @billtype
ELSE
	INSERT INTO Mb_SaveConfigInfo (producttype, billtype, configstr) VALUES (@producttype, @billtype, ISNULL(@configstr, ''));
SELECT producttype, billtype, configstr FROM Mb_SaveConfigInfo WHERE producttype = @producttype AND billtype = @billtype
GO
