/*
 * Builds the pieces a WCF service host needs: a net.tcp base address on a free or given port,
 * preconfigured NetTcpBindings, and extra service behaviors. ServiceHostBaseAddress asks the
 * operating system for a free port and then releases it, so another process can take that port
 * before the host opens. LockServiceHostPortSelector covers this by running the caller's address
 * selection and host opening under a named mutex, repeating it on address-in-use, communication
 * and timeout errors. The three binding factories share SetTimeouts, and the two for large
 * messages also share SetHighQuotas.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Net.Sockets;
using System.Net;
using System.ServiceModel.Channels;
using System.Threading;
using MiveTra.Base.Logging;
using System.Diagnostics;

namespace MiveTra.Base.Services {
	/// <summary>
	/// Helper class for service host creation.
	/// </summary>
	public static class ServiceHostHelper {
		/// <summary>
		/// 100 × 1024 × 1024 = 104,857,600 bytes.
		/// </summary>
		const int _Size100Mb = 100 * 1024 * 1024;

		/// <summary>
		/// Selects the socket address.
		/// </summary>
		/// <returns>A Uri base address for usage in a service host.</returns>
		public static Uri ServiceHostBaseAddress(string serviceName = null) {
			// Port 0 makes the operating system choose a free port on bind. Only the number is
			// kept; the socket is closed at the end of the using block.
			IPEndPoint myFreeEP = new IPEndPoint(IPAddress.Any, 0);

			int port;
			using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)) {
				s.Bind(myFreeEP);
				IPEndPoint localEp = (IPEndPoint)s.LocalEndPoint;
				port = localEp.Port;
			}

			return ServiceHostBaseAddressWithSpecificPort(port, serviceName);
		}

		/// <summary>
		/// Maps the specified Uri base address to a specific port.
		/// </summary>
		/// <param name="port">The port to use.</param>
		/// <param name="serviceName">Name of the service.</param>
		/// <returns>A Uri base address for usage in a service host.</returns>
		public static Uri ServiceHostBaseAddressWithSpecificPort(int port, string serviceName = null) {
			return new UriBuilder("net.tcp", Dns.GetHostName(), port, serviceName ?? string.Empty).Uri;
		}

		/// <summary>
		/// Opens my exclusive socket (mutex).
		/// </summary>
		/// <example>
		/// <code>
		///	Uri wcfBaseAddress = null;
		///	string mexUri = null;
		///	_ProcessHost = new ServiceHost(typeof(ProcessManager));
		///	ServiceHostHelper.LockServiceHostPortSelector(() => {
		///		wcfBaseAddress = ServiceHostHelper.ServiceHostBaseAddress(XmlTypeNames.XmlnsServiceProcess).ToString();
		///		mexUri = wcfBaseAddress + "/Process/mex";
		///		_ProcessHost.AddDefaultEndpoints();
		///		_ProcessHost.AddServiceEndpoint(typeof(IProcessStart), _ProcessStartTcpBinding, mexUri);
		///		_ProcessHost.Open();
		///	});
		/// </code>
		/// </example>
		/// <param name="action">The lambda expression to call which may fail because of socket address already used.</param>
		public static void LockServiceHostPortSelector(Action action)
		{
			if (action == null)
				throw new ArgumentNullException("action");
			
			// The mutex is named, so other code using the same name waits here too. This keeps
			// port selection and opening from interleaving.
			using (Mutex mutex = new Mutex(false, "MiveTra.Base.Services.FindWcfPort"))
			{
				// Mutex freigeben wenn:
				// 1. ServiceHost.Open() geklappt hat
				// 2. eine unbekannte Exception geflogen ist
				// 3. vergeblich versucht wurde die Operation mehrfach auszuführen
				bool hasException;
				int num = 0;
				bool mutexOnWork = false;
				// Waits in 1 second slices until the mutex is owned. An abandoned mutex still
				// passes ownership, so it counts as acquired.
				while (!mutexOnWork)
				{
					try
					{
						mutexOnWork = mutex.WaitOne(1000, false);
					}
					catch (AbandonedMutexException ex)
					{
						mutexOnWork = true;
						if (_Logger.IsWarnEnabled)
							_Logger.Warn("Mutex MiveTra.Base.Services.FindWcfPort: AbandonedMutexException", ex);
					}
				}
				try
				{
					// Every attempt re-runs the whole action, including choosing a new port. The
					// try/finally releases the mutex whether the loop ends normally or by
					// rethrowing.
					do
					{
						try
						{
							action();
							hasException = false;

						}
						catch (System.ServiceModel.AddressAlreadyInUseException ex)
						{
							// Adresse ist bereits in Verwendung => neuen Socket suchen
							_Logger.Warn(null, ex);
							hasException = true;

							// One counter is shared by all three kinds of failure, so attempts
							// spent on one kind count toward the limits of the others.
							num++;
							if (num == 3)
								throw;  // Retry 3mal
						}
						catch (CommunicationException ex)
						{
							_Logger.Warn(null, ex);
							hasException = true;

							num++;
							if (num == 15)
								throw;  // Retry 15mal
							// Only communication errors pause, 400 ms between attempts. Up to 15
							// attempts therefore wait a little over 5.6 seconds in total.
							Thread.Sleep(400);
						}
						catch (TimeoutException ex)
						{
							_Logger.Warn(null, ex);
							hasException = true;

							num++;
							if (num == 3)
								throw;  // Retry 3mal
						}
					}
					while (hasException);
				}
				finally
				{
					mutex.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Gets the default binding.
		/// </summary>
		/// <param name="timeouts">The binding timeouts.</param>
		/// <returns>Default binding configuration.</returns>
		public static Binding DefaultBinding(BindingTimeouts timeouts = null)
		{
			// Unsecured TCP with reliable session enabled. The caller's timeouts are applied, with
			// zero values left at binding defaults.
			var result = new NetTcpBinding(SecurityMode.None, true);
			SetTimeouts(result, timeouts);
			return result;
		}

		/// <summary>
		/// Gets the default binding with high quotas.
		/// </summary>
		/// <param name="timeouts">The binding timeouts.</param>
		/// <returns>Default binding with high quotas configuration.</returns>
		public static Binding DefaultBindingHighQuotas(BindingTimeouts timeouts = null)
		{
			var result = new NetTcpBinding (SecurityMode.None, true);
			SetTimeouts(result, timeouts);
			// Reliable session stays on here, as in DefaultBinding. Transaction flow is switched
			// off, and the quotas are raised to 100 MiB.
			result.TransactionFlow = false;
			SetHighQuotas(result);
			return result;
		}

		/// <summary>
		/// Gets the default streaming binding.
		/// </summary>
		/// <param name="timeouts">The binding timeouts.</param>
		/// <returns>Default streaming binding configuration.</returns>
		public static Binding DefaultStreamingBinding(BindingTimeouts timeouts = null)
		{
			// No reliable session. Responses are streamed while requests stay buffered, and the
			// quotas are raised as in the high-quota binding.
			var result = new NetTcpBinding (SecurityMode.None, false);
			SetTimeouts (result, timeouts);
			SetHighQuotas(result);
			result.TransferMode = TransferMode.StreamedResponse;
			return result;		
		}

		private static void SetTimeouts(NetTcpBinding binding, BindingTimeouts timeouts)
		{
			// A null argument is treated as all-zero timeouts, so only ReceiveTimeout and ordering
			// are changed.
			if (timeouts == null)
				timeouts = new BindingTimeouts();

			// TimeSpan.Zero means "keep the binding's default", so zero cannot be set as a real
			// timeout through this path.
			if (timeouts.InactivityTimeout != TimeSpan.Zero && binding.ReliableSession != null)
				binding.ReliableSession.InactivityTimeout = timeouts.InactivityTimeout;

			if (timeouts.OpenTimeout != TimeSpan.Zero)
				binding.OpenTimeout = timeouts.OpenTimeout;

			if (timeouts.SendTimeout != TimeSpan.Zero)
				binding.SendTimeout = timeouts.SendTimeout;

			if (timeouts.CloseTimeout != TimeSpan.Zero)
				binding.CloseTimeout = timeouts.CloseTimeout;

			// ReceiveTimeout is always set to the maximum, whatever was passed, so idle
			// connections are not closed by the receive timeout.
			binding.ReceiveTimeout = TimeSpan.MaxValue;
			// set OrderedDelivery to true because we must ensure order of messages
			if (binding.ReliableSession != null)
				binding.ReliableSession.Ordered = true;
		}

		private static void SetHighQuotas(NetTcpBinding netTcpBinding)
		{
			// The buffer, the message size and the reader quotas all get the same 100 MiB ceiling,
			// so a message allowed by one limit is not rejected by another.
			netTcpBinding.MaxBufferSize = _Size100Mb;
			netTcpBinding.MaxBufferPoolSize = 100 * 1024 * 1024;
			netTcpBinding.MaxReceivedMessageSize = 100 * 1024 * 1024;
			netTcpBinding.ReaderQuotas.MaxDepth = 4096;
			netTcpBinding.ReaderQuotas.MaxStringContentLength = _Size100Mb;
			netTcpBinding.ReaderQuotas.MaxArrayLength = _Size100Mb;
			netTcpBinding.ReaderQuotas.MaxBytesPerRead = _Size100Mb;
			netTcpBinding.ReaderQuotas.MaxNameTableCharCount = _Size100Mb;
		}

		/// <summary>
		/// Adds the debug behavior.
		/// </summary>
		/// <param name="serviceHost">The service host.</param>
		/// <param name="wsdlUri">Must be a http:// Uri.</param>
		/// <exception cref="System.ArgumentNullException">serviceHost</exception>
		/// <exception cref="System.ArgumentException">wsdlUri + " is not a http:// Uri</exception>
		[Conditional("DEBUG")]
		public static void AddDebugBehavior(this ServiceHostBase serviceHost, Uri wsdlUri = null)
		{
			// Marked Conditional("DEBUG"), so calls compiled without the DEBUG symbol are removed
			// entirely, together with this null check.
			if (serviceHost == null)
				throw new ArgumentNullException("serviceHost");

			if (wsdlUri != null)
			{
				// HttpGetUrl serves WSDL over HTTP GET, so only an http scheme is accepted.
				if (!wsdlUri.Scheme.Equals("http", StringComparison.OrdinalIgnoreCase))
					throw new ArgumentException(wsdlUri + " is not a http:// Uri");

				serviceHost.Description.Behaviors.Add(
					new ServiceMetadataBehavior { HttpGetEnabled = true, HttpGetUrl = wsdlUri }
				);
			}

			// Add a service debug behavior that provides exception details
			ServiceDebugBehavior serviceDebugBehavior = serviceHost.Description.Behaviors.Find<ServiceDebugBehavior>();
			// An existing debug behavior is changed in place rather than added again, because the
			// behaviors collection holds only one instance per type.
			if (serviceDebugBehavior == null) {
				serviceHost.Description.Behaviors.Add(
					new ServiceDebugBehavior { IncludeExceptionDetailInFaults = true }
				);
			} else {
				if (!serviceDebugBehavior.IncludeExceptionDetailInFaults)
					serviceDebugBehavior.IncludeExceptionDetailInFaults = true;
			}

			// Logging of incoming messages
			MessageInspectingBehavior messageInspectingBehavior = serviceHost.Description.Behaviors.Find<MessageInspectingBehavior>();
			// The logging behaviors are added only when absent, so repeated calls do not add them
			// twice.
			if (messageInspectingBehavior == null) {
				serviceHost.Description.Behaviors.Add(
					new MessageInspectingBehavior()
				);
			}

			// Logging of outgoing messages
			FaultBehavior faultLoggingBehavior = serviceHost.Description.Behaviors.Find<FaultBehavior>();
			if (faultLoggingBehavior == null) {
				serviceHost.Description.Behaviors.Add(
					new FaultBehavior()
				);
			}
		}

		/// <summary>
		/// Adds the high service throttling behavior.
		/// </summary>
		/// <param name="serviceHost">The service host.</param>
		/// <exception cref="System.ArgumentNullException">serviceHost</exception>
		public static void AddHighServiceThrottlingBehavior(this ServiceHostBase serviceHost)
		{
			if (serviceHost == null)
				throw new ArgumentNullException("serviceHost");

			// Sets 500 as the limit for concurrent calls, instances and sessions. The behavior is
			// added to the host's description and used when the host opens.
			ServiceThrottlingBehavior behavior = new ServiceThrottlingBehavior {
				MaxConcurrentCalls = 500,
				MaxConcurrentInstances = 500,
				MaxConcurrentSessions = 500,
				// MaxConcurrentCalls etc. cannot be too high because it increases quickly memory resource assumption.
				// Test with MaxConcurrentCalls=16 / MaxConcurrentInstances=16 / MaxConcurrentSessions=16 brings:
				// One call of IProcessStatesObserver.StartJob reaches memory resource assumption of 56 MB
			};
			serviceHost.Description.Behaviors.Add(behavior);
		}

		private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ServiceHostHelper));
	}
}
