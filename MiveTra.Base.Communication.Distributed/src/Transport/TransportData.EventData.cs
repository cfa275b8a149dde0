/*
 * Defines the event arguments and registration data passed between transports and the proxy layer:
 * connection state, client callback invocations, server-side calls and proxy registration.
 * RegisterProxyData is built from ClientProxyClass instances, with one RegisterProxyDataEntry per
 * proxy. Both classes are Serializable, but the transport-detected client info and the Type fields
 * are NonSerialized. Only plain values and the string interface fields survive serialization, and
 * the constructor leaves those string fields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IInvocation = global::Castle.DynamicProxy.IInvocation;
using System.Collections;
using MiveTra.Base.Communication.Distributed.Proxy;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Communication.Distributed.Transport
{
    public class TransportConnectedEventArgs : EventArgs
    {
        public bool IsConnected
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Event object that gets filled on invocation events.
    /// </summary>
    public class TransportClientCalledEventArgs : EventArgs
    {

        public TransportClientCalledEventArgs()
        {
            // Return values are used by default, so a handler must clear this flag to make them
            // ignored.
            UseReturnValues = true;
        }

        public IInvocation Invocation
        {
            get;
            set;
        }

        public Guid CallbackInstanceId
        {
            get;
            set;
        }

        public IEnumerable<Guid> ProxyIds
        {
            get;
            set;
        }

        public bool UseReturnValues
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Event object for server side instance called events.
    /// </summary>
    public class TransportServerCalledEventArgs : EventArgs
    {
        public Guid ClientInstanceId
        {
            get;
            set;
        }

        public string InstanceName
        {
            get;
            set;
        }

        public string InterfaceName
        {
            get;
            set;
        }

        public Exception ServerException
        {
            get;
            set;
        }

        public IInvocation Invocation
        {
            get;
            set;
        }

        /// <summary>
        /// The server transport.
        /// </summary>
        public IServerTransport ServerTransport
        {
            get;
            set;
        }

        /// <summary>
        /// Gives client specific information detected on the server part.
        /// </summary>
        public IDictionary<string, object> ClientInformation
        {
            get;
            // Only this assembly fills the dictionary; event consumers can only read it.
            internal set;
        }
    }

    /// <summary>
    /// Event object for connect and disconnect events of the proxy instance from the server point of view.
    /// </summary>
    public class TransportConnectProxiesEventArgs : EventArgs
    {
        public RegisterProxyData ProxyData
        {
            get;
            set;
        }

        /// <summary>
        /// The Server transport.
        /// </summary>
        public IServerTransport ServerTransport
        {
            get;
            set;
        }
    }

    public class TransportClientConnectionChangedEventArgs : EventArgs
    {
        public bool Connected
        {
            get;
            set;
        }

        public IServerTransport ServerTransport
        {
            get;
            set;
        }

        /// <summary>
        /// The server client info.
        /// </summary>
        public object ServerClientInfo
        {
            get;
            set;
        }
    }


    /// <summary>
    /// Proxy registration data sent to the server.
    /// </summary>
    [Serializable]
    public class RegisterProxyData
    {
        /// <summary>
        /// Excluded from serialization, so the transport's client object is null after the data is
        /// deserialized.
        /// </summary>
        [NonSerialized]
        private object _ServerClientInfo;

        /// <summary>
        /// The proxies argument must not be null, and neither may its elements, because each
        /// entry's constructor throws on null. ToArray builds the entries at once, so later changes
        /// to the source do not affect them; two proxies give two entries.
        /// </summary>
        public RegisterProxyData(IClientInfo clientInfo, bool register, IEnumerable<ClientProxyClass> proxies)
        {
            ClientInfo = clientInfo;
            Register = register;
            ProxyInformation = proxies.Select(p => new RegisterProxyDataEntry(p)).ToArray();
        }

        public IClientInfo ClientInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// Determines if proxies should be registered or unregistered.
        /// </summary>
        public bool Register
        {
            get;
            private set;
        }

        /// <summary>
        /// The server client info detected by the transport.
        /// </summary>
        public object ServerClientInfo
        {
            get { return _ServerClientInfo; }
            // Backed by an explicit field so the NonSerialized attribute above can apply to it.
            internal set { _ServerClientInfo = value; }
        }

        /// <summary>
        /// Proxy data to register.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "Fuer mich sieht das ok aus.")]
        public RegisterProxyDataEntry[] ProxyInformation
        {
            get;
            private set;
        }

    }

    /// <summary>
    /// Serialized with its owning RegisterProxyData; only the fields without NonSerialized travel.
    /// </summary>
    [Serializable]
    public class RegisterProxyDataEntry
    {

        //prepared for transport
        [NonSerialized]
        internal Type ServerInterface;

        /// <summary>
        /// The string form of ServerInterface; unlike the Type field, it is kept when serialized.
        /// </summary>
        internal string ServerInterfaceTransport;

        [NonSerialized]
        internal Type CallbackInterface;

        /// <summary>
        /// The string form of CallbackInterface, kept through serialization while the Type field is
        /// dropped.
        /// </summary>
        internal string CallbackInterfaceTransport;


        /// <summary>
        /// Copies the instance id, name and both interface types from the proxy. CallbackInstanceId
        /// stays Guid.Empty, and ServerException and the string fields stay null.
        /// </summary>
        public RegisterProxyDataEntry(ClientProxyClass proxy)
        {
            if (proxy == null)
            {
                throw new ArgumentNullException("proxy");
            }

            ClientInstanceId = proxy.InstanceId;
            InstanceName = proxy.InstanceName;
            ServerInterface = proxy.RegisteredInterfaceType;
            CallbackInterface = proxy.CallbackInterfaceType;
           
        }



        public Guid ClientInstanceId
        {
            get;
            set;
        }

        public string InstanceName
        {
            get;
            set;
        }

        /// <summary>
        /// Settable after construction; the constructor never assigns it.
        /// </summary>
        public Exception ServerException
        {
            get;
            set;
        }

        /// <summary>
        /// Settable after construction; it stays Guid.Empty until assigned.
        /// </summary>
        public Guid CallbackInstanceId
        {
            get;
            set;
        }

    }
}
