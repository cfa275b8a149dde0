-- Stored procedure MakeTempTable: fills the caller's #TEMPSTAT from dbo.Bestand.
-- MakeST creates #TEMPSTAT on its connection and calls EXEC dbo.MakeTempTable with the ten
-- stock and reservation filters of the profile (0/1, in this order). A temp table created inside
-- the procedure would end with it, so the procedure only inserts.
-- Run from the File or Database screen (button "Create stored procedure"); a script
-- create_maketemptable<n>.sql next to this one is taken instead for profile n.
IF OBJECT_ID('dbo.MakeTempTable', 'P') IS NOT NULL DROP PROCEDURE dbo.MakeTempTable
GO
CREATE PROCEDURE dbo.MakeTempTable
    @StockManualMaterial int,
    @StockAutomaticMaterial int,
    @StockLowerThanMin int,
    @StockZero int,
    @StockOffcuts int,
    @StockRawPart int,
    @BestandKannteile int,
    @NoReservedJobs int,
    @ReservierteAuftraegePlanbar int,
    @OnlyReserveredJobs int
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO #TEMPSTAT ([Identnummer], [Laenge], [Breite], [Dicke], [Materialcode], [AnzahlEin], [AnzahlAus], [Anzahl], [InBearbeitung], [PlattenInfo], [Gruppe], [ManGruppe], [Dekor], [MinBestand], [MaxBestand], [Umstapwahr], [Bewertung], [VakuumParam], [OberflParam], [MaserungGedreht], [Chaos], [Kosten], [KostenReal], [Typ], [Maserung], [Gewicht], [OptiMatParam], [OptiBoardParam], [OptiFunctionCode])
    SELECT [Identnummer], [Laenge], [Breite], [Dicke], [Materialcode], [AnzahlEin], [AnzahlAus], [Anzahl], [InBearbeitung], [PlattenInfo], [Gruppe], [ManGruppe], [Dekor], [MinBestand], [MaxBestand], [Umstapwahr], [Bewertung], [VakuumParam], [OberflParam], [MaserungGedreht], [Chaos], [Kosten], [KostenReal], [Typ], [Maserung], [Gewicht], [OptiMatParam], [OptiBoardParam], [OptiFunctionCode]
    FROM dbo.Bestand
    WHERE (@StockManualMaterial = 1 OR Manuell = 0)
      AND (@StockAutomaticMaterial = 1 OR Manuell = 1)
      AND (@StockLowerThanMin = 0 OR Anzahl < MinBestand)
      AND (@StockZero = 1 OR Anzahl > 0)
      AND (@StockOffcuts = 1 OR Reststueck = 0)
      AND (@StockRawPart = 1 OR Rohteil = 0)
      AND (@BestandKannteile = 1 OR Kannteil = 0)
      AND (@NoReservedJobs = 0 OR Reserviert = 0)
      AND (@ReservierteAuftraegePlanbar = 0 OR Reserviert = 0 OR ReserviertPlanbar = 1)
      AND (@OnlyReserveredJobs = 0 OR Reserviert > 0)
END
GO
