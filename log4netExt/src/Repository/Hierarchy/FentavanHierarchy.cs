/*
 * Extends the standard log4net hierarchy with logger names that ignore case, a custom Report
 * level, per-hierarchy performance counters and an optional unit-test appender that it adds and
 * removes itself. Almost every operation that changes or reads loggers locks
 * m_xmlConfiguredLogger, so that list serves both as the set of loggers named by the last XML
 * configuration and as the repository-wide lock. XML configuration raises
 * ConfigurationFileChanged, runs FentavanXmlHierarchyConfigurator and then OnConfigurationChanged,
 * which re-applies the unit-test appender when it is active. ResetUnusedLoggers then strips
 * appenders, listeners and levels from every logger that the new configuration no longer names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Xml;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Interfaces;
using log4net.Layout;
using log4net.ObjectRenderer;
using log4net.Repository;
using log4net.Util;

namespace log4net.Repository.Hierarchy {
    /// <summary>
    /// Hierarchical organization of loggers
    /// </summary>
    /// <remarks>
    /// <para>
    /// The casual user should not have to deal with this class directly.
    /// </para>
    /// </remarks>
    public class FentavanHierarchy : Hierarchy, IXmlRepositoryConfigurator, IFentavanRepository {

        #region Private Members

        /// <summary>
        /// Counts events passed to Log; it is incremented under the logger's lock, not under a lock
        /// of its own.
        /// </summary>
        private int loggedmessages;
        /// <summary>
        /// Initial capacity for the RegisteredLogger queue; it is not a size limit, because
        /// System.Collections.Queue grows past its initial capacity.
        /// </summary>
        private int m_bufferSizeRegisteredLogger = 100;
        
        private string m_applicationName;
        private string m_instanceName;
        private System.Collections.Queue m_registeredLogger;

        /// <summary>
        /// Chooses in Log whether performance counting goes through FentavanLogManager (Main) or
        /// ReportLogManager (Reporting), and in XmlRepositoryConfigure whether a Reporting
        /// hierarchy may be configured at all.
        /// </summary>
        private FentavanHierarchyType hierarchyType;

        /// <summary>
        /// Set once the category has been attempted, so a failed creation is not retried on every
        /// access.
        /// </summary>
        private bool m_performanceCounterCategoryCreated = false;

        private bool m_performanceCountingEnabled = false;
        private PerformanceCounterCategory m_performanceCounterCategory;

        private PerformanceCounter m_performanceCounterLogsPerSeconds;

        /// <summary>
        /// True while m_performanceCounterLogsPerSeconds is live; SendPerformanceCounting sets it
        /// back to false after disposing the counter so that enabling counting again recreates it.
        /// </summary>
        private bool m_performanceCounterCreated= false;

        /// <summary>
        /// Loggers named by the last XML configuration, filled by ResetUnusedLoggers; the list
        /// object is also the lock for GetLogger, Log, ResetConfiguration, ResetUnusedLoggers and
        /// Shutdown.
        /// </summary>
        private List<ILogger> m_xmlConfiguredLogger = null;

        /// <summary>
        /// Only unit-test appenders in this list are removed again, so a UnitTestAppender placed by
        /// the configuration itself stays attached.
        /// </summary>
        private List<IAppender> m_autoAddedAppenders;

        /// <summary>
        /// OnlyOnceErrorHandler reports only the first error it receives, so a failing counter does
        /// not flood the internal log.
        /// </summary>
        private IErrorHandler m_errorHandler;

        private bool m_initialized;

        private bool _UnitTestAppenderActive;
        
        private bool _RegisterConfiguration = true;

        #endregion Private Members

        #region Events

        public delegate void LoggerRepositoryConfigurationFileChangedEventHandler(object sender, EventArgs e);
        private event LoggerRepositoryConfigurationFileChangedEventHandler m_configurationFileChangedEvent;

        public delegate void XmlConfiguredLoggerChangedEventHandler(object sender, EventArgs e);
        private event XmlConfiguredLoggerChangedEventHandler m_xmlConfiguredLoggerChangedEvent;

        #endregion Events

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public FentavanHierarchy() : base(new ExtendedLoggerFactory()) {
            // Both lists must exist before any logger is fetched, because GetLogger locks
            // m_xmlConfiguredLogger and would throw on a null lock target.
            m_autoAddedAppenders = new List<IAppender>();
            m_xmlConfiguredLogger = new List<ILogger>();

            // The error handler is named after the runtime type, so a subclass reports under its
            // own name.
            m_errorHandler = new OnlyOnceErrorHandler(this.GetType().Name);

            AddBuiltinLevels();
        }

        #endregion Constructors

        #region Internal Properties

        internal bool RegisterConfiguration {
            get {
                return _RegisterConfiguration;
            }
            set {
                _RegisterConfiguration = value;
            }
        }

        internal bool Initialized {
            get {
                return m_initialized;
            }
            set {
                m_initialized = value;
            }
        }

        #endregion Internal Properties

        #region UnitTestAppender

        /// <summary>
        /// Changing the value adds or removes the unit-test appenders at once; setting the current
        /// value again does nothing.
        /// </summary>
        public bool UnitTestAppenderActive {
            get {
                return _UnitTestAppenderActive;
            }
            set {
                if (value != _UnitTestAppenderActive) {
                    _UnitTestAppenderActive = value;
                    SetUnitTestAppenderStatus();
                }
            }
        }

        /// <summary>
        /// The root logger is handled separately because GetCurrentLoggers in log4net lists only
        /// the non-root loggers.
        /// </summary>
        private void SetUnitTestAppenderStatus() {
            bool active = UnitTestAppenderActive;
            ILogger[] currentLoggers = GetCurrentLoggers();
            if (active) {
                AddUnitTestAppender(Root);
                foreach (ILogger logger in currentLoggers) {
                    AddUnitTestAppender(logger);
                }
            } else {
                RemoveUnitTestAppender(Root);
                foreach (ILogger logger in currentLoggers) {
                    RemoveUnitTestAppender(logger);
                }
            }
            // Marks the repository as configured, which OnConfigurationChanged requires before it
            // re-applies the appender after a later reconfiguration.
            this.Configured = true;
        }

        private void AddUnitTestAppender(ILogger log) {
            Logger logger = log as Logger;
            if (logger == null)
                return;
            // Precedence groups this as (configured AND not additive) OR root: an additive logger
            // already forwards its events to its ancestors' appenders, so only the root and
            // configured loggers that stop additivity need their own copy. An additive configured
            // logger gets none, while a non-additive one gets one.
            if (m_xmlConfiguredLogger.Contains(logger) && !logger.Additivity || logger == Root) {
                // Skips loggers that already carry any UnitTestAppender, so repeated activation or
                // reconfiguration never attaches a second one.
                if (logger.Appenders.OfType<UnitTestAppender>().Count() == 0) {
                    UnitTestAppender appender = new UnitTestAppender();
                    // Each logger gets its own appender and layout instance; none are shared
                    // between loggers.
                    appender.Layout = new PatternLayout("%date [%thread] %-5level %logger [%ndc] - %message%newline");
                    m_autoAddedAppenders.Add(appender);
                    logger.AddAppender(appender);
                }
            }
        }

        private void RemoveUnitTestAppender(ILogger log) {
            Logger logger = log as Logger;
            if (logger == null)
                return;
            // The appenders are copied to an array first, because RemoveAppender changes the
            // collection being searched.
            IAppender[] unitTestAppenders = logger.Appenders.OfType<UnitTestAppender>().ToArray();
            if (unitTestAppenders.Length > 0) {
                foreach (IAppender appender in unitTestAppenders) {
                    if (m_autoAddedAppenders.Contains(appender)) {
                        m_autoAddedAppenders.Remove(appender);
                        logger.RemoveAppender(appender);
                    }
                }
            }
        }

        /// <summary>
        /// Re-running SetUnitTestAppenderStatus on each configuration change re-attaches the
        /// appender to loggers created or reconfigured since activation; the Configured check
        /// avoids it during the reset that precedes configuration.
        /// </summary>
        protected override void OnConfigurationChanged(EventArgs e) {
            if (UnitTestAppenderActive && this.Configured) {
                SetUnitTestAppenderStatus();
            }
            base.OnConfigurationChanged(e);
        }

        #endregion UnitTestAppender

        #region Builtin Levels
        /// <summary>
        /// Adds the <c>MaRPlus</c> builtin level.
        /// </summary>
        private void AddBuiltinLevels() {
            // Registers the Report level in the level map so configuration files and level lookups
            // can resolve it by name.
            LevelMap.Add(Core.FentavanLevel.Report);
        }
        #endregion Builtin Levels

        #region PerformanceCounting
        private void activatePerformanceCounting() {
            if (!m_performanceCounterCreated) {
                // One counter instance named "_total" is created per hierarchy, and only on first
                // use, so the counter category is not touched while counting stays disabled.
                m_performanceCounterLogsPerSeconds = PerformanceCounting.GetPerformanceCounter(PerformanceCounting.PerformanceCounters.LogsPerSeconds, this, "_total");

                m_performanceCounterCreated = true;
            }
        }
        #endregion PerformanceCounting

        #region Overrides

        /// <summary>
        /// Resets all values contained in this hierarchy instance to their
        /// default.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Resets all values contained in this hierarchy instance to their
        /// default.  This removes all appenders from all loggers, sets
        /// the level of all non-root loggers to <c>null</c>, 
        /// sets their additivity flag to <c>true</c> and sets the level
        /// of the root logger to <see cref="log4net.Core.Level.Debug"/>. Moreover,
        /// message disabling is set its default "off" value.
        /// </para>
        /// </remarks>
        public override void ResetConfiguration() {
            // Taken under the repository lock so that no GetLogger or Log call sees the moment
            // after the base reset but before the Report level is re-added.
            lock (m_xmlConfiguredLogger) {
                // The Report level is added again after the base reset so it stays in LevelMap
                // whatever the reset did to the map.
                base.ResetConfiguration();
                // Add all the default levels
                this.AddBuiltinLevels();
            }
        }

        /// <summary>
        /// Logger names are upper-cased with the invariant culture, so "Orders.Api" and
        /// "ORDERS.API" return the same logger.
        /// </summary>
        public override ILogger GetLogger(string name) {
            if (name == null) {
                throw new ArgumentNullException("name");
            }
            lock (m_xmlConfiguredLogger) {
                return base.GetLogger(name.ToUpperInvariant());
            }
        }

        /// <summary>
        /// Same case folding and lock as GetLogger(name), but the logger is created through the
        /// given factory instead of the hierarchy's ExtendedLoggerFactory.
        /// </summary>
        public Logger GetLogger(string name, ILoggerFactory factory) {
            if (name == null) {
                throw new ArgumentNullException("name");
            }
            lock (m_xmlConfiguredLogger) {
                return base.GetLogger(name.ToUpperInvariant(), factory);
            }
        }

        /// <summary>
        /// Upper-cases the name like GetLogger, so a lookup in any case finds a logger created
        /// through GetLogger.
        /// </summary>
        public override ILogger Exists(string name) {
            if (name == null) {
                throw new ArgumentNullException("name");
            }

            // Runs without the repository lock, unlike GetLogger.
            return base.Exists(name.ToUpperInvariant());
        }

        /// <summary>
        /// Replaces the configured-logger list with usedLoggers and detaches everything from
        /// loggers outside it, in three passes: flush and close nested appenders, then remove
        /// listeners and appenders, then reset level to null and additivity to true. Flushing
        /// before closing and removing keeps buffered events from being lost.
        /// </summary>
        internal void ResetUnusedLoggers(HashSet<Logger> usedLoggers) {
            lock (m_xmlConfiguredLogger) {
                LogLog.Debug("FentavanHierarchy: ResetUnusedLoggers called on Hierarchy [" + Name + "]");
                m_xmlConfiguredLogger.Clear();
                foreach (Logger usedLogger in usedLoggers) {
                    m_xmlConfiguredLogger.Add(usedLogger);
                }
                // An unused root is returned to defaults: level Debug and repository threshold
                // All.
                if (!m_xmlConfiguredLogger.Contains(Root)) {
                    Root.Level = Level.Debug;
                    this.Threshold = Level.All;

                    foreach (IAppender appender in Root.Appenders) {
                        FlushAppender(appender);
                    }
                    Root.CloseNestedAppenders();
                }

                // The same snapshot is used for the flush pass and the removal pass so both see
                // the same set of loggers.
                ILogger[] currentLogger = GetCurrentLoggers();

                foreach (ILogger log in currentLogger) {
                    Logger logger = log as Logger;
                    if (logger == null)
                        break;
                    if (!m_xmlConfiguredLogger.Contains(logger)) {
                        foreach (IAppender appender in logger.Appenders) {
                            FlushAppender(appender);
                        }
                        logger.CloseNestedAppenders();
                    }
                }
                if (!m_xmlConfiguredLogger.Contains(Root)) {
                    ExtendedLogger eRoot = Root as ExtendedLogger;
                    if (eRoot != null)
                        eRoot.RemoveAllListener();
                    Root.RemoveAllAppenders();
                }
                foreach (ILogger l in currentLogger) {
                    Logger logger = (Logger)l;
                    if (!m_xmlConfiguredLogger.Contains(logger)) {
                        ExtendedLogger log = logger as ExtendedLogger;
                        if (log != null)
                            log.RemoveAllListener();
                        logger.RemoveAllAppenders();
                    }
                }

                // A fresh snapshot is taken here, so loggers created since the earlier snapshot
                // also get their level and additivity reset.
                foreach (ILogger l in GetCurrentLoggers()) {
                    Logger logger = (Logger)l;
                    if (!m_xmlConfiguredLogger.Contains(logger)) {
                        logger.Level = null;
                        logger.Additivity = true;
                    }
                }
            }

            // Raised after the lock is released, so subscribers that call back into the hierarchy
            // do not run inside the reset.
            OnXmlConfiguredLoggerChanged(new EventArgs());
        }

        /// <summary>
        /// Routes the event to the logger found by its upper-cased name, so an event from "orders"
        /// reaches logger "ORDERS", then reports it to the performance counters of the matching log
        /// manager.
        /// </summary>
        public override void Log(LoggingEvent logEvent) {
            if (logEvent == null) {
                throw new ArgumentNullException("logEvent");
            }
            lock (m_xmlConfiguredLogger) {

                // GetLogger takes the same repository lock again; Monitor locks are re-entrant, so
                // this does not block.
                ILogger log = this.GetLogger(logEvent.LoggerName);
                // Locking the logger itself serializes concurrent Log calls for the same logger
                // and keeps the loggedmessages increment within that lock.
                lock (log) {
                    loggedmessages++;
                    log.Log(logEvent);
                }

                if (logEvent != null && PerformanceCountingEnabled) {
                    try {
                        // Main hierarchies count through FentavanLogManager and Reporting
                        // hierarchies through ReportLogManager; any other type sends no counts.
                        if (this.HierarchyType == FentavanHierarchyType.Main) {
                            if (Exists(logEvent.LoggerName) != null) {
                                FentavanLogImpl fentavanLog = FentavanLogManager.GetLogger(Name, logEvent.LoggerName) as FentavanLogImpl;
                                if (fentavanLog != null) {
                                    fentavanLog.SendPerformanceCounting();
                                }
                            }

                        } else if (this.HierarchyType == FentavanHierarchyType.Reporting) {
                            if (Exists(logEvent.LoggerName) != null) {
                                ReportLogImpl reportLog = ReportLogManager.GetLogger(Name, logEvent.LoggerName) as ReportLogImpl;
                                if (reportLog != null) {
                                    reportLog.SendPerformanceCounting();
                                }
                            }
                        }
                    } catch (Exception ex) {
                        // Counter failures are reported and swallowed, so a broken counter never
                        // stops the event from being logged.
                        m_errorHandler.Error("FentavanHierachy: Could not send PerformanceCounting", ex);
                    }
                }
            }//lock log4net.FentavanHierarchy.m_xmlConfiguredLoggers
        }

        /// <summary>
        /// Creates the counter on first use while counting is enabled and increments it once per
        /// call; when counting has been disabled, it disposes an existing counter instead.
        /// Exceptions go to the error handler, naming the counter if one exists.
        /// </summary>
        internal void SendPerformanceCounting() {
            try {
                if (PerformanceCountingEnabled) {
                    if (!m_performanceCounterCreated) {
                        this.activatePerformanceCounting();
                    }

                    m_performanceCounterLogsPerSeconds.Increment();
                } else {
                    if (m_performanceCounterCreated) {
                        // if PerformanceCounting was disabled but has been started earlier we have to shut down.

                        if (m_performanceCounterLogsPerSeconds != null) {
                            m_performanceCounterLogsPerSeconds.Dispose();
                            m_performanceCounterLogsPerSeconds = null;
                        }
                        m_performanceCounterCreated = false;
                    }
                }
            } catch (Exception ex) {
                if (m_performanceCounterLogsPerSeconds != null) {
                    m_errorHandler.Error("FentavanHierarchy: Could not increment PerformanceCounter [" + m_performanceCounterLogsPerSeconds.CounterName + "]", ex);
                } else {
                    m_errorHandler.Error("FentavanHierarchy: PerformanceCounterInstance is null", ex);
                }
            }
        }
        #endregion Overrides

        #region Public Instance Properties

        /// <summary>
        /// Never returns null: an unset instance name reads as "", which UniqueName relies on.
        /// </summary>
        public string InstanceName {
            get {
                if (m_instanceName == null) 
                    return "";
                else 
                    return m_instanceName;
            }
            set {
                m_instanceName = value;
            }
        }

        public bool PerformanceCountingEnabled {
            get {
                return m_performanceCountingEnabled;
            }
            // Only this assembly can switch counting on or off; each switch takes effect on the
            // next SendPerformanceCounting call.
            internal set {
                m_performanceCountingEnabled = value;
            }
        }

        /// <summary>
        /// Reads the list without the repository lock: the count is taken once and each index is
        /// read in its own try block, so a list that shrinks concurrently produces a logged error
        /// instead of an exception. The loop runs backwards, so a list holding A, B, C returns C,
        /// B, A.
        /// </summary>
        public ILogger[] GetXmlConfiguredLoggers() {
            int loggerSnapshot = m_xmlConfiguredLogger.Count;
            ArrayList loggerAsArrayList = new ArrayList(loggerSnapshot);

            for (int i = loggerSnapshot; i > 0; i--) {
                try {
                    Object logger = m_xmlConfiguredLogger[i - 1];
                    if (logger is Logger)
                        loggerAsArrayList.Add(logger);
                } catch (Exception ex) {
                    LogLog.Error("Error while iterating xmlConfiguredLogger", ex);
                }
            }
            // ToArray with typeof(Logger) yields a Logger[], returned as ILogger[].
            return (Logger[])(loggerAsArrayList.ToArray(typeof(Logger)));
        }

        public event LoggerRepositoryConfigurationFileChangedEventHandler ConfigurationFileChanged {
            add {
                m_configurationFileChangedEvent += value;
            }
            remove {
                m_configurationFileChangedEvent -= value;
            }
        }

        public event XmlConfiguredLoggerChangedEventHandler XmlConfiguredLoggersChanged {
            add {
                m_xmlConfiguredLoggerChangedEvent += value;
            }
            remove {
                m_xmlConfiguredLoggerChangedEvent -= value;
            }
        }

        /// <summary>
        /// Subscribers always receive EventArgs.Empty, whatever e was.
        /// </summary>
        protected virtual void OnConfigurationFileChanged(EventArgs e) {
            if (e == null)
                e = EventArgs.Empty;
            if (m_configurationFileChangedEvent != null)
                m_configurationFileChangedEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Like OnConfigurationFileChanged, this always passes EventArgs.Empty to subscribers.
        /// </summary>
        protected virtual void OnXmlConfiguredLoggerChanged(EventArgs e) {
            if (e == null)
                e = EventArgs.Empty;
            if (m_xmlConfiguredLoggerChangedEvent != null)
                m_xmlConfiguredLoggerChangedEvent(this, EventArgs.Empty);
        }

        #endregion Public Instance Properties

        #region	Public Static Properties
        /// <summary>
        /// Creates the category lazily and only when counting is enabled; it is attempted at most
        /// once, and after a failure the property stays null.
        /// </summary>
        internal PerformanceCounterCategory PerformanceCounterCategory {
            get {
                if (!m_performanceCounterCategoryCreated && m_performanceCountingEnabled) {
                    string categoryName = null;
                    try {
                        // The category name is derived from this hierarchy by PerformanceCounting,
                        // so hierarchies of different applications get different categories.
                        categoryName = PerformanceCounting.GetPerformanceCounterNameForApplication(this);
                        m_performanceCounterCategory = new PerformanceCounterCategory(categoryName);
                    } catch (Exception e) {
                        LogLog.Error("PerformanceCounting: Could not create PerformanceCounterCategory [" + categoryName + "]", e);
                    }
                    m_performanceCounterCategoryCreated = true;
                }

                return m_performanceCounterCategory;
            }
        }

        public FentavanHierarchyType HierarchyType {
            set {
                this.hierarchyType = value;
            }
            get {
                return this.hierarchyType;
            }
        }

        public string ApplicationName {
            get {
                if (m_applicationName == null) 
                    return "";
                else 
                    return m_applicationName;
            }

            set {
                m_applicationName = value;
            }
        }

        /// <summary>
        /// The queue is created lazily with BufferSizeRegisteredLogger as its initial capacity.
        /// </summary>
        public System.Collections.Queue RegisteredLogger {
            get {
                if (m_registeredLogger == null) {
                    m_registeredLogger = new System.Collections.Queue(BufferSizeRegisteredLogger);
                }
                return m_registeredLogger;
            }
        }

        /// <summary>
        /// Setting the size replaces the queue and discards every queued entry. A negative value
        /// makes the Queue constructor throw ArgumentOutOfRangeException before either field
        /// changes.
        /// </summary>
        public int BufferSizeRegisteredLogger {
            get {
                return m_bufferSizeRegisteredLogger;
            }
            set {
                m_registeredLogger = new System.Collections.Queue(value);
                m_registeredLogger.Clear();
                m_bufferSizeRegisteredLogger = value;
            }
        }
        #endregion


        #region Private helper
        /// <summary>
        /// Each logger is wrapped in its own try block, so a failing cast or flush on one logger
        /// does not stop the others from flushing.
        /// </summary>
        private void FlushAllAppenders() {
            ILogger[] currentlogger = GetCurrentLoggers();
            for (int i = 0; i < currentlogger.Length; i++) {
                try {
                    Logger logger = (Logger)currentlogger[i];
                    foreach (IAppender appender in logger.Appenders) {
                        FlushAppender(appender);
                    }
                } catch { }
            }
        }

        /// <summary>
        /// Flushes buffering appenders and then recurses into appenders that hold child appenders,
        /// so a buffer nested inside a forwarding appender is flushed too.
        /// </summary>
        private void FlushAppender(IAppender appender) {
            if (appender is BufferingAppenderSkeleton) {
                ((BufferingAppenderSkeleton)appender).Flush();
            }
            if (appender is IAppenderAttachable) {
                foreach (IAppender child in ((IAppenderAttachable)appender).Appenders)
                    FlushAppender(child);
            }
        }
        #endregion
        #region Public helper

        /// <summary>
        /// Flushing before the base shutdown gets buffered events written before the appenders are
        /// closed; the configured list is cleared afterwards because its loggers no longer have
        /// appenders.
        /// </summary>
        public override void Shutdown() {
            lock (m_xmlConfiguredLogger) {
                FlushAllAppenders();

                base.Shutdown();

                m_xmlConfiguredLogger.Clear();
            }
        }

        #endregion

        #region IXmlRepository Member
        /// <summary>
        /// The explicit interface method only forwards to XmlRepositoryConfigure.
        /// </summary>
        void IXmlRepositoryConfigurator.Configure(XmlElement element) {
            XmlRepositoryConfigure(element);
        }

        /// <summary>
        /// Raises ConfigurationFileChanged first, so subscribers hear of the new file even when
        /// configuration is then skipped.
        /// </summary>
        protected void XmlRepositoryConfigure(XmlElement element) {
            // Call our OnConfigFilenameChanged to notify potential subscribers to our ConfigurationFileChanged event 
            OnConfigurationFileChanged(null);
            // This is necessary because the event is never raised by the .NET runtime; rather it's being run by an 
            // event driven overload of the configuration initiator. This is allowed to make the life easier and reduce the
            // overhead impact. Sometimes we are forced to react on the configuration file modifications externally because
            // our services may do not have the permission to read from the local drives.
            
            //In fact it may be unusual that a Reporting configuration is modified during runtime as we are generating the configuration.. 
            //The Reporting configuration will just be refreshed by then next start up ... 
            if ( this.HierarchyType == FentavanHierarchyType.Reporting && ! log4net.Interfaces.FentavanLoggingDefinitions.Instance.MaREnabled) {
                // A Reporting hierarchy with MaR disabled is only reset; it is not marked
                // Configured and raises no configuration-changed event.
                ResetConfiguration();
                return;
            }
            FentavanXmlHierarchyConfigurator configurator = new FentavanXmlHierarchyConfigurator(this);
            // The configurator applies the XML to this hierarchy; the unit-test appender is
            // re-applied afterwards through OnConfigurationChanged.
            configurator.Configure(element);
            // Notify everybody that the configuration has changed!
            this.Configured = true;
            OnConfigurationChanged(null);
        }

        /// <summary>
        /// Joins the names with " - " when the instance name has non-blank text: application
        /// "Billing" with instance "A1" gives "Billing - A1", and with instance "  " gives
        /// "Billing".
        /// </summary>
        public string UniqueName {
            get {
                if (InstanceName != null && ! InstanceName.Trim().Equals("")) {
                    return ApplicationName + " - " + InstanceName;
                } else {
                    return ApplicationName;
                }
            }
        }
        #endregion

    }        
}
