/*
 * Lets a server pick which connected clients receive its next callback, either by client info or
 * by proxy id. Both views write the choice into the wrapped proxy's per-thread next-call settings
 * and then return that proxy cast to the callback interface T. The callback must therefore be made
 * right after choosing, on the same thread. Connection changes raised by the proxy are forwarded
 * to both views, and each raises its own event either on a task or synchronously. Enumerating a
 * view takes a snapshot of the proxy's registered connected clients under a lock.
 */
using System;
using System.Collections.Generic;
using MiveTra.Base.Communication.Distributed.Proxy;
using System.Linq;
using MiveTra.Base.Logging;
using System.Threading.Tasks;


namespace MiveTra.Base.Communication.Distributed
{
	public sealed class CallbackProxy<T> where T : class
	{
		#region Constructors

		internal CallbackProxy(ServerSideCallbackProxyClass callbackProxy)
		{
			Proxy = callbackProxy;
			Proxy.ClientConnectedChanged += CallbackProxyClientConnectedChanged;
			_Clients = new ServerSideClientsCollection<T>(this);
			_ClientProxyIds = new ServerSideClientProxyIdsCollection<T>(this);
		}

		void CallbackProxyClientConnectedChanged(object sender, ClientChangedEventArgs e)
		{
			// Each view gets its own copy of the args, so a handler in one view never receives the
			// same instance as a handler in the other.
			_Clients.RaiseClientConnectedChanged(new ClientChangedEventArgs { ClientInfo = e.ClientInfo, Connected = e.Connected, ClientProxyId = e.ClientProxyId });
			_ClientProxyIds.RaiseClientConnectedChanged(new ClientChangedEventArgs { ClientInfo = e.ClientInfo, Connected = e.Connected, ClientProxyId = e.ClientProxyId });
		}

		#endregion

		#region Fields

		/// <summary>
		/// Shared by both views; its per-thread next-call settings decide the targets of every call
		/// made through the returned T.
		/// </summary>
		internal ServerSideCallbackProxyClass Proxy;
		readonly ServerSideClientsCollection<T> _Clients;
		readonly ServerSideClientProxyIdsCollection<T> _ClientProxyIds;

		#endregion

		#region Properties

		public ServerSideClientsCollection<T> Clients
		{
			get { return _Clients; }
		}

		public ServerSideClientProxyIdsCollection<T> ClientProxyIds
		{
			get { return _ClientProxyIds; }
		}

		#endregion
	}


	public sealed class ServerSideClientsCollection<T> : IEnumerable<IClientInfo> where T : class
	{
		#region Constructors

		internal ServerSideClientsCollection(CallbackProxy<T> parent)
		{
			_Parent = parent;
			UseTaskForConnectedEvent = true;
		}

		#endregion

		#region Fields

		private readonly CallbackProxy<T> _Parent;
		private readonly ILogger _Logging = LogManager.GetLogger(typeof(ServerSideClientsCollection<T>));

		#endregion

		#region Properties

		public T All
		{
			get
			{
				// Clearing all three settings sends the next call on this thread to every client;
				// the cast yields null if the proxy does not implement T.
				_Parent.Proxy.ClientsForNextCall = null;
				_Parent.Proxy.UseDirectCallForNextCall = false;
				_Parent.Proxy.ProxyIdsForNextCall = null;
				return _Parent.Proxy as T;
			}
		}

		public T CallSpecific(IEnumerable<IClientInfo> clientsToCall)
		{
			// ToArray takes a snapshot now, so later changes to the caller's sequence do not
			// change the targets; a null sequence makes ToArray throw.
			_Parent.Proxy.ClientsForNextCall = clientsToCall.ToArray();
			_Parent.Proxy.UseDirectCallForNextCall = false;
			_Parent.Proxy.ProxyIdsForNextCall = null;
			return _Parent.Proxy as T;
		}

		public T CallDirect(IClientInfo selectedClient)
		{
			// One client with the direct flag set; any earlier proxy-id selection is cleared so it
			// cannot also apply.
			_Parent.Proxy.ClientsForNextCall = new[] { selectedClient };
			_Parent.Proxy.UseDirectCallForNextCall = true;
			_Parent.Proxy.ProxyIdsForNextCall = null;
			return _Parent.Proxy as T;
		}

		#endregion

		#region IEnumerable<IClientInfo> Members

		public IEnumerator<IClientInfo> GetEnumerator()
		{
			// The copy is made under the lock and then enumerated outside it, so a caller's loop
			// does not hold the lock.
			List<IClientInfo> temp = new List<IClientInfo>();
			lock (_Parent.Proxy.RegisteredEntry.ConnectedClients)
			{
				// Distinct collapses repeated client infos, for example two connected entries for
				// the same client give one item.
				temp.AddRange(_Parent.Proxy.RegisteredEntry.ConnectedClients.Select(p => p.ClientInfo).Distinct());
			}
			return temp.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region EVENT ClientConnectedChanged

		private EventHandler<ClientChangedEventArgs> _ClientConnectedChanged;

		/// <summary>
		/// set to true if single client event should be raised in its own task, false if using same thread as internal call
		/// </summary>
		public bool UseTaskForConnectedEvent { get; set; }

		internal void RaiseClientConnectedChanged(ClientChangedEventArgs e)
		{
			if (!UseTaskForConnectedEvent)
			{
				InternalRaiseClientConnectedChanged(e);
			}
			else
			{
				// Handlers run on a thread-pool task, so successive events started this way have
				// no guaranteed order relative to each other.
				Task.Factory.StartNew(() => InternalRaiseClientConnectedChanged(e));
			}
		}

		private void InternalRaiseClientConnectedChanged(ClientChangedEventArgs e)
		{
			var handler = _ClientConnectedChanged;
			if (handler != null)
			{
				try
				{
					handler(this, e);
				}
				catch (Exception exp)
				{
					// Handler exceptions are logged and swallowed so they never return into the
					// proxy; handlers later in the invocation list are not called after one
					// throws.
					_Logging.ErrorFormat("RaiseClientConnectedChanged handled threw exception", exp);
				}
			}
		}

		public event EventHandler<ClientChangedEventArgs> ClientConnectedChanged
		{
			add
			{
				// Compare-and-swap loop: it retries when another thread changed the delegate
				// between the read and the exchange, so concurrent adds are not lost.
				var current = _ClientConnectedChanged;
				EventHandler<ClientChangedEventArgs> before;
				do
				{
					before = current;
					var after = before + value;
					current = System.Threading.Interlocked.CompareExchange(ref _ClientConnectedChanged, after, before);
				}
				while (current != before);
			}
			remove
			{
				// Same retry loop for removal; removing a handler that is not subscribed leaves
				// the list unchanged.
				var current = _ClientConnectedChanged;
				EventHandler<ClientChangedEventArgs> before;
				do
				{
					before = current;
					var after = before - value;
					current = System.Threading.Interlocked.CompareExchange(ref _ClientConnectedChanged, after, before);
				}
				while (current != before);
			}
		}

		#endregion
	}

	public sealed class ServerSideClientProxyIdsCollection<T> : IEnumerable<Guid> where T : class
	{
		#region Constructors

		internal ServerSideClientProxyIdsCollection(CallbackProxy<T> parent)
		{
			_Parent = parent;
			UseTaskForConnectedEvent = true;
		}
		#endregion

		#region Fields

		private readonly CallbackProxy<T> _Parent;
		private readonly ILogger _Logging = LogManager.GetLogger(typeof(ServerSideClientProxyIdsCollection<T>));

		#endregion

		#region Properties

		public T All
		{
			get
			{
				_Parent.Proxy.UseDirectCallForNextCall = false;
				_Parent.Proxy.ClientsForNextCall = null;
				_Parent.Proxy.ProxyIdsForNextCall = null;
				return _Parent.Proxy as T;
			}
		}

		public T CallSpecific(IEnumerable<Guid> guidsToCall)
		{
			_Parent.Proxy.UseDirectCallForNextCall = false;
			_Parent.Proxy.ClientsForNextCall = null;
			// Only proxy ids select targets here; the client list is cleared so the two kinds of
			// selection never mix.
			_Parent.Proxy.ProxyIdsForNextCall = guidsToCall.ToArray();
			return _Parent.Proxy as T;
		}

		public T CallDirect(Guid proxyClientId)
		{
			_Parent.Proxy.UseDirectCallForNextCall = true;
			_Parent.Proxy.ClientsForNextCall = null;
			_Parent.Proxy.ProxyIdsForNextCall = new[]{ proxyClientId };
			return _Parent.Proxy as T;
		}

		#endregion

		#region IEnumerable<Guid> Members

		public IEnumerator<Guid> GetEnumerator()
		{
			List<Guid> temp = new List<Guid>();
			lock (_Parent.Proxy.RegisteredEntry.ConnectedClients)
			{
				// No Distinct is applied, so there is one id per connected entry.
				temp.AddRange(_Parent.Proxy.RegisteredEntry.ConnectedClients.Select(p => p.ProxyDataEntry.ClientInstanceId));
			}
			return temp.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		#region EVENT ClientConnectedChanged

		private EventHandler<ClientChangedEventArgs> _ClientConnectedChanged;

		public bool UseTaskForConnectedEvent { get; set; }

		internal void RaiseClientConnectedChanged(ClientChangedEventArgs e)
		{
			if (!UseTaskForConnectedEvent)
			{
				InternalRaiseClientConnectedChanged(e);
			}
			else
			{
				Task.Factory.StartNew(() => InternalRaiseClientConnectedChanged(e));
			}
		}

		private void InternalRaiseClientConnectedChanged(ClientChangedEventArgs e)
		{
			var handler = _ClientConnectedChanged;
			if (handler != null)
			{
				try
				{
					handler(this, e);
				}
				catch (Exception exp)
				{
					_Logging.ErrorFormat("RaiseClientConnectedChanged handled threw exception", exp);
				}
			}
		}

		public event EventHandler<ClientChangedEventArgs> ClientConnectedChanged
		{
			add
			{
				var current = _ClientConnectedChanged;
				EventHandler<ClientChangedEventArgs> before;
				do
				{
					before = current;
					var after = before + value;
					current = System.Threading.Interlocked.CompareExchange(ref _ClientConnectedChanged, after, before);
				}
				while (current != before);
			}
			remove
			{
				var current = _ClientConnectedChanged;
				EventHandler<ClientChangedEventArgs> before;
				do
				{
					before = current;
					var after = before - value;
					current = System.Threading.Interlocked.CompareExchange(ref _ClientConnectedChanged, after, before);
				}
				while (current != before);
			}
		}

		#endregion
	}

	public class ClientChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The setters are internal, so only this assembly fills these args.
		/// </summary>
		public IClientInfo ClientInfo { get; internal set; }

		public bool Connected { get; internal set; }

		public Guid ClientProxyId { get; internal set; }
	}
}
