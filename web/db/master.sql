-- System objects of the mobile add-on in master (run by the config tool and Procedure.AddMasterProcedure
-- with osql -d master). Re-runnable: the account-set list keeps its rows, the view and procedure are rebuilt.

-- The account-set list: one row per account database the mobile site offers at login
-- ([order] numbered by the server, dbname, fullname, zttype = version key, e.g. v3_60 or hhⅡ_81).
IF NOT EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_GraspcwZt')
CREATE TABLE MB_GraspcwZt (
	[order] int IDENTITY(1, 1) NOT NULL PRIMARY KEY,
	dbname varchar(100) NOT NULL,
	fullname nvarchar(100) NOT NULL,
	zttype nvarchar(50) NOT NULL
)
GO

-- The same list under the name the site's login page reads.
IF EXISTS (SELECT * FROM sysobjects WHERE name = 'MB_SolmevelZt')
DROP VIEW MB_SolmevelZt
GO
CREATE VIEW MB_SolmevelZt
AS
SELECT [order], dbname, fullname, zttype FROM MB_GraspcwZt
GO

-- Adds an account set to the list, or renames it and sets its version when the database is listed already.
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
