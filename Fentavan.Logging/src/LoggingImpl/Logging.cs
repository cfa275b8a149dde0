/*
 * Holds the log4net repository state for one instance behind the static Logging facade and decides
 * which kind of logger a caller receives. Until ConfigureAndWatch has run, logger requests lazily
 * find or create a repository named "NoOpRepository" and return WrappedLogger objects; after it
 * has run, they return Logger objects bound by name to the configured repository.
 * ConfigureAndWatch finds or creates that repository, loads the XML file through
 * FentavanXmlConfigurator and subscribes to its change notifications, which are relayed to
 * subscribers of ConfigurationChangedEvent. Context values are stored in the configured
 * repository's properties under upper-cased keys and are ignored before configuration.
 */
using System;
using Fentavan.LaR;
using log4net;
using log4net.Config;
using log4net.Repository;
using log4net.Util;

namespace Fentavan.LoggingImpl
{
    /// <summary>
    /// ConfigureAndWatch and the fallback setup both lock on this instance, so the two never run at
    /// the same time on one object.
    /// </summary>
    public class Logging : ILogging
    {
        /// <summary>
        /// This stays null until the first logger request made before configuration, and then holds
        /// the fixed name of the fallback repository.
        /// </summary>
        private string _NotConfiguredRepositoryName;
        /// <summary>
        /// This is set through Util.GetRepositoryName during the first configuration; while it is
        /// non-null, the context methods below act on a repository.
        /// </summary>
        private string _LoggerRepositoryName;
        private ILoggerRepository _NotConfiguredRepository = null;
        /// <summary>
        /// This stays null until configured; each logger request tests it to choose between the
        /// fallback path and the configured path.
        /// </summary>
        private ILoggerRepository _LoggerRepository = null;

        /// <summary>
        /// Only the first ConfigureAndWatch call stores this; later calls re-read this file rather
        /// than their own argument.
        /// </summary>
        private System.IO.FileInfo _ConfigFile;

        public static string RepositoryExtension
        {
            get
            {
                // The value is computed anew on each read, and no field caches it.
                return Util.GetRepositoryExtenstion(RepositoryType.Logging);
            }
        }

        public string RepositoryName
        {
            get
            {
                return _LoggerRepositoryName;
            }
        }

        /// <summary>
        /// Reads false and ignores writes when the repository is missing or is not a
        /// FentavanHierarchy, so it is harmless before configuration.
        /// </summary>
        internal bool UnitTestAppenderActive
        {
            get
            {
                log4net.Repository.Hierarchy.FentavanHierarchy hierarchy = _LoggerRepository as log4net.Repository.Hierarchy.FentavanHierarchy;
                return hierarchy != null && hierarchy.UnitTestAppenderActive;
            }
            set
            {
                log4net.Repository.Hierarchy.FentavanHierarchy hierarchy = _LoggerRepository as log4net.Repository.Hierarchy.FentavanHierarchy;
                if (hierarchy != null) {
                    hierarchy.UnitTestAppenderActive = value;
                }
            }
        }

        private void SetRepository(string applicationName, string instanceName)
        {
            _LoggerRepositoryName = Util.GetRepositoryName(applicationName, instanceName, RepositoryType.Logging);

            // A repository that already has this exact name is adopted as it is, by case-sensitive
            // string Equals, and its hierarchy fields are not rewritten; only a newly created
            // repository gets the application and instance names stamped on it.
            foreach (ILoggerRepository repository in log4net.Core.LoggerManager.GetAllRepositories()) {
                if (repository.Name.Equals(_LoggerRepositoryName)) {
                    _LoggerRepository = repository;
                    return;
                }
            }

            // New repositories are of type FentavanHierarchy, which is the type
            // UnitTestAppenderActive casts to; an adopted repository of any other type makes that
            // property read false.
            _LoggerRepository = log4net.Core.LoggerManager.CreateRepository(_LoggerRepositoryName, typeof(log4net.Repository.Hierarchy.FentavanHierarchy));
            log4net.Repository.Hierarchy.FentavanHierarchy hierarchy = _LoggerRepository as log4net.Repository.Hierarchy.FentavanHierarchy;
            if (hierarchy != null) {
                hierarchy.ApplicationName = applicationName;
                hierarchy.InstanceName = instanceName;
                hierarchy.HierarchyType = log4net.Repository.Hierarchy.FentavanHierarchyType.DefaultHierarchy;
            }
        }

        private void SetNoOpRepository()
        {
            // The unlocked test skips the lock once the fallback exists, and the second test
            // inside the lock stops two threads that both saw null from creating it twice. The
            // name is assigned before the repository, so whenever the repository is non-null its
            // name is already set.
            if (_NotConfiguredRepository == null) {
                lock(this)
                {
                    if (_NotConfiguredRepository == null) {
                        _NotConfiguredRepositoryName = "NoOpRepository";

                        // find the repository if it already exists
                        foreach (ILoggerRepository repository in log4net.Core.LoggerManager.GetAllRepositories()) {
                            // Reusing an existing "NoOpRepository" lets several Logging instances
                            // in the process share one fallback; this return also leaves the lock.
                            if (repository.Name.Equals(_NotConfiguredRepositoryName)) {
                                _NotConfiguredRepository = repository;
                                return;
                            }
                        }

                        // The repository is created with log4net's default repository type, and no
                        // configuration is applied to it here.
                        _NotConfiguredRepository = log4net.Core.LoggerManager.CreateRepository(_NotConfiguredRepositoryName);
                    }
                }
            }
        }

        public void SetLoggingContext(string key, object value)
        {
            // Before configuration this call does nothing, so values set then are not kept for
            // later. Keys are upper-cased, so "user" and "User" name the same entry; once a
            // repository exists, a null key throws NullReferenceException.
            if (_LoggerRepositoryName != null) {
                FentavanLogManager.GetRepository(_LoggerRepositoryName).Properties[key.ToUpper()] = value;
            }
        }

        public void Shutdown()
        {
            if (_LoggerRepository != null) {
                // Only the configured repository is shut down and the fallback is left alone.
                // _LoggerRepository keeps its value, so later logger requests still take the
                // configured path.
                _LoggerRepository.Shutdown();
            }
        }

        public void RemoveLoggingContext(string key)
        {
            if (_LoggerRepositoryName != null) {
                // Removal uses the same upper-casing, so a key set as "Id" is removed by "id".
                FentavanLogManager.GetRepository(_LoggerRepositoryName).Properties.Remove(key.ToUpper());
            }
        }

        public void ClearLoggingContext()
        {
            if (_LoggerRepositoryName != null) {
                // This clears every property on the configured repository, whatever code set it.
                FentavanLogManager.GetRepository(_LoggerRepositoryName).Properties.Clear();
            }
        }

        public void ConfigureAndWatch(System.IO.FileInfo configFile)
        {
            // The current AppDomain's friendly name is used as the application name, and the
            // instance name is null.
            ConfigureAndWatch(AppDomain.CurrentDomain.FriendlyName, null, configFile);
        }

        public void ConfigureAndWatch(string instanceName, System.IO.FileInfo configFile)
        {
            ConfigureAndWatch(AppDomain.CurrentDomain.FriendlyName, instanceName, configFile);
        }

        public void ConfigureAndWatch(string applicationName, string instanceName, System.IO.FileInfo configFile)
        {
            // The shared lock serializes this with SetNoOpRepository, so configuration cannot
            // interleave with creation of the fallback.
            lock(this)
            {
                // A repeat call only re-applies the stored _ConfigFile to the existing repository.
                // Its applicationName, instanceName and configFile arguments are not used, and it
                // attaches no second change handler.
                if (_LoggerRepository != null) {
                    LogLog.Debug("LoggingImpl: repository [" + _LoggerRepositoryName + "] already configured");
                    FentavanXmlConfigurator.Configure(_LoggerRepository, _ConfigFile);
                    return;
                }

                _ConfigFile = configFile;

                // Create repository and configure it
                SetRepository(applicationName, instanceName);

                // Configure the repository using the xml file
                FentavanXmlConfigurator.ConfigureAndWatch(_LoggerRepository, configFile);

                // Hook up to notifications only if configured
                if (_LoggerRepository != null) {
                    // Because repeat calls return above, this handler is attached once per
                    // instance; change notifications then reach OnConfigurationChanged.
                    _LoggerRepository.ConfigurationChanged += new LoggerRepositoryConfigurationChangedEventHandler(OnConfigurationChanged);
                }
            }
        }

        public Fentavan.Logging.LoggerExtended GetLoggerExtended(string loggerName)
        {
            // Before configuration, each call returns a new WrappedLogger that receives only this
            // object and a logger name taken from the fallback repository; after configuration, it
            // returns a new Logger that wraps the named logger of the configured repository.
            if (_LoggerRepository == null) {
                SetNoOpRepository();

                // The log4net logger is fetched only to obtain its name, and the object itself is
                // not kept.
                log4net.Core.ILogger logger = log4net.Core.LoggerManager.GetLogger(_NotConfiguredRepositoryName, loggerName);

                return new Fentavan.Logging.WrappedLogger(this, logger.Name);
            } else {
                return new Fentavan.Logging.Logger(FentavanLogManager.GetLoggerExtended(_LoggerRepositoryName, loggerName));
            }
        }

        public Fentavan.Logging.LoggerExtended GetLoggerExtended(Type type)
        {
            if (_LoggerRepository == null) {
                // Unlike the string overloads, the Type overloads also write a log4net internal
                // debug message when logging is unconfigured.
                LogLog.Debug("Logging is not yet configured");
                SetNoOpRepository();

                // log4net names a Type's logger after the type's full name; for example,
                // typeof(System.String) gives "System.String".
                log4net.Core.ILogger logger = log4net.Core.LoggerManager.GetLogger(_NotConfiguredRepositoryName, type);

                return new Fentavan.Logging.WrappedLogger(this, logger.Name);
            } else {
                return new Fentavan.Logging.Logger(FentavanLogManager.GetLoggerExtended(_LoggerRepositoryName, type));
            }
        }

        public Fentavan.Logging.ILogger GetLogger(string loggerName)
        {
            // The check and the fallback path are the same as in GetLoggerExtended(string); only
            // the declared return type differs.
            if (_LoggerRepository == null) {
                SetNoOpRepository();
                // return a logger in this _NotConfiguredRepository
                log4net.Core.ILogger logger = log4net.Core.LoggerManager.GetLogger(_NotConfiguredRepositoryName, loggerName);

                return new Fentavan.Logging.WrappedLogger(this, logger.Name);
            } else {
                return new Fentavan.Logging.Logger(FentavanLogManager.GetLoggerExtended(_LoggerRepositoryName, loggerName));
            }
        }

        public Fentavan.Logging.ILogger GetLogger(Type type)
        {
            if (_LoggerRepository == null) {
                LogLog.Debug("Logging is not yet configured");
                SetNoOpRepository();
                // return a logger in the _NotConfiguredRepository
                log4net.Core.ILogger logger = log4net.Core.LoggerManager.GetLogger(_NotConfiguredRepositoryName, type);
                return new Fentavan.Logging.WrappedLogger(this, logger.Name);
            } else {
                return new Fentavan.Logging.Logger(FentavanLogManager.GetLoggerExtended(_LoggerRepositoryName, type));
            }
        }

        /// <summary>
        /// This is the backing delegate for ConfigurationChangedEvent and stays null while nobody
        /// subscribes.
        /// </summary>
        private event Fentavan.Logging.ConfigFileChangedEventHandler m_configurationChangedEvent = null;

        /// <summary>
        /// Event to notify that the configuration has changed.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Event raised when the watched configuration file has
        /// changed and the repository has been reconfigured.
        /// </para>
        /// </remarks>
        public event Fentavan.Logging.ConfigFileChangedEventHandler ConfigurationChangedEvent {
            add {
                m_configurationChangedEvent += value;
            }
            remove {
                m_configurationChangedEvent -= value;
            }
        }
        
        protected virtual void OnConfigurationChanged(object sender, EventArgs args)
        {
            // Copying the delegate to a local first means that a subscriber removed on another
            // thread between the test and the call cannot make it null mid-check. Handlers get no
            // arguments, so sender and args are dropped.
            Fentavan.Logging.ConfigFileChangedEventHandler handler = m_configurationChangedEvent;
            if (handler != null) {
                handler();
            }
        }

        private string GetApplicationName(string applicationName)
        {
            // The dot in the pattern matches any character, so every "<any char>vshost" is
            // removed: "App.vshost.exe" becomes "App.exe" and "Appxvshost" becomes "App". A null
            // name makes Replace throw ArgumentNullException.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(".vshost");
            applicationName = regex.Replace(applicationName, "");
            return applicationName;
        }
    }
}
