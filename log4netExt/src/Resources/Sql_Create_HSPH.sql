IF OBJECT_ID(N'dbo.CREATE_HSPH', N'P') IS NOT NULL DROP PROCEDURE dbo.CREATE_HSPH
GO
-- Creates the helper function dbo.regexMatch(@pattern, @value) used for pattern lookups of
-- logger names and string values; T-SQL has no regular expressions, so the pattern is a LIKE
-- pattern. Safe to run any number of times.
CREATE PROCEDURE dbo.CREATE_HSPH
AS
BEGIN
    SET NOCOUNT ON;
    IF OBJECT_ID(N'dbo.regexMatch', N'FN') IS NULL
        EXEC sp_executesql N'CREATE FUNCTION dbo.regexMatch(@pattern nvarchar(4000), @value nvarchar(4000)) RETURNS bit AS BEGIN RETURN CASE WHEN @value LIKE @pattern THEN 1 ELSE 0 END END';
END
