-- Sample data for the SQL Server stand-in (not main code): rows of the sample account set v3_41demo
-- (V3 4.1). Run after seed/v3.sql and web/db/v3/v3_41.sql; then seed/v3demo.sql; re-runnable.
IF NOT EXISTS (SELECT * FROM sysdata WHERE subno = 30)
	INSERT INTO sysdata (subno, subname, subvalue) VALUES (30, 'version', '4.1.0')
IF NOT EXISTS (SELECT * FROM V3ZTInfo)
	INSERT INTO V3ZTInfo (ZTName) VALUES (N'V3 4.1 示例账套')
GO
