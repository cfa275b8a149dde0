/*
 * Writes log4net events into a family of SQL tables whose names share one prefix: one row per
 * event goes into the _Main table, and each event property goes into a per-type side table keyed
 * by the main row's identity. Logger names, property keys and string values are interned in lookup
 * tables (_LoggerID, _KeyID, _String). Their ids are cached in bounded in-memory hashtables, so
 * repeated values cost no database round trip. ActivateOptions must run first: it opens the one
 * shared connection, builds and prepares a command per target table, then resets the caches and
 * creates the tables. SendBuffer then writes each event in its own transaction and retries a
 * failing event once with reset caches. With a SqlConnection, events carrying many properties have
 * those properties sent with SqlBulkCopy instead of one insert per property.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Management.Automation;

using log4net.Layout;
using log4net.Util;
using log4net.Core;
using log4net.Interfaces;
using System.Text.RegularExpressions;
using System.IO;
using System.Globalization;
using System.Security.Principal;
using System.Data.SqlClient;

namespace log4net.Appender
{
    /// <summary>
    /// Buffered appender that also accepts IUpdate values; all writes go through m_dbConnection and
    /// the command fields below, so those fields must be rebuilt together whenever the connection
    /// is replaced.
    /// </summary>
    public class AdoNetOSAppender : FilteredAppenderSkeleton, IAppenderUpdatable
    {

        /// <summary>
        /// Identity used to open the connection; InitializeDatabaseConnection impersonates it
        /// around Open, and ActivateOptions fills in the default provider's context when none was
        /// configured.
        /// </summary>
        private SecurityContext m_securityContext;

        /// <summary>
        /// Commands whose Prepare succeeded, kept so OnClose can dispose them;
        /// InitializeDatabaseCommands replaces the list and each initializer adds only its own
        /// prepared command.
        /// </summary>
        private List<IDbCommand> m_dbCommands = null;
        /// <summary>
        /// Upper bound on entries per id cache; GetRefFromHashedValue trims a cache once its count
        /// goes above this value.
        /// </summary>
        private int m_hashTableSize = 1000;
        /// <summary>
        /// Staging tables for SqlBulkCopy, created only on a SqlConnection by the matching command
        /// initializers; LogEventProperties clears their rows at the start of every event.
        /// </summary>
        private DataTable m_dataTableStringRef;
        private DataTable m_dataTableTime;
        private DataTable m_dataTableNum;

        /// <summary>
        /// The single connection shared by every command; it is null after a failed open or after
        /// OnClose, and SendBuffer writes nothing while it is null or not open.
        /// </summary>
        private IDbConnection m_dbConnection = null;
        /// <summary>
        /// Recomputed for every event in LogEventProperties; true when the event has more than 15
        /// properties, which selects the bulk copy path on a SqlConnection.
        /// </summary>
        private bool m_bulkInsert = false;

        /// <summary>
        /// Prepared commands, one per target table; any of them is null when creation, parameter
        /// setup or Prepare failed in its initializer.
        /// </summary>
        private IDbCommand m_dbCommand_OSMain = null;
        private IDbCommand m_dbCommand_OSNum = null;
        private IDbCommand m_dbCommand_OSString = null;
        private IDbCommand m_dbCommand_OSStringRef = null;
        private IDbCommand m_dbCommand_OSLoggerID = null;
        private IDbCommand m_dbCommand_OSKeyID = null;
        private IDbCommand m_dbCommand_SelectIdentity = null;
        private IDbCommand m_dbCommand_InsertCompleted = null;
        private IDbCommand m_dbCommand_OSTime = null;
        private IDbCommand m_dbCommand_OSUpdate = null;
        private IDbCommand m_dbCommandOSUpdateSelection = null;

        /// <summary>
        /// Also parsed by SqlDatabase for DatabaseName, ServerName and the credentials used by
        /// TestDatabaseExist, and passed to CreateOSTables.
        /// </summary>
        private string m_connectionString;
        private string m_connectionType;
        /// <summary>
        /// Second account for TestDatabaseExist; used only when the check with the connection
        /// string's own account does not find the database.
        /// </summary>
        private string m_fallbackUserName;
        private string m_fallbackPassword;
        /// <summary>
        /// SQL texts built by the CreateCommand methods from the current table names;
        /// InitializeDatabaseCommands rebuilds them before creating the commands that use them.
        /// </summary>
        private string m_commandInsert_OSMain;
        private string m_commandInsert_OSLoggerID;
        private string m_commandInsert_OSKeyID; 
        private string m_commandInsert_OSNum;
        private string m_commandInsert_OSTime;
        private string m_commandInsert_OSString;
        private string m_commandInsert_OSStringRef;
        private string m_commandUpdate_insertCompleted;
        private CommandType m_commandType;

        private bool m_useTransactions;
        private bool m_update;
        private bool m_reconnectOnError;
        /// <summary>
        /// Kind of timestamp written to InsertCompleted; it starts unspecified and CompleteInsert
        /// resolves it once from the parameter layouts, after which it keeps that value.
        /// </summary>
        private FentavanTimeStampLayout.DateTimeKindEnum m_insertedCompleteDateTimeKind = FentavanTimeStampLayout.DateTimeKindEnum.unspecified;

        /// <summary>
        /// Base table name; MainLoggingTabOS adds the "OS_" prefix and the OSTab properties append
        /// a suffix per table.
        /// </summary>
        private string m_mainLoggingTab;
        /// <summary>
        /// Gate for AddParameter: while false, AddParameter ignores every parameter it is given.
        /// </summary>
        private bool m_overrideParameters;
        /// <summary>
        /// Parameter name to source column, kept in step with m_parameters so AddParameter can
        /// detect a repeated name.
        /// </summary>
        private Dictionary<string, string> m_tableProperties;
        /// <summary>
        /// Value-to-id caches for property keys, logger names and string values; TestTablesExist
        /// replaces them with empty ones, and SendBuffer clears them after SQL error 547.
        /// </summary>
        private Hashtable m_keyIdHashTable;
        private Hashtable m_loggerIdHashTable;
        private Hashtable m_stringRefIdHashTable;
        private bool m_writePropertiesToXml;
        /// <summary>
        /// Set to true by ActivateOptions; every command initializer requires it, and SendBuffer
        /// uses it to choose the prepared-command path.
        /// </summary>
        protected bool m_usePreparedCommand;
        /// <summary>
        /// Ordered main-table parameters; their order fixes both the column list and the value list
        /// of the main insert.
        /// </summary>
        protected List<AdoNetOSAppenderParameter> m_parameters;
        /// <summary>
        /// IUpdate values gathered by AddUpdateValue; the constructor creates the list and
        /// AddUpdateValue recreates it if it is null.
        /// </summary>
        private ArrayList m_updateValues;

        /// <summary>
        /// Defaults: the OLE DB provider, transactions on and text commands. OverrideParameters is
        /// switched on only around SetStandardParameters so the four standard parameters get in,
        /// then switched off. A configuration must therefore set OverrideParameters to true before
        /// its own parameters for them to be added.
        /// </summary>
        public AdoNetOSAppender() : base()
        {
            // Assembly-qualified type name; ResolveConnectionType turns it into a Type and
            // InitializeDatabaseConnection instantiates it.
            ConnectionType = "System.Data.OleDb.OleDbConnection, System.Data, Version=1.0.3300.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
            m_useTransactions = true;
            m_commandType = CommandType.Text;
            m_parameters = new List<AdoNetOSAppenderParameter>();
            m_tableProperties = new Dictionary<string, string>();
            m_reconnectOnError = false;
            m_updateValues = new ArrayList();

            m_overrideParameters = true;
            SetStandardParameters();
            m_overrideParameters = false;
        }

        public string ConnectionString
        {
            get { return m_connectionString; }
            set { m_connectionString = value; }
        }

        /// <summary>
        /// Sets the account that checks whether the database exists when the account of
        /// the connection string cannot. Without it no second check is made.
        /// </summary>
        public string FallbackUserName
        {
            set { m_fallbackUserName = value; }
        }

        /// <summary>
        /// Sets the password of <see cref="FallbackUserName"/>.
        /// </summary>
        public string FallbackPassword
        {
            set { m_fallbackPassword = value; }
        }

        /// <summary>
        /// Gets or sets the type name of the <see cref="IDbConnection" />
        /// connection that should be created.
        /// </summary>
        /// <value>
        /// The type name of the <see cref="IDbConnection" /> connection that
        /// should be created.
        /// </value>
        /// <remarks>
        /// <para>
        /// The type name of the ADO.NET provider to use.
        /// </para>
        /// <para>
        /// The default is to use the OLE DB provider.
        /// </para>
        /// </remarks>
        public string ConnectionType
        {
            get { return m_connectionType; }
            set { m_connectionType = value; }
        }

        /// <summary>
        /// Limit per cache, not in total. Example: with 1000, a cache that reaches 1001 entries is
        /// trimmed on the next lookup, and an OrganizedHashtable is asked to trim with the figure
        /// 700.
        /// </summary>
        public int HashTableSize
        {
            set { m_hashTableSize = value; }
        }

        /// <summary>
        /// Parsed from ConnectionString on every read, so it follows any later change to the
        /// connection string.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                return SqlDatabase.GetDataBaseFromConnectionString(ConnectionString);
            }
        }

        /// <summary>
        /// Parsed from ConnectionString on every read; TestDatabaseExist connects to this server to
        /// list its databases.
        /// </summary>
        public string ServerName
        {
            get
            {
                return SqlDatabase.GetDataSourceFromConnectionString(ConnectionString);
            }
        }

        /// <summary>
        /// SQL text built by CreateCommandInsert_OSMain; an empty string means no parameters, which
        /// SendBuffer treats as the signal to use the layout-built statements instead.
        /// </summary>
        public string CommandInsert_OSMain
        {
            get { return this.m_commandInsert_OSMain; }
	    }

        public string CommandText_InsertCompleted
        {
            get { return this.m_commandUpdate_insertCompleted; }
        }

        public string CommandInsert_OSNum
        {
            get { return this.m_commandInsert_OSNum; }
        }

        public string CommandInsert_OSTime
        {
            get { return this.m_commandInsert_OSTime; }
        }

        /// <summary>
        /// Gets or sets the command type to execute.
        /// </summary>
        /// <value>
        /// The command type to execute, defaults to <see cref="CommandType.Text"/>
        /// </value>
        /// <remarks>
        /// <para>
        /// The command type to execute, defaults to <see cref="CommandType.Text"/>
        /// </para>
        /// </remarks>
        public CommandType CommandType
        {
            get { return m_commandType; }
            set { m_commandType = value; }
        }

        /// <summary>
        /// Use transactions
        /// </summary>
        /// <value>
        /// <c>true</c> if transactions should be used to insert events in a non-bulk
        /// mode; otherwise <c>false</c>.
        /// </value>
        /// <remarks>
        /// <para>
        /// Gets or sets a value that indicates whether transactions should be used 
        /// to insert events.
        /// </para>
        /// <para>
        /// When set a single transaction will be used to insert the buffered events
        /// into the database. Otherwise each event will be inserted without using
        /// an explicit transaction.
        /// </para>
        /// </remarks>
        public bool UseTransactions
        {
            get { return m_useTransactions; }
            set { m_useTransactions = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="SecurityContext"/> used to write to the database.
        /// </summary>
        /// <value>
        /// The <see cref="SecurityContext"/> used to write to the database.
        /// </value>
        /// <remarks>
        /// <para>
        /// The <see cref="SecurityContext"/> used to write to the database.
        /// </para>
        /// </remarks>
        public SecurityContext SecurityContext
        {
            get { return m_securityContext; }
            set { m_securityContext = value; }
        }

        /// <summary>
        /// reconnect bei error
        /// </summary>
        /// <value>
        /// <c>true</c> if the connection should be reopened on error.
        /// </value>
        /// <remarks>
        /// <para>
        /// reconnect on error
        /// </para>
        /// </remarks>
        public bool ReconnectOnError
        {
            get { return m_reconnectOnError; }
            set { m_reconnectOnError = value; }
        }
        
        /// <summary>
        /// Example: MainLoggingTab "App" gives "OS_App_Main"; MainLoggingTab "OS_App" also gives
        /// "OS_App_Main", because the prefix is added only once.
        /// </summary>
        public string OSTab_Main
        {
            get { return MainLoggingTabOS + "_Main"; }
        }
        
        public string OSTab_StringRef
        {
            get { return MainLoggingTabOS + "_StringRef"; }
        }
        
        public string OSTab_Time
        {
            get { return MainLoggingTabOS + "_Time"; }
        }
        
        public string OSTab_LoggerID
        {
            get { return MainLoggingTabOS + "_LoggerID"; }
        }
        
        public string OSTab_Num
        {
            get { return MainLoggingTabOS + "_Num"; }
        }
        
        public string OSTab_KeyID
        {
            get { return MainLoggingTabOS + "_KeyID"; }
        }
        
        public string OSTab_String
        {
            get { return MainLoggingTabOS + "_String"; }
        }

        /// <summary>
        /// The setter ignores the value it is given, keeps the flag false and logs at debug level
        /// that the option is not supported.
        /// </summary>
        public bool UpdateCorrelations
        {
            get { return m_update; }
            set
            {
                m_update = false;
                ExtendedLogLog.Debug(this, "UpdateCorrelations not yet supported");
            }
        }

        /// <summary>
        /// MainLoggingTab must be set before any table name is read, because StartsWith on a null
        /// string throws.
        /// </summary>
        public string MainLoggingTabOS
        {
            get
            {
                if( !m_mainLoggingTab.StartsWith( "OS_" ) ) {
                    return "OS_" + m_mainLoggingTab;
                }

                return m_mainLoggingTab;
            }
        }

        public string MainLoggingTab
        {
            get { return m_mainLoggingTab; }
            set { m_mainLoggingTab = value; }
        }

        public bool OverrideParameters
        {
            get { return m_overrideParameters; }
            set { m_overrideParameters = value; }
        }

        /// <summary>
        /// Returns the live dictionary, so changes made by callers also affect AddParameter's
        /// duplicate check.
        /// </summary>
        public Dictionary<string, string> SqlTableProperties
        {
            get { return m_tableProperties; }
        }

        /// <summary>
        /// Setting it drops the key-id cache; GetRefFromHashedValue creates a new cache on the next
        /// key lookup, so every key is then looked up in the database again.
        /// </summary>
        public bool WritePropertiesToXml
        {
            get { return m_writePropertiesToXml; }
            set
            {
                m_keyIdHashTable = null;
                m_writePropertiesToXml = value;
            }
        }

        /// <summary>
        /// Adds a parameter to the command.
        /// </summary>
        /// <param name="parameter">The parameter to add to the command.</param>
        /// <remarks>
        /// <para>
        /// Adds a parameter to the ordered list of command parameters.
        /// </para>
        /// </remarks>
        public void AddParameter(AdoNetOSAppenderParameter parameter)
        {
            // A repeated name replaces the old parameter: it is removed from the map and the list,
            // and the new one is appended at the end. Example: replacing @log_level in [@log_date,
            // @log_level, @loggerID, @message] gives [@log_date, @loggerID, @message, @log_level],
            // which changes the column order of the main insert.
            if (OverrideParameters)
            {
                if (m_tableProperties.ContainsKey(parameter.ParameterName))
                {
                    m_tableProperties.Remove(parameter.ParameterName);
                    this.m_parameters.RemoveAll(c => c.ParameterName.Equals(parameter.ParameterName));
                }
                this.m_parameters.Add(parameter);
                m_tableProperties.Add(parameter.ParameterName, parameter.SourceColumn);
            }
        }

        /// <summary>
        /// Prepares the appender for logging.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Prepares the appender for logging.
        /// </para>
        /// <para>
        /// The <see cref="ConnectionString"/> and the <see cref="ConnectionType"/> are used to connect to the database.
        /// </para>
        /// <para>
        /// This method will be called after all <see cref="Parameters"/> have been set.
        /// </para>
        /// </remarks>
        public override void ActivateOptions()
        {
            // The order matters. The connection is opened before the commands are built, because
            // every command initializer does nothing without a connection. TestTablesExist runs
            // last and only acts on an open connection.
            base.ActivateOptions();
            m_usePreparedCommand = true;
            if (m_securityContext == null)
            {
                m_securityContext = SecurityContextProvider.DefaultProvider.CreateSecurityContext(this);
            }
            InitializeDatabaseConnection();
            InitializeDatabaseCommands();
            TestTablesExist();
        }

        public void SetStandardParameters()
        {
            // Clears both the list and the name map, then adds the four defaults through
            // AddParameter, so they take effect only while OverrideParameters is true.
            Parameters.Clear();
            if (m_tableProperties != null)
            {
                this.m_tableProperties.Clear();
            }

            AdoNetOSAppenderParameter param;

            param = new AdoNetOSAppenderParameter();
            param.ParameterName = "@log_date";
            param.DbType = System.Data.DbType.DateTime;
            param.SourceColumn = "[Time]";
            // A local-time raw layout; CompleteInsert looks for this layout type to decide that
            // InsertCompleted is stored as local time.
            param.Layout = new log4net.Layout.RawTimeStampLayout();
            param.InternalLayoutConvPattern = null;

            AddParameter(param);

            param = new AdoNetOSAppenderParameter();
            param.ParameterName = "@log_level";
            param.DbType = System.Data.DbType.String;
            param.Size = 50;
            param.SourceColumn = "[Level]";

            // The layout is assigned only when the converter accepts PatternLayout; otherwise this
            // parameter is added with no layout.
            RawLayoutConverter layConv = new RawLayoutConverter();
            if (layConv.CanConvertFrom(typeof(PatternLayout)))
            {
                param.Layout = (IRawLayout)layConv.ConvertFrom(new PatternLayout("%level"));
                // The pattern is recorded separately because LogEvent matches parameters by this
                // tag instead of inspecting their layouts.
                param.InternalLayoutConvPattern = "%level";
            }


            AddParameter(param);

            param = new AdoNetOSAppenderParameter();
            param.ParameterName = "@loggerID";
            param.DbType = System.Data.DbType.Int64;
            param.SourceColumn = "[LoggerID]";

            layConv = new RawLayoutConverter();
            if (layConv.CanConvertFrom(typeof(PatternLayout)))
            {
                // The loggerID parameter is never formatted from the event: LogEvent finds it
                // through the "%loggerID" tag and sets the id from the logger cache.
                param.Layout = (IRawLayout)layConv.ConvertFrom(new FentavanPatternLayout("%loggerID"));
                param.InternalLayoutConvPattern = "%loggerID";
            }
            AddParameter(param);

            param = new AdoNetOSAppenderParameter();
            param.ParameterName = "@message";
            param.DbType = System.Data.DbType.String;
            param.Size = 4000;
            param.SourceColumn = "[Message]";

            layConv = new RawLayoutConverter();
            if (layConv.CanConvertFrom(typeof(PatternLayout)))
            {
                param.Layout = (IRawLayout)layConv.ConvertFrom(new PatternLayout("%message"));
                param.InternalLayoutConvPattern = "%message";
            }
            AddParameter(param);
        }

        /// <summary>
        /// Create the INSERT command that is used to insert logging events
        /// into the database.
        /// </summary>
        private void CreateCommandInsert_OSMain()
        {
            // Example with the standard parameters and MainLoggingTab "App": "INSERT INTO
            // OS_App_Main([Time],[Level],[LoggerID],[Message]) VALUES
            // (@log_date,@log_level,@loggerID,@message)". TrimEnd removes the trailing comma left
            // after each list.
            if (m_parameters.Count > 0)
            {
                m_commandInsert_OSMain = "INSERT INTO " + this.OSTab_Main + "(";
                foreach (AdoNetOSAppenderParameter param in m_parameters)
                {
                    m_commandInsert_OSMain += param.SourceColumn + ",";
                }
                m_commandInsert_OSMain = m_commandInsert_OSMain.TrimEnd(',');
                m_commandInsert_OSMain += ") VALUES (";

                foreach (AdoNetOSAppenderParameter param in m_parameters)
                {
                    m_commandInsert_OSMain += param.ParameterName + ",";
                }
                m_commandInsert_OSMain = m_commandInsert_OSMain.TrimEnd(',');
                m_commandInsert_OSMain += ")";
            }
            else
            {
                m_commandInsert_OSMain = "";
            }
        }

        /// <summary>
        /// The side-table statements bind fixed parameter names that match the parameters added by
        /// the corresponding InitializeDatabaseCommand methods, and they embed the table names at
        /// build time, so a new MainLoggingTab needs InitializeDatabaseCommands again.
        /// </summary>
        private void CreateCommandInsert_OSLoggerID()
        {
            m_commandInsert_OSLoggerID = "INSERT INTO " + this.OSTab_LoggerID + "([LoggerID],[Logger]) VALUES (@LoggerID,@Logger);";
        }

        private void CreateCommandInsert_OSKeyID()
        {
            m_commandInsert_OSKeyID = "INSERT INTO " + this.OSTab_KeyID + "([KeyID],[Key]) VALUES (@KeyID,@Key);";
        }

        
        private void CreateCommandInsert_OSNum()
        {
            m_commandInsert_OSNum = "INSERT INTO " + this.OSTab_Num + "([ID],[KeyID],[Value]) VALUES (@ID,@KeyID,@Value);";
        }

        private void CreateCommandInsert_OSStringRef()
        {
            m_commandInsert_OSStringRef = "INSERT INTO " + this.OSTab_StringRef + "([ID],[KeyID],[ValueID]) VALUES (@ID,@KeyID,@ValueID);";
        }

        private void CreateCommandInsert_OSString()
        {
            m_commandInsert_OSString = "INSERT INTO " + this.OSTab_String + "([ValueID],[Value]) VALUES (@ValueID,@Value);";
        }

        private void CreateCommandInsert_OSTime()
        {
            m_commandInsert_OSTime = "INSERT INTO " + this.OSTab_Time + "([ID],[KeyID],[ValueUtc],[ValueLocal]) VALUES (@ID,@KeyID,@ValueUtc,@ValueLocal);";
        }

        private void CreateCommandUpdate_InsertCompleted()
        {
            m_commandUpdate_insertCompleted = "UPDATE " + this.OSTab_Main + " SET [InsertCompleted] = @InsertCompleted WHERE [ID] = @ID";
        }

        private long GetRefFromHashedValue(IDbCommand command, string table, ref Hashtable hashTable, object value, IDataParameter paramValue, IDataParameter paramId )
        {
            return GetRefFromHashedValue(command, table, ref hashTable, value, paramValue, paramId, null);
        }

        /// <summary>
        /// Returns the id for a value, inserting the value first if it is not in the table yet. The
        /// cache is created lazily and trimmed before use. On a miss, the id column is selected
        /// where the value column equals the bound value parameter. The command passed in must
        /// already contain paramValue. Database errors are reported and rethrown.
        /// </summary>
        private long GetRefFromHashedValue(IDbCommand command, string table, ref Hashtable hashTable, object value, IDataParameter paramValue, IDataParameter paramId, Object aName)
        {
            if (hashTable == null)
            {
                hashTable = new OrganizedHashtable();
            }
            if (hashTable.Count > m_hashTableSize)
            {
                while (hashTable.Count > m_hashTableSize)
                {
                    // An OrganizedHashtable is trimmed with 70% of the limit as its argument. Any
                    // other Hashtable loses the first key its enumeration returns, one key per
                    // pass, until the count is within the limit.
                    if (hashTable is OrganizedHashtable)
                    {
                        ((OrganizedHashtable)hashTable).DeleteOrganized((int)(m_hashTableSize * 0.7));
                    }
                    else
                    {
                        IEnumerator e = hashTable.Keys.GetEnumerator();
                        e.MoveNext();
                        hashTable.Remove(e.Current);
                    }
                }
            }
            if (hashTable.ContainsKey(value) == false)
            {
                paramValue.Value = value;
                // Column names come from the parameters' SourceColumn; only the value is bound.
                // Example: "SELECT [KeyID] FROM OS_App_KeyID WHERE [Key] = @getKeyIDParamKey2;".
                string str_sql = "SELECT " + paramId.SourceColumn + " FROM " + table + " WHERE " + paramValue.SourceColumn + " = " + paramValue.ParameterName + ";";
                command.CommandText = str_sql;
                long id = 0;
                try
                {
                    // ExecuteScalar returns null when no row matches, and Convert turns null into
                    // 0, which the next check treats as not found.
                    id = Convert.ToInt32(command.ExecuteScalar());

                    if (id < 1)
                    {
                        // The insert names only the value column, so the database must generate
                        // the id column; the reselect then reads the id it assigned.
                        string str_sql_insert = "INSERT INTO " + table + "(" + paramValue.SourceColumn + ") VALUES (" + paramValue.ParameterName + ");";
                        command.CommandText = str_sql_insert;
                        command.ExecuteNonQuery();
                        command.CommandText = str_sql;
                        id = Convert.ToInt32(command.ExecuteScalar());
                    }
                    // The value is cached only after a successful lookup or insert, so a failed
                    // call leaves no entry and the next call queries the database again.
                    hashTable.Add(value, id);
                }
                catch (Exception ex)
                {
                    ErrorHandler.Error("", ex);
                    throw;
                }

                return id;
            }
            else
            {
                // Cache hit: the id is returned without any database round trip.
                return Convert.ToInt64(hashTable[value]);
            }
        } 

        private long GetRefFromValue(IDbCommand command, string table, object value, IDataParameter paramValue, IDataParameter paramId)
        {
            return GetRefFromValue(command, table, value, paramValue, paramId, null);
        }

        /// <summary>
        /// Uncached form of the same lookup: every call queries the database and inserts the value
        /// when it is missing.
        /// </summary>
        private long GetRefFromValue(IDbCommand command, string table, object value, IDataParameter paramValue, IDataParameter paramId, Object aName)
        {
            long id = 0;
            paramValue.Value = value;
            string str_sql = "SELECT " + paramId.SourceColumn + " FROM " + table + " WHERE " + paramValue.SourceColumn + " = " + paramValue.ParameterName + ";";
            command.CommandText = str_sql;
            try
            {
                id = Convert.ToInt32(command.ExecuteScalar());

                if (id < 1)
                {
                    string str_sql_insert = "INSERT INTO " + table + "(" + paramValue.SourceColumn + ") VALUES (" + paramValue.ParameterName + ");";
                    command.CommandText = str_sql_insert;
                    command.ExecuteNonQuery();
                    command.CommandText = str_sql;
                    id = Convert.ToInt64(command.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Error("" , ex);
                throw;
            }
            return id;
        }

        private List<long> GetRefFromRegex(IDbCommand command, string table, Regex regex, IDataParameter paramValue, IDataParameter paramId, Object aName)
        {
            // Relies on a database function dbo.regexMatch(pattern, column) that returns 1 on a
            // match. The pattern text is bound through paramValue, which must already be in the
            // command.
            string str_sql = "SELECT " + paramId.SourceColumn + " FROM " + table + " WHERE (dbo.regexMatch(" + paramValue.ParameterName + ", " + paramValue.SourceColumn + ") = 1);";
            command.CommandText = str_sql;
            try
            {
                IDataReader reader = command.ExecuteReader();
                int fieldCounter = reader.FieldCount;
                List<long> IDList = null;

                // The list is created on the first row only, so the method returns null both when
                // nothing matches and when the query fails.
                while (reader.Read())
                {
                    if (IDList == null)
                    {
                        IDList = new List<long>();
                    }
                    // Reads column 0 as Int64, so the id column has to hold a 64-bit integer.
                    IDList.Add(reader.GetInt64(0));
                }
                reader.Close();
                return IDList;
            }
            catch (Exception ex)
            {
                ErrorHandler.Error("", ex);
                return null;
            }
        }


        /// <summary>
        /// Builds a fresh command on the shared connection for each call. It is enlisted in the
        /// given transaction because the provider can refuse a command while the connection has a
        /// pending transaction the command is not part of. The lookup fills the logger cache, and
        /// the id is then read back from that cache.
        /// </summary>
        public long GetLoggerIDFromLoggerName(string value, IDbTransaction transaction)
        {
            IDbCommand cmd = m_dbConnection.CreateCommand();
            cmd.CommandType = CommandType.Text;
            if (transaction != null)
            {
                cmd.Transaction = transaction;
            }
            IDbDataParameter getLoggerParamKeyID = cmd.CreateParameter();
            // The suffix is the count of parameters already in the command plus one, so the first
            // parameter becomes "@getLoggerParamKeyID1" and the second "@getLoggerParamKey2".
            getLoggerParamKeyID.ParameterName = "@getLoggerParamKeyID" + (cmd.Parameters.Count + 1);
            getLoggerParamKeyID.DbType = DbType.Int64;
            getLoggerParamKeyID.SourceColumn = "[LoggerID]";
            cmd.Parameters.Add(getLoggerParamKeyID);
            getLoggerParamKeyID.Value = 0;

            IDbDataParameter getLoggerParamKey = cmd.CreateParameter();
            getLoggerParamKey.ParameterName = "@getLoggerParamKey" + (cmd.Parameters.Count + 1);
            getLoggerParamKey.DbType = DbType.String;
            getLoggerParamKey.Size = 4000;
            getLoggerParamKey.SourceColumn = "[Logger]";
            getLoggerParamKey.Value = value;
            cmd.Parameters.Add(getLoggerParamKey);

            // Database errors from the lookup are rethrown here and reach the caller; they are not
            // turned into 0.
            GetRefFromHashedValue(cmd, OSTab_LoggerID, ref m_loggerIdHashTable, value, getLoggerParamKey, getLoggerParamKeyID);

            try
            {
                // Convert.ToInt64 gives 0 for a name that is missing from the cache, and the catch
                // covers an entry that cannot be converted, so callers receive 0 for "no id".
                return Convert.ToInt64(m_loggerIdHashTable[value]);
            }
            catch (Exception)
            {
                return 0;
            }
        }
        
        /// <summary>
        /// Same pattern as the logger lookup, against the _KeyID table and the key cache;
        /// LogEventProperties treats a result below 1 as a missing key.
        /// </summary>
        public long GetKeyIDFromKey(string key, IDbTransaction transaction)
        {
            IDbCommand cmd = m_dbConnection.CreateCommand();
            cmd.CommandType = CommandType.Text;
            if (transaction != null)
            {
                cmd.Transaction = transaction;
            }
            IDbDataParameter getKeyIDParamKeyID = cmd.CreateParameter();
            getKeyIDParamKeyID.ParameterName = "@getKeyIDParamKeyID" + (cmd.Parameters.Count + 1);
            getKeyIDParamKeyID.DbType = DbType.Int64;
            getKeyIDParamKeyID.SourceColumn = "[KeyID]";
            getKeyIDParamKeyID.Value = 0;
            cmd.Parameters.Add(getKeyIDParamKeyID);
            
            IDbDataParameter getKeyIDParamKey = cmd.CreateParameter();
            getKeyIDParamKey.ParameterName = "@getKeyIDParamKey" + (cmd.Parameters.Count + 1);
            getKeyIDParamKey.DbType = DbType.String;
            getKeyIDParamKey.Size = 4000;
            getKeyIDParamKey.SourceColumn = "[Key]";
            getKeyIDParamKey.Value = key;
            cmd.Parameters.Add(getKeyIDParamKey);

            GetRefFromHashedValue(cmd, OSTab_KeyID, ref m_keyIdHashTable, key, getKeyIDParamKey, getKeyIDParamKeyID);

            try
            {
                return Convert.ToInt64(m_keyIdHashTable[key]);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Same pattern against the _String table: each distinct string value is stored once and
        /// referenced by its ValueID from _StringRef rows.
        /// </summary>
        public long GetValueIDFromString( string value, IDbTransaction transaction)
        {
            IDbCommand cmd = m_dbConnection.CreateCommand();
            cmd.CommandType = CommandType.Text;
            if (transaction != null)
            {
                cmd.Transaction = transaction;
            }
            IDbDataParameter getValueIDParamValueID = cmd.CreateParameter();
            getValueIDParamValueID.ParameterName = "@getValueIDParamValueID" + (cmd.Parameters.Count + 1);
            getValueIDParamValueID.DbType = DbType.Int64;
            getValueIDParamValueID.SourceColumn = "[ValueID]";
            getValueIDParamValueID.Value = 0;
            cmd.Parameters.Add(getValueIDParamValueID);
            
            IDbDataParameter getValueIDParamString = cmd.CreateParameter();
            getValueIDParamString.ParameterName = "@getValueIDParamString" + (cmd.Parameters.Count + 1);
            getValueIDParamString.DbType = DbType.String;
            getValueIDParamString.Size = 4000;
            getValueIDParamString.SourceColumn = "[Value]";
            getValueIDParamString.Value = value;
            cmd.Parameters.Add(getValueIDParamString);

            GetRefFromHashedValue(cmd, OSTab_String, ref m_stringRefIdHashTable, value, getValueIDParamString, getValueIDParamValueID);

            try
            {
                return Convert.ToInt64(m_stringRefIdHashTable[value]);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// The id parameter is not added to the command; only its SourceColumn is used, to name the
        /// selected column. The regex's text is bound as the pattern.
        /// </summary>
        public List<long> GetLoggerIDsFromLogger(Regex regex, IDbTransaction transaction)
        {
            IDbCommand cmd = m_dbConnection.CreateCommand();
            cmd.CommandType = CommandType.Text;
            if (transaction != null)
            {
                cmd.Transaction = transaction;
            }
            IDbDataParameter getLoggerIDParamKeyID = cmd.CreateParameter();
            getLoggerIDParamKeyID.ParameterName = "@getLoggerIDParamKeyID" + (cmd.Parameters.Count + 1);
            getLoggerIDParamKeyID.DbType = DbType.Int64;
            getLoggerIDParamKeyID.SourceColumn = "[LoggerID]";

            IDbDataParameter getLoggerIDParamKey = cmd.CreateParameter();
            getLoggerIDParamKey.ParameterName = "@getLoggerIDParamKey" + (cmd.Parameters.Count + 1);
            getLoggerIDParamKey.DbType = DbType.String;
            getLoggerIDParamKey.Size = 4000;
            getLoggerIDParamKey.SourceColumn = "[Logger]";
            getLoggerIDParamKey.Value = regex.ToString();
            cmd.Parameters.Add(getLoggerIDParamKey);


            return GetRefFromRegex( cmd , OSTab_LoggerID , regex , getLoggerIDParamKey, getLoggerIDParamKeyID, null );
        }
        
        /// <summary>
        /// Like GetLoggerIDsFromLogger, but over the _String table; it returns the ValueIDs of
        /// stored strings that match the pattern, or null when none match.
        /// </summary>
        public List<long> GetValueIDsFromString(Regex regex, IDbTransaction transaction)
        {
            IDbCommand cmd = m_dbConnection.CreateCommand();
            cmd.CommandType = CommandType.Text;
            if (transaction != null)
            {
                cmd.Transaction = transaction;
            }
            IDbDataParameter getValueIDParamValueID = cmd.CreateParameter();
            getValueIDParamValueID.ParameterName = "@getValueIDParamValueID" + (cmd.Parameters.Count + 1);
            getValueIDParamValueID.DbType = DbType.Int64;
            getValueIDParamValueID.SourceColumn = "[ValueID]";
            
            IDbDataParameter getValueIDParamString = cmd.CreateParameter();
            getValueIDParamString.ParameterName = "@getValueIDParamRegex" + (cmd.Parameters.Count + 1);
            getValueIDParamString.DbType = DbType.String;
            getValueIDParamString.Size = 4000;
            getValueIDParamString.SourceColumn = "[Value]";
            getValueIDParamString.Value = regex.ToString(); 
            cmd.Parameters.Add(getValueIDParamString);


            return GetRefFromRegex( cmd , OSTab_String , regex , getValueIDParamString, getValueIDParamValueID, null );
        }

        /// <summary>
        /// Closes the writer and releases any resources allocated.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();

            // Every registered command is disposed separately, so a failure on one is logged and
            // does not stop the others; each slot is nulled afterwards.
            if (m_dbCommands != null)
            {
                for (int i = 0; i < m_dbCommands.Count; i++)
                {
                    if (m_dbCommands[i] != null)
                    {
                        try
                        {
                            m_dbCommands[i].Dispose();
                        }
                        catch (Exception ex)
                        {
                            ExtendedLogLog.Warn(this, "Exception while disposing cached command object", ex);
                        }

                        m_dbCommands[i] = null;
                    }
                }
            }
            if (m_dbConnection != null)
            {
                try
                {
                    m_dbConnection.Dispose();
                }
                catch (Exception ex)
                {
                    ExtendedLogLog.Warn(this, "Exception while disposing cached connection object", ex);
                }
          
                // After disposal the pool of a SqlConnection is cleared so no pooled physical
                // connection remains; m_dbConnection is then nulled so that SendBuffer with
                // ReconnectOnError opens a new one.
                SqlConnection conect = m_dbConnection as SqlConnection;
                if (conect != null)
                {
                    SqlConnection.ClearPool(conect);
                }

                this.m_dbConnection = null;
            }
        }

        /// <summary>
        /// Requires m_dbCommand_OSUpdate, which only InitializeDatabaseCommand_OSUpdate creates.
        /// For each id it resolves the key's id and selects the main-table row with that ID and
        /// KeyID. Ids with a row are gathered into a quoted, comma-separated string and the rest
        /// into InsertIDList.
        /// </summary>
        private void UpdateAndInsertOnUpdate(IUpdate updateValue, object key, object value, List<long> IDList )
        {
            IDataParameter paramID = (IDataParameter)m_dbCommand_OSUpdate.Parameters["@ID"];
            IDataParameter paramKeyID = (IDataParameter)m_dbCommand_OSUpdate.Parameters["@KeyID"];
            IDataParameter paramKey = (IDataParameter)m_dbCommand_OSUpdate.Parameters["@Key"];
            IDataParameter paramValueID = (IDataParameter)m_dbCommand_OSUpdate.Parameters["@ValueID"];
            IDataParameter paramValue = (IDataParameter)m_dbCommand_OSUpdate.Parameters["@Value"];

            paramID.Value = 0;
            paramKeyID.Value = 0;
            paramKey.Value = key;
            paramValueID.Value = 0;
            paramValue.Value = value;

            // select for existing LogEntries
            // select for all ID

            string updatedEntries = null;
            List<long> InsertIDList = new List<long>();


            string table = OSTab_Main;

            foreach (long id in IDList)
            {
                // Called for its side effect of filling m_keyIdHashTable, which the next line
                // reads with the original key object.
                this.GetKeyIDFromKey(key.ToString(), m_dbCommand_OSUpdate.Transaction);
                paramKeyID.Value = m_keyIdHashTable[key];
                paramID.Value = id;
                m_dbCommand_OSUpdate.CommandText = "SELECT " + paramKeyID.SourceColumn + " FROM " + table + " WHERE " + paramID.SourceColumn + " = @ID  AND " + paramKeyID.SourceColumn + "  = @KeyID";
                // The cast requires the scalar to be a string or null; null, meaning no matching
                // row, puts the id into InsertIDList.
                string dbVal = (string)m_dbCommand_OSUpdate.ExecuteScalar();

                if (dbVal != null)
                {
                    if (updatedEntries != null)
                    {
                        updatedEntries += ",";
                    }
                    // Example: ids 5 and 9 both found give "'5','9'".
                    updatedEntries += "'" + id + "'";
                }
                else
                {
                    InsertIDList.Add(id);
                }
            }
        }

        private void DeleteOnUpdate(IUpdate updateValue, object key, object value, List<long> IDList)
        {
        }

        /// <summary>
        /// Send the contents of the cache to the database.
        /// </summary>
        /// <param name="events">The logging events to send.</param>
        /// <remarks>
        /// <para>
        /// Send the contents of the cache to the database.
        /// </para>
        /// </remarks>
        protected override void SendBuffer(LoggingEvent[] events)
        {
            // onError false marks the first attempt, which lets a failing event be retried once.
            SendBuffer(events, false);
        }

        protected virtual void SendBuffer(LoggingEvent[] events, bool onError)
        {
            

            // When configured and the connection is missing or not open, the connection, the
            // commands, the tables and the caches are all rebuilt before writing.
            if (m_reconnectOnError)
            {
                if (m_dbConnection == null || (m_dbConnection.State != ConnectionState.Open))
                {
                    ExtendedLogLog.Debug(this, "Attempting to reconnect to database. Current Connection State: "
                                        + (m_dbConnection == null ? "<null>" : m_dbConnection.State.ToString()));

                    InitializeDatabaseConnection();
                    InitializeDatabaseCommands();
                    TestTablesExist();
                }
            }

            // On the retry pass the tables are checked again and the id caches are replaced with
            // empty ones, so stale ids are looked up anew.
            if (onError)
            {
                this.TestTablesExist();
            }

            // Without an open connection the buffer is not written at all.
            if (m_dbConnection != null && (m_dbConnection.State == ConnectionState.Open))
            {
                // With transactions, exceptions are reported through the ErrorHandler; without
                // them they propagate to the caller.
                if (m_useTransactions)
                {
                    try
                    {
                        SendBuffer(true, events, onError);
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.Error("Exception while writing to database", ex);
                    }
                }
                else
                {
                    SendBuffer(false, events, onError);
                }
            }
        }


        /// <summary>
        /// Send the contents of the cache to the database.
        /// </summary>
        /// <param name="withTransactions">use transaktions</param>
        /// <param name="events">The logging events to send.</param>
        protected virtual void SendBuffer(bool withTransactions, LoggingEvent[] events, bool onError)
        {
            // In the prepared path each event gets its own transaction, so one failing event does
            // not undo the events written before it. Filtered events are rolled back. A failed
            // event is rolled back and then retried once through SendBuffer(events, true).
            IDbTransaction dbTran = null;

            // special case pipeline insertion
            if (m_usePreparedCommand && !this.CommandInsert_OSMain.Equals(""))
            {
                if (m_dbCommand_OSMain != null)
                {
                    foreach (LoggingEvent e in events)
                    {
                        try
                        {
                            if (withTransactions)
                            {
                                if (m_dbConnection is SqlConnection)
                                {
                                    // A named transaction is used on SqlConnection so the debug
                                    // messages can name it.
                                    dbTran = ((SqlConnection)m_dbConnection).BeginTransaction("Logging Transaction");
                                    ExtendedLogLog.Debug(this, "Started transaction <Logging Transaction>");
                                }
                                else
                                {
                                    dbTran = m_dbConnection.BeginTransaction();
                                    ExtendedLogLog.Debug(this, "Started unnamed transaction");
                                }
                            }

                            // A filtered event still opens a transaction, which is rolled back at
                            // once, so nothing of it reaches the database.
                            if (this.MessageBlacklistedOrFiltered(e))
                            {
                                if (dbTran != null)
                                {
                                    dbTran.Rollback();
                                }
                            }
                            else
                            {
                                // LogEvent takes the transaction by ref and enlists every command
                                // it runs in it.
                                this.LogEvent(e, ref dbTran);

                                if (dbTran != null)
                                {
                                    dbTran.Commit();
                                    if (ExtendedLogLog.IsDebugEnabled)
                                    {
                                        if (dbTran is SqlTransaction)
                                        {
                                            ExtendedLogLog.Debug(this, "Commited transaction <Logging Transaction>");
                                        }
                                        else
                                        {
                                            ExtendedLogLog.Debug(this, "Commited transaction");
                                        }
                                    }
                                }
                            }
                            
                        }
                        catch (Exception ex)
                        {
                            ExtendedLogLog.Warn(this, "Error while writing to database first time", ex);
                            ExtendedLogLog.Debug(this, "Current Transaction State: " + (dbTran == null ? "<null>" : "!<null>"));

                            if (dbTran != null)
                            {
                                try
                                {
                                    ExtendedLogLog.Debug(this, "Attempting to rollback transaction.");
                                    dbTran.Rollback();
                                    ExtendedLogLog.Debug(this, "transaction rollbacked.");
                                }
                                catch (Exception ex2)
                                {
                                    ExtendedLogLog.Warn(this, "Cannot rollback transaction.", ex2);
                                }
                            }

                            SqlException exSql = ex as SqlException;
                            // SQL Server error 547 is a constraint conflict; the cached ids may
                            // refer to rows that no longer exist, so all three caches are emptied
                            // and the retry looks them up again.
                            if (exSql != null && exSql.Number == 547)
                            {
                                // clear internal cache
                                ExtendedLogLog.Debug(this, "Clear internal hashtables");
                                this.m_keyIdHashTable.Clear();
                                this.m_loggerIdHashTable.Clear();
                                this.m_stringRefIdHashTable.Clear();
                            }

                            // Only the failing event is resent, with onError true; inside that
                            // call a second failure is logged as an error instead of recursing, so
                            // an event gets at most two attempts.
                            if (!onError)
                            {
                                // try is a second time
                                SendBuffer(new LoggingEvent[] { e }, true);
                            }
                            else
                            {
                                ExtendedLogLog.Error(this, "Exception while writing to database", ex);
                            }
                        }
                    }
                    return;
                }
            }
            else
            {
                // normal routine
                IDbCommand dbCmd = m_dbConnection.CreateCommand();

                try
                {
                    // Set the command string
                    if (dbTran != null)
                    {
                        dbCmd.Transaction = dbTran;
                    }
                    // Execute the query
                    foreach (LoggingEvent e in events)
                    {
                        string lg = GetLogStatement(e);

                        ExtendedLogLog.Debug(this, "LogStatement [" + lg + "]");
                        dbCmd.CommandText = lg;
                        dbCmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    if (dbCmd != null)
                    {
                        dbCmd.Dispose();
                    }
                }
            }
        }

        private void LogEvent(LoggingEvent e, ref IDbTransaction dbTran)
        {
            // The transaction is attached before any statement runs, since the main insert and the
            // identity select must belong to the event's transaction.
            if (dbTran != null)
            {
                m_dbCommand_OSMain.Transaction = dbTran;
                m_dbCommand_SelectIdentity.Transaction = dbTran;
            }
            // The logger is resolved first, inserting its row if new, so that the loggerID
            // parameter can be read from the cache in the loop below.
            this.GetLoggerIDFromLoggerName(e.LoggerName, dbTran);

            // Set the logger id value
            // this must happen before the normal
            // values, because key lookup might be done
            
            foreach (AdoNetOSAppenderParameter param in m_parameters)
            {
                if (param.InternalLayoutConvPattern == "%loggerID")
                {
                    try
                    {
                        // A logger name missing from the cache converts to 0; the catch sets 0 as
                        // well when the cached entry cannot be converted.
                        param.SetLoggerIDValue(m_dbCommand_OSMain, Convert.ToInt64(m_loggerIdHashTable[e.LoggerName]));
                        continue;
                    }
                    catch (Exception)
                    {
                        param.SetLoggerIDValue(m_dbCommand_OSMain, 0 );
                        continue;
                    }
                }
                param.FormatValue(m_dbCommand_OSMain, e);
            }

            // The text is set again on every event because the command object is shared.
            m_dbCommand_OSMain.CommandText = this.CommandInsert_OSMain;
            m_dbCommand_OSMain.ExecuteNonQuery();
            // Only the second format argument, the command text, appears in the message.
            ExtendedLogLog.Debug(this, String.Format("Executed command '{1}'", base.Name, this.CommandInsert_OSMain));

            // Must run straight after the main insert: @@identity is the last identity generated
            // on the connection, and the property writes below insert into the key and string
            // tables. The cast assumes the provider returns the value as decimal.
            decimal selectID = (decimal)m_dbCommand_SelectIdentity.ExecuteScalar();
            // Properties and the completion stamp reuse the main row's ID, so their rows reference
            // the event just inserted.
            this.LogEventProperties(e, selectID, ref dbTran );
            this.CompleteInsert(selectID, ref dbTran);

        }

        private void CompleteInsert(decimal affectedLine, ref IDbTransaction dbTran)
        {
            try
            {
                IDataParameter paramID = (IDataParameter)m_dbCommand_InsertCompleted.Parameters["@ID"];
                IDataParameter paramIC = (IDataParameter)m_dbCommand_InsertCompleted.Parameters["@InsertCompleted"];
                paramID.Value = affectedLine;

                // Resolved once. The first parameter with a local raw timestamp layout selects
                // local, the first with a UTC raw layout selects UTC, and UTC is the default. With
                // the standard parameters, @log_date uses RawTimeStampLayout, so InsertCompleted
                // gets DateTime.Now.
                if( m_insertedCompleteDateTimeKind == FentavanTimeStampLayout.DateTimeKindEnum.unspecified ) 
                {
                    foreach( AdoNetOSAppenderParameter param in m_parameters )
                    {
                        if( param.Layout is RawTimeStampLayout ) 
                        {
                            m_insertedCompleteDateTimeKind = FentavanTimeStampLayout.DateTimeKindEnum.local;
                            break;
                        }
                        if( param.Layout is RawUtcTimeStampLayout ) 
                        {
                            m_insertedCompleteDateTimeKind = FentavanTimeStampLayout.DateTimeKindEnum.utc;
                            break;
                        }
                    }

                    if( m_insertedCompleteDateTimeKind == FentavanTimeStampLayout.DateTimeKindEnum.unspecified ) 
                    {
                        m_insertedCompleteDateTimeKind = FentavanTimeStampLayout.DateTimeKindEnum.utc;
                    }
                }

                // The resolution above gives only local or utc; any other value of the field would
                // store DBNull.
                switch (m_insertedCompleteDateTimeKind)
                {
                    case FentavanTimeStampLayout.DateTimeKindEnum.local:
                        paramIC.Value = DateTime.Now;
                        break;
                    case FentavanTimeStampLayout.DateTimeKindEnum.utc:
                        paramIC.Value = DateTime.Now.ToUniversalTime();
                        break;
                    default:
                        paramIC.Value = DBNull.Value;
                        break;
                }

                if ( dbTran != null)
                {
                    this.m_dbCommand_InsertCompleted.Transaction = dbTran;
                }
                this.m_dbCommand_InsertCompleted.CommandText = this.m_commandUpdate_insertCompleted;
                this.m_dbCommand_InsertCompleted.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ExtendedLogLog.Error(this, "Could not update Table", e);
            }
        }

        private void LogEventProperties(LoggingEvent e, decimal affectedLine, ref IDbTransaction dbTran)
        {
            if (m_dataTableStringRef != null) m_dataTableStringRef.Rows.Clear();
            if (m_dataTableTime != null) m_dataTableTime.Rows.Clear();
            if (m_dataTableNum != null) m_dataTableNum.Rows.Clear();

            // The count is taken before filtering and includes internal properties. Example: 16
            // properties select the bulk path and 15 select one insert per property, provided the
            // connection is a SqlConnection.
            if (e.GetProperties().Count > 15)
            {
                m_bulkInsert = true;
            }
            else
            {
                m_bulkInsert = false;
            }

            // A null result from filtering means the event keeps no properties to write.
            LoggingEvent filteredEvent = RemoveBlacklistedOrFilteredProperties(e);
            if (filteredEvent == null)
            {
                return;
            }

            foreach( DictionaryEntry pEntry in filteredEvent.GetProperties() ){
                object i_key = pEntry.Key;

                // Internally defined property names and the host name entry are not stored as
                // properties.
                if (FentavanVariables.InternalDefinedProperties.Contains(i_key) || object.Equals(i_key, "log4net:HostName")) continue;

                object i_val = pEntry.Value;
                bool isDate = false;
                bool isString = false;

                // Values are classified as DateTime to _Time, string to _String with a reference
                // in _StringRef, or anything else converted to text into _Num.
                if (i_val is System.DateTime)
                {
                    isDate = true;
                }
                else if (i_val is string)
                {
                    try
                    {
                        // A string converts to itself; the step sets isString for the branch
                        // below.
                        i_val = Convert.ToString(i_val, CultureInfo.InvariantCulture);
                    }
                    catch (Exception exception)
                    {
                        ErrorHandler.Error("Failed conversion to string", exception);
                    }
                    isString = true;
                }
                else
                {
                    try
                    {
                        // The invariant culture keeps stored text independent of the machine's
                        // culture. Example: 3.5 becomes "3.5", never "3,5".
                        i_val = Convert.ToString(i_val, CultureInfo.InvariantCulture);
                    }
                    catch (Exception exception)
                    {
                        ErrorHandler.Error("Failed conversion to string", exception);
                    }
                }

                if (isString)
                {
                    IDataParameter paramID = (IDataParameter)m_dbCommand_OSStringRef.Parameters["@ID"];
                    IDataParameter paramKeyID = (IDataParameter)m_dbCommand_OSStringRef.Parameters["@KeyID"];
                    IDataParameter paramValueID = (IDataParameter)m_dbCommand_OSStringRef.Parameters["@ValueID"];
                    paramID.Value = affectedLine;

                
                    long keyID = this.GetKeyIDFromKey(i_key.ToString(), dbTran);
                    // A key or value id below 1 is only logged; the row is still written with that
                    // id.
                    if (keyID < 1)
                    {
                        ExtendedLogLog.Error(this, "Couldn´t find keyID for '" + i_key.ToString() + "' from '" + OSTab_KeyID + "'.");
                    }
                    long valueID = this.GetValueIDFromString(i_val.ToString(), dbTran);
                    if (valueID < 1)
                    {
                        ExtendedLogLog.Error(this, "Couldn´t find valueID for '" + i_val.ToString() + "' from '" + OSTab_String + "'.");
                    }

                    // On the bulk path the row is staged and sent after the loop; otherwise the
                    // prepared _StringRef insert runs at once inside the event's transaction.
                    if (m_dbConnection is SqlConnection && m_bulkInsert)
                    {
                        DataRow row = m_dataTableStringRef.NewRow();
                        row["ID"] = affectedLine;
                        row["KeyID"] = keyID;
                        row["ValueID"] = valueID;
                        m_dataTableStringRef.Rows.Add(row);
                    }
                    else
                    {
                        paramKeyID.Value = keyID;
                        paramValueID.Value = valueID;
                        if (dbTran != null)
                        {
                            this.m_dbCommand_OSStringRef.Transaction = dbTran;
                        }
                        this.m_dbCommand_OSStringRef.CommandText = this.m_commandInsert_OSStringRef;
                        this.m_dbCommand_OSStringRef.ExecuteNonQuery();
                        ExtendedLogLog.Debug(this, String.Format("(ID={0}) Executed command '{1}' ", affectedLine, this.m_commandInsert_OSStringRef));
                    }

                }
                else if (isDate)
                {
                    IDataParameter paramID = (IDataParameter)m_dbCommand_OSTime.Parameters["@ID"];
                    IDataParameter paramKeyID = (IDataParameter)m_dbCommand_OSTime.Parameters["@KeyID"];
                    IDataParameter paramValueUtc = (IDataParameter)m_dbCommand_OSTime.Parameters["@ValueUtc"];
                    IDataParameter paramValueLocal = (IDataParameter)m_dbCommand_OSTime.Parameters["@ValueLocal"];

                    long keyID = this.GetKeyIDFromKey(i_key.ToString(), dbTran);
                    if (keyID < 1)
                    {
                        ExtendedLogLog.Error(this, "Couldn´t find keyID for '" + i_key.ToString() + "' from '" + OSTab_KeyID + "'.");
                    }

                    if (i_val is System.DateTime)
                    {
                        DateTime valueLocal = (DateTime)i_val;
                        DateTime valueUtc;
                        // Dates before RefDateForDuration are stored unconverted in both columns.
                        // Later dates are converted with ToUniversalTime, which treats an
                        // Unspecified kind as local time.
                        if (valueLocal < FentavanLoggingDefinitions.Instance.RefDateForDuration)
                        {
                            valueUtc = valueLocal;
                        }
                        else
                        {
                            valueUtc = valueLocal.ToUniversalTime();
                        }

                        if (m_dbConnection is SqlConnection && m_bulkInsert)
                        {
                            DataRow row = m_dataTableTime.NewRow();
                            row["ID"] = affectedLine;
                            row["KeyID"] = keyID;
                            row["ValueLocal"] = valueLocal;
                            row["ValueUtc"] = valueUtc;
                            m_dataTableTime.Rows.Add(row);
                        }
                        else
                        {
                            paramKeyID.Value = keyID;
                            paramID.Value = affectedLine;
                            paramKeyID.Value = keyID;
                            paramValueLocal.Value = valueLocal;
                            paramValueUtc.Value = valueUtc;
                            if (dbTran != null)
                            {
                                this.m_dbCommand_OSTime.Transaction = dbTran;
                            }
                            this.m_dbCommand_OSTime.CommandText = this.m_commandInsert_OSTime;
                            this.m_dbCommand_OSTime.ExecuteNonQuery();
                            ExtendedLogLog.Debug(this, String.Format("(ID={0}) Executed command '{1}' ", affectedLine, this.m_commandInsert_OSTime));
                        }
                    }
                }
                else
                {
                    IDataParameter paramID = (IDataParameter)m_dbCommand_OSNum.Parameters["@ID"];
                    IDataParameter paramKeyID = (IDataParameter)m_dbCommand_OSNum.Parameters["@KeyID"];
                    IDataParameter paramValue = (IDataParameter)m_dbCommand_OSNum.Parameters["@Value"];

                    long keyID = this.GetKeyIDFromKey(i_key.ToString(), dbTran);
                    if (keyID < 1)
                    {
                        LogLog.Error("Couldn´t find keyID for '" + i_key.ToString() + "' from '" + OSTab_KeyID + "'.");
                    }

                    // _Num stores the converted text in a string column, matching the string-typed
                    // @Value parameter and staging column.
                    if (m_dbConnection is SqlConnection && m_bulkInsert)
                    {
                        DataRow row = m_dataTableNum.NewRow();
                        row["ID"] = affectedLine;
                        row["KeyID"] = keyID;
                        row["Value"] = i_val;
                        m_dataTableNum.Rows.Add(row);
                    }
                    else
                    {
                        paramID.Value = affectedLine;
                        paramKeyID.Value = keyID;
                        paramValue.Value = i_val;
                        if (dbTran != null)
                        {
                            this.m_dbCommand_OSNum.Transaction = dbTran;
                        }
                        this.m_dbCommand_OSNum.CommandText = this.m_commandInsert_OSNum;
                        this.m_dbCommand_OSNum.ExecuteNonQuery();
                        ExtendedLogLog.Debug(this, String.Format("(ID={0}) Executed command '{1}' ", affectedLine, this.m_commandInsert_OSNum));
                    }
                }
            }

            // Collected rows are written on a SqlConnection, inside the event's SqlTransaction
            // when there is one.
            if (m_dbConnection is SqlConnection && m_bulkInsert)
            {
                // CheckConstraints makes the server enforce table constraints during the copy, and
                // passing dbTran keeps the copy in the event's transaction; a null transaction
                // makes the copy run without one. With no column mappings SqlBulkCopy maps by
                // position, so each staging table's column order must match its target table.
                using (SqlBulkCopy bulk = new SqlBulkCopy((SqlConnection)m_dbConnection, SqlBulkCopyOptions.CheckConstraints, (SqlTransaction)dbTran))
                {
                    // One SqlBulkCopy serves all three tables by switching DestinationTableName
                    // before each write; empty tables are skipped.
                    if (m_dataTableStringRef.Rows.Count > 0)
                    {
                        bulk.DestinationTableName = OSTab_StringRef;
                        bulk.WriteToServer(m_dataTableStringRef);
                        ExtendedLogLog.Debug(this, String.Format("(ID={0}) Executed bulkinsert to '{1}' ", affectedLine, bulk.DestinationTableName));
                    }

                    if (m_dataTableTime.Rows.Count > 0)
                    {
                        bulk.DestinationTableName = OSTab_Time;
                        bulk.WriteToServer(m_dataTableTime);
                        ExtendedLogLog.Debug(this, String.Format("(ID={0}) Executed bulkinsert to '{1}' ", affectedLine, bulk.DestinationTableName));
                    }

                    if (m_dataTableNum.Rows.Count > 0)
                    {
                        bulk.DestinationTableName = OSTab_Num;
                        bulk.WriteToServer(m_dataTableNum);
                        ExtendedLogLog.Debug(this, String.Format("(ID={0}) Executed bulkinsert to '{1}' ", affectedLine, bulk.DestinationTableName));
                    }



                    bulk.Close();
                }
            }
        }
        
        /// <summary>
        /// the SQL string for the recordset
        /// </summary>
        /// <param name="logEvent">the logging event</param>
        /// <returns>the statement</returns>
        protected virtual string GetLogStatement(LoggingEvent logEvent)
        {
            // The layout's output is used as a whole SQL statement by SendBuffer's non-prepared
            // path; without a layout an empty statement is returned.
            if ( Layout == null ) 
            {
                ErrorHandler.Error("ADOAppender: No Layout specified.");
                return "";
            }

            // Formatting with the invariant culture keeps numbers and dates in the statement
            // independent of the machine's culture.
            StringWriter writer = new StringWriter(CultureInfo.InvariantCulture);
            Layout.Format(writer, logEvent);

            return writer.ToString();
        }

        /// <summary>
        /// Connect to the database.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Connect to the database. Based on the properties of the connection
        /// properties object.
        /// </para>
        /// </remarks>
        private void InitializeDatabaseConnection()
        {
            // The old main command and connection are released first; the other commands are
            // disposed by their own initializers when InitializeDatabaseCommands runs next.
            try
            {
                // Clean up any resources used
                if (m_dbCommand_OSMain != null)
                {
                    try
                    {
                        m_dbCommand_OSMain.Dispose();
                    }
                    catch (Exception ex)
                    {
                        ExtendedLogLog.Warn(this, "Exception while disposing cached command object", ex);
                    }

                    m_dbCommand_OSMain = null;
                }

                if (m_dbConnection != null)
                {
                    try
                    {
                        m_dbConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        ExtendedLogLog.Warn(this, "Exception while disposing cached connection object", ex);
                    }

                    m_dbConnection = null;
                }

                // Create the DbConnection based on this ResolveConnectionType.
                m_dbConnection = (IDbConnection)Activator.CreateInstance(ResolveConnectionType());

                // Set the connection string for this connection
                m_dbConnection.ConnectionString = ConnectionString;

                // Open the database connection
                using (SecurityContext.Impersonate(this))
                {
                    // Opening under the security context means the connection is made as the
                    // impersonated identity.
                    m_dbConnection.Open();
                }
            }
            catch (Exception ex)
            {
                // Catch all exceptions caused by trying to open a database connection
                ErrorHandler.Error("Could not open database connection", ex);

                // The non-opened connection cannot be used in the future
                m_dbConnection = null;
            }
        }

        private void TestDatabaseExist()
        {
            // The connection string's own credentials are tried first; the fallback account is
            // tried only if that check does not find the database and a fallback user name is set.
            if (!TestDatabaseExist(SqlDatabase.GetUserNameFromConnectionString(m_connectionString), SqlDatabase.GetPasswordFromConnectionString(m_connectionString)) && !string.IsNullOrEmpty(m_fallbackUserName))
            {
                TestDatabaseExist(m_fallbackUserName, m_fallbackPassword);
            }
        }

        /// <summary>
        /// Works only for a SqlConnection and returns false for other providers. It connects to the
        /// server named in the connection string without a catalog and runs sp_databases. Each
        /// row's first column is compared with the catalog name using case-sensitive Equals.
        /// </summary>
        private bool TestDatabaseExist(string userName, string password)
        {
            if (m_dbConnection is SqlConnection)
            {
                bool exists = false;
                // Open the database connection
                SqlConnection con = null;
                try
                {
                    string dataSource = SqlDatabase.GetDataSourceFromConnectionString(ConnectionString);
                    string catalogName = SqlDatabase.GetDataBaseFromConnectionString(ConnectionString);

                    con = new SqlConnection("server=" + dataSource + ";uid=" + userName + ";pwd=" + password);
                    con.Open();

                    SqlCommand cmd = con.CreateCommand();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "sp_databases";

                    SqlDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        if (rdr.GetString(0).Equals(catalogName))
                        {
                            exists = true;
                        }
                    }
                    if (!exists)
                    {
                        this.ErrorHandler.Error("Database not exists");
                    }
                }
                catch (Exception ex)
                {
                    if (!userName.Equals(m_fallbackUserName) && password.Equals(m_fallbackPassword))
                    {
                        // we were not successful with the normal connectionstr
                        LogLog.Debug("Could not check existing databases from server [" + ServerName + "]", ex);
                    }
                    else
                    {
                        LogLog.Debug("Could not check existing databases from server", ex);
                    }
                }
                // The temporary connection is closed and its pool cleared, so no pooled connection
                // remains under these credentials.
                if (con != null)
                {
                    con.Close();
                    con.Dispose();

                    SqlConnection.ClearPool(con);
                }

                if (!exists)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Retrieves the class type of the ADO.NET provider where Log4Net will be connecting to.
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// <para>
        /// Retrieves the class type of the ADO.NET provider where Log4Net will be connecting to.
        /// The assembly where the class resides MUST be loaded prior to calling this method.
        /// </para>
        /// </remarks>
        protected virtual Type ResolveConnectionType()
        {
            try
            {
                // The type lookup throws on failure and is case-sensitive; the exception is
                // reported and rethrown to InitializeDatabaseConnection, which catches it.
                return SystemInfo.GetTypeFromString(m_connectionType, true, false);
            }
            catch (Exception e)
            {
                ErrorHandler.Error("Failed to load connection type [" + m_connectionType + "]", e);
                throw;
            }
        }

        /// <summary>
        /// Prepares the database command and initialize the parameters.
        /// </summary>
        private void InitializeDatabaseCommands()
        {
            // The SQL texts are built before the commands because each initializer copies its text
            // into the command it creates.
            m_dbCommands = new List<IDbCommand>();
            CreateCommandInsert_OSMain();
            CreateCommandInsert_OSLoggerID();
            CreateCommandInsert_OSKeyID();
            CreateCommandInsert_OSString();
            CreateCommandInsert_OSStringRef();
            CreateCommandInsert_OSNum();
            CreateCommandInsert_OSTime();
            CreateCommandUpdate_InsertCompleted();

            InitializeDatabaseCommand_OSMain( this.m_commandInsert_OSMain );
            InitializeDatabaseCommand_OSLoggerID(m_commandInsert_OSLoggerID);
            InitializeDatabaseCommand_OSKeyID( m_commandInsert_OSKeyID );
            InitializeDatabaseCommand_OSString(m_commandInsert_OSString);
            InitializeDatabaseCommand_OSStringRef( m_commandInsert_OSStringRef );
            InitializeDatabaseCommand_OSNum( this.CommandInsert_OSNum );
            InitializeDatabaseCommand_OSTime( this.CommandInsert_OSTime );
            InitializeDatabaseCommand_SelectIdentity();
            InitializeDatabaseCommand_InsertCompleted(this.CommandText_InsertCompleted);
        }

        /// <summary>
        /// Prepares the database command and initializes the parameters.
        /// </summary>
        /// <param name="myCommandText">The myCommanndText </param>
        private void InitializeDatabaseCommand_OSMain(string myCommandText)
        {
            // Three stages: create the command, add the configured parameters, then Prepare and
            // register it. A failure at any stage disposes the command and leaves the field null,
            // and SendBuffer then writes nothing on the prepared path.
            if (m_dbConnection != null && m_usePreparedCommand)
            {
                try
                {
                    if (m_dbCommand_OSMain != null)
                    {
                        try
                        {
                            m_dbCommand_OSMain.Dispose();
                        }
                        catch (Exception ex)
                        {
                            ExtendedLogLog.Warn(this, "Exception while disposing cached command object", ex);
                        }

                        m_dbCommand_OSMain = null;
                    }

                    // Create the command object
                    m_dbCommand_OSMain = m_dbConnection.CreateCommand();
                    m_dbCommand_OSMain.CommandType = m_commandType;
                    m_dbCommand_OSMain.CommandText = myCommandText;
                }
                catch (Exception e)
                {
                    ErrorHandler.Error("Could not create database command [" + CommandInsert_OSMain + "]", e);

                    if (m_dbCommand_OSMain != null)
                    {
                        try
                        {
                            m_dbCommand_OSMain.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSMain = null;
                    }
                }

                if (m_dbCommand_OSMain != null)
                {
                    try
                    {
                        // Set the parameters for the command
                        foreach (AdoNetOSAppenderParameter param in m_parameters)
                        {
                            try
                            {
                                // Each configured parameter adds itself to the command; a failure
                                // is rethrown to the outer catch so that the half-built command is
                                // disposed.
                                param.Prepare(m_dbCommand_OSMain);
                            }
                            catch (Exception e)
                            {
                                ErrorHandler.Error("Could not add database command parameter [" + param.ParameterName + "]", e);
                                throw;
                            }
                        }
                    }
                    catch
                    {
                        try
                        {
                            m_dbCommand_OSMain.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSMain = null;
                    }
                }

                if (m_dbCommand_OSMain != null)
                {
                    try
                    {
                        // Prepare the statement
                        m_dbCommand_OSMain.Prepare();
                        m_dbCommands.Add(m_dbCommand_OSMain);
                    }
                    catch (Exception e)
                    {
                        ErrorHandler.Error("Could not prepare database command [" + CommandInsert_OSMain + "]", e);

                        // If command could not be prepared, then release the resources and set it to a null value.
                        try
                        {
                            m_dbCommand_OSMain.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSMain = null;
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the database command and initializes the parameters.
        /// </summary>
        /// <param name="myCommandText">The myCommanndText </param>
        private void InitializeDatabaseCommand_OSKeyID(string myCommandText)
        {
            // Same three stages as the main command, with the fixed parameters @KeyID and @Key
            // matching the KeyID insert text.
            if (m_dbConnection != null && m_usePreparedCommand)
            {
                try
                {
                    if (m_dbCommand_OSKeyID != null)
                    {
                        try
                        {
                            m_dbCommand_OSKeyID.Dispose();
                        }
                        catch (Exception ex)
                        {
                            ExtendedLogLog.Warn(this, "Exception while disposing cached command object", ex);
                        }

                        m_dbCommand_OSKeyID = null;
                    }

                    // Create the command object
                    m_dbCommand_OSKeyID = m_dbConnection.CreateCommand();
                    m_dbCommand_OSKeyID.CommandType = m_commandType;
                    m_dbCommand_OSKeyID.CommandText = myCommandText;
                }
                catch (Exception e)
                {
                    ErrorHandler.Error("Could not create database command [" + CommandInsert_OSMain + "]", e);

                    if (m_dbCommand_OSKeyID != null)
                    {
                        try
                        {
                            m_dbCommand_OSKeyID.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSKeyID = null;
                    }
                }

                if (m_dbCommand_OSKeyID != null)
                {
                    try
                    {
                        IDbDataParameter param = null;
                        try
                        {
                            param = m_dbCommand_OSKeyID.CreateParameter();
                            param.ParameterName = "@KeyID";
                            param.DbType = DbType.Int64;
                            param.SourceColumn = "[KeyID]";
                            m_dbCommand_OSKeyID.Parameters.Add(param);

                            param = m_dbCommand_OSKeyID.CreateParameter();
                            param.ParameterName = "@Key";
                            param.DbType = DbType.String;
                            param.Size = 4000;
                            param.SourceColumn = "[Key]";
                            m_dbCommand_OSKeyID.Parameters.Add(param);
                        }
                        catch (Exception e)
                        {
                            ErrorHandler.Error("Could not add database command parameter [" + param.ParameterName + "]", e);
                            throw;
                        }
                    }
                    catch
                    {
                        try
                        {
                            m_dbCommand_OSKeyID.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSKeyID = null;
                    }
                }

                if (m_dbCommand_OSKeyID != null)
                {
                    try
                    {
                        // Prepare the statement
                        m_dbCommand_OSKeyID.Prepare();
                        m_dbCommands.Add(m_dbCommand_OSKeyID);
                    }
                    catch (Exception e)
                    {
                        ErrorHandler.Error("Could not prepare database command [" + CommandInsert_OSMain + "]", e);

                        // If command could not be prepared, then release the resources and set it to a null value.
                        try
                        {
                            m_dbCommand_OSKeyID.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSKeyID = null;
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the database command and initializes the parameters.
        /// </summary>
        /// <param name="myCommandText">The myCommanndText </param>
        private void InitializeDatabaseCommand_OSString(string myCommandText)
        {
            // Same three stages, with @ValueID and @Value matching the _String insert text.
            if (m_dbConnection != null && m_usePreparedCommand)
            {
                try
                {
                    if (m_dbCommand_OSString != null)
                    {
                        try
                        {
                            m_dbCommand_OSString.Dispose();
                        }
                        catch (Exception ex)
                        {
                            ExtendedLogLog.Warn(this, "Exception while disposing cached command object", ex);
                        }

                        m_dbCommand_OSString = null;
                    }

                    // Create the command object
                    m_dbCommand_OSString = m_dbConnection.CreateCommand();
                    m_dbCommand_OSString.CommandType = m_commandType;
                    m_dbCommand_OSString.CommandText = myCommandText;
                }
                catch (Exception e)
                {
                    ErrorHandler.Error("Could not create database command [" + CommandInsert_OSMain + "]", e);

                    if (m_dbCommand_OSString != null)
                    {
                        try
                        {

                            m_dbCommand_OSString.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSString = null;
                    }
                }

                if (m_dbCommand_OSString != null)
                {
                    try
                    {
                        IDbDataParameter param = null;
                        try
                        {
                            param = m_dbCommand_OSString.CreateParameter();
                            param.ParameterName = "@ValueID";
                            param.DbType = DbType.Int64;
                            param.SourceColumn = "[ValueID]";
                            m_dbCommand_OSString.Parameters.Add(param);

                            param = m_dbCommand_OSString.CreateParameter();
                            param.ParameterName = "@Value";
                            param.DbType = DbType.String;
                            param.Size = 4000;
                            param.SourceColumn = "[Value]";
                            m_dbCommand_OSString.Parameters.Add(param);
                        }
                        catch (Exception e)
                        {
                            ErrorHandler.Error("Could not add database command parameter [" + param.ParameterName + "]", e);
                            throw;
                        }
                    }
                    catch
                    {
                        try
                        {
                            m_dbCommand_OSString.Dispose();

                        }
                        catch
                        {
                        }

                        m_dbCommand_OSString = null;
                    }
                }

                if (m_dbCommand_OSString != null)
                {
                    try
                    {
                        // Prepare the statement
                        m_dbCommand_OSString.Prepare();
                        m_dbCommands.Add(m_dbCommand_OSString);
                    }
                    catch (Exception e)
                    {
                        ErrorHandler.Error("Could not prepare database command [" + CommandInsert_OSMain + "]", e);

                        // If command could not be prepared, then release the resources and set it to a null value.
                        try
                        {
                            m_dbCommand_OSString.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSString = null;
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the database command and initializes the parameters.
        /// </summary>
        /// <param name="myCommandText">The myCommanndText </param>
        private void InitializeDatabaseCommand_OSUpdate(string myCommandText)
        {
            // Builds the command used by UpdateAndInsertOnUpdate, with the five parameters that
            // method reads by name.
            if (m_dbConnection != null && m_usePreparedCommand)
            {
                try
                {
                    if (m_dbCommand_OSUpdate != null)
                    {
                        try
                        {
                            m_dbCommand_OSUpdate.Dispose();
                        }
                        catch (Exception ex)
                        {
                            ExtendedLogLog.Warn(this, "Exception while disposing cached command object", ex);
                        }

                        m_dbCommand_OSUpdate = null;
                    }

                    // Create the command object
                    m_dbCommand_OSUpdate = m_dbConnection.CreateCommand();
                    m_dbCommand_OSUpdate.CommandType = m_commandType;
                    m_dbCommand_OSUpdate.CommandText = myCommandText;
                }
                catch (Exception e)
                {
                    ErrorHandler.Error("Could not create database command [" + CommandInsert_OSMain + "]", e);

                    if (m_dbCommand_OSUpdate != null)
                    {
                        try
                        {
                            m_dbCommand_OSUpdate.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSUpdate = null;
                    }
                }

                if (m_dbCommand_OSUpdate != null)
                {
                    try
                    {
                        IDbDataParameter param = null;
                        try
                        {
                            param = m_dbCommand_OSUpdate.CreateParameter();
                            param.ParameterName = "@ID";
                            param.DbType = DbType.Int64;
                            param.SourceColumn = "[ID]";
                            m_dbCommand_OSUpdate.Parameters.Add(param);

                            param = m_dbCommand_OSUpdate.CreateParameter();
                            param.ParameterName = "@KeyID";
                            param.DbType = DbType.Int64;
                            param.SourceColumn = "[KeyID]";
                            m_dbCommand_OSUpdate.Parameters.Add(param);

                            param = m_dbCommand_OSUpdate.CreateParameter();
                            param.ParameterName = "@Key";
                            param.DbType = DbType.String;
                            param.Size = 4000;
                            param.SourceColumn = "[Key]";
                            m_dbCommand_OSUpdate.Parameters.Add(param);
                            
                            param = m_dbCommand_OSUpdate.CreateParameter();
                            param.ParameterName = "@ValueID";
                            param.DbType = DbType.Int64;
                            param.SourceColumn = "[ValueID]";
                            m_dbCommand_OSUpdate.Parameters.Add(param);

                            param = m_dbCommand_OSUpdate.CreateParameter();
                            param.ParameterName = "@Value";
                            param.DbType = DbType.String;
                            param.Size = 4000;
                            param.SourceColumn = "[Value]";
                            m_dbCommand_OSUpdate.Parameters.Add(param);
                        }
                        catch (Exception e)
                        {
                            ErrorHandler.Error("Could not add database command parameter [" + param.ParameterName + "]", e);
                            throw;
                        }
                    }
                    catch
                    {
                        try
                        {
                            m_dbCommand_OSUpdate.Dispose();

                        }
                        catch
                        {
                        }

                        m_dbCommand_OSUpdate = null;
                    }
                }

                if (m_dbCommand_OSUpdate != null)
                {
                    try
                    {
                        // Prepare the statement
                        m_dbCommand_OSUpdate.Prepare();
                        m_dbCommands.Add(m_dbCommand_OSUpdate);
                    }
                    catch (Exception e)
                    {
                        ErrorHandler.Error("Could not prepare database command [" + CommandInsert_OSMain + "]", e);

                        // If command could not be prepared, then release the resources and set it to a null value.
                        try
                        {
                            m_dbCommand_OSUpdate.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSUpdate = null;
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the database command and initializes the parameters.
        /// </summary>
        /// <param name="myCommandText">The myCommanndText </param>
        private void InitializeDatabaseCommand_OSStringRef(string myCommandText)
        {
            // Same three stages for the _StringRef insert; on a SqlConnection it also creates the
            // staging table used by the bulk path.
            if (m_dbConnection != null && m_usePreparedCommand)
            {
                try
                {
                    if (m_dbCommand_OSStringRef != null)
                    {
                        try
                        {
                            m_dbCommand_OSStringRef.Dispose();
                        }
                        catch (Exception ex)
                        {
                            ExtendedLogLog.Warn(this, "Exception while disposing cached command object", ex);
                        }

                        m_dbCommand_OSStringRef = null;
                    }

                    // Create the command object
                    m_dbCommand_OSStringRef = m_dbConnection.CreateCommand();
                    m_dbCommand_OSStringRef.CommandType = m_commandType;
                    m_dbCommand_OSStringRef.CommandText = myCommandText;
                }
                catch (Exception e)
                {
                    ErrorHandler.Error("Could not create database command [" + CommandInsert_OSMain + "]", e);

                    if (m_dbCommand_OSStringRef != null)
                    {
                        try
                        {
                            m_dbCommand_OSStringRef.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSStringRef = null;
                    }
                }

                if (m_dbCommand_OSStringRef != null)
                {
                    try
                    {
                        IDbDataParameter param = null;
                        try
                        {

                            param = m_dbCommand_OSStringRef.CreateParameter();
                            param.ParameterName = "@ID";
                            param.DbType = DbType.Int64;
                            param.SourceColumn = "[ID]";
                            m_dbCommand_OSStringRef.Parameters.Add(param);


                            param = m_dbCommand_OSStringRef.CreateParameter();
                            param.ParameterName = "@KeyID";
                            param.DbType = DbType.Int64;
                            param.SourceColumn = "[KeyID]";
                            m_dbCommand_OSStringRef.Parameters.Add(param);

                            param = m_dbCommand_OSStringRef.CreateParameter();
                            param.ParameterName = "@ValueID";
                            param.DbType = DbType.Int64;
                            param.SourceColumn = "[ValueID]";
                            m_dbCommand_OSStringRef.Parameters.Add(param);
                        }
                        catch (Exception e)
                        {
                            ErrorHandler.Error("Could not add database command parameter [" + param.ParameterName + "]", e);
                            throw;
                        }
                    }
                    catch
                    {
                        try
                        {
                            m_dbCommand_OSStringRef.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSStringRef = null;
                    }
                    // The staging table is built only once; its columns ID, KeyID and ValueID, all
                    // Int64, are in the positional order the bulk copy relies on.
                    if (m_dbConnection is SqlConnection)
                    {
                        try
                        {
                            if (m_dataTableStringRef == null)
                            {
                                m_dataTableStringRef = new DataTable(OSTab_StringRef);
                                DataColumn dc = new DataColumn();
                                dc.DataType = Type.GetType("System.Int64");
                                dc.ColumnName = "ID";
                                dc.AutoIncrement = false;
                                dc.ReadOnly = false;
                                dc.Unique = false;
                                m_dataTableStringRef.Columns.Add(dc);

                                dc = new DataColumn();
                                dc.DataType = Type.GetType("System.Int64");
                                dc.ColumnName = "KeyID";
                                dc.AutoIncrement = false;
                                dc.ReadOnly = false;
                                dc.Unique = false;
                                m_dataTableStringRef.Columns.Add(dc);

                                dc = new DataColumn();
                                dc.DataType = Type.GetType("System.Int64");
                                dc.ColumnName = "ValueID";
                                dc.AutoIncrement = false;
                                dc.ReadOnly = false;
                                dc.Unique = false;
                                m_dataTableStringRef.Columns.Add(dc);

                                // The primary key (ID, KeyID) makes the DataTable refuse a second
                                // row for the same key within one event.
                                DataColumn[] keys = new DataColumn[2];
                                keys[0] = m_dataTableStringRef.Columns["ID"];
                                keys[1] = m_dataTableStringRef.Columns["KeyID"];
                                m_dataTableStringRef.PrimaryKey = keys;
                            }
                        }
                        catch
                        {
                            try
                            {
                                m_dataTableStringRef.Dispose();
                            }
                            catch
                            {
                            }

                            m_dataTableStringRef = null;
                        }
                    }
                }

                if (m_dbCommand_OSStringRef != null)
                {
                    try
                    {
                        // Prepare the statement
                        m_dbCommand_OSStringRef.Prepare();
                        m_dbCommands.Add(m_dbCommand_OSStringRef);
                    }
                    catch (Exception e)
                    {
                        ErrorHandler.Error("Could not prepare database command [" + CommandInsert_OSMain + "]", e);

                        // If command could not be prepared, then release the resources and set it to a null value.
                        try
                        {
                            m_dbCommand_OSStringRef.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSStringRef = null;
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the database command and initializes the parameters.
        /// </summary>
        /// <param name="myCommandText">The myCommanndText </param>
        private void InitializeDatabaseCommand_OSLoggerID(string myCommandText)
        {
            // Same three stages for the logger insert, with @LoggerID and @Logger.
            if (m_dbConnection != null && m_usePreparedCommand)
            {
                try
                {
                    if (m_dbCommand_OSLoggerID != null)
                    {
                        try
                        {
                            m_dbCommand_OSLoggerID.Dispose();
                        }
                        catch (Exception ex)
                        {
                            ExtendedLogLog.Warn(this, "Exception while disposing cached command object", ex);
                        }

                        m_dbCommand_OSLoggerID = null;
                    }

                    // Create the command object
                    m_dbCommand_OSLoggerID = m_dbConnection.CreateCommand();
                    m_dbCommand_OSLoggerID.CommandType = m_commandType;
                    m_dbCommand_OSLoggerID.CommandText = myCommandText;
                }
                catch (Exception e)
                {
                    ErrorHandler.Error("Could not create database command [" + CommandInsert_OSMain + "]", e);

                    if (m_dbCommand_OSLoggerID != null)
                    {
                        try
                        {
                            m_dbCommand_OSLoggerID.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSLoggerID = null;
                    }
                }

                if (m_dbCommand_OSLoggerID != null)
                {
                    try
                    {
                        IDbDataParameter param = null;
                        try
                        {
                            param = m_dbCommand_OSLoggerID.CreateParameter();
                            param.ParameterName = "@LoggerID";
                            param.DbType = DbType.Int64;
                            param.SourceColumn = "LoggerID";
                            m_dbCommand_OSLoggerID.Parameters.Add(param);

                            param = m_dbCommand_OSLoggerID.CreateParameter();
                            param.ParameterName = "@Logger";
                            param.DbType = DbType.String;
                            param.Size = 4000;
                            param.SourceColumn = "Logger";
                            m_dbCommand_OSLoggerID.Parameters.Add(param);
                        }
                        catch (Exception e)
                        {
                            ErrorHandler.Error("Could not add database command parameter [" + param.ParameterName + "]", e);
                            throw;
                        }
                    }
                    catch
                    {
                        try
                        {
                            m_dbCommand_OSLoggerID.Dispose();

                        }
                        catch
                        {
                        }

                        m_dbCommand_OSLoggerID = null;
                    }
                }

                if (m_dbCommand_OSLoggerID != null)
                {
                    try
                    {
                        // Prepare the statement
                        m_dbCommand_OSLoggerID.Prepare();
                        m_dbCommands.Add(m_dbCommand_OSLoggerID);
                    }
                    catch (Exception e)
                    {
                        ErrorHandler.Error("Could not prepare database command [" + CommandInsert_OSMain + "]", e);

                        // If command could not be prepared, then release the resources and set it to a null value.
                        try
                        {
                            m_dbCommand_OSLoggerID.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSLoggerID = null;
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the database command and initializes the parameters.
        /// </summary>
        /// <param name="myCommandText">The myCommanndText </param>
        private void InitializeDatabaseCommand_OSNum(string myCommandText)
        {
            // Same three stages for the _Num insert; @Value is a string parameter because
            // non-string values arrive already converted to text.
            if (m_dbConnection != null && m_usePreparedCommand)
            {
                try
                {
                    if (m_dbCommand_OSNum != null)
                    {
                        try
                        {
                            m_dbCommand_OSNum.Dispose();
                        }
                        catch (Exception ex)
                        {
                            ExtendedLogLog.Warn(this, "Exception while disposing cached command object", ex);
                        }

                        m_dbCommand_OSNum = null;
                    }

                    // Create the command object
                    m_dbCommand_OSNum = m_dbConnection.CreateCommand();
                    m_dbCommand_OSNum.CommandType = m_commandType;
                    m_dbCommand_OSNum.CommandText = myCommandText;
                }
                catch (Exception e)
                {
                    ErrorHandler.Error("Could not create database command [" + myCommandText + "]", e);

                    if (m_dbCommand_OSNum != null)
                    {
                        try
                        {
                            m_dbCommand_OSNum.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSNum = null;
                    }
                }

                if (m_dbCommand_OSNum != null)
                {
                    try
                    {
                        IDbDataParameter param = null;
                        try
                        {
                            param = m_dbCommand_OSNum.CreateParameter();
                            param.ParameterName = "@ID";
                            param.DbType = DbType.Int64;
                            param.SourceColumn = "[ID]";
                            m_dbCommand_OSNum.Parameters.Add(param);

                            param = m_dbCommand_OSNum.CreateParameter();
                            param.ParameterName = "@KeyID";
                            param.DbType = DbType.Int64;
                            param.SourceColumn = "[KeyID]";
                            m_dbCommand_OSNum.Parameters.Add(param);

                            param = m_dbCommand_OSNum.CreateParameter();
                            param.ParameterName = "@Value";
                            param.DbType = DbType.String;
                            param.Size = 4000;
                            param.SourceColumn = "[Value]";
                            m_dbCommand_OSNum.Parameters.Add(param);
                        }
                        catch (Exception e)
                        {
                            ErrorHandler.Error("Could not add database command parameter [" + param.ParameterName + "]", e);
                            throw;
                        }
                    }
                    catch
                    {
                        try
                        {
                            m_dbCommand_OSNum.Dispose();

                        }
                        catch
                        {
                        }

                        m_dbCommand_OSNum = null;
                    }

                    // The staging table holds ID, KeyID and Value in the order of the _Num
                    // columns, with Value as a string.
                    if (m_dbConnection is SqlConnection)
                    {
                        try
                        {
                            if (m_dataTableNum == null)
                            {
                                m_dataTableNum = new DataTable(OSTab_Num);
                                DataColumn dc = new DataColumn();
                                dc.DataType = Type.GetType("System.Int64");
                                dc.ColumnName = "ID";
                                dc.AutoIncrement = false;
                                dc.ReadOnly = false;
                                dc.Unique = false;
                                m_dataTableNum.Columns.Add(dc);

                                dc = new DataColumn();
                                dc.DataType = Type.GetType("System.Int64");
                                dc.ColumnName = "KeyID";
                                dc.AutoIncrement = false;
                                dc.ReadOnly = false;
                                dc.Unique = false;
                                m_dataTableNum.Columns.Add(dc);

                                dc = new DataColumn();
                                dc.DataType = Type.GetType("System.String");
                                dc.ColumnName = "Value";
                                dc.AutoIncrement = false;
                                dc.ReadOnly = false;
                                dc.Unique = false;
                                m_dataTableNum.Columns.Add(dc);

                                DataColumn[] keys = new DataColumn[2];
                                keys[0] = m_dataTableNum.Columns["ID"];
                                keys[1] = m_dataTableNum.Columns["KeyID"];
                                m_dataTableNum.PrimaryKey = keys;
                            }
                        }
                        catch
                        {
                            try
                            {
                                m_dataTableNum.Dispose();
                            }
                            catch
                            {
                            }

                            m_dataTableNum = null;
                        }
                    }
                }

                if (m_dbCommand_OSNum != null)
                {
                    try
                    {
                        // Prepare the statement
                        m_dbCommand_OSNum.Prepare();
                        m_dbCommands.Add(m_dbCommand_OSNum);
                    }
                    catch (Exception e)
                    {
                        ErrorHandler.Error("Could not prepare database command [" + myCommandText + "]", e);

                        // If command could not be prepared, then release the resources and set it to a null value.
                        try
                        {
                            m_dbCommand_OSNum.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSNum = null;
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the database command and initializes the parameters.
        /// </summary>
        /// <param name="myCommandText">The myCommanndText </param>
        private void InitializeDatabaseCommand_OSTime(string myCommandText)
        {
            // Same three stages for the _Time insert, carrying both the UTC and the local value of
            // each date property.
            if (m_dbConnection != null && m_usePreparedCommand)
            {
                try
                {
                    if (m_dbCommand_OSTime != null)
                    {
                        try
                        {
                            m_dbCommand_OSTime.Dispose();
                        }
                        catch (Exception ex)
                        {
                            ExtendedLogLog.Warn(this, "Exception while disposing cached command object", ex);
                        }

                        m_dbCommand_OSTime = null;
                    }

                    // Create the command object
                    m_dbCommand_OSTime = m_dbConnection.CreateCommand();
                    m_dbCommand_OSTime.CommandType = m_commandType;
                    m_dbCommand_OSTime.CommandText = myCommandText;
                }
                catch (Exception e)
                {
                    ErrorHandler.Error("Could not create database command [" + myCommandText + "]", e);

                    if (m_dbCommand_OSTime != null)
                    {
                        try
                        {
                            m_dbCommand_OSTime.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSTime = null;
                    }
                }

                if (m_dbCommand_OSTime != null)
                {
                    try
                    {
                        IDbDataParameter param = null;
                        try
                        {
                            param = m_dbCommand_OSTime.CreateParameter();
                            param.ParameterName = "@ID";
                            param.DbType = DbType.Int64;
                            param.SourceColumn = "[ID]";
                            m_dbCommand_OSTime.Parameters.Add(param);

                            param = m_dbCommand_OSTime.CreateParameter();
                            param.ParameterName = "@KeyID";
                            param.DbType = DbType.Int64;
                            param.SourceColumn = "[KeyID]";
                            m_dbCommand_OSTime.Parameters.Add(param);

                            param = m_dbCommand_OSTime.CreateParameter();
                            param.ParameterName = "@ValueUtc";
                            param.DbType = DbType.DateTime;
                            param.SourceColumn = "ValueUtc";
                            m_dbCommand_OSTime.Parameters.Add(param);

                            param = m_dbCommand_OSTime.CreateParameter();
                            param.ParameterName = "@ValueLocal";
                            param.DbType = DbType.DateTime;
                            param.SourceColumn = "ValueLocal";
                            m_dbCommand_OSTime.Parameters.Add(param);
                        }
                        catch (Exception e)
                        {
                            ErrorHandler.Error("Could not add database command parameter [" + param.ParameterName + "]", e);
                            throw;
                        }
                    }
                    catch
                    {
                        try
                        {
                            m_dbCommand_OSTime.Dispose();

                        }
                        catch
                        {
                        }

                        m_dbCommand_OSTime = null;
                    }

                    // Staging columns ID, KeyID, ValueUtc and ValueLocal follow the column order
                    // of the _Time insert.
                    if (m_dbConnection is SqlConnection)
                    {
                        try
                        {
                            if (m_dataTableTime == null)
                            {
                                m_dataTableTime = new DataTable(OSTab_Time);
                                DataColumn dc = new DataColumn();
                                dc.DataType = Type.GetType("System.Int64");
                                dc.ColumnName = "ID";
                                dc.AutoIncrement = false;
                                dc.ReadOnly = false;
                                dc.Unique = false;
                                m_dataTableTime.Columns.Add(dc);

                                dc = new DataColumn();
                                dc.DataType = Type.GetType("System.Int64");
                                dc.ColumnName = "KeyID";
                                dc.AutoIncrement = false;
                                dc.ReadOnly = false;
                                dc.Unique = false;
                                m_dataTableTime.Columns.Add(dc);

                                dc = new DataColumn();
                                dc.DataType = Type.GetType("System.DateTime");
                                dc.ColumnName = "ValueUtc";
                                dc.AutoIncrement = false;
                                dc.ReadOnly = false;
                                dc.Unique = false;
                                m_dataTableTime.Columns.Add(dc);

                                dc = new DataColumn();
                                dc.DataType = Type.GetType("System.DateTime");
                                dc.ColumnName = "ValueLocal";
                                dc.AutoIncrement = false;
                                dc.ReadOnly = false;
                                dc.Unique = false;
                                m_dataTableTime.Columns.Add(dc);

                                DataColumn[] keys = new DataColumn[2];
                                keys[0] = m_dataTableTime.Columns["ID"];
                                keys[1] = m_dataTableTime.Columns["KeyID"];
                                m_dataTableTime.PrimaryKey = keys;
                            }
                        }
                        catch
                        {
                            try
                            {
                                m_dataTableStringRef.Dispose();
                            }
                            catch
                            {
                            }

                            m_dataTableStringRef = null;
                        }
                    }
                }

                if (m_dbCommand_OSTime != null)
                {
                    try
                    {
                        // Prepare the statement
                        m_dbCommand_OSTime.Prepare();
                        m_dbCommands.Add(m_dbCommand_OSTime);
                    }
                    catch (Exception e)
                    {
                        ErrorHandler.Error("Could not prepare database command [" + myCommandText + "]", e);

                        // If command could not be prepared, then release the resources and set it to a null value.
                        try
                        {
                            m_dbCommand_OSTime.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_OSTime = null;
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the database command and initializes the parameters.
        /// </summary>
        private void InitializeDatabaseCommandOSUpdateSelection()
        {
            // Creates a command with no text or parameters; any text has to be set before it is
            // executed.
            if (m_dbConnection != null && m_usePreparedCommand)
            {
                try
                {
                    if (m_dbCommandOSUpdateSelection != null)
                    {
                        try
                        {
                            m_dbCommandOSUpdateSelection.Dispose();
                        }
                        catch (Exception ex)
                        {
                            ExtendedLogLog.Warn(this, "Exception while disposing cached command object", ex);
                        }

                        m_dbCommandOSUpdateSelection = null;
                    }

                    // Create the command object
                    m_dbCommandOSUpdateSelection = m_dbConnection.CreateCommand();
                    m_dbCommandOSUpdateSelection.CommandType = m_commandType;
                }
                catch (Exception e)
                {
                    ErrorHandler.Error("Could not create database commandOSUpdateSelection", e);

                    if (m_dbCommandOSUpdateSelection != null)
                    {
                        try
                        {
                            m_dbCommandOSUpdateSelection.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommandOSUpdateSelection = null;
                    }
                }

                if (m_dbCommandOSUpdateSelection != null)
                {
                    try
                    {
                        // Prepare the statement
                        m_dbCommandOSUpdateSelection.Prepare();
                        m_dbCommands.Add(m_dbCommandOSUpdateSelection);
                    }
                    catch (Exception e)
                    {
                        ErrorHandler.Error("Could not prepare database command", e);

                        // If command could not be prepared, then release the resources and set it to a null value.
                        try
                        {
                            m_dbCommandOSUpdateSelection.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommandOSUpdateSelection = null;
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the database command and initializes the parameters.
        /// </summary>
        /// <param name="myCommandText">The myCommanndText </param>
        private void InitializeDatabaseCommand_InsertCompleted(string myCommandText)
        {
            // Same three stages for the completion update, whose @ID and @InsertCompleted are
            // filled by CompleteInsert.
            if (m_dbConnection != null && m_usePreparedCommand)
            {
                try
                {
                    if (m_dbCommand_InsertCompleted != null)
                    {
                        try
                        {
                            m_dbCommand_InsertCompleted.Dispose();
                        }
                        catch (Exception ex)
                        {
                            ExtendedLogLog.Warn(this, "Exception while disposing cached command object", ex);
                        }

                        m_dbCommand_InsertCompleted = null;
                    }

                    // Create the command object
                    m_dbCommand_InsertCompleted = m_dbConnection.CreateCommand();
                    m_dbCommand_InsertCompleted.CommandType = m_commandType;
                    m_dbCommand_InsertCompleted.CommandText = myCommandText;
                }
                catch (Exception e)
                {
                    ErrorHandler.Error("Could not create database command [" + myCommandText + "]", e);

                    if (m_dbCommand_InsertCompleted != null)
                    {
                        try
                        {
                            m_dbCommand_InsertCompleted.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_InsertCompleted = null;
                    }
                }

                if (m_dbCommand_InsertCompleted != null)
                {
                    try
                    {
                        IDbDataParameter param = null;
                        try
                        {

                            param = m_dbCommand_InsertCompleted.CreateParameter();
                            param.ParameterName = "@ID";
                            param.DbType = DbType.Int64;
                            param.SourceColumn = "[ID]";
                            m_dbCommand_InsertCompleted.Parameters.Add(param);


                            param = m_dbCommand_InsertCompleted.CreateParameter();
                            param.ParameterName = "@InsertCompleted";
                            param.DbType = DbType.DateTime;
                            param.SourceColumn = "InsertCompleted";
                            m_dbCommand_InsertCompleted.Parameters.Add(param);
                        }
                        catch (Exception e)
                        {
                            ErrorHandler.Error("Could not add database command parameter [" + param.ParameterName + "]", e);
                            throw;
                        }
                    }
                    catch
                    {
                        try
                        {
                            m_dbCommand_InsertCompleted.Dispose();

                        }
                        catch
                        {
                        }

                        m_dbCommand_InsertCompleted = null;
                    }
                }

                if (m_dbCommand_InsertCompleted != null)
                {
                    try
                    {
                        // Prepare the statement
                        m_dbCommand_InsertCompleted.Prepare();
                        m_dbCommands.Add(m_dbCommand_InsertCompleted);
                    }
                    catch (Exception e)
                    {
                        ErrorHandler.Error("Could not prepare database command [" + myCommandText + "]", e);

                        // If command could not be prepared, then release the resources and set it to a null value.
                        try
                        {
                            m_dbCommand_InsertCompleted.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_InsertCompleted = null;
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the database command that selects the last inserted identity.
        /// </summary>
        private void InitializeDatabaseCommand_SelectIdentity()
        {
            // Needs no parameters; LogEvent executes it after each main insert to read the new
            // row's ID.
            if (m_dbConnection != null && m_usePreparedCommand)
            {
                try
                {
                    if (m_dbCommand_SelectIdentity != null)
                    {
                        try
                        {
                            m_dbCommand_SelectIdentity.Dispose();
                        }
                        catch (Exception ex)
                        {
                            ExtendedLogLog.Warn(this, "Exception while disposing cached command object", ex);
                        }

                        m_dbCommand_SelectIdentity = null;
                    }

                    // Create the command object
                    m_dbCommand_SelectIdentity = m_dbConnection.CreateCommand();
                    m_dbCommand_SelectIdentity.CommandType = m_commandType;
                    m_dbCommand_SelectIdentity.CommandText = "select @@identity";
                }
                catch (Exception e)
                {
                    ErrorHandler.Error("Could not create database command [ select @@identity ]", e);

                    if (m_dbCommand_SelectIdentity != null)
                    {
                        try
                        {
                            m_dbCommand_SelectIdentity.Dispose();

                        }
                        catch
                        {
                        }

                        m_dbCommand_SelectIdentity = null;
                    }
                }


                if (m_dbCommand_SelectIdentity != null)
                {
                    try
                    {
                        // Prepare the statement
                        m_dbCommand_SelectIdentity.Prepare();
                        m_dbCommands.Add(m_dbCommand_SelectIdentity);
                    }
                    catch (Exception e)
                    {
                        ErrorHandler.Error("Could not prepare database command", e);

                        // If command could not be prepared, then release the resources and set it to a null value.
                        try
                        {
                            m_dbCommand_SelectIdentity.Dispose();
                        }
                        catch
                        {
                        }

                        m_dbCommand_SelectIdentity = null;
                    }
                }
            }
        }

        private void TestTablesExist()
        {
            // Runs only on an open connection. The caches are replaced with empty ones because ids
            // cached before a reconnect or table creation may no longer match the database. The
            // helper then receives the base table name, not the OS-prefixed one.
            if (m_dbConnection != null && (m_dbConnection.State == ConnectionState.Open))
            {
                // clear internal cache
                m_loggerIdHashTable = new OrganizedHashtable();
                m_keyIdHashTable = new OrganizedHashtable();
                m_stringRefIdHashTable = new OrganizedHashtable();
                
                // Get database
                SqlDatabase.CreateOSTables(ConnectionString, MainLoggingTab, this.ErrorHandler);
            }
        }

        #region IAppenderUpdatable Members

        /// <summary>
        /// Adds a <see cref="IUpdate"/> instance.
        /// </summary>
        /// <param name="updateValue">The <see cref="IUpdate"/> to add.</param>
        public void AddUpdateValue(IUpdate updateValue)
        {
            // The parameter name reported in the exception is "newUpdateValue".
            if (updateValue == null)
            {
                throw new ArgumentNullException("newUpdateValue");
            }

            // Adds under a lock on the appender, and recreates the list if it was set to null.
            lock (this)
            {
                if (m_updateValues == null)
                {
                    m_updateValues = new ArrayList();
                }

                m_updateValues.Add(updateValue);
            }
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public ArrayList GetUpdateValues
        {
            get { return m_updateValues; }
        }

        /// <summary>
        /// Returns the live list, so SetStandardParameters and AddParameter change what callers see
        /// through it.
        /// </summary>
        public List<AdoNetOSAppenderParameter> Parameters
        {
            get { return m_parameters; }
        }

        public void RemoveAllUpdateValues()
        {
            m_updateValues.Clear();
        }

        public virtual void DoUpdate(IDbTransaction dbTran)
        {
        }
        #endregion
    }
}
