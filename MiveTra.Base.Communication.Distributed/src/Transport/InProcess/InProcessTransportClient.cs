/*
 * Connects a client to an in-process server through direct method calls. It registers with the
 * server on construction and tracks connection from its own started flag and the server's started
 * state. Calls to the server return the reply at once. Callbacks from the server are either queued
 * through the ordered context or run on a task and awaited for a reply. Dispose unregisters the
 * client.
 */
using System;
using MiveTra.Base.Communication.Distributed.Transport;
using System.Threading.Tasks;

namespace MiveTra.Base.Communication.Distributed.Transport.InProcess
{
	/// <summary>
	/// Provides an in-process transport client for sipc.
	/// </summary>
	internal sealed class InProcessTransportClient : BinaryTransportClient
	{
		private readonly InProcessTransportServer _Server;
		private bool _IsStarted;
		private bool _IsConnected;
		/// <summary>
		/// ensures all events are called in correct order
		/// </summary>
		private readonly CallOrderedContext _CallContext = new CallOrderedContext();


		/// <summary>
		/// Initializes a new instance of the InProcessTransportClient class.
		/// </summary>
		/// <param name="server">The InProcessTransportServer to connect to.</param>
		public InProcessTransportClient(InProcessTransportServer server)
		{
			if (server == null)
			{
				throw new ArgumentNullException("server");
			}
			this._Server = server;
			this._Server.Started += this.ServerStarted;
			this._Server.AddClientInternal(this);
		}

		/// <summary/>
		protected override void StartConnect()
		{
			this._IsStarted = true;
			// This reuses the Started handler, so the client connects at once if the server is
			// already running; otherwise it connects on the server's next Started event.
			this.ServerStarted(null, EventArgs.Empty);
		}

		private void ServerStarted(object sender, EventArgs e)
		{
			// Connects only when both sides are started; the second check disconnects when the
			// server has stopped while this client was connected.
			if (this._IsStarted && this._Server.IsStarted && !this._IsConnected)
			{
				this._IsConnected = true;
				this.RaiseConnectedChanged(true);
			}
			if (this._IsStarted && this._IsConnected && !this._Server.IsStarted)
			{
				this._IsConnected = false;
				this.RaiseConnectedChanged(false);
			}
		}

		/// <summary/>
		protected override void StartDisconnect()
		{
			if (this._IsConnected)
			{
				this._IsStarted = false;
				this._IsConnected = false;
				this.RaiseConnectedChanged(false);
			}
		}

		/// <summary/>
		public override Boolean IsConnected
		{
			get { return this._IsConnected; }
		}

		/// <summary/>
		protected override Byte[] CallServerSync(Byte[] data)
		{
			return this._Server.CallFromClientInternal(data, this);
		}

		/// <summary/>
		internal void CallFromServerInternal(Byte[] data)
		{
			CallAsyncHelper.CallClientOrdered(_CallContext, () => data, e => CallbackFromServer(e), (o, exp) => Logger.Error(o, exp));
		}

		/// <summary/>
		internal Byte[] CallFromServerInternalDirect(Byte[] data)
		{
			// Wait blocks the server's call until the callback finishes, and an exception from the
			// callback surfaces from Wait.
			Task<byte[]> task = Task.Factory.StartNew((p) => CallbackFromServer((Byte[])p), data);
			task.Wait();
			return task.Result;
		}

		/// <summary/>
		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				this._Server.RemoveClientInternal(this);
				_CallContext.Dispose();
			}
		}
	}
}
