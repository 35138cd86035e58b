-- Sample data for the SQL Server stand-in (not main code): the rows of the CM sample account set cmdemo
-- for the project's own tables (web/db/v3/v3_41.sql ran before). Re-runnable.
-- Logins: 管理员 / admin (administrator 00001) password 123; 张三 / zhangsan password 111; 李四 / lisi
-- password 222; 王五 is an employee who is not an operator yet.
-- The menu is that of the CM pages: sale bill, sale order, stock count, stock status, receivables,
-- payables, bill and operator settings, registration and about (no purchase, profit, cash or audit page).
UPDATE MB_LoginUser SET PassWord = '123' WHERE ETypeId = '00001' AND PassWord = ''
IF NOT EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = '00002')
	INSERT INTO MB_LoginUser (ETypeId, PassWord) VALUES ('00002', '111')
IF NOT EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = '00003')
	INSERT INTO MB_LoginUser (ETypeId, PassWord) VALUES ('00003', '222')
UPDATE MB_WebMenu SET WebUrl = 'Bill/SaleBillByCM.aspx?billtype=XK' WHERE WebID = 1
UPDATE MB_WebMenu SET WebUrl = 'Sale/SaleOrderByCM.aspx?billtype=XD' WHERE WebID = 2
UPDATE MB_WebMenu SET WebUrl = 'Stock/StockCheckByCM.aspx?billtype=pd' WHERE WebID = 4
UPDATE MB_WebMenu SET WebUrl = 'Stock/StockStateByCM.aspx' WHERE WebID = 5
UPDATE MB_WebMenu SET WebUrl = 'Account/FArapCxListByCM.aspx?type=ys' WHERE WebID = 6
UPDATE MB_WebMenu SET WebUrl = 'Account/FArapCxListByCM.aspx?type=yf' WHERE WebID = 7
DELETE FROM MB_UserMenuRelation WHERE WebID IN (3, 8, 9, 10, 21)
DELETE FROM MB_WebMenu WHERE WebID IN (3, 8, 9, 10, 21)
IF NOT EXISTS (SELECT * FROM MB_UserMenuRelation WHERE ETypeId = '00002')
	INSERT INTO MB_UserMenuRelation (ETypeId, WebID) SELECT '00002', WebID FROM MB_WebMenu WHERE WebID IN (1, 2, 4, 5, 6, 7) ORDER BY WebID
IF NOT EXISTS (SELECT * FROM MB_UserMenuRelation WHERE ETypeId = '00003')
	INSERT INTO MB_UserMenuRelation (ETypeId, WebID) SELECT '00003', WebID FROM MB_WebMenu WHERE WebID IN (1, 5) ORDER BY WebID
GO
-- List columns of the bill pages (lines), the stock count page and the stock status page, every one shown
-- to every operator.
IF NOT EXISTS (SELECT * FROM MB_Fields)
BEGIN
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
END
IF NOT EXISTS (SELECT * FROM MB_UserFieldRelation)
	INSERT INTO MB_UserFieldRelation (EtypeID, FieldID, WebID)
	SELECT l.ETypeId, f.FieldID, f.WebID FROM MB_LoginUser l, MB_Fields f ORDER BY l.ETypeId, f.FieldID
GO
