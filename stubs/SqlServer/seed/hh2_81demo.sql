-- Sample data for the SQL Server stand-in (not main code): rows of the sample account set hh2_81demo
-- (HH II 8.1). Run after seed/hh8.sql and web/db/hh/hhⅡ_81.sql; re-runnable.
-- Logins: 管理员 / admin (administrator 00000) password 123; 张三 / zhangsan password 111;
-- 李四 / lisi password 222 (one customer, one warehouse); 王五 is an employee who is not an operator yet.
IF NOT EXISTS (SELECT * FROM sysdata WHERE subno = 18)
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (18, 'version', 'GRASP2HH81')
GO
UPDATE MB_LoginUser SET PassWord = '123' WHERE ETypeId = '00000' AND PassWord = ''
IF NOT EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = '00001')
	INSERT INTO MB_LoginUser (ETypeId, PassWord) VALUES ('00001', '111')
IF NOT EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = '00002')
BEGIN
	INSERT INTO MB_LoginUser (ETypeId, PassWord, MangerBTypeID, MangerKTypeID) VALUES ('00002', '222', '', '')
	INSERT INTO MB_BType_L (etypeid, typeid) VALUES ('00002', '0000100001')
	INSERT INTO MB_KType_L (etypeid, typeid) VALUES ('00002', '00002')
END
IF NOT EXISTS (SELECT * FROM MB_UserMenuRelation WHERE ETypeId = '00001')
	INSERT INTO MB_UserMenuRelation (ETypeId, WebID) SELECT '00001', WebID FROM MB_WebMenu WHERE WebID IN (1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 14, 15, 16, 17) ORDER BY WebID
IF NOT EXISTS (SELECT * FROM MB_UserMenuRelation WHERE ETypeId = '00002')
	INSERT INTO MB_UserMenuRelation (ETypeId, WebID) SELECT '00002', WebID FROM MB_WebMenu WHERE WebID IN (1, 2, 5) ORDER BY WebID
-- Bills of this set take quantities in several units, the customer's own prices and discounts.
IF NOT EXISTS (SELECT * FROM Mb_SysConfig)
	INSERT INTO Mb_SysConfig (DefStockID, DefEtypeID, isUnit, isPriceTrack, DefXsQty, DefRkQty, isSalediscount, DefStock, DefEtype)
	VALUES ('00001', '00001', 1, 1, '1', '1', 1, N'总仓', N'张三')
GO
-- Every list column (the account script's MB_Fields rows, which it grants the administrator) is shown to the
-- sample operators too.
IF NOT EXISTS (SELECT * FROM MB_UserFieldRelation WHERE EtypeID <> '00000')
	INSERT INTO MB_UserFieldRelation (EtypeID, FieldID, WebID)
	SELECT l.ETypeId, f.FieldID, f.WebID FROM MB_LoginUser l, MB_Fields f WHERE l.ETypeId <> '00000' ORDER BY l.ETypeId, f.FieldID
GO
