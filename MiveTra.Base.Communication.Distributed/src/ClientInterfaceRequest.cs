/*
 * Describes a client's request for an interface type, with client identity.
 */
using System;


namespace MiveTra.Base.Communication.Distributed
{
	public class ClientInterfaceRequest
	{
		public Type InterfaceType { get; set; }

		public IClientInfo ClientInfo { get; set; }

		public Guid ClientInstanceId { get; set; }
	}
}
