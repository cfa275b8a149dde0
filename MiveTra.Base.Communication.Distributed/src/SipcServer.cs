/*
 * Hosts server objects for remote clients. Interfaces, each optionally with a callback interface,
 * are registered first; then transports are started, and their events drive connecting,
 * disconnecting and incoming calls. A connect request finds the registration by interface type and
 * case-insensitive instance name, creates a per-client server instance through the registered
 * factory and records it as a MyClientInfo. Later calls are routed by client instance id and
 * invoked through reflection with the caller's info set on the thread. Calls made on a registered
 * callback proxy arrive back through IParentManager.CallParent and go out to one client directly
 * or, through every transport, as an ordered call; server-instance events are hooked per client
 * and forwarded the same way.
 */
namespace MiveTra.Base.Communication.Distributed
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading.Tasks;

    using IInvocation = global::Castle.DynamicProxy.IInvocation;
    using MiveTra.Base.Communication.Distributed.Proxy;
    using MiveTra.Base.Communication.Distributed.Transport;
    using MiveTra.Base.Logging;

    /// <summary>
    /// Acts as the IParentManager for callback invocations, which reach it through CallParent.
    /// </summary>
    public sealed class SipcServer : IDisposable, IParentManager
    {
        private readonly ILogger _Logger = LogManager.GetLogger(typeof(SipcServer));

        /// <summary>
        /// Registrations, with the list itself as lock object; readers copy it to an array or
        /// finish their lookup under this lock, and only then take an entry's ConnectedClients
        /// lock, so the two locks are never nested this way round.
        /// </summary>
        private readonly List<RegisteredEntry> _RegisteredEntries = new List<RegisteredEntry>();

        /// <summary>
        /// Started server transports; a non-empty list counts as "started" and blocks registration.
        /// The list is also its own lock, and callers copy it before calling into any transport.
        /// </summary>
        private readonly List<IServerTransport> _Transports = new List<IServerTransport>();

        /// <summary>
        /// The factory runs once for each new pair of client id and client instance id that
        /// connects, producing that client's own server instance.
        /// </summary>
        public void RegisterProxy<TServer>(Func<ClientInterfaceRequest, TServer> createInstanceFunc, string instanceName = null) where TServer : class
        {
            RegisterWithCallback(createInstanceFunc, typeof(TServer), instanceName, null);
        }

        /// <summary>
        /// The factory ignores the request and returns the same object, so every connecting client
        /// shares this one instance.
        /// </summary>
        public void RegisterProxy<TServer>(TServer instance, string instanceName = null) where TServer : class
        {
            RegisterWithCallback(p => instance, typeof(TServer), instanceName, null);
        }

        /// <summary>
        /// Additionally creates a server-side callback proxy for TCallback; the returned wrapper is
        /// built around that proxy.
        /// </summary>
        public CallbackProxy<TCallback> RegisterProxy<TServer, TCallback>(Func<ClientInterfaceRequest, TServer> createInstanceFunc, string instanceName = null)
            where TServer : class where TCallback : class
        {
            ServerSideCallbackProxyClass serverSideProxy = RegisterWithCallback(createInstanceFunc, typeof(TServer), instanceName, typeof(TCallback));
            return new CallbackProxy<TCallback>(serverSideProxy);
        }

        /// <summary>
        /// Marks the registration so a client's entry is removed and its instance disposed on a
        /// background task when that client disconnects or unregisters.
        /// </summary>
        public void RegisterProxyWithDispose<TServer>(Func<ClientInterfaceRequest, TServer> createInstanceFunc, string instanceName = null) where TServer : class, IDisposable
        {
            RegisterWithCallback(createInstanceFunc, typeof(TServer), instanceName, null, true);
        }

        /// <summary>
        /// Validates both types, refuses to register while any transport is started, and rejects a
        /// second registration of the same interface whose instance name is equal ignoring case.
        /// Returns the entry's callback proxy, or null when no callback interface is given.
        /// </summary>
        internal ServerSideCallbackProxyClass RegisterWithCallback(Func<ClientInterfaceRequest, object> createInstanceFunc,
            Type interfaceType,
            string instanceName,
            Type callbackInterfaceType,
            bool supportsDispose = false)
        {
            if (createInstanceFunc == null) throw new ArgumentNullException("createInstanceFunc");
            if (interfaceType == null) throw new ArgumentNullException("interfaceType");
            if (!interfaceType.IsInterface)
            {
                throw new NotAnInterfaceException(string.Format(CultureInfo.InvariantCulture, "The interface type must be an interface (it is '{0}')!", interfaceType));
            }

            if (callbackInterfaceType != null)
            {
                if (!callbackInterfaceType.IsInterface)
                {
                    throw new NotAnInterfaceException(string.Format(CultureInfo.InvariantCulture, "Type callback type must be an interface (it is '{0}')!", callbackInterfaceType));
                }
            }

            // Only the transport list is checked here; after Terminate has removed every
            // transport, registering is accepted again.
            lock (_Transports)
            {
                if (_Transports.Any())
                {
                    throw new InvalidOperationException("This server is already started! You must register the interface, before the your start the server!");
                }
            }

            var registeredEntry = new RegisteredEntry();
            registeredEntry.CreateInstanceFunc = createInstanceFunc;
            registeredEntry.InterfaceType = interfaceType;
            registeredEntry.InstanceName = instanceName;
            registeredEntry.SupportsDispose = supportsDispose;

            if (callbackInterfaceType != null)
            {
                // The callback proxy is created with this server passed as parent and a new Guid,
                // one proxy per registration shared by all its clients.
                registeredEntry.CallbackProxy = MyInterceptor.CreateProxy<ServerSideCallbackProxyClass>(this, callbackInterfaceType, null, Guid.NewGuid());
                // Links the proxy back to the entry it belongs to.
                registeredEntry.CallbackProxy.RegisteredEntry = registeredEntry;
            }

            if (_Logger.IsInfoEnabled)
            {
                _Logger.InfoFormat("RegisterWithCallback: TServer: '{0}' TCallback: {1}, InstanceName: {2}", registeredEntry.InterfaceType.FullName, callbackInterfaceType, registeredEntry.InstanceName);
            }

            lock (_RegisteredEntries)
            {
                // Example: registering IFoo as "Main" after IFoo as "main" throws, while IFoo with
                // a null name and IFoo with "main" can coexist, since string.Equals treats null as
                // equal only to null.
                if (_RegisteredEntries.Any(p => p.InterfaceType.Equals(interfaceType) && string.Equals(p.InstanceName, instanceName, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new InvalidOperationException("Interface with this instance name is already registered!");
                }

                _RegisteredEntries.Add(registeredEntry);
            }

            return registeredEntry.CallbackProxy;
        }

        /// <summary>
        /// Scans a snapshot of every registration, taking each entry's client lock in turn.
        /// </summary>
        public bool IsClientInstanceRegistered(Guid clientInstanceId)
        {
            RegisteredEntry[] copy;
            lock (_RegisteredEntries)
            {
                copy = _RegisteredEntries.ToArray();
            }

            foreach (var re in copy)
            {
                lock (re.ConnectedClients)
                {
                    foreach (var cc in re.ConnectedClients)
                    {
                        // Matches on client instance id alone across all registrations; a true
                        // result does not mean the client is connected, because disconnected
                        // entries stay in the list unless their registration supports dispose.
                        if (cc.ProxyDataEntry.ClientInstanceId == clientInstanceId)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public void Start(ITransport transport)
        {
            Start(new[] { transport });
        }

        /// <summary>
        /// Each server transport is subscribed and recorded before Start, so events raised during
        /// Start already reach the handlers and Terminate can find it. An exception from
        /// CreateServer or Start stops the loop, leaving transports handled earlier running.
        /// </summary>
        public void Start(IEnumerable<ITransport> transports)
        {
            if (transports == null) throw new ArgumentNullException("transports");

            foreach (var transport in transports)
            {
                var serverTransport = transport.CreateServer();

                serverTransport.ServerCalled += TransportServerCalled;
                serverTransport.ConnectProxies += TransportConnectProxies;
                serverTransport.ClientConnectionChanged += TransportClientConnectionChanged;

                lock (_Transports)
                {
                    _Transports.Add(serverTransport);
                }

                serverTransport.Start();
            }
        }

        /// <summary>
        /// Takes the first transport under the lock, then terminates it outside the lock; each
        /// Terminate call removes that transport, so the loop ends once the list is empty.
        /// </summary>
        public void Terminate()
        {
            while (true)
            {
                IServerTransport transportToTerminate = null;
                lock (_Transports)
                {
                    if (_Transports.Count > 0)
                    {
                        transportToTerminate = _Transports[0];
                    }
                }

                if (transportToTerminate == null)
                {
                    break;
                }
                Terminate(transportToTerminate);
            }
        }

        /// <summary>
        /// Transports this server does not hold are ignored, so a second call is harmless. Removal
        /// comes first, so callback sends that copy the list afterwards no longer pick it; handlers
        /// are detached only after the transport has been terminated.
        /// </summary>
        public void Terminate(IServerTransport transport)
        {
            if (transport == null) throw new ArgumentNullException("transport");

            lock (_Transports)
            {
                if (!_Transports.Contains(transport)) return;
                _Transports.Remove(transport);
            }

            transport.Terminate();

            transport.ServerCalled -= TransportServerCalled;
            transport.ConnectProxies -= TransportConnectProxies;
            transport.ClientConnectionChanged -= TransportClientConnectionChanged;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Registrations are kept, so the same server can be started again after disposal.
            Terminate();
        }

        /// <summary>
        /// Only disconnects are handled: every client in every registration whose transport object
        /// is the same reference as the reported one is marked disconnected and reported to the
        /// callback proxy, and for dispose-enabled registrations it is also removed and its
        /// instance disposed. Reconnection goes through DoConnectProxy instead.
        /// </summary>
        private void TransportClientConnectionChanged(object sender, TransportClientConnectionChangedEventArgs e)
        {
            if (!e.Connected)
            {
                var sci = e.ServerClientInfo;
                RegisteredEntry[] copy;
                lock (_RegisteredEntries)
                {
                    copy = _RegisteredEntries.ToArray();
                }

                foreach (var re in copy)
                {
                    MyClientInfo[] cci;
                    lock (re.ConnectedClients)
                    {
                        // A copy is iterated because DisposeServerInstanceIfNeeded can remove the
                        // entry from ConnectedClients inside the loop.
                        cci = re.ConnectedClients.ToArray();
                        foreach (var cc in cci)
                        {
                            if (object.ReferenceEquals(sci, cc.ServerClientInfo))
                            {
                                cc.IsConnected = false;
                                re.ChangeClient(cc);
                                DisposeServerInstanceIfNeeded(re, cc);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each proxy entry of one register or unregister request is handled on its own; an
        /// exception is stored in that entry's ServerException, so the remaining entries are still
        /// processed.
        /// </summary>
        private void TransportConnectProxies(object sender, TransportConnectProxiesEventArgs e)
        {
            foreach (var p in e.ProxyData.ProxyInformation)
            {
                try
                {
                    ConnectProxy(e.ProxyData.Register, e.ProxyData.ClientInfo, p, e.ProxyData.ServerClientInfo);
                }
                catch (Exception ex)
                {
                    p.ServerException = ex;
                }
            }
        }

        /// <summary>
        /// A known pair of client id and client instance id keeps its existing server instance and
        /// only refreshes the transport object and connected flag. Otherwise a new instance is
        /// created, the callback interface is checked, event handlers are attached and the client
        /// is added. Expected failures go into proxyDataEntry.ServerException; exceptions from the
        /// factory or handler hookup propagate to TransportConnectProxies.
        /// </summary>
        private void DoConnectProxy(IClientInfo clientInfo, RegisterProxyDataEntry proxyDataEntry, object serverClientInfo)
        {
            RegisteredEntry serverEntry;
            lock (_RegisteredEntries)
            {
                serverEntry = _RegisteredEntries.FirstOrDefault(p => p.InterfaceType.Equals(proxyDataEntry.ServerInterface) && string.Equals(p.InstanceName, proxyDataEntry.InstanceName, StringComparison.OrdinalIgnoreCase));
            }

            if (serverEntry == null)
            {
                proxyDataEntry.ServerException = new InterfaceNotRegisteredException(string.Format(CultureInfo.InvariantCulture, "The requested interface ({0} - Name: {1}) is not registered in the server!", proxyDataEntry.ServerInterface, proxyDataEntry.InstanceName ?? "(null)"));
                return;
            }

            lock (serverEntry.ConnectedClients)
            {
                var client = serverEntry.ConnectedClients.FirstOrDefault(p => p.ClientInfo.ClientId == clientInfo.ClientId && p.ProxyDataEntry.ClientInstanceId == proxyDataEntry.ClientInstanceId);
                if (client != null)
                {
                    client.ServerClientInfo = serverClientInfo;
                    // Reconnecting clients receive the callback instance id without the
                    // callback-interface check applied to new clients.
                    if (serverEntry.CallbackProxy != null)
                    {
                        proxyDataEntry.CallbackInstanceId = serverEntry.CallbackProxy.InstanceId;
                    }
                    client.IsConnected = true;

                    serverEntry.ChangeClient(client);
                    return;
                }

                var myClientInfo = new MyClientInfo();
                myClientInfo.ClientInfo = clientInfo;
                myClientInfo.ProxyDataEntry = proxyDataEntry;
                myClientInfo.ServerClientInfo = serverClientInfo;
                myClientInfo.IsConnected = true;
                // The factory runs while this entry's client lock is held, so a slow factory also
                // delays other connects and call lookups for this registration.
                myClientInfo.ServerInstance = serverEntry.CreateInstanceFunc.Invoke(new ClientInterfaceRequest
                                                                                    {
                                                                                        ClientInfo = myClientInfo.ClientInfo,
                                                                                        InterfaceType = myClientInfo.ProxyDataEntry.ServerInterface,
                                                                                        ClientInstanceId = myClientInfo.ProxyDataEntry.ClientInstanceId
                                                                                    });
                // A null instance ends the connect before the client is added, so no entry exists
                // for it.
                if (myClientInfo.ServerInstance == null)
                {
                    proxyDataEntry.ServerException = new ServerInstanceCreationFailedException();
                    return;
                }

                if (proxyDataEntry.CallbackInterface != null && proxyDataEntry.ServerException == null)
                {
                    // A client asking for a callback on a registration that has none is refused
                    // and not added.
                    if (serverEntry.CallbackProxy == null)
                    {
                        proxyDataEntry.ServerException = new InterfaceNotRegisteredException(string.Format(CultureInfo.InvariantCulture, "Callback interface is not registered on the server! (server-registered: {0}, client-requested: {1}", null, proxyDataEntry.CallbackInterface));
                        return;
                    }

                    // Requires the very same callback Type; a base or derived interface does not
                    // match.
                    if (proxyDataEntry.CallbackInterface != serverEntry.CallbackProxy.RegisteredInterfaceType)
                    {
                        proxyDataEntry.ServerException = new InterfaceNotRegisteredException(string.Format(CultureInfo.InvariantCulture, "Callback interface is not the same! (server-registered: {0}, client-requested: {1}", serverEntry.CallbackProxy.RegisteredInterfaceType, proxyDataEntry.CallbackInterface));
                        return;
                    }

                    proxyDataEntry.CallbackInstanceId = serverEntry.CallbackProxy.InstanceId;
                }

                // Handlers are attached before the client is added, so events the instance raises
                // from here on are forwarded through CallClientOrdered.
                CheckAndRegisterEvents(serverEntry, myClientInfo);

                // AddClient reports the new client to the callback proxy with IsConnected true.
                serverEntry.AddClient(myClientInfo);
            }
        }

        /// <summary>
        /// Unregisters a proxy: the entry stays but is marked disconnected and loses its transport
        /// object, unless the registration supports dispose, in which case it is removed and its
        /// instance disposed. Unknown registrations or clients are ignored.
        /// </summary>
        private void DoDisconnectProxy(IClientInfo clientInfo, RegisterProxyDataEntry proxyDataEntry)
        {
            RegisteredEntry serverEntry;
            lock (_RegisteredEntries)
            {
                serverEntry = _RegisteredEntries.FirstOrDefault(p => p.InterfaceType.Equals(proxyDataEntry.ServerInterface) && string.Equals(p.InstanceName, proxyDataEntry.InstanceName, StringComparison.OrdinalIgnoreCase));
            }

            if (serverEntry != null)
            {
                lock (serverEntry.ConnectedClients)
                {
                    var client = serverEntry.ConnectedClients.FirstOrDefault(p => p.ClientInfo.ClientId == clientInfo.ClientId && p.ProxyDataEntry.ClientInstanceId == proxyDataEntry.ClientInstanceId);
                    if (client != null)
                    {
                        client.ServerClientInfo = null;
                        client.IsConnected = false;
                        serverEntry.ChangeClient(client);
                        DisposeServerInstanceIfNeeded(serverEntry, client);
                    }
                }
            }
        }

        /// <summary>
        /// RemoveClient changes the list without locking; both callers here already hold the
        /// entry's ConnectedClients lock.
        /// </summary>
        private void DisposeServerInstanceIfNeeded(RegisteredEntry registeredEntry, MyClientInfo existingEntry)
        {
            if (registeredEntry.SupportsDispose)
            {
                if (registeredEntry.RemoveClient(existingEntry))
                {
                    _Logger.InfoFormat("ClientId '{0}' will be disposed (ClientInfo: {1})", existingEntry.ProxyDataEntry.ClientInstanceId, existingEntry.ClientInfo);
                }
            }
        }

        /// <summary>
        /// Dispatches on the request's Register flag: true connects, false disconnects.
        /// </summary>
        private void ConnectProxy(bool register, IClientInfo clientInfo, RegisterProxyDataEntry proxyDataEntry, object serverClientInfo)
        {
            if (register)
            {
                DoConnectProxy(clientInfo, proxyDataEntry, serverClientInfo);
            }
            else
            {
                DoDisconnectProxy(clientInfo, proxyDataEntry);
            }
        }

        /// <summary>
        /// One registration plus the clients connected to it. ConnectedClients is also the lock
        /// object for that list; AddClient and RemoveClient change the list without locking, so
        /// callers must hold it.
        /// </summary>
        internal class RegisteredEntry
        {
            private readonly List<MyClientInfo> _ConnectedClients = new List<MyClientInfo>();

            public Func<ClientInterfaceRequest, object> CreateInstanceFunc;

            public Type InterfaceType;

            public string InstanceName;

            public bool SupportsDispose;

            /// <summary>
            /// Null when no callback interface was registered; client connection changes then raise
            /// no notification.
            /// </summary>
            public ServerSideCallbackProxyClass CallbackProxy;

            public List<MyClientInfo> ConnectedClients
            {
                get
                {
                    return _ConnectedClients;
                }
            }

            public void AddClient(MyClientInfo client)
            {
                _ConnectedClients.Add(client);

                if (CallbackProxy != null)
                {
                    CallbackProxy.RaiseClientConnectedChanged(client.ClientInfo, client.IsConnected, client.ProxyDataEntry.ClientInstanceId);
                }
            }

            /// <summary>
            /// Returns false only when the registration does not support dispose; otherwise true.
            /// Instances that are not IDisposable are simply removed.
            /// </summary>
            public bool RemoveClient(MyClientInfo client)
            {
                if (!SupportsDispose)
                {
                    return false;
                }

                if (_ConnectedClients.Contains(client))
                {
                    _ConnectedClients.Remove(client);
                    var disp = client.ServerInstance as IDisposable;
                    if (disp != null)
                    {
                        // in a new task, so that we can not deadlock
                        Task.Factory.StartNew(() =>
                        {
                            disp.Dispose();
                        });
                    }

                    return true;
                }

                return true;
            }

            /// <summary>
            /// Reports the client's current IsConnected value; used for reconnects and disconnects,
            /// while AddClient reports new clients.
            /// </summary>
            public void ChangeClient(MyClientInfo client)
            {
                if (CallbackProxy != null)
                {
                    CallbackProxy.RaiseClientConnectedChanged(client.ClientInfo, client.IsConnected, client.ProxyDataEntry.ClientInstanceId);
                }
            }
        }

        /// <summary>
        /// Per-client state in one registration. ProxyDataEntry.ClientInstanceId routes incoming
        /// calls and direct callbacks; ServerClientInfo is the transport's connection object used
        /// to send callbacks and is null after an explicit unregister.
        /// </summary>
        internal class MyClientInfo
        {
            public IClientInfo ClientInfo { get; set; }

            public RegisterProxyDataEntry ProxyDataEntry { get; set; }

            public object ServerInstance { get; set; }

            public object ServerClientInfo { get; set; }

            public bool IsConnected { get; set; }
        }

        #region Callbacks

        /// <summary>
        /// Routes an incoming call by client instance id alone, searching registrations in order
        /// and stopping at the first match. Every failure, including the TargetInvocationException
        /// that MethodInfo.Invoke wraps around an exception from the target method, is stored in
        /// e.ServerException instead of being thrown to the transport.
        /// </summary>
        private void TransportServerCalled(object sender, TransportServerCalledEventArgs e)
        {
            try
            {
                RegisteredEntry[] copy;
                lock (_RegisteredEntries)
                {
                    copy = _RegisteredEntries.ToArray();
                }

                MyClientInfo mci = null;
                foreach (var sei in copy)
                {
                    lock (sei.ConnectedClients)
                    {
                        mci = sei.ConnectedClients.FirstOrDefault(p => p.ProxyDataEntry.ClientInstanceId == e.ClientInstanceId);
                    }

                    if (mci != null)
                    {
                        break;
                    }
                }

                if (mci == null)
                {
                    throw new InterfaceNotRegisteredException();
                }

                CallTarget(e.Invocation, mci.ServerInstance, mci.ClientInfo, e.ClientInformation, e.ClientInstanceId);
            }
            catch (Exception ex)
            {
                e.ServerException = ex;
            }
        }

        /// <summary>
        /// The thread-bound client context is set for the reflective call and cleared in finally,
        /// so it does not carry over to the next call on the same thread even when the method
        /// throws.
        /// </summary>
        private static void CallTarget(IInvocation invocation, object serverInstance, IClientInfo client, IDictionary<string, object> clientInformation, Guid proxyId)
        {
            ServerCallContext.SetThreadClientInfo(client, clientInformation, proxyId);
            try
            {
                invocation.ReturnValue = invocation.Method.Invoke(serverInstance, invocation.Arguments);
            }
            finally
            {
                ServerCallContext.SetThreadClientInfo(null, null, null);
            }
        }

        #endregion

        #region callback server

        /// <summary>
        /// Handles calls made on a server-side callback proxy. In direct mode a single target is
        /// sent through CallClient; otherwise, or when direct mode has neither list, the call goes
        /// to CallClientOrdered with the proxy's client and proxy id lists, which may be null.
        /// </summary>
        void IParentManager.CallParent(IInvocation invocation)
        {
            var proxy = (ServerSideCallbackProxyClass)invocation.Proxy;

            if (_Logger.IsDebugEnabled)
            {
                var clientIds = "(null)";
                if (proxy.ClientsForNextCall != null)
                {
                    clientIds = string.Join(" / ", proxy.ClientsForNextCall.Select(p => p.ClientId.ToString()));
                }

                var proxyIds = "(null)";
                if (proxy.ProxyIdsForNextCall != null)
                {
                    proxyIds = string.Join(" / ", proxy.ProxyIdsForNextCall.Select(p => p.ToString()));
                }

                _Logger.DebugFormat("CallParent: {0}, CallbackProxyId: {1}, DirectCall: {2}, ClientsIds: {3}, ProxiesIds: {4}", invocation, proxy.InstanceId, proxy.UseDirectCallForNextCall, clientIds, proxyIds);
            }

            var success = false;
            if (proxy.UseDirectCallForNextCall)
            {
                // Proxy ids take precedence over clients when both are set, and only the first
                // element of either list is used.
                var proxyIdsForNextCall = proxy.ProxyIdsForNextCall;
                if (proxyIdsForNextCall != null)
                {
                    CallClientDirect(invocation, null, proxyIdsForNextCall.First());
                    success = true;
                }
                else
                {
                    var clientsForNextCall = proxy.ClientsForNextCall;
                    if (clientsForNextCall != null)
                    {
                        CallClientDirect(invocation, clientsForNextCall.First(), null);
                        success = true;
                    }
                }
            }

            if (!success)
            {
                CallClientOrdered(invocation, proxy.ClientsForNextCall, proxy.ProxyIdsForNextCall);
            }
        }

        /// <summary>
        /// Searches registrations whose callback proxy is this invocation's proxy, matching by
        /// client id or by proxy id; when both are given, the proxy-id lookup replaces the client
        /// match. The call goes to the first transport that reports the client's transport object
        /// as connected.
        /// </summary>
        private void CallClientDirect(IInvocation invocation, IClientInfo client, Guid? proxyId)
        {
            if (client == null && !proxyId.HasValue)
            {
                throw new InvalidOperationException("You must provide either a client or a proxy id!");
            }

            try
            {
                RegisteredEntry[] copy;
                lock (_RegisteredEntries)
                {
                    copy = _RegisteredEntries.ToArray();
                }

                object serverClientInfo = null;
                var proxyIdFound = Guid.Empty;
                foreach (var sei in copy)
                {
                    if (object.ReferenceEquals(sei.CallbackProxy, invocation.Proxy))
                    {
                        MyClientInfo entry = null;
                        lock (sei.ConnectedClients)
                        {
                            if (client != null)
                            {
                                entry = sei.ConnectedClients.FirstOrDefault(p => p.ClientInfo.ClientId == client.ClientId);
                            }

                            if (proxyId != null)
                            {
                                entry = sei.ConnectedClients.FirstOrDefault(p => p.ProxyDataEntry.ClientInstanceId == proxyId.Value);
                            }
                        }

                        if (entry != null)
                        {
                            serverClientInfo = entry.ServerClientInfo;
                            proxyIdFound = entry.ProxyDataEntry.ClientInstanceId;
                            break;
                        }
                    }
                }

                // Also reached when no registration or client matches, so unknown clients surface
                // here as not connected.
                if (serverClientInfo == null)
                {
                    throw new ProxyNotConnectedException("The callback client is not connected!");
                }

                IServerTransport[] transports;
                lock (_Transports)
                {
                    transports = _Transports.ToArray();
                }

                // Transports are tried in start order; the first that holds the connection gets
                // the call and the method returns.
                foreach (var t in transports)
                {
                    if (t.IsConnected(serverClientInfo))
                    {
                        t.CallClient(serverClientInfo, invocation, proxyIdFound);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors inside the lookup and send are logged and rethrown unchanged; the
                // not-found exceptions below are thrown outside this block and are not logged.
                _Logger.Error("CallClientDirect failed", ex);
                throw;
            }

            if (client != null)
            {
                throw new ClientNotFoundException(client.ToString());
            }

            // proxyId has a value here: calls with neither were rejected at the top, and a
            // non-null client took the branch above.
            throw new ProxyNotFoundException(proxyId.ToString());
        }

        /// <summary>
        /// Resolves the requested clients or proxy ids to transport objects and passes the same
        /// resolved array and proxy id array to every transport. With neither filter given, a null
        /// array is passed.
        /// </summary>
        private void CallClientOrdered(IInvocation invocation, IEnumerable<IClientInfo> clientInfos, IEnumerable<Guid> proxyIds)
        {
            try
            {
                var proxyIdArray = proxyIds != null ? proxyIds.ToArray() : null;
                var clientInfosArray = clientInfos != null ? clientInfos.ToArray() : null;

                var infos = GetServerClientInfos(invocation, clientInfosArray, proxyIdArray);

                IServerTransport[] transports;
                lock (_Transports)
                {
                    transports = _Transports.ToArray();
                }

                // Only a warning; with no transports the loop below sends nothing.
                if (transports.Length <= 0)
                {
                    _Logger.WarnFormat("### No transports found for call {0}", invocation);
                }

                var infosArray = infos != null ? infos.ToArray() : null;
                foreach (var t in transports)
                {
                    t.CallClientOrderedAsync(infosArray, proxyIdArray, invocation);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("CallClientOrdered failed", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns null when neither filter is given; otherwise returns an array, possibly empty,
        /// of transport objects for matching clients of registrations whose callback proxy is this
        /// invocation's proxy. When both filters are given, only clientInfos is applied. Matches
        /// whose transport object is null, as after an explicit unregister, are skipped with a
        /// warning.
        /// </summary>
        private IEnumerable<object> GetServerClientInfos(IInvocation invocation, IEnumerable<IClientInfo> clientInfos, IEnumerable<Guid> proxyIds)
        {
            IEnumerable<object> retval = null;
            if (clientInfos != null || proxyIds != null)
            {
                var infos = new List<object>();

                RegisteredEntry[] copy;
                lock (_RegisteredEntries)
                {
                    copy = _RegisteredEntries.ToArray();
                }

                foreach (var sei in copy)
                {
                    if (object.ReferenceEquals(sei.CallbackProxy, invocation.Proxy))
                    {
                        MyClientInfo[] entries;
                        lock (sei.ConnectedClients)
                        {
                            if (clientInfos != null)
                            {
                                // Example: connected clients with ids A, B and C and clientInfos
                                // holding B and D select only B's entries, one for each client
                                // instance B opened; D matches nothing and is not reported on its
                                // own.
                                entries = sei.ConnectedClients.Where(p => clientInfos.Any(q => p.ClientInfo.ClientId == q.ClientId)).ToArray();
                            }
                            else
                            {
                                entries = sei.ConnectedClients.Where(p => proxyIds.Any(q => p.ProxyDataEntry.ClientInstanceId == q)).ToArray();
                            }
                        }

                        if (entries.Length > 0)
                        {
                            foreach (var e in entries)
                            {
                                var serverClientInfo = e.ServerClientInfo;
                                if (serverClientInfo != null)
                                {
                                    infos.Add(serverClientInfo);
                                }
                                else
                                {
                                    _Logger.WarnFormat("### Could not find client-object for ClientId {1} for invocation {0}!", invocation, e.ClientInfo.ClientId);
                                }
                            }
                        }
                        else
                        {
                            if (_Logger.IsWarnEnabled)
                            {
                                var clients = "(null)";
                                if (clientInfos != null)
                                {
                                    clients = string.Join(" / ", clientInfos.Select(p => p.ClientId.ToString()));
                                }

                                var proxies = "(null)";
                                if (proxyIds != null)
                                {
                                    proxies = string.Join(" / ", proxyIds.Select(p => p.ToString()));
                                }

                                _Logger.WarnFormat("### Could not find clients for call {0}. Clients: {1}, ProxyIds: {2}", invocation, clients, proxies);
                            }
                        }
                    }
                }

                retval = infos.ToArray();
                // An empty array rather than null is returned here, which keeps "filter matched
                // nothing" apart from "no filter".
                if (infos.Count <= 0)
                {
                    _Logger.WarnFormat("### No matching clients found for call {0}", invocation);
                    return retval;
                }
            }

            return retval;
        }

        #endregion

        #region event registration

        /// <summary>
        /// Collects the events of the registered interface and its base interfaces and, for each,
        /// attaches a forwarding handler to this client's server instance. Each handler is a
        /// separate EventCallbackInfo bound to this client entry, and no handler is detached
        /// anywhere in this class.
        /// </summary>
        private void CheckAndRegisterEvents(RegisteredEntry registeredEntry, MyClientInfo clientEntry)
        {
            var events = new List<EventInfo>();
            GetAllEvents(registeredEntry.InterfaceType, events);

            if (events.Count == 0) return;

            foreach (var ei in events)
            {
                var eci = new EventCallbackInfo();
                eci.ServerManager = this;
                eci.EventInfo = ei;
                eci.ClientEntry = clientEntry;
                eci.RegisterHandler();
            }
        }

        /// <summary>
        /// GetInterfaces already returns every inherited interface, so each one's events are added
        /// once without recursing further.
        /// </summary>
        internal static void GetAllEvents(Type t, List<EventInfo> events)
        {
            // Example: for IB deriving from IA, GetEvents on IB yields only IB's own events and
            // GetInterfaces yields IA, so both sets end up in the list.
            var eis = t.GetEvents();
            events.AddRange(eis);

            var interfaces = t.GetInterfaces();
            foreach (var ti in interfaces)
            {
                events.AddRange(ti.GetEvents());
            }
        }

        /// <summary>
        /// Builds the key an event travels under, using the declaring type's full name when there
        /// is one.
        /// </summary>
        internal static string GetEventInfoKey(EventInfo eventInfo)
        {
            string declaringTypeFullName = null;
            if (eventInfo.DeclaringType != null)
            {
                declaringTypeFullName = eventInfo.DeclaringType.FullName;
            }
            return GetEventInfoKey(declaringTypeFullName, eventInfo.Name);
        }

        /// <summary>
        /// Example: "My.Ns.IFoo" and "Changed" give "My.Ns.IFoo.Changed"; a null or empty type name
        /// gives just "Changed".
        /// </summary>
        internal static string GetEventInfoKey(string declaringTypeFullName, string eventName)
        {
            var sb = new StringBuilder();

            if (!string.IsNullOrEmpty(declaringTypeFullName))
            {
                sb.Append(declaringTypeFullName);
                sb.Append(".");
            }

            sb.Append(eventName);

            return sb.ToString();
        }

        /// <summary>
        /// One subscription: the server, the event and the client entry whose server instance
        /// raises it; the generic EventHandler is bound to this object.
        /// </summary>
        [Serializable]
        internal class EventCallbackInfo
        {
            /// <summary>
            /// Looked up once; RegisterHandler closes it over each event's argument type.
            /// </summary>
            private static readonly MethodInfo _HandlerMethod = typeof(EventCallbackInfo).GetMethod("EventHandler", BindingFlags.NonPublic | BindingFlags.Instance);

            [NonSerialized]
            internal SipcServer ServerManager;

            [NonSerialized]
            internal EventInfo EventInfo;

            [NonSerialized]
            internal MyClientInfo ClientEntry;

            /// <summary>
            /// Only delegates whose Invoke has exactly two parameters with the first typed object
            /// get a handler; other events are skipped without error. Example: for
            /// EventHandler&lt;MyArgs&gt; the parameters are object and MyArgs, so
            /// EventHandler&lt;MyArgs&gt; is bound to this instance and added to the client's
            /// server instance.
            /// </summary>
            public void RegisterHandler()
            {
                var mi = EventInfo.EventHandlerType.GetMethod("Invoke");
                var parameters = mi.GetParameters().Select(p => p.ParameterType).ToArray();

                if (parameters.Length == 2 && parameters[0] == typeof(object))
                {
                    var handler = Delegate.CreateDelegate(EventInfo.EventHandlerType, this, _HandlerMethod.MakeGenericMethod(parameters[1]));
                    EventInfo.AddEventHandler(ClientEntry.ServerInstance, handler);
                }
            }

            /// <summary>
            /// Builds a new proxy carrying the client's instance id, instance name and server
            /// interface, wraps sender and argument with the event key as method name, and calls
            /// CallClientOrdered with no client or proxy filter. GetServerClientInfos then returns
            /// null, so every transport receives a null target list.
            /// </summary>
            private void EventHandler<T>(object sender, T e)
            {
                var proxy = new ServerSideCallbackProxyClass();
                proxy.InstanceId = ClientEntry.ProxyDataEntry.ClientInstanceId;
                proxy.InstanceName = ClientEntry.ProxyDataEntry.InstanceName;
                proxy.RegisteredInterfaceType = ClientEntry.ProxyDataEntry.ServerInterface;

                var inv = new MyEventInvocation(new object[] { sender, e }, proxy, SipcServer.GetEventInfoKey(EventInfo));

                ServerManager.CallClientOrdered(inv, null, null);
            }

            /// <summary>
            /// Invocation for forwarded events: Arguments, Proxy, Method, ReturnValue and the
            /// argument accessors hold data, GenericArguments is null, and the other members throw
            /// NotImplementedException.
            /// </summary>
            internal class MyEventInvocation : IInvocation
            {
                public MyEventInvocation(object[] arguments, object proxy, string eventName)
                {
                    Arguments = arguments;
                    Proxy = proxy;
                    Method = new MyMethodInfoForEvent(eventName);
                }

                public object GetArgumentValue(int index)
                {
                    return Arguments[index];
                }

                public MethodInfo GetConcreteMethod()
                {
                    throw new NotImplementedException();
                }

                public MethodInfo GetConcreteMethodInvocationTarget()
                {
                    throw new NotImplementedException();
                }

                public void Proceed()
                {
                    throw new NotImplementedException();
                }

                public void SetArgumentValue(int index, object value)
                {
                    Arguments[index] = value;
                }

                public object[] Arguments { get; private set; }

                public Type[] GenericArguments
                {
                    get
                    {
                        return null;
                    }
                }

                public object InvocationTarget
                {
                    get
                    {
                        throw new NotImplementedException();
                    }
                }

                public MethodInfo Method { get; private set; }

                public MethodInfo MethodInvocationTarget
                {
                    get
                    {
                        throw new NotImplementedException();
                    }
                }

                public object Proxy { get; private set; }

                public object ReturnValue { get; set; }

                public Type TargetType
                {
                    get
                    {
                        throw new NotImplementedException();
                    }
                }

                [Serializable]
                internal class MyMethodInfoForEvent : MethodInfo
                {
                    private readonly string _EventName;

                    public MyMethodInfoForEvent(string eventName)
                    {
                        _EventName = eventName;
                    }

                    public override MemberTypes MemberType
                    {
                        get
                        {
                            return MemberTypes.Event;
                        }
                    }

                    public override object[] GetCustomAttributes(bool inherit)
                    {
                        throw new NotImplementedException();
                    }

                    public override bool IsDefined(Type attributeType, bool inherit)
                    {
                        throw new NotImplementedException();
                    }

                    public override ParameterInfo[] GetParameters()
                    {
                        throw new NotImplementedException();
                    }

                    public override MethodImplAttributes GetMethodImplementationFlags()
                    {
                        throw new NotImplementedException();
                    }

                    public override object Invoke(object obj, BindingFlags invokeAttr, Binder binder, object[] parameters, CultureInfo culture)
                    {
                        throw new NotImplementedException();
                    }

                    public override MethodInfo GetBaseDefinition()
                    {
                        throw new NotImplementedException();
                    }

                    public override ICustomAttributeProvider ReturnTypeCustomAttributes
                    {
                        get
                        {
                            throw new NotImplementedException();
                        }
                    }

                    public override string Name
                    {
                        get
                        {
                            return _EventName;
                        }
                    }

                    public override Type DeclaringType
                    {
                        get
                        {
                            throw new NotImplementedException();
                        }
                    }

                    public override Type ReflectedType
                    {
                        get
                        {
                            throw new NotImplementedException();
                        }
                    }

                    public override RuntimeMethodHandle MethodHandle
                    {
                        get
                        {
                            throw new NotImplementedException();
                        }
                    }

                    public override MethodAttributes Attributes
                    {
                        get
                        {
                            throw new NotImplementedException();
                        }
                    }

                    public override object[] GetCustomAttributes(Type attributeType, bool inherit)
                    {
                        throw new NotImplementedException();
                    }
                }
            }
        }

        #endregion
    }
}
