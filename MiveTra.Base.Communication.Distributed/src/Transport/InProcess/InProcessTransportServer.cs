/*
 * Keeps an in-memory list of in-process clients and routes server calls to them as byte arrays by
 * calling the client objects directly. Clients join through AddClientInternal and leave through
 * RemoveClientInternal, which also raises a disconnected connection-change event. Client calls
 * enter through CallFromClientInternal and are passed to the base CallFromClient. The client
 * instance itself is used as the server client info, so every lookup matches by reference.
 * Outgoing calls throw InvalidOperationException until Start has set IsStarted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiveTra.Base.Communication.Distributed.Transport.InProcess
{
    class InProcessTransportServer : BinaryTransportServer
    {
        /// <summary>
        /// Always read or changed under a lock on the list itself; readers copy it with ToArray and
        /// iterate the copy, so clients can be added or removed while a call is looping.
        /// </summary>
        private readonly List<InProcessTransportClient> _Clients = new List<InProcessTransportClient>();

        protected override void Start()
        {
            // Set before the event is raised, so Started handlers already see IsStarted as true.
            IsStarted = true;
            this.OnStarted();
        }

        internal bool IsStarted
        {
            get;
            private set;
        }

        internal event EventHandler Started;

        private void OnStarted()
        {
            // Copied to a local so a handler unsubscribing between the null check and the call
            // cannot cause a null reference.
            var handler = Started;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected override void Terminate()
        {
            IsStarted = false;
            this.OnStarted();
        }

        protected override void CallClientOrderedAsync(IEnumerable<object> serverClientInformation, byte[] data)
        {
            if (!IsStarted) {  throw new InvalidOperationException("Server is not started!"); }

            InProcessTransportClient[] c;
            lock (_Clients)
            {
                c = this._Clients.ToArray();
            }
            foreach (var client in c)
            {
                // A null target list broadcasts to every client; otherwise only clients
                // reference-equal to an entry get the data, e.g. targets {B} with clients A, B, C
                // reaches only B.
                if (serverClientInformation!=null && !serverClientInformation.Any(p => object.ReferenceEquals(p, client))) { continue; }

                client.CallFromServerInternal(data);
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                InProcessTransportClient[] c;
                // The snapshot is disposed outside the lock, so client code never runs while the
                // lock is held.
                lock (_Clients) { c = _Clients.ToArray(); }
                foreach (var client in c) { client.Dispose(); }
            }
        }

        protected override bool IsConnected(object serverClientInformation)
        {
            if (serverClientInformation == null) { throw new ArgumentNullException("serverClientInformation"); }

            InProcessTransportClient[] c;
            lock(_Clients) { c = _Clients.ToArray(); }
            foreach (var client in c)
            {
                // Objects that match no registered client give false rather than an exception.
                if (object.ReferenceEquals(serverClientInformation, client)) { return client.IsConnected; }
            }
            return false;
        }

        protected override void DisconnectClient(object serverClientInformation)
        {
            throw new NotImplementedException();
        }

        protected override byte[] CallClient(object serverClientInformation, byte[] data)
        {
            if (serverClientInformation==null)
            {
                throw new ArgumentNullException("serverClientInformation");
            }

            // The null check comes first, so a null argument reports ArgumentNullException even
            // when the server is stopped.
            if (!IsStarted) {  throw new InvalidOperationException("Server is not started!"); }

            InProcessTransportClient[] c;
            lock (_Clients) { c = _Clients.ToArray(); }
            foreach (var client in c)
            {
                if (object.ReferenceEquals(serverClientInformation, client))
                {
                    // The first reference match returns the client's reply bytes synchronously.
                    return client.CallFromServerInternalDirect(data);
                }
            }
            // Reached when the object is not in the list, for example after RemoveClientInternal
            // has dropped it.
            throw new ClientNotFoundException();
        }

        internal void AddClientInternal(InProcessTransportClient clientManager)
        {
            lock (_Clients) { _Clients.Add(clientManager); }
        }

        internal void RemoveClientInternal(InProcessTransportClient clientManager)
        {
            lock (_Clients) { _Clients.Remove(clientManager); }
            // Raised outside the lock, and raised even when Remove found nothing to remove.
            OnClientConnectionChanged(new TransportClientConnectionChangedEventArgs
            {
                Connected = false,
                ServerTransport = this,
                ServerClientInfo = clientManager
            });
        }

        internal byte[] CallFromClientInternal(byte[] data, InProcessTransportClient client)
        {
            // The client instance goes in as the server client info that the lookups above match
            // by reference.
            return CallFromClient(data, client);
        }
    }
}
