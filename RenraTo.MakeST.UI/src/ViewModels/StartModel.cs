/*
 * Holds the state of a start page: run options as boolean flags, four file paths, a progress value
 * with its text, and a fixed list of ten numbered configurations. SetConfig loads all these values
 * from a ViewDataStart and GetConfig builds a new ViewDataStart from them. Changing
 * SelectedConfiguration passes the outgoing configuration number to the main model's
 * GetActiveConfig and the incoming one to its SetActiveConfig. OpenCommand runs a save-file dialog
 * that starts from the current path, filtered by dialog type. MakeProgressStep updates the
 * progress and lets the dispatcher process queued work, so bound controls can redraw during a long
 * run.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using MiveTra.Base.UI;
using MiveTra.Base.UI.Windows;
using RenraTo.MakeST.UI.Data;
using System.Collections.Generic;
using System.IO;
using System.Windows.Interop;

namespace RenraTo.MakeST.UI.ViewModels
{
    public class StartModel : ModelBase
    {
        /// <summary>
        /// Every setter below stores the value and raises PropertyChanged, even when the value is
        /// unchanged; none of them validates its input.
        /// </summary>
        private string _strDescribtion = string.Empty;
        private bool _generateStockFile;
        private bool _stockManualMaterial;
        private bool _stockAutomaticMaterial;
        private bool _stockLowerThanMin;
        private bool _stockZero;
        private bool _stockOffcuts;
        private bool _stockRawPart;
        private bool _bestandKannteile;
        private bool _noReservedJobs;
        private bool _reservierteAuftraegePlanbar;
        private bool _onlyReserveredJobs;
        private bool _createInOutFile;
        private bool _addStatisticData;
        private bool _generateReportFile;

        private string _strOutputFile = string.Empty;
        private string _strInputFile = string.Empty;
        private string _strStockFile = string.Empty;
        private string _strReportFile = string.Empty;

        private int _progressStep = 0;
        private string _progressText = string.Empty;

        private readonly IDialogManager _DialogManager;

        /// <summary>
        /// Kept for the configuration switch, the database query and the stock file type used to
        /// build the dialog filter.
        /// </summary>
        private MainModel _mainModel;
        private ObservableCollection<ConfigurationDescriptionItem> _ConfigurationList = new ObservableCollection<ConfigurationDescriptionItem>();
        private ConfigurationDescriptionItem _SelectedConfiguration;

        public StartModel(MainModel mainModel, IDialogManager dialogManager, Configuration.Config config)
            : base(mainModel, dialogManager, config)
        {
            this._DialogManager = dialogManager;
            this._mainModel = mainModel;
            // Builds exactly ten items numbered 1 to 10, so the item at list index k always has
            // Number k + 1; GetConfig depends on this to look items up by number.
            for (int i = 0; i < 10; i++)
            {
                ConfigurationDescriptionItem item = new ConfigurationDescriptionItem();
                item.Number = i + 1;

                // Only the first config item whose ConfigNumber matches is used; if none matches
                // or its description is null or empty, Description is not set.
                Configuration.ConfigItem run = Config.Items.Find(runner => runner.ConfigNumber == i + 1);
                // The label is the plain number text, for example "7", and does not depend on the
                // user's culture.
                item.Label = item.Number.ToString(CultureInfo.InvariantCulture);
                if (run != null && !string.IsNullOrEmpty(run.StrDescribtion))
                {
                    item.Description = run.StrDescribtion;
                }
                ConfigurationList.Add(item);
            }
        }

        #region Config fenster oben

        public string StrDescribtion
        {
            get { return _strDescribtion; }
            set
            {
                _strDescribtion = value;
                this.RaisePropertyChanged(() => StrDescribtion);
            }
        }
        public bool GenerateStockFile
        {
            get { return _generateStockFile; }
            set
            {
                _generateStockFile = value;
                this.RaisePropertyChanged(() => GenerateStockFile);
            }

        }
        public bool StockManualMaterial
        {
            get { return _stockManualMaterial; }
            set
            {
                _stockManualMaterial = value;
                this.RaisePropertyChanged(() => StockManualMaterial);
            }

        }
        public bool StockAutomaticMaterial
        {
            get { return _stockAutomaticMaterial; }
            set
            {
                _stockAutomaticMaterial = value;
                this.RaisePropertyChanged(() => StockAutomaticMaterial);
            }

        }

        public bool StockLowerThanMin
        {
            get { return _stockLowerThanMin; }
            set
            {
                _stockLowerThanMin = value;
                this.RaisePropertyChanged(() => StockLowerThanMin);
            }
        }

        public bool StockZero
        {
            get { return _stockZero; }
            set
            {
                _stockZero = value;
                this.RaisePropertyChanged(() => StockZero);
            }

        }
        public bool StockOffcuts
        {
            get { return _stockOffcuts; }
            set
            {
                _stockOffcuts = value;
                this.RaisePropertyChanged(() => StockOffcuts);
            }

        }

        public bool StockRawPart
        {
            get { return _stockRawPart; }
            set
            {
                _stockRawPart = value;
                this.RaisePropertyChanged(() => StockRawPart);
            }

        }
        public bool BestandKannteile
        {
            get { return _bestandKannteile; }
            set
            {
                _bestandKannteile = value;
                this.RaisePropertyChanged(() => BestandKannteile);
            }

        }
        public bool NoReservedJobs
        {
            get { return _noReservedJobs; }
            set
            {
                _noReservedJobs = value;
                this.RaisePropertyChanged(() => NoReservedJobs);
            }

        }
        public bool ReservierteAuftraegePlanbar
        {
            get { return _reservierteAuftraegePlanbar; }
            set
            {
                _reservierteAuftraegePlanbar = value;
                this.RaisePropertyChanged(() => ReservierteAuftraegePlanbar);
            }

        }
        public bool OnlyReserveredJobs
        {
            get { return _onlyReserveredJobs; }
            set
            {
                _onlyReserveredJobs = value;
                this.RaisePropertyChanged(() => OnlyReserveredJobs);
            }

        }
        public bool CreateInOutFile
        {
            get { return _createInOutFile; }
            set
            {
                _createInOutFile = value;
                this.RaisePropertyChanged(() => CreateInOutFile);
            }

        }
        public bool AddStatisticData
        {
            get { return _addStatisticData; }
            set
            {
                _addStatisticData = value;
                this.RaisePropertyChanged(() => AddStatisticData);
            }

        }
        public bool GenerateReportFile
        {
            get { return _generateReportFile; }
            set
            {
                _generateReportFile = value;
                this.RaisePropertyChanged(() => GenerateReportFile);
            }

        }

        // Fenster untern
        public string StrOutputFile
        {
            get { return _strOutputFile; }
            set
            {
                _strOutputFile = value;
                this.RaisePropertyChanged(() => StrOutputFile);
            }
        }

        public string StrInputFile
        {
            get { return _strInputFile; }
            set
            {
                _strInputFile = value;
                this.RaisePropertyChanged(() => StrInputFile);
            }
        }

        public string StrStockFile
        {
            get { return _strStockFile; }
            set
            {
                _strStockFile = value;
                this.RaisePropertyChanged(() => StrStockFile);
            }
        }

        public string StrReportFile
        {
            get { return _strReportFile; }
            set
            {
                _strReportFile = value;
                this.RaisePropertyChanged(() => StrReportFile);
            }
        }
        #endregion

        #region progress
        public int ProgressStep
        {
            get { return _progressStep; }
            set
            {
                _progressStep = value;
                this.RaisePropertyChanged(() => ProgressStep);
            }
        }
        public string ProgressText
        {
            get { return _progressText; }
            set
            {
                _progressText = value;
                this.RaisePropertyChanged(() => ProgressText);
            }
        }
        #endregion

        #region Datenbank abfragen

        public bool IsTlfDatabase
        {
            get
            {
                // True unless the main model's database settings report that no such database is
                // present; the value is read on every get and raises no change event.
                return !this._mainModel.ConfigView.Database.NoTlfDatabase;
            }
        }
        #endregion
        #region  Liste der Konfigurationen

        public ObservableCollection<ConfigurationDescriptionItem> ConfigurationList
        {
            get { return _ConfigurationList; }
            // The setter is private and is never called in this class, so the instance created at
            // construction is the one bound for the model's lifetime.
            private set
            {
                _ConfigurationList = value;
                this.RaisePropertyChanged(() => ConfigurationList);
            }
        }

        public ConfigurationDescriptionItem SelectedConfiguration
        {
            get { return _SelectedConfiguration; }
            set
            {
                // The outgoing item is handled before the field is replaced: its description is
                // copied into StrDescribtion and its number goes to GetActiveConfig, while
                // _SelectedConfiguration still points at it.
                if (_SelectedConfiguration != null)
                {
                    StrDescribtion = _SelectedConfiguration.Description;
                    this._mainModel.GetActiveConfig(_SelectedConfiguration.Number, true);
                }
                _SelectedConfiguration = value;
                // Selecting null clears the selection without activating any configuration.
                if (_SelectedConfiguration != null)
                {
                    this._mainModel.SetActiveConfig(_SelectedConfiguration.Number, true);
                }

                this.RaisePropertyChanged(() => SelectedConfiguration);

            }
        }

        #endregion

        #region neuer Command für  Dateinamen ..

        /// <summary>
        /// A no-op used only as the work item in MakeProgressStep.
        /// </summary>
        private Action EmptyDelegate = delegate() { };
        private RelayEditCommand _OpenCommand;
        public RelayEditCommand OpenCommand
        {
            get
            {
                // Created on the first get and reused for every later get.
                return _OpenCommand ?? (_OpenCommand = new RelayEditCommand(OnOpenExecute));
            }
        }

        /// <summary>
        /// Returns the path to store in the bound field: the chosen file name if the dialog is
        /// confirmed, otherwise the unchanged incoming value. The parameter must be a boxed
        /// DialogType, or the cast throws.
        /// </summary>
        private string OnOpenExecute(object actualValue, object parameter)
        {
            string Ext = string.Empty;
            DialogType DialogType = (DialogType)parameter;



            switch (DialogType)
            {
                case DialogType.InventoryFile:
                    // Index 0, 1 or 2 chooses a bdx, csv or xls filter; any other index leaves Ext
                    // empty.
                    switch (this._mainModel.ConfigView.File.SelectedStockFileTypIndex)
                    {
                        case 0: Ext = "BDX Dateien (*.bdx)|*.bdx"; break;
                        case 1: Ext = "CSV Dateien (*.csv)|*.csv"; break;
                        case 2: Ext = "Excel-Arbeitsmappe (.xls)|*.xls"; break;
                    }
                    break;
                case DialogType.ReportFile:
                    Ext = "Excel-Arbeitsmappe (.xls)|*.xls|CSV Dateien (*.csv)|*.csv";
                    break;
                // Input and output dialogs keep Ext empty and, below, get no filter at all.
                case DialogType.InputFile:
                    break;
                case DialogType.OutputFile:
                    break;
            }

            // A value that is not a string gives null, so a cancelled dialog then returns null.
            string strDir = actualValue as string;
            string strFile = string.Empty;
            string strDirNew;
            if (string.IsNullOrEmpty(strDir))
            {
                // With no current path the dialog opens in the temp folder and the file name stays
                // empty.
                strDirNew = System.IO.Path.GetTempPath();
            }
            else
            {
                strDirNew = strDir;
            }
            if (!string.IsNullOrEmpty(strDirNew))
            {
                if (!string.IsNullOrEmpty(strDir))
                {
                    // Splits at the last backslash, for example "C:\data\stock.v1.csv" gives the
                    // directory "C:\data\" and the file "stock.v1.csv".
                    int cut = strDir.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase);
                    // With no backslash, or only one at index 0, the whole value is kept as the
                    // initial directory and the file name stays empty.
                    if (cut > 0)
                    {
                        strDirNew = strDir.Substring(0, cut + 1);
                        strFile = strDir.Substring(cut + 1);
                        // Removes everything from the first dot, so "stock.v1.csv" becomes
                        // "stock"; a name starting with a dot, such as ".csv", is left as is
                        // because the index must be above 0.
                        if (strFile.Length > 0 && strFile.IndexOf(".", StringComparison.Ordinal) > 0)
                        {
                            strFile = strFile.Remove(strFile.IndexOf(".", StringComparison.Ordinal));
                        }
                    }
                }
            }
            var dialogdata = new FileDialogData
            {
                InitialDirectory = strDirNew,
                Features = FileDialogData.FeaturesModes.PreserveCurrentDirectory,
                FileName = strFile
            };

            // The filter only applies to the inventory and report dialogs; for the inventory
            // dialog it is skipped when the stock file type index is 3. Input and output dialogs
            // never get a filter. FilterIndex is 1-based, so the first entry is preselected.
            if (DialogType == DialogType.InventoryFile || DialogType == DialogType.ReportFile)
            {
                if (DialogType == DialogType.ReportFile || this._mainModel.ConfigView.File.SelectedStockFileTypIndex != 3)
                {
                    dialogdata.Filter = Ext;
                    dialogdata.FilterIndex = 1;
                }
            }
            // The dialog is modal on the application's main window; a null result counts as
            // cancelled.
            if (UIAdjustments.CurrentThreadDialogManager.FileDialog.SelectSaveFile(Application.Current.MainWindow, dialogdata).GetValueOrDefault())
            {
                strFile = dialogdata.FileName;
            }
            else
            {
                // On cancel the original value is returned, not the split directory, so the bound
                // path is not changed.
                strFile = strDir;
            }
            return strFile;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Sets every option, path and the description through the property setters, so each one
        /// raises its own change event; progress and selection are not touched.
        /// </summary>
        public void SetConfig(ViewDataStart start)
        {
            StrDescribtion = start.StrDescribtion;
            GenerateStockFile = start.GenerateStockFile;
            StockManualMaterial = start.StockManualMaterial;
            StockAutomaticMaterial = start.StockAutomaticMaterial;
            StockLowerThanMin = start.StockLowerThanMin;
            StockZero = start.StockZero;
            StockOffcuts = start.StockOffcuts;
            StockRawPart = start.StockRawPart;
            BestandKannteile = start.BestandKannteile;
            NoReservedJobs = start.NoReservedJobs;
            ReservierteAuftraegePlanbar = start.ReservierteAuftraegePlanbar;
            OnlyReserveredJobs = start.OnlyReserveredJobs;
            CreateInOutFile = start.CreateInOutFile;
            AddStatisticData = start.AddStatisticData;
            GenerateReportFile = start.GenerateReportFile;

            StrOutputFile = start.StrOutputFile;
            StrInputFile = start.StrInputFile;
            StrStockFile = start.StrStockFile;
            StrReportFile = start.StrReportFile;
        }

        /// <summary>
        /// The description is not taken from the StrDescribtion property; it is read from the
        /// selected list item instead.
        /// </summary>
        public ViewDataStart GetConfig()
        {
            var start = new ViewDataStart
            {
                GenerateStockFile = GenerateStockFile,
                StockManualMaterial = StockManualMaterial,
                StockAutomaticMaterial = StockAutomaticMaterial,
                StockLowerThanMin = StockLowerThanMin,
                StockZero = StockZero,
                StockOffcuts = StockOffcuts,
                StockRawPart = StockRawPart,
                BestandKannteile = BestandKannteile,
                NoReservedJobs = NoReservedJobs,
                ReservierteAuftraegePlanbar = ReservierteAuftraegePlanbar,
                OnlyReserveredJobs = OnlyReserveredJobs,
                CreateInOutFile = CreateInOutFile,
                AddStatisticData = AddStatisticData,
                GenerateReportFile = GenerateReportFile,
                StrOutputFile = StrOutputFile,
                StrInputFile = StrInputFile,
                StrStockFile = StrStockFile,
                StrReportFile = StrReportFile
            };
            // Without a selection, the description keeps whatever default ViewDataStart gives it.
            if (_SelectedConfiguration != null)
            {
                // Number maps to list index Number - 1, for example configuration 3 reads
                // ConfigurationList[2]; this holds only because the constructor fills the list in
                // order from 1 to 10.
                start.StrDescribtion = ConfigurationList.ElementAt(_SelectedConfiguration.Number - 1).Description;
            }
            return start;
        }

        /// <summary>
        /// Meant to be called from the thread that owns the bound controls, between the steps of a
        /// long operation that blocks that thread.
        /// </summary>
        public void MakeProgressStep(int val, string text)
        {
            ProgressStep = val;
            ProgressText = text;
            // A synchronous Invoke at Background priority returns only after the dispatcher has
            // run its queued work of higher priority, such as the binding updates, layout and
            // render caused by the two setters above, so the new progress shows before work
            // continues.
            Dispatcher.CurrentDispatcher.Invoke(EmptyDelegate, DispatcherPriority.Background);
        }

        #endregion
    }
}
