/*
 * Serves as the COM entry point for reporting, in the same way Logging does for logging.
 * ConfigureAndWatch creates the one Fentavan.ReportingImpl instance; GetReporter and the context
 * methods then forward to it, and its configuration-change notifications are re-raised through the
 * ConfigurationChanged COM event. Unlike Logging, no configuration file path is passed in.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;

namespace Fentavan.LaRInterop
{
	[Guid("DE8C4743-7611-41d9-88FF-65AEA79FEA5B")]
    public interface IReporting
	{
        [DispId(1)]
        void ConfigureAndWatch(string applicationName, string instanceName);

        [DispId(2)]
        Fentavan.LaRInterop.IReporter GetReporter(string reporterName);

        [DispId(3)]
        void SetReportingContext(string key, object value);

        [DispId(4)]
        void RemoveReportingContext(string key);

        [DispId(5)]
        void ClearReportingContext();

        [DispId(6)]
        void Shutdown();
    }

	[Guid("58C67384-2E45-44ad-9FDE-66D7E0CB1F5C"),
    ComSourceInterfaces(typeof(IReportingEvents)),
    ClassInterface(ClassInterfaceType.None),
    ComClass("58C67384-2E45-44ad-9FDE-66D7E0CB1F5C", "DE8C4743-7611-41d9-88FF-65AEA79FEA5B", "DE8C4743-7611-41d9-88FF-65AEA79FEA5B")]
    public class Reporting : IReporting
	{
	    #region "ComRegister"
		internal const string classID = "58C67384-2E45-44ad-9FDE-66D7E0CB1F5C";
		internal const string interfaceID = "DE8C4743-7611-41d9-88FF-65AEA79FEA5B";
		internal const string eventsID = "5C048838-BC7A-410a-A24C-3517BCC9ED4A";
		#endregion

	    [ComVisible(false)]
	    public delegate void ConfigFileChangedEventHandler();
        
        /// <summary>
        /// Stays null until ConfigureAndWatch runs. Every member except the event members
        /// dereferences it, so they all need that call first.
        /// </summary>
        private Fentavan.ReportingImpl.IReporting reporting;

        public void ConfigureAndWatch(string applicationName, string instanceName)
		{
			// Repeated configuration throws rather than replacing the existing instance and its
			// subscription.
			if (reporting != null)
			{
				throw(new Exception("Reporting already configured"));
			}
			reporting = new Fentavan.ReportingImpl.Reporting();
			reporting.ConfigureAndWatch(applicationName, instanceName);
			// This subscription connects the implementation's change notification to COM sinks
			// through OnConfigurationChanged.
			reporting.ConfigurationChangedEvent += new Fentavan.Reporting.ConfigFileChangedEventHandler(OnConfigurationChanged);
		}

		public Fentavan.LaRInterop.IReporter GetReporter(string loggerName)
		{
			// Each call returns a new Reporter that wraps a reporter obtained under the given
			// name.
			return new Reporter(reporting, loggerName);
		}

		public void SetReportingContext(string key, object value)
		{
			reporting.SetReportingContext(key, value);
		}

		public void RemoveReportingContext(string key)
		{
			reporting.RemoveReportingContext(key);
		}

		public void ClearReportingContext()
		{
            reporting.ClearReportingContext();
        }

		#region Events
		event ConfigFileChangedEventHandler m_configFileChangedEvent;
		/// <summary>
		/// The name matches the DispId 1 method of IReportingEvents, the source interface named on
		/// this class.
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
			if (m_configFileChangedEvent != null)
			{ 
				m_configFileChangedEvent();
			}
		}
		#endregion

        public void Shutdown()
        {
            reporting.Shutdown();
        }

	}
}
