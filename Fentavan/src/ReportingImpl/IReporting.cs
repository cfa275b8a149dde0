/*
 * Factory contract for reporters that parallels ILogging, but its configuration takes no file
 * argument.
 */
namespace Fentavan.ReportingImpl
{
	using Reporting = Fentavan.Reporting;
	public interface IReporting
	{
		void SetReportingContext(string key, object value);
		
		void RemoveReportingContext(string key);
		
		void ClearReportingContext();
		
		void ConfigureAndWatch();
		
		void ConfigureAndWatch(string instanceName);
		
		void ConfigureAndWatch(string applicationName,string instanceName);
		
		Reporting.IReporter GetReporter(string reporterName);
		
		/// <summary>
		/// This uses the Reporting delegate, which is separate from the Logging delegate of the
		/// same name.
		/// </summary>
		event Reporting.ConfigFileChangedEventHandler ConfigurationChangedEvent;
		
		void Shutdown();	
		
	}
}
