using System;
using System.Collections.ObjectModel;

using RenraTo.MakeST.UI.Data;

namespace RenraTo.MakeST.UI.ViewModels
{
    /// <summary>
    /// Values of the start screen, handed between StartModel and MainModel.
    /// </summary>
    public class ViewDataStart
    {
        public string StrDescribtion { get; set; }
        public bool GenerateStockFile { get; set; }
        public bool StockManualMaterial { get; set; }
        public bool StockAutomaticMaterial { get; set; }
        public bool StockLowerThanMin { get; set; }
        public bool StockZero { get; set; }
        public bool StockOffcuts { get; set; }
        public bool StockRawPart { get; set; }
        public bool BestandKannteile { get; set; }
        public bool NoReservedJobs { get; set; }
        public bool ReservierteAuftraegePlanbar { get; set; }
        public bool OnlyReserveredJobs { get; set; }
        public bool CreateInOutFile { get; set; }
        public bool AddStatisticData { get; set; }
        public bool GenerateReportFile { get; set; }
        public string StrOutputFile { get; set; }
        public string StrInputFile { get; set; }
        public string StrStockFile { get; set; }
        public string StrReportFile { get; set; }
    }

    /// <summary>
    /// Values of the export file screen, handed between ConfigurationFileModel and MainModel.
    /// </summary>
    public class ViewDataFile
    {
        public string StrFieldSeparator { get; set; }
        public string StrFieldLimiter { get; set; }
        public string StrFieldLimiterNumeric { get; set; }
        public bool PanelInfoInBdxFile { get; set; }
        public bool DataformatVariant { get; set; }
        public bool PrintOutFieldNames { get; set; }
        public ObservableCollection<string> TypeStockFileList { get; set; }
        public ObservableCollection<FileTableItem> SourceList { get; set; }
        public ObservableCollection<FileTableItem> TargetList { get; set; }
        public FileTableItem SelectedSourceItem { get; set; }
        public FileTableItem SelectedTargetItem { get; set; }
        public int SelectedStockFileTypIndex { get; set; }
    }

    /// <summary>
    /// Values of the database screen, handed between ConfigurationDatabaseModel and MainModel.
    /// </summary>
    public class ViewDataDatabase
    {
        public string StrDatabaseName { get; set; }
        public int DatabaseCount { get; set; }
        public string StrDatabasenameProductionlist { get; set; }
        public bool NoTlfDatabase { get; set; }
        public bool DatabaseConnectionOdbc { get; set; }
        public bool DatabaseConnectionSql { get; set; }
        public string StrDatabaseDriver { get; set; }
        public string StrDatabaseServer { get; set; }
        public string StrDatabaseUser { get; set; }
        public string StrDatabasePassword { get; set; }
        public bool DatabaseUseStoredProcedure { get; set; }
        public bool AnalyseViaStockdata { get; set; }
    }

    /// <summary>
    /// Values of the report screen, handed between ConfigurationReportModel and MainModel.
    /// </summary>
    internal class ViewDataReport
    {
        public bool EnterTimeRange { get; set; }
        public bool RelativeTimeRange { get; set; }
        public bool RequestTimeRange { get; set; }
        public bool ReportChaoticParts { get; set; }
        public bool ReportTypeParts { get; set; }
        public bool ReportOffcuts { get; set; }
        public bool NoReportFromInfeedToOutfeed { get; set; }
        public int StrReportTimeRange { get; set; }
        public bool ReportTimeRangeHours { get; set; }
        public bool ReportTimeRangeDays { get; set; }
        public bool GroupPanelcodesInReport { get; set; }
        public DateTime ReportTimeFrom { get; set; }
        public DateTime ReportTimeTo { get; set; }
    }
}
