/*
 * Holds one serializable set of options: database connection settings, stock-file and report
 * choices, a time range, field formatting and file paths. Properties backed by explicit fields
 * start with non-default values, while auto-properties start as false, zero or null. Values are
 * plain storage; no property validates or cross-checks another.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace RenraTo.MakeST.UI.Configuration
{
    [Serializable]
    public class ConfigItem
    {
        /// <summary>
        /// Field initializers run at construction, so a new item already names server "." with
        /// these connection defaults and a single database.
        /// </summary>
        private string _strDatabaseName = "lagerdb";
        private int _databaseCount = 1;
        private bool _noTlfDatabase;
        /// <summary>
        /// The SQL connection flag starts true while DatabaseConnectionOdbc starts false; nothing
        /// here stops both from being set.
        /// </summary>
        private bool _databaseConnectionSql = true;
        private string _strDatabaseDriver = "{SQL Server}";
        private string _strDatabaseServer = ".";
        private string _strDatabaseUser = "sa";
        private string _strDatabasePassword = "<db-password>";
        private bool _databaseUseStoredProcedure;
        private bool _enterTimeRange = true;
        private int _selectedStockFileTypIndex;
        /// <summary>
        /// Despite the Str prefix this is an int; the default 24 is paired with
        /// ReportTimeRangeHours starting true.
        /// </summary>
        private int _strReportTimeRange = 24;
        private bool _reportTimeRangeHours = true;
        /// <summary>
        /// Both range ends take the clock time at construction, so a fresh item has From equal to
        /// To or a moment before it.
        /// </summary>
        private DateTime _reportTimeFrom = DateTime.Now;
        private DateTime _reportTimeTo = DateTime.Now;
        private bool _noReservedJobs = true;
        /// <summary>
        /// Path.GetTempPath returns a path ending in a directory separator, so plain concatenation
        /// gives a file inside the current user's temp folder, resolved once when the item is
        /// created.
        /// </summary>
        private string _strStockFile = Path.GetTempPath() + "MakeST_stock.bdx";
        private string _strInputFile = Path.GetTempPath() + "MakeST_input.txt";
        private string _strOutputFile = Path.GetTempPath() + "MakeST_output.txt";
        private string _strReportFile = Path.GetTempPath() + "MakeST_report.csv";

        /// <summary>
        /// Auto-properties start as false, 0 or null unless set; for example a new item has
        /// GenerateStockFile false and StrDescribtion null.
        /// </summary>
        public int ConfigNumber { get; set; }
        public string StrDescribtion { get; set; }
        public bool GenerateStockFile { get; set; }
        public bool StockManualMaterial { get; set; }
        public bool StockAutomaticMaterial { get; set; }
        public bool StockLowerThanMin { get; set; }
        public bool StockZero { get; set; }
        public bool StockOffcuts { get; set; }
        public bool StockRawPart { get; set; }
        public bool BestandKannteile { get; set; }
        /// <summary>
        /// Starts true, unlike OnlyReserveredJobs and ReservierteAuftraegePlanbar, which start
        /// false; the class does not keep them mutually exclusive.
        /// </summary>
        public bool NoReservedJobs { get { return _noReservedJobs; } set { _noReservedJobs = value; } }
        public bool ReservierteAuftraegePlanbar { get; set; }
        public bool OnlyReserveredJobs { get; set; }
        public bool CreateInOutFile { get; set; }
        public bool AddStatisticData { get; set; }
        public bool GenerateReportFile { get; set; }
        public string StrOutputFile { get { return _strOutputFile; } set { _strOutputFile = value; } }
        public string StrInputFile { get { return _strInputFile; } set { _strInputFile = value; } }
        public string StrStockFile { get { return _strStockFile; } set { _strStockFile = value; } }
        public string StrReportFile { get { return _strReportFile; } set { _strReportFile = value; } }
        public string StrDatabaseName { get { return _strDatabaseName; } set { _strDatabaseName = value; } }
        public int DatabaseCount { get { return _databaseCount; } set { _databaseCount = value; } }
        public string StrDatabasenameProductionlist { get; set; }
        public bool NoTlfDatabase { get { return _noTlfDatabase; } set { _noTlfDatabase = value; } }
        public bool DatabaseConnectionOdbc { get; set; }
        public bool DatabaseConnectionSql { get { return _databaseConnectionSql; } set { _databaseConnectionSql = value; } }
        public string StrDatabaseDriver { get { return _strDatabaseDriver; } set { _strDatabaseDriver = value; } }
        public string StrDatabaseServer { get { return _strDatabaseServer; } set { _strDatabaseServer = value; } }
        public string StrDatabaseUser { get { return _strDatabaseUser; } set { _strDatabaseUser = value; } }
        public string StrDatabasePassword { get { return _strDatabasePassword; } set { _strDatabasePassword = value; } }
        public bool DatabaseUseStoredProcedure { get { return _databaseUseStoredProcedure; } set { _databaseUseStoredProcedure = value; } }
        public bool EnterTimeRange { get { return _enterTimeRange; } set { _enterTimeRange = value; } }
        public bool RelativeTimeRange { get; set; }
        public bool RequestTimeRange { get; set; }
        public bool ReportChaoticParts { get; set; }
        public bool ReportTypeParts { get; set; }
        public bool ReportOffcuts { get; set; }
        public bool NoReportFromInfeedToOutfeed { get; set; }
        public int StrReportTimeRange { get { return _strReportTimeRange; } set { _strReportTimeRange = value; } }
        public bool ReportTimeRangeHours { get { return _reportTimeRangeHours; } set { _reportTimeRangeHours = value; } }
        public bool ReportTimeRangeDays { get; set; }
        public DateTime ReportTimeFrom { get { return _reportTimeFrom; } set { _reportTimeFrom = value; } }
        public DateTime ReportTimeTo { get { return _reportTimeTo; } set { _reportTimeTo = value; } }
        public string StrFieldSeparator { get; set; }
        public string StrFieldLimiter { get; set; }
        public string StrFieldLimiterNumeric { get; set; }
        public bool PanelInfoInBdxFile { get; set; }
        public bool DataformatVariant { get; set; }
        public bool PrintOutFieldNames { get; set; }
        public bool GroupPanelcodesInReport { get; set; }
        /// <summary>
        /// Null until a collection is assigned, so it must be created before targets are added.
        /// </summary>
        public ObservableCollection<string> TargetList { get; set; }
        /// <summary>
        /// Plain index with default 0; no range check against any list is done here.
        /// </summary>
        public int SelectedStockFileTypIndex { get { return _selectedStockFileTypIndex; } set { _selectedStockFileTypIndex = value; } }
    }
}
