/*
 * Hosts a WCF service that exposes the Journal and Diagnose contracts on one shared binding, with
 * a MessageManager instance attached to the host. Start builds, configures and opens the host
 * while the port-selector lock is held. Close logs and then disposes, which closes the host.
 */
using System;
using System.ServiceModel;
using MiveTra.Base.Logging;
using MiveTra.Base.Services;

namespace MiveTra.Connectors.Framework.Diagnose.Services
{
	internal class Host : IDisposable
	{
		#region Private

		private static readonly ILogger _Logger = LogManager.GetLogger(typeof(Host));

		private ServiceHostWithTag<MessageManager> _ServiceHost;

		/// <summary>
		/// Builds the host's base address from the application name (a free port on this machine's name).
		/// Runs without discovery (tests) set it to a loopback address.
		/// </summary>
		internal static Func<string, Uri> BaseAddressFunc = appName => ServiceHostHelper.ServiceHostBaseAddress(appName);

		#endregion

		internal void Start(MessageManager messageManager, string appName, string instanceId)
		{
			// All of the setup, including Open, runs inside the port-selector lock, so the address
			// chosen by BaseAddressFunc is already in use before the lock is released.
			ServiceHostHelper.LockServiceHostPortSelector(() => StartInternal(messageManager, appName, instanceId));
		}

		private void StartInternal(MessageManager messageManager, string appName, string instanceId)
		{
			_ServiceHost = new ServiceHostWithTag<MessageManager>(messageManager, typeof(Service), BaseAddressFunc(appName));
			var binding = ServiceHostHelper.DefaultBindingHighQuotas(BindingTimeouts.HostTimeouts);
			_ServiceHost.AddServiceEndpoint(typeof(Contracts.IJournal), binding, "Journal");
			_ServiceHost.AddServiceEndpoint(typeof(Contracts.IDiagnose), binding, "Diagnose");
			// Discovery and throttling must be added here, because a WCF host's description cannot
			// be changed once Open has run.
			DiscoveryHelper.AddDiscoveryToAllEndpoints(_ServiceHost, appName, instanceId);
			ServiceHostHelper.AddHighServiceThrottlingBehavior(_ServiceHost);
			_ServiceHost.Open();
			_Logger.Debug("Open");
		}

		/// <summary>
		/// The address the host listens on (discovery announces it elsewhere).
		/// </summary>
		internal Uri BaseAddress
		{
			// Only valid after Start, since _ServiceHost is null before then.
			get { return _ServiceHost.BaseAddresses[0]; }
		}

		internal void Close()
		{
			_Logger.Debug("Close");
			Dispose();
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region protected

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && _ServiceHost != null)
			{
				if (_ServiceHost.State != CommunicationState.Closed)
				{
					// Waits at most one second for the close to complete.
					_ServiceHost.Close(TimeSpan.FromSeconds(1));
					_ServiceHost = null;
				}
			}
		}

		#endregion
	}
}
