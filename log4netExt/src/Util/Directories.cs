/*
 * Computes a set of data directories from the installation target and the registry, once per
 * application domain, and exposes them through static properties. The static constructor sets the
 * two folder-name parts and then calls InitializeConstants. That method derives the saved-data
 * folder and its import, export, SqlScripts and PsScripts subfolders, the user application-data
 * folder and the reporting configuration folder. Every public member is marked Obsolete with error
 * set to true, so any reference to one of them fails to compile.
 */
using System;
using System.IO;
using Microsoft.Win32;
using log4net.Config;
using log4net.Repository;
using log4net.Interfaces;
using InstallationTarget = log4net.Util.ConstantDefinitions.InstallationTarget;

namespace log4net.Util
{
    public sealed class Directories
    {
        #region private fields

        /// <summary>
        /// Folder-name parts; as readonly statics they can be set only by the static constructor.
        /// </summary>
        private static readonly string _FentavanCommonDataPathExtension;
        private static readonly string _MaRExtension;

        //---[MaR]---
        private static DirectoryInfo _MaR_SavedDataDirectory;/*Auto-initialized by  InitializeConstants*/
        private static DirectoryInfo _MaR_SavedImportDataDirectory;/*Auto-initialized by   InitializeConstants*/
        private static DirectoryInfo _MaR_SavedExportDataDirectory;/*Auto-initialized by   InitializeConstants*/
        private static DirectoryInfo _MaR_SavedSqlScriptsDirectory;/*Auto-initialized by   InitializeConstants*/
        private static DirectoryInfo _MaR_SavedPsScriptsDirectory;/*Auto-initialized by   InitializeConstants*/

        private static DirectoryInfo _MaR_ApplicationDataDirectory;/*Auto-initialized by   InitializeConstants*/
        private static DirectoryInfo _MaR_ReportingConfigDirectory;/*Auto-initialized by   InitializeConstants*/

        #endregion

        /// <summary>
        /// Private, so only code inside this class can create an instance; doing so recomputes
        /// every cached directory.
        /// </summary>
        private Directories()
        {
            InitializeConstants();
        }

        static Directories()
        {
            _FentavanCommonDataPathExtension = "Fentavan Group";
            _MaRExtension = "MaR";
            // Must follow the two assignments above, because both helpers combine paths with these
            // fields and Path.Combine throws on null.
            InitializeConstants();
        }

        private static void InitializeConstants()
        {
            // The saved-data folder is created here if it is missing; the four subfolders below
            // are only built from the path and are not created.
            string MaR_SavedDataDirectoryString = GetSavedDataDirectoryName();
            _MaR_SavedDataDirectory = new DirectoryInfo(MaR_SavedDataDirectoryString);
            _MaR_SavedImportDataDirectory = new DirectoryInfo(Path.Combine(MaR_SavedDataDirectoryString, "import"));
            _MaR_SavedExportDataDirectory = new DirectoryInfo(Path.Combine(MaR_SavedDataDirectoryString, "export"));
            _MaR_SavedSqlScriptsDirectory = new DirectoryInfo(Path.Combine(MaR_SavedDataDirectoryString, "SqlScripts"));
            _MaR_SavedPsScriptsDirectory = new DirectoryInfo(Path.Combine(MaR_SavedDataDirectoryString, "PsScripts"));

            _MaR_ApplicationDataDirectory = new DirectoryInfo(LoggingDefinitions.MaRTmpUserApplicationDataDirectory);
            string reportingConfigDirectoryString = GetReportingConfigDirectory();
            // Null when both the registry lookup and the fallback fail, so users of the reporting
            // directory must handle null.
            _MaR_ReportingConfigDirectory = reportingConfigDirectoryString != null ? new DirectoryInfo(reportingConfigDirectoryString) : null;

        }

        [Obsolete("This property is not necessary for successfull logging and moved to assembly Fentavan.LaRConfiguration", true)]
        public static DirectoryInfo MaR_SavedDataDirectory
        {
            get { return _MaR_SavedDataDirectory; }
        }

        [Obsolete("This property is not necessary for successfull logging and moved to assembly Fentavan.LaRConfiguration", true)]
        public static DirectoryInfo MaR_SavedImportDataDirectory
        {
            get { return _MaR_SavedImportDataDirectory; }
        }

        [Obsolete("This property is not necessary for successfull logging and moved to assembly Fentavan.LaRConfiguration", true)]
        public static DirectoryInfo MaR_SavedExportDataDirectory
        {
            get { return _MaR_SavedExportDataDirectory; }
        }

        [Obsolete("This property moved to log4net.Interfaces.MmrDefinitions", true)]
        public static DirectoryInfo MaR_SavedSqlScriptsDirectory
        {
            get { return _MaR_SavedSqlScriptsDirectory; }
        }

        [Obsolete("This property moved to log4net.Interfaces.MmrDefinitions", true)]
        public static DirectoryInfo MaR_SavedPsScriptsDirectory
        {
            get { return _MaR_SavedPsScriptsDirectory; }
        }

        [Obsolete("This property is not necessary for successfull logging and moved to assembly Fentavan.LaRConfiguration", true)]
        public static DirectoryInfo MaR_ApplicationDataDirectory
        {
            get { return _MaR_ApplicationDataDirectory; }
        }

        [Obsolete("This property moved to log4net.Interfaces.FentavanLoggingDefinitions", true)]
        public static DirectoryInfo MaR_ReportingConfigDirectory
        {
            get { return _MaR_ReportingConfigDirectory; }
        }

        /// <summary>
        /// This function will be called by the logging service ONLY
        /// </summary>
        /// <param name="applicationName"></param>
        /// <returns></returns>
        [Obsolete("This method is not necessary for successfull logging and moved to assembly Fentavan.LaRConfiguration", true)]
        public static string GetDefaultLogDirectory(string applicationName, string instanceName)
        {
            // Returns null rather than throwing when no default logging path is defined.
            string defaultLogDir = LoggingDefinitions.MaRFentavanDefaultLoggingPath;
            if (string.IsNullOrEmpty(defaultLogDir))
            {
                return null; //Check for failure!
            }

            try
            {
                string appLogFolderName = ConstantDefinitions.GetFentavanLogSubFolderName(applicationName, instanceName);

                // E.g. a default path D:\Logs and a subfolder name AppX give D:\Logs\AppX.
                string logfile = Path.Combine(defaultLogDir, appLogFolderName);
                return logfile;
            }
            catch (Exception e)
            {
                // Any failure while building the subfolder name is logged and reported as null.
                LogLog.Error("Could not generate defaultLogDirectory", e);
                return null;
            }
        }

        /// <summary>
        /// Reads the folder from HKEY_LOCAL_MACHINE first. If the key or value is missing, the
        /// value is not a string, or reading throws, it falls back to a folder under the common
        /// application data folder. It returns null only if that fallback also throws.
        /// </summary>
        private static string GetReportingConfigDirectory()
        {
            string reportingConfigDataDirectoryString = null;

            //---[Nachladen aus Registry]---
            try
            {
                using (RegistryKey reportingRegistryKey = Registry.LocalMachine.OpenSubKey(FentavanLoggingDefinitions.Instance.RegistryKeyNameFentavanLoggingServiceConfig.Substring(1)))//Strip the first backslash because KeyName is relative to HKEY_LOCAL_MACHINE
                {
                    if (reportingRegistryKey != null)
                    {
                        // 'as string' yields null for registry values of other types, which sends
                        // control on to the fallback.
                        reportingConfigDataDirectoryString = reportingRegistryKey.GetValue(FentavanLoggingDefinitions.Instance.RegistryIdReportingConfigDirectory) as string;
                        reportingRegistryKey.Close();
                    }
                }

                if (reportingConfigDataDirectoryString != null)
                    return reportingConfigDataDirectoryString;
            }
            catch (Exception e)
            {
                // Logged only as a warning, so the fallback still runs.
                LogLog.Warn("log4net.Util.Directories: ReportingConfigDirectory konnte nicht ermittelt werden", e);
            }
            //---[Fallback im Fehlerfall; Rechtigkeiten....]---
            try
            {
                string reportingConfigDataDirectory = Path.Combine(_FentavanCommonDataPathExtension, "ReportingConfiguration");
                // ensures the sub directory of CommonApplicationData
                FentavanLoggingDefinitions.EnsureSubFolderOfCommonAppDataForAllUsers(reportingConfigDataDirectory);

                // E.g. with the common application data folder C:\ProgramData, the result is
                // C:\ProgramData joined with the common data extension and ReportingConfiguration.
                reportingConfigDataDirectoryString = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), reportingConfigDataDirectory);
                return reportingConfigDataDirectoryString;
            }
            catch (Exception e)
            {
                LogLog.Warn("log4net.Util.Directories: ReportingConfigDirectory konnte nicht definiert werden.", e);
            }


            return null;
        }

        /// <summary>
        /// Picks a base folder by installation target, appends the MaR folder name and creates that
        /// folder if it is missing.
        /// </summary>
        private static string GetSavedDataDirectoryName()
        {
            string commonDataDirectoryString = null;
            switch (FentavanLoggingDefinitions.Instance.InstallationTarget)
            {
                case InstallationTarget.AV:
                    // For AV the MaR subfolder is ensured under the common application data
                    // folder, and the base is that folder plus the common data extension, so the
                    // final path is the folder just ensured.
                    FentavanLoggingDefinitions.EnsureSubFolderOfCommonAppDataForAllUsers(Path.Combine(_FentavanCommonDataPathExtension, _MaRExtension));
                    commonDataDirectoryString = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _FentavanCommonDataPathExtension);
                    break;
                case InstallationTarget.PowerControlV1:
                    commonDataDirectoryString = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV1.DATAPATH);
                    break;
                case InstallationTarget.PowerControlV2:
                    commonDataDirectoryString = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV2.DATAPATH);
                    break;
            }

            // A null base, from an unlisted target or a null variable value, makes Path.Combine
            // throw ArgumentNullException, which surfaces from the static constructor as a
            // TypeInitializationException.
            string MaR_SavedDataDirectoryString = Path.Combine(commonDataDirectoryString, _MaRExtension);
            try
            {
                if (!Directory.Exists(MaR_SavedDataDirectoryString))
                {
                    Directory.CreateDirectory(MaR_SavedDataDirectoryString);
                }
            }
            catch (System.Exception e)
            {
                // A creation failure is only logged; the path is still returned and used for the
                // subfolders.
                LogLog.Error(string.Format("Error creating directory {0}", MaR_SavedDataDirectoryString), e);
            }
            return MaR_SavedDataDirectoryString;
        }
    }
}
