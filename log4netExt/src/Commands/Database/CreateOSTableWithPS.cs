/*
 * Creates a logging table in SQL Server by running a PowerShell script in a new runspace. Both
 * Execute overloads follow the same path. Each first passes every script and SQL file, with its
 * embedded resource, to Scripting.CheckScriptActuality. It then switches the process working
 * directory to the script's folder, builds the command and runs it synchronously, and restores the
 * earlier directory in a finally block. One overload sends server, database and credentials; the
 * other sends the caller's connection and transaction. Each returns true on success, or logs the
 * script output with the exception and returns false.
 */
#region using

using log4net.Resources;
using log4net.Util;
using System;
using System.Data.SqlClient;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.IO;
using System.Reflection;
using System.Collections.ObjectModel;

#endregion using

namespace log4net.Commands.Database {
    internal static class CreateOSTableWithPS {
        #region internal methods

        /// <summary>
        /// Returns false rather than throwing for failures inside the try block, after logging
        /// them.
        /// </summary>
        internal static bool Execute(string server, string database, string logTab, bool trusted, string username, string password,
                                     bool importScripts) {
            // Initializing start probably (current) directory
            string currentDirectory = Directory.GetCurrentDirectory();

            // Scripting Create-Table-PowerShell
            string pathNameCreateTab = FileInfos.PS_CreateOSTable.FullName;

            // Check Scripting
            Assembly myAssembly = Assembly.GetAssembly(typeof(Properties.Resources));
            DirectoryInfo backup = new DirectoryInfo(LoggingDefinitions.MaRTmpBackupDirectory);
            // These checks run before the try block, so an exception here reaches the caller
            // instead of producing false.
            Scripting.CheckScriptActuality(myAssembly, FileInfos.PS_CreateOSTable, Properties.Resources.Create_OSTable, backup);
            Scripting.CheckScriptActuality(myAssembly, FileInfos.PS_CommonFunctions, Properties.Resources.Common_Functions, backup);
            Scripting.CheckScriptActuality(myAssembly, FileInfos.PS_VersionFunctions, Properties.Resources.Version_Functions, backup);
            Scripting.CheckScriptActuality(myAssembly, FileInfos.SQL_CreateOS, Properties.Resources.Sql_Create_OS, backup);
            Scripting.CheckScriptActuality(myAssembly, FileInfos.SQL_CreateHSPH, Properties.Resources.Sql_Create_HSPH, backup);

            Pipeline pipeline = null;
            // Captured before the switch, so the finally block can restore it even when the script
            // fails.
            string callDirectory = Directory.GetCurrentDirectory();
            try {
                // Create OSTable for loggin:

                // notice: binding must be given full paths due to
                // the changed working directory (see below)

                // prepare changed working directory for the called ps1 scripts
                Directory.SetCurrentDirectory(FileInfos.PS_CreateOSTable.Directory.FullName);
                // The working directory is process-wide, so other threads see the script folder as
                // current until the finally block resets it.
                LogLog.Debug(MethodBase.GetCurrentMethod().DeclaringType.Name + ": Setting workingDirectory to '" + Directory.GetCurrentDirectory() +
                                 "'");

                // create and open runspace
                Runspace runspace = RunspaceFactory.CreateRunspace();
                runspace.Open();

                // create command
                Command command = new Command(pathNameCreateTab);
                // PowerShell binds these by name, so each name must match a parameter declared by
                // the script.
                command.Parameters.Add("sqlServer", server);
                command.Parameters.Add("database", database);
                command.Parameters.Add("logTab", logTab);
                command.Parameters.Add("trusted", trusted);
                command.Parameters.Add("sqlScriptPathName", LoggingDefinitions.SqlScriptsDirectory);
                command.Parameters.Add("userName", username);
                command.Parameters.Add("password", password);
                command.Parameters.Add("importScripts", importScripts);

                // Builds a one-line record of the call for the debug log: the script path followed
                // by one bracketed pair per parameter, such as [(logTab) T1][(trusted) True].
                string commandLine = command.CommandText;
                foreach (CommandParameter parameter in command.Parameters) {
                    // The password is written as three asterisks, so it never reaches the debug
                    // log; every other value is written using its ToString text.
                    object value = parameter.Name == "password" ? "***" : parameter.Value;
                    commandLine += "[(" + parameter.Name + ") " + value + "]";
                }

                LogLog.Debug(MethodBase.GetCurrentMethod().DeclaringType.Name + ": Executing command: '" + commandLine + "'");

                // create pipeline and add command
                pipeline = runspace.CreatePipeline();
                pipeline.Commands.Add(command);

                // invoke the pipeline synchronously
                pipeline.Invoke();

                // dispose pipeline object
                pipeline.Dispose();

                runspace.Close();

                LogLog.Debug(MethodBase.GetCurrentMethod().DeclaringType.Name + ":  Created Table <" + logTab + ">;");
                // Success means only that Invoke returned without throwing; the script's output is
                // not inspected on this path.
                return true;
            }
            catch (Exception e) {
                StringWriter sw = new StringWriter();
                if (pipeline != null) {
                    // On failure, the script's remaining output is drained into the writer, one
                    // object per line, so the error log shows what the script printed. If the
                    // failure came before the pipeline was created, only the exception is logged.
                    Collection<PSObject> psOutputObjects = pipeline.Output.ReadToEnd();

                    foreach (PSObject line in psOutputObjects) {
                        sw.WriteLine(line.ToString());
                    }
                }

                LogLog.Error(sw.ToString(), e);
                return false;
            }
            finally {
                // Runs on both the success path and the failure path, putting back the directory
                // captured before the switch.
                Directory.SetCurrentDirectory(callDirectory);
            }
        }

        /// <summary>
        /// Takes the same steps as the overload above, but the caller's open connection and
        /// transaction objects are handed directly to the script as parameter values in place of
        /// server and credentials.
        /// </summary>
        internal static bool Execute(SqlConnection connection, SqlTransaction transaction, string logTab, bool importScripts) {
            // Initializing start probably (current) directory
            string currentDirectory = Directory.GetCurrentDirectory();

            // Scripting Create-Table-PowerShell
            string pathNameCreateTab = FileInfos.PS_CreateOSTable.FullName;

            // Check Scripting
            Assembly myAssembly = Assembly.GetAssembly(typeof(Properties.Resources));
            DirectoryInfo backup = new DirectoryInfo(LoggingDefinitions.MaRTmpBackupDirectory);
            Scripting.CheckScriptActuality(myAssembly, FileInfos.PS_CreateOSTable, Properties.Resources.Create_OSTable, backup);
            Scripting.CheckScriptActuality(myAssembly, FileInfos.PS_CommonFunctions, Properties.Resources.Common_Functions, backup);
            Scripting.CheckScriptActuality(myAssembly, FileInfos.PS_VersionFunctions, Properties.Resources.Version_Functions, backup);
            Scripting.CheckScriptActuality(myAssembly, FileInfos.SQL_CreateOS, Properties.Resources.Sql_Create_OS, backup);
            Scripting.CheckScriptActuality(myAssembly, FileInfos.SQL_CreateHSPH, Properties.Resources.Sql_Create_HSPH, backup);

            Pipeline pipeline = null;
            string callDirectory = Directory.GetCurrentDirectory();
            try {
                // Create OSTable for loggin:

                // notice: binding must be given full paths due to
                // the changed working directory (see below)

                // prepare changed working directory for the called ps1 scripts
                Directory.SetCurrentDirectory(FileInfos.PS_CreateOSTable.Directory.FullName);
                LogLog.Debug(MethodBase.GetCurrentMethod().DeclaringType.Name + ": Setting workingDirectory to '" + Directory.GetCurrentDirectory() +
                                 "'");

                // create and open runspace
                Runspace runspace = RunspaceFactory.CreateRunspace();
                runspace.Open();

                // create command
                Command command = new Command(pathNameCreateTab);
                command.Parameters.Add("sqlConnection", connection);
                command.Parameters.Add("sqlTransaction", transaction);
                command.Parameters.Add("logTab", logTab);
                command.Parameters.Add("sqlScriptPathName", LoggingDefinitions.SqlScriptsDirectory);
                command.Parameters.Add("importScripts", importScripts);

                string commandLine = command.CommandText;
                foreach (CommandParameter parameter in command.Parameters) {
                    // Every value, including the connection and transaction objects, is joined by
                    // string concatenation, so those objects appear as their ToString text.
                    commandLine += "[(" + parameter.Name + ") " + parameter.Value + "]";
                }

                LogLog.Debug(MethodBase.GetCurrentMethod().DeclaringType.Name + ": Executing command: '" + commandLine + "'");

                // create pipeline and add command
                pipeline = runspace.CreatePipeline();
                pipeline.Commands.Add(command);

                // invoke the pipeline synchronously
                pipeline.Invoke();

                // dispose pipeline object
                pipeline.Dispose();

                runspace.Close();

                LogLog.Debug(MethodBase.GetCurrentMethod().DeclaringType.Name + ":  Created Table <" + logTab + ">;");
                return true;
            }
            catch (Exception e) {
                StringWriter sw = new StringWriter();
                if (pipeline != null) {
                    Collection<PSObject> psOutputObjects = pipeline.Output.ReadToEnd();

                    foreach (PSObject line in psOutputObjects) {
                        sw.WriteLine(line.ToString());
                    }
                }

                LogLog.Error(sw.ToString(), e);
                return false;
            }
            finally {
                Directory.SetCurrentDirectory(callDirectory);
            }
        }

        #endregion internal methods
    }
}
