-- 手机版在QF账套数据库中另需的对象：往来余额及库存查询过程（读取产品自己的表 btype、BillIndex、ptype、GoodsStocks）。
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
