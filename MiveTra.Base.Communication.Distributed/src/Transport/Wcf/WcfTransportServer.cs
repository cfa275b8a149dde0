/*
 * Server side of the WCF transport: a BinaryTransportServer that owns one WcfServerHost and tracks
 * the connected WcfServerService sessions in _Clients. Sessions are added through ClientCreated
 * and leave through ClientDestroyed or DisconnectClient. Incoming requests arrive via
 * CallFromWcfClient and go on to CallFromClient, with the session itself as the client info. Every
 * lookup copies _Clients under its lock and then works on the copy, so a slow client call never
 * holds the lock. Client info objects are always matched by reference, never by equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiveTra.Base.Communication.Distributed.Transport.Wcf.Contracts;
using MiveTra.Base.Logging;
using MiveTra.Base.Services;

namespace MiveTra.Base.Communication.Distributed.Transport.Wcf
{
    internal sealed class WcfTransportServer : BinaryTransportServer
    {
        private readonly string _AppName;
        private readonly string _InstanceName;
        private readonly BindingTimeouts _BindingTimeouts;
        /// <summary>
        /// Guarded by locking on the list itself. It holds one entry per ClientCreated call.
        /// </summary>
        private readonly List<WcfServerService> _Clients = new List<WcfServerService>();
        /// <summary>
        /// Non-null from Start until Dispose or Terminate clears it.
        /// </summary>
        private WcfServerHost _Host;
        private readonly Func<string, Uri[]> _ServiceHostBaseAddresses;

        public WcfTransportServer(string appName, string instanceName, BindingTimeouts bindingTimeouts, Func<string, Uri[]> serviceHostBaseAddresses)
        {
            _AppName = appName;
            _InstanceName = instanceName;
            _BindingTimeouts = bindingTimeouts;
            _ServiceHostBaseAddresses = serviceHostBaseAddresses;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (_Host != null))
                _Host.Dispose();
            _Host = null;
        }

        protected override void Start()
        {
            // Start cannot run twice until Terminate or Dispose has cleared _Host.
            if (_Host != null)
                throw new InvalidOperationException("Host is already started!");

            _Host = new WcfServerHost();
            // This server becomes the tag of the service host.
            _Host.Start(this, _AppName, _InstanceName, _BindingTimeouts, _ServiceHostBaseAddresses);
        }

        protected override void Terminate()
        {
            Dispose(true);
        }

        protected override void CallClientOrderedAsync(IEnumerable<object> serverClientInformation, byte[] data)
        {
            // A null list means every connected client. A non-null list keeps only its
            // WcfServerService items; if none remain, for example when it holds only strings, the
            // method returns without sending or logging.
            WcfServerService[] p_clients = null;
            if (serverClientInformation != null)
            {
                p_clients = serverClientInformation
                    .Select((p) => p as WcfServerService)
                    .Where((q) => q != null)
                    .ToArray();
                if (p_clients.Length <= 0)
                    return;
            }

            // Das Ausführen der Methoden durch die Proxys soll nicht die Liste sperren 
            // (wenn etwa eine Methode 3 Sekunden hängt, dann wird in dieser Zeit die Liste gesperrt)
            WcfServerService[] p_Clients;
            lock (_Clients)
            {
                p_Clients = _Clients.ToArray();
            }

            // Einen Client aufrufen (konnte der gefunden werden?)
            bool m_RpcCalled = false;
            // The filter is tested by reference, so each connected session costs one scan of
            // p_clients.
            foreach (WcfServerService s in p_Clients)
            {
                if (p_clients != null)
                {
                    // only listed clients
                    if (!p_clients.Any((p) => object.ReferenceEquals(p, s)))
                        continue;
                }
                m_RpcCalled = true;
                s.CallClientOrdered(data);
            }

            // The log category stays None when something was sent or when nobody was connected and
            // no filter was given. It becomes Warning when a filter was given but none of its
            // sessions was still registered; for example, a filter naming one already disconnected
            // session gives Warning.
            Category cat = Categories.None;

            if (!m_RpcCalled)
            {
                if ((p_Clients.Length > 0) || (p_clients != null))
                    cat = Categories.Warning;
            }

            if (Logger.IsEnabled(cat))
            {
                if (data != null)
                {
                    if (p_clients != null)
                        Logger.WriteFormat(cat, "CallClientOrderedAsync: Calling Clients (Len: {0}, Found: {1}), Clients: {2}", data.Length, m_RpcCalled, string.Join(" / ", (IEnumerable<WcfServerService>)p_clients));
                    else
                        Logger.WriteFormat(cat, "CallClientOrderedAsync: Calling Clients (Len: {0}, Found: {1}), Clients: (null)", data.Length, m_RpcCalled);
                }
                else
                {
                    Logger.WriteFormat(cat, "CallClientOrderedAsync: Calling Clients (Data=null!, Found: {0})", m_RpcCalled);
                }
            }
        }

        protected override bool IsConnected(object serverClientInfo)
        {
            // A null client info is rejected with ArgumentNullException rather than reported as
            // disconnected.
            if (serverClientInfo == null)
                throw new ArgumentNullException("serverClientInfo");

            WcfServerService[] p_Clients;
            lock (_Clients)
            {
                p_Clients = _Clients.ToArray();
            }

            // Returns true only if that exact object is still registered; a destroyed or
            // disconnected session reports false.
            foreach (WcfServerService s in p_Clients)
            {
                if (object.ReferenceEquals(serverClientInfo, s))
                    return true;
            }

            return false;
        }

        protected override byte[] CallClient(object serverClientInformation, byte[] data)
        {
            if (serverClientInformation == null)
                throw new ArgumentNullException("serverClientInformation");

            WcfServerService[] p_Clients;
            lock (_Clients)
            {
                p_Clients = _Clients.ToArray();
            }

            foreach (WcfServerService s in p_Clients)
            {
                if (object.ReferenceEquals(serverClientInformation, s))
                    return s.CallClient(data);
            }

            // Thrown when the session is no longer registered, for example because it disconnected
            // after the caller obtained it.
            throw new ClientNotFoundException();
        }

        protected override void DisconnectClient(object serverClientInfo)
        {
            if (serverClientInfo == null)
                throw new ArgumentNullException("serverClientInfo");

            WcfServerService[] p_Clients;
            lock (_Clients)
            {
                p_Clients = _Clients.ToArray();
            }

            // An unknown session is ignored without an error.
            foreach (WcfServerService s in p_Clients)
            {
                if (object.ReferenceEquals(serverClientInfo, s))
                {
                    // The removal locks the list again because the search ran on a copy; Contains
                    // covers a ClientDestroyed that has already removed the session. Dispose then
                    // runs outside the lock.
                    lock (_Clients)
                    {
                        if (_Clients.Contains(s))
                            _Clients.Remove(s);
                    }
                    s.Dispose();
                    return;
                }
            }
        }

        /// <summary>
        /// The session object itself becomes the client info passed to the base class, which is
        /// what the reference comparisons above rely on.
        /// </summary>
        internal byte[] CallFromWcfClient(byte[] data, WcfServerService wcfServerService)
        {
            return CallFromClient(data, wcfServerService);
        }

        internal void ClientCreated(WcfServerService client)
        {
            lock (_Clients)
            {
                // There is no duplicate check; a session added twice stays in the list twice, and
                // each Remove takes out one entry.
                _Clients.Add(client);
            }
        }

        internal void ClientDestroyed(WcfServerService client)
        {
            lock (_Clients)
            {
                _Clients.Remove(client);
            }

            // Raised after the removal, so handlers already see IsConnected return false for this
            // client.
            OnClientConnectionChanged(new TransportClientConnectionChangedEventArgs() { Connected = false, ServerTransport = this, ServerClientInfo = client });
        }

        /// <summary>
        /// Anything other than a WcfServerService throws InvalidCastException, and null ends in a
        /// NullReferenceException.
        /// </summary>
        protected override void RegisterClientForDebug(object serverClientInfo, IClientInfo clientInfo)
        {
            ((WcfServerService)serverClientInfo).RegisterClientForDebug(clientInfo);
        }

        protected override void RegisterCallForDebug(object serverClientInfo, string action, int sizeOfBytes, Exception serverException)
        {
            // A null client info applies the entry to every registered session.
            if (serverClientInfo == null)
            {
                // register for all
                WcfServerService[] p_Clients;
                lock (_Clients)
                {
                    p_Clients = _Clients.ToArray();
                }
                foreach (WcfServerService c in p_Clients)
                {
                    c.RegisterCallForDebug(action, sizeOfBytes, serverException);
                }
            }
            else
            {
                // Accepts either a single session or an array of sessions; other types are
                // ignored.
                var c = serverClientInfo as WcfServerService;
                if (c != null)
                    c.RegisterCallForDebug(action, sizeOfBytes, serverException);

                var list = serverClientInfo as WcfServerService[];
                if (list != null)
                {
                    foreach (WcfServerService s in list)
                        s.RegisterCallForDebug(action, sizeOfBytes, serverException);
                }
            }
        }
    }
}
