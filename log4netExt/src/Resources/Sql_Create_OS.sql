IF OBJECT_ID(N'dbo.CREATE_OS', N'P') IS NOT NULL DROP PROCEDURE dbo.CREATE_OS
GO
-- Creates the OpenSchema tables OS_<tab>_Main, _LoggerID, _KeyID, _String, _StringRef, _Time, _Num.
-- @logTab: "<tab>_Main" or "<tab>" (an "OS_" prefix is accepted too).
CREATE PROCEDURE dbo.CREATE_OS @logTab nvarchar(255)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @base nvarchar(255) = @logTab;
    IF RIGHT(@base, 5) = N'_Main' SET @base = LEFT(@base, LEN(@base) - 5);
    IF LEFT(@base, 3) = N'OS_' SET @base = SUBSTRING(@base, 4, 255);
    DECLARE @p nvarchar(300) = N'OS_' + @base;
    IF OBJECT_ID(QUOTENAME(@p + N'_Main'), N'U') IS NOT NULL RETURN;

    DECLARE @main sysname = QUOTENAME(@p + N'_Main');
    DECLARE @logger sysname = QUOTENAME(@p + N'_LoggerID');
    DECLARE @key sysname = QUOTENAME(@p + N'_KeyID');
    DECLARE @string sysname = QUOTENAME(@p + N'_String');
    DECLARE @sql nvarchar(max) =
          N'CREATE TABLE ' + @logger + N' ([LoggerID] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY, [Logger] nvarchar(255) NOT NULL);'
        + N'CREATE TABLE ' + @key + N' ([KeyID] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY, [Key] nvarchar(255) NOT NULL);'
        + N'CREATE TABLE ' + @string + N' ([ValueID] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY, [Value] nvarchar(4000) NULL);'
        + N'CREATE TABLE ' + @main + N' ([ID] bigint IDENTITY(1,1) NOT NULL PRIMARY KEY, [Time] datetime NOT NULL, [Level] nvarchar(50) NULL,'
        + N' [LoggerID] bigint NULL REFERENCES ' + @logger + N'([LoggerID]), [Message] nvarchar(4000) NULL, [InsertCompleted] datetime NULL);'
        + N'CREATE TABLE ' + QUOTENAME(@p + N'_StringRef') + N' ([ID] bigint NOT NULL REFERENCES ' + @main + N'([ID]),'
        + N' [KeyID] bigint NOT NULL REFERENCES ' + @key + N'([KeyID]), [ValueID] bigint NOT NULL REFERENCES ' + @string + N'([ValueID]));'
        + N'CREATE TABLE ' + QUOTENAME(@p + N'_Time') + N' ([ID] bigint NOT NULL REFERENCES ' + @main + N'([ID]),'
        + N' [KeyID] bigint NOT NULL REFERENCES ' + @key + N'([KeyID]), [ValueUtc] datetime NULL, [ValueLocal] datetime NULL);'
        + N'CREATE TABLE ' + QUOTENAME(@p + N'_Num') + N' ([ID] bigint NOT NULL REFERENCES ' + @main + N'([ID]),'
        + N' [KeyID] bigint NOT NULL REFERENCES ' + @key + N'([KeyID]), [Value] nvarchar(4000) NULL);';
    EXEC sp_executesql @sql;
END
