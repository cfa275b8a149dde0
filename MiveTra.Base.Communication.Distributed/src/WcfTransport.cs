/*
 * Public factory for the WCF transport: it stores connection settings and creates a
 * WcfTransportClient or WcfTransportServer from them. The properties are read at the moment of
 * creation, so reassigning one affects only transports created afterwards.
 */
using System;
using MiveTra.Base.Communication.Distributed.Transport;
using MiveTra.Base.Communication.Distributed.Transport.Wcf;
using MiveTra.Base.Services;
using IClientTransport = MiveTra.Base.Communication.Distributed.Transport.IClientTransport;

namespace MiveTra.Base.Communication.Distributed
{
    public sealed class WcfTransport : ITransport
    {
        /// <summary>
        /// With null bindingTimeouts the client uses ShortTimeouts and the host uses HostTimeouts.
        /// A null or empty hostName makes the client search only on the local machine.
        /// </summary>
        public WcfTransport(string appName, string instanceName, BindingTimeouts bindingTimeouts = null, string hostName = null, ReconnectTimer reconnectTimer = ReconnectTimer.None)
        {
            AppName = appName;
            InstanceName = instanceName;
            BindingTimeouts = bindingTimeouts;
            HostName = hostName;
            ReconnectTimer = reconnectTimer;
        }

        public string AppName { get; set; }
        public string InstanceName { get; set; }
        public BindingTimeouts BindingTimeouts { get; set; }
        public string HostName { get; set; }
        public ReconnectTimer ReconnectTimer { get; set; }
        /// <summary>
        /// Used only for servers: it maps the app name to base addresses, and a null or empty
        /// result falls back to the default address.
        /// </summary>
        public Func<string, Uri[]> ServiceHostBaseAddressesFunc { set; get; }
        /// <summary>
        /// Used only for clients: called with host, app and instance names, and a null result
        /// selects the default search.
        /// </summary>
        public Func<string, string, string, MetadataSearchOptions> MetadataSearchOptionsFunc { get; set; }

        public IClientTransport CreateClient()
        {
            return new WcfTransportClient(HostName, AppName, InstanceName, BindingTimeouts, ReconnectTimer, MetadataSearchOptionsFunc);
        }

        /// <summary>
        /// Because it is an explicit implementation, CreateServer can be called only through an
        /// ITransport reference.
        /// </summary>
        IServerTransport ITransport.CreateServer()
        {
            return new WcfTransportServer(AppName, InstanceName, BindingTimeouts, ServiceHostBaseAddressesFunc);
        }
    }
}
