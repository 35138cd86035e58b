-- Sample data for the SQL Server stand-in (not main code): the HH2005 product's own tables that the mobile
-- site's login, menu, operator, rights, bill-number and trial code reads, with a few rows. Run into the
-- sample hh2005 account database before web/db/hh/hh2005.sql; re-runnable.
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'sysdata')
CREATE TABLE sysdata (subno int NOT NULL, SubName varchar(50) NOT NULL, SubValue nvarchar(100) NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'employee')
CREATE TABLE employee (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, deleted int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'stock')
CREATE TABLE stock (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, name nvarchar(50) NOT NULL DEFAULT '', Namepy varchar(50) NOT NULL DEFAULT '',
	sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'btype')
CREATE TABLE btype (typeid varchar(50) NOT NULL PRIMARY KEY, ParId varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'ptype')
CREATE TABLE ptype (typeid varchar(50) NOT NULL PRIMARY KEY, parid varchar(50) NOT NULL, usercode varchar(50) NOT NULL,
	fullname nvarchar(50) NOT NULL, barcode varchar(50) NOT NULL DEFAULT '', Unit1 nvarchar(10) NOT NULL DEFAULT '',
	Unit2 nvarchar(10) NOT NULL DEFAULT '', UnitRate1 decimal(18, 4) NOT NULL DEFAULT 0,
	sonnum int NOT NULL DEFAULT 0, soncount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'BakDly')
CREATE TABLE BakDly (id int IDENTITY(1, 1) NOT NULL PRIMARY KEY, date datetime NOT NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'DlyNdx')
CREATE TABLE DlyNdx (Vchcode int IDENTITY(1, 1) NOT NULL PRIMARY KEY, number varchar(50) NOT NULL, date datetime NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'DlyNdxOrder')
CREATE TABLE DlyNdxOrder (Vchcode int IDENTITY(1, 1) NOT NULL PRIMARY KEY, number varchar(50) NOT NULL, date datetime NULL)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'vipcardtypes')
CREATE TABLE vipcardtypes (cardtypeid int NOT NULL PRIMARY KEY, cardkind nvarchar(50) NOT NULL, discount decimal(18, 4) NOT NULL,
	LimitCount int NOT NULL DEFAULT 0)
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'vipcards')
CREATE TABLE vipcards (cardid int NOT NULL PRIMARY KEY, cardno varchar(50) NOT NULL, btypeid varchar(50) NOT NULL,
	cardtypeid int NOT NULL, ValidDate datetime NOT NULL, usedcount int NOT NULL DEFAULT 0, CardState int NOT NULL DEFAULT 1)
GO

IF NOT EXISTS (SELECT * FROM sysdata WHERE SubName = 'DOG_DOGNO')
BEGIN
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (1, 'DOG_DOGNO', 'HH-000001')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (2, 'DOG_AREA', N'示例地区')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (3, 'companyfullname', N'示例商贸有限公司')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (4, 'address', N'示例路1号')
	INSERT INTO sysdata (subno, SubName, SubValue) VALUES (5, 'tel', '010-00000000')
END
IF NOT EXISTS (SELECT * FROM employee)
BEGIN
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00000', '00000', 'admin', N'管理员')
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00001', '00000', 'zhangsan', N'张三')
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00002', '00000', 'lisi', N'李四')
	INSERT INTO employee (typeid, parid, usercode, fullname) VALUES ('00003', '00000', 'wangwu', N'王五')
	INSERT INTO employee (typeid, parid, usercode, fullname, deleted) VALUES ('00004', '00000', 'zhaoliu', N'赵六', 1)
END
IF NOT EXISTS (SELECT * FROM stock)
BEGIN
	INSERT INTO stock (typeid, parid, usercode, fullname, name, Namepy) VALUES ('00001', '00000', 'K01', N'总仓', N'总仓', 'ZC')
	INSERT INTO stock (typeid, parid, usercode, fullname, name, Namepy) VALUES ('00002', '00000', 'K02', N'门店仓', N'门店仓', 'MDC')
END
IF NOT EXISTS (SELECT * FROM btype)
BEGIN
	INSERT INTO btype (typeid, ParId, usercode, fullname, sonnum, soncount) VALUES ('00001', '00000', 'KH', N'客户', 2, 2)
	INSERT INTO btype (typeid, ParId, usercode, fullname) VALUES ('0000100001', '00001', 'KH001', N'华东商场')
	INSERT INTO btype (typeid, ParId, usercode, fullname) VALUES ('0000100002', '00001', 'KH002', N'城西超市')
	INSERT INTO btype (typeid, ParId, usercode, fullname, sonnum, soncount) VALUES ('00002', '00000', 'GYS', N'供应商', 1, 1)
	INSERT INTO btype (typeid, ParId, usercode, fullname) VALUES ('0000200001', '00002', 'GYS001', N'明达食品厂')
END
IF NOT EXISTS (SELECT * FROM ptype)
BEGIN
	INSERT INTO ptype (typeid, parid, usercode, fullname, sonnum, soncount) VALUES ('00001', '00000', 'SP', N'饮料', 2, 2)
	INSERT INTO ptype (typeid, parid, usercode, fullname, barcode, Unit1, Unit2, UnitRate1)
		VALUES ('0000100001', '00001', 'SP001', N'矿泉水', '6900000000011', N'瓶', N'箱', 24)
	INSERT INTO ptype (typeid, parid, usercode, fullname, barcode, Unit1, Unit2, UnitRate1)
		VALUES ('0000100002', '00001', 'SP002', N'绿茶', '6900000000028', N'瓶', N'箱', 12)
END
IF NOT EXISTS (SELECT * FROM BakDly)
	INSERT INTO BakDly (date) VALUES ('2011-01-01')
IF NOT EXISTS (SELECT * FROM vipcardtypes)
	INSERT INTO vipcardtypes (cardtypeid, cardkind, discount) VALUES (1, N'金卡', 90)
IF NOT EXISTS (SELECT * FROM vipcards)
	INSERT INTO vipcards (cardid, cardno, btypeid, cardtypeid, ValidDate) VALUES (1, 'VIP001', '0000100001', 1, '2030-12-31')
GO
