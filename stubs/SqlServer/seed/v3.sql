-- Sample data for the SQL Server stand-in (not main code): the V3 product's own tables that the mobile
-- site's login, menu, operator, rights, bill-number and trial code reads, with a few rows. Run into each
-- sample V3 account database before web/db/v3/<version>.sql; re-runnable.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'sysdata')
CREATE TABLE sysdata (subno int NOT NULL, subname varchar(50) NOT NULL, subvalue varchar(100) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'sysdata1')
CREATE TABLE sysdata1 (SubName varchar(50) NOT NULL, SubValue nvarchar(100) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'V3ZTInfo')
CREATE TABLE V3ZTInfo (ZTName nvarchar(100) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'employee')
CREATE TABLE employee (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0, deleted int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'stock')
CREATE TABLE stock (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'btype')
CREATE TABLE btype (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, price varchar(10) NOT NULL DEFAULT '0', sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptype')
CREATE TABLE ptype (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, Unit1 nvarchar(10) NOT NULL DEFAULT '', Unit2 nvarchar(10) NOT NULL DEFAULT '',
	UnitRate1 decimal(18, 4) NOT NULL DEFAULT 0, preprice1 decimal(18, 4) NOT NULL DEFAULT 0, preprice2 decimal(18, 4) NOT NULL DEFAULT 0,
	preprice3 decimal(18, 4) NOT NULL DEFAULT 0, preprice4 decimal(18, 4) NOT NULL DEFAULT 0, preprice5 decimal(18, 4) NOT NULL DEFAULT 0,
	sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'loginuser')
CREATE TABLE loginuser (etypeid varchar(50) NOT NULL PRIMARY KEY)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'monthproc')
CREATE TABLE monthproc (monthno nvarchar(20) NOT NULL, startDate datetime NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'billindex')
CREATE TABLE billindex (BillNumberID int IDENTITY(1, 1) NOT NULL PRIMARY KEY, billcode varchar(50) NOT NULL, billdate datetime NULL,
	etypeid varchar(50) NULL, Comment nvarchar(200) NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'orderindex')
CREATE TABLE orderindex (BillNumberID int IDENTITY(1, 1) NOT NULL PRIMARY KEY, billcode varchar(50) NOT NULL, billdate datetime NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'vipcardtypes')
CREATE TABLE vipcardtypes (cardtypeid int NOT NULL PRIMARY KEY, cardkind nvarchar(50) NOT NULL, discount decimal(18, 4) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'vipcards')
CREATE TABLE vipcards (cardid int NOT NULL PRIMARY KEY, cardno varchar(50) NOT NULL, btypeid varchar(50) NOT NULL,
	cardtypeid int NOT NULL, ValidDate datetime NOT NULL)
GO

IF NOT EXISTS (SELECT * FROM sysdata WHERE subname = 'costing')
	INSERT INTO sysdata (subno, subname, subvalue) VALUES (1, 'costing', '1')
IF NOT EXISTS (SELECT * FROM sysdata1)
BEGIN
	INSERT INTO sysdata1 (SubName, SubValue) VALUES ('AreaName', N'示例地区')
	INSERT INTO sysdata1 (SubName, SubValue) VALUES ('Company', N'示例商贸有限公司')
	INSERT INTO sysdata1 (SubName, SubValue) VALUES ('DogNo', 'V3-000001')
	INSERT INTO sysdata1 (SubName, SubValue) VALUES ('ZCDate', '2011-01-01')
	INSERT INTO sysdata1 (SubName, SubValue) VALUES ('SeriaNo', 'SN-000001')
	INSERT INTO sysdata1 (SubName, SubValue) VALUES ('UseDate', '2011-01-01')
END
IF NOT EXISTS (SELECT * FROM employee)
BEGIN
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00001', '00000', 'admin', N'管理员')
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00002', '00000', 'zhangsan', N'张三')
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00003', '00000', 'lisi', N'李四')
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00004', '00000', 'wangwu', N'王五')
	INSERT INTO employee (typeid, parid, usercode, fullname, deleted) VALUES ('00005', '00000', 'zhaoliu', N'赵六', 1)
END
IF NOT EXISTS (SELECT * FROM stock)
BEGIN
	INSERT INTO stock (typeid, parid, usercode, fullname) VALUES ('00001', '00000', 'K01', N'总仓')
	INSERT INTO stock (typeid, parid, usercode, fullname) VALUES ('00002', '00000', 'K02', N'门店仓')
END
IF NOT EXISTS (SELECT * FROM btype)
BEGIN
	INSERT INTO btype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00001', '00000', 'KH', N'客户', 2, 2)
	INSERT INTO btype (typeid, parid, usercode, fullname, price) VALUES ('0000100001', '00001', 'KH001', N'华东商场', '1')
	INSERT INTO btype (typeid, parid, usercode, fullname, price) VALUES ('0000100002', '00001', 'KH002', N'城西超市', '2')
	INSERT INTO btype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00002', '00000', 'GYS', N'供应商', 1, 1)
	INSERT INTO btype (typeid, parid, usercode, fullname) VALUES ('0000200001', '00002', 'GYS001', N'明达食品厂')
END
IF NOT EXISTS (SELECT * FROM ptype)
BEGIN
	INSERT INTO ptype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00001', '00000', 'SP', N'饮料', 2, 2)
	INSERT INTO ptype (typeid, parid, usercode, fullname, Unit1, Unit2, UnitRate1, preprice1, preprice2, preprice3, preprice4, preprice5)
		VALUES ('0000100001', '00001', 'SP001', N'矿泉水', N'瓶', N'箱', 24, 2, 1.8, 1.6, 1.5, 1.2)
	INSERT INTO ptype (typeid, parid, usercode, fullname, Unit1, Unit2, UnitRate1, preprice1, preprice2, preprice3, preprice4, preprice5)
		VALUES ('0000100002', '00001', 'SP002', N'绿茶', N'瓶', N'箱', 12, 3.5, 3.2, 3, 2.8, 2.2)
END
IF NOT EXISTS (SELECT * FROM loginuser)
	INSERT INTO loginuser (etypeid) VALUES ('00001')
IF NOT EXISTS (SELECT * FROM monthproc)
	INSERT INTO monthproc (monthno, startDate) VALUES (N'本期', '2011-01-01')
IF NOT EXISTS (SELECT * FROM vipcardtypes)
	INSERT INTO vipcardtypes (cardtypeid, cardkind, discount) VALUES (1, N'金卡', 0.9)
IF NOT EXISTS (SELECT * FROM vipcards)
	INSERT INTO vipcards (cardid, cardno, btypeid, cardtypeid, ValidDate) VALUES (1, 'VIP001', '0000100001', 1, '2030-12-31')
GO
