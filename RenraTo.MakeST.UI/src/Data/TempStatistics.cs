using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Globalization;
using System.Linq;

using MiveTra.Base;
using MiveTra.Base.Logging;
using RenraTo.MakeST.UI.ViewModels;

namespace RenraTo.MakeST.UI.Data
{
    /// <summary>
    /// Creates the temp table of the export (#TEMPSTAT) on an open connection and fills it from
    /// the stock table Bestand, with the stock and reservation filters of the profile, either
    /// inline or through the stored procedure MakeTempTable. With statistics the table gets three
    /// more columns, filled from the movement table Bewegungen.
    /// </summary>
    internal class TempStatistics
    {
        #region Constants

        /// <summary>
        /// The 29 columns of GlobDef.StrSqlSelectTEMP with their SQL types.
        /// </summary>
        private static readonly string[][] _ColumnTypes =
        {
            new[] { "Identnummer", "nvarchar(50)" }, new[] { "Laenge", "float" }, new[] { "Breite", "float" },
            new[] { "Dicke", "float" }, new[] { "Materialcode", "nvarchar(50)" }, new[] { "AnzahlEin", "int" },
            new[] { "AnzahlAus", "int" }, new[] { "Anzahl", "int" }, new[] { "InBearbeitung", "int" },
            new[] { "PlattenInfo", "nvarchar(255)" }, new[] { "Gruppe", "nvarchar(50)" }, new[] { "ManGruppe", "nvarchar(50)" },
            new[] { "Dekor", "nvarchar(50)" }, new[] { "MinBestand", "int" }, new[] { "MaxBestand", "int" },
            new[] { "Umstapwahr", "float" }, new[] { "Bewertung", "int" }, new[] { "VakuumParam", "nvarchar(50)" },
            new[] { "OberflParam", "nvarchar(50)" }, new[] { "MaserungGedreht", "int" }, new[] { "Chaos", "int" },
            new[] { "Kosten", "float" }, new[] { "KostenReal", "float" }, new[] { "Typ", "int" },
            new[] { "Maserung", "int" }, new[] { "Gewicht", "float" }, new[] { "OptiMatParam", "nvarchar(50)" },
            new[] { "OptiBoardParam", "nvarchar(50)" }, new[] { "OptiFunctionCode", "nvarchar(50)" },
        };

        /// <summary>
        /// Stock and reservation filters, one term each, in the order of the parameters (the same
        /// order as the parameters of MakeTempTable in create_maketemptable.sql).
        /// </summary>
        private const string FilterSql =
            "(? = 1 OR Manuell = 0) AND (? = 1 OR Manuell = 1) AND (? = 0 OR Anzahl < MinBestand) AND (? = 1 OR Anzahl > 0) " +
            "AND (? = 1 OR Reststueck = 0) AND (? = 1 OR Rohteil = 0) AND (? = 1 OR Kannteil = 0) " +
            "AND (? = 0 OR Reserviert = 0) AND (? = 0 OR Reserviert = 0 OR ReserviertPlanbar = 1) AND (? = 0 OR Reserviert > 0)";

        #endregion

        #region Fields

        private readonly ILogger _Logger = LogManager.GetLogger(typeof(TempStatistics));

        #endregion

        #region Properties

        /// <summary>
        /// The columns of the temp table, as GlobDef.StrSqlSelectTEMP names them.
        /// </summary>
        public static IList<string> Columns
        {
            get { return _ColumnTypes.Select(c => c[0]).ToList(); }
        }

        /// <summary>
        /// The statistics columns added with statistics.
        /// </summary>
        public static readonly string[] StatisticColumns = { "ANZAHLUMSTAP", "ANZPROIDENT", "HUBTISCHBEWEGUNGEN" };

        #endregion

        #region Constructor

        /// <summary>
        /// Creates and fills the table on the open connection; a temp table lives only as long as
        /// this connection.
        /// </summary>
        public TempStatistics(MainModel mainModel, string connectionString, int databaseVersion, string tableName, OdbcConnection connection, bool withStatistics)
        {
            _Logger.InfoFormat("temp table {0}, database version {1}", tableName, databaseVersion);

            Execute(connection, CreateTableSql(tableName, withStatistics));

            ViewDataStart start = mainModel.ConfigView.Start.GetConfig();
            bool[] filters =
            {
                start.StockManualMaterial, start.StockAutomaticMaterial, start.StockLowerThanMin, start.StockZero,
                start.StockOffcuts, start.StockRawPart, start.BestandKannteile,
                start.NoReservedJobs, start.ReservierteAuftraegePlanbar, start.OnlyReserveredJobs
            };

            string fillSql;
            if (mainModel.ConfigView.Database.DatabaseUseStoredProcedure || MainModel.ForceStoredProcedure)
            {
                // MakeTempTable inserts into the caller's table
                fillSql = "EXEC dbo.MakeTempTable " + string.Join(", ", filters.Select(f => "?"));
            }
            else
            {
                string columns = string.Join(", ", Columns.Select(c => "[" + c + "]"));
                fillSql = string.Format(CultureInfo.InvariantCulture, "INSERT INTO {0} ({1}) SELECT {1} FROM dbo.Bestand WHERE {2}", tableName, columns, FilterSql);
            }
            Execute(connection, fillSql, filters.Select(f => (object)(f ? 1 : 0)).ToArray());

            if (withStatistics)
            {
                Execute(connection, StatisticsSql(tableName));
            }
        }

        #endregion

        #region Methods

        internal static string CreateTableSql(string tableName, bool withStatistics)
        {
            var columns = _ColumnTypes.Select(c => string.Format(CultureInfo.InvariantCulture, "[{0}] {1} NULL", c[0], c[1])).ToList();
            if (withStatistics)
            {
                columns.AddRange(StatisticColumns.Select(c => string.Format(CultureInfo.InvariantCulture, "[{0}] int NULL", c)));
            }
            return string.Format(CultureInfo.InvariantCulture,
                "IF OBJECT_ID('tempdb..{0}') IS NOT NULL DROP TABLE {0}; CREATE TABLE {0} ({1})", tableName, string.Join(", ", columns));
        }

        /// <summary>
        /// Restackings (store to store), lifting table movements (all movements) and the number of
        /// stock rows per panel code.
        /// </summary>
        internal static string StatisticsSql(string tableName)
        {
            return string.Format(CultureInfo.InvariantCulture,
                "UPDATE t SET " +
                "[ANZAHLUMSTAP] = (SELECT COUNT(*) FROM dbo.Bewegungen b WHERE b.Identnummer = t.Identnummer AND b.VonBereich = 2 AND b.NachBereich = 2), " +
                "[ANZPROIDENT] = (SELECT COUNT(*) FROM {0} s WHERE s.Identnummer = t.Identnummer), " +
                "[HUBTISCHBEWEGUNGEN] = (SELECT COUNT(*) FROM dbo.Bewegungen b WHERE b.Identnummer = t.Identnummer) " +
                "FROM {0} t", tableName);
        }

        private static void Execute(OdbcConnection connection, string sql, params object[] values)
        {
            using (var command = new OdbcCommand(sql, connection))
            {
                foreach (var value in values)
                {
                    command.Parameters.AddWithValue("?", value);
                }
                command.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
