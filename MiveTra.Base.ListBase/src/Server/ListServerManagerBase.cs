using System;
using System.Collections.Generic;
using System.Linq;
using MiveTra.Base.Communication.Distributed;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using MiveTra.Base.Logging;

#if !NET_CF
using SystemEx = System;
#endif

namespace MiveTra.Base.ListBase.Server
{
    public abstract class ListServerManagerBase : IListServerManager
    {
        internal readonly Dictionary<String, IListServerInternal> _Lists = new Dictionary<String, IListServerInternal>(StringComparer.OrdinalIgnoreCase);

        protected abstract void NotifyClient(string listName, ActionData data, IClientInfo[] clients);

        protected ILogger Logger { get; private set; }

#if NET_CF
        private readonly object _SyncObject = new object();
#endif

        protected ListServerManagerBase()
        {
            Logger = LogManager.GetLogger(GetType());
        }

        public virtual void RegisterList<TServerEntry, TClientEntry>(ListServerBase2<TServerEntry, TClientEntry> list)
            where TServerEntry : class, IListServerEntryBase
            where TClientEntry : ListEntryBase
        {
            if(list == null)
			{
				throw new ArgumentNullException("list");
			}
            if(_Lists.ContainsKey(list.Name))
            {
                throw new ArgumentException("List is already registered");
            }
			if(Logger.IsInfoEnabled)
			{
				Logger.InfoFormat("RegisterList: {0}", list.Name);
			}
            list.AttachManager(this);
            _Lists.Add(list.Name, list);
        }

        protected void ClientChanged(IClientInfo clientInfo, bool connected)
        {
            if(Logger.IsInfoEnabled)
            {
                if(clientInfo != null)
                {
                    Logger.InfoFormat("ClientChanged: {0} - {1} - {2}, Connected: {3}", clientInfo.ClientId, clientInfo.ClientProcessName, clientInfo.ClientHostName, connected);
                }
                else
                {
                    Logger.InfoFormat("ClientChanged: Connected: {0}", connected);
                }
            }
            foreach(var item in _Lists)
            {
                item.Value.ClientChanged(clientInfo, connected);
            }
        }

        void IListServerManager.NotifyClient(string listName, ActionData data, IClientInfo[] clients)
        {
			if(Logger.IsDebugEnabled)
			{
                if(data != null)
                {
                    Logger.DebugFormat("NotifyClient (Base)): ListName: {0} - {1}", listName, data.GetType().FullName);
                }
                else
                {
                    Logger.DebugFormat("NotifyClient (Base): ListName: {0}", listName);
                }
			}
			NotifyClient(listName, data, clients);
        }

        protected virtual void SendConfigToClient(IClientInfo clientInfo)
        {
            var configData = AllListConfig;
            var clientData = new ListConfigCollection(configData);
            NotifyClientAboutConfig(clientData, clientInfo);
        }

        protected virtual void NotifyClientAboutConfig(IEnumerable<ListConfig> col, IClientInfo clientInfo)
        {
            IClientInfo[] clients = null;
            if(clientInfo != null)
            {
                clients = new IClientInfo[] { clientInfo };
            }
            if(Logger.IsInfoEnabled)
            {
                if(clientInfo != null)
                {
                    Logger.InfoFormat("NotifyClientAboutConfig: {0} - {1} - {2}, ConfigCount: {3}",
                        clientInfo.ClientId, clientInfo.ClientProcessName, clientInfo.ClientHostName,
                        col.Count());
                }
                else
                {
                    Logger.InfoFormat("NotifyClientAboutConfig: ConfigCount: {0}",
                        col.Count());
                }
            }

            NotifyClient(null, new InternalListConfigActionData(col), clients);
        }

        protected virtual IEnumerable<ListConfig> AllListConfig
        {
            get
            {
                return _Lists.Values.Select(pl => new ListConfig(pl)).ToArray();
            }
        }

        protected virtual void SyncListToClient(IClientInfo clientInfo)
        {
            foreach(var item in _Lists)
            {
                item.Value.SyncClient(clientInfo);
            }
        }

        protected virtual ActionData ExecuteFunc(string listName, ActionData data)
        {
            var configData = data as InternalListActiveChangedData;
            if(configData != null)
            {
                ActiveChanged(configData.ActiveLists, configData.ForceActiveLists, data);
                return null;
            }

            IListServerInternal theList;
            _Lists.TryGetValue(listName, out theList);
            if(theList != null)
            {
                return theList.OnExecuteFunc(data);
            }
            throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Could not find list '{0}'!", listName));
        }

        private void ActiveChanged(IEnumerable<String> activeLists, IEnumerable<String> forceActiveLists, IClientInfo clientInfo)
        {
            foreach(var list in _Lists)
            {
                var active = activeLists.Any(p => String.Equals(p, list.Key, StringComparison.OrdinalIgnoreCase));
                var forceActive = forceActiveLists.Any(p => String.Equals(p, list.Key, StringComparison.OrdinalIgnoreCase));
                list.Value.ActiveChanged(clientInfo, active, forceActive);
            }
        }

    }
}
