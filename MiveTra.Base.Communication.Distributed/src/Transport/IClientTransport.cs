namespace MiveTra.Base.Communication.Distributed.Transport
{
    using System;
    using IInvocation = global::Castle.DynamicProxy.IInvocation;

    /// <summary>
    /// Provides the methods needed to establish an inter process communication as client.
    /// </summary>
    public interface IClientTransport : IDisposable
    {
        /// <summary>
        /// Start connecting to the SIPC-Host.
        /// </summary>
        /// <remarks>
        /// If it is already connected, then this method should ignore the request.
        /// </remarks>
        void StartConnect();

        /// <summary>
        /// Start disconnecting from the SIPC-Host.
        /// </summary>
        /// <remarks>
        /// If it is already disconnected, then this method should ignore the request.
        /// </remarks>
        void StartDisconnect();

        /// <summary>
        /// Everytime the client connects or disconnects this event is fired
        /// </summary>
        event EventHandler<TransportConnectedEventArgs> ConnectedChanged;

        /// <summary>
        /// Return whether the client is connected
        /// </summary>
        Boolean IsConnected { get; }

        /// <summary>
        /// This method tries to connect all proxies represented by the given proxy Ids.
        /// </summary>
        /// <param name="proxyData">The data of the proxy.</param>
        void TryConnectProxies(RegisterProxyData proxyData);

        /// <summary>
        /// This method calls a server method and blocks until the server responds by returning the
        /// result of the call to the client.
        /// </summary>
        /// <param name="invocation">The invocation (method name + parameters) that will be invoked on the server</param>
        void CallServerSync(IInvocation invocation);

        /// <summary>
        /// Event that is fired when the callServer or callServerSync functions are called.
        /// </summary>
        event EventHandler<TransportClientCalledEventArgs> ClientCalled;
    }
    
}
