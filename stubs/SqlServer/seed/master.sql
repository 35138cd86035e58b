-- Sample data for the SQL Server stand-in (not main code): master's rows for the sample account sets.
-- Run after web/db/master.sql; re-runnable. graspcwzt is the HH products' own account list that the
-- configuration tool (015) reads.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'graspcwzt')
CREATE TABLE graspcwzt (dbname varchar(100) NOT NULL, fullname nvarchar(100) NOT NULL)
GO
IF NOT EXISTS (SELECT * FROM graspcwzt)
BEGIN
	INSERT INTO graspcwzt (dbname, fullname) VALUES ('hh2005demo', N'HH2005 示例账套')
	INSERT INTO graspcwzt (dbname, fullname) VALUES ('hh366_81demo', N'HH 366 8.1 示例账套')
	INSERT INTO graspcwzt (dbname, fullname) VALUES ('hh2_81demo', N'HH II 8.1 示例账套')
END
IF NOT EXISTS (SELECT * FROM MB_GraspcwZt WHERE dbname = 'v3_41demo')
	INSERT INTO MB_GraspcwZt (dbname, fullname, zttype) VALUES ('v3_41demo', N'V3 4.1 示例账套', 'v3_41')
IF NOT EXISTS (SELECT * FROM MB_GraspcwZt WHERE dbname = 'v3_60demo')
	INSERT INTO MB_GraspcwZt (dbname, fullname, zttype) VALUES ('v3_60demo', N'V3 6.0 示例账套', 'v3_60')
IF NOT EXISTS (SELECT * FROM MB_GraspcwZt WHERE dbname = 'hh2005demo')
	INSERT INTO MB_GraspcwZt (dbname, fullname, zttype) VALUES ('hh2005demo', N'HH2005 示例账套', 'hh2005')
IF NOT EXISTS (SELECT * FROM MB_GraspcwZt WHERE dbname = 'hh366_81demo')
	INSERT INTO MB_GraspcwZt (dbname, fullname, zttype) VALUES ('hh366_81demo', N'HH 366 8.1 示例账套', 'hh366_81')
IF NOT EXISTS (SELECT * FROM MB_GraspcwZt WHERE dbname = 'hh2_81demo')
	INSERT INTO MB_GraspcwZt (dbname, fullname, zttype) VALUES ('hh2_81demo', N'HH II 8.1 示例账套', N'hhⅡ_81')
IF NOT EXISTS (SELECT * FROM MB_GraspcwZt WHERE dbname = 'cmdemo')
	INSERT INTO MB_GraspcwZt (dbname, fullname, zttype) VALUES ('cmdemo', N'CM 示例账套', 'cm_v9.5')
IF NOT EXISTS (SELECT * FROM MB_GraspcwZt WHERE dbname = 'qfdemo')
	INSERT INTO MB_GraspcwZt (dbname, fullname, zttype) VALUES ('qfdemo', N'QF 示例账套', 'qfbj')
GO
