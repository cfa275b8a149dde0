/*
 * Keeps client-side lists in step with a server connection and reports back which lists are in
 * use. Server pushes enter through OnInformData: a message with a list name goes to every list of
 * that name, and a config message without a name goes to OnListConfig. OnListConfig matches each
 * config to user-registered lists and publishes a fresh _Lists array. RegisterList and
 * UnregisterList change the user lists under _ListConfigsSync, nesting _ListsSync inside it when
 * both are needed. Each possible change of active state queues a recompute on a chained task, and
 * that recompute sends the active list names through ExecuteListFunc. List callbacks and events go
 * through SyncCall to the ISynchronizeInvoke thread when one is supplied.
 */
namespace MiveTra.Base.ListBase.Client
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using MiveTra.Base.Logging;

    /// <summary>
    /// Derived classes supply IsConnected and the server call ExecuteListFunc, and feed server
    /// messages into OnInformData and connection changes into OnConnectedChanged.
    /// </summary>
    public abstract class ListClientManagerBase : IListClientManagerInternal, IClientInfo, IDisposable
    {
        protected ILogger Logger { get; private set; }

        /// <summary>
        /// When null, SyncCall runs callbacks on the calling thread; otherwise they are queued with
        /// BeginInvoke and run later on the target thread.
        /// </summary>
        private readonly ISynchronizeInvoke _Sync;
        /// <summary>
        /// Guards _ListConfigs, _UserRegistered and _ActiveLists together, so reads and writes of
        /// all three are consistent with each other.
        /// </summary>
        private readonly object _ListConfigsSync = new object();
        /// <summary>
        /// Stays null until the first config message, so a list registered before then is only
        /// recorded and gets its config in OnListConfig.
        /// </summary>
        private ListConfig[] _ListConfigs;
        /// <summary>
        /// Only lists handed in by the user; _Lists can also hold placeholder lists built by
        /// OnListConfig.
        /// </summary>
        private readonly List<IListClientManagerAccess> _UserRegistered = new List<IListClientManagerAccess>();

        private readonly object _ListsSync = new object();
        /// <summary>
        /// Always replaced as a whole array, never changed in place, so readers copy the reference
        /// under the lock and iterate outside it.
        /// </summary>
        private IListClient[] _Lists;

        private readonly object _ActiveChangedTaskSync = new object();
        /// <summary>
        /// Tail of the chain that runs active-state sends one after another; null after Dispose,
        /// which stops further chaining.
        /// </summary>
        private Task _ActiveChangedTask;

        /// <summary>
        /// Used as a set: keys are the lists whose active state has been reported to the server,
        /// values are always null.
        /// </summary>
        private Dictionary<IListClientManagerAccess, object> _ActiveLists = new Dictionary<IListClientManagerAccess, object>();

        protected ListClientManagerBase(ISynchronizeInvoke sync)
        {
            Logger = LogManager.GetLogger(this.GetType());
            // A completed empty task as the starting tail lets the first queued continuation run
            // at once.
            this._ActiveChangedTask = Task.Factory.StartNew(() => { });
            this._Sync = sync;
            ClientId = Guid.NewGuid();
            ClientHostName = Environment.MachineName;
            // Reading the main module can throw for some processes; the failure is logged and
            // ClientProcessName stays null instead of failing construction.
            try
            {
                System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess();
                // For example, module "app.exe" with process id 4242 gives "app.exe:4242".
                this.ClientProcessName = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", process.MainModule.ModuleName, process.Id);
            }
            catch (Exception ex)
            {
                Logger.Error("Could not get process information", ex);
            }
        }

        public Guid ClientId { get; private set; }
        public string ClientHostName { get; private set; }
        public string ClientProcessName { get; private set; }

        #region List config

        /// <summary>
        /// Applies a new config set, building a placeholder for each config no user list claims,
        /// then publishes the lists and forces a full active-state send.
        /// </summary>
        private void OnListConfig(IEnumerable<ListConfig> config)
        {
            // Materialized once because the sequence is read twice, for the log line and the loop.
            ListConfig[] configs = config.ToArray();
            if (Logger.IsDebugEnabled)
            {
                Logger.DebugFormat("OnListConfig: {0}", String.Join(" / ", configs.Select(p => p.Name)));
            }
            IListClientManagerAccess[] users;
            lock (this._ListConfigsSync)
            {
                this._ListConfigs = configs;
                // The user snapshot is taken under the same lock that stores the configs, so a
                // concurrent RegisterList either appears here or finds the new configs itself.
                users = this._UserRegistered.ToArray();
            }
            List<IListClient> llists = new List<IListClient>();
            foreach (ListConfig locConfig in configs)
            {
                // Several user lists may share one name, compared without case; each of them
                // receives the config.
                var locUsers = users.Where(p => string.Equals(p.Name, locConfig.Name, StringComparison.OrdinalIgnoreCase)).ToArray();
                if (!locUsers.Any())
                {
                    Type lt = typeof(ListClientBase<>);
                    // Builds the closed generic type from the config, e.g. EntryType Foo gives
                    // ListClientBase<Foo>, which must have a constructor taking the name.
                    Type lt2 = lt.MakeGenericType(new[] { locConfig.EntryType });
                    var list = (Activator.CreateInstance(lt2, new object[] { locConfig.Name }) as IListClientManagerAccess);
                    // The cast yields null when the created type does not implement the access
                    // interface; the exception then leaves _Lists unchanged, though _ListConfigs
                    // is already replaced.
                    if (list == null)
                    {
                        throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Invalid list-type! {0}", locConfig.EntryType));
                    }
                    // Placeholders start inactive, so CheckAndSendActiveChangedToServerInternal
                    // never adds them to _ActiveLists.
                    list.IsActive = false;
                    list.Init(this);
                    locUsers = new IListClientManagerAccess[] { list };
                }
                foreach (IListClientManagerAccess locUser in locUsers)
                {
                    locUser.SetConfig(locConfig);
                    var locClosure = locUser;
                    SyncCall(() => locClosure.RaiseListConnectedChanged(true));
                    llists.Add((IListClient)locUser);
                }
            }
            lock (this._ListsSync)
            {
                // Lists from the previous config that are missing from the new one drop out here.
                this._Lists = llists.ToArray();
            }
            // Runs directly rather than through the task chain; forceAll puts every already-active
            // list into forceSync so the server resends all of them.
            CheckAndSendActiveChangedToServer(true);
            SyncCall(() =>
            {
                // The handler is read when the queued action runs, so subscribers added in between
                // are included; they receive the same list collection just published.
                var lListsConnected = this.ListsConnected;
                if (lListsConnected != null)
                {
                    lListsConnected(this, new ListsConnectedEventArgs(llists));
                }
            });
        }

        /// <summary>
        /// Routes a server message: named messages go only to lists, and only an unnamed message
        /// can carry a new config.
        /// </summary>
        protected void OnInformData(string listName, ActionData data)
        {
            var internalListAction = data as InternalListActionData;
            if (Logger.IsInfoEnabled)
            {
                if (internalListAction != null)
                {
                    Logger.InfoFormat("OnInformData: {0} - {1}", listName, internalListAction);
                }
                else
                {
                    Logger.InfoFormat("OnInformData: {0} - {1}", listName, data != null ? data.GetType().FullName : "");
                }
            }
            if (!String.IsNullOrEmpty(listName))
            {
                IListClient[] locLists = null;
                lock (this._ListsSync)
                {
                    if (this._Lists != null)
                    {
                        // Every list whose name matches without case gets the data; the list is
                        // copied under the lock and notified outside it.
                        locLists = this._Lists.Where(p => string.Equals(p.Name, listName, StringComparison.OrdinalIgnoreCase)).ToArray();
                    }
                }
                if (locLists != null && locLists.Any())
                {
                    foreach (IListClient locList in locLists)
                    {
                        var locListClosure = locList;
                        if (internalListAction != null)
                        {
                            SyncCall(() => locListClosure.OnListChanged(internalListAction.Data));
                        }
                        else
                        {
                            var locListClosure2 = locList;
                            // Named messages that are neither list changes nor custom actions are
                            // logged above and otherwise ignored.
                            var customAction = data as CustomActionData;
                            if (customAction != null)
                            {
                                SyncCall(() => locListClosure2.OnServerInform(customAction));
                            }
                        }
                    }
                    return;
                }
                else
                {
                    Logger.WarnFormat("OnInformData: LIST '{0}' NOT FOUND!", listName);
                    return;
                }
            }
            // Unnamed messages are handled only when they carry config; anything else just
            // produces a warning.
            var internalListConfigAction = data as InternalListConfigActionData;
            if (internalListConfigAction != null)
            {
                OnListConfig(internalListConfigAction.Config);
                return;
            }
            Logger.WarnFormat("OnInformData: No listname specified!");
        }
        #endregion

        #region OnConnectedChanged

        public event EventHandler<ConnectedChangedEventArgs> ConnectedChanged;

        /// <summary>
        /// On disconnect, lists learn of it before the manager event, because both actions are
        /// queued in that order; on connect, lists are told later when OnListConfig runs.
        /// </summary>
        protected void OnConnectedChanged(bool isConnected)
        {
            if (Logger.IsInfoEnabled)
            {
                Logger.InfoFormat("RaiseConnectedChanged: {0}", isConnected);
            }
            if (!isConnected)
            {
                Action lAction = null;
                IListClientManagerAccess[] lists = null;
                lock (this._ListsSync)
                {
                    if (_Lists != null)
                    {
                        // Snapshot taken under the lock so the queued action does not see a later
                        // replacement of _Lists.
                        lists = this._Lists.Cast<IListClientManagerAccess>().ToArray();
                    }
                }
                if (lists != null)
                {
                    if (lAction == null)
                    {
                        lAction = () =>
                        {
                            foreach (IListClientManagerAccess user in lists)
                            {
                                user.RaiseListConnectedChanged(false);
                            }
                        };
                    }
                    SyncCall(lAction);
                }
            }
            SyncCall(() =>
            {
                if (ConnectedChanged != null)
                {
                    ConnectedChanged(this, new ConnectedChangedEventArgs(isConnected));
                }
            });
        }

        public abstract bool IsConnected { get; }
        #endregion

        #region ListChanged

        public event EventHandler<ListsConnectedEventArgs> ListsConnected;
        #endregion

        #region Add user

        /// <summary>
        /// Runs the action inline when no synchronizer exists; otherwise BeginInvoke queues it and
        /// returns without waiting for the action to run.
        /// </summary>
        private void SyncCall(Action action)
        {
            if (this._Sync == null)
            {
                if (action != null)
                {
                    action();
                }
            }
            else
            {
                this._Sync.BeginInvoke(action, null);
            }
        }

        /// <summary>
        /// Checks the user registration list under the same lock that RegisterList and
        /// UnregisterList use.
        /// </summary>
        internal bool ContainsUserList<TEntry>(ListClientBase<TEntry> list)
            where TEntry : ListEntryBase
        {
            lock (this._ListConfigsSync)
            {
                return this._UserRegistered.Contains(list);
            }
        }

        /// <summary>
        /// Init runs before the list is recorded; if no config has arrived yet, the method stops
        /// after recording and OnListConfig finishes the setup later.
        /// </summary>
        public void RegisterList<TEntry>(ListClientBase<TEntry> list)
            where TEntry : ListEntryBase
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            if (Logger.IsInfoEnabled)
            {
                Logger.InfoFormat("RegisterList: {0}", list.Name);
            }
            IListClientManagerAccess locUser = list;
            locUser.Init(this);
            ListConfig locConfig = null;
            lock (this._ListConfigsSync)
            {
                this._UserRegistered.Add(list);

                if (this._ListConfigs != null)
                {
                    locConfig = this._ListConfigs.FirstOrDefault(p => string.Equals(p.Name, list.Name, StringComparison.OrdinalIgnoreCase));
                }
            }
            if (locConfig != null)
            {
                Action lAction = null;
                locUser.SetConfig(locConfig);
                var locClosureUser = locUser;
                SyncCall(() => locClosureUser.RaiseConnectedChanged(true));
                SyncCall(() => locClosureUser.RaiseListConnectedChanged(true));
                IListClientManagerAccess alreadyActiveList;
                lock (this._ListsSync)
                {
                    var locList = new List<IListClient>();
                    if (this._Lists != null)
                    {
                        locList.AddRange(this._Lists);
                    }
                    // Searched before the new list is added, so the list never finds itself; only
                    // a same-named list that is active and already synchronized counts.
                    alreadyActiveList = locList.Cast<IListClientManagerAccess>().FirstOrDefault(p => string.Equals(p.Name, list.Name, StringComparison.OrdinalIgnoreCase) && p.IsActive && p.ListIsSynchronized);
                    locList.Add(list);
                    this._Lists = locList.ToArray();
                }
                // Copying from another list happens only with a synchronizer; without one the list
                // always fetches from the server.
                if (alreadyActiveList != null && this._Sync != null)
                {
                    // An anderen Client-Manager regristrieren
                    if (lAction == null)
                    {
                        lAction = () => locUser.SyncFromOtherList(alreadyActiveList);
                    }
                    SyncCall(lAction);
                }
                else
                {
                    // Liste vom Server holen.
                    list.ServerListTrySync();
                }
                // Queued on the task chain, so the server call does not run on the registering
                // caller's thread.
                CheckAndSendActiveChangedToServerAsync(list.Name);
            }
        }

        /// <summary>
        /// Removes the list from both collections, detaches it with Init(null) and tells it the
        /// connection is gone.
        /// </summary>
        public void UnregisterList<TEntry>(ListClientBase<TEntry> list)
            where TEntry : ListEntryBase
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            if (Logger.IsInfoEnabled)
            {
                Logger.InfoFormat("UnregisterList: {0}", list.Name);
            }
            IListClientManagerAccess locUser = list;
            lock (this._ListConfigsSync)
            {
                if (this._UserRegistered.Contains(list))
                {
                    this._UserRegistered.Remove(list);
                }
                // Lock order here is _ListConfigsSync, then _ListsSync.
                lock (this._ListsSync)
                {
                    if (this._Lists != null && this._Lists.Contains(list))
                    {
                        var newList = new List<IListClient>();
                        newList.AddRange(this._Lists);
                        newList.Remove(list);
                        this._Lists = newList.ToArray();
                    }
                }
            }
            locUser.Init(null);
            SyncCall(() => locUser.RaiseConnectedChanged(false));
            SyncCall(() => locUser.RaiseListConnectedChanged(false));
            // The recompute drops the list from _ActiveLists because it is no longer in
            // _UserRegistered, which changes the sent name set.
            CheckAndSendActiveChangedToServerAsync(list.Name);
        }
        #endregion

        #region ActionData

        /// <summary>
        /// Called with a null list name for manager-level messages such as the active-list update.
        /// </summary>
        protected abstract ActionData ExecuteListFunc(string listName, ActionData data);

        ActionData IListClientManagerInternal.ExecuteFunc(string listName, ActionData data)
        {
            return this.ExecuteListFunc(listName, data);
        }
        #endregion

        #region ActiveChanged

        void IListClientManagerInternal.ActiveChanged(string listName)
        {
            CheckAndSendActiveChangedToServerAsync(listName);
        }

        /// <summary>
        /// Every call appends one continuation, so recomputes run one at a time in call order; each
        /// reads the current state, and listName is only logged.
        /// </summary>
        private void CheckAndSendActiveChangedToServerAsync(string listName)
        {
            Logger.InfoFormat("ActiveChangedAsync called: {0}", listName);
            lock (_ActiveChangedTaskSync)
            {
                if(this._ActiveChangedTask !=  null)
                {
                    this._ActiveChangedTask = this._ActiveChangedTask.ContinueWith(p =>
                    {
                        this.CheckAndSendActiveChangedToServer(false);
                    });
                }
            }
        }

        /// <summary>
        /// Exceptions are logged and never rethrown, so a failed send neither breaks OnListConfig
        /// nor faults the task chain.
        /// </summary>
        private void CheckAndSendActiveChangedToServer(bool forceAll)
        {
            try
            {
                CheckAndSendActiveChangedToServerInternal(forceAll);
            }
            catch (Exception ex)
            {
                Logger.Error("CheckAndSendActiveChangedToServer", ex);
            }
        }

        internal bool ContainsActiveList<TEntry>(ListClientBase<TEntry> list)
            where TEntry : ListEntryBase
        {
            lock (_ListConfigsSync)
            {
                return _ActiveLists.ContainsKey(list);
            }
        }

        /// <summary>
        /// Relocking _ListConfigsSync is allowed because the monitor is re-entrant for the thread
        /// that already holds it.
        /// </summary>
        private void RemoveFromActiveLists(IListClientManagerAccess list)
        {
            lock (_ListConfigsSync)
            {
                if (_ActiveLists.ContainsKey(list))
                {
                    _ActiveLists.Remove(list);
                }
            }
        }

        /// <summary>
        /// Brings _ActiveLists up to date with the active user lists and sends the full active name
        /// set when it differs from the last one sent or when some list must resync.
        /// </summary>
        private void CheckAndSendActiveChangedToServerInternal(bool forceAll)
        {
            Dictionary<string, object> sentActive = new Dictionary<string,object>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, object> active = new Dictionary<string,object>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, object> forceSync = new Dictionary<string,object>(StringComparer.OrdinalIgnoreCase);
            lock (this._ListConfigsSync)
            {
                // Names reported last time are captured before _ActiveLists changes below.
                foreach (IListClientManagerAccess locAlreadySent in this._ActiveLists.Keys)
                {
                    sentActive[locAlreadySent.Name] = null;
                }

                // ToList is needed because removing keys while enumerating the dictionary would
                // throw.
                foreach (var locStale in this._ActiveLists.Keys.Where(p => !this._UserRegistered.Contains(p)).ToList())
                {
                    RemoveFromActiveLists(locStale);
                }

                foreach (var locLists in this._UserRegistered)
                {
                    if (locLists.IsActive)
                    {
                        // A list that has just become active is always force-synced; an
                        // already-reported list is force-synced only when forceAll is true.
                        if (!this._ActiveLists.ContainsKey(locLists))
                        {
                            this._ActiveLists.Add(locLists, null);
                            forceSync[locLists.Name] = null;
                        }
                        else if (forceAll)
                        {
                            forceSync[locLists.Name] = null;
                        }
                    }
                    else if (this._ActiveLists.ContainsKey(locLists))
                    {
                        this._ActiveLists.Remove(locLists);
                    }
                }

                foreach (var locLists in this._ActiveLists.Keys)
                {
                    active[locLists.Name] = null;
                }
            }
            {
                bool changed = false;
                // Both sides are name sets, so equal counts plus every name found means equal
                // sets; e.g. sent {A,B} and now {A,C}: counts match, C is missing, so changed.
                if (active.Count != sentActive.Count)
                {
                    changed = true;
                }
                else
                {
                    foreach (var name in active.Keys)
                    {
                        if (!sentActive.ContainsKey(name))
                        {
                            changed = true;
                            break;
                        }
                    }
                }
                // A send can happen with an unchanged name set, e.g. a second list named A turns
                // active while another A is already reported: A lands in forceSync.
                if (changed || forceSync.Count > 0)
                {
                    if (Logger.IsInfoEnabled)
                    {
                        Logger.InfoFormat("CheckAndSendActiveChangedToServer: '{0}' - changed: {1}, forceSync: {2}",
                            String.Join("; ", active.Keys.ToArray()),
                            changed,
                            String.Join("; ", forceSync.Keys.ToArray()));
                    }
                    // Runs outside the lock; the server receives every active name plus the names
                    // that must resync.
                    this.ExecuteListFunc(null, new InternalListActiveChangedData(active.Keys.ToArray(), forceSync.Keys.ToArray()));
                }
            }
        }
        #endregion
        #region IDisposable

        /// <summary>
        /// Standard Finalizer
        /// </summary>
        ~ListClientManagerBase()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Releases the resources of the manager.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Waits for pending active-state notifications and releases the task.
        /// </summary>
        /// <param name="disposing">True when the resources should be disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path acts; the finalizer call passes false and does
            // nothing.
            if (disposing)
            {
                Task lActiveChangedTask;
                lock (this._ActiveChangedTaskSync)
                {
                    lActiveChangedTask = this._ActiveChangedTask;
                    // Nulling the tail under the lock makes later
                    // CheckAndSendActiveChangedToServerAsync calls skip chaining.
                    this._ActiveChangedTask = null;
                }
                if (lActiveChangedTask != null)
                {
                    // Blocks until every queued active-state send has finished before the task is
                    // disposed.
                    lActiveChangedTask.Wait();
                    lActiveChangedTask.Dispose();
                }
            }
        }
        #endregion
    }
}
