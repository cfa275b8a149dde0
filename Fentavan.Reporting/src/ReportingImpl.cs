using System;
using log4net;

namespace Fentavan.Reporting
{
    /// <summary>
    /// Extends IReporter Interface, users should not extend this class, use IReporter instead
    /// </summary>
    public abstract class ReporterExtended : IReporter
    {
        public abstract string GetName();
        public abstract bool IsReportEnabled();
        public abstract void Report(Fentavan.LaR.IContext context);
    }

    /// <summary>
    /// IReporter implementation that forwards reports to a log4net report logger.
    /// </summary>
    internal class Reporter : ReporterExtended
    {
        private log4net.IReportLog m_reporter;

        internal Reporter(log4net.IReportLog logger)
        {
            m_reporter = logger;
        }

        public override void Report(Fentavan.LaR.IContext context)
        {
            // Only a ReadOnlyPropertiesDictionary can be forwarded. A null context or any other
            // dictionary type is dropped, and only an error goes to log4net's internal log.
            if (context != null && context.GetDictionary() is log4net.Util.ReadOnlyPropertiesDictionary)
            {
                m_reporter.Report(context.GetDictionary() as log4net.Util.ReadOnlyPropertiesDictionary);
                return;
            }

            log4net.Util.LogLog.Error("could not report context");
        }

        public override bool IsReportEnabled()
        {
            return m_reporter.IsReportEnabled;
        }

        public override string GetName()
        {
            // Assumes the report log also implements ILoggerWrapper. Any other IReportLog makes
            // this cast throw InvalidCastException.
            return ((log4net.Core.ILoggerWrapper)m_reporter).Logger.Name;
        }
    }
}

namespace Fentavan.ReportingImpl
{
    /// <summary>
    /// Default implementation of IReporting based on a log4net logger repository.
    /// </summary>
    public class Reporting : IReporting, IAdditionalConfigurable
    {
        private string m_repositoryName;
        private log4net.Repository.ILoggerRepository m_loggerRepository;
        private System.IO.FileInfo m_configFile;
        private bool m_watching;
        private event Fentavan.Reporting.ConfigFileChangedEventHandler m_configurationChangedEvent;

        /// <summary>
        /// The lock serializes setup. The first call does the full setup. Later calls only reload
        /// the stored file and ignore the application and instance names they are given.
        /// </summary>
        void IAdditionalConfigurable.ConfigureAndWatch(string applicationName, string instanceName, bool register)
        {
            lock (this)
            {
                if (m_watching)
                {
                    log4net.Util.LogLog.Debug("ReportingImpl: repository [" + m_repositoryName + "] already configured");

                    if (m_configFile != null)
                        log4net.Config.FentavanXmlConfigurator.Configure(m_loggerRepository, m_configFile, register);
                }
                else
                {
                    // This is set before the steps below. If one of them throws, later calls still
                    // take the reload branch, so the null check there covers a config file that
                    // was never assigned.
                    m_watching = true;

                    SetRepository(applicationName, instanceName);

                    // The file name is the repository name plus ".config". A relative FileInfo
                    // resolves against the current working directory.
                    string configName = Fentavan.LaR.Util.GetRepositoryName(applicationName, instanceName, Fentavan.LaR.RepositoryType.Reporting) + ".config";
                    m_configFile = new System.IO.FileInfo(configName);
                    // trigger configuration push mechanism and watching configuration file
                    log4net.Config.FentavanXmlConfigurator.ConfigureAndWatch(m_loggerRepository, m_configFile, register);
                    // This is subscribed only in the first-call branch, so the handler is attached
                    // once per instance.
                    log4net.FentavanLogManager.GetRepository(m_repositoryName).ConfigurationChanged += new log4net.Repository.LoggerRepositoryConfigurationChangedEventHandler(OnConfigurationChanged);
                } // if watching
            } // lock
        }

        private void SetRepository(string applicationName, string instanceName)
        {
            m_repositoryName = Fentavan.LaR.Util.GetRepositoryName(applicationName, instanceName, Fentavan.LaR.RepositoryType.Reporting);

            // Reuses a repository with the exact same case-sensitive name. The application,
            // instance and hierarchy type below are then left as that repository already has them.
            foreach (log4net.Repository.ILoggerRepository repository in log4net.Core.LoggerManager.GetAllRepositories())
            {
                // Don't create a new repository if one with the same name already exists
                if (repository.Name.Equals(m_repositoryName))
                {
                    m_loggerRepository = repository;
                    return;
                }
            }

            m_loggerRepository = log4net.Core.LoggerManager.CreateRepository(m_repositoryName, typeof(log4net.Repository.Hierarchy.FentavanHierarchy));
            // Only a freshly created hierarchy gets its application, instance and type set here.
            if (m_loggerRepository is log4net.Repository.Hierarchy.FentavanHierarchy)
            {
                log4net.Repository.Hierarchy.FentavanHierarchy hierarchy = m_loggerRepository as log4net.Repository.Hierarchy.FentavanHierarchy;
                hierarchy.ApplicationName = applicationName;
                hierarchy.InstanceName = instanceName;
                hierarchy.HierarchyType = log4net.Repository.Hierarchy.FentavanHierarchyType.Reporting;
            }
        }

        public static string RepositoryExtension
        {
            get
            {
                return Fentavan.LaR.Util.GetRepositoryExtenstion(Fentavan.LaR.RepositoryType.Reporting);
            }
        }

        public string RepositoryName
        {
            get { return m_repositoryName; }
        }

        /// <summary>
        /// Puts reporting data into thread context information.
        /// </summary>
        /// <param name="key">key to set</param>
        /// <param name="value">object to puinto thread properties for given key</param>
        public void SetReportingContext(string key, object value)
        {
            ((log4net.Util.ReadOnlyPropertiesDictionary)log4net.ReportLogManager.GetRepository(m_repositoryName).Properties)[key.ToUpper()] = value;
        }

        /// <summary>
        /// Removes reporting context information from thread context.
        /// </summary>
        /// <param name="key">key to remove</param>
        public void RemoveReportingContext(string key)
        {
            // Keys are upper-cased, as in SetReportingContext, so "id" and "ID" name the same
            // entry. A null key throws NullReferenceException.
            log4net.ReportLogManager.GetRepository(this.m_repositoryName).Properties.Remove(key.ToUpper());
        }

        /// <summary>
        /// Clear reporting context.
        /// </summary>
        public void ClearReportingContext()
        {
            ((log4net.Util.ReadOnlyPropertiesDictionary)log4net.ReportLogManager.GetRepository(this.m_repositoryName).Properties).Clear();
        }

        /// <summary>
        /// The application name is the AppDomain friendly name, and the instance name is null.
        /// </summary>
        public void ConfigureAndWatch()
        {
            this.ConfigureAndWatch(AppDomain.CurrentDomain.FriendlyName, null);
        }

        public void ConfigureAndWatch(string instanceName)
        {
            this.ConfigureAndWatch(AppDomain.CurrentDomain.FriendlyName, instanceName);
        }

        /// <summary>
        /// Loads the file once without watching and leaves m_watching false. A later
        /// ConfigureAndWatch still does the full setup, including the file watch and the change
        /// handler.
        /// </summary>
        public void Configure(string applicationName, string instanceName)
        {
            lock (this)
            {
                if (!m_watching)
                {
                    SetRepository(applicationName, instanceName);
                    // Same naming rule as ConfigureAndWatch, so both methods read the same file
                    // for the same names.
                    string configName = Fentavan.LaR.Util.GetRepositoryName(applicationName, instanceName, Fentavan.LaR.RepositoryType.Reporting) + ".config";
                    m_configFile = new System.IO.FileInfo(configName);
                    log4net.Config.FentavanXmlConfigurator.Configure(m_loggerRepository, m_configFile);
                }
                else
                {
                    log4net.Util.LogLog.Debug("ReportingImpl: repository [" + m_repositoryName + "] already configured");

                    if (m_configFile != null)
                        log4net.Config.FentavanXmlConfigurator.Configure(m_loggerRepository, m_configFile);
                } // if watching
            } // lock
        }

        public void ConfigureAndWatch(string applicationName, string instanceName)
        {
            ((IAdditionalConfigurable)this).ConfigureAndWatch(applicationName, instanceName, true);
        }

        /// <summary>
        /// Return report interface for current repository for given named logger
        /// </summary>
        /// <param name="loggerName">logger name, e.g. full namespace with class name</param>
        /// <returns>report interface for given logger name</returns>
        /// <remarks>
        /// The logger is created and it anchor the position in the logger hierarchy tree indicated by name.
        /// </remarks>
        public Fentavan.Reporting.IReporter GetReporter(string loggerName)
        {
            // Each call returns a new wrapper, so two reporters for one name are different
            // objects. Compare them with GetName, not by reference.
            return new Fentavan.Reporting.Reporter(log4net.ReportLogManager.GetLogger(m_repositoryName, loggerName));
        }
        
        /// <summary>
        /// Occurs when the effective log4net configuration file changes.
        /// </summary>
        public event Fentavan.Reporting.ConfigFileChangedEventHandler ConfigurationChangedEvent
        {
            add { m_configurationChangedEvent += value; }
            remove { m_configurationChangedEvent -= value; }
        }
        protected virtual void OnConfigurationChanged(object sender, EventArgs args)
        {
            // Copying to a local keeps a concurrent unsubscribe from nulling the delegate between
            // the check and the call.
            Fentavan.Reporting.ConfigFileChangedEventHandler handler = m_configurationChangedEvent;
            if (handler != null)
                handler();
        }
        protected void finalize()
        {
            log4net.FentavanLogManager.GetRepository(m_repositoryName).Shutdown();
        }
        /// <summary>
        /// Requires an earlier Configure or ConfigureAndWatch call. Before that, m_loggerRepository
        /// is null and this throws.
        /// </summary>
        public void Shutdown()
        {
            m_loggerRepository.Shutdown();
        }
    }

    /// <summary>
    /// helper class which allows you to define additional behavior for (re)congfiguration
    /// </summary>
    public interface IAdditionalConfigurable
    {
        void ConfigureAndWatch(string applicationName, string instanceName, bool register);
    }

}
