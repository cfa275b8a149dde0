/*
 * Client side of the WCF transport: a BinaryTransportClient that reaches a server through a
 * ClientProxy found by metadata search, and answers server callbacks. StartConnect builds the
 * proxy once from the constructor settings. The proxy's Connected and ClosingConnection events
 * become RaiseConnectedChanged(true) and RaiseConnectedChanged(false). Outgoing requests go
 * through CallServerSync to the proxy, and incoming callbacks arrive on CallClient and are handed
 * to CallbackFromServer. The Dispose(bool) override releases and clears _ServerProxy, after which
 * InitWcf builds a new one.
 */
using System;
using System.ServiceModel;
using MiveTra.Base.Communication.Distributed.Transport.Wcf.Contracts;
using MiveTra.Base.Logging;
using MiveTra.Base.Services;

namespace MiveTra.Base.Communication.Distributed.Transport.Wcf
{
    /// <summary>
    /// Callbacks run without the caller's synchronization context and may run concurrently, so
    /// CallbackFromServer has to tolerate parallel calls; the size of the object graph is not
    /// limited.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple, MaxItemsInObjectGraph = int.MaxValue)]
    internal sealed class WcfTransportClient : BinaryTransportClient, ISimpleInterProcessCommunicationWcfCallback
    {
        private readonly string _HostName;
        private readonly string _AppName;
        private readonly string _InstanceName;
        private readonly ReconnectTimer _ReconnectTimer;
        private readonly BindingTimeouts _BindingTimeouts;
        private readonly Func<string, string, string, MetadataSearchOptions> _MetadataSearchOptionsFunc;
        /// <summary>
        /// Null until StartConnect and again after Dispose; while it is null, IsConnected returns
        /// false.
        /// </summary>
        private IClientProxy<ISimpleInterProcessCommunicationWcf> _ServerProxy;

        public WcfTransportClient(string hostName, string appName, string instanceName, BindingTimeouts bindingTimeouts, ReconnectTimer reconnectTimer, Func<string, string, string, MetadataSearchOptions> metadataSearchOptionsFunc)
        {
            _HostName = hostName;
            _AppName = appName;
            _InstanceName = instanceName;
            _BindingTimeouts = bindingTimeouts;
            _ReconnectTimer = reconnectTimer;
            _MetadataSearchOptionsFunc = metadataSearchOptionsFunc;
        }

        byte[] ISimpleInterProcessCommunicationWcfCallback.CallClient(byte[] data)
        {
            byte[] result = CallbackFromServer(data);
            return result;
        }

        private void InitWcf(string hostName, string appName, string instanceName, BindingTimeouts bindingTimeouts, ReconnectTimer reconnectTimer)
        {
            // Repeated StartConnect calls do nothing until Dispose has cleared the proxy.
            if (_ServerProxy != null)
                return; // already initialized

            // This instance, which implements ISimpleInterProcessCommunicationWcfCallback, is
            // handed to the proxy together with the logger.
            _ServerProxy = new ClientProxy<ISimpleInterProcessCommunicationWcf>(Logger, this);

            if (bindingTimeouts == null)
                bindingTimeouts = BindingTimeouts.ShortTimeouts;

            // The handlers are attached before Init, so events raised during Init already reach
            // them.
            _ServerProxy.Connected += ClientProxyConnected;
            _ServerProxy.ClosingConnection += ClientProxyClosingConnection;

            MetadataSearchOptions metadataSearchOption = null;
            if (_MetadataSearchOptionsFunc != null)
            {
                // A throwing options callback is logged and handled like a null result.
                try
                {
                    metadataSearchOption = _MetadataSearchOptionsFunc(hostName, appName, instanceName);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }

            // Default search: a null or empty hostName restricts the search to the local machine.
            // For example, null gives OnlyLocal true, while any non-empty name gives false.
            if (metadataSearchOption == null)
            {
                metadataSearchOption = new MetadataSearchOptions()
                {
                    HostName = hostName,
                    OnlyLocal = string.IsNullOrEmpty(hostName),
                    Application = appName,
                    InstanceId = instanceName,
                };
            }

            // The search runs with SearchOnly and the shared high-quota binding; reconnectTimer is
            // passed through unchanged.
            _ServerProxy.Init(SearchStrategy.SearchOnly, ServiceHostHelper.DefaultBindingHighQuotas(bindingTimeouts), metadataSearchOption, reconnectTimer);
        }

        private void ClientProxyConnected(object sender, ClientProxyEventArgs<ISimpleInterProcessCommunicationWcf> e)
        {
            Logger.Debug("ClientProxyConnected");
            RaiseConnectedChanged(true);
        }

        private void ClientProxyClosingConnection(object sender, ClientProxyEventArgs<ISimpleInterProcessCommunicationWcf> e)
        {
            Logger.Debug("ClientProxyClosingConnection");
            RaiseConnectedChanged(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (_ServerProxy != null))
                _ServerProxy.Dispose();
            _ServerProxy = null;
        }

        protected override void StartConnect()
        {
            InitWcf(_HostName, _AppName, _InstanceName, _BindingTimeouts, _ReconnectTimer);
        }

        protected override void StartDisconnect()
        {
            Dispose();
        }

        public override bool IsConnected
        {
            get
            {
                if (_ServerProxy == null)
                    return false;
                // Asks the proxy on every read rather than relying on the last Connected or
                // ClosingConnection event.
                return _ServerProxy.IsOnline(true);
            }
        }

        protected override byte[] CallServerSync(byte[] data)
        {
            // Requires StartConnect to have created _ServerProxy beforehand.
            return _ServerProxy.CallDirect((p) => p.CallServer(data));
        }
    }
}
