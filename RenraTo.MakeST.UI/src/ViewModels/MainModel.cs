/*
 * Holds the profiles of the user configuration and the four screen view models, and runs the
 * export over one ODBC connection that it keeps open between runs. The constructor builds the
 * screens from the shared Config and shows one profile through SetActiveConfig; GetActiveConfig
 * copies the screens back into the Config, and SaveConfigFile writes that Config as XML.
 * StartMakeST reads the four screens, connects (reusing the open connection while the connection
 * string is unchanged), lets TempStatistics fill #TEMPSTAT, reads it into a DataTable and writes
 * the stock, in/out and report files from it. #TEMPSTAT exists only on that connection, so the
 * stock file of type database is written on the same connection. The static SilentMode decides
 * whether progress and errors reach the screen or only the log.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

using MiveTra.Base.Interfaces;
using MiveTra.Base.UI;
using MiveTra.Base.UI.Windows;
using RenraTo.MakeST.UI.Configuration;
using RenraTo.MakeST.UI.Data;
using RenraTo.MakeST.UI.Properties;

namespace RenraTo.MakeST.UI.ViewModels
{
    /// <summary>
    /// The live view models of the four screens.
    /// </summary>
    internal class ConfigViewModels
    {
        /// <summary>
        /// Set once in the MainModel constructor and never replaced afterwards, so the screens and
        /// the commands always work on the same instances.
        /// </summary>
        public StartModel Start { get; set; }
        public ConfigurationFileModel File { get; set; }
        public ConfigurationDatabaseModel Database { get; set; }
        public ConfigurationReportModel Report { get; set; }
    }

    /// <summary>
    /// Main view model: holds the profiles of MakeSTUserConfig.xml, switches between them through
    /// the four screens, navigates between the screens and runs the export.
    /// </summary>
    public class MainModel : NotifyPropertyChangedBase, IDisposable
    {
        #region Constants

        /// <summary>
        /// Name of the profile file in Path.Config.
        /// </summary>
        public const string ConfigFileName = "MakeSTUserConfig.xml";

        /// <summary>
        /// Name of the table a stock file of type database is written to.
        /// </summary>
        public const string StockTableName = "MakeSTStock";

        #endregion

        #region Fields

        /// <summary>
        /// The same Config instance is handed to each of the four screen models, so items that
        /// GetActiveConfig adds here are also seen by the screens.
        /// </summary>
        internal Config _Config;

        private readonly IDialogManager _DialogManager;

        /// <summary>
        /// Kept open between exports and shared by all steps of one export; the temp table
        /// #TEMPSTAT lives only as long as this connection.
        /// </summary>
        private OdbcConnection _Connection;
        /// <summary>
        /// The string _Connection was opened with; Connect compares against it to decide whether
        /// the open connection can be reused.
        /// </summary>
        private string _ConnectionString;
        private object _CurrentView;
        private bool _IsConnected;

        /// <summary>
        /// The four commands are created lazily on their first get and then cached, so each binding
        /// receives the same instance.
        /// </summary>
        private RelayCommand _ShowViewCommand;
        private RelayCommand _StartCommand;
        private RelayCommand _LanguageCommand;
        private RelayCommand _ExitCommand;

        #endregion

        #region Static properties

        /// <summary>
        /// Export without user interface: no dialogs and no progress display, errors only logged.
        /// </summary>
        public static bool SilentMode { get; set; }

        /// <summary>
        /// Fill the temp table with the stored procedure even when the profile does not.
        /// </summary>
        public static bool ForceStoredProcedure { get; set; }

        /// <summary>
        /// Number (1..10) of the profile shown on the screens.
        /// </summary>
        public static int ConfigNumber { get; set; }

        /// <summary>
        /// Description of the profile shown on the screens.
        /// </summary>
        public static string ConfigName { get; set; }

        #endregion

        #region Constructor

        public MainModel(IDialogManager dialogManager, ILanguageManager languageManager, IUserManager userManager, Config config, int instanceNumber)
        {
            _DialogManager = dialogManager;

            // a corrupt profile file gives no configuration: start with the default profile 1
            if (config == null)
            {
                // The fallback Config holds only profile 1; the other numbers are created on
                // demand by GetActiveConfig.
                config = new Config();
                config.Items = new List<ConfigItem>();
                config.Items.Add(new ConfigItem { ConfigNumber = 1 });
            }
            _Config = config;

            // set first: the tooltip of the file screen reads it in its constructor
            ConfigNumber = (instanceNumber < 1 || instanceNumber > 10) ? 1 : instanceNumber;

            // SetActiveConfig, called at the end of this constructor, converts the stored field
            // names with CheckAndCorrectName, which relies on this table.
            GlobDef.InitTranslationTable();

            ConfigView = new ConfigViewModels();
            ConfigView.Start = new StartModel(this, dialogManager, config);
            ConfigView.File = new ConfigurationFileModel(this, dialogManager, config);
            ConfigView.Database = new ConfigurationDatabaseModel(this, dialogManager, config);
            ConfigView.Report = new ConfigurationReportModel(this, dialogManager, config);

            // the password is shown to a logged on user only
            ConfigView.Database.UserRightShowPassword = (userManager != null && userManager.CurrentUser != null) ? UserRight.User : UserRight.Low;

            // Set on the field rather than the property, so no change notification is raised while
            // the model is still being built.
            _CurrentView = ConfigView.Start;

            // the setter calls SetActiveConfig
            ConfigView.Start.SelectedConfiguration = ConfigView.Start.ConfigurationList[ConfigNumber - 1];
        }

        #endregion

        #region Properties

        /// <summary>
        /// The live view models of the screens.
        /// </summary>
        internal ConfigViewModels ConfigView { get; private set; }

        /// <summary>
        /// The view model of the screen shown in the main window.
        /// </summary>
        public object CurrentView
        {
            get { return _CurrentView; }
            set
            {
                // Every assignment raises the notification, even when the same view is shown
                // again.
                _CurrentView = value;
                RaisePropertyChanged(() => CurrentView);
            }
        }

        /// <summary>
        /// True after the last connection to the database succeeded.
        /// </summary>
        public bool IsConnected
        {
            get { return _IsConnected; }
            set
            {
                _IsConnected = value;
                RaisePropertyChanged(() => IsConnected);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Shows a screen; the parameter is "Start", "File", "Database" or "Report".
        /// </summary>
        public RelayCommand ShowViewCommand
        {
            // The parameter is cast with "as", so a parameter that is not a string becomes null,
            // and ShowView then shows the start screen.
            get { return _ShowViewCommand ?? (_ShowViewCommand = new RelayCommand(p => ShowView(p as string))); }
        }

        /// <summary>
        /// Runs the export of the shown profile.
        /// </summary>
        public RelayCommand StartCommand
        {
            get { return _StartCommand ?? (_StartCommand = new RelayCommand(p => StartMakeST())); }
        }

        /// <summary>
        /// Opens the language dialog.
        /// </summary>
        public RelayCommand LanguageCommand
        {
            get { return _LanguageCommand ?? (_LanguageCommand = new RelayCommand(p => ShowLanguageDialog())); }
        }

        /// <summary>
        /// Ends the program; App.AppExit saves the profiles.
        /// </summary>
        public RelayCommand ExitCommand
        {
            get { return _ExitCommand ?? (_ExitCommand = new RelayCommand(p => ShutdownApplication())); }
        }

        #endregion

        #region Profiles

        /// <summary>
        /// Writes the profiles to Path.Config/MakeSTUserConfig.xml (overwrites it); the reverse of
        /// App.GetLocalConfigFile.
        /// </summary>
        public static void SaveConfigFile(Config config)
        {
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Config));
            string fullFileName = System.IO.Path.Combine(MiveTra.Base.Path.Config, ConfigFileName);
            // The false argument makes StreamWriter truncate an existing file, so the old profiles
            // are fully replaced rather than appended to.
            using (TextWriter textWriter = new StreamWriter(fullFileName, false))
            {
                serializer.Serialize(textWriter, config);
            }
        }

        /// <summary>
        /// Copies the values of the four screens into profile n (added when missing). The chosen
        /// fields are stored as database column names, so the file does not depend on the
        /// language. The meaning of the flag is not known; it is always true and not used.
        /// </summary>
        public void GetActiveConfig(int configNumber, bool store)
        {
            // At most one item per number is expected; Find returns the first match, so only that
            // item would be updated if a number appeared twice.
            ConfigItem item = _Config.Items.Find(i => i.ConfigNumber == configNumber);
            if (item == null)
            {
                item = new ConfigItem { ConfigNumber = configNumber };
                _Config.Items.Add(item);
            }

            ViewDataStart start = ConfigView.Start.GetConfig();
            item.StrDescribtion = start.StrDescribtion;
            item.GenerateStockFile = start.GenerateStockFile;
            item.StockManualMaterial = start.StockManualMaterial;
            item.StockAutomaticMaterial = start.StockAutomaticMaterial;
            item.StockLowerThanMin = start.StockLowerThanMin;
            item.StockZero = start.StockZero;
            item.StockOffcuts = start.StockOffcuts;
            item.StockRawPart = start.StockRawPart;
            item.BestandKannteile = start.BestandKannteile;
            item.NoReservedJobs = start.NoReservedJobs;
            item.ReservierteAuftraegePlanbar = start.ReservierteAuftraegePlanbar;
            item.OnlyReserveredJobs = start.OnlyReserveredJobs;
            item.CreateInOutFile = start.CreateInOutFile;
            item.AddStatisticData = start.AddStatisticData;
            item.GenerateReportFile = start.GenerateReportFile;
            item.StrOutputFile = start.StrOutputFile;
            item.StrInputFile = start.StrInputFile;
            item.StrStockFile = start.StrStockFile;
            item.StrReportFile = start.StrReportFile;

            ViewDataFile file = ConfigView.File.GetConfig();
            item.StrFieldSeparator = file.StrFieldSeparator;
            item.StrFieldLimiter = file.StrFieldLimiter;
            item.StrFieldLimiterNumeric = file.StrFieldLimiterNumeric;
            item.PanelInfoInBdxFile = file.PanelInfoInBdxFile;
            item.DataformatVariant = file.DataformatVariant;
            item.PrintOutFieldNames = file.PrintOutFieldNames;
            item.SelectedStockFileTypIndex = file.SelectedStockFileTypIndex;
            // The displayed (translated) field names are turned back into database column names
            // before storing; a null target list is stored as an empty list.
            item.TargetList = new ObservableCollection<string>(
                (file.TargetList ?? new ObservableCollection<FileTableItem>()).Select(t => GlobDef.CheckAndCorrectName(t.RowName, false)));

            ViewDataDatabase database = ConfigView.Database.GetConfig();
            item.StrDatabaseName = database.StrDatabaseName;
            item.DatabaseCount = database.DatabaseCount;
            item.StrDatabasenameProductionlist = database.StrDatabasenameProductionlist;
            item.NoTlfDatabase = database.NoTlfDatabase;
            item.DatabaseConnectionOdbc = database.DatabaseConnectionOdbc;
            item.DatabaseConnectionSql = database.DatabaseConnectionSql;
            item.StrDatabaseDriver = database.StrDatabaseDriver;
            item.StrDatabaseServer = database.StrDatabaseServer;
            item.StrDatabaseUser = database.StrDatabaseUser;
            item.StrDatabasePassword = database.StrDatabasePassword;
            item.DatabaseUseStoredProcedure = database.DatabaseUseStoredProcedure;

            ViewDataReport report = ConfigView.Report.GetConfig();
            item.EnterTimeRange = report.EnterTimeRange;
            item.RelativeTimeRange = report.RelativeTimeRange;
            item.RequestTimeRange = report.RequestTimeRange;
            item.ReportChaoticParts = report.ReportChaoticParts;
            item.ReportTypeParts = report.ReportTypeParts;
            item.ReportOffcuts = report.ReportOffcuts;
            item.NoReportFromInfeedToOutfeed = report.NoReportFromInfeedToOutfeed;
            item.StrReportTimeRange = report.StrReportTimeRange;
            item.ReportTimeRangeHours = report.ReportTimeRangeHours;
            item.ReportTimeRangeDays = report.ReportTimeRangeDays;
            item.GroupPanelcodesInReport = report.GroupPanelcodesInReport;
            item.ReportTimeFrom = report.ReportTimeFrom;
            item.ReportTimeTo = report.ReportTimeTo;
        }

        /// <summary>
        /// Shows profile n (a new default profile when it is not stored) on the four screens.
        /// The flag is always true and not used.
        /// </summary>
        public void SetActiveConfig(int configNumber, bool load)
        {
            // A missing profile yields defaults that are shown but not added to _Config.Items; it
            // is added only when GetActiveConfig later stores it.
            ConfigItem item = _Config.Items.Find(i => i.ConfigNumber == configNumber) ?? new ConfigItem { ConfigNumber = configNumber };

            // the screens read both in their SetConfig
            ConfigNumber = configNumber;
            ConfigName = item.StrDescribtion;

            ConfigView.Start.SetConfig(new ViewDataStart
            {
                StrDescribtion = item.StrDescribtion,
                GenerateStockFile = item.GenerateStockFile,
                StockManualMaterial = item.StockManualMaterial,
                StockAutomaticMaterial = item.StockAutomaticMaterial,
                StockLowerThanMin = item.StockLowerThanMin,
                StockZero = item.StockZero,
                StockOffcuts = item.StockOffcuts,
                StockRawPart = item.StockRawPart,
                BestandKannteile = item.BestandKannteile,
                NoReservedJobs = item.NoReservedJobs,
                ReservierteAuftraegePlanbar = item.ReservierteAuftraegePlanbar,
                OnlyReserveredJobs = item.OnlyReserveredJobs,
                CreateInOutFile = item.CreateInOutFile,
                AddStatisticData = item.AddStatisticData,
                GenerateReportFile = item.GenerateReportFile,
                StrOutputFile = item.StrOutputFile,
                StrInputFile = item.StrInputFile,
                StrStockFile = item.StrStockFile,
                StrReportFile = item.StrReportFile
            });

            var targetList = new ObservableCollection<FileTableItem>();
            if (item.TargetList != null)
            {
                foreach (var name in item.TargetList)
                {
                    // Stored database column names become display names in the current language;
                    // the true flag selects this direction.
                    targetList.Add(new FileTableItem { RowName = GlobDef.CheckAndCorrectName(name, true) });
                }
            }
            ConfigView.File.SetConfig(new ViewDataFile
            {
                StrFieldSeparator = item.StrFieldSeparator,
                StrFieldLimiter = item.StrFieldLimiter,
                StrFieldLimiterNumeric = item.StrFieldLimiterNumeric,
                PanelInfoInBdxFile = item.PanelInfoInBdxFile,
                DataformatVariant = item.DataformatVariant,
                PrintOutFieldNames = item.PrintOutFieldNames,
                // SetConfig takes the lists by reference: the type texts and the loaded fields stay
                TypeStockFileList = ConfigView.File.TypeStockFileList,
                SourceList = ConfigView.File.SourceList,
                TargetList = targetList,
                SelectedSourceItem = null,
                SelectedTargetItem = null,
                SelectedStockFileTypIndex = item.SelectedStockFileTypIndex
            });

            ConfigView.Database.SetConfig(new ViewDataDatabase
            {
                StrDatabaseName = item.StrDatabaseName,
                DatabaseCount = item.DatabaseCount,
                StrDatabasenameProductionlist = item.StrDatabasenameProductionlist,
                NoTlfDatabase = item.NoTlfDatabase,
                DatabaseConnectionOdbc = item.DatabaseConnectionOdbc,
                DatabaseConnectionSql = item.DatabaseConnectionSql,
                StrDatabaseDriver = item.StrDatabaseDriver,
                StrDatabaseServer = item.StrDatabaseServer,
                StrDatabaseUser = item.StrDatabaseUser,
                StrDatabasePassword = item.StrDatabasePassword,
                DatabaseUseStoredProcedure = item.DatabaseUseStoredProcedure,
                // not stored in the profile: NoTlfDatabase forces it on
                AnalyseViaStockdata = item.NoTlfDatabase
            });

            ConfigView.Report.SetConfig(new ViewDataReport
            {
                EnterTimeRange = item.EnterTimeRange,
                RelativeTimeRange = item.RelativeTimeRange,
                RequestTimeRange = item.RequestTimeRange,
                ReportChaoticParts = item.ReportChaoticParts,
                ReportTypeParts = item.ReportTypeParts,
                ReportOffcuts = item.ReportOffcuts,
                NoReportFromInfeedToOutfeed = item.NoReportFromInfeedToOutfeed,
                StrReportTimeRange = item.StrReportTimeRange,
                ReportTimeRangeHours = item.ReportTimeRangeHours,
                ReportTimeRangeDays = item.ReportTimeRangeDays,
                GroupPanelcodesInReport = item.GroupPanelcodesInReport,
                ReportTimeFrom = item.ReportTimeFrom,
                ReportTimeTo = item.ReportTimeTo
            });
        }

        #endregion

        #region Navigation and language

        private void ShowView(string name)
        {
            // Any name other than the three handled here, including "Start" and null, falls
            // through to the start screen.
            switch (name)
            {
                case "File":
                    // the field list is read from the database once per session
                    if (ConfigView.File.SourceList == null || ConfigView.File.SourceList.Count == 0)
                    {
                        // A LoadSoureList result of 1 counts as connected; any other result sets
                        // IsConnected to false, and the file screen is shown anyway.
                        IsConnected = ConfigView.File.LoadSoureList(ConfigView.Database.GetConfig()) == 1;
                    }
                    CurrentView = ConfigView.File;
                    break;
                case "Database":
                    CurrentView = ConfigView.Database;
                    break;
                case "Report":
                    CurrentView = ConfigView.Report;
                    break;
                default:
                    CurrentView = ConfigView.Start;
                    break;
            }
        }

        /// <summary>
        /// Shows the language dialog; on OK the chosen culture becomes the thread culture and the
        /// language of the main window, whose change handler calls OnLanguageChanged.
        /// </summary>
        private void ShowLanguageDialog()
        {
            var languageModel = new LanguageModel(Thread.CurrentThread.CurrentUICulture.Name);
            // ShowDialog returns a nullable bool, so a closed or cancelled dialog (false or null)
            // leaves the culture unchanged.
            if (_DialogManager.ShowDialog<Views.LanguageView>(languageModel, this) == true
                && languageModel.SelectedLanguage != null
                && !string.IsNullOrEmpty(languageModel.SelectedLanguage.CultureName))
            {
                var culture = new CultureInfo(languageModel.SelectedLanguage.CultureName);
                // Both cultures are set: CurrentCulture for number and date formatting,
                // CurrentUICulture for the resource lookups in Resources.
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
                // the window that shows this model (Application.MainWindow is the splash screen, made first)
                DialogManager.FindOwnerWindow(this).Language = System.Windows.Markup.XmlLanguage.GetLanguage(culture.IetfLanguageTag);
            }
        }

        private static void ShutdownApplication()
        {
            // Shutdown returns control to the application, which then runs its exit handling.
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Translates the field names and the stock file types into the new language.
        /// </summary>
        public void OnLanguageChanged()
        {
            var items = new List<FileTableItem>();
            if (ConfigView.File.SourceList != null)
            {
                items.AddRange(ConfigView.File.SourceList);
            }
            if (ConfigView.File.TargetList != null)
            {
                items.AddRange(ConfigView.File.TargetList);
            }
            // an item moved to the target list is the same object as in the source list
            items = items.Distinct().ToList();

            // Database names are captured while the old translation table is still in place, then
            // mapped back to display names with the new table; rebuilding the table first would
            // leave old-language names that no longer match.
            var databaseNames = items.Select(i => GlobDef.CheckAndCorrectName(i.RowName, false)).ToList();
            GlobDef.InitTranslationTable();
            for (int i = 0; i < items.Count; i++)
            {
                // The items are changed in place, so the source and target lists show the new
                // names without the collections being rebuilt.
                items[i].RowName = GlobDef.CheckAndCorrectName(databaseNames[i], true);
            }

            var types = ConfigView.File.TypeStockFileList;
            // Only a list with exactly the four stock file types is translated; other lists are
            // left untouched.
            if (types != null && types.Count == 4)
            {
                // The selected index is captured before the four entries are replaced and set
                // again afterwards, so the chosen stock file type survives the new texts.
                int selected = ConfigView.File.SelectedStockFileTypIndex;
                types[0] = Resources.FileFormatBDX;
                types[1] = Resources.FileFormatCSV;
                types[2] = Resources.FileFormatEXCEL;
                types[3] = Resources.FileFormatDatabase;
                ConfigView.File.SelectedStockFileTypIndex = selected;
            }
        }

        #endregion

        #region Export

        /// <summary>
        /// The export of the shown profile: fills #TEMPSTAT, writes the stock file (BDX, CSV,
        /// Excel or database table), the in/out files and the report.
        /// </summary>
        public void StartMakeST()
        {
            // Any failure stops the remaining steps; files already written stay on disk, and the
            // progress display is not advanced to 100.
            try
            {
                // Progress values are 0, 10, 30, 50, 60, 70 and 100, so the bar grows even when
                // single steps are skipped.
                MakeProgressStep(0, Resources.MakeStTitle);
                ViewDataStart start = ConfigView.Start.GetConfig();
                ViewDataFile file = ConfigView.File.GetConfig();
                ViewDataDatabase database = ConfigView.Database.GetConfig();
                ViewDataReport report = ConfigView.Report.GetConfig();

                // The connection string comes from the current database screen; when it differs
                // from the last run, Connect closes the old connection and opens a new one.
                string connectionString = ModelBase.BuildConnectionString(database);
                OdbcConnection connection = Connect(connectionString);
                // The version is passed to TempStatistics, which only logs it.
                int version = GlobDef.GetDatabaseVersion(ModelBase.GetDatabaseName(database), connection);

                // #TEMPSTAT is only built when a stock file or the in/out files are wanted; the
                // report reads the movement table directly and does not need it.
                if (start.GenerateStockFile || start.CreateInOutFile)
                {
                    MakeProgressStep(10, "#TEMPSTAT");
                    // The constructor does all the work (drop, create, fill, optional statistics)
                    // on this connection; the object itself is not kept.
                    new TempStatistics(this, connectionString, version, "#TEMPSTAT", connection, start.AddStatisticData);
                    // SELECT * includes the three statistics columns when AddStatisticData is set,
                    // so GetRows can find them by name.
                    DataTable table = ReadTable(connection, "SELECT * FROM #TEMPSTAT");

                    // The table's columns carry database names, so the displayed target names are
                    // converted back before they are used as keys.
                    var targetColumns = (file.TargetList ?? new ObservableCollection<FileTableItem>())
                        .Select(t => GlobDef.CheckAndCorrectName(t.RowName, false)).ToList();
                    var writer = new StockFileWriter(file.StrFieldSeparator, file.StrFieldLimiter, file.StrFieldLimiterNumeric,
                        file.PrintOutFieldNames, file.DataformatVariant);

                    if (start.GenerateStockFile)
                    {
                        MakeProgressStep(30, start.StrStockFile);
                        // Panel info is requested only for index 0 (BDX); CSV, Excel and database
                        // get the plain column list.
                        IList<string> columns = StockFileWriter.ExportColumns(targetColumns,
                            file.SelectedStockFileTypIndex == 0 && file.PanelInfoInBdxFile, start.AddStatisticData);
                        // Index 2 writes Excel and index 3 writes a database table; 0 (BDX) and 1
                        // (CSV) both go through the text writer, which uses the separators set on
                        // the writer.
                        switch (file.SelectedStockFileTypIndex)
                        {
                            case 2:
                                writer.WriteExcel(start.StrStockFile, columns, GetRows(table.Select(), columns));
                                break;
                            case 3:
                                // Uses the same connection, because the statement copies from
                                // #TEMPSTAT, which exists only on it.
                                WriteDatabaseTable(connection, database.StrDatabasenameProductionlist, columns, table);
                                break;
                            default:
                                writer.WriteText(start.StrStockFile, columns, GetRows(table.Select(), columns));
                                break;
                        }
                    }

                    if (start.CreateInOutFile)
                    {
                        MakeProgressStep(50, start.StrInputFile);
                        // The in/out files never include the BDX panel info, regardless of the
                        // stock file type.
                        IList<string> columns = StockFileWriter.ExportColumns(targetColumns, false, start.AddStatisticData);
                        // DataTable.Select filters rows in memory; a row with both AnzahlEin and
                        // AnzahlAus above 0 appears in both files.
                        writer.WriteText(start.StrInputFile, columns, GetRows(table.Select("AnzahlEin > 0"), columns));
                        MakeProgressStep(60, start.StrOutputFile);
                        writer.WriteText(start.StrOutputFile, columns, GetRows(table.Select("AnzahlAus > 0"), columns));
                    }
                }

                // the report reads the movements, which a stock-only database does not have
                if (start.GenerateReportFile && !database.NoTlfDatabase)
                {
                    MakeProgressStep(70, start.StrReportFile);
                    DateTime from;
                    DateTime to;
                    // Derives the range from the report settings relative to the current time; the
                    // dialog below may still change it.
                    ReportTimeRange.Get(report, DateTime.Now, out from, out to);
                    // asked at run time; without user interface the entered range is used
                    if (report.RequestTimeRange && !SilentMode && !AskTimeRange(ref from, ref to))
                    {
                        MakeProgressStep(100, Resources.MakeStTitle);
                        return;
                    }
                    DataTable reportTable = ReadReport(connection, report, from, to);
                    // The report columns are taken from the query result, so the grouped and
                    // ungrouped reports each write their own set of columns.
                    var columns = reportTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
                    StockFileWriter.WriteReport(start.StrReportFile, columns, GetRows(reportTable.Select(), columns));
                }

                // Reached also when no file was selected at all; the export then only opens the
                // connection.
                MakeProgressStep(100, Resources.MakeStTitle);
            }
            catch (OdbcException ex)
            {
                IsConnected = false;
                ReportError(Resources.DatabaseError, ex);
            }
            catch (Exception ex)
            {
                ReportError(ex.Message, ex);
            }
        }

        /// <summary>
        /// The report query over the movement table: the time range and the part filters are
        /// parameters (in this order: from, to, no infeed to outfeed, chaotic, type, offcut as
        /// 0/1, the three part flags twice).
        /// </summary>
        internal static string ReportSql(bool grouped)
        {
            // Nine positional parameters. With chaotic 1, type 0 and offcut 0 the first group (?=0
            // AND ?=0 AND ?=0) is false, so only rows with Chaos = 1 pass; with all three at 0
            // every row in the time range passes. A 1 for the third parameter drops rows whose
            // VonBereich is 1 and whose NachBereich is 3.
            const string where =
                " FROM dbo.Bewegungen WHERE [Zeit] >= ? AND [Zeit] <= ? AND (? = 0 OR NOT ([VonBereich] = 1 AND [NachBereich] = 3))" +
                " AND ((? = 0 AND ? = 0 AND ? = 0) OR (? = 1 AND [Chaos] = 1) OR (? = 1 AND [Typteil] = 1) OR (? = 1 AND [Reststueck] = 1))";
            if (grouped)
            {
                // The grouped form sums Anzahl per Identnummer over the whole range and drops time
                // and areas.
                return "SELECT [Identnummer], SUM([Anzahl]) AS [Anzahl]" + where + " GROUP BY [Identnummer] ORDER BY [Identnummer]";
            }
            return "SELECT [Zeit], [Identnummer], [Anzahl], [VonBereich], [NachBereich]" + where + " ORDER BY [Zeit]";
        }

        /// <summary>
        /// Values of the rows in the order of the columns; LEERESPALTE and columns the table does
        /// not have give null.
        /// </summary>
        internal static IEnumerable<object[]> GetRows(IEnumerable<DataRow> rows, IList<string> columns)
        {
            // An iterator: rows are read only while the writer enumerates the result, so the
            // DataTable must stay alive until writing is done.
            foreach (DataRow row in rows)
            {
                var values = new object[columns.Count];
                for (int i = 0; i < columns.Count; i++)
                {
                    // For columns that are skipped the array slot keeps its default null, so the
                    // writer gets the same number of values for each row.
                    if (columns[i] != GlobDef.StrEmptyColumn && row.Table.Columns.Contains(columns[i]))
                    {
                        values[i] = row[columns[i]];
                    }
                }
                yield return values;
            }
        }

        private OdbcConnection Connect(string connectionString)
        {
            // A new connection is opened when none exists, when the last one is no longer open, or
            // when the connection string changed; a failing Open throws, and the old connection
            // has already been closed by then.
            if (_Connection == null || _Connection.State != ConnectionState.Open || _ConnectionString != connectionString)
            {
                CloseConnection();
                _Connection = new OdbcConnection(connectionString);
                _Connection.Open();
                _ConnectionString = connectionString;
            }
            // Set also when the open connection is reused.
            IsConnected = true;
            return _Connection;
        }

        private static DataTable ReadTable(OdbcConnection connection, string sql, params object[] values)
        {
            using (var command = new OdbcCommand(sql, connection))
            {
                foreach (var value in values)
                {
                    // ODBC parameters are positional, so the "?" name is ignored and the order of
                    // the values must match the placeholders in the SQL.
                    command.Parameters.AddWithValue("?", value);
                }
                var table = new DataTable();
                // An invariant locale makes the Select filters and comparisons on the table
                // independent of the thread culture, which the language dialog can change.
                table.Locale = CultureInfo.InvariantCulture;
                using (var adapter = new OdbcDataAdapter(command))
                {
                    adapter.Fill(table);
                }
                return table;
            }
        }

        private static DataTable ReadReport(OdbcConnection connection, ViewDataReport report, DateTime from, DateTime to)
        {
            int chaotic = report.ReportChaoticParts ? 1 : 0;
            int type = report.ReportTypeParts ? 1 : 0;
            int offcut = report.ReportOffcuts ? 1 : 0;
            // Each part flag occurs twice in ReportSql, once in the all-zero check and once in its
            // own term, so the three flags are passed twice in the same order.
            return ReadTable(connection, ReportSql(report.GroupPanelcodesInReport),
                from, to, report.NoReportFromInfeedToOutfeed ? 1 : 0, chaotic, type, offcut, chaotic, type, offcut);
        }

        /// <summary>
        /// Stock file of type database: the table MakeSTStock in the production list database
        /// (the connected database when no name is set) is replaced by the chosen columns.
        /// </summary>
        private static void WriteDatabaseTable(OdbcConnection connection, string databaseName, IList<string> columns, DataTable table)
        {
            // For example, a database name Prod gives [Prod].dbo.[MakeSTStock]; with no name the
            // table is created in the connected database.
            string prefix = string.IsNullOrEmpty(databaseName) ? string.Empty : QuoteName(databaseName) + ".";
            string tableName = prefix + "dbo." + QuoteName(StockTableName);
            // Only columns that exist in #TEMPSTAT are copied, each once; empty-column entries are
            // dropped because a database table cannot hold them.
            var selected = columns.Where(c => c != GlobDef.StrEmptyColumn && table.Columns.Contains(c)).Distinct().Select(QuoteName).ToList();
            if (selected.Count == 0)
            {
                // With no usable column left, all columns of #TEMPSTAT are copied.
                selected.Add("*");
            }
            string sql = string.Format(CultureInfo.InvariantCulture,
                "IF OBJECT_ID(?) IS NOT NULL DROP TABLE {0}; SELECT {1} INTO {0} FROM #TEMPSTAT", tableName, string.Join(", ", selected));
            using (var command = new OdbcCommand(sql, connection))
            {
                // OBJECT_ID gets the unquoted name, for example Prod.dbo.MakeSTStock, as a
                // parameter, while the DROP and SELECT INTO use the quoted form.
                command.Parameters.AddWithValue("?", (string.IsNullOrEmpty(databaseName) ? string.Empty : databaseName + ".") + "dbo." + StockTableName);
                command.ExecuteNonQuery();
            }
        }

        private static string QuoteName(string name)
        {
            // Closing brackets are doubled so the name stays one identifier, for example a]b
            // becomes [a]]b].
            return "[" + name.Replace("]", "]]") + "]";
        }

        private bool AskTimeRange(ref DateTime from, ref DateTime to)
        {
            var dialog = new Views.TimeRangeDialog(from, to);
            // Any result other than true (cancel or close) leaves from and to unchanged and stops
            // the report.
            if (_DialogManager.ShowDialog(dialog, (object)this) != true)
            {
                return false;
            }
            from = dialog.From;
            to = dialog.To;
            return true;
        }

        private void MakeProgressStep(int value, string text)
        {
            // In silent mode no progress reaches the start screen, which may not be shown at all.
            if (!SilentMode)
            {
                ConfigView.Start.MakeProgressStep(value, text);
            }
        }

        private void ReportError(string text, Exception ex)
        {
            // Logged in every mode; the message box is added only with a user interface.
            _Logger.Error(text, ex);
            if (!SilentMode)
            {
                // The caller's text comes first, then a blank line and the exception message; for
                // database errors that is the resource text followed by the ODBC message.
                ShowError(text + "\n\n" + ex.Message);
            }
        }

        private void ShowError(string text)
        {
            // The dialog manager is passed so the message box can find its owner window.
            MiveTra.Base.UI.Windows.MessageBox.Show(text, Resources.MakeStTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, _DialogManager);
        }

        #endregion

        #region Destruction

        private void CloseConnection()
        {
            if (_Connection != null)
            {
                // Close is skipped when the connection is already closed, but Dispose always runs.
                if (_Connection.State != ConnectionState.Closed)
                {
                    _Connection.Close();
                }
                _Connection.Dispose();
                // Reset to null so that the next Connect opens a new connection instead of reusing
                // the disposed one.
                _Connection = null;
            }
        }

        public void Dispose()
        {
            CloseConnection();
            // Raises the change notification so bound views show the disconnected state.
            IsConnected = false;
        }

        #endregion
    }
}
