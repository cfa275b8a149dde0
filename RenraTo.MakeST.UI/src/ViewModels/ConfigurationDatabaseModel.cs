/*
 * Holds one configuration's database connection settings as bindable properties for a WPF view.
 * SetConfig copies a ViewDataDatabase into the properties, the view then edits them, and GetConfig
 * builds a new ViewDataDatabase from their current values. Each setter stores its value and raises
 * a change notification. NoTlfDatabase also switches AnalyseViaStockdata on. Text inputs can be
 * checked through ValidationDatabaseCommand, which rejects more than 20 characters. A command
 * passes the create_maketemptable script name and the MakeTempTable procedure name to the
 * inherited GenerateStoredProcedure.
 */
namespace RenraTo.MakeST.UI.ViewModels
{
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;

    using MiveTra.Base;
    using MiveTra.Base.UI.Windows;
    using MiveTra.Base.UI;
    using RenraTo.MakeST.UI.Configuration;
    using RenraTo.MakeST.UI.Properties;
    using System.Data.Odbc;
    using RenraTo.MakeST.UI.Data;
    using System.Net.NetworkInformation;
    using Microsoft.Win32;
    using System.ComponentModel;
    using System.Windows.Threading;

    public class ConfigurationDatabaseModel : ModelBase
    {
        readonly MainModel _mainModel;
        string _strDatabaseName = string.Empty;
        /// <summary>
        /// Starts at 1. In ConfigurationFileModel.LoadSoureList, a count above 1 makes the
        /// connection use the database name with "1" appended.
        /// </summary>
        int _databaseCount = 1;
        string _strDatabasenameProductionlist = string.Empty;
        bool _noTlfDatabase;
        bool _databaseConnectionOdbc;
        /// <summary>
        /// SQL is the default connection kind and ODBC starts off. The two flags are stored
        /// independently; nothing in this class keeps them mutually exclusive.
        /// </summary>
        bool _databaseConnectionSql = true;
        string _strDatabaseDriver = string.Empty;
        string _strDatabaseServer = string.Empty;
        string _strDatabaseUser = string.Empty;
        string _strDatabasePassword = string.Empty;
        bool _DatabaseUseStoredProcedure;
        bool _analyseViaStockdata;

        string _description = string.Empty;
        MiveTra.Base.UI.UserRight _UserRightShowPassword;
        private string _DisplayHint;
        RelayValidationCommand _ValidationDatabaseCommand;


        public string StrDatabaseName
        {
            get
            {
                return _strDatabaseName;
            }
            set
            {
                _strDatabaseName = value;
                RaisePropertyChanged(() => StrDatabaseName);
            }
        }

        public int DatabaseCount
        {
            get
            {
                return _databaseCount;
            }
            set
            {
                _databaseCount = value;
                RaisePropertyChanged(() => DatabaseCount);
            }
        }

        public string StrDatabasenameProductionlist
        {
            get
            {
                return _strDatabasenameProductionlist;
            }
            set
            {
                _strDatabasenameProductionlist = value;
                RaisePropertyChanged(() => StrDatabasenameProductionlist);
            }
        }

        public bool NoTlfDatabase
        {
            get
            {
                return _noTlfDatabase;
            }
            set
            {
                _noTlfDatabase = value;
                // Turning this on forces AnalyseViaStockdata on, and AnalyseViaStockdata raises
                // its notification before this property does. Turning it off leaves
                // AnalyseViaStockdata as it was.
                if (value)
                {
                    AnalyseViaStockdata = true;
                }
                RaisePropertyChanged(() => NoTlfDatabase);
            }
        }

        public bool DatabaseConnectionOdbc
        {
            get
            {
                return _databaseConnectionOdbc;
            }
            set
            {
                _databaseConnectionOdbc = value;
                RaisePropertyChanged(() => DatabaseConnectionOdbc);
            }
        }

        public bool DatabaseConnectionSql
        {
            get
            {
                return _databaseConnectionSql;
            }
            set
            {
                _databaseConnectionSql = value;
                RaisePropertyChanged(() => DatabaseConnectionSql);
            }
        }

        public string StrDatabaseDriver
        {
            get
            {
                return _strDatabaseDriver;
            }
            set
            {
                _strDatabaseDriver = value;
                RaisePropertyChanged(() => StrDatabaseDriver);
            }
        }

        public string StrDatabaseServer
        {
            get
            {
                return _strDatabaseServer;
            }
            set
            {
                _strDatabaseServer = value;
                RaisePropertyChanged(() => StrDatabaseServer);
            }
        }

        public string StrDatabaseUser
        {
            get
            {
                return _strDatabaseUser;
            }
            set
            {
                _strDatabaseUser = value;
                RaisePropertyChanged(() => StrDatabaseUser);
            }
        }

        public string StrDatabasePassword
        {
            get
            {
                return _strDatabasePassword;
            }
            set
            {
                _strDatabasePassword = value;
                RaisePropertyChanged(() => StrDatabasePassword);
            }
        }

        public bool DatabaseUseStoredProcedure
        {
            get
            {
                return _DatabaseUseStoredProcedure;
            }
            set
            {
                _DatabaseUseStoredProcedure = value;
                RaisePropertyChanged(() => DatabaseUseStoredProcedure);
            }
        }

        public bool AnalyseViaStockdata
        {
            get
            {
                return _analyseViaStockdata;
            }
            set
            {
                _analyseViaStockdata = value;
                RaisePropertyChanged(() => AnalyseViaStockdata);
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

        public MiveTra.Base.UI.UserRight UserRightShowPassword
        {
            get
            {
                return _UserRightShowPassword;
            }
            set
            {
                _UserRightShowPassword = value;
                RaisePropertyChanged(() => UserRightShowPassword);
            }
        }

        public string DisplayHint
        {
            get
            {
                return _DisplayHint;
            }
            set
            {
                _DisplayHint = value;
                RaisePropertyChanged(() => DisplayHint);
            }
        }


        /// <summary>
        /// Only stores mainModel. Every setting keeps its field default until SetConfig runs.
        /// </summary>
        public ConfigurationDatabaseModel(MainModel mainModel, IDialogManager dialogManager, Config config)
            : base(mainModel, dialogManager, config)
        {
            _mainModel = mainModel;

            
        }

        public RelayValidationCommand ValidationDatabaseCommand
        {
            get
            {
                // The command is created on first access and then reused. It receives
                // DisplayHint's value at that moment, so a later DisplayHint is not passed to this
                // command instance.
                return _ValidationDatabaseCommand ?? (_ValidationDatabaseCommand = new RelayValidationCommand(
                    (value, originalValue) => OnValidateDatabase(value), DisplayHint)
                    );

            }
        }

        /// <summary>
        /// max 20txt limit for Database Name, Registrieung, ProductionList and Table Name
        /// </summary>
        ValidationResult OnValidateDatabase(object value)
        {
            // The check measures the value's ToString text. A 20-character name passes; a
            // 21-character one sets DisplayHint and returns an invalid result. A valid input does
            // not reset DisplayHint.
            if (value.ToString().Length > 20)
            {
                DisplayHint = "Text zu lang!!";
                return new ValidationResult(false, "zu lang!!");
            }
            return ValidationResult.ValidResult;
        }


        RelayCommand _GenerateStoredProcedure;
        /// <summary>
        /// Uses the same script and procedure names as GenerateStoredProcedureInventory in
        /// ConfigurationFileModel. CanExecute always returns true, so the command never disables
        /// its button.
        /// </summary>
        public RelayCommand GenerateStoredProcedureCmd
        {
            get
            {
                return _GenerateStoredProcedure
                   ?? (_GenerateStoredProcedure = new RelayCommand(
                   GenerateStoredProcedureExecute, GenerateStoredProcedureCanExecute)
                   );

            }

        }

        public void GenerateStoredProcedureExecute(object parameter)
        {
            this.GenerateStoredProcedure("create_maketemptable", "MakeTempTable");
        }

        public bool GenerateStoredProcedureCanExecute(object parameter)
        {
            return true;
        }


        public void SetConfig(ViewDataDatabase database)
        {
            // The description comes from MainModel, not from the database argument. For example,
            // ConfigNumber 3 and ConfigName Main give "3 - Main".
            Description = string.Format(CultureInfo.InvariantCulture, "{0} - {1}",
                                                                MainModel.ConfigNumber, MainModel.ConfigName);
            StrDatabaseName = database.StrDatabaseName;
            DatabaseCount = database.DatabaseCount;
            StrDatabasenameProductionlist = database.StrDatabasenameProductionlist;
            // NoTlfDatabase is assigned before AnalyseViaStockdata. If it is true, it first forces
            // AnalyseViaStockdata on, but the later assignment then stores the saved
            // AnalyseViaStockdata value, so that value wins even when it is false.
            NoTlfDatabase = database.NoTlfDatabase;
            DatabaseConnectionOdbc = database.DatabaseConnectionOdbc;
            DatabaseConnectionSql = database.DatabaseConnectionSql;
            StrDatabaseDriver = database.StrDatabaseDriver;
            StrDatabaseServer = database.StrDatabaseServer;
            StrDatabaseUser = database.StrDatabaseUser;
            StrDatabasePassword = database.StrDatabasePassword;
            DatabaseUseStoredProcedure = database.DatabaseUseStoredProcedure;
            AnalyseViaStockdata = database.AnalyseViaStockdata;
            
        }

        public ViewDataDatabase GetConfig()
        {
            // A new object is built on each call. Description, DisplayHint and
            // UserRightShowPassword are not part of it.
            var database = new ViewDataDatabase
            {
                StrDatabaseName = StrDatabaseName,
                DatabaseCount = DatabaseCount,
                StrDatabasenameProductionlist = StrDatabasenameProductionlist,
                NoTlfDatabase = NoTlfDatabase,
                DatabaseConnectionOdbc = DatabaseConnectionOdbc,
                DatabaseConnectionSql = DatabaseConnectionSql,
                StrDatabaseDriver = StrDatabaseDriver,
                StrDatabaseServer = StrDatabaseServer,
                StrDatabaseUser = StrDatabaseUser,
                StrDatabasePassword = StrDatabasePassword,
                DatabaseUseStoredProcedure = DatabaseUseStoredProcedure,
                AnalyseViaStockdata = AnalyseViaStockdata,
            };

            return database;
            
        }
    }

    

}
