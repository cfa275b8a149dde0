/*
 * Hosts the list service over WCF, with one binding shared by the "List" (IListWcf) and
 * "RemoteDebug" (IRemoteDebug) endpoints under an application-specific base address. Start builds
 * and opens the host inside a delegate handed to ServiceHostHelper.LockServiceHostPortSelector,
 * passing the ListServerManager to the host's constructor. Dispose closes the host.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using MiveTra.Base.ListBase.Contracts;
using MiveTra.Base.Logging;
using MiveTra.Base.Services;
using MiveTra.Base.Services.Contracts;

namespace MiveTra.Base.ListBase.Server
{
    internal class Host : IDisposable
    {
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof (Host));

        private ServiceHostWithTag<ListServerManager> _ServiceHost;

        public Host()
        {
        }

        internal void Start(ListServerManager tag, string appName, string instanceName,
            BindingTimeouts bindingTimeouts)
        {
            _Logger.Debug("Start of Host");

            ServiceHostHelper.LockServiceHostPortSelector(delegate
            {
                _ServiceHost = new ServiceHostWithTag<ListServerManager>(tag, typeof (Service),
                    ServiceHostHelper.ServiceHostBaseAddress(appName));
                // A null argument falls back to BindingTimeouts.HostTimeouts, so callers may omit
                // timeouts.
                if (bindingTimeouts == null) bindingTimeouts = BindingTimeouts.HostTimeouts;
                Binding binding = ServiceHostHelper.DefaultBindingHighQuotas(bindingTimeouts);
                // Both endpoints reuse the same binding instance, so they share its timeouts and
                // quotas.
                _ServiceHost.AddServiceEndpoint(typeof (IListWcf), binding, "List");
                _ServiceHost.AddServiceEndpoint(typeof (IRemoteDebug), binding, "RemoteDebug");

                DiscoveryHelper.AddDiscoveryToAllEndpoints(_ServiceHost, appName, instanceName);
                ServiceHostHelper.AddHighServiceThrottlingBehavior(_ServiceHost);
                _ServiceHost.Description.Behaviors.Add(new StatisticBehavior());
                // All behaviors must be added before Open, because WCF does not allow description
                // changes once the host is open.
                _ServiceHost.Open();
                _Logger.Debug("Open of ServiceHost");
            }
                );
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // This skips a host that was never started or is already closed. Clearing the field
            // makes later Dispose calls do nothing.
            if (disposing && _ServiceHost != null && _ServiceHost.State != CommunicationState.Closed)
            {
                // Closing is limited to one second rather than the default WCF timeout.
                _ServiceHost.Close(TimeSpan.FromSeconds(1));
                _ServiceHost = null;
            }
        }
    }
}
