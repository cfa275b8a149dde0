/*
 * Factory contract for loggers: it sets shared logging context values, configures from a watched
 * file with optional application and instance names, returns named loggers and signals
 * configuration changes.
 */
using System.IO;

namespace Fentavan.LoggingImpl
{
	using Logging = Fentavan.Logging;
	
	public interface ILogging
	{
		void SetLoggingContext(string key, object value);
		
		void RemoveLoggingContext(string key);
		
		void ClearLoggingContext();
		
		void ConfigureAndWatch(FileInfo configFile);
		
		void ConfigureAndWatch(string instanceName,FileInfo configFile);
		
		void ConfigureAndWatch(string applicationName,string instanceName,FileInfo configFile);
		
		Logging.ILogger GetLogger(string loggerName);
		
		event Logging.ConfigFileChangedEventHandler ConfigurationChangedEvent;
		
		void Shutdown();
	}
}
