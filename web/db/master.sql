-- 手机版在 master 中的系统对象（由配置工具和 Procedure.AddMasterProcedure 以 osql -d master 执行）；
-- 可重复执行：账套列表保留原有数据，视图和存储过程重建

-- 账套列表：手机网站登录时可选的每个账套库一行
-- （[order] 由服务器编号，dbname，fullname，zttype 为版本标识，如 v3_60、hhⅡ_81）
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_GraspcwZt')
CREATE TABLE MB_GraspcwZt (
	[order] int IDENTITY(1, 1) NOT NULL PRIMARY KEY,
	dbname varchar(100) NOT NULL,
	fullname nvarchar(100) NOT NULL,
	zttype nvarchar(50) NOT NULL
)
GO

-- 同一列表，用网站登录页读取的名称
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_SolmevelZt')
DROP VIEW MB_SolmevelZt
GO
CREATE VIEW MB_SolmevelZt
AS
SELECT [order], dbname, fullname, zttype FROM MB_GraspcwZt
GO

-- 将账套加入列表；库已在列表中时改名并设置其版本
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_solmevel_addzt')
DROP PROCEDURE MB_solmevel_addzt
GO
CREATE PROCEDURE MB_solmevel_addzt
	@FullName varchar(100),
	@DbName varchar(100),
	@Type varchar(50)
AS
IF EXISTS (SELECT * FROM MB_GraspcwZt WHERE dbname = @DbName)
	UPDATE MB_GraspcwZt SET fullname = @FullName, zttype = @Type WHERE dbname = @DbName
ELSE
	INSERT INTO MB_GraspcwZt (dbname, fullname, zttype) VALUES (@DbName, @FullName, @Type)
RETURN 0
GO
