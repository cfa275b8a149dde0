/*
 * Stores the target selection for the next callback in thread-static fields behind instance
 * properties. Each thread therefore has one selection that every proxy instance shares. The class
 * also raises connection changes for its registered entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Communication.Distributed.Proxy
{
	public class ServerSideCallbackProxyClass : ProxyBase
	{
		#region Properties

		/// <summary>
		/// There is no initializer, so each new thread starts with null selections and the direct
		/// flag false.
		/// </summary>
		[ThreadStatic]
		static IEnumerable<IClientInfo> _ClientsForNextCall;

		[ThreadStatic]
		static IEnumerable<Guid> _ProxyIdsForNextCall;

		[ThreadStatic]
		static Boolean _UseDirectCallForNextCall;

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
		internal IEnumerable<IClientInfo> ClientsForNextCall
		{
			get { return _ClientsForNextCall; }
			set { _ClientsForNextCall = value; }
		}

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
		internal IEnumerable<Guid> ProxyIdsForNextCall
		{
			get { return _ProxyIdsForNextCall; }
			set { _ProxyIdsForNextCall = value; }
		}

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
		internal Boolean UseDirectCallForNextCall
		{
			get { return _UseDirectCallForNextCall; }
			set { _UseDirectCallForNextCall = value; }
		}

		#endregion

		internal SipcServer.RegisteredEntry RegisteredEntry;

		internal void RaiseClientConnectedChanged(IClientInfo client, bool connected, Guid clientProxyId)
		{
			// Copying to a local first means a handler removed on another thread cannot null the
			// field between the check and the call.
			var handler = ClientConnectedChanged;
			if (handler != null)
			{
				handler(this, new ClientChangedEventArgs { ClientInfo = client, Connected = connected, ClientProxyId = clientProxyId });
			}
		}

		internal event EventHandler<ClientChangedEventArgs> ClientConnectedChanged;
	}
}
