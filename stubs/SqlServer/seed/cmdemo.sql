-- Sample data for the SQL Server stand-in (not main code): the rows of the CM sample account set cmdemo
-- for the project's own tables (web/db/v3/v3_41.sql and web/db/cm/cm.sql ran before). Re-runnable.
-- Logins: 管理员 / admin (administrator 00001) password 123; 张三 / zhangsan password 111; 李四 / lisi
-- password 222; 王五 is an employee who is not an operator yet.
-- The menu and the list columns of the CM pages come from web/db/cm/cm.sql (run before this file).
UPDATE MB_LoginUser SET PassWord = '123' WHERE ETypeId = '00001' AND PassWord = ''
IF NOT EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = '00002')
	INSERT INTO MB_LoginUser (ETypeId, PassWord) VALUES ('00002', '111')
IF NOT EXISTS (SELECT * FROM MB_LoginUser WHERE ETypeId = '00003')
	INSERT INTO MB_LoginUser (ETypeId, PassWord) VALUES ('00003', '222')
IF NOT EXISTS (SELECT * FROM MB_UserMenuRelation WHERE ETypeId = '00002')
	INSERT INTO MB_UserMenuRelation (ETypeId, WebID) SELECT '00002', WebID FROM MB_WebMenu WHERE WebID IN (1, 2, 4, 5, 6, 7) ORDER BY WebID
IF NOT EXISTS (SELECT * FROM MB_UserMenuRelation WHERE ETypeId = '00003')
	INSERT INTO MB_UserMenuRelation (ETypeId, WebID) SELECT '00003', WebID FROM MB_WebMenu WHERE WebID IN (1, 5) ORDER BY WebID
GO
-- Every list column (web/db/cm/cm.sql's MB_Fields rows, which it grants the administrator) is shown to the
-- sample operators too.
IF NOT EXISTS (SELECT * FROM MB_UserFieldRelation WHERE EtypeID <> '00001')
	INSERT INTO MB_UserFieldRelation (EtypeID, FieldID, WebID)
	SELECT l.ETypeId, f.FieldID, f.WebID FROM MB_LoginUser l, MB_Fields f WHERE l.ETypeId <> '00001' ORDER BY l.ETypeId, f.FieldID
GO
