-- Sample data for the SQL Server stand-in (not main code): rows of the sample account set qfdemo (QF).
-- Run after seed/qf.sql, web/db/v3/v3_41.sql and web/db/qf/qf.sql (the add-on objects the QF set uses); re-runnable.
-- Logins: 管理员 / admin (the QF administrator 00000) password 123; 张三 / zhangsan password 111;
-- 李四 / lisi password 222 (one customer, one warehouse); 王五 is an employee who is not an operator yet.
-- The menu, the administrator's login and the list columns come from web/db/qf/qf.sql (run before this file).
UPDATE MB_LoginUser SET PassWord = '123' WHERE ETypeId = '00000' AND PassWord = ''
UPDATE MB_LoginUser SET PassWord = '111' WHERE ETypeId = '00001' AND PassWord = ''
IF NOT EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = '00002')
BEGIN
	INSERT INTO MB_LoginUser (ETypeId, PassWord, MangerBTypeID, MangerKTypeID) VALUES ('00002', '222', '', '')
	INSERT INTO MB_BType_L (etypeid, typeid) VALUES ('00002', '0000100001')
	INSERT INTO MB_KType_L (etypeid, typeid) VALUES ('00002', '00002')
END
IF NOT EXISTS (SELECT * FROM MB_UserMenuRelation WHERE ETypeId = '00002')
	INSERT INTO MB_UserMenuRelation (ETypeId, WebID) SELECT '00002', WebID FROM MB_WebMenu WHERE WebID IN (1, 2, 4) ORDER BY WebID
IF NOT EXISTS (SELECT * FROM Mb_SysConfig)
	INSERT INTO Mb_SysConfig (DefStockID, DefEtypeID, isUnit, isPriceTrack, DefXsQty, DefRkQty, isSalediscount, DefStock, DefEtype)
	VALUES ('00001', '00001', 0, 0, '1', '1', 0, N'总仓', N'张三')
GO
-- Every list column (web/db/qf/qf.sql's MB_Fields rows, which it grants the administrator) is shown to the
-- sample operators too.
IF NOT EXISTS (SELECT * FROM MB_UserFieldRelation WHERE EtypeID <> '00000')
	INSERT INTO MB_UserFieldRelation (EtypeID, FieldID, WebID)
	SELECT l.ETypeId, f.FieldID, f.WebID FROM MB_LoginUser l, MB_Fields f WHERE l.ETypeId <> '00000' ORDER BY l.ETypeId, f.FieldID
GO
