namespace MiveTra.Base.Communication.Distributed.Transport
{
    using System;
    using System.Globalization;
    using System.Linq;

    using IInvocation = global::Castle.DynamicProxy.IInvocation;
    using MyEventInvocation = MiveTra.Base.Communication.Distributed.SipcServer.EventCallbackInfo.MyEventInvocation;
    using MiveTra.Base.Logging;

    /// <summary>
    /// Serves as an abstract basis class for each server transport implementation.
    /// </summary>
    /// <seealso cref="IServerTransport"/>
    public abstract class BinaryTransportServer : IServerTransport, IDisposable
    {
        private readonly ILogger _Logger;

        protected ILogger Logger
        {
            get
            {
                return this._Logger;
            }
        }

        protected BinaryTransportServer()
        {
            // GetType returns the derived type, so log entries name the concrete transport.
            this._Logger = LogManager.GetLogger(this.GetType());
        }

        /// <summary>
        /// Interface members forward to protected abstract ones, so derived transports implement
        /// them without making them public.
        /// </summary>
        void IServerTransport.Start()
        {
            this.Start();
        }

        void IServerTransport.Terminate()
        {
            this.Terminate();
        }

        bool IServerTransport.IsConnected(object serverClientInformation)
        {
            return this.IsConnected(serverClientInformation);
        }

        void IServerTransport.DisconnectClient(object serverClientInformation)
        {
            this.DisconnectClient(serverClientInformation);
        }

        void IServerTransport.CallClient(object serverClientInformation, IInvocation invocation, Guid clientInstanceId)
        {
            if (invocation == null)
            {
                throw new ArgumentNullException("invocation");
            }

            var data = new TextBinaryInvocation(invocation, null, null);
            // Set after construction so the client can route the call to the proxy instance with
            // this id.
            data.ClientInstanceId = clientInstanceId;

            if (this.Logger.IsDebugEnabled)
            {
                this.Logger.DebugFormat("CallClient: {0} - {1} - {2} - {3}", data.ClientInstanceId, data.Method, data.InterfaceName, data.InstanceName);
            }

            var bytes = data.ToByteArray();
            // Recorded before sending, so the call is logged even if the send throws.
            this.RegisterCallForDebug(serverClientInformation, string.Format(CultureInfo.InvariantCulture, "{0} ({1})", data.Method, data.InterfaceName), bytes.Length, null);

            var returnBytes = this.CallClient(serverClientInformation, bytes);

            // A null reply leaves the caller's invocation unchanged; no return values are filled
            // in.
            if (returnBytes != null)
            {
                var returnData = TextBinaryInvocation.FromByteArray(returnBytes).Invocation;
                returnData.FillReturnValuesInInvocation(invocation);
            }
        }

        void IServerTransport.CallClientOrderedAsync(System.Collections.Generic.IEnumerable<object> serverClientInformation, System.Collections.Generic.IEnumerable<Guid> proxyIds, IInvocation invocation)
        {
            var data = new TextBinaryInvocation(invocation, null, proxyIds);

            if (this.Logger.IsDebugEnabled)
            {
                this.Logger.DebugFormat("CallClientOrderedAsync: {0} - {1} - {2} - {3}", data.ClientInstanceId, data.Method, data.InterfaceName, data.InstanceName);
            }

            var bytes = data.ToByteArray();
            // One encoded message goes to all listed clients, and no reply is read.
            this.CallClientOrderedAsync(serverClientInformation, bytes);

            // Event callbacks are labelled by the method's Name; other calls use the string form
            // of Method.
            var eventCallbackInfo = invocation as MyEventInvocation;

            if (eventCallbackInfo == null)
            {
                this.RegisterCallForDebug(serverClientInformation, string.Format(CultureInfo.InvariantCulture, "{0} ({1})", data.Method, data.InterfaceName), bytes.Length, null);
            }
            else
            {
                this.RegisterCallForDebug(serverClientInformation, string.Format(CultureInfo.InvariantCulture, "{0} ({1})", data.Method.Name, data.InterfaceName), bytes.Length, null);
            }
        }
        #region events

        /// <seealso cref="IServerTransport.ServerCalled"/>
        public event EventHandler<TransportServerCalledEventArgs> ServerCalled;

        /// <seealso cref="IServerTransport.ConnectProxies"/>
        public event EventHandler<TransportConnectProxiesEventArgs> ConnectProxies;

        /// <seealso cref="IServerTransport.ClientConnectionChanged"/>
        public event EventHandler<TransportClientConnectionChangedEventArgs> ClientConnectionChanged;

        /// <summary>
        /// Invokes the <see cref="ClientConnectionChanged"/> event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected void OnClientConnectionChanged(TransportClientConnectionChangedEventArgs e)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot cause a NullReferenceException.
            var handler = this.ClientConnectionChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion events

        /// <summary>
        /// This method is called if the client calls the server.
        /// </summary>
        /// <param name="data">Data that have been sent by the client.</param>
        /// <param name="serverClientInformation">Server client information of the client that has sent the data
        ///     (is needed to identify the send thread, see <see cref="CallClient"/>).</param>
        protected byte[] CallFromClient(byte[] data, object serverClientInformation)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // One wire format carries both proxy registrations and method calls.
            var dataReceived = TextBinaryInvocation.FromByteArray(data);

            var registration = dataReceived.Registration;

            if (registration != null)
            {
                if (this.Logger.IsDebugEnabled)
                {
                    this.Logger.DebugFormat(
                        "CallFromClient (RegisterProxyData): Register: {0}, ProxyData: {1}",
                        registration.Register,
                        string.Join(" / ", registration.ProxyInformation.Select(p => string.Format(CultureInfo.InvariantCulture, "{0} - {1} - {2}", p.ClientInstanceId, p.InstanceName, p.ServerInterface))));
                }

                // The connection is stored on the registration before handlers run, so a
                // ConnectProxies handler can tie the proxies to the client that sent them.
                registration.ServerClientInfo = serverClientInformation;
                this.RegisterClientForDebug(serverClientInformation, registration.ClientInfo);

                var connectProxies = this.ConnectProxies;

                // With no handler, every proxy entry gets the same exception and the registration
                // is still sent back, so the client learns of the failure from the reply instead
                // of the transport throwing.
                if (connectProxies == null)
                {
                    var ex = new InvalidOperationException("Server has not registered an event handler for a proxy connection!");
                    foreach (var proxyInfo in registration.ProxyInformation)
                    {
                        proxyInfo.ServerException = ex;
                    }

                    return TextBinaryInvocation.ToByteArray(registration);
                }

                var transportData = new TransportConnectProxiesEventArgs();
                transportData.ProxyData = registration;
                transportData.ServerTransport = this;

                connectProxies(this, transportData);

                // The reply is built from the same registration object the handler received, so
                // whatever the handler set on it goes back to the client.
                return TextBinaryInvocation.ToByteArray(registration);
            }

            // Any message without a registration is handled as a method call.
            var invocation = dataReceived.Invocation;

            if (this.Logger.IsDebugEnabled)
            {
                this.Logger.DebugFormat("CallFromClient: {0} - {1} - {2} - {3}", invocation.ClientInstanceId, invocation.Method, invocation.InterfaceName, invocation.InstanceName);
            }

            var transportArgs = new TransportServerCalledEventArgs();
            transportArgs.ServerTransport = this;
            transportArgs.Invocation = invocation.ToInvocation();
            transportArgs.ClientInstanceId = invocation.ClientInstanceId;
            transportArgs.InstanceName = invocation.InstanceName;
            transportArgs.InterfaceName = invocation.InterfaceName;
            transportArgs.ClientInformation = invocation.ClientInformation;

            // The logged size is that of the received request, not of the reply.
            this.RegisterCallForDebug(serverClientInformation, string.Format(CultureInfo.InvariantCulture, "{0} ({1})", invocation.Method, invocation.InterfaceName), data.Length, null);

            var serverCalled = this.ServerCalled;

            // With no ServerCalled handler, the error travels back inside the reply rather than
            // being thrown on the transport thread.
            if (serverCalled == null)
            {
                invocation.ServerException = new InvalidOperationException("Server has not registered an event handler while the server was called!");

                return invocation.ToByteArray();
            }

            serverCalled(this, transportArgs);

            // Only the exception and the return value are copied back; every other field of the
            // reply is the received invocation as decoded.
            invocation.ServerException = transportArgs.ServerException;
            invocation.ReturnValue = transportArgs.Invocation.ReturnValue;

            return invocation.ToByteArray();
        }

        #region abstract methods

        /// <summary>
        /// Checks if a server client is connected.
        /// </summary>
        /// <param name="serverClientInformation">Server client information of the connection to be tested.</param>
        protected abstract bool IsConnected(object serverClientInformation);

        /// <summary>
        /// Disconnects a client.
        /// </summary>
        /// <param name="serverClientInformation">Server client information of the client to be disconnected.</param>
        protected abstract void DisconnectClient(object serverClientInformation);

        /// <summary>
        /// This method is called if the server wants to call the client.
        /// </summary>
        /// <param name="data">Data that should be send to the client.</param>
        /// <param name="serverClientInformation">Server client information of the client that should be called (this identifies the
        ///     send thread and must be used, because the client will be called from the corresponding send thread.</param>
        protected abstract byte[] CallClient(object serverClientInformation, byte[] data);

        /// <summary>
        /// Starts the server communication (will be called from the base transport class).
        /// </summary>
        protected abstract void Start();

        /// <summary>
        /// Terminates the server communication (will be called from the base transport class).
        /// </summary>
        protected abstract void Terminate();

        /// <summary>
        /// Sends the same data to every listed client in order without waiting for a reply.
        /// </summary>
        protected abstract void CallClientOrderedAsync(System.Collections.Generic.IEnumerable<object> serverClientInformation, byte[] data);

        #endregion abstract methods

        #region IDisposable

        /// <summary>
        /// Finalizes an instance of the BinaryTransportServer class.
        /// </summary>
        ~BinaryTransportServer()
        {
            // False tells the derived class that managed objects may already be finalized and must
            // not be touched.
            this.Dispose(false);
        }

        /// <summary>
        /// Disposes this instance. This method must be implemented by the derived class.
        /// </summary>
        /// <param name="disposing">True when called from <see cref="IDisposable.Dispose"/>, false when called from the finalizer.</param>
        protected abstract void Dispose(bool disposing);

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            // After a full dispose the finalizer is suppressed so Dispose(false) does not run a
            // second time.
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable
        #region debugging

        /// <summary>
        /// Registers Client-Side activities for debugging.
        /// </summary>
        /// <param name="serverClientInfo">Server client info (connection).</param>
        /// <param name="clientInfo"><see cref="IClientInfo"/>.</param>
        protected virtual void RegisterClientForDebug(object serverClientInfo, IClientInfo clientInfo)
        {
        }

        /// <summary>
        /// Registers Client-Side activities for debugging.
        /// </summary>
        /// <param name="serverClientInfo">Server client info (connection).</param>
        /// <param name="action">Action that has been taken.</param>
        /// <param name="sizeOfBytes">Number of transportet bytes.</param>
        /// <param name="serverException">Exception that has been thrown.</param>
        protected virtual void RegisterCallForDebug(object serverClientInfo, string action, int sizeOfBytes, Exception serverException)
        {
        }
        #endregion debugging
    }
}
