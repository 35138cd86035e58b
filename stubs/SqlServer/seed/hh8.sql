-- Sample data for the SQL Server stand-in (not main code): the HH 8.1 products' own tables (hh366_81 and
-- hhⅡ_81: prefixed column names) that the mobile site's login, menu, operator, rights, bill-number and
-- trial code reads, with a few rows. Run into each sample HH 8.1 account database before
-- web/db/hh/<version>.sql; re-runnable.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'sysdata')
CREATE TABLE sysdata (subno int NOT NULL, SubName varchar(50) NOT NULL, SubValue nvarchar(100) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'employee')
CREATE TABLE employee (etypeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, eusercode varchar(50) NOT NULL,
	efullname nvarchar(50) NOT NULL, deleted int NOT NULL DEFAULT 0, isstop int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'stock')
CREATE TABLE stock (ktypeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, kusercode varchar(50) NOT NULL,
	kfullname nvarchar(50) NOT NULL, kNamepy varchar(50) NOT NULL DEFAULT '', sonnum int NOT NULL DEFAULT 0,
	soncount int NOT NULL DEFAULT 0, deleted int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'btype')
CREATE TABLE btype (btypeid varchar(50) NOT NULL PRIMARY KEY, ParId varchar(50) NOT NULL, busercode varchar(50) NOT NULL,
	bfullname nvarchar(50) NOT NULL, TelAndAddress nvarchar(100) NOT NULL DEFAULT '', Area nvarchar(50) NOT NULL DEFAULT '',
	sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptype')
CREATE TABLE ptype (ptypeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, pusercode varchar(50) NOT NULL,
	pfullname nvarchar(50) NOT NULL, pnamepy varchar(50) NOT NULL DEFAULT '', BarCode varchar(50) NOT NULL DEFAULT '',
	Unit1 nvarchar(10) NOT NULL DEFAULT '', Unit2 nvarchar(10) NOT NULL DEFAULT '', UnitRate1 decimal(18, 4) NOT NULL DEFAULT 0,
	preprice1 decimal(18, 4) NOT NULL DEFAULT 0, preprice4 decimal(18, 4) NOT NULL DEFAULT 0,
	sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'BakDly')
CREATE TABLE BakDly (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, date datetime NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'DlyNdx')
CREATE TABLE DlyNdx (Vchcode int IDENTITY(1, 1) NOT NULL PRIMARY KEY, Number varchar(50) NOT NULL, date datetime NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'DlyNdxOrder')
CREATE TABLE DlyNdxOrder (Vchcode int IDENTITY(1, 1) NOT NULL PRIMARY KEY, Number varchar(50) NOT NULL, date datetime NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'VIPCardTypes')
CREATE TABLE VIPCardTypes (CardTypeID int NOT NULL PRIMARY KEY, cardkind nvarchar(50) NOT NULL, discount decimal(18, 4) NOT NULL,
	lsSave int NOT NULL DEFAULT 0, LimitCount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'VIPCards')
CREATE TABLE VIPCards (cardid int NOT NULL PRIMARY KEY, cardno varchar(50) NOT NULL, btypeid varchar(50) NOT NULL,
	CardTypeID int NOT NULL, ValidDate datetime NOT NULL, SavePass varchar(20) NOT NULL DEFAULT '', usedcount int NOT NULL DEFAULT 0,
	cardstate int NOT NULL DEFAULT 1)
GO

IF NOT EXISTS (SELECT * FROM sysdata WHERE SubName = 'DOG_DOGNO')
BEGIN
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (1, 'DOG_DOGNO', 'HH-000002')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (2, 'DOG_AREA', N'示例地区')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (3, 'companyfullname', N'示例商贸有限公司')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (4, 'address', N'示例路1号')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (5, 'tel', '010-00000000')
END
IF NOT EXISTS (SELECT * FROM employee)
BEGIN
	INSERT INTO employee (etypeid, parid, eusercode, efullname) VALUES ('00000', '00000', 'admin', N'管理员')
	INSERT INTO employee (etypeid, parid, eusercode, efullname) VALUES ('00001', '00000', 'zhangsan', N'张三')
	INSERT INTO employee (etypeid, parid, eusercode, efullname) VALUES ('00002', '00000', 'lisi', N'李四')
	INSERT INTO employee (etypeid, parid, eusercode, efullname) VALUES ('00003', '00000', 'wangwu', N'王五')
	INSERT INTO employee (etypeid, parid, eusercode, efullname, isstop) VALUES ('00004', '00000', 'zhaoliu', N'赵六', 1)
END
IF NOT EXISTS (SELECT * FROM stock)
BEGIN
	INSERT INTO stock (ktypeid, parid, kusercode, kfullname, kNamepy) VALUES ('00001', '00000', 'K01', N'总仓', 'ZC')
	INSERT INTO stock (ktypeid, parid, kusercode, kfullname, kNamepy) VALUES ('00002', '00000', 'K02', N'门店仓', 'MDC')
END
IF NOT EXISTS (SELECT * FROM btype)
BEGIN
	INSERT INTO btype (btypeid, ParId, busercode, bfullname, sonnum, soncount) VALUES ('00001', '00000', 'KH', N'客户', 2, 2)
	INSERT INTO btype (btypeid, ParId, busercode, bfullname, Area) VALUES ('0000100001', '00001', 'KH001', N'华东商场', N'城东')
	INSERT INTO btype (btypeid, ParId, busercode, bfullname, Area) VALUES ('0000100002', '00001', 'KH002', N'城西超市', N'城西')
	INSERT INTO btype (btypeid, ParId, busercode, bfullname, sonnum, soncount) VALUES ('00002', '00000', 'GYS', N'供应商', 1, 1)
	INSERT INTO btype (btypeid, ParId, busercode, bfullname) VALUES ('0000200001', '00002', 'GYS001', N'明达食品厂')
END
IF NOT EXISTS (SELECT * FROM ptype)
BEGIN
	INSERT INTO ptype (ptypeid, parid, pusercode, pfullname, sonnum, soncount) VALUES ('00001', '00000', 'SP', N'饮料', 2, 2)
	INSERT INTO ptype (ptypeid, parid, pusercode, pfullname, pnamepy, BarCode, Unit1, Unit2, UnitRate1, preprice1, preprice4)
		VALUES ('0000100001', '00001', 'SP001', N'矿泉水', 'KQS', '6900000000011', N'瓶', N'箱', 24, 2, 1.5)
	INSERT INTO ptype (ptypeid, parid, pusercode, pfullname, pnamepy, BarCode, Unit1, Unit2, UnitRate1, preprice1, preprice4)
		VALUES ('0000100002', '00001', 'SP002', N'绿茶', 'LC', '6900000000028', N'瓶', N'箱', 12, 3.5, 2.8)
END
IF NOT EXISTS (SELECT * FROM BakDly)
	INSERT INTO BakDly (date) VALUES ('2011-01-01')
IF NOT EXISTS (SELECT * FROM VIPCardTypes)
	INSERT INTO VIPCardTypes (CardTypeID, cardkind, discount) VALUES (1, N'金卡', 90)
IF NOT EXISTS (SELECT * FROM VIPCards)
	INSERT INTO VIPCards (cardid, cardno, btypeid, CardTypeID, ValidDate) VALUES (1, 'VIP001', '0000100001', 1, '2030-12-31')
GO
