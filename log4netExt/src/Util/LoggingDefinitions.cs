using System;
using System.IO;
using log4net.Interfaces;
using InstallationTarget = log4net.Util.ConstantDefinitions.InstallationTarget;

namespace log4net.Util {
    /// <summary>
    /// Folders of the MaR logging extension. Reads neither <see cref="Directories"/> nor
    /// <see cref="FileInfos"/> (their static constructors read these values).
    /// </summary>
    internal static class LoggingDefinitions {
        private static readonly string _MaRCommonDirectory =
            Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Fentavan Group"), "MaR");

        private static readonly string _MaRTmpDirectory = Path.Combine(Path.Combine(Path.GetTempPath(), "Fentavan Group"), "MaR");

        /// <summary>
        /// Base folder the rolling file appenders redirect into: the report data path of a
        /// PowerControl installation; null on AV installations (no redirect).
        /// </summary>
        internal static string MaRFentavanDefaultLoggingPath {
            get {
                switch (FentavanLoggingDefinitions.Instance.InstallationTarget) {
                    case InstallationTarget.PowerControlV1:
                        return FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV1.REPORTDATAPATH);
                    case InstallationTarget.PowerControlV2:
                        return FentavanVariables.GetValue(FentavanVariables.FentavanVariablesPowerControlV2.REPORTDATAPATH);
                    default:
                        return null;
                }
            }
        }

        internal static string SqlScriptsDirectory { get { return Path.Combine(_MaRCommonDirectory, "SqlScripts"); } }

        internal static string PsScriptsDirectory { get { return Path.Combine(_MaRCommonDirectory, "PsScripts"); } }

        internal static string MaRTmpBackupDirectory { get { return Path.Combine(_MaRTmpDirectory, "Backup"); } }

        internal static string MaRTmpUserApplicationDataDirectory { get { return Path.Combine(_MaRTmpDirectory, "UserApplicationData"); } }
    }
}
