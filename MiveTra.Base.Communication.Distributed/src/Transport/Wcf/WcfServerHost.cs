/*
 * Builds, opens and later closes the WCF service host that serves a WcfTransportServer. Start does
 * all of its setup inside the callback passed to ServiceHostHelper.LockServiceHostPortSelector. In
 * that callback it chooses the base addresses and creates a host tagged with the server. It then
 * adds the SIPC and RemoteDebug endpoints on one shared binding, adds discovery, throttling and
 * statistics behaviors, and opens the host. The only state is _ServiceHost, which Start sets and
 * Dispose closes and clears.
 */
using System;
using MiveTra.Base.Communication.Distributed.Transport.Wcf.Contracts;
using MiveTra.Base.Logging;
using MiveTra.Base.Services;
using MiveTra.Base.Services.Contracts;

namespace MiveTra.Base.Communication.Distributed.Transport.Wcf
{
    internal class WcfServerHost : IDisposable
    {
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(WcfServerHost));
        /// <summary>
        /// Set by Start. Dispose closes it and sets it back to null.
        /// </summary>
        private ServiceHostWithTag<WcfTransportServer> _ServiceHost;

        internal void Start(WcfTransportServer tag, string appName, string instanceName,
            BindingTimeouts bindingTimeouts, Func<string, Uri[]> serviceHostBaseAddresses)
        {
            _Logger.Debug("Start of Host");

            ServiceHostHelper.LockServiceHostPortSelector(() =>
            {
                Uri[] baseAddresses = null;
                if (serviceHostBaseAddresses != null)
                {
                    try
                    {
                        // A throwing address callback is logged and treated like no callback, so
                        // the host still starts on the default address.
                        baseAddresses = serviceHostBaseAddresses(appName);
                    }
                    catch (Exception ex)
                    {
                        _Logger.Error(ex);
                    }
                }

                // A null or empty result falls back to the single default base address for
                // appName; for example, a callback returning an empty array yields exactly one
                // address.
                if ((baseAddresses == null) || (baseAddresses.Length == 0))
                {
                    baseAddresses = new Uri[] 
                    {
                        ServiceHostHelper.ServiceHostBaseAddress(appName),
                    };
                }

                _ServiceHost = new ServiceHostWithTag<WcfTransportServer>(tag, typeof(WcfServerService), baseAddresses);
                // Without explicit timeouts the host uses HostTimeouts, whereas the client falls
                // back to ShortTimeouts.
                if (bindingTimeouts == null)
                    bindingTimeouts = BindingTimeouts.HostTimeouts;
                System.ServiceModel.Channels.Binding defaultBinding = ServiceHostHelper.DefaultBindingHighQuotas(bindingTimeouts);

                // Both contracts share one binding instance, and each endpoint address is relative
                // to every base address, so with two base addresses each contract is reachable
                // under both.
                _ServiceHost.AddServiceEndpoint(typeof(ISimpleInterProcessCommunicationWcf), defaultBinding, "SIPC");
                _ServiceHost.AddServiceEndpoint(typeof(IRemoteDebug), defaultBinding, "RemoteDebug");

                // Runs after both endpoints have been added, together with appName and
                // instanceName.
                DiscoveryHelper.AddDiscoveryToAllEndpoints(_ServiceHost, appName, instanceName);

                ServiceHostHelper.AddHighServiceThrottlingBehavior(_ServiceHost);

                _ServiceHost.Description.Behaviors.Add(new StatisticBehavior());
                // WCF only applies changes to the description, such as the behaviors added above,
                // if they are made before Open.
                _ServiceHost.Open();
                _Logger.Debug("Open of ServiceHost");

                if (_Logger.IsInfoEnabled)
                {
                    string s = string.Join(" / ", _ServiceHost.BaseAddresses);
                    _Logger.InfoFormat("Endpoints: {0}", s);
                }
            });
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && _ServiceHost != null && _ServiceHost.State != System.ServiceModel.CommunicationState.Closed)
            {
                // Close waits at most five seconds; the condition above skips a host that is
                // already closed.
                _ServiceHost.Close(TimeSpan.FromSeconds(5));
                _ServiceHost = null;
            }
        }
    }
}
