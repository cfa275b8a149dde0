/*
 * Configures the logging library once and hands out logger wrappers over it. Init works out a
 * configuration file. It uses the explicit path if one is given. Otherwise it builds a name from
 * the application name and looks for it first in a Settings directory, then in the executable
 * directory. Under a lock it configures the library to watch that file, records the absolute path
 * and sets the shared Initialized flag, so later calls return early. GetLogger and
 * GetContextLogger build a new nested Logger on each call around a library logger found by type or
 * by dotted name. Logger forwards each level to that logger, mapping Category values to level
 * calls and Context objects to their InternalContext.
 */
namespace MiveTra.Base.Logging
{
    using MiveTra.Base.Logging;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Security;
    using System.Text.RegularExpressions;

    /// <summary>
    /// This class contains methods to retreive loggers.
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Holds the synchronization object.
        /// </summary>
        private static readonly object _SyncObj = new object();

        /// <summary>
        /// Holds the logger object for this class.
        /// </summary>
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(LogManager));

        /// <summary>
        /// Initializes the LogManager with the default configuration file.
        /// </summary>
        public static void Init()
        {
            // Unlocked fast path: once initialized, the call returns before any file search, and
            // the three-argument overload repeats the check under the lock anyway.
            if (LogManager.Initialized)
            {
                return;
            }

            // With all three arguments null, the file name comes from the AppDomain friendly name
            // and the file-only ConfigureAndWatch overload is chosen.
            LogManager.Init(null, null, null);
        }

        /// <summary>
        /// Initializes the LogManager.
        /// </summary>
        /// <param name="configurationFile">The full path to configuration file.</param>
        public static void Init(string configurationFile)
        {
            // applicationName is null here, so an empty or null path is resolved from the
            // AppDomain friendly name.
            LogManager.Init(configurationFile, null, null);
        }

        /// <summary>
        /// Initializes the LogManager.
        /// </summary>
        /// <param name="configurationFile">The full path to configuration file.</param>
        /// <param name="applicationName">Der Name der Applikation</param>
        /// <param name="instanceName">Der Instanz-Name</param>
        [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "LogManager")]
        public static void Init(string configurationFile, string applicationName, string instanceName)
        {
            // Checked before the lock so that calls after a successful Init skip both the file
            // search and lock contention.
            if (LogManager.Initialized)
            {
                return;
            }

            // The file search runs outside the lock, so two racing callers may both search; only
            // the first to enter the lock uses its result.
            if (string.IsNullOrEmpty(configurationFile))
            {
                // Returns an existing candidate if one is found, otherwise the Settings-directory
                // candidate even when that file is absent, so the path is non-empty afterwards.
                configurationFile = DetermineConfigurationFile(applicationName);
            }

            FileInfo configFile;

            lock (LogManager._SyncObj)
            {
                // A thread that waited on the lock while another finished Init leaves here, so
                // configuration never runs twice.
                if (LogManager.Initialized)
                {
                    return;
                }

                if (configurationFile == null)
                {
                    throw new ArgumentNullException("configurationFile");
                }

                try
                {
                    // The FileInfo constructor checks only the path text and does not require the
                    // file to exist, so a missing file passes this step.
                    configFile = new FileInfo(configurationFile);
                }
                catch (ArgumentException ae)
                {
                    // Each path-related exception from the FileInfo constructor is rethrown as
                    // LogManagerInitException, with the original as inner exception and the
                    // rejected path in the message; other exception types propagate unchanged.
                    string msg = string.Format(CultureInfo.CurrentUICulture, "Cannot use {0} for initialization of LogManager.", configurationFile);
                    throw new LogManagerInitException(msg, ae);
                }
                catch (SecurityException se)
                {
                    string msg = string.Format(CultureInfo.CurrentUICulture, "Cannot use {0} for initialization of LogManager.", configurationFile);
                    throw new LogManagerInitException(msg, se);
                }
                catch (UnauthorizedAccessException uae)
                {
                    string msg = string.Format(CultureInfo.CurrentUICulture, "Cannot use {0} for initialization of LogManager.", configurationFile);
                    throw new LogManagerInitException(msg, uae);
                }
                catch (PathTooLongException ptle)
                {
                    string msg = string.Format(CultureInfo.CurrentUICulture, "Cannot use {0} for initialization of LogManager.", configurationFile);
                    throw new LogManagerInitException(msg, ptle);
                }
                catch (NotSupportedException ne)
                {
                    string msg = string.Format(CultureInfo.CurrentUICulture, "Cannot use {0} for initialization of LogManager.", configurationFile);
                    throw new LogManagerInitException(msg, ne);
                }

                // An application name selects the name-plus-instance overload, even if
                // instanceName is null. An instance name alone selects the instance overload. With
                // neither, the library is configured from the file only.
                if (!string.IsNullOrEmpty(applicationName))
                {
                    Fentavan.Logging.Logging.ConfigureAndWatch(applicationName, instanceName, configFile);
                }
                else if (!string.IsNullOrEmpty(instanceName))
                {
                    Fentavan.Logging.Logging.ConfigureAndWatch(instanceName, configFile);
                }
                else
                {
                    Fentavan.Logging.Logging.ConfigureAndWatch(configFile);
                }

                // Path and flag are assigned only after ConfigureAndWatch returns, so if it
                // throws, Initialized stays false and a later Init tries again.
                LogManager.ConfigurationFile = configFile.FullName;
                LogManager.Initialized = true;

                // ConfigurationFile holds FileInfo.FullName, the absolute form, so this line shows
                // the resolved location even when a relative path was passed.
                _Logger.InfoFormat("Configured LogManager with ConfigFile {0}", LogManager.ConfigurationFile);

                // Version lines are written at Warn level, so they still appear when the
                // configuration filters out Info.
                _Logger.WarnFormat("Base-Version: {0}", Assembly.GetExecutingAssembly().GetName().Version);
                // GetEntryAssembly can return null, for example when the process was not started
                // from a managed executable, so the application version is then skipped.
                var entryAssembly = Assembly.GetEntryAssembly();
                if (entryAssembly != null)
                {
                    _Logger.WarnFormat("Version of this application: {0}", entryAssembly.GetName().Version);
                }

                // The environment variable is logged verbatim, and only when it is set and
                // non-empty.
                var machineNumberFromEnvVar = Environment.GetEnvironmentVariable("HGMACHINENUMBER");
                if (!string.IsNullOrEmpty(machineNumberFromEnvVar))
                {
                    _Logger.WarnFormat("%HGMACHINENUMBER%: {0}", machineNumberFromEnvVar);
                }
            }
        }

        /// <summary>
        /// Gets the full path to the configuration file.
        /// </summary>
        public static string ConfigurationFile
        {
            get;
            // Only Init assigns this, after configuration succeeds; until then it is null.
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether the LogManager is initialized or not.
        /// </summary>
        internal static bool Initialized { get; set; }

        /// <summary>
        /// Ermittelt die Konfigurationsdatei anhand des Applikationsnamens.
        /// </summary>
        /// <param name="applicationName">Der Name der Applikation</param>
        /// <returns>Der Pfad zur Konfigurationsdatei</returns>
        private static string DetermineConfigurationFile(string applicationName)
        {
            // Without an application name, the AppDomain friendly name is used after the regex
            // rewrite; for example "App.vshost.exe" becomes "App.exe", and a name without
            // ".vshost" passes through unchanged.
            if (string.IsNullOrEmpty(applicationName))
            {
                applicationName = Regex.Replace(AppDomain.CurrentDomain.FriendlyName, @"(?<basename>.*).vshost(?<extension>\..*)", "${basename}${extension}");
            }

            IList<string> candidates = new List<string>();
            // The application name is used as-is, extension included; for example "App.exe" gives
            // "App.exe.log4net".
            string fileName = applicationName + ".log4net";
            // Names containing a character the platform forbids in file names fall back to the
            // fixed name; for example "Tools/App" contains '/' and so uses "log4net.config".
            if (HasInvalidFileNameChars(fileName))
            {
                fileName = "log4net.config";
            }

            // Appending "\..\Settings" to Path.Log points at a Settings directory next to the log
            // directory; GetFullPath then resolves the ".." segment.
            string settingsDirectory = MiveTra.Base.Path.Log + @"\..\Settings";
            candidates.Add(Path.GetFullPath(Path.Combine(settingsDirectory, fileName)));
            // The second candidate lies in the executable directory and, unlike the first, is not
            // passed through GetFullPath.
            candidates.Add(Path.Combine(MiveTra.Base.Path.Exe, fileName));

            // Candidates are tried in order, so a file in the Settings directory wins over one
            // next to the executable.
            foreach (string candidate in candidates)
            {
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }

            // When neither file exists, the Settings path is returned anyway and Init goes on with
            // that missing file.
            return candidates[0];
        }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled only into builds
        /// that define DEBUG; in other builds the call and its argument evaluation disappear.
        /// </summary>
        [Conditional("DEBUG")]
        private static void VerifyLoggerType(Type loggerType)
        {
            // Interface types return at once without any stack inspection.
            if (loggerType.IsInterface)
            {
                return;
            }

            // Passing false skips file and line information; only the methods of the frames are
            // needed.
            StackTrace callstack = new StackTrace(false);
            // The frame examined is two levels above this method, so a stack of two frames or
            // fewer ends the check.
            if (callstack.FrameCount <= 2)
            {
                return;
            }

            StackFrame frame = callstack.GetFrame(2);
            if (null == frame)
            {
                return;
            }

            MethodBase methodInfo = frame.GetMethod();
            // A frame may have no method, or a method with no declaring type, such as a global
            // method; either case ends the check.
            if (null == methodInfo || null == methodInfo.DeclaringType)
            {
                return;
            }

            Type declaringType = methodInfo.DeclaringType;
            // A declaring type of RuntimeMethodHandle ends the check before any comparison.
            if (declaringType == typeof(RuntimeMethodHandle))
            {
                return;
            }

            bool isValidLogger = false;
            // Walks from loggerType up its base-type chain to object. A generic type is first
            // replaced by its generic definition and then compared with the caller's declaring
            // type; the walk stops at the first match.
            for (Type baseType = loggerType; null != baseType; baseType = baseType.BaseType)
            {
                if (baseType.IsGenericType)
                {
                    baseType = baseType.GetGenericTypeDefinition();
                }

                if (baseType == declaringType)
                {
                    isValidLogger = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Aktiviert den UnitTestAppender.
        /// Der UnitTestAppender ist als ATTACHED im log4net-Konfiguration markiert.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Appender")]
        public static void ActivateUnitTestAppender()
        {
            // Only sets a flag in the logging library and does not check Initialized, so it works
            // before or after Init.
            Fentavan.Logging.Logging.UnitTestAppenderActive = true;
            _Logger.Info("Activated UnitTestAppender");
        }

        /// <summary>
        /// Holt einen Logger mit benannten Logger.
        /// </summary>
        /// <param name="name">Der Name des Loggers</param>
        /// <returns>Der Logger</returns>
        private static ILogger GetLogger(string name)
        {
            // Name-based lookup, reached only through the extension overload, so that dotted child
            // names can be requested.
            Fentavan.Logging.LoggerExtended logger = Fentavan.Logging.Logging.GetLoggerExtended(name);
            // A new wrapper object is returned on every call, even for the same name.
            return new Logger(logger);
        }

        /// <summary>
        /// Holt einen unbenannten Logger anhand eines Typen.
        /// </summary>
        /// <param name="type">Der Typ</param>
        /// <returns>Der Logger</returns>
        public static ILogger GetLogger(Type type)
        {
            // Lookup by type; the library decides the logger name, which the extension overloads
            // read back through GetName.
            Fentavan.Logging.LoggerExtended logger = Fentavan.Logging.Logging.GetLoggerExtended(type);
            return new Logger(logger);
        }

        public static ILogger GetLogger(Type type, string extension)
        {
            // A null, empty or whitespace-only extension returns the plain logger for the type.
            if (string.IsNullOrWhiteSpace(extension))
            {
                return GetLogger(type);
            }

            // The type's logger name is read from the library and extended, so the result is named
            // as a child of the type's logger.
            string typeName = Fentavan.Logging.Logging.GetLogger(type).GetName();
            // Leading dots are trimmed so exactly one dot joins the two parts; for example a type
            // logger "A.B" with extension "..Sub" gives "A.B.Sub". Trailing dots are kept.
            extension = extension.TrimStart(new []{'.' });
            string fullName = typeName + '.' + extension;
            return GetLogger(fullName);
        }

        /// <summary>
        /// Holt einen Logger mit benannten Logger.
        /// </summary>
        /// <param name="name">Der Name des Loggers</param>
        /// <returns>Der Logger</returns>
        private static IContextLogger GetContextLogger(string name)
        {
            Fentavan.Logging.LoggerExtended logger = Fentavan.Logging.Logging.GetLoggerExtended(name);
            // Logger implements IContextLogger, so the same wrapper type serves both lookup
            // families.
            return new Logger(logger);
        }

        /// <summary>
        /// Holt ein unbenanten Logger anhand eines Typen.
        /// </summary>
        /// <param name="type">Der Typ</param>
        /// <returns>Der Logger</returns>
        public static IContextLogger GetContextLogger(Type type)
        {
            Fentavan.Logging.LoggerExtended logger = Fentavan.Logging.Logging.GetLoggerExtended(type);
            return new Logger(logger);
        }

        public static IContextLogger GetContextLogger(Type type, string extension)
        {
            // Same null or whitespace rule as the ILogger overload: the plain context logger for
            // the type is returned.
            if (string.IsNullOrWhiteSpace(extension))
            {
                return GetContextLogger(type);
            }

            string typeName = Fentavan.Logging.Logging.GetLogger(type).GetName();
            // The name is built as in GetLogger; for example "A.B" with ".Sub" gives "A.B.Sub".
            extension = extension.TrimStart(new []{'.' });
            string fullName = typeName + '.' + extension;
            return GetContextLogger(fullName);
        }

        /// <summary>
        /// Adapter from ILogger and IContextLogger to the library's extended logger; its only state
        /// is that logger.
        /// </summary>
        internal class Logger : IContextLogger
        {
            /// <summary>
            /// Set once in the constructor and never null afterwards; internal, so other code in
            /// the assembly can reach the library logger.
            /// </summary>
            internal readonly Fentavan.Logging.LoggerExtended _Logger;

            /// <summary>
            /// Initializes a new instance of the Logger class.
            /// </summary>
            /// <param name="logger">The internal logger object used for the Logger object.</param>
            internal Logger(Fentavan.Logging.LoggerExtended logger)
            {
                // Rejecting null here lets every forwarding member use _Logger without its own
                // check.
                if (logger == null)
                {
                    throw new ArgumentNullException("logger");
                }
                _Logger = logger;
            }

            /// <summary>
            /// Gets the logger name.
            /// </summary>
            /// <value>The logger name.</value>
            public string Name
            {
                get
                {
                    return _Logger.GetName();
                }
            }

            /// <summary>
            /// Category values outside the five levels report disabled instead of throwing.
            /// </summary>
            public bool IsEnabled(Category category)
            {
                switch (category)
                {
                    case Category.Debug:
                        return _Logger.IsDebugEnabled();
                    case Category.Info:
                        return _Logger.IsInfoEnabled();
                    case Category.Warn:
                        return _Logger.IsWarnEnabled();
                    case Category.Error:
                        return _Logger.IsErrorEnabled();
                    case Category.Fatal:
                        return _Logger.IsFatalEnabled();
                    default:
                        return false;
                }
            }

            /// <summary>
            /// A category outside the five levels matches no case, so the message is dropped
            /// silently.
            /// </summary>
            public void Write(Category category, object message)
            {
                switch (category)
                {
                    case Category.Debug:
                        this.Debug(message);
                        break;
                    case Category.Info:
                        this.Info(message);
                        break;
                    case Category.Warn:
                        this.Warn(message);
                        break;
                    case Category.Error:
                        this.Error(message);
                        break;
                    case Category.Fatal:
                        this.Fatal(message);
                        break;
                }
            }

            /// <summary>
            /// Same dispatch with an exception; an unknown category drops both message and
            /// exception.
            /// </summary>
            public void Write(Category category, object message, Exception exception)
            {
                switch (category)
                {
                    case Category.Debug:
                        this.Debug(message, exception);
                        break;
                    case Category.Info:
                        this.Info(message, exception);
                        break;
                    case Category.Warn:
                        this.Warn(message, exception);
                        break;
                    case Category.Error:
                        this.Error(message, exception);
                        break;
                    case Category.Fatal:
                        this.Fatal(message, exception);
                        break;
                }
            }
            /// <summary>
            /// Routes to the ILogger format methods, which pass the current culture to the library.
            /// </summary>
            public void WriteFormat(Category category, string format, params object[] args)
            {
                switch (category)
                {
                    case Category.Debug:
                        this.DebugFormat(format, args);
                        break;
                    case Category.Info:
                        this.InfoFormat(format, args);
                        break;
                    case Category.Warn:
                        this.WarnFormat(format, args);
                        break;
                    case Category.Error:
                        this.ErrorFormat(format, args);
                        break;
                    case Category.Fatal:
                        this.FatalFormat(format, args);
                        break;
                }
            }

            #region ILogger members

            /// <summary>
            /// Gets a value indicating whether the Debug(object message) method writes to the log file.
            /// </summary>
            public bool IsDebugEnabled
            {
                get
                {
                    return _Logger.IsDebugEnabled();
                }
            }

            /// <summary>
            /// Writes a debug message to the log file.
            /// </summary>
            /// <param name="message">Message</param>
            public void Debug(object message)
            {
                _Logger.Debug(message);
            }

            /// <summary>
            /// Writes an exception debug message to the log file.
            /// </summary>
            /// <param name="message">Message</param>
            /// <param name="exception">Exceptions</param>
            public void Debug(object message, Exception exception)
            {
                _Logger.Debug(message, exception);
            }

            public void Debug(params object[] messageParts)
            {
                // Parts are joined only when Debug is enabled, so the join cost is skipped
                // otherwise; a null array writes nothing.
                if (_Logger.IsDebugEnabled() && messageParts != null)
                {
                    // Parts are joined with single spaces and null parts become empty; for example
                    // ("a", 1, null) logs "a 1 " with a trailing space.
                    _Logger.Debug(string.Join(" ", (IEnumerable<object>)messageParts));
                }
            }

            /// <summary>
            /// Writes a formatted debug message to the log file.
            /// </summary>
            /// <param name="format">Format</param>
            /// <param name="args">Arguments for formatting</param>
            public void DebugFormat(string format, params object[] args)
            {
                // The current culture is passed explicitly, so numbers and dates follow the
                // thread's culture; for example 1.5 can appear as "1,5" under a culture that uses
                // a comma for decimals.
                _Logger.DebugFormat(CultureInfo.CurrentCulture, format, args);
            }

            /// <summary>
            /// Gets a value indicating whether the Info(object message) method writes to the log file.
            /// </summary>
            public bool IsInfoEnabled
            {
                get
                {
                    return _Logger.IsInfoEnabled();
                }
            }

            /// <summary>
            /// Writes an informational message to the log file.
            /// </summary>
            /// <param name="message">Message</param>
            public void Info(object message)
            {
                _Logger.Info(message);
            }

            /// <summary>
            /// Writes an exception informational message to the log file.
            /// </summary>
            /// <param name="message">Message</param>
            /// <param name="exception">Exceptions</param>
            public void Info(object message, Exception exception)
            {
                _Logger.Info(message, exception);
            }

            /// <summary>
            /// Writes a formatted informational message to the log.
            /// </summary>
            /// <param name="format">Format</param>
            /// <param name="args">Arguments for formatting</param>
            public void InfoFormat(string format, params object[] args)
            {
                _Logger.InfoFormat(CultureInfo.CurrentCulture, format, args);
            }

            /// <summary>
            /// Gets a value indicating whether the Warn(object message) method writes to the log file.
            /// </summary>
            public bool IsWarnEnabled
            {
                get
                {
                    return _Logger.IsWarnEnabled();
                }
            }

            /// <summary>
            /// Writes a warning message to the log file.
            /// </summary>
            /// <param name="message">Message</param>
            public void Warn(object message)
            {
                _Logger.Warn(message);
            }

            /// <summary>
            /// Writes an exception warning message to the log file.
            /// </summary>
            /// <param name="message">Message</param>
            /// <param name="exception">Exceptions</param>
            public void Warn(object message, Exception exception)
            {
                _Logger.Warn(message, exception);
            }

            /// <summary>
            /// Writes a formatted warning message to the log.
            /// </summary>
            /// <param name="format">Format</param>
            /// <param name="args">Arguments for formatting</param>
            public void WarnFormat(string format, params object[] args)
            {
                _Logger.WarnFormat(CultureInfo.CurrentCulture, format, args);
            }

            /// <summary>
            /// Gets a value indicating whether the Error(object message) method writes to the log file.
            /// </summary>
            public bool IsErrorEnabled
            {
                get
                {
                    return _Logger.IsErrorEnabled();
                }
            }

            /// <summary>
            /// Writes an error message to the log.
            /// </summary>
            /// <param name="message">Message</param>
            public void Error(object message)
            {
                _Logger.Error(message);
            }

            /// <summary>
            /// Writes an exception error message to the log file.
            /// </summary>
            /// <param name="message">Message</param>
            /// <param name="exception">Exceptions</param>
            public void Error(object message, Exception exception)
            {
                _Logger.Error(message, exception);
            }

            /// <summary>
            /// Writes a formatted error message to the log.
            /// </summary>
            /// <param name="format">Format</param>
            /// <param name="args">Arguments for formatting</param>
            public void ErrorFormat(string format, params object[] args)
            {
                _Logger.ErrorFormat(CultureInfo.CurrentCulture, format, args);
            }

            /// <summary>
            /// Gets a value indicating whether the Fatal(object message) method writes to the log file.
            /// </summary>
            public bool IsFatalEnabled
            {
                get
                {
                    return _Logger.IsFatalEnabled();
                }
            }

            /// <summary>
            /// Writes a fatal message to the log.
            /// </summary>
            /// <param name="message">Message</param>
            public void Fatal(object message)
            {
                _Logger.Fatal(message);
            }

            /// <summary>
            /// Writes an exception fatal message to the log file.
            /// </summary>
            /// <param name="message">Message</param>
            /// <param name="exception">Exceptions</param>
            public void Fatal(object message, Exception exception)
            {
                _Logger.Fatal(message, exception);
            }

            /// <summary>
            /// Writes a formatted fatal message to the log.
            /// </summary>
            /// <param name="format">Format</param>
            /// <param name="args">Arguments for formatting</param>
            public void FatalFormat(string format, params object[] args)
            {
                _Logger.FatalFormat(CultureInfo.CurrentCulture, format, args);
            }

            #endregion

            #region IContextLogger members

            /// <summary>
            /// The switch runs before any null check, so an unknown category writes nothing and
            /// does not reject a null context.
            /// </summary>
            public void Write(Category category, Context context, object message)
            {
                switch (category)
                {
                    case Category.Debug:
                        this.Debug(context, message);
                        break;
                    case Category.Info:
                        this.Info(context, message);
                        break;
                    case Category.Warn:
                        this.Warn(context, message);
                        break;
                    case Category.Error:
                        this.Error(context, message);
                        break;
                    case Category.Fatal:
                        this.Fatal(context, message);
                        break;
                }
            }

            /// <summary>
            /// Same dispatch with an exception; each target method validates the context itself.
            /// </summary>
            public void Write(Category category, Context context, object message, Exception exception)
            {
                switch (category)
                {
                    case Category.Debug:
                        this.Debug(context, message, exception);
                        break;
                    case Category.Info:
                        this.Info(context, message, exception);
                        break;
                    case Category.Warn:
                        this.Warn(context, message, exception);
                        break;
                    case Category.Error:
                        this.Error(context, message, exception);
                        break;
                    case Category.Fatal:
                        this.Fatal(context, message, exception);
                        break;
                }
            }

            /// <summary>
            /// Routes to the context format methods, which format locally and only when the level
            /// is enabled.
            /// </summary>
            public void WriteFormat(Category category, Context context, string format, params object[] args)
            {
                switch (category)
                {
                    case Category.Debug:
                        this.DebugFormat(context, format, args);
                        break;
                    case Category.Info:
                        this.InfoFormat(context, format, args);
                        break;
                    case Category.Warn:
                        this.WarnFormat(context, format, args);
                        break;
                    case Category.Error:
                        this.ErrorFormat(context, format, args);
                        break;
                    case Category.Fatal:
                        this.FatalFormat(context, format, args);
                        break;
                }
            }

            public void Debug(Context context, object message)
            {
                // The null check runs before anything is forwarded, so a null context throws
                // ArgumentNullException whatever level is configured.
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                // Only the wrapper's InternalContext reaches the library, never the Context object
                // itself.
                _Logger.Debug(context.InternalContext, message);
            }

            public void Debug(Context context, object message, Exception exception)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                _Logger.Debug(context.InternalContext, message, exception);
            }

            public void DebugFormat(Context context, string format, params object[] args)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                // Formatting happens here rather than in the library, so the level is checked
                // first to skip string.Format when Debug is off; a malformed format string throws
                // FormatException only when the level is enabled.
                if (_Logger.IsDebugEnabled())
                {
                    _Logger.Debug(context.InternalContext, string.Format(CultureInfo.CurrentCulture, format, args));
                }
            }

            public void Info(Context context, object message)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                _Logger.Info(context.InternalContext, message);
            }

            public void Info(Context context, object message, Exception exception)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                _Logger.Info(context.InternalContext, message, exception);
            }

            public void InfoFormat(Context context, string format, params object[] args)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                // Same pattern as the Debug variant: the current culture is used, and formatting
                // is skipped unless Info is enabled.
                if (_Logger.IsInfoEnabled())
                {
                    _Logger.Info(context.InternalContext, string.Format(CultureInfo.CurrentCulture, format, args));
                }
            }

            public void Warn(Context context, object message)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                _Logger.Warn(context.InternalContext, message);
            }

            public void Warn(Context context, object message, Exception exception)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                _Logger.Warn(context.InternalContext, message, exception);
            }

            public void WarnFormat(Context context, string format, params object[] args)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                // Formatting, and any FormatException it raises, happens only when Warn is
                // enabled.
                if (_Logger.IsWarnEnabled())
                {
                    _Logger.Warn(context.InternalContext, string.Format(CultureInfo.CurrentCulture, format, args));
                }
            }

            public void Error(Context context, object message)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                _Logger.Error(context.InternalContext, message);
            }

            public void Error(Context context, object message, Exception exception)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                _Logger.Error(context.InternalContext, message, exception);
            }

            public void ErrorFormat(Context context, string format, params object[] args)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                // Formatting, and any FormatException it raises, happens only when Error is
                // enabled.
                if (_Logger.IsErrorEnabled())
                {
                    _Logger.Error(context.InternalContext, string.Format(CultureInfo.CurrentCulture, format, args));
                }
            }

            public void Fatal(Context context, object message)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                _Logger.Fatal(context.InternalContext, message);
            }

            public void Fatal(Context context, object message, Exception exception)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                _Logger.Fatal(context.InternalContext, message, exception);
            }

            public void FatalFormat(Context context, string format, params object[] args)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }
                // Formatting, and any FormatException it raises, happens only when Fatal is
                // enabled.
                if (_Logger.IsFatalEnabled())
                {
                    _Logger.Fatal(context.InternalContext, string.Format(CultureInfo.CurrentCulture, format, args));
                }
            }

            #endregion
        }

        /// <summary>
        /// Returns true as soon as any character from Path.GetInvalidFileNameChars occurs in the
        /// string; that set depends on the operating system.
        /// </summary>
        private static bool HasInvalidFileNameChars(string uri)
        {
            foreach (char invalidFileNameChar in Path.GetInvalidFileNameChars())
            {
                // Each invalid character is turned into a one-character string for Contains, so
                // the string is scanned once per character in the set.
                if (uri.Contains(invalidFileNameChar.ToString(CultureInfo.InvariantCulture)))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Beendet die Log-Initialisierung.
        /// </summary>
        public static void Shutdown()
        {
            // Nothing is forwarded unless Init succeeded. Initialized is not reset, so a later
            // Init returns early without configuring again.
            if (LogManager.Initialized)
            {
                Fentavan.Logging.Logging.Shutdown();
            }
        }
    }
}
