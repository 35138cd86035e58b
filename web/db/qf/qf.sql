-- 手机版在QF账套数据库中另需的对象：往来余额及库存查询过程（读取产品自己的表 btype、BillIndex、ptype、GoodsStocks），
-- QF的菜单、管理员及各页面列表的列。
-- 登录、菜单、单据编号等共用对象取自 v3/v3_41.sql，先执行该脚本再执行本脚本；可重复执行，存储过程重建。

-- @Parid 下的往来单位（给了 @typeid 只取该单位）及其余额：artotal 应收（期初加销售，减销售退货与收款），
-- aptotal 应付（期初加进货，减进货退货与付款），只计已过账单据；其余参数接收而不用
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_Gp_qrWl')
DROP PROCEDURE MB_Gp_qrWl
GO
CREATE PROCEDURE MB_Gp_qrWl
	@Parid varchar(50) = '00000',
	@szPeriod char(10) = '',
	@szFlag char(10) = '',
	@szLoginUserId varchar(50) = '',
	@typeid varchar(50) = ''
AS
SELECT b.typeid, b.parid AS Parid, b.usercode AS UserCode, b.fullname AS FullName,
	CAST(b.artotal00 + ISNULL((SELECT SUM(CASE WHEN i.BillType = 11 THEN i.TotalMoney ELSE -i.TotalMoney END) FROM BillIndex i
		WHERE i.btypeid = b.typeid AND i.Draft = 0 AND i.BillType IN (11, 45, 4)), 0) AS decimal(18, 4)) AS artotal,
	CAST(b.aptotal00 + ISNULL((SELECT SUM(CASE WHEN i.BillType = 34 THEN i.TotalMoney ELSE -i.TotalMoney END) FROM BillIndex i
		WHERE i.btypeid = b.typeid AND i.Draft = 0 AND i.BillType IN (34, 6, 66)), 0) AS decimal(18, 4)) AS aptotal
FROM btype b
WHERE b.parid = @Parid AND b.sonnum = 0 AND (ISNULL(@typeid, '') = '' OR b.typeid = @typeid)
ORDER BY b.usercode
GO

-- 名称、拼音码或编号像 @fullname 的商品在仓库 @szKtypeId（'' 或 '00000' 为全部仓库）的库存：
-- typeid、usercode、fullname、barcode、单位及 qty（各批次之和）；其余参数接收而不用
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'Mb_Gp_qrStockAll')
DROP PROCEDURE Mb_Gp_qrStockAll
GO
CREATE PROCEDURE Mb_Gp_qrStockAll
	@fullname varchar(100) = '%%',
	@szKtypeId varchar(50) = '',
	@szPeriod varchar(10) = '',
	@szFlag varchar(10) = '',
	@userid varchar(50) = '',
	@szBtypeId varchar(50) = '',
	@szPtypeSource varchar(10) = ''
AS
SELECT p.typeid, p.usercode, p.fullname, p.BarCode AS barcode, p.Unit1 AS unit1, p.Unit2 AS unit2, p.UnitRate1 AS unitrate1,
	CAST(SUM(g.qty) AS decimal(18, 4)) AS qty
FROM ptype p INNER JOIN GoodsStocks g ON g.ptypeid = p.typeid
WHERE (ISNULL(@szKtypeId, '') IN ('', '00000') OR g.ktypeid = @szKtypeId)
	AND (p.fullname LIKE @fullname OR p.PinYinCode LIKE @fullname OR p.usercode LIKE @fullname)
GROUP BY p.typeid, p.usercode, p.fullname, p.BarCode, p.Unit1, p.Unit2, p.UnitRate1
ORDER BY p.usercode
GO

-- QF账套的菜单：v3_41.sql 写入的菜单项 1 至 8 改为QF的页面（操作员设置用各产品共用的 OperatorConfig.aspx），
-- 其余单据项删去；新用户注册（Register.aspx）也删去，QF没有其账户资料（QFAccount.GetRegBaseInfo）
UPDATE MB_WebMenu SET WebName = N'销售单', WebUrl = 'Bill/SaleBillByQf.aspx?billtype=XK' WHERE WebID = 1
UPDATE MB_WebMenu SET WebName = N'采购退货单', WebUrl = 'Back/BackCGoods.aspx?billtype=cgth' WHERE WebID = 2
UPDATE MB_WebMenu SET WebName = N'库存盘点', WebUrl = 'Stock/StockCheckByQf.aspx?billtype=pd' WHERE WebID = 3
UPDATE MB_WebMenu SET WebName = N'库存状况', WebUrl = 'Stock/StockStateByQf.aspx' WHERE WebID = 4
UPDATE MB_WebMenu SET WebName = N'应收款', WebUrl = 'Account/FArapCxListByQf.aspx?type=ys' WHERE WebID = 5
UPDATE MB_WebMenu SET WebName = N'应付款', WebUrl = 'Account/FArapCxListByQf.aspx?type=yf' WHERE WebID = 6
UPDATE MB_WebMenu SET WebName = N'单据设置', WebUrl = 'Config/BillConfig.aspx' WHERE WebID = 7
UPDATE MB_WebMenu SET WebName = N'操作员设置', WebUrl = 'Config/OperatorConfig.aspx' WHERE WebID = 8
DELETE FROM MB_WebMenu WHERE WebID BETWEEN 9 AND 19 OR WebID = 21
DELETE FROM MB_UserMenuRelation WHERE WebID NOT IN (SELECT WebID FROM MB_WebMenu)
GO
-- 安装后QF的管理员（00000）即可登录（密码为空），可见全部菜单
IF NOT EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = '00000')
	INSERT INTO MB_LoginUser (ETypeId) SELECT typeid FROM employee WHERE typeid = '00000'
IF NOT EXISTS (SELECT * FROM MB_UserMenuRelation WHERE ETypeId = '00000')
	INSERT INTO MB_UserMenuRelation (ETypeId, WebID) SELECT '00000', WebID FROM MB_WebMenu ORDER BY WebID
GO
-- 各菜单页面列表可显示的列（单据表体、库存盘点、库存状况）：换下 v3_41.sql 为 V3 页面写入的列，只做一次
-- （QF的列有批号 jobNumber）；管理员看到全部列，如同全部菜单
IF NOT EXISTS (SELECT * FROM MB_Fields WHERE FieldData = 'jobNumber')
BEGIN
	DELETE FROM MB_UserFieldRelation
	DELETE FROM MB_Fields
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'序号', 'No' FROM MB_WebMenu m WHERE m.WebID IN (1, 2, 3, 4)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'编号', 'UserCode' FROM MB_WebMenu m WHERE m.WebID IN (3, 4)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'商品', 'FullName' FROM MB_WebMenu m WHERE m.WebID IN (1, 2, 3, 4)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'单位', 'unit' FROM MB_WebMenu m WHERE m.WebID IN (1, 2, 3)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'单价', 'recPrice' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'数量', 'Qty' FROM MB_WebMenu m WHERE m.WebID IN (1, 2, 3, 4)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'折扣', 'Discount' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'金额', 'Total' FROM MB_WebMenu m WHERE m.WebID IN (1, 2)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'批号', 'jobNumber' FROM MB_WebMenu m WHERE m.WebID IN (1, 2, 3)
	INSERT INTO MB_Fields (WebID, FieldName, FieldData) SELECT m.WebID, N'库存', 'Comment' FROM MB_WebMenu m WHERE m.WebID = 4
	INSERT INTO MB_UserFieldRelation (EtypeID, FieldID, WebID) SELECT '00000', FieldID, WebID FROM MB_Fields ORDER BY FieldID
END
GO
