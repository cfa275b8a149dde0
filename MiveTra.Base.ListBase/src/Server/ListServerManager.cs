using System;
using System.Collections.Generic;
using MiveTra.Base.ListBase.Contracts;
using MiveTra.Base.Services;

namespace MiveTra.Base.ListBase.Server
{
    /// <summary>
    /// This class manages servers.
    /// </summary>
    /// <remarks>
    /// You have to create the lists <strong>before</strong> starting the manager so the
    /// proconfigured communcication channel can be stated.
    /// </remarks>
    public sealed class ListServerManager : ListServerManagerBase, IDisposable
    {
        private Host _Host;

        /// <summary>
        /// Registers the server in the manager and sets it to be used by the manager/wcf channel
        /// </summary>
        /// <typeparam name="TServerEntry">Type of the sevrer entries</typeparam>
        /// <typeparam name="TClientEntry">Type of client entries</typeparam>
        /// <param name="list">List server to register</param>
        public override void RegisterList<TServerEntry, TClientEntry>(
            ListServerBase2<TServerEntry, TClientEntry> list)
        {
            // A non-null host means Start has run; lists added after that would not be part of the
            // channel the host set up, so registration is refused.
            if (_Host != null)
            {
                throw new InvalidOperationException("You must create the list " +
                    "before starting the manager!");
            }
            base.RegisterList(list);
        }

        /// <summary>
        /// Handles client connection to servers
        /// </summary>
        /// <param name="clientInfo">Client info</param>
        internal void ClientConnected(IClientInfo clientInfo)
        {
            /* send last call config settings to clients */
            SendConfigToClient(clientInfo);
        }

        /// <summary>
        /// Entry point for the channel layer, kept internal so connection changes cannot be
        /// reported from outside the assembly.
        /// </summary>
        internal void ClientChangedFromWcf(IClientInfo clientInfo, bool connected)
        {
            ClientChanged(clientInfo, connected);
        }

        protected override void NotifyClient(string listName, ActionData data, IClientInfo[] clients)
        {
            // The delegate is copied first so a handler removed on another thread between the
            // check and the call cannot cause a null call.
            var pHandler = OnInformClient;
            if (pHandler != null)
            {
                // Serialization happens only when a handler exists; with no subscriber the data is
                // dropped silently.
                var pData = Serializer.Serialize(data);
                pHandler(listName, pData, clients);
            }
        }

        protected override void NotifyClientAboutConfig(IEnumerable<ListConfig> col, IClientInfo clientInfo)
        {
            var pHandler = OnSendConfigToClient;
            if (pHandler != null)
            {
                var pData = Serializer.Serialize(new InternalListConfigActionData(
                    col));
                // The list name is null because the config message can hold settings for several
                // lists, and it goes only to the one client that connected.
                pHandler(null, pData, new IClientInfo[]{clientInfo});
            }
        }

        /// <summary>
        /// Event used by server, to inform clients
        /// </summary>
        internal event InformClientCallback OnInformClient;

        /// <summary>
        /// Event used by server, to inform clients about sort/filter configuration on startup only
        /// </summary>
        internal event InformClientCallback OnSendConfigToClient;

        /// <summary>
        /// Disposes the manager
        /// </summary>
        public void Dispose()
        {
            // The host is shut down before servers are detached, so no channel call reaches a
            // server after its manager link is gone.
            if (_Host != null)
            {
                _Host.Dispose();
            }
            _Host = null;
            if (_Lists.Count > 0)
            {
                foreach (IListServerInternal pServer in _Lists.Values)
                {
                    // Each registered server drops its reference to this manager; the list is then
                    // emptied, so registering again starts from nothing.
                    pServer.DetachManager(this);
                }
                _Lists.Clear();
            }
        }

        /// <summary>
        /// Starts the manager.
        /// </summary>
        /// <param name="appName">Name of the application that is used for the ListServers</param>
        /// <param name="instanceName">Instance name (only used if servers/manager instance name is null</param>
        /// <param name="bindingTimeouts">Timeout definitions; null to use defaults -> <see cref="BindingTimeouts.Default"/></param>
        public void Start(string appName = null, string instanceName = null,
            BindingTimeouts bindingTimeouts = null)
        {
            // Start may succeed only once per manager; Dispose clears the host.
            if (_Host != null)
            {
                throw new InvalidOperationException("Host is already started!");
            }
            _Host = new Host();
            // _Host is assigned before Host.Start, so if Start throws, the manager still counts as
            // started and a second Start call throws too.
            _Host.Start(this, appName, instanceName, bindingTimeouts);
        }

        /// <summary>
        /// Runs a client-requested action on the named list; the result is sent back to that
        /// client.
        /// </summary>
        internal ActionData ExecuteFuncFromWcf(string listName, ActionData data)
        {
            return ExecuteFunc(listName, data);
        }

        internal void SyncListToClientFromWcf(IClientInfo clientInfo)
        {
            SyncListToClient(clientInfo);
        }
    }
}
