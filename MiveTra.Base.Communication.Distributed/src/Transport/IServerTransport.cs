namespace MiveTra.Base.Communication.Distributed.Transport
{
    using System;
    using IInvocation = global::Castle.DynamicProxy.IInvocation;
    using System.Collections.Generic;

    /// <summary>
    /// Provides the methods needed to establish an inter process communication as server.
    /// </summary>
    public interface IServerTransport : IDisposable
    {
        /// <summary>
        /// Start accepting connections on the listener
        /// </summary>
        void Start();

        /// <summary>
        /// Stop accepting connections on the listener and terminate all existing connections.
        /// </summary>
        void Terminate();

        /// <summary>
        /// Find out whether a client is still connected or disconnected. The client is identified by
        /// some object the server is able to generate out of a server-client connection.
        /// </summary>
        /// <param name="serverClientInfo">Some object the server can generate out of the connection
        /// through which the client currently interacts with the server.</param>
        Boolean IsConnected(Object serverClientInfo);

        /// <summary>
        /// Disconnect a client from server control. The client is identified by
        /// some object the server is able to generate out of a server-client connection.
        /// </summary>
        /// <param name="serverClientInfo">Some object the server can generate out of the connection
        /// through which the client currently interacts with the server.</param>
        void DisconnectClient(Object serverClientInfo);

        /// <summary>
        /// Call a public method on the client
        /// </summary>
        /// <param name="serverClientInfo">Some object the server can generate out of the connection
        /// through which the client currently interacts with the server.</param>        /// <param name="invocation">The invocation (method name + parameters) that will be invoked on the client</param>
        void CallClient(Object serverClientInfo, IInvocation invocation, Guid clientInstanceId);

        /// <summary>
        /// This event is fired when the client calls the server for a public method
        /// </summary>
        event EventHandler<TransportServerCalledEventArgs> ServerCalled;

        /// <summary>
        /// This method gets called when the client wants to find out which objects the
        /// server connects to a specific proxy.
        /// </summary>
        event EventHandler<TransportConnectProxiesEventArgs> ConnectProxies;

        /// <summary>
        /// This events is fired when the connectivity state of the client changes
        /// </summary>
        event EventHandler<TransportClientConnectionChangedEventArgs> ClientConnectionChanged;

        /// <summary>
        /// Sends the invocation to every listed client without waiting for replies, as the name
        /// states. Each serverClientInformation entry is an object the server generated from a
        /// client connection, the same kind IsConnected and DisconnectClient take; proxyIds name
        /// the client-side proxies the invocation is meant for. Calls to one client are to be
        /// delivered in the order they were issued, so callers relying on that order must not split
        /// related invocations across other paths.
        /// </summary>
        void CallClientOrderedAsync(IEnumerable<Object> serverClientInformation, IEnumerable<Guid> proxyIds, IInvocation invocation);
    }
}
