/*
 * Gathers the enums, property names and lookups used to find this program's folders, machine
 * numbers and registry settings. Most public members are marked obsolete with error set, so any
 * use fails to compile; they only forward to FentavanLoggingDefinitions.Instance, and the static
 * readonly ones take their values from that instance when the class's static fields are
 * initialized. The live work is done in the private FolderHelper. It reads the installation target
 * once from the registry, then for each request picks the matching FentavanVariables lookup and
 * keeps each non-null result in a static field.
 */
using System;
using System.Diagnostics;

namespace log4net.Util
{
  /// <summary>
  /// constant values are used all over the place
  /// program specific constants are defined here
  /// </summary>
    public static class ConstantDefinitions
    {
#region nested types
        /// <summary>
        /// Each value is resolved for the current installation target by
        /// FolderHelper.GetFolderPathInternal.
        /// </summary>
        public enum SpecialFolders
        {
            ScriptBaseDirectory,
            ReportingConfigDirectory,
            LoggingConfigBaseDirectory,
            SavedDataDirectory,
            FentavanLoggingPath
        }

        /// <summary>
        /// Parsed by name from the registry with case ignored. AV is the fallback when no usable
        /// value is found.
        /// </summary>
        public enum InstallationTarget
        {
            AV,
            PowerControlV1,
            PowerControlV2
        }

        /// <summary>
        /// Resolved by FolderHelper.GetEVValueInternal; on AV every one of them is an empty string.
        /// </summary>
        public enum EVVariable
        {
            GROUPNUMBER,
            MACHINENUMBER,
            PCNUMBER
        }
#endregion

        #region constant definitions processor specific
#region debugger specific
        /// <summary>
        /// is set to true, if running under 64bit OS, else false
        /// </summary>
        internal static bool Is64Bit { get { return (IntPtr.Size == 8); } }

#endregion

        #region Debug/Release specific
        /// <summary>
        /// Obsolete with error set to true, so any reference is a compile error, although the
        /// getter still forwards to the definitions instance.
        /// </summary>
        [Obsolete("Use log4net.Interfaces.FentavanLoggingDefinitions.Instance.FentavanMachineNumber", true)]
        public static string FentavanMachineNumber { get { return Interfaces.FentavanLoggingDefinitions.Instance.FentavanMachineNumber; } }
        [Obsolete("Use log4net.Interfaces.FentavanLoggingDefinitions.Instance.FentavanHostName", true)]
        public static string FentavanHostName { get { return Interfaces.FentavanLoggingDefinitions.Instance.FentavanHostName; } }
        [Obsolete("Use log4net.Interfaces.FentavanLoggingDefinitions.Instance.MaREnabled", true)]
        public static bool MaREnabled { get { return Interfaces.FentavanLoggingDefinitions.Instance.MaREnabled; } }

        /// <summary>
        /// Any call is a compile error, and the body only returns the repository's UniqueName.
        /// </summary>
        [Obsolete("Use IFentavanRepository.UniqueName instead", true)]
        public static string GetRegistryApplicationName(Repository.Hierarchy.FentavanHierarchy repository)
        {
            return repository.UniqueName;
        }

        /// <summary>
        /// ("App", "Inst") gives "App_Inst", and a null, empty or blank instance gives "App". The
        /// instance is trimmed only for the test, so " x" gives "App_ x".
        /// </summary>
        internal static string GetFentavanLogSubFolderName(string applicationName, string instanceName)
        {
            if (instanceName != null && !instanceName.Trim().Equals(""))
            {
                return applicationName + "_" + instanceName;
            }
            return applicationName;
        }

        [Obsolete("Use interface IFentavanLoggingDefinitions instead", true)]
        public static string GetEVValue(EVVariable variable)
        {
            return FolderHelper.GetEVValueInternal(variable);
        }

        /// <summary>
        /// Like GetEVValue above, this only forwards to FolderHelper, whose results are cached.
        /// </summary>
        [Obsolete("Use interface IFentavanLoggingDefinitions instead",true)]
        public static string GetFolderPath(SpecialFolders folder)
        {
            return FolderHelper.GetFolderPathInternal(folder);
        }
#endregion
      
     #region used directories, files and registry constants to access runtime PC configuration
     
       /* base path for setting logging specific registry items */
        [Obsolete("Use log4net.Interfaces.FentavanLoggingDefinitions.Instance.LoggingServiceRegPath", true)]
        public static readonly Microsoft.Win32.RegistryKey loggingServiceRegPath = Microsoft.Win32.Registry.LocalMachine;

        [Obsolete("Use FentavanLoggingDefinitions.Instance.RegistrySubKeyNameFentavanLoggingServiceConfig", true)]
        public static readonly string loggingServiceRegFolder = Interfaces.FentavanLoggingDefinitions.Instance.RegistryKeyNameFentavanLoggingServiceConfig;

        [Obsolete("Use log4net.Interfaces.FentavanLoggingDefinitions.Instance.RegistrySubKeyNameConfiguredLogger", true)]
        public static readonly string configuredLoggerRegFolder = Interfaces.FentavanLoggingDefinitions.Instance.RegistrySubKeyNameConfiguredLogger;
        [Obsolete("Use log4net.Interfaces.FentavanLoggingDefinitions.Instance.RegistrySubKeyNameUsedLogger", true)]
        public static readonly string usedLoggerRegFolder = Interfaces.FentavanLoggingDefinitions.Instance.RegistrySubKeyNameUsedLogger;

        // values for registry access
        [Obsolete("Use log4net.Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdLogFileName", true)]
        public static readonly string logFileKey = Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdLogFileName;

        [Obsolete("This property is not necessary for successfull logging and will be removed in next main release", true)]
        public static readonly string latestConfiguredKey = "latestConfigured";
        [Obsolete("Use log4net.Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdApplicationDirectory", true)]
        public static readonly string applicationDirectoryKey = Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdApplicationDirectory;
        [Obsolete("Use log4net.Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdProcessName", true)]
        public static readonly string processNameKey = Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdProcessName;
        [Obsolete("This property is not necessary for successfull logging and will be removed in next main release", true)]
        public static readonly string privateAllowedKey = "privateAllowed";
        [Obsolete("This property is not necessary for successfull logging and will be removed in next main release", true)]
        public static readonly bool privateAllowedValue = false;
        [Obsolete("Use log4net.Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdApplicationName", true)]
        public static readonly string applicationNameKey = Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdApplicationName;
        [Obsolete("Use log4net.Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdInstanceName", true)]
        public static readonly string instanceNameKey = Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdInstanceName;

        // names of log4net properties added in special formatter
        internal static readonly string applicationNameProperty = "applicationName";
        /// <summary>
        /// Together with the line above, these five names make up
        /// FentavanVariables.InternalDefinedProperties.
        /// </summary>
        internal static readonly string instanceNameProperty = "instanceName";
        internal static readonly string hostNameProperty = "hostName";
        internal static readonly string machineNumberProperty = "machineNumber";
        internal static readonly string loggingPathProperty = "loggingPath";

        [Obsolete("Use log4net.Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdMaRDisabled", true)]
        public static readonly string marDisabledProperty = Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdMaRDisabled;
        [Obsolete("Use log4net.Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdReportingConfigDirectory", true)]
        public static readonly string repConfigDirectoryProperty = Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdReportingConfigDirectory;
        [Obsolete("Use log4net.Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdInstallationTarget", true)]
        public static readonly string installationTargetProperty = Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdInstallationTarget;

        [Obsolete("This property is not necessary for successfull logging and will be removed in next main release", true)]
        public static readonly string repConfigSubDirectoryName = "ReportingConfiguration";

        [Obsolete("Use log4net.Interfaces.FentavanLoggingDefinitions.Instance.RefDateForDuration", true)]
        public static readonly DateTime refDateForDuration = Interfaces.FentavanLoggingDefinitions.Instance.RefDateForDuration;
#endregion
        #endregion
        #region private helper functions
    
        /// <summary>
        /// Each lookup result is kept in a static field once it is non-null. A null result is not
        /// cached, so that lookup runs again on the next call.
        /// </summary>
        private static class FolderHelper
        {
            private static string _ReportingConfigDirectory;
            private static string _ScriptBaseDirectory;
            private static string _LoggingConfigBaseDirectory;
            private static string _SavedDataBaseDirectory;
            private static string _DefaultLogBaseDirectory;
            /// <summary>
            /// A null here means the value has not been looked up yet. AV stores an empty string,
            /// which counts as looked up.
            /// </summary>
            private static string _GroupNumber = null;
            private static string _MachineNumber = null;
            private static string _PcNumber = null;

            /// <summary>
            /// Guards only the one-time read of the installation target. The folder and number
            /// caches are set without it.
            /// </summary>
            private static readonly object _LockVariable = new object();

            internal static string GetEVValueInternal(EVVariable variable)
            {
                switch (variable)
                {
                    case EVVariable.GROUPNUMBER:
                        // On AV the empty string is cached at once. On PowerControlV1 a missing
                        // variable gives null with a warning and is looked up again next time,
                        // while on PowerControlV2 it throws NullReferenceException out of this
                        // method. A target value outside the three names matches no case and also
                        // returns null.
                        if (_GroupNumber == null)
                        {
                            // The installation target is resolved first, and on first use that
                            // reads the registry.
                            switch (InstallationTargetInternal)
                            {
                                case InstallationTarget.PowerControlV1:
                                    _GroupNumber = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV1.GROUPNUMBER);
                                    break;
                                case InstallationTarget.PowerControlV2:
                                    _GroupNumber = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV2.GROUPNUMBER);
                                    break;
                                case InstallationTarget.AV:
                                    _GroupNumber = "";
                                    break;
                            }
                        }
                        return _GroupNumber;
                    case EVVariable.MACHINENUMBER:
                        // Follows the same scheme as the group number.
                        if( _MachineNumber == null )
                        {
                            switch (InstallationTargetInternal)
                            {
                                case InstallationTarget.PowerControlV1:
                                    _MachineNumber = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV1.MACHINENUMBER);
                                    break;
                                case InstallationTarget.PowerControlV2:
                                    _MachineNumber = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV2.MACHINENUMBER);
                                    break;
                                case InstallationTarget.AV:
                                    _MachineNumber = "";
                                    break;
                            }
                        }
                        return _MachineNumber;
                    case EVVariable.PCNUMBER:
                        if (_PcNumber == null)
                        {
                            switch (InstallationTargetInternal)
                            {
                                case InstallationTarget.PowerControlV1:
                                    _PcNumber = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV1.PCNUMBER);
                                    break;
                                case InstallationTarget.PowerControlV2:
                                    _PcNumber = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV2.PCNUMBER);
                                    break;
                                case InstallationTarget.AV:
                                    _PcNumber = "";
                                    break;
                            }
                        }
                        return _PcNumber;
                    // Reached only for an EVVariable value outside the three declared names.
                    default:
                        return null;
                }
            }


            /// <summary>
            /// Returns null for unknown folders, for FentavanLoggingPath on AV and when the
            /// reporting config key cannot be read.
            /// </summary>
            internal static string GetFolderPathInternal(SpecialFolders folder)
            {
                string ret;

                switch (folder)
                {
                    // Always the AV data path, whatever the installation target.
                    case SpecialFolders.LoggingConfigBaseDirectory:
                        if (_LoggingConfigBaseDirectory == null)
                        {
                            _LoggingConfigBaseDirectory = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesAV.DATAPATH);
                        }
                        ret = _LoggingConfigBaseDirectory;
                        break;
                    case SpecialFolders.SavedDataDirectory:
                        // Each target reads its own DATAPATH: on PowerControlV1 the machine path
                        // plus a1, on PowerControlV2 the machine path plus data, and on AV the
                        // common application data folder.
                        if( _SavedDataBaseDirectory == null )
                        {
                            switch (InstallationTargetInternal)
                            {
                                case InstallationTarget.AV:
                                    _SavedDataBaseDirectory = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesAV.DATAPATH);
                                    break;
                                case InstallationTarget.PowerControlV1:
                                    _SavedDataBaseDirectory = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV1.DATAPATH);
                                    break;
                                case InstallationTarget.PowerControlV2:
                                    _SavedDataBaseDirectory = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV2.DATAPATH);
                                    break;
                            }
                        }
                        ret = _SavedDataBaseDirectory;
                        break;
                    case SpecialFolders.FentavanLoggingPath:
                        if (_DefaultLogBaseDirectory == null)
                        {
                            switch (InstallationTargetInternal)
                            {
                                // AV has no logging path, so null is stored and the lookup repeats
                                // on every call, always giving null.
                                case InstallationTarget.AV:
                                    _DefaultLogBaseDirectory = null;
                                    break;
                                case InstallationTarget.PowerControlV1:
                                    _DefaultLogBaseDirectory = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV1.REPORTDATAPATH);
                                    break;
                                case InstallationTarget.PowerControlV2:
                                    _DefaultLogBaseDirectory = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV2.REPORTDATAPATH);
                                    break;
                            }
                        }
                        ret = _DefaultLogBaseDirectory;
                        break;
                    case SpecialFolders.ReportingConfigDirectory:
                        if (_ReportingConfigDirectory == null)
                        {
                            // Unlike the other folders, this one is read from the registry rather
                            // than from environment variables.
                            try
                            {
                                // Substring(1) drops the key name's first character before the key
                                // is opened under LocalMachine. A missing key leaves the cache
                                // null for a later retry, and a present key without the value
                                // falls back to the AV data path.
                                using (Microsoft.Win32.RegistryKey subKeyCurrent = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Interfaces.FentavanLoggingDefinitions.Instance.RegistryKeyNameFentavanLoggingServiceConfig.Substring(1)))
                                {
                                    if (subKeyCurrent != null)
                                    {
                                        _ReportingConfigDirectory = subKeyCurrent.GetValue(Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdReportingConfigDirectory) as string;

                                        if (_ReportingConfigDirectory == null)
                                        {
                                            // as fallback, one can use the same directory as DataPath, if there is no extra directory set in Register!
                                            _ReportingConfigDirectory = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesAV.DATAPATH);
                                        }
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                // A registry error is logged as a warning and gives null instead
                                // of being thrown.
                                LogLog.Warn("log4net.Util.ConstantDefinitions: reportingConfigDirectory konnte nicht ermittelt werden", exc);
                            }
                        }
                        ret = _ReportingConfigDirectory;
                       break;
                    case SpecialFolders.ScriptBaseDirectory:
                       if (_ScriptBaseDirectory == null)
                       {
                           switch (InstallationTargetInternal)
                           {
                               case InstallationTarget.AV:
                                   _ScriptBaseDirectory = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesAV.SCRIPTPATH);
                                   break;
                               case InstallationTarget.PowerControlV1:
                                   // PowerControlV1 has no script path variable, so its data path
                                   // serves as the script base.
                                   _ScriptBaseDirectory = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV1.DATAPATH);
                                   break;
                               case InstallationTarget.PowerControlV2:
                                   _ScriptBaseDirectory = FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV2.SCRIPTPATH);
                                   break;
                           }
                       }
                        ret = _ScriptBaseDirectory;
                        break;
                    default:
                        ret = null;
                        break;
                }
                return ret;
            }

            /// <summary>
            /// _TargetSpecified becomes true once, and after that _InstallationTarget stays the
            /// same for the rest of the process.
            /// </summary>
            private static bool _TargetSpecified = false;
            private static InstallationTarget _InstallationTarget;
            private static InstallationTarget InstallationTargetInternal
            {
                get
                {
                    // Double-checked locking: the common path reads the flag without a lock, and
                    // only the first callers take it. SetInstallationTarget takes the same lock
                    // again, which Monitor allows on the same thread.
                    if (!_TargetSpecified)
                    {
                        lock (_LockVariable)
                        {
                            if (!_TargetSpecified) SetInstallationTarget();
                        }
                    }
                    return _InstallationTarget;
                }
            }
            private static void SetInstallationTarget()
            {
                lock (_LockVariable)
                {
                    if (!_TargetSpecified)
                    {
                        //initialization
                        string installationTarget = "";

                        try
                        {
                            using (Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Interfaces.FentavanLoggingDefinitions.Instance.RegistryKeyNameFentavanLoggingServiceConfig.Substring(1)))
                            {
                                if (subKey != null)
                                {
                                    // A missing key leaves the empty string, and a missing or
                                    // non-string value gives null.
                                    installationTarget = subKey.GetValue(Interfaces.FentavanLoggingDefinitions.Instance.RegistryIdInstallationTarget) as string;
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            // Only the message is logged, and the empty string then leads to the
                            // AV fallback below.
                            LogLog.Warn(exc.Message);
                        }

                        try
                        {
                            try
                            {
                                // Case is ignored, so "powercontrolv2" gives PowerControlV2. Null
                                // or empty text makes Enum.Parse throw, which falls back to AV.
                                // Numeric text such as "1" parses to the enum value with that
                                // number.
                                _InstallationTarget = (InstallationTarget)Enum.Parse(typeof(InstallationTarget), installationTarget, true);
                            }
                            catch (Exception)
                            {
                                _InstallationTarget = InstallationTarget.AV;
                            }
                        }
                        finally
                        {
                            // Set in finally so that the lookup runs at most once per process,
                            // even if parsing fails.
                            _TargetSpecified = true;
                        }
                    }
                }
            }
        }
#endregion
    }
}
