-- Sample data for the SQL Server stand-in (not main code): rows of the sample account set v3_60demo
-- (V3 6.0). Run after seed/v3.sql and web/db/v3/V3_60.sql; then seed/v3demo.sql; re-runnable.
IF NOT EXISTS (SELECT * FROM sysdata WHERE subno = 30)
	INSERT INTO sysdata (subno, subname, subvalue) VALUES (30, 'version', '6.0.0')
-- Costs by purchase batch (costing 3): the stock count picks a batch for each product.
UPDATE sysdata SET subvalue = '3' WHERE subname = 'costing'
IF NOT EXISTS (SELECT * FROM V3ZTInfo)
	INSERT INTO V3ZTInfo (ZTName) VALUES (N'V3 6.0 示例账套')
GO
