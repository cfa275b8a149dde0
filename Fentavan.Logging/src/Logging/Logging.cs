namespace Fentavan.Logging
{
	using System;
	using IFormatProvider=System.IFormatProvider;
	using log4net.Util;
    using log4net;

    /// <summary>
    /// Logging can be used to configure LaR.NET
    /// </summary>
	public sealed class Logging
	{
        /// <summary>
        /// The static <see cref="ILogging"/> instance
        /// </summary>
        private static readonly Fentavan.LoggingImpl.Logging m_staticLogging = new Fentavan.LoggingImpl.Logging();

		/// <summary>
		/// Do not allow a default instance of Logging to be created
		/// </summary>
		private Logging()
		{
		}

        /// <summary>
        /// Set a context value in the repository for the key specified.
        /// </summary>
        /// <param name="key">The key to store the context value under.</param>
        /// <param name="value">The context value.</param>
		public static void SetLoggingContext(string key, object value)
		{
			// Key is upper-cased inside the instance method, and the value is dropped if called
			// before ConfigureAndWatch.
			m_staticLogging.SetLoggingContext(key, value);
		}

        /// <summary>
        /// Remove the context value for the specified key.
        /// </summary>
		public static void RemoveLoggingContext(string key)
		{
			m_staticLogging.RemoveLoggingContext(key);
		}

        public static bool UnitTestAppenderActive
        {
            get
            {
                return m_staticLogging == null ? false : m_staticLogging.UnitTestAppenderActive;
            }
            set
            {
                if (m_staticLogging != null)
                {
                    m_staticLogging.UnitTestAppenderActive = value;
                }
            }
        }


		/// <summary>
		/// Clear all entries from the Logging context.
		/// </summary>
		public static void ClearLoggingContext()
		{
			m_staticLogging.ClearLoggingContext();
		}

        /// <summary>
        /// Configures and watches the Logging configuration file
        /// </summary>
        /// <param name="configFile">the XML-file to be used for configuration</param>
        public static void ConfigureAndWatch(System.IO.FileInfo configFile)
        {
            // Only the first ConfigureAndWatch call in the process chooses the names and the file.
            // Later calls only reload from the first file.
            m_staticLogging.ConfigureAndWatch(AppDomain.CurrentDomain.FriendlyName, null, configFile);
        }

        /// <summary>
        /// Configures and watches the Logging configuration file
        /// </summary>
        /// <param name="instanceName">the instance name to be applied</param>
        /// <param name="configFile">the XML-file to be used for configuration</param>
        public static void ConfigureAndWatch(string instanceName, System.IO.FileInfo configFile)
        {
            m_staticLogging.ConfigureAndWatch(AppDomain.CurrentDomain.FriendlyName, instanceName, configFile);            
        }

		/// <summary>
		/// Shutdown the Logging system.
		/// </summary>
		public static void Shutdown()
		{
			m_staticLogging.Shutdown();
		}

        /// <summary>
        /// Configures and watches the Logging configuration file
        /// </summary>
        /// <param name="applicationName">the application to be used for configuration</param>
        /// <param name="instanceName">the instance name to be applied</param>
        /// <param name="configFile">the XML-file to be used for configuration</param>
        public static void ConfigureAndWatch(string applicationName, string instanceName, System.IO.FileInfo configFile)
        {
            m_staticLogging.ConfigureAndWatch(applicationName, instanceName, configFile);
        }

		/// <summary>
		/// Retrieves or creates a named logger
		/// </summary>
		/// <param name="loggerName">the name of the logger to retrieve</param>
		/// <returns>the logger with the name specified</returns>
        public static ILogger GetLogger(string loggerName)
        {
            // Safe to call before configuration. The returned logger drops messages until
            // ConfigureAndWatch runs, and then starts logging without being fetched again.
            return m_staticLogging.GetLogger(loggerName);
        }

        /// <summary>
        /// Retrieves or creates a named logger
        /// </summary>
        /// <param name="loggerName">the name of the logger to retrieve</param>
        /// <returns>the logger with the name specified</returns>
        public static LoggerExtended GetLoggerExtended(string loggerName)
        {
            return m_staticLogging.GetLoggerExtended(loggerName);
        }

		/// <summary>
		/// Retrieves or creates a logger named after the type
		/// </summary>
		/// <param name="type"> the type whose name is used for the logger </param>
		/// <returns>the logger for the type</returns>
        public static ILogger GetLogger(Type type)
        {
            return m_staticLogging.GetLogger(type);
        }

        /// <summary>
        /// Retrieves or creates a logger named after the type
        /// </summary>
        /// <param name="type"> the type whose name is used for the logger </param>
        /// <returns>the logger for the type</returns>
        public static LoggerExtended GetLoggerExtended(Type type)
        {
            return m_staticLogging.GetLoggerExtended(type);
        }

        /// <summary>
        /// Event to notify that the configuration has changed.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Event raised when the watched configuration file has
        /// changed and the repository has been reconfigured.
        /// </para>
        /// </remarks>
        public static event ConfigFileChangedEventHandler ConfigurationChangedEvent
        {
            // Handlers are kept on the shared instance. They fire only after configuration has
            // hooked up the repository's change notification, so a subscription made early takes
            // effect once configuration happens.
            add {
                if (m_staticLogging != null)
                {
                    m_staticLogging.ConfigurationChangedEvent += value;
                }
            }
            remove {
                if (m_staticLogging != null)
                {
                    m_staticLogging.ConfigurationChangedEvent -= value;
                }
            }
        }
	}
}
