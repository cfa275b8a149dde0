/*
 * Logger wrappers that build each LoggingEvent themselves through FentavanLogImpl.Write. Write
 * checks the level, copies the repository properties and then an optional per-call bag onto the
 * event, and passes the event to the logger. FentavanLogImpl sends every ILog level, plus Trace,
 * through Write using levels cached by ReloadLevels. ReportLogImpl takes the same path at the
 * REPORT level, with no message and no exception. FentavanLogManager and ReportLogManager each
 * hand out one wrapper per logger via their own WrapperMap, and both wrappers keep a lazily
 * created performance counter.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using log4net.Core;
using log4net.Repository;
using log4net.Repository.Hierarchy;
using log4net.Util;

namespace log4net
{
    /// <summary>
    /// A log4net <see cref="ILog"/> with a Trace level and per-call property bags.
    /// </summary>
    public interface LoggerExtended : ILog
    {
        bool IsTraceEnabled { get; }

        void Trace(object message);
        void Trace(object message, Exception exception);
        void TraceFormat(IFormatProvider provider, string format, params object[] args);

        /// <summary>
        /// The bag may be null; Write then copies only the repository properties.
        /// </summary>
        void Trace(ReadOnlyPropertiesDictionary properties, object message, Exception exception);
        void Debug(ReadOnlyPropertiesDictionary properties, object message, Exception exception);
        void Info(ReadOnlyPropertiesDictionary properties, object message, Exception exception);
        void Warn(ReadOnlyPropertiesDictionary properties, object message, Exception exception);
        void Error(ReadOnlyPropertiesDictionary properties, object message, Exception exception);
        void Fatal(ReadOnlyPropertiesDictionary properties, object message, Exception exception);
    }

    /// <summary>
    /// Business records ("MaR") logged at the REPORT level.
    /// </summary>
    public interface IReportLog : ILoggerWrapper
    {
        bool IsReportEnabled { get; }

        /// <summary>
        /// The bag is the whole content of a report; the event carries no message text.
        /// </summary>
        void Report(ReadOnlyPropertiesDictionary properties);
    }

    /// <summary>
    /// Builds every logging event itself, so that the repository properties (set by
    /// SetLoggingContext) and the per-call property bag travel with the event: repository
    /// properties first, then the bag (the bag wins on equal keys).
    /// </summary>
    public class FentavanLogImpl : LogImpl, LoggerExtended
    {
        /// <summary>
        /// Passed to LoggingEvent as the call-stack boundary, so log4net's caller location skips
        /// the frames of this wrapper.
        /// </summary>
        private static readonly Type ThisDeclaringType = typeof(FentavanLogImpl);

        /// <summary>
        /// These hold levels resolved through the repository's LevelMap, so a level redefined in
        /// the configuration is the one that is used.
        /// </summary>
        private Level m_levelTrace;
        private Level m_levelDebug;
        private Level m_levelInfo;
        private Level m_levelWarn;
        private Level m_levelError;
        private Level m_levelFatal;

        /// <summary>
        /// Created on the first SendPerformanceCounting call. If GetPerformanceCounter returns
        /// null, it stays null and the lookup is tried again on the next call.
        /// </summary>
        private PerformanceCounter m_performanceCounter;

        public FentavanLogImpl(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// The base LogImpl calls this from its constructor and again whenever the repository
        /// configuration changes, so the cached levels follow the configuration.
        /// </summary>
        protected override void ReloadLevels(ILoggerRepository repository)
        {
            // The base call keeps the base class's own cached levels current; this override adds
            // Trace and its own copies for the methods overridden here.
            base.ReloadLevels(repository);
            LevelMap levelMap = repository.LevelMap;
            // LookupWithDefault returns the configured level of that name, and if there is none it
            // adds the given default to the map and returns it.
            m_levelTrace = levelMap.LookupWithDefault(Level.Trace);
            m_levelDebug = levelMap.LookupWithDefault(Level.Debug);
            m_levelInfo = levelMap.LookupWithDefault(Level.Info);
            m_levelWarn = levelMap.LookupWithDefault(Level.Warn);
            m_levelError = levelMap.LookupWithDefault(Level.Error);
            m_levelFatal = levelMap.LookupWithDefault(Level.Fatal);
        }

        /// <summary>
        /// Logs one event at <paramref name="level"/> when the logger is enabled for it.
        /// </summary>
        internal static void Write(ILogger logger, Type declaringType, Level level, ReadOnlyPropertiesDictionary properties, object message, Exception exception)
        {
            // Checked first, so a disabled level costs no event construction and no property
            // copying.
            if (!logger.IsEnabledFor(level))
                return;
            // A message of null is allowed; Report relies on this.
            LoggingEvent loggingEvent = new LoggingEvent(declaringType, logger.Repository, logger.Name, level, message, exception);
            PropertiesDictionary repositoryProperties = logger.Repository.Properties;
            // Repository properties are copied first and the bag second, so the bag wins on equal
            // keys. Example: repository {STATION=S1} with bag {STATION=S2, ORDER=4711} gives an
            // event with STATION=S2 and ORDER=4711.
            foreach (string key in repositoryProperties.GetKeys())
            {
                loggingEvent.Properties[key] = repositoryProperties[key];
            }
            if (properties != null)
            {
                foreach (string key in properties.GetKeys())
                {
                    loggingEvent.Properties[key] = properties[key];
                }
            }
            // The finished event, properties included, goes to the logger, which passes it on to
            // its appenders.
            logger.Log(loggingEvent);
        }

        private void Write(Level level, ReadOnlyPropertiesDictionary properties, object message, Exception exception)
        {
            Write(Logger, ThisDeclaringType, level, properties, message, exception);
        }

        /// <summary>
        /// The enabled test comes before the SystemStringFormat is built, and that object formats
        /// the string only when the message is rendered, so disabled format calls do no formatting
        /// work.
        /// </summary>
        private void WriteFormat(Level level, IFormatProvider provider, string format, object[] args)
        {
            // Format calls never carry a bag or an exception; only the repository properties reach
            // the event.
            if (Logger.IsEnabledFor(level))
                Write(level, null, new SystemStringFormat(provider, format, args), null);
        }

        /// <summary>
        /// Increments this logger's "Logs/s" counter (FentavanHierarchy.Log, Main hierarchies).
        /// </summary>
        internal void SendPerformanceCounting()
        {
            // Looked up lazily and retried while the lookup keeps returning null.
            if (m_performanceCounter == null)
                m_performanceCounter = PerformanceCounting.GetPerformanceCounter(PerformanceCounting.PerformanceCounters.LogsPerSeconds, Logger);
            if (m_performanceCounter != null)
                m_performanceCounter.Increment();
            // Also drives the hierarchy-wide counting when the repository is a FentavanHierarchy.
            FentavanHierarchy hierarchy = Logger.Repository as FentavanHierarchy;
            if (hierarchy != null)
                hierarchy.SendPerformanceCounting();
        }

        #region Trace

        /// <summary>
        /// Uses the cached Trace level, which ReloadLevels has set by the time the constructor
        /// returns.
        /// </summary>
        public bool IsTraceEnabled { get { return Logger.IsEnabledFor(m_levelTrace); } }

        /// <summary>
        /// Every Trace overload ends in Write with a null bag, except the one that takes
        /// properties.
        /// </summary>
        public void Trace(object message) { Write(m_levelTrace, null, message, null); }

        public void Trace(object message, Exception exception) { Write(m_levelTrace, null, message, exception); }

        public void TraceFormat(IFormatProvider provider, string format, params object[] args) { WriteFormat(m_levelTrace, provider, format, args); }

        public void Trace(ReadOnlyPropertiesDictionary properties, object message, Exception exception) { Write(m_levelTrace, properties, message, exception); }

        #endregion Trace

        #region ILog levels

        /// <summary>
        /// Each Debug overload routes through Write or WriteFormat with the cached level rather
        /// than through the base implementation.
        /// </summary>
        public override void Debug(object message) { Write(m_levelDebug, null, message, null); }

        public override void Debug(object message, Exception exception) { Write(m_levelDebug, null, message, exception); }

        public override void DebugFormat(IFormatProvider provider, string format, params object[] args) { WriteFormat(m_levelDebug, provider, format, args); }

        /// <summary>
        /// Format overloads without a provider use the invariant culture, so DebugFormat("{0}",
        /// 1.5) renders "1.5" whatever the thread culture is.
        /// </summary>
        public override void DebugFormat(string format, params object[] args) { WriteFormat(m_levelDebug, CultureInfo.InvariantCulture, format, args); }

        /// <summary>
        /// The fixed-arity overloads wrap their arguments in an array and reach the same
        /// WriteFormat path as the params overload.
        /// </summary>
        public override void DebugFormat(string format, object arg0) { WriteFormat(m_levelDebug, CultureInfo.InvariantCulture, format, new object[] { arg0 }); }
        public override void DebugFormat(string format, object arg0, object arg1) { WriteFormat(m_levelDebug, CultureInfo.InvariantCulture, format, new object[] { arg0, arg1 }); }
        public override void DebugFormat(string format, object arg0, object arg1, object arg2) { WriteFormat(m_levelDebug, CultureInfo.InvariantCulture, format, new object[] { arg0, arg1, arg2 }); }

        /// <summary>
        /// The per-call bag is merged after the repository properties.
        /// </summary>
        public void Debug(ReadOnlyPropertiesDictionary properties, object message, Exception exception) { Write(m_levelDebug, properties, message, exception); }

        /// <summary>
        /// Info follows the same routing as Debug with the cached Info level.
        /// </summary>
        public override void Info(object message) { Write(m_levelInfo, null, message, null); }

        public override void Info(object message, Exception exception) { Write(m_levelInfo, null, message, exception); }

        /// <summary>
        /// Here the caller's provider is used as given.
        /// </summary>
        public override void InfoFormat(IFormatProvider provider, string format, params object[] args) { WriteFormat(m_levelInfo, provider, format, args); }

        public override void InfoFormat(string format, params object[] args) { WriteFormat(m_levelInfo, CultureInfo.InvariantCulture, format, args); }

        public override void InfoFormat(string format, object arg0) { WriteFormat(m_levelInfo, CultureInfo.InvariantCulture, format, new object[] { arg0 }); }
        public override void InfoFormat(string format, object arg0, object arg1) { WriteFormat(m_levelInfo, CultureInfo.InvariantCulture, format, new object[] { arg0, arg1 }); }
        public override void InfoFormat(string format, object arg0, object arg1, object arg2) { WriteFormat(m_levelInfo, CultureInfo.InvariantCulture, format, new object[] { arg0, arg1, arg2 }); }

        public void Info(ReadOnlyPropertiesDictionary properties, object message, Exception exception) { Write(m_levelInfo, properties, message, exception); }

        /// <summary>
        /// Warn follows the same routing with the cached Warn level.
        /// </summary>
        public override void Warn(object message) { Write(m_levelWarn, null, message, null); }

        public override void Warn(object message, Exception exception) { Write(m_levelWarn, null, message, exception); }

        public override void WarnFormat(IFormatProvider provider, string format, params object[] args) { WriteFormat(m_levelWarn, provider, format, args); }

        public override void WarnFormat(string format, params object[] args) { WriteFormat(m_levelWarn, CultureInfo.InvariantCulture, format, args); }

        public override void WarnFormat(string format, object arg0) { WriteFormat(m_levelWarn, CultureInfo.InvariantCulture, format, new object[] { arg0 }); }
        public override void WarnFormat(string format, object arg0, object arg1) { WriteFormat(m_levelWarn, CultureInfo.InvariantCulture, format, new object[] { arg0, arg1 }); }
        public override void WarnFormat(string format, object arg0, object arg1, object arg2) { WriteFormat(m_levelWarn, CultureInfo.InvariantCulture, format, new object[] { arg0, arg1, arg2 }); }

        public void Warn(ReadOnlyPropertiesDictionary properties, object message, Exception exception) { Write(m_levelWarn, properties, message, exception); }

        public override void Error(object message) { Write(m_levelError, null, message, null); }

        /// <summary>
        /// The exception is attached to the event unchanged.
        /// </summary>
        public override void Error(object message, Exception exception) { Write(m_levelError, null, message, exception); }

        public override void ErrorFormat(IFormatProvider provider, string format, params object[] args) { WriteFormat(m_levelError, provider, format, args); }

        public override void ErrorFormat(string format, params object[] args) { WriteFormat(m_levelError, CultureInfo.InvariantCulture, format, args); }

        public override void ErrorFormat(string format, object arg0) { WriteFormat(m_levelError, CultureInfo.InvariantCulture, format, new object[] { arg0 }); }
        public override void ErrorFormat(string format, object arg0, object arg1) { WriteFormat(m_levelError, CultureInfo.InvariantCulture, format, new object[] { arg0, arg1 }); }
        public override void ErrorFormat(string format, object arg0, object arg1, object arg2) { WriteFormat(m_levelError, CultureInfo.InvariantCulture, format, new object[] { arg0, arg1, arg2 }); }

        public void Error(ReadOnlyPropertiesDictionary properties, object message, Exception exception) { Write(m_levelError, properties, message, exception); }

        /// <summary>
        /// Fatal follows the same routing with the cached Fatal level.
        /// </summary>
        public override void Fatal(object message) { Write(m_levelFatal, null, message, null); }

        public override void Fatal(object message, Exception exception) { Write(m_levelFatal, null, message, exception); }

        public override void FatalFormat(IFormatProvider provider, string format, params object[] args) { WriteFormat(m_levelFatal, provider, format, args); }

        public override void FatalFormat(string format, params object[] args) { WriteFormat(m_levelFatal, CultureInfo.InvariantCulture, format, args); }

        public override void FatalFormat(string format, object arg0) { WriteFormat(m_levelFatal, CultureInfo.InvariantCulture, format, new object[] { arg0 }); }
        public override void FatalFormat(string format, object arg0, object arg1) { WriteFormat(m_levelFatal, CultureInfo.InvariantCulture, format, new object[] { arg0, arg1 }); }
        public override void FatalFormat(string format, object arg0, object arg1, object arg2) { WriteFormat(m_levelFatal, CultureInfo.InvariantCulture, format, new object[] { arg0, arg1, arg2 }); }

        /// <summary>
        /// This is the bag variant for Fatal, through the same merge as the other levels.
        /// </summary>
        public void Fatal(ReadOnlyPropertiesDictionary properties, object message, Exception exception) { Write(m_levelFatal, properties, message, exception); }

        #endregion ILog levels
    }

    /// <summary>
    /// Reports a property bag at <see cref="FentavanLevel.Report"/>, with the repository
    /// properties (SetReportingContext) merged in like <see cref="FentavanLogImpl"/> does.
    /// </summary>
    public class ReportLogImpl : LoggerWrapperImpl, IReportLog
    {
        /// <summary>
        /// This is the call-stack boundary for report events, like FentavanLogImpl's.
        /// </summary>
        private static readonly Type ThisDeclaringType = typeof(ReportLogImpl);

        private PerformanceCounter m_performanceCounter;

        public ReportLogImpl(ILogger logger) : base(logger)
        {
        }

        /// <summary>
        /// Looked up on every access instead of cached, so it always reflects the current LevelMap,
        /// which adds REPORT (115000) if the map lacks it.
        /// </summary>
        private Level ReportLevel
        {
            get { return Logger.Repository.LevelMap.LookupWithDefault(FentavanLevel.Report); }
        }

        public bool IsReportEnabled
        {
            get { return Logger.IsEnabledFor(ReportLevel); }
        }

        /// <summary>
        /// The message and exception are null, so appenders see only properties; layouts show them
        /// through %property patterns.
        /// </summary>
        public void Report(ReadOnlyPropertiesDictionary properties)
        {
            // This goes through the same Write as FentavanLogImpl, so repository properties from
            // the reporting context are merged under the bag.
            FentavanLogImpl.Write(Logger, ThisDeclaringType, ReportLevel, properties, null, null);
        }

        /// <summary>
        /// Unlike FentavanLogImpl's version, this does not forward to the hierarchy's counting.
        /// </summary>
        internal void SendPerformanceCounting()
        {
            if (m_performanceCounter == null)
                m_performanceCounter = PerformanceCounting.GetPerformanceCounter(PerformanceCounting.PerformanceCounters.LogsPerSeconds, Logger);
            if (m_performanceCounter != null)
                m_performanceCounter.Increment();
        }
    }

    /// <summary>
    /// Loggers of named repositories as <see cref="FentavanLogImpl"/>; one wrapper per logger.
    /// </summary>
    public static class FentavanLogManager
    {
        /// <summary>
        /// The factory runs once per logger; later requests for the same logger get the wrapper
        /// already created.
        /// </summary>
        private static readonly WrapperMap s_wrapperMap = new WrapperMap(logger => new FentavanLogImpl(logger));

        public static ILoggerRepository GetRepository(string repository)
        {
            return LoggerManager.GetRepository(repository);
        }

        public static ILog GetLogger(string repository, string name)
        {
            // The cast holds because this map creates only FentavanLogImpl instances.
            return (ILog)s_wrapperMap.GetWrapper(LoggerManager.GetLogger(repository, name));
        }

        public static LoggerExtended GetLoggerExtended(string repository, string name)
        {
            // This cast succeeds because GetLogger's wrappers are FentavanLogImpl, which
            // implements LoggerExtended.
            return (LoggerExtended)GetLogger(repository, name);
        }

        public static LoggerExtended GetLoggerExtended(string repository, Type type)
        {
            // The type overload names the logger after the type's full name, as log4net does.
            return (LoggerExtended)s_wrapperMap.GetWrapper(LoggerManager.GetLogger(repository, type));
        }
    }

    /// <summary>
    /// Report loggers of named repositories as <see cref="ReportLogImpl"/>; one wrapper per logger.
    /// </summary>
    public static class ReportLogManager
    {
        /// <summary>
        /// A separate map, so a logger fetched through both managers gets one wrapper of each kind.
        /// </summary>
        private static readonly WrapperMap s_wrapperMap = new WrapperMap(logger => new ReportLogImpl(logger));

        public static ILoggerRepository GetRepository(string repository)
        {
            return LoggerManager.GetRepository(repository);
        }

        public static IReportLog GetLogger(string repository, string name)
        {
            // The cast holds because this map creates only ReportLogImpl instances.
            return (IReportLog)s_wrapperMap.GetWrapper(LoggerManager.GetLogger(repository, name));
        }
    }

    /// <summary>
    /// Thread properties with upper-cased keys.
    /// </summary>
    public sealed class FentavanThreadContext
    {
        /// <summary>
        /// One instance is shared by all callers and every thread.
        /// </summary>
        private static readonly FentavanThreadContextProperties s_properties = new FentavanThreadContextProperties();

        /// <summary>
        /// The private constructor keeps the class static-only; Properties is the only way in.
        /// </summary>
        private FentavanThreadContext()
        {
        }

        public static FentavanThreadContextProperties Properties
        {
            get { return s_properties; }
        }
    }
}
