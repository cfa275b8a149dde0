/*
 * Locates the SQL and PowerShell setup scripts under the configured script directories. When the
 * class is first used, it hands each file, with its matching embedded resource and a backup
 * directory, to Scripting.CheckScriptActuality. The static properties then return the FileInfo
 * objects built during that step.
 */
using System;
using log4net.Resources;
using log4net.Properties;
using System.IO;
using System.Reflection;
namespace log4net.Util
{
    public static class FileInfos
    {
        /// <summary>
        /// The static constructor runs at most once per application domain, so this flag is read
        /// only once.
        /// </summary>
        private static bool initialized = false;

        private static FileInfo m_ps1_createOSTableScript;
        private static FileInfo m_ps1_commonFunctionsScript;
        private static FileInfo m_ps1_versionFunctionsScript;
        private static FileInfo m_sql_create_OS;
        private static FileInfo m_sql_create_HSPH;

        static FileInfos()
        {
            if(!initialized)
            {
                InitializeScriptingFiles();
                initialized = true;
            }
        }

        private static void InitializeScriptingFiles()
        {
            // The assembly that holds the Resources class is passed along with each script to the
            // check.
            Assembly resAssembly = Assembly.GetAssembly(typeof(log4net.Properties.Resources));

            m_sql_create_OS = new FileInfo(Path.Combine(LoggingDefinitions.SqlScriptsDirectory, "Create_OS.sql"));
            m_sql_create_HSPH = new FileInfo(Path.Combine(LoggingDefinitions.SqlScriptsDirectory, "Create_HSPH.sql"));
            m_ps1_createOSTableScript = new FileInfo(Path.Combine(LoggingDefinitions.PsScriptsDirectory, "Create-OSTables.ps1"));
            m_ps1_commonFunctionsScript = new FileInfo(Path.Combine(LoggingDefinitions.PsScriptsDirectory, "Common-Functions.ps1"));
            m_ps1_versionFunctionsScript = new FileInfo(Path.Combine(LoggingDefinitions.PsScriptsDirectory, "Version-Functions.ps1"));

            // One backup directory is shared by all five checks.
            DirectoryInfo backupDirectory = new DirectoryInfo(LoggingDefinitions.MaRTmpBackupDirectory);

            // An exception from any check escapes the static constructor, so every later access to
            // this class throws TypeInitializationException.
            Scripting.CheckScriptActuality(resAssembly, m_sql_create_OS, log4net.Properties.Resources.Sql_Create_OS, backupDirectory);
            Scripting.CheckScriptActuality(resAssembly, m_sql_create_HSPH, log4net.Properties.Resources.Sql_Create_HSPH, backupDirectory);
            Scripting.CheckScriptActuality(resAssembly, m_ps1_createOSTableScript, log4net.Properties.Resources.Create_OSTable, backupDirectory);
            Scripting.CheckScriptActuality(resAssembly, m_ps1_commonFunctionsScript, log4net.Properties.Resources.Common_Functions, backupDirectory);
            Scripting.CheckScriptActuality(resAssembly, m_ps1_versionFunctionsScript, log4net.Properties.Resources.Version_Functions, backupDirectory);
        }

        /// <summary>
        /// Returns the path object built at initialization; this property does not ensure the file
        /// exists.
        /// </summary>
        public static FileInfo PS_CreateOSTable
        {
            get { return m_ps1_createOSTableScript; }
        }

        public static FileInfo PS_CommonFunctions
        {
            get { return m_ps1_commonFunctionsScript; }
        }
        public static FileInfo PS_VersionFunctions
        {
            get { return m_ps1_versionFunctionsScript; }
        }
        public static FileInfo SQL_CreateOS
        {
            get { return m_sql_create_OS; }
        }
        public static FileInfo SQL_CreateHSPH
        {
            get { return m_sql_create_HSPH; }
        }
    }
}
