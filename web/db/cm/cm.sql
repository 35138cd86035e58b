-- 手机版在CM账套数据库中另需的对象：库存查询及盘点账面数过程（读取产品自己的表 ptype、goodsstocks、DlyNdx、bakdly）。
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
