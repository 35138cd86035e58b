-- Sample data for the SQL Server stand-in (not main code): rows of the sample account set qfdemo (QF).
-- Run after seed/qf.sql and web/db/v3/v3_41.sql (the add-on objects the QF set uses); re-runnable.
-- Logins: 管理员 / admin (the QF administrator 00000) password 123; 张三 / zhangsan password 111;
-- 李四 / lisi password 222 (one customer, one warehouse); 王五 is an employee who is not an operator yet.
-- The menu: the script's entries 1 to 8 lead to the QF pages, the rest of its bill entries are dropped, and
-- so is new-user registration (Register.aspx), which has no QF account information (QFAccount.GetRegBaseInfo).
IF NOT EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = '00000')
	INSERT INTO MB_LoginUser (ETypeId, PassWord) VALUES ('00000', '123')
UPDATE MB_LoginUser SET PassWord = '111' WHERE ETypeId = '00001' AND PassWord = ''
IF NOT EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = '00002')
BEGIN
	INSERT INTO MB_LoginUser (ETypeId, PassWord, MangerBTypeID, MangerKTypeID) VALUES ('00002', '222', '', '')
	INSERT INTO MB_BType_L (etypeid, typeid) VALUES ('00002', '0000100001')
	INSERT INTO MB_KType_L (etypeid, typeid) VALUES ('00002', '00002')
END
UPDATE MB_WebMenu SET WebName = N'销售单', WebUrl = 'Bill/SaleBillByQf.aspx?billtype=XK' WHERE WebID = 1
UPDATE MB_WebMenu SET WebName = N'采购退货单', WebUrl = 'Back/BackCGoods.aspx?billtype=cgth' WHERE WebID = 2
UPDATE MB_WebMenu SET WebName = N'库存盘点', WebUrl = 'Stock/StockCheckByQf.aspx?billtype=pd' WHERE WebID = 3
UPDATE MB_WebMenu SET WebName = N'库存状况', WebUrl = 'Stock/StockStateByQf.aspx' WHERE WebID = 4
UPDATE MB_WebMenu SET WebName = N'应收款', WebUrl = 'Account/FArapCxListByQf.aspx?type=ys' WHERE WebID = 5
UPDATE MB_WebMenu SET WebName = N'应付款', WebUrl = 'Account/FArapCxListByQf.aspx?type=yf' WHERE WebID = 6
UPDATE MB_WebMenu SET WebName = N'单据设置', WebUrl = 'Config/BillConfig.aspx' WHERE WebID = 7
UPDATE MB_WebMenu SET WebName = N'操作员设置', WebUrl = 'Config/OperatorConfigByQf.aspx' WHERE WebID = 8
DELETE FROM MB_WebMenu WHERE WebID BETWEEN 9 AND 19 OR WebID = 21
DELETE FROM MB_UserMenuRelation WHERE WebID NOT IN (SELECT WebID FROM MB_WebMenu)
IF NOT EXISTS (SELECT * FROM MB_UserMenuRelation WHERE ETypeId = '00000')
	INSERT INTO MB_UserMenuRelation (ETypeId, WebID) SELECT '00000', WebID FROM MB_WebMenu ORDER BY WebID
IF NOT EXISTS (SELECT * FROM MB_UserMenuRelation WHERE ETypeId = '00002')
	INSERT INTO MB_UserMenuRelation (ETypeId, WebID) SELECT '00002', WebID FROM MB_WebMenu WHERE WebID IN (1, 2, 4) ORDER BY WebID
IF NOT EXISTS (SELECT * FROM Mb_SysConfig)
	INSERT INTO Mb_SysConfig (DefStockID, DefEtypeID, isUnit, isPriceTrack, DefXsQty, DefRkQty, isSalediscount, DefStock, DefEtype)
	VALUES ('00001', '00001', 0, 0, '1', '1', 0, N'总仓', N'张三')
GO
-- List columns of the bill pages (lines), the stock count and the stock status page, every one shown to
-- every operator.
IF NOT EXISTS (SELECT * FROM MB_Fields)
BEGIN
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
END
IF NOT EXISTS (SELECT * FROM MB_UserFieldRelation)
	INSERT INTO MB_UserFieldRelation (EtypeID, FieldID, WebID)
	SELECT l.ETypeId, f.FieldID, f.WebID FROM MB_LoginUser l, MB_Fields f ORDER BY l.ETypeId, f.FieldID
GO
