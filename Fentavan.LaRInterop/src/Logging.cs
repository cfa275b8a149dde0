/*
 * Serves as the COM entry point for logging. ConfigureAndWatch creates and configures the single
 * Fentavan.LoggingImpl instance; GetLogger and the context methods then forward to it, and its
 * configuration-change notifications are re-raised as the ConfigurationChanged COM event.
 * ConfigureAndWatch must come first, since the field it sets is null until then.
 */
using System;
using System.Runtime.InteropServices;
using Fentavan.Logging;
using Fentavan.LoggingImpl;
using log4net.Interfaces;
using Microsoft.VisualBasic;

namespace Fentavan.LaRInterop
{
	[Guid("100EE3B0-BC42-4625-812A-E2A5D13D0C51"),
    ComSourceInterfaces(typeof(ILoggingEvents)),
    ClassInterface(ClassInterfaceType.None),
    ComClass("100EE3B0-BC42-4625-812A-E2A5D13D0C51", "C6FBE08C-BA4B-4c94-944D-BB929D8A1016", "59CB4CEE-0AEB-4845-A113-5CB0561B61C7")]
	public class Logging : ILogging
	{
		#region "ComRegister"
		internal const string classID = "100EE3B0-BC42-4625-812A-E2A5D13D0C51";
		internal const string interfaceID = "C6FBE08C-BA4B-4c94-944D-BB929D8A1016";
		internal const string eventsID = "59CB4CEE-0AEB-4845-A113-5CB0561B61C7";
		#endregion 

		[ComVisible(false)]
		public delegate void ConfigFileChangedEventHandler();

		Fentavan.LoggingImpl.ILogging logging;

		public void ConfigureAndWatch(string applicationName, string instanceName, string xmlConfigurationFilePath)
		{
			// A second call throws, so each instance is configured at most once.
			if (logging != null)
			{
				throw(new Exception("Logging already configured"));
			}
			logging = new Fentavan.LoggingImpl.Logging();
			logging.ConfigureAndWatch(applicationName, instanceName, new System.IO.FileInfo(xmlConfigurationFilePath));
			// The handler is attached after configuration, so a change signalled during
			// ConfigureAndWatch itself does not reach COM clients.
			logging.ConfigurationChangedEvent += new Fentavan.Logging.ConfigFileChangedEventHandler(OnConfigurationChanged);
		}

		public Fentavan.LaRInterop.ILogger GetLogger(string loggerName)
		{
			return new Logger(logging, loggerName);
		}

		public void SetLoggingContext(string key, object value)
		{
			logging.SetLoggingContext(key, value);
		}

		public void RemoveLoggingContext(string key)
		{
			logging.RemoveLoggingContext(key);
		}

		public void ClearLoggingContext()
		{
			logging.ClearLoggingContext();
		}

		#region Events
		event ConfigFileChangedEventHandler m_configFileChangedEvent;
		/// <summary>
		/// Its name matches the DispId 1 method of ILoggingEvents, which is how COM sinks receive
		/// this event.
		/// </summary>
		public event ConfigFileChangedEventHandler ConfigurationChanged
		{
			add
			{
				m_configFileChangedEvent += value;
			}
			remove
			{
				m_configFileChangedEvent -= value;
			}
		}

		protected virtual void OnConfigurationChanged()
		{
			// With no subscribers the field is null, so the check avoids invoking a null delegate.
			if (m_configFileChangedEvent != null)
			{ 
				m_configFileChangedEvent();
			}
		}
		#endregion

        public void Shutdown()
        {
            logging.Shutdown();
        }
	}
}
