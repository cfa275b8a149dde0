-- Plainest schema of the storage database lagerdb that MakeST reads (SQL Server).
-- Run it in an empty database named lagerdb, then run create_maketemptable.sql.
-- Area numbers in Bewegungen: 1 infeed, 2 store, 3 outfeed. Flags are 0/1.

CREATE TABLE dbo.DBVersion (
    LagerDBVersion nvarchar(50) NOT NULL,   -- 'Version x.y'
    LagerSPVersion nvarchar(50) NOT NULL,   -- 'Version x.y'
    InchMasse      nvarchar(10) NOT NULL,   -- '1' or 'True' for inch dimensions
    PlatzNrVersion int          NOT NULL
)
GO
INSERT INTO dbo.DBVersion (LagerDBVersion, LagerSPVersion, InchMasse, PlatzNrVersion) VALUES ('Version 1.0', 'Version 1.0', '0', 1)
GO

-- stock: one row per panel code and place
CREATE TABLE dbo.Bestand (
    [Identnummer]      nvarchar(50)  NOT NULL,
    [Laenge]           float         NULL,
    [Breite]           float         NULL,
    [Dicke]            float         NULL,
    [Materialcode]     nvarchar(50)  NULL,
    [AnzahlEin]        int           NOT NULL DEFAULT 0,
    [AnzahlAus]        int           NOT NULL DEFAULT 0,
    [Anzahl]           int           NOT NULL DEFAULT 0,
    [InBearbeitung]    int           NOT NULL DEFAULT 0,
    [PlattenInfo]      nvarchar(255) NULL,
    [Gruppe]           nvarchar(50)  NULL,
    [ManGruppe]        nvarchar(50)  NULL,
    [Dekor]            nvarchar(50)  NULL,
    [MinBestand]       int           NOT NULL DEFAULT 0,
    [MaxBestand]       int           NOT NULL DEFAULT 0,
    [Umstapwahr]       float         NULL,
    [Bewertung]        int           NULL,
    [VakuumParam]      nvarchar(50)  NULL,
    [OberflParam]      nvarchar(50)  NULL,
    [MaserungGedreht]  int           NOT NULL DEFAULT 0,
    [Chaos]            int           NOT NULL DEFAULT 0,   -- 1 chaotic part
    [Kosten]           float         NULL,
    [KostenReal]       float         NULL,
    [Typ]              int           NOT NULL DEFAULT 0,   -- 1 type part
    [Maserung]         int           NOT NULL DEFAULT 0,
    [Gewicht]          float         NULL,
    [OptiMatParam]     nvarchar(50)  NULL,
    [OptiBoardParam]   nvarchar(50)  NULL,
    [OptiFunctionCode] nvarchar(50)  NULL,
    -- filter columns of the start screen
    [Manuell]           int NOT NULL DEFAULT 0,   -- 1 manual material, 0 automatic material
    [Reststueck]        int NOT NULL DEFAULT 0,   -- 1 offcut
    [Rohteil]           int NOT NULL DEFAULT 0,   -- 1 raw part
    [Kannteil]          int NOT NULL DEFAULT 0,   -- 1 optional part
    [Reserviert]        int NOT NULL DEFAULT 0,   -- count reserved by jobs
    [ReserviertPlanbar] int NOT NULL DEFAULT 0    -- 1 the reservation may be planned
)
GO

-- movements: the report and the statistics
CREATE TABLE dbo.Bewegungen (
    [Zeit]        datetime     NOT NULL,
    [Identnummer] nvarchar(50) NOT NULL,
    [Anzahl]      int          NOT NULL,
    [VonBereich]  int          NOT NULL,
    [NachBereich] int          NOT NULL,
    [Chaos]       int          NOT NULL DEFAULT 0,
    [Typteil]     int          NOT NULL DEFAULT 0,
    [Reststueck]  int          NOT NULL DEFAULT 0
)
GO
