-- 手机版在CM账套数据库中另需的对象：库存查询及盘点账面数过程（读取产品自己的表 ptype、goodsstocks、DlyNdx、bakdly），
-- CM的菜单及各页面列表的列。
-- 登录、菜单、单据编号等共用对象取自 v3/v3_41.sql，先执行该脚本再执行本脚本；可重复执行，存储过程重建。

-- 仓库 @ktypeid 中有数量的商品的库存数量与金额；@szParID '00000' 为全部类别，否则为该类下的商品；
-- @szDbname、@OperatorId、@Custom1、@cMode 接收而不用
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Mb_p_jxc_GoodsStocLay')
DROP PROCEDURE Mb_p_jxc_GoodsStocLay
GO
CREATE PROCEDURE Mb_p_jxc_GoodsStocLay
	@szDbname varchar(50), @szParID varchar(50), @OperatorId varchar(50), @Custom1 int, @cMode varchar(10),
	@ktypeid varchar(50)
AS
SELECT p.typeid, p.usercode, p.fullname, p.Namepy AS namepy, p.barcode, p.unit1,
	CAST(g.qty AS decimal(18, 4)) AS qty, CAST(g.total AS decimal(18, 4)) AS total
FROM goodsstocks g INNER JOIN ptype p ON p.typeid = g.ptypeid
WHERE g.ktypeid = @ktypeid AND g.qty <> 0 AND (@szParID = '00000' OR p.typeid LIKE @szParID + '_%')
ORDER BY p.usercode
GO

-- 仓库 @szKtypeId 各商品截至 @szEndDate 的账面数量与平均成本：当前库存减去其后日期的已过账单据明细；
-- @szPtypeId '00000' 为全部类别；@cMode 接收而不用
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'mb_p_jxc_CheckGoodsQtyNdxAvg')
DROP PROCEDURE mb_p_jxc_CheckGoodsQtyNdxAvg
GO
CREATE PROCEDURE mb_p_jxc_CheckGoodsQtyNdxAvg
	@szPtypeId varchar(50), @szKtypeId varchar(50), @szEndDate datetime, @cMode varchar(10)
AS
SELECT p.typeid AS TypeId, p.usercode AS UserCode, p.fullname AS FullName, p.Namepy AS namepy, p.barcode AS BarCode,
	p.unit1 AS Unit1,
	CAST(ISNULL((SELECT SUM(g.qty) FROM goodsstocks g WHERE g.ptypeid = p.typeid AND g.ktypeid = @szKtypeId), 0)
		- ISNULL((SELECT SUM(CASE WHEN d.vchtype IN (34, 14) THEN b.qty WHEN d.vchtype IN (11, 9) THEN -b.qty ELSE 0 END)
			FROM bakdly b INNER JOIN DlyNdx d ON d.Vchcode = b.vchcode
			WHERE b.ptypeid = p.typeid AND d.ktypeid = @szKtypeId AND d.draft = 0 AND d.Date > @szEndDate), 0)
		AS decimal(18, 4)) AS qty,
	CAST(ISNULL((SELECT SUM(g.total) / SUM(g.qty) FROM goodsstocks g
		WHERE g.ptypeid = p.typeid AND g.ktypeid = @szKtypeId AND g.qty <> 0), 0) AS decimal(18, 4)) AS price
FROM ptype p
WHERE p.sonnum = 0 AND (@szPtypeId = '00000' OR p.typeid LIKE @szPtypeId + '_%')
ORDER BY p.usercode
GO

-- CM 账套的菜单：v3_41.sql 写入的菜单项改为 CM 的页面；CM 没有进货、经营利润、现金银行及单据审核页面，
-- 也没有新用户注册所需的账户资料，这几项删去
UPDATE MB_WebMenu SET WebUrl = 'Bill/SaleBillByCM.aspx?billtype=XK' WHERE WebID = 1
UPDATE MB_WebMenu SET WebUrl = 'Sale/SaleOrderByCM.aspx?billtype=XD' WHERE WebID = 2
UPDATE MB_WebMenu SET WebUrl = 'Stock/StockCheckByCM.aspx?billtype=pd' WHERE WebID = 4
UPDATE MB_WebMenu SET WebUrl = 'Stock/StockStateByCM.aspx' WHERE WebID = 5
UPDATE MB_WebMenu SET WebUrl = 'Account/FArapCxListByCM.aspx?type=ys' WHERE WebID = 6
UPDATE MB_WebMenu SET WebUrl = 'Account/FArapCxListByCM.aspx?type=yf' WHERE WebID = 7
DELETE FROM MB_UserMenuRelation WHERE WebID IN (3, 8, 9, 10, 21)
DELETE FROM MB_WebMenu WHERE WebID IN (3, 8, 9, 10, 21)
GO
-- 各菜单页面列表可显示的列（单据表体、库存盘点、库存状况）：换下 v3_41.sql 为 V3 页面写入的列，只做一次
-- （CM 的列含库存状况 5）；管理员（00001）看到全部列，如同全部菜单
IF NOT EXISTS (SELECT * FROM MB_Fields WHERE WebID = 5)
BEGIN
	DELETE FROM MB_UserFieldRelation
	DELETE FROM MB_Fields
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'序号', 'No' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'商品', 'FullName' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'单位', 'unit' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'单价', 'recPrice' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'数量', 'Qty' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'折扣', 'Discount' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'金额', 'Total' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'序号', 'No' FROM MB_WebMenu m WHERE m.WebID = 4
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'编号', 'UserCode' FROM MB_WebMenu m WHERE m.WebID = 4
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'商品', 'FullName' FROM MB_WebMenu m WHERE m.WebID = 4
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'单位', 'Unit1' FROM MB_WebMenu m WHERE m.WebID = 4
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'账面数量', 'QTY' FROM MB_WebMenu m WHERE m.WebID = 4
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'盘点数量', 'PDQty' FROM MB_WebMenu m WHERE m.WebID = 4
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'盈亏数量', 'YKQty' FROM MB_WebMenu m WHERE m.WebID = 4
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'序号', 'No' FROM MB_WebMenu m WHERE m.WebID = 5
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'编号', 'usercode' FROM MB_WebMenu m WHERE m.WebID = 5
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'商品', 'fullname' FROM MB_WebMenu m WHERE m.WebID = 5
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'数量', 'qty' FROM MB_WebMenu m WHERE m.WebID = 5
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'单价', 'price' FROM MB_WebMenu m WHERE m.WebID = 5
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'金额', 'total' FROM MB_WebMenu m WHERE m.WebID = 5
	INSERT INTO MB_UserFieldRelation (EtypeID, FieldID, WebID) SELECT '00001', FieldID, WebID FROM MB_Fields ORDER BY FieldID
END
GO
