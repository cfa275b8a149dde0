using MiveTra.Base.Communication.Distributed.Transport;
using MiveTra.Base.Communication.Distributed.Transport.InProcess;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Communication.Distributed
{
	/// <summary>
	/// Provides an in-process transport for sipc connections. The server and client 
	/// communicate directly through method calls.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Das war Jonas's Vorschlag")]
	public sealed class InProcessTransport : ITransport
	{
		InProcessTransportServer _CreatedServer;


		/// <summary>
		/// Makes sure a server exists first, so a client created before any CreateServer call is
		/// still bound to the single shared server.
		/// </summary>
		IClientTransport ITransport.CreateClient()
		{
			((ITransport)this).CreateServer();
			return new InProcessTransportClient(_CreatedServer);
		}


		IServerTransport ITransport.CreateServer()
		{
			// Lazily creates one server per transport. Every later call returns that same
			// instance, and nothing here disposes it.
			if (_CreatedServer == null)
			{
				_CreatedServer = new InProcessTransportServer();
			}
			return _CreatedServer;
		}
	}
}
