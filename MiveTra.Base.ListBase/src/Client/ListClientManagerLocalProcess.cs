/*
 * Connects a client list manager to a server list manager in the same process, with no transport
 * between them. StartConnect connects at once if the server has started, otherwise it waits for
 * the server's Started event. Each call to a list sends a serialized and deserialized copy of the
 * data to the server and copies the reply back the same way. The connected notification and the
 * data notifications share one ordered call context, so their callbacks run in the order they were
 * queued.
 */
using System;

using MiveTra.Base.ListBase.Server;

namespace MiveTra.Base.ListBase.Client
{
    /// <summary>client list manager which is connected in a process</summary>
    public sealed class ListClientManagerLocalProcess : ListClientManagerBase
    {
        /// <summary>
        /// Shared by the connected callback and every NotifyClient call, so client-side callbacks
        /// keep their queuing order; disposed in Dispose.
        /// </summary>
        private readonly CallOrderedContext _CallContext = new CallOrderedContext();
        private ListServerManagerLocalProcess _ServerManager;
        private bool _IsConnected;

        /// <summary>client list manager which is connected to a local process server list manager</summary>
        public ListClientManagerLocalProcess(System.ComponentModel.ISynchronizeInvoke sync = null)
            : base(sync)
        {
        }

        /// <summary>start connect to the local process server</summary>
        public void StartConnect(ListServerManagerLocalProcess serverManager)
        {
            if (serverManager == null)
            {
                throw new ArgumentNullException("serverManager");
            }
            else
            {
                _ServerManager = serverManager;
                // Before the server starts, connecting is deferred to ServerManagerOnStarted.
                // Calling StartConnect again after connecting throws from ConnectToLocalServer.
                if (!_ServerManager.IsStarted)
                {
                    _ServerManager.Started += ServerManagerOnStarted;
                }
                else
                {
                    ConnectToLocalServer();
                }
            }
        }

        private void ConnectToLocalServer()
        {
            lock (this)
            {
                // The flag is set under the lock before AddClient, so a second connect attempt
                // throws instead of registering the client twice.
                if (_IsConnected)
                {
                    throw new InvalidOperationException("Client list manager is already connected to an server!");
                }

                _IsConnected = true;
                _ServerManager.AddClient(this);

                // OnConnectedChanged(true) is queued on the ordered context rather than raised
                // inline; an exception from it is only logged.
                CallAsyncHelper.CallClientOrdered<object>(_CallContext,
                    () => null,
                    p => OnConnectedChanged(true),
                    (o, exp) => Logger.Error(o, exp));
            }
        }

        private void ServerManagerOnStarted(object sender, EventArgs eventArgs)
        {
            //if the client was connected before the server was started, now there is sufficient time to connect it to the server
            ConnectToLocalServer();
        }

        internal void NotifyClient(string listName, ActionData data)
        {
            // List name and data are captured together so the queued callback gets both; failures
            // are logged, not thrown to the caller.
            CallAsyncHelper.CallClientOrdered(
                _CallContext,
                () => new
                {
                    Name = listName,
                    Data = data
                },
                e => OnInformData(e.Name, e.Data),
                (o, exp) => Logger.Error(o, exp));
        }

        /// <summary>wheather the client is connected</summary>
        public override bool IsConnected { get { return _IsConnected; } }

        /// <summary>send data to the list (connected to the channel) and wait return</summary>
        /// <param name="data">data to send</param>
        /// <returns>return action data from list</returns>
        protected override ActionData ExecuteListFunc(string listName, ActionData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            else
            {
                // Client identity is stamped on the caller's object before copying, so the copy
                // the server gets carries it.
                data.ClientId = ClientId;
                data.ClientHostName = ClientHostName;
                data.ClientProcessName = ClientProcessName;

                // simulate serialization
                byte[] bytes = Contracts.Serializer.Serialize(data);
                // The server works on this deserialized copy, not on the caller's instance.
                ActionData sendData = (ActionData)Contracts.Serializer.Deserialize(bytes);

                ActionData returnData = _ServerManager.ExecuteFuncInternal(listName, sendData);

                if (returnData != null)
                {
                    // simulate serialization
                    bytes = Contracts.Serializer.Serialize(returnData);
                    returnData = (ActionData)Contracts.Serializer.Deserialize(bytes);

                    // An exception the server put in the reply is rethrown here, on the calling
                    // thread.
                    if (returnData != null && returnData.ServerException != null)
                    {
                        throw returnData.ServerException;
                    }
                    else
                    {
                        return returnData;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>dispose</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // _ServerManager is still null if StartConnect was never called.
                if (_ServerManager != null)
                {
                    _ServerManager.RemoveClient(this);
                }

                _CallContext.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
