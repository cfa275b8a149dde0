/*
 * Backs the file-output configuration view. It holds separator and limiter strings, format flags,
 * the list of stock file types, and two column lists: SourceList of available fields and
 * TargetList of chosen fields in output order. LoadSoureList fills SourceList by pinging the
 * server, opening an ODBC connection, creating a TempStatistics on #TEMPSTAT, and reading that
 * result's column names plus one LEERESPALTE entry. The move commands copy, remove or reorder
 * entries in TargetList. SetConfig and GetConfig exchange all values with a ViewDataFile, and the
 * constructor builds a tooltip naming the SQL script that will be used.
 */
namespace RenraTo.MakeST.UI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using System.IO;
    using MiveTra.Base;
    using MiveTra.Base.UI.Windows;
    using MiveTra.Base.UI;
    using RenraTo.MakeST.UI.Configuration;
    using RenraTo.MakeST.UI.Properties;
    using System.Data.Odbc;
    using RenraTo.MakeST.UI.Data;
    using System.Net.NetworkInformation;
    using System.Data;
    using Microsoft.Win32;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Threading;

    public class ConfigurationFileModel : ModelBase
    {
        readonly MainModel _mainModel;
        readonly IDialogManager _dialogManager;
        string _strFieldSeparator = string.Empty;
        string _strFieldLimiter = string.Empty;
        string _strFieldLimiterNumeric = string.Empty;
        bool _panelInfoInBdxFile;
        bool _dataformatVariant;
        bool _printOutFieldNames;

        ObservableCollection<string> _typeStockFileList;
        string _description = string.Empty;
        public ObservableCollection<string> TargetListString { get; set; }

        ObservableCollection<FileTableItem> _sourceList;
        /// <summary>
        /// TargetList can share item instances with SourceList, because MoveToRight adds the
        /// selected source object itself rather than a new item.
        /// </summary>
        ObservableCollection<FileTableItem> _targetList;
        private FileTableItem _selectedSourceItem;
        private FileTableItem _selectedTargetItem;
        private int _selectedStockFileTypIndex;
        private string _btnToolTip = string.Empty;
        /// <summary>
        /// Set once in the constructor from the AV argument flag and not changed anywhere else in
        /// this class.
        /// </summary>
        private bool _listViewItemHeight;

        public string StrFieldSeparator
        {
            get
            {
                return _strFieldSeparator;
            }
            set
            {
                _strFieldSeparator = value;
                RaisePropertyChanged(() => StrFieldSeparator);
            }
        }

        public string StrFieldLimiter
        {
            get
            {
                return _strFieldLimiter;
            }
            set
            {
                _strFieldLimiter = value;
                RaisePropertyChanged(() => StrFieldLimiter);
            }
        }

        public string StrFieldLimiterNumeric
        {
            get
            {
                return _strFieldLimiterNumeric;
            }
            set
            {
                _strFieldLimiterNumeric = value;
                RaisePropertyChanged(() => StrFieldLimiterNumeric);
            }
        }

        public bool PanelInfoInBdxFile
        {
            get
            {
                return _panelInfoInBdxFile;
            }
            set
            {
                _panelInfoInBdxFile = value;
                RaisePropertyChanged(() => PanelInfoInBdxFile);
            }
        }

        public bool DataformatVariant
        {
            get
            {
                return _dataformatVariant;
            }
            set
            {
                _dataformatVariant = value;
                RaisePropertyChanged(() => DataformatVariant);
            }
        }

        public bool PrintOutFieldNames
        {
            get
            {
                return _printOutFieldNames;
            }
            set
            {
                _printOutFieldNames = value;
                RaisePropertyChanged(() => PrintOutFieldNames);
            }
        }
        

        public ObservableCollection<string> TypeStockFileList
        {
            get
            {
                return _typeStockFileList;
            }
            set
            {
                _typeStockFileList = value;
                RaisePropertyChanged(() => TypeStockFileList);
            }
        }

        public ObservableCollection<FileTableItem> SourceList
        {
            get
            {
                return _sourceList;
                
            }
            set
            {
                _sourceList = value;
                RaisePropertyChanged(() => SourceList);

            }
        }

        public ObservableCollection<FileTableItem> TargetList
        {
            get
            {
                return _targetList;

            }
            set
            {
                _targetList = value;
                RaisePropertyChanged(() => TargetList);

            }
        }

        public FileTableItem SelectedSourceItem
        {
            get { return _selectedSourceItem; }
            set
            {
                _selectedSourceItem = value;
                RaisePropertyChanged(() => SelectedSourceItem);
            }
        }

        public FileTableItem SelectedTargetItem
        {
            get { return _selectedTargetItem; }
            set
            {
                _selectedTargetItem = value;
                RaisePropertyChanged(() => SelectedTargetItem);
            }
        }


        public int SelectedStockFileTypIndex
        {
            get { return _selectedStockFileTypIndex; }
            set
            {
                _selectedStockFileTypIndex = value;
                RaisePropertyChanged(() => SelectedStockFileTypIndex);
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public string BtnToolTip
        {
            get
            {
                return _btnToolTip;
            }
            set
            {
                _btnToolTip = value;
                RaisePropertyChanged(() => BtnToolTip);
            }
        }

        public bool ListViewItemHeight
        {
            get
            {
                return _listViewItemHeight;
            }
            set
            {
                _listViewItemHeight = value;
                RaisePropertyChanged(() => ListViewItemHeight);
            }
        }

        public ConfigurationFileModel(MainModel mainModel, IDialogManager dialogManager, Config config)
            : base(mainModel, dialogManager, config)
        {
            // ListViewItemHeight is false when the AV argument is true and true otherwise.
            if (BaseArguments.Arguments.AV == true)
            {
                ListViewItemHeight = false;
            }
            else
            {
                ListViewItemHeight = true;
            }

            _mainModel = mainModel;
            _dialogManager = dialogManager;
            // The collections are created here so they are not null after construction. SetConfig
            // later replaces them with the ViewDataFile's instances.
            SourceList = new ObservableCollection<FileTableItem>();
            TargetList = new ObservableCollection<FileTableItem>();
            TypeStockFileList = new ObservableCollection<string>();
            TargetListString = new ObservableCollection<string>();
            BtnToolTip = "";

            // These four entries are added in this fixed order, which determines their positions 0
            // to 3 until SetConfig swaps in another list.
            TypeStockFileList.Add(Properties.Resources.FileFormatBDX);
            TypeStockFileList.Add(Properties.Resources.FileFormatCSV);
            TypeStockFileList.Add(Properties.Resources.FileFormatEXCEL);
            TypeStockFileList.Add(Properties.Resources.FileFormatDatabase);
            // The tooltip is computed once, from the files present at construction. Adding or
            // removing a script later does not change it for this instance.
            GenerateToolTip();
        }

        /// <summary>
        /// Builds BtnToolTip from whichever create_maketemptable script is found. A script specific
        /// to the configuration number takes precedence over the standard one; if neither exists,
        /// the text names both paths that were looked for.
        /// </summary>
        private void GenerateToolTip()
        {
            var spText = "";
            // The same procedure and script as the button below runs.
            var spName = "MakeTempTable";
            var spNameCfg = "create_maketemptable";

            // Scripts are looked for in the process's current directory, or in the configured
            // Config path when the target environment is X_Production.
            string dirName = Directory.GetCurrentDirectory();

            //Nur auf dem SPS PFX
            if (MiveTra.Base.Path.TargetEnvironment == TargetMode.X_Production)
            {
                dirName = MiveTra.Base.Path.Config;
            }

            // The per-config script, for example create_maketemptable3.sql, takes precedence
            // over the standard create_maketemptable.sql.
            string storedProcedureNameConfig = string.Format(CultureInfo.InvariantCulture, "{0}\\{1}{2}.sql", dirName, spNameCfg, MainModel.ConfigNumber);
            // Example: with dirName Cfg and ConfigNumber 3, the two candidates are
            // Cfg\create_maketemptable3.sql and Cfg\create_maketemptable.sql.
            string storedProcedureNameStandard = string.Format(CultureInfo.InvariantCulture, "{0}\\{1}.sql", dirName, spNameCfg);

            // There are three cases. If neither file exists, the message gets both paths. If only
            // the standard file exists, it is used. The else branch covers every case where the
            // config file exists, including both files existing, so the config script wins
            // whenever it is present.
            if (!File.Exists(storedProcedureNameConfig) && !File.Exists(storedProcedureNameStandard))
            {
                // Kein SQL-File in Config- und in Standardordner vorhanden
                spText = string.Format(CultureInfo.InvariantCulture, Properties.Resources.ToolTipNoSP, storedProcedureNameConfig, storedProcedureNameStandard);
            }
            else if (!File.Exists(storedProcedureNameConfig) && File.Exists(storedProcedureNameStandard))
            {
                // Kein konfigurationsbasiertes SQL-File vorhanden -> Verwende das Standard-SQL-File
                spText = string.Format(CultureInfo.InvariantCulture, Properties.Resources.ToolTipStdSP, spName, storedProcedureNameStandard);
            }
            else
            {
                //Konfigurationsbasiertes SQL-File in Configfolder gefunden -> Verwende das konfigurationsbasiertes SQL-File
                spText = string.Format(CultureInfo.InvariantCulture, Properties.Resources.ToolTipCfgSP, spName, storedProcedureNameConfig);
            }

            BtnToolTip = spText;
        }

        /// <summary>
        /// Returns 0 for a null argument or missing connection data, 1 on success, -1 when the
        /// server does not answer a ping, -2 on an ODBC failure or a connection that is not open,
        /// and -3 on any other exception. SourceList is cleared only after the null check, so a
        /// null argument leaves the old entries in place.
        /// </summary>
        public int LoadSoureList(ViewDataDatabase database)
        {
            if (database == null)
            {
                return 0;
            }
            int retval = 1;
            SourceList.Clear();
            // Server is not among the required fields here. Missing name, user, password or driver
            // shows a message without a dialog manager and returns before any network access.
            if (string.IsNullOrEmpty(database.StrDatabaseName)
                || string.IsNullOrEmpty(database.StrDatabaseUser)
                || string.IsNullOrEmpty(database.StrDatabasePassword)
                || string.IsNullOrEmpty(database.StrDatabaseDriver))
            {
                MiveTra.Base.UI.Windows.MessageBox.Show(Properties.Resources.MissingDatabaseConnection, (IDialogManager)null);
                return 0;
            }

            string connectionString;
            string databaseName = database.StrDatabaseName;
            // Example: StrDatabaseName Stat with DatabaseCount 3 connects to Stat1. With a count
            // of 1 or less, the name is used unchanged.
            if (database.DatabaseCount > 1)
            {
                databaseName = string.Format(CultureInfo.InvariantCulture, "{0}1", database.StrDatabaseName);
            }

            // A 2-second timeout is set both in the string and on the connection object below, so
            // an unreachable database fails quickly instead of blocking the view.
            connectionString = string.Format(CultureInfo.InvariantCulture, "Driver={0};Server={1};Database={2};UID={3};PWD={4};Connection Timeout=2;MultipleActiveResultSets=True ",
                database.StrDatabaseDriver, database.StrDatabaseServer, databaseName,
                database.StrDatabaseUser, database.StrDatabasePassword);

            OdbcConnection conAdo = null;
            OdbcDataReader textReader = null;
            OdbcCommand dbCommand = null;
            Ping pingSender = null;

            try
            {
                pingSender = new Ping();
                // Only a host is pinged, so anything from the first backslash, comma or semicolon
                // onward is cut off. For example, srv01\SQLEXPRESS,1433 becomes srv01. A separator
                // at position 0 is not cut, because the checks require an index above 0.
                string strServerIp = database.StrDatabaseServer;
                if (strServerIp.IndexOf('\\') > 0)
                {
                    strServerIp = strServerIp.Substring(0, strServerIp.IndexOf('\\'));
                }

                if (strServerIp.IndexOf(',') > 0)
                {
                    strServerIp = strServerIp.Substring(0, strServerIp.IndexOf(','));
                }

                if (strServerIp.IndexOf(';') > 0)
                {
                    strServerIp = strServerIp.Substring(0, strServerIp.IndexOf(';'));
                }
                // The "." shorthand for the local server cannot be pinged by name, so it is
                // replaced with the loopback address.
                if (strServerIp == ".")
                {
                    strServerIp = "127.0.0.1";
                }
                PingReply reply = null;
                try
                {
                    // Any exception from Send is swallowed and leaves reply null. That is then
                    // treated like a failed ping, and the method returns -1.
                    reply = pingSender.Send(strServerIp, 2);  // Schicke einen Ping, und warte maximal 2ms)
                }
                catch (Exception)
                {
                }

                // The early returns inside the try still run the finally block, which disposes the
                // Ping.
                if (reply == null)
                {
                    // no Response -> no Network Connection
                    return -1;
                }
                else if (reply.Status != IPStatus.Success)
                {
                    // no Response -> no Network Connection
                    return -1;
                }
                conAdo = new OdbcConnection(connectionString);
                conAdo.ConnectionTimeout = 2;
                conAdo.Open();

                // A failed Open normally throws OdbcException and ends up as -2 in the catch. This
                // state check returns the same code for a connection that did not throw but is not
                // open.
                if (conAdo.State != ConnectionState.Open)
                {
                    return -2;
                }

				//Temp Table for BDX
                var version = GlobDef.GetDatabaseVersion(databaseName, conAdo);
                // The select below reads #TEMPSTAT over the same conAdo that TempStatistics
                // received. A #-prefixed table on SQL Server is visible only within its own
                // connection, so a second connection would not see it.
                TempStatistics tempTable = new TempStatistics(_mainModel, connectionString, version, "#TEMPSTAT", conAdo, false);
                dbCommand = new OdbcCommand(GlobDef.StrSqlSelectTEMP + " FROM #TEMPSTAT", conAdo);
                textReader = dbCommand.ExecuteReader();
                string fieldName = string.Empty;
                // Only the column names of the result are used, passed through
                // CheckAndCorrectName. No rows are read.
                for (int i = 0; i < textReader.FieldCount; i++)
                {
                    fieldName = GlobDef.CheckAndCorrectName(textReader.GetName(i), true);
                    FileTableItem source = new FileTableItem { RowName = fieldName };
                    SourceList.Add(source);
                }
                // After the real fields, one extra LEERESPALTE entry is always appended as the
                // last item of SourceList on success.
                fieldName = GlobDef.CheckAndCorrectName("LEERESPALTE", true);
                {
                    FileTableItem source = new FileTableItem { RowName = fieldName };
                    SourceList.Add(source);
                }

            }
            catch (OdbcException)
            {
                // ODBC errors give -2 without a message. Any other exception shows its full text
                // through the dialog manager and gives -3.
                retval = -2;
            }
            catch (Exception ex)
            {
                MiveTra.Base.UI.Windows.MessageBox.Show(ex.ToString(), _dialogManager);
                retval = -3;
            }
            finally
            {
                // Each object is released only if it was created, so a return after the ping or
                // the state check releases just what exists at that point.
                if (dbCommand != null)
                {
                    dbCommand.Dispose();
                }
                if (textReader != null)
                {
                    textReader.Close();
                }

                if (conAdo != null)
                {
                    conAdo.Close();
                }
                if (pingSender != null)
                {
                    pingSender.Dispose();
                }
            }
            return retval;
        }

        RelayCommand _GenerateStoredProcedureInventory;
        public RelayCommand GenerateStoredProcedureInventory
        {
            get
            {
                return _GenerateStoredProcedureInventory
                   ?? (_GenerateStoredProcedureInventory = new RelayCommand(
                   GenerateStoredProcedureInventoryExecute, GenerateStoredProcedureInventoryCanExecute)
                   );

            }

        }

        public void GenerateStoredProcedureInventoryExecute(object parameter)
        {
            // Identical to GenerateStoredProcedureCmd in ConfigurationDatabaseModel, which matches
            // the script named in BtnToolTip.
            this.GenerateStoredProcedure("create_maketemptable", "MakeTempTable");
        }

        public bool GenerateStoredProcedureInventoryCanExecute(object parameter)
        {
            return true;
        }

        RelayCommand _MoveUp;
        public RelayCommand MoveUp
        {
            get
            {
                return _MoveUp
                   ?? (_MoveUp = new RelayCommand(
                   MoveUpExecute, MoveUpCanExecute)
                   );

            }
        }
        public void MoveUpExecute(object parameter)
        {
            if (SelectedTargetItem != null)
            {
                // IndexOf finds the first occurrence, so when the same item was added twice, the
                // first copy moves. The top item stays put because moveIndex would be -1.
                int index = TargetList.IndexOf(SelectedTargetItem);
                int moveIndex = index - 1;
                if (moveIndex >= 0)
                {
                    TargetList.Move(index, moveIndex);
                }
            }
        }
        public bool MoveUpCanExecute(object parameter)
        {
            return true;
        }

        RelayCommand _MoveDown;
        public RelayCommand MoveDown
        {
            get
            {
                return _MoveDown
                   ?? (_MoveDown = new RelayCommand(
                   MoveDownExecute, MoveDownCanExecute)
                   );

            }
        }
        public void MoveDownExecute(object parameter)
        {
            if (SelectedTargetItem != null)
            {
                int index = TargetList.IndexOf(SelectedTargetItem);
                int moveIndex = index + 1;
                // Example: in a three-item list, the item at index 2 gives moveIndex 3, which
                // fails the Count check, so the last item stays last.
                if ((moveIndex < TargetList.Count) && (moveIndex >= 0))
                {
                    TargetList.Move(index, moveIndex);
                }
            }
        }
        public bool MoveDownCanExecute(object parameter)
        {
            return true;
        }

        RelayCommand _MoveToRight;
        public RelayCommand MoveToRight
        {
            get
            {
                return _MoveToRight
                   ?? (_MoveToRight = new RelayCommand(
                   MoveToRightExecute, MoveToRightCanExecute)
                   );

            }

        }
        public void MoveToRightExecute(object parameter)
        {
            if (SelectedSourceItem != null)
            {
                // The source item stays in SourceList. Repeated clicks add the same instance
                // again, so TargetList can hold duplicates.
                TargetList.Add(SelectedSourceItem);
            }
        }
        public bool MoveToRightCanExecute(object parameter)
        {
            return true;
        }

        RelayCommand _MoveToLeft;
        public RelayCommand MoveToLeft
        {
            get
            {
                return _MoveToLeft
                   ?? (_MoveToLeft = new RelayCommand(
                   MoveToLeftExecute, MoveToLeftCanExecute)
                   );

            }

        }

        public void MoveToLeftExecute(object parameter)
        {
            if (SelectedTargetItem != null)
            {
                // Remove takes out only the first occurrence of the instance and leaves SourceList
                // untouched.
                TargetList.Remove(SelectedTargetItem);
            }
        }
        public bool MoveToLeftCanExecute(object parameter)
        {
            return true;
        }

        public void SetConfig(ViewDataFile file)
        {
            Description = string.Format(CultureInfo.InvariantCulture, "{0} - {1}",
                                                                MainModel.ConfigNumber, MainModel.ConfigName);
            StrFieldSeparator = file.StrFieldSeparator;
            StrFieldLimiter = file.StrFieldLimiter;
            StrFieldLimiterNumeric = file.StrFieldLimiterNumeric;
            PanelInfoInBdxFile = file.PanelInfoInBdxFile;
            DataformatVariant = file.DataformatVariant;
            PrintOutFieldNames = file.PrintOutFieldNames;
            // The list filled in the constructor with the four file formats is replaced by the
            // ViewDataFile's list, as are both column lists.
            TypeStockFileList = file.TypeStockFileList;
            SourceList = file.SourceList;
            TargetList = file.TargetList;
            SelectedSourceItem = file.SelectedSourceItem;
            SelectedTargetItem = file.SelectedTargetItem;
            SelectedStockFileTypIndex = file.SelectedStockFileTypIndex;
        }

        public ViewDataFile GetConfig()
        {
            // The current collection and item instances are passed in, not copies made here, so
            // later edits in the view act on the same collections.
            var file = new ViewDataFile
            {
                StrFieldSeparator = StrFieldSeparator,
                StrFieldLimiter = StrFieldLimiter,
                StrFieldLimiterNumeric = StrFieldLimiterNumeric,
                PanelInfoInBdxFile = PanelInfoInBdxFile,
                DataformatVariant = DataformatVariant,
                PrintOutFieldNames = PrintOutFieldNames,
                TypeStockFileList = TypeStockFileList,
                SourceList = SourceList,
                TargetList = TargetList,
                SelectedSourceItem = SelectedSourceItem,
                SelectedTargetItem = SelectedTargetItem,
                SelectedStockFileTypIndex = SelectedStockFileTypIndex,
            };

            return file;
            
        }
    }
}
