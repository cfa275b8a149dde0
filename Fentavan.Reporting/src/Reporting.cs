using System;
using log4net;

namespace Fentavan.Reporting
{
    /// <summary>
    /// Provides access to reporting infrastructure
    /// </summary>
    public sealed class Reporting
    {
        /// <summary>
        /// The constructor is private so that callers go only through the static members.
        /// </summary>
        private Reporting()
        {
        }
        /// <summary>
        /// The static constructor makes one shared instance. Every static member delegates to it,
        /// so there is a single reporting repository per AppDomain.
        /// </summary>
        static Reporting()
        {
            m_staticReporting = new Fentavan.ReportingImpl.Reporting();
            m_staticReporting.ConfigurationChangedEvent += () => OnConfigurationChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// Puts reporting data into thread context information.
        /// </summary>
        /// <param name="key">key to set</param>
        /// <param name="value">object to puinto thread properties for given key</param>
        public static void SetReportingContext(string key, object value)
        {
            m_staticReporting.SetReportingContext(key, value);
        }

        /// <summary>
        /// Removes reporting context information from thread context.
        /// </summary>
        /// <param name="key">key to remove</param>
        public static void RemoveReportingContext(string key)
        {
            m_staticReporting.RemoveReportingContext(key);
        }

        /// <summary>
        /// Clear reporting context.
        /// </summary>
        public static void ClearReportingContext()
        {
            m_staticReporting.ClearReportingContext();
        }

        /// <summary>
        /// Confifgure and watch the application specific log4net.config file for changes and bud the repository
        /// </summary>
        /// <remarks>
        /// ApplicationName is the friendly name of the current AppDomain.
        /// Watches the config file for the repository specified by friendly name.
        /// </remarks>
        public static void ConfigureAndWatch()
        {
            // Uses the AppDomain friendly name as the application name and a null instance name.
            m_staticReporting.ConfigureAndWatch();
        }

        /// <summary>
        /// Confifgure and watch the application and instance specific log4net.config file for changes and bud the repository
        /// </summary>
        /// <param name="instanceName">name of the application instance 'Instance'</param>
        /// <remarks>
        /// <see cref="ConfigureAndWatch"/>
        /// </remarks>
        public static void ConfigureAndWatch(string instanceName)
        {
            // Repeated calls only reload the file set up by the first call, even when the names
            // differ.
            m_staticReporting.ConfigureAndWatch(AppDomain.CurrentDomain.FriendlyName, instanceName);
        }

        /// <summary>
        /// Confifgure and watch the application and instance specific log4net.config file for changes and bud the repository
        /// </summary>
        /// <param name="applicationName">name of the application 'InfoName'</param>
        /// <param name="instanceName">name of the application instance 'Instance'</param>
        /// <remarks>
        /// <see cref="ConfigureAndWatch"/>
        /// </remarks>
        public static void ConfigureAndWatch(string applicationName, string instanceName)
        {
            m_staticReporting.ConfigureAndWatch(applicationName, instanceName);
        }

        /// <summary>
        /// Return logging interface for current repository for given named  logger
        /// </summary>
        /// <param name="loggerName">logger name, e.g. full namespace with class name</param>
        /// <returns>logging interface for given logger name</returns>
        public static Fentavan.Reporting.IReporter GetReporter(string loggerName)
        {
            // Call this after configuring. It uses whatever repository name the shared instance
            // holds at that moment.
            return m_staticReporting.GetReporter(loggerName);
        }

        /// <summary>
        /// Occurs when the effective Reporting configuration file changes.
        /// </summary>
        public static event ConfigFileChangedEventHandler ConfigurationChangedEvent
        {
            add { m_configurationChangedEvent += value; }
            remove { m_configurationChangedEvent -= value; }
        }
        private static void OnConfigurationChanged(object sender, EventArgs args)
        {
            // Copying to a local keeps a concurrent unsubscribe from nulling the delegate between
            // the check and the call.
            ConfigFileChangedEventHandler handler = m_configurationChangedEvent;
            if (handler != null)
                handler();
        }

        public static void Shutdown()
        {
            // Requires an earlier ConfigureAndWatch call, because the shared instance has no
            // repository until then.
            m_staticReporting.Shutdown();
        }

        private static Fentavan.ReportingImpl.IReporting m_staticReporting;
        private static event ConfigFileChangedEventHandler m_configurationChangedEvent;

    }

}
