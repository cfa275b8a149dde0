/*
 * Reads single settings out of a SQL Server connection string with regular expressions, derives
 * related table names, and provisions logging tables. CreateOSTables opens a connection and runs
 * the HSPH patch in its own transaction. It then lists the existing base tables. Only when the
 * OS_-prefixed main table is missing does it call CreateOSTableWithPS.Execute, using credentials
 * pulled from the connection string. If that call returns false or throws, it falls back to
 * embedded scripts and stored procedures in a single transaction. Most failures go to the optional
 * error handler instead of propagating.
 */
using System;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using log4net.Core;
using log4net.Properties;
using log4net.Commands.Database;
using log4net.Util;
using System.Data;

namespace log4net.Util
{
    public static class SqlDatabase
    {
        /// <summary>
        /// Each setting regex captures from its keyword up to the next semicolon, excluding the
        /// semicolon. For example, it takes 'Initial Catalog = Logs' from 'Data Source=x;Initial
        /// Catalog = Logs;'. Matching is case-insensitive.
        /// </summary>
        static readonly Regex m_databaseRegex = new Regex("(?i:(initial[\\s]*catalog[^;]*))", RegexOptions.IgnoreCase);
        /// <summary>
        /// Greedy, so it removes everything up to the last '=' in a captured setting. 'Initial
        /// Catalog = Logs' becomes ' Logs' before Trim, and a value that contains '=' keeps only
        /// the text after its last '='.
        /// </summary>
        static readonly Regex m_equalsRegex = new Regex(".*[\\s]*=", RegexOptions.IgnoreCase);
        static readonly Regex m_userIdRegex = new Regex("(?i:(user[\\s]*id[^;]*))", RegexOptions.IgnoreCase);
        static readonly Regex m_passwordRegex = new Regex("(?i:(password[^;]*))", RegexOptions.IgnoreCase);
        static readonly Regex m_dataSourceRegex = new Regex("(?i:(data[\\s]*source[^;]*))", RegexOptions.IgnoreCase);
        static readonly Regex m_failoverPartnerRegex = new Regex("(?i:(failover[\\s]*partner[^;]*))", RegexOptions.IgnoreCase);
        static readonly Regex m_integratedSecurityRegex = new Regex("(?i:(integrated[\\s]*security[^;]*))", RegexOptions.IgnoreCase);

        /// <summary>
        /// Returns an empty string, not null, both for null input and when no Integrated Security
        /// setting exists. For example, 'Integrated Security=SSPI' yields 'SSPI'.
        /// </summary>
        public static string GetIntegratedSecurityFromConnectionString(string connectionString)
        {
            if (connectionString != null && m_integratedSecurityRegex.IsMatch(connectionString))
            {
                string s = m_integratedSecurityRegex.Match(connectionString).Value;
                s = m_equalsRegex.Replace(s, "").Trim();
                return s;
            }
            return "";
        }

        /// <summary>
        /// Null input gives null, but a missing Initial Catalog gives an empty string, because a
        /// failed Match has an empty Value.
        /// </summary>
        public static string GetDataBaseFromConnectionString(string connectionString)
        {
            if (connectionString == null) return null;

            string s = m_databaseRegex.Match(connectionString).Value;
            s = m_equalsRegex.Replace(s, "").Trim();
            return s;
        }

        /// <summary>
        /// Follows the same empty-string contract as GetIntegratedSecurityFromConnectionString.
        /// </summary>
        public static string GetFailoverPartnerFromConnectionString(string connectionString)
        {
            if (connectionString != null && m_failoverPartnerRegex.IsMatch(connectionString))
            {
                string s = m_failoverPartnerRegex.Match(connectionString).Value;
                s = m_equalsRegex.Replace(s, "").Trim();
                return s;
            }
            return "";
        }

        /// <summary>
        /// Null input gives null and a missing User ID gives an empty string. For example, 'User ID
        /// = app' yields 'app'.
        /// </summary>
        public static string GetUserNameFromConnectionString(string connectionString)
        {
            if (connectionString == null) return null;

            string s = m_userIdRegex.Match(connectionString).Value;
            s = m_equalsRegex.Replace(s, "").Trim();
            return s;
        }

        /// <summary>
        /// Cuts at the first '=' instead of the last, so 'Password=a=b' yields 'a=b' where the
        /// equals regex would give 'b'. With no match, IndexOf returns -1, so Substring(0) returns
        /// the empty string.
        /// </summary>
        public static string GetPasswordFromConnectionString(string connectionString)
        {
            if (connectionString == null) return null;

            string s = m_passwordRegex.Match(connectionString).Value;
            s = s.Substring(s.IndexOf('=') + 1).Trim();
            return s;
        }

        /// <summary>
        /// Null input gives null and a missing Data Source gives an empty string; the value is
        /// trimmed.
        /// </summary>
        public static string GetDataSourceFromConnectionString(string connectionString)
        {
            if (connectionString == null) return null;

            string s = m_dataSourceRegex.Match(connectionString).Value;
            s = m_equalsRegex.Replace(s, "").Trim();
            return s;
        }


        /// <summary>
        /// Adds or strips the OS_ prefix according to withOSExtension, case-insensitively and never
        /// doubled, then appends _Main if it is missing. 'Log' gives 'OS_Log_Main' with true and
        /// 'Log_Main' with false, and 'os_Log_main' with false gives 'Log_main'. tableName must be
        /// non-null.
        /// </summary>
        public static string GetMainLoggingTabName(string tableName, bool withOSExtension)
        {
            if (!withOSExtension)
            {
                if (tableName.StartsWith("OS_", StringComparison.InvariantCultureIgnoreCase))
                    tableName = tableName.Substring(3);
            }
            else
            {
                if (!tableName.StartsWith("OS_", StringComparison.InvariantCultureIgnoreCase))
                    tableName = "OS_" + tableName;
            }
            if (!tableName.EndsWith("_Main", StringComparison.InvariantCultureIgnoreCase))
                tableName += "_Main";
            return tableName;
        }

        /// <summary>
        /// Strips a leading OS_ and a trailing _Main, each at most once and case-insensitively. For
        /// example, 'OS_Log_Main' becomes 'Log'.
        /// </summary>
        public static string GetLoggingTabName(string tableName)
        {
            if (tableName.StartsWith("OS_", StringComparison.InvariantCultureIgnoreCase))
                tableName = tableName.Substring(3);
            if (tableName.EndsWith("_Main", StringComparison.InvariantCultureIgnoreCase))
                tableName = tableName.Substring(0, tableName.Length - 5);
            return tableName;
        }

        /// <summary>
        /// Does nothing for a null or empty name. For 'Log', loggingTable is 'OS_Log_Main',
        /// loggingTableMain is 'Log_Main' and bufferTable is 'Log'.
        /// </summary>
        public static void CreateOSTables(string ConnectionString, string tableName, IErrorHandler errorHandler)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                return;
            }

            string loggingTable = GetMainLoggingTabName(tableName, true);
            string loggingTableMain = GetMainLoggingTabName(tableName, false);
            string bufferTable = GetLoggingTabName(loggingTableMain);

            // The using block disposes the connection on every exit path.
            using (var database = new SqlConnection(ConnectionString))
            {
                try
                {
                    database.Open();
                }
                catch (Exception openException)
                {
                    // An open failure is reported, not rethrown. The state check below then skips
                    // all further work.
                    if (errorHandler != null) errorHandler.Error("Exception while opening databaseConnection", openException);
                }
                if (database != null && database.State == ConnectionState.Open)
                {

                    // Data source and catalog are used only for the CreateOSTableWithPS.Execute
                    // call.
                    string dataSource = GetDataSourceFromConnectionString(ConnectionString);
                    string dataBase = GetDataBaseFromConnectionString(ConnectionString);

                    IDbCommand dbCommand = null;
                    try
                    {

                        // Runs on every call, before the table check and whether or not tables are
                        // missing. Its failures are reported inside PatchHSPH and do not stop the
                        // steps below.
                        PatchHSPH(database, errorHandler);

                        dbCommand = database.CreateCommand();

                        dbCommand.CommandType = CommandType.Text;

                        // The names go into a table keyed on TABLE_NAME, so that Rows.Contains can
                        // look them up by primary key.
                        var existingTableNames = new DataSet("tableNames");
                        existingTableNames.Tables.Add("tables");
                        existingTableNames.Tables["tables"].Columns.Add("TABLE_NAME");
                        existingTableNames.Tables["tables"].PrimaryKey = new DataColumn[] { existingTableNames.Tables["tables"].Columns["TABLE_NAME"] };

                        if (database != null)
                        {
                            dbCommand.CommandText = "SELECT INFORMATION_SCHEMA.TABLES.TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE ='BASE TABLE'";
                            var dataAdapter = new SqlDataAdapter((SqlCommand)dbCommand);
                            dataAdapter.Fill(existingTableNames, "tables");
                        }


                        // Only the OS_-prefixed main table is checked; if it already exists,
                        // nothing is created.
                        if (!existingTableNames.Tables["tables"].Rows.Contains(loggingTable))
                        {

                            // Set only when both the CREATE_HSPH and CREATE_OS procedures already
                            // exist. It is passed negated to Execute and makes the fallback skip
                            // rerunning the creation scripts.
                            bool patchHsphTaken = false;
                            dbCommand.CommandText = "SELECT INFORMATION_SCHEMA.ROUTINES.ROUTINE_NAME FROM INFORMATION_SCHEMA.ROUTINES WHERE ROUTINE_TYPE = 'PROCEDURE' AND ROUTINE_NAME='CREATE_HSPH'";
                            // ExecuteScalar returns null when no row matches, which leaves storedP
                            // null.
                            string storedP = dbCommand.ExecuteScalar() as string;
                            if (storedP != null && storedP.ToUpper().Equals("CREATE_HSPH"))
                            {
                                dbCommand.CommandText = "SELECT INFORMATION_SCHEMA.ROUTINES.ROUTINE_NAME FROM INFORMATION_SCHEMA.ROUTINES WHERE ROUTINE_TYPE = 'PROCEDURE' AND ROUTINE_NAME='CREATE_OS'";
                                storedP = dbCommand.ExecuteScalar() as string;
                                if (storedP != null && storedP.ToUpper().Equals("CREATE_OS"))
                                {
                                    patchHsphTaken = true;
                                }
                            }

                            try
                            {
                                // A false result is turned into an exception so that both kinds of
                                // failure reach the same script fallback. The last argument is
                                // true unless both procedures were found.
                                if (!CreateOSTableWithPS.Execute(dataSource, dataBase, bufferTable, false, GetUserNameFromConnectionString(ConnectionString), GetPasswordFromConnectionString(ConnectionString), !patchHsphTaken))
                                    throw new NotSupportedException("OS table script failed");
                            }
                            catch (Exception psException)
                            {
                                // The fallback runs every step in one transaction on the same
                                // command, so a failure in any step rolls back all of them.
                                SqlTransaction tran = null;
                                try
                                {
                                    tran = database.BeginTransaction();
                                    dbCommand.Transaction = tran;

                                    // The first exception only goes to internal debug output, not
                                    // to the error handler.
                                    LogLog.Debug("", psException);
                                    string[] commandS;

                                    if (!patchHsphTaken)
                                    {
                                        // GO is a client-tool batch separator that the server does
                                        // not accept. Each script is therefore split on it, and
                                        // every non-empty piece runs as its own batch.
                                        commandS = Properties.Resources.Sql_Create_HSPH.Split(new string[] { "GO" }, StringSplitOptions.RemoveEmptyEntries);
                                        for (int i = 0; i < commandS.Length; i++)
                                        {
                                            dbCommand.CommandText = commandS[i];
                                            dbCommand.ExecuteNonQuery();
                                        }

                                        commandS = Properties.Resources.Sql_Create_OS.Split(new string[] { "GO" }, StringSplitOptions.RemoveEmptyEntries);
                                        for (int i = 0; i < commandS.Length; i++)
                                        {
                                            dbCommand.CommandText = commandS[i];
                                            dbCommand.ExecuteNonQuery();
                                        }
                                    }

                                    // Runs whether or not the scripts ran. It relies on the
                                    // procedure existing, either from those scripts or already in
                                    // the database.
                                    dbCommand.CommandType = CommandType.StoredProcedure;
                                    dbCommand.CommandText = "Create_HSPH";
                                    dbCommand.ExecuteNonQuery();

                                    dbCommand.CommandType = CommandType.StoredProcedure;
                                    dbCommand.CommandText = "Create_OS";
                                    // The main table name without the OS_ prefix, e.g. 'Log_Main',
                                    // is passed as @logTab.
                                    IDbDataParameter param = dbCommand.CreateParameter();
                                    param.ParameterName = "@logTab";
                                    param.DbType = DbType.String;
                                    param.Size = 255;
                                    param.Value = loggingTableMain;
                                    dbCommand.Parameters.Add(param);
                                    dbCommand.ExecuteNonQuery();


                                    tran.Commit();
                                }
                                catch (Exception e3)
                                {
                                    // Rollback errors are swallowed so that e3 is the failure
                                    // reported.
                                    if (tran != null)
                                        try
                                        {
                                            tran.Rollback();
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    if (errorHandler != null) errorHandler.Error("Exception while testingDatatables to database", e3);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The message carries the text of the last command set on dbCommand.
                        if (errorHandler != null) errorHandler.Error("Could not create database command [" + dbCommand.CommandText + "]", e);
                    }
                    // Dispose errors are ignored here; the connection itself is closed by the
                    // using block.
                    if (dbCommand != null)
                    {
                        try
                        {
                            dbCommand.Dispose();
                        }
                        catch
                        {
                        }
                        dbCommand = null;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the patch script batches and then the CREATE_HSPH_PATCH procedure in one
        /// transaction. Any failure rolls both back and is reported instead of propagating, so
        /// CreateOSTables goes on.
        /// </summary>
        private static void PatchHSPH(SqlConnection connection, IErrorHandler errorHandler)
        {
            SqlTransaction tran = null;
            try
            {
                tran = connection.BeginTransaction();
                using (SqlCommand sc = connection.CreateCommand())
                {
                    // While a local transaction is open on the connection, SqlClient requires
                    // every command to be enlisted in it.
                    sc.Transaction = tran;
                    string[] commandS = Properties.Resources.Sql_Create_HSPH_Patch.Split(new string[] { "GO" }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < commandS.Length; i++)
                    {
                        sc.CommandText = commandS[i];
                        sc.ExecuteNonQuery();
                    }
                }

                using (SqlCommand sc = connection.CreateCommand())
                {
                    sc.Transaction = tran;
                    sc.CommandType = CommandType.StoredProcedure;
                    sc.CommandText = "CREATE_HSPH_PATCH";
                    sc.ExecuteNonQuery();
                }

                tran.Commit();
            }
            catch (Exception e3)
            {
                if (tran != null)
                    try
                    {
                        tran.Rollback();
                    }
                    catch (Exception)
                    {
                    }
                if (errorHandler != null) errorHandler.Error("Exception while patching HSPH Script in database", e3);
            }
        }
    }
}
