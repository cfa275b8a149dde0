/*
 * Declares the COM contracts of this interop layer. ILogging is the entry point that Logging
 * implements, and the two IDispatch event interfaces are the source interfaces through which
 * Logging and Reporting raise ConfigurationChanged to COM clients.
 */
using System.Runtime.InteropServices;

namespace Fentavan.LaRInterop
{
    [Guid("5C048838-BC7A-410a-A24C-3517BCC9ED4A"),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IReportingEvents
    {
        [DispId(1)]
        void ConfigurationChanged();
    }

	[Guid("59CB4CEE-0AEB-4845-A113-5CB0561B61C7"),
	InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ILoggingEvents
	{
		[DispId(1)]
		void ConfigurationChanged();
	}

	[Guid("C6FBE08C-BA4B-4c94-944D-BB929D8A1016")]
	public interface ILogging
	{
		/// <summary>
		/// Must be called once before any other member; Logging throws on a second call.
		/// </summary>
		[DispId(1)]
		void ConfigureAndWatch(string applicationName, string instanceName, string xmlConfigurationFile);

        [DispId(2)]
        ILogger GetLogger(string loggerName);

        [DispId(3)]
        void SetLoggingContext(string key, object value);

        [DispId(4)]
        void RemoveLoggingContext(string key);

        [DispId(5)]
        void ClearLoggingContext();

        [DispId(6)]
        void Shutdown();
	}
}
