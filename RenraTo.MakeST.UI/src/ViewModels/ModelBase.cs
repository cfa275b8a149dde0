using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

using MiveTra.Base;
using MiveTra.Base.UI;
using MiveTra.Base.UI.Windows;
using RenraTo.MakeST.UI.Configuration;
using RenraTo.MakeST.UI.Properties;

namespace RenraTo.MakeST.UI.ViewModels
{
    /// <summary>
    /// Common base of the four screen models: the edited configuration, the main model and the
    /// creation of the stored procedure from its SQL script.
    /// </summary>
    public abstract class ModelBase : NotifyPropertyChangedBase
    {
        #region Fields

        private readonly IDialogManager _DialogManagerBase;

        #endregion

        #region Constructor

        protected ModelBase(MainModel mainModel, IDialogManager dialogManager, Config config)
        {
            this.MainModel = mainModel;
            this.Config = config;
            _DialogManagerBase = dialogManager;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The configuration file content the screens edit.
        /// </summary>
        public Config Config { get; private set; }

        /// <summary>
        /// The main model that owns this screen.
        /// </summary>
        public MainModel MainModel { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the script for the current configuration ({dir}\{scriptBase}{n}.sql), else the
        /// standard script ({dir}\{scriptBase}.sql), else null. Both candidates are handed back.
        /// dir is the working directory, or Path.Config on the production target (the same rule
        /// as the tooltip of the file screen).
        /// </summary>
        internal static string FindScript(string scriptBase, out string scriptConfig, out string scriptStandard)
        {
            string dirName = MiveTra.Base.Path.TargetEnvironment == TargetMode.X_Production
                ? MiveTra.Base.Path.Config
                : Directory.GetCurrentDirectory();
            scriptConfig = string.Format(CultureInfo.InvariantCulture, "{0}\\{1}{2}.sql", dirName, scriptBase, MainModel.ConfigNumber);
            scriptStandard = string.Format(CultureInfo.InvariantCulture, "{0}\\{1}.sql", dirName, scriptBase);
            if (File.Exists(scriptConfig))
            {
                return scriptConfig;
            }
            if (File.Exists(scriptStandard))
            {
                return scriptStandard;
            }
            return null;
        }

        /// <summary>
        /// Splits a script into the batches between its GO lines.
        /// </summary>
        internal static IList<string> SplitBatches(string script)
        {
            var batches = new List<string>();
            foreach (var part in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (!string.IsNullOrWhiteSpace(part))
                {
                    batches.Add(part.Trim());
                }
            }
            return batches;
        }

        /// <summary>
        /// Name of the database to connect to; with several databases the first one, "name1".
        /// </summary>
        internal static string GetDatabaseName(ViewDataDatabase database)
        {
            if (database.DatabaseCount > 1)
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}1", database.StrDatabaseName);
            }
            return database.StrDatabaseName;
        }

        /// <summary>
        /// The ODBC connection string, in the same form as the field list of the file screen uses.
        /// </summary>
        internal static string BuildConnectionString(ViewDataDatabase database)
        {
            return string.Format(CultureInfo.InvariantCulture, "Driver={0};Server={1};Database={2};UID={3};PWD={4};Connection Timeout=2;MultipleActiveResultSets=True ",
                database.StrDatabaseDriver, database.StrDatabaseServer, GetDatabaseName(database),
                database.StrDatabaseUser, database.StrDatabasePassword);
        }

        /// <summary>
        /// Runs the script of the stored procedure batch by batch over ODBC with the connection of
        /// the database screen and reports the result.
        /// </summary>
        protected void GenerateStoredProcedure(string scriptBase, string procName)
        {
            string scriptConfig;
            string scriptStandard;
            string script = FindScript(scriptBase, out scriptConfig, out scriptStandard);
            if (script == null)
            {
                ReportResult(string.Format(CultureInfo.InvariantCulture, Resources.ToolTipNoSP, scriptConfig, scriptStandard));
                return;
            }

            string connectionString = BuildConnectionString(MainModel.ConfigView.Database.GetConfig());
            try
            {
                using (var connection = new OdbcConnection(connectionString))
                {
                    connection.Open();
                    foreach (var batch in SplitBatches(File.ReadAllText(script)))
                    {
                        using (var command = new OdbcCommand(batch, connection))
                        {
                            command.ExecuteNonQuery();
                        }
                    }
                }
                ReportResult(string.Format(CultureInfo.InvariantCulture,
                    script == scriptConfig ? Resources.ToolTipCfgSP : Resources.ToolTipStdSP, procName, script));
            }
            catch (Exception ex)
            {
                _Logger.Error(Resources.DatabaseError, ex);
                ReportResult(Resources.DatabaseError + "\n" + ex.Message);
            }
        }

        /// <summary>
        /// Shows a result to the user, or only logs it in silent mode.
        /// </summary>
        protected void ReportResult(string text)
        {
            if (MainModel.SilentMode)
            {
                _Logger.Info(text);
                return;
            }
            ShowMessage(text);
        }

        private void ShowMessage(string text)
        {
            MiveTra.Base.UI.Windows.MessageBox.Show(text, Resources.MakeStTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information, _DialogManagerBase);
        }

        #endregion
    }
}
