-- 手机版在辉煌账套数据库中的对象（版本 hh2005），由配置工具和 Procedure.AddProductProcedure 以 osql -d <账套库> 执行；
-- 可重复执行：表保留原有数据，存储过程重建。
-- 读取产品自己的表 employee、stock、btype、ptype、DlyNdx、DlyNdxOrder、vipcards、vipcardtypes
-- 手机录入的销售单存为草稿（DlyNdx、BakDly），销售订单存入 DlyNdxOrder、DlyOrder；商品库存取自 GoodsStocks。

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
	INSERT INTO MB_LoginUser (ETypeId) SELECT typeid FROM employee WHERE typeid = '00000'
GO
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 1) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (1, N'销售单', 'Bill/SaleBillByhh.aspx?billtype=XK')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 2) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (2, N'销售订单', 'Sale/SaleOrderByhh.aspx?billtype=XD')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 3) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (3, N'库存盘点', 'Stock/StockCheckByhh.aspx?billtype=pd')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 4) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (4, N'库存状况', 'Stock/StockState.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 5) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (5, N'应收款', 'Account/FArapCxListByhh.aspx?type=ys')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 6) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (6, N'应付款', 'Account/FArapCxListByhh.aspx?type=yf')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 7) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (7, N'经营利润', 'Account/GainReportByhh.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 8) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (8, N'现金银行', 'Bank/CashBankByhh.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 9) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (9, N'单据审核', 'Apply/DraftAuditPage.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 10) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (10, N'单据设置', 'Config/BillConfig.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 11) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (11, N'操作员设置', 'Config/OperatorConfig.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 20) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (20, N'软件注册', 'Reg.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 21) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (21, N'新用户注册', 'Register.aspx')
IF NOT EXISTS (SELECT * FROM MB_WebMenu WHERE WebID = 22) INSERT INTO MB_WebMenu (WebID, WebName, WebUrl) VALUES (22, N'关于', 'MobileVersion.aspx')
GO
IF NOT EXISTS (SELECT * FROM MB_UserMenuRelation WHERE ETypeId = '00000')
	INSERT INTO MB_UserMenuRelation (ETypeId, WebID) SELECT '00000', WebID FROM MB_WebMenu ORDER BY WebID
GO
-- 各菜单页面列表可显示的列（单据表体、库存盘点），只写入一次；管理员看到全部列，如同全部菜单
IF NOT EXISTS (SELECT * FROM MB_Fields)
BEGIN
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'序号', 'No' FROM MB_WebMenu m WHERE m.WebID = 1
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'商品', 'FullName' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'单位', 'unit' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'单价', 'recPrice' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'数量', 'Qty' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'折扣', 'Discount' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'金额', 'Total' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'序号', 'No' FROM MB_WebMenu m WHERE m.WebID = 3
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'编号', 'UserCode' FROM MB_WebMenu m WHERE m.WebID = 3
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'商品', 'FullName' FROM MB_WebMenu m WHERE m.WebID = 3
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'单位', 'Unit1' FROM MB_WebMenu m WHERE m.WebID = 3
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'账面数量', 'QTY' FROM MB_WebMenu m WHERE m.WebID = 3
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'盘点数量', 'PDQty' FROM MB_WebMenu m WHERE m.WebID = 3
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'盈亏数量', 'YKQty' FROM MB_WebMenu m WHERE m.WebID = 3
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
SELECT e.fullname AS FullName, e.typeid AS typeId, e.usercode AS UserCode,
	l.DefStock, l.DefEtype, l.DefXsQty, l.DefRkQty, l.DefXsPrice,
	l.isUnit, l.isPriceTrack, l.isSalediscount AS IsSaleDiscount
FROM MB_LoginUser l INNER JOIN employee e ON e.typeid = l.ETypeId
WHERE e.deleted = 0 AND (e.fullname = @loginerName OR e.usercode = @loginerName)
	AND l.PassWord = ISNULL(@PassWord, '')
ORDER BY l.ETypeId
GO

-- 操作员（含管理员）及其权限；MBTypePath / MKTypePath 由页面填写
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_LoginUserList')
DROP PROCEDURE MB_LoginUserList
GO
CREATE PROCEDURE MB_LoginUserList
AS
SELECT l.ETypeId, e.usercode AS UserCode, e.fullname AS FullName, l.Arrange, l.Lim,
	l.MangerBTypeID, l.MangerKTypeID, '' AS MBTypePath, '' AS MKTypePath
FROM MB_LoginUser l INNER JOIN employee e ON e.typeid = l.ETypeId
WHERE e.deleted = 0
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
SELECT e.typeid FROM employee e
WHERE e.typeid = @EtypeId AND e.deleted = 0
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
		SELECT @UserID, s.typeid FROM stock s
		WHERE CHARINDEX(',' + s.typeid + ',', ',' + @TypeIDs + ',') > 0
			AND NOT EXISTS (SELECT * FROM MB_KType_L k WHERE k.etypeid = @UserID AND k.typeid = s.typeid)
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
		SELECT @UserID, b.typeid FROM btype b
		WHERE CHARINDEX(',' + b.typeid + ',', ',' + @TypeIDs + ',') > 0
			AND NOT EXISTS (SELECT * FROM MB_BType_L k WHERE k.etypeid = @UserID AND k.typeid = b.typeid)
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
			AND (typeid = @FullName OR typeid IN (SELECT typeid FROM stock WHERE fullname = @FullName))
END
ELSE
BEGIN
	IF @FullName = '00000' OR @FullName = N'全部客户'
		UPDATE MB_LoginUser SET MangerBTypeID = '' WHERE ETypeId = @UserID AND MangerBTypeID = '00001'
	ELSE
		DELETE FROM MB_BType_L WHERE etypeid = @UserID
			AND (typeid = @FullName OR typeid IN (SELECT typeid FROM btype WHERE fullname = @FullName))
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
		SELECT s.typeid, s.fullname, s.usercode FROM MB_KType_L k INNER JOIN stock s ON s.typeid = k.typeid
		WHERE k.etypeid = @UserID ORDER BY s.typeid
END
ELSE
BEGIN
	IF EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = @UserID AND MangerBTypeID = '00001')
		SELECT '00000' AS typeid, N'全部客户' AS fullname, '' AS usercode
	ELSE
		SELECT b.typeid, b.fullname, b.usercode FROM MB_BType_L k INNER JOIN btype b ON b.typeid = k.typeid
		WHERE k.etypeid = @UserID ORDER BY b.typeid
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
	SELECT TOP 1 @TypeId = typeid FROM stock WHERE usercode = @UserCode OR typeid = @UserCode ORDER BY typeid
ELSE IF @BaseType = 2
	SELECT TOP 1 @TypeId = typeid FROM employee WHERE usercode = @UserCode OR typeid = @UserCode ORDER BY typeid
ELSE IF @BaseType = 4
	SELECT TOP 1 @TypeId = typeid FROM ptype WHERE usercode = @UserCode OR typeid = @UserCode ORDER BY typeid
ELSE
	SELECT TOP 1 @TypeId = typeid FROM btype WHERE usercode = @UserCode OR typeid = @UserCode ORDER BY typeid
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
		SELECT @ParId = parid FROM stock WHERE typeid = @TypeId
	SELECT t.typeid, t.usercode, t.fullname, t.parid,
		(SELECT COUNT(*) FROM stock c WHERE c.parid = t.typeid) AS SonNum
	FROM stock t WHERE t.parid = @ParId ORDER BY t.typeid
END
ELSE IF UPPER(@BaseType) IN ('PTYPE', 'P')
BEGIN
	IF @PreOrNext = 1
		SELECT @ParId = parid FROM ptype WHERE typeid = @TypeId
	SELECT t.typeid, t.usercode, t.fullname, t.parid,
		(SELECT COUNT(*) FROM ptype c WHERE c.parid = t.typeid) AS SonNum
	FROM ptype t WHERE t.parid = @ParId ORDER BY t.typeid
END
ELSE IF UPPER(@BaseType) IN ('EMPLOYEE', 'ETYPE', 'E')
BEGIN
	IF @PreOrNext = 1
		SELECT @ParId = parid FROM employee WHERE typeid = @TypeId
	SELECT t.typeid, t.usercode, t.fullname, t.parid,
		(SELECT COUNT(*) FROM employee c WHERE c.parid = t.typeid) AS SonNum
	FROM employee t WHERE t.parid = @ParId AND t.deleted = 0 ORDER BY t.typeid
END
ELSE
BEGIN
	IF @PreOrNext = 1
		SELECT @ParId = parid FROM btype WHERE typeid = @TypeId
	SELECT t.typeid, t.usercode, t.fullname, t.parid,
		(SELECT COUNT(*) FROM btype c WHERE c.parid = t.typeid) AS SonNum
	FROM btype t WHERE t.parid = @ParId ORDER BY t.typeid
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
	SELECT t.* FROM btype t
	WHERE NOT EXISTS (SELECT * FROM btype c WHERE c.parid = t.typeid)
		AND (t.fullname = @oldData OR t.usercode LIKE '%' + @oldData + '%' OR t.fullname LIKE '%' + @oldData + '%')
	ORDER BY CASE WHEN t.fullname = @oldData THEN 0 ELSE 1 END, t.usercode
ELSE IF @Kind = 'E' OR @Kind = 'O'
	SELECT t.* FROM employee t
	WHERE t.deleted = 0
		AND (@Kind = 'E' OR EXISTS (SELECT * FROM MB_LoginUser l WHERE l.ETypeId = t.typeid))
		AND (t.fullname = @oldData OR t.usercode LIKE '%' + @oldData + '%' OR t.fullname LIKE '%' + @oldData + '%')
	ORDER BY CASE WHEN t.fullname = @oldData THEN 0 ELSE 1 END, t.usercode
ELSE IF @Kind = 'K'
	SELECT t.* FROM stock t
	WHERE NOT EXISTS (SELECT * FROM stock c WHERE c.parid = t.typeid)
		AND (t.fullname = @oldData OR t.usercode LIKE '%' + @oldData + '%' OR t.fullname LIKE '%' + @oldData + '%')
	ORDER BY CASE WHEN t.fullname = @oldData THEN 0 ELSE 1 END, t.usercode
ELSE IF @Kind = 'P'
	SELECT t.* FROM ptype t
	WHERE NOT EXISTS (SELECT * FROM ptype c WHERE c.parid = t.typeid)
		AND (t.fullname = @oldData OR t.usercode LIKE '%' + @oldData + '%' OR t.fullname LIKE '%' + @oldData + '%')
	ORDER BY CASE WHEN t.fullname = @oldData THEN 0 ELSE 1 END, t.usercode
ELSE
	SELECT t.typeid, t.usercode, t.fullname FROM employee t WHERE 1 = 0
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
	SELECT t.* FROM btype t
	WHERE t.fullname = @oldData OR t.usercode LIKE '%' + @oldData + '%' OR t.fullname LIKE '%' + @oldData + '%'
	ORDER BY CASE WHEN t.fullname = @oldData THEN 0 ELSE 1 END, t.usercode
ELSE IF @Kind = 'E'
	SELECT t.* FROM employee t
	WHERE t.deleted = 0
		AND (t.fullname = @oldData OR t.usercode LIKE '%' + @oldData + '%' OR t.fullname LIKE '%' + @oldData + '%')
	ORDER BY CASE WHEN t.fullname = @oldData THEN 0 ELSE 1 END, t.usercode
ELSE IF @Kind = 'K'
	SELECT t.* FROM stock t
	WHERE t.fullname = @oldData OR t.usercode LIKE '%' + @oldData + '%' OR t.fullname LIKE '%' + @oldData + '%'
	ORDER BY CASE WHEN t.fullname = @oldData THEN 0 ELSE 1 END, t.usercode
ELSE IF @Kind = 'P'
	SELECT t.* FROM ptype t
	WHERE t.fullname = @oldData OR t.usercode LIKE '%' + @oldData + '%' OR t.fullname LIKE '%' + @oldData + '%'
	ORDER BY CASE WHEN t.fullname = @oldData THEN 0 ELSE 1 END, t.usercode
ELSE
	SELECT t.typeid, t.usercode, t.fullname FROM employee t WHERE 1 = 0
GO

-- 单据页的商品查询，@NMODE：0 条码，1 编号包含，2 名称包含；只列没有下级的商品。
-- Qty 为仓库 @SZKTYPEID 的库存，recPrice 为预设售价，COSTMODE 3 为按批次管理；其余参数不用。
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
SELECT t.typeid AS TypeId, t.usercode AS UserCode, t.fullname AS FullName, t.barcode AS EntryCode,
	t.Unit1 AS unit1, t.Unit2 AS unit2, '' AS unit3, t.UnitRate1, CAST(0 AS decimal(18, 4)) AS UnitRate2,
	t.preprice1, t.preprice1 AS recPrice, t.costmode AS COSTMODE,
	ISNULL((SELECT SUM(g.qty) FROM GoodsStocks g WHERE g.ptypeid = t.typeid AND g.ktypeid = @SZKTYPEID), 0) AS Qty
FROM ptype t
WHERE NOT EXISTS (SELECT * FROM ptype c WHERE c.parid = t.typeid)
	AND ((@NMODE = 0 AND t.barcode = @CUSTOM1)
		OR (@NMODE = 1 AND t.usercode LIKE '%' + @CUSTOM1 + '%')
		OR (@NMODE = 2 AND t.fullname LIKE '%' + @CUSTOM1 + '%'))
ORDER BY t.usercode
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

-- 销售单表头（@Type 1 辉煌）：存为草稿（DlyNdx.draft = 1），单据类型取 vchtype 中与 @MBillName 同名者；
-- 新单据号 Vchcode 由 @MBillNumberID 及 @@IDENTITY 返回。
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_InsertBillIndex')
DROP PROCEDURE MB_InsertBillIndex
GO
CREATE PROCEDURE MB_InsertBillIndex
	@Type int,
	@MBillDate varchar(10),
	@MBillCode varchar(200),
	@MBillName varchar(50),
	@MExplain varchar(50) = '',
	@MBtypeId varchar(50),
	@MEtypeId varchar(50),
	@MKtypeId varchar(50),
	@MCheckE varchar(50) = '',
	@MTotalMoney decimal(18, 4) = 0,
	@MTotalQty decimal(18, 4) = 0,
	@MVipCode int = 0,
	@MVIPDisCount decimal(18, 4) = 0,
	@MBillNumberID int = 0 OUTPUT
AS
DECLARE @Vchtype int
SELECT @Vchtype = vchtype FROM vchtype WHERE name = @MBillName AND sonnum = 0
INSERT INTO DlyNdx (number, date, vchtype, btypeid, etypeid, ktypeid, total, summary, draft, inputno, vipcardid)
VALUES (@MBillCode, @MBillDate, ISNULL(@Vchtype, 11), @MBtypeId, @MEtypeId, @MKtypeId, ISNULL(@MTotalMoney, 0),
	ISNULL(@MExplain, ''), 1, ISNULL(@MCheckE, ''), ISNULL(@MVipCode, 0))
SET @MBillNumberID = @@IDENTITY
GO

-- 销售单的一行商品，写入草稿明细 BakDly；@unit 2 为第二单位（数量已换算为基本单位），
-- @batchs 为批次（GoodsStocks.GoodsOrder），0 为不分批次。
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_InsertSaleBill')
DROP PROCEDURE MB_InsertSaleBill
GO
CREATE PROCEDURE MB_InsertSaleBill
	@Type int,
	@Mbtypeid varchar(50),
	@Metypeid varchar(50),
	@Mktypeid varchar(50),
	@MBillName varchar(10),
	@MDate varchar(10),
	@MBillNumberId decimal(18, 0),
	@MPtypeId varchar(50),
	@MQty decimal(18, 4),
	@MSalePrice decimal(18, 4),
	@MTotal decimal(18, 4),
	@MDiscount decimal(18, 4),
	@MDiscountPrice decimal(18, 4),
	@MnCostMode int = 0,
	@Mdiscounttotal decimal(18, 4),
	@MSaleTotal decimal(18, 4),
	@unit int = 1,
	@batchs int = 0,
	@batchnumber varchar(20) = '',
	@MProdate varchar(20) = '',
	@MCostPrice decimal(18, 4) = 0,
	@MCostTotal decimal(18, 4) = 0
AS
INSERT INTO BakDly (Vchcode, date, vchtype, ptypeid, btypeid, etypeid, ktypeid, qty, price, discount, discountprice,
	total, discounttotal, unit, costmode, GoodsOrder, JobNumber, OutFactoryDate, costprice, costtotal)
SELECT n.Vchcode, @MDate, n.vchtype, @MPtypeId, @Mbtypeid, @Metypeid, @Mktypeid, @MQty, @MSalePrice, @MDiscount,
	@MDiscountPrice, @MSaleTotal, @Mdiscounttotal, ISNULL(@unit, 1), ISNULL(@MnCostMode, 0), ISNULL(@batchs, 0),
	ISNULL(@batchnumber, ''), ISNULL(@MProdate, ''), ISNULL(@MCostPrice, 0), ISNULL(@MCostTotal, 0)
FROM DlyNdx n WHERE n.Vchcode = @MBillNumberId
GO

-- 销售订单表头（@Type 1 辉煌）：写入订单 DlyNdxOrder，单据类型取 vchtype 中与 @MBillName 同名者；
-- 新订单号 Vchcode 由 @MBillNumberID 及 @@IDENTITY 返回。
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_InsertOrderIndex')
DROP PROCEDURE MB_InsertOrderIndex
GO
CREATE PROCEDURE MB_InsertOrderIndex
	@Type int,
	@MBtypeId varchar(50),
	@MEtypeId varchar(50),
	@MKtypeId varchar(50),
	@MBillDate varchar(50),
	@MBillCode varchar(50),
	@MBillName varchar(50),
	@MTotalMoney decimal(18, 4) = 0,
	@MTotalQty decimal(18, 4) = 0,
	@MComment varchar(200) = '',
	@MChecke varchar(200) = '',
	@MReachDate varchar(200) = '',
	@MBillNumberID int = 0 OUTPUT
AS
DECLARE @Vchtype int
SELECT @Vchtype = vchtype FROM vchtype WHERE name = @MBillName AND sonnum = 0
INSERT INTO DlyNdxOrder (number, date, vchtype, btypeid, etypeid, ktypeid, total, qty, summary, inputno, reachdate)
VALUES (@MBillCode, @MBillDate, ISNULL(@Vchtype, 151), @MBtypeId, @MEtypeId, @MKtypeId, ISNULL(@MTotalMoney, 0),
	ISNULL(@MTotalQty, 0), ISNULL(@MComment, ''), ISNULL(@MChecke, ''), ISNULL(@MReachDate, ''))
SET @MBillNumberID = @@IDENTITY
GO

-- 销售订单的一行商品，写入订单明细 DlyOrder；@intIsUnitTow 2 为第二单位（数量已换算为基本单位），
-- @batchs 为批次（GoodsStocks.GoodsOrder），0 为不分批次。
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_UpdateOrderBill')
DROP PROCEDURE MB_UpdateOrderBill
GO
CREATE PROCEDURE MB_UpdateOrderBill
	@Type int,
	@intBillNumberID decimal(18, 0),
	@Mbtypeid varchar(50),
	@Metypeid varchar(50),
	@Mktypeid varchar(50),
	@chvPTypeID varchar(50),
	@numQty decimal(18, 4),
	@numPrice decimal(18, 4),
	@numTotal decimal(18, 4),
	@numDiscount decimal(18, 4),
	@numDiscountPrice decimal(18, 4),
	@Mdate varchar(10),
	@discounttotal decimal(18, 4),
	@intIsUnitTow int = 1,
	@batchs int = 0,
	@batchnumber varchar(20) = '',
	@MCostPrice decimal(18, 4) = 0,
	@MCostTotal decimal(18, 4) = 0,
	@MnCostMode int = 0
AS
INSERT INTO DlyOrder (Vchcode, date, ptypeid, btypeid, etypeid, ktypeid, qty, price, discount, discountprice, total,
	discounttotal, unit, costmode, GoodsOrder, JobNumber, costprice, costtotal)
SELECT n.Vchcode, @Mdate, @chvPTypeID, @Mbtypeid, @Metypeid, @Mktypeid, @numQty, @numPrice, @numDiscount, @numDiscountPrice,
	@numTotal, @discounttotal, ISNULL(@intIsUnitTow, 1), ISNULL(@MnCostMode, 0), ISNULL(@batchs, 0), ISNULL(@batchnumber, ''),
	ISNULL(@MCostPrice, 0), ISNULL(@MCostTotal, 0)
FROM DlyNdxOrder n WHERE n.Vchcode = @intBillNumberID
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
