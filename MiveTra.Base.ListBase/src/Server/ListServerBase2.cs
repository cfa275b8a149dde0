/*
 * Holds a list's entries on the server and is the only place that changes them, whether the change
 * comes from a client request or from a derived list through DataChanged. Every change ends in
 * Apply, which updates _Entries, sends the change through every attached manager to the clients
 * marked active, and raises ListChanged. Row locks live in each stored entry's LockedBy field and
 * are checked before Remove and Modify. The TryLock and Unlock requests also change them, and so
 * does a client disconnecting. All shared state is guarded by _Sync, and the private helpers
 * expect the caller to hold it already.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MiveTra.Base.Logging;

namespace MiveTra.Base.ListBase.Server
{
    /// <summary>
    /// Base class of all list servers. The server holds the entries (of the server entry type) and is the
    /// only writer: clients send change requests (of the transfer entry type), the server applies them,
    /// enforces row locks and sends each change to the clients that have the list active.
    /// </summary>
    /// <typeparam name="TServerEntry">Type of the entries stored by the server.</typeparam>
    /// <typeparam name="TClientEntry">Type of the entries sent to and received from the clients.</typeparam>
    public abstract class ListServerBase2<TServerEntry, TClientEntry> : IListServerInternal
        where TServerEntry : class, IListServerEntryBase
        where TClientEntry : ListEntryBase
    {
        #region Fields

        /// <summary>
        /// Key (and format string) of a row locked by another client: {0} row, {1} host, {2} process, {3} client id.
        /// </summary>
        protected const string LockedByOtherClientKey = "Row {0} is locked by {2} on {1} ({3})";

        /// <summary>
        /// Key (and format string) of a row that does not exist: {0} row.
        /// </summary>
        protected const string RowNotFoundKey = "Row {0} not found";

        /// <summary>
        /// Guards _Entries, _Managers and _ActiveClients. Apply, SyncClient, NotifyActiveClients
        /// and NotifyChange do not lock, so every caller takes this lock before calling them.
        /// </summary>
        private readonly object _Sync = new object();
        /// <summary>
        /// Stored entries in list order. They are matched by Id everywhere, and each entry's
        /// LockedBy holds its row lock.
        /// </summary>
        private readonly List<TServerEntry> _Entries = new List<TServerEntry>();
        /// <summary>
        /// Every attached manager is asked to deliver each notification, so a message goes out once
        /// per manager.
        /// </summary>
        private readonly List<IListServerManager> _Managers = new List<IListServerManager>();
        /// <summary>
        /// Clients that receive change notifications, keyed by ClientId. Each value is a
        /// ClientInfoCopy built when the client became active.
        /// </summary>
        private readonly Dictionary<Guid, IClientInfo> _ActiveClients = new Dictionary<Guid, IClientInfo>();
        private readonly ParameterConfigCollection _ParameterConfig = new ParameterConfigCollection();
        private readonly List<ViewConfig> _Views = new List<ViewConfig>();

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance; the parameter config is filled from the [Parameter] properties of
        /// <typeparamref name="TClientEntry"/>.
        /// </summary>
        /// <param name="name">Name of the list</param>
        protected ListServerBase2(string name)
        {
            // An empty name is rejected too, with the same ArgumentNullException.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            Name = name;
            Logger = LogManager.GetLogger(GetType());
            // This runs before the derived constructor body, so a derived list can still add or
            // replace configs afterwards.
            ParameterConfigHelper.FillFrom(typeof(TClientEntry), _ParameterConfig);
        }

        #endregion

        #region Configuration

        protected ILogger Logger { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Columns of the list; a derived list may add or replace configs in its constructor.
        /// </summary>
        public ParameterConfigCollection ParameterConfig
        {
            get { return _ParameterConfig; }
        }

        IEnumerable<ParameterConfigBase> IListServer.ParameterConfig
        {
            get { return _ParameterConfig; }
        }

        /// <summary>
        /// Views of the list; a derived list adds them in its constructor.
        /// </summary>
        public IList<ViewConfig> Views
        {
            get { return _Views; }
        }

        IEnumerable<ViewConfig> IListServer.Views
        {
            get { return _Views; }
        }

        public Type EntryType
        {
            get { return typeof(TServerEntry); }
        }

        public Type TransferEntryType
        {
            get { return typeof(TClientEntry); }
        }

        /// <summary>
        /// With None, CheckLocks and ExecuteLocking let every request through, and AutoLock and
        /// AutoUnlock are ignored.
        /// </summary>
        public ServerLockingMode LockingMode { get; protected set; }

        /// <summary>
        /// Snapshot of the stored entries, in list order.
        /// </summary>
        public TServerEntry[] Entries
        {
            get
            {
                lock (_Sync)
                {
                    // The copy is made under the lock, so callers can enumerate it while other
                    // threads change the list.
                    return _Entries.ToArray();
                }
            }
        }

        #endregion

        #region Mapping entries

        /// <summary>
        /// Maps client entries to server entries (Add/Insert give them new ids).
        /// </summary>
        protected abstract IEnumerable<TServerEntry> MapClientToServerObjects(EntryDataChangeType changeType,
            IEnumerable<TClientEntry> entries, IEnumerable<TClientEntry> entriesOld, out IEnumerable<TServerEntry> mappedEntriesOld);

        /// <summary>
        /// Maps server entries to the entries sent to the clients.
        /// </summary>
        protected abstract IEnumerable<TClientEntry> MapServerToClientObjects(IEnumerable<TServerEntry> entries);

        private TClientEntry[] ToClient(IEnumerable<TServerEntry> entries)
        {
            var mapped = MapServerToClientObjects(entries);
            // A null mapping counts as no entries, which keeps replies and notifications non-null.
            return mapped != null ? mapped.ToArray() : new TClientEntry[0];
        }

        #endregion

        #region Events and hooks

        /// <summary>
        /// Raised after each change of the entries (sender is the list).
        /// </summary>
        public event EventHandler<ServerListChangedEventArgs> ListChanged;

        /// <summary>
        /// This does nothing here. A derived list overrides it to persist its entries.
        /// </summary>
        public virtual void DoAutoSave(IAutoSaveManager manager)
        {
        }

        /// <summary>
        /// This does nothing here. A derived list overrides it to restore its entries.
        /// </summary>
        public virtual void DoAutoRestore(IAutoSaveManager manager)
        {
        }

        /// <summary>
        /// Returns the text of a localization key for the culture; null (the default) leaves the text unset.
        /// </summary>
        protected virtual string Localize(string key, CultureInfo culture)
        {
            // A null result leaves LocalizedText unset. For enum values, ExecuteLocalized then
            // falls back to the raw value's text.
            return null;
        }

        /// <summary>
        /// Executes a custom action sent by a client; the default does nothing and returns null.
        /// </summary>
        protected virtual CustomActionData OnCustomAction(CustomActionData data)
        {
            return null;
        }

        /// <summary>
        /// Sends custom data to all clients that have the list active (arrives at <c>IListClient.OnServerInform</c>).
        /// </summary>
        protected void InformClients(CustomActionData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // The lock keeps the set of recipients and managers steady while the data is sent.
            lock (_Sync)
            {
                NotifyActiveClients(data);
            }
        }

        #endregion

        #region Server-side changes

        /// <summary>
        /// Applies a change made by the server itself, sends it to the active clients and raises
        /// <see cref="ListChanged"/>. Add appends, Insert puts the entries before the first entry of
        /// <paramref name="entriesOld"/>, Remove and Modify match by id, Clear empties the list and Sync
        /// replaces all entries.
        /// </summary>
        protected void DataChanged(EntryDataChangeType changeType, IEnumerable<TServerEntry> entries,
            IEnumerable<TServerEntry> entriesOld, IEnumerable<TServerEntry> mappedEntriesOld)
        {
            lock (_Sync)
            {
                long? id = null;
                // For Insert, the first entry of entriesOld is the anchor. Only its Id is used,
                // and Apply throws if no stored entry has that Id.
                if (changeType == EntryDataChangeType.Insert)
                {
                    var before = entriesOld != null ? entriesOld.FirstOrDefault() : null;
                    if (before == null)
                    {
                        throw new ArgumentException("Insert needs the entry to insert before in entriesOld!", "entriesOld");
                    }
                    id = before.Id;
                }
                // When mappedEntriesOld is given, it goes to ListChanged in place of entriesOld. A
                // null entries argument becomes an empty array, so Clear can be passed null.
                Apply(changeType, entries != null ? entries.ToArray() : new TServerEntry[0], id, mappedEntriesOld ?? entriesOld);
            }
        }

        #endregion

        #region Managers and clients

        internal void AttachManager(IListServerManager manager)
        {
            lock (_Sync)
            {
                // Attaching the same manager twice is ignored, so clients are not notified twice.
                if (!_Managers.Contains(manager))
                {
                    _Managers.Add(manager);
                }
            }
        }

        void IListServerInternal.DetachManager(IListServerManager manager)
        {
            lock (_Sync)
            {
                _Managers.Remove(manager);
            }
        }

        void IListServerInternal.SyncClient(IClientInfo clientInfo)
        {
            lock (_Sync)
            {
                // This sends the whole current list to this one client, whether or not it is
                // active.
                SyncClient(clientInfo);
            }
        }

        void IListServerInternal.ActiveChanged(IClientInfo clientInfo, bool active, bool forceSync)
        {
            if (clientInfo == null)
            {
                throw new ArgumentNullException("clientInfo");
            }
            lock (_Sync)
            {
                if (active)
                {
                    // A client that becomes active for the first time always gets a full Sync. A
                    // client that is already active gets one only when forceSync is set.
                    var isNew = !_ActiveClients.ContainsKey(clientInfo.ClientId);
                    if (isNew)
                    {
                        _ActiveClients.Add(clientInfo.ClientId, new ClientInfoCopy(clientInfo));
                    }
                    if (isNew || forceSync)
                    {
                        SyncClient(clientInfo);
                    }
                }
                else
                {
                    // Deactivation only stops notifications. Row locks held by the client stay in
                    // place.
                    _ActiveClients.Remove(clientInfo.ClientId);
                }
            }
        }

        void IListServerInternal.ClientChanged(IClientInfo clientInfo, bool connected)
        {
            // Only a disconnect is handled. Connect events and a null client are ignored.
            if (clientInfo == null || connected)
            {
                return;
            }
            lock (_Sync)
            {
                // A leaving client is no longer notified and its row locks are released.
                _ActiveClients.Remove(clientInfo.ClientId);
                // The matches are materialized first because LockedBy is changed in the loop
                // below.
                var released = _Entries.Where(p => p.LockedBy != null && p.LockedBy.ClientId == clientInfo.ClientId).ToArray();
                foreach (var entry in released)
                {
                    entry.LockedBy = null;
                }
                if (released.Length > 0)
                {
                    // Remaining clients get the unlocked rows as a Modify. NotifyChange is used
                    // instead of Apply, so ListChanged is not raised.
                    NotifyChange(EntryDataChangeType.Modify, released, null);
                }
            }
        }

        private void SyncClient(IClientInfo clientInfo)
        {
            // Always a full Sync of all stored entries, mapped to client entries under the
            // caller's lock.
            var data = new InternalListActionData(new EntryData(EntryDataChangeType.Sync, ToClient(_Entries)));
            // The loop runs over a copy of the managers.
            foreach (var manager in _Managers.ToArray())
            {
                manager.NotifyClient(Name, data, new[] { clientInfo });
            }
        }

        private void NotifyActiveClients(ActionData data)
        {
            var clients = _ActiveClients.Values.ToArray();
            // With no active clients, the managers are not called at all.
            if (clients.Length == 0)
            {
                return;
            }
            foreach (var manager in _Managers.ToArray())
            {
                manager.NotifyClient(Name, data, clients);
            }
        }

        #endregion

        #region Requests of the clients

        ActionData IListServerInternal.OnExecuteFunc(ActionData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (Logger.IsDebugEnabled)
            {
                Logger.DebugFormat("OnExecuteFunc: {0} - {1} from {2}", Name, data, data.ClientId);
            }

            var listAction = data as InternalListActionData;
            if (listAction != null)
            {
                try
                {
                    // A failure is logged and sent back inside the reply, carrying the exception,
                    // instead of being thrown to the caller.
                    return new InternalListActionData(Execute(listAction.Data, data));
                }
                catch (Exception ex)
                {
                    Logger.Warn("OnExecuteFunc: " + listAction, ex);
                    return new InternalListActionData(listAction.Data, ex);
                }
            }

            var multiAction = data as InternalListMultiActionData;
            if (multiAction != null)
            {
                try
                {
                    // Each item runs through Execute under its own lock. If one item throws, the
                    // rest are skipped, but earlier items are already applied and broadcast. The
                    // reply then carries the original data and the exception.
                    var results = new List<EntryData>();
                    foreach (var item in multiAction.Data)
                    {
                        results.Add(Execute(item, data));
                    }
                    return new InternalListMultiActionData(results);
                }
                catch (Exception ex)
                {
                    Logger.Warn("OnExecuteFunc: " + multiAction, ex);
                    return new InternalListMultiActionData(multiAction.Data, ex);
                }
            }

            var lockingData = data as InternalListLockingData;
            if (lockingData != null)
            {
                // The locking data itself is returned, with TryLockResult filled in.
                return ExecuteSafe(lockingData, () => lockingData.TryLockResult = ExecuteLocking(lockingData));
            }

            var localizedData = data as InternalListLocalizedData;
            if (localizedData != null)
            {
                // The localized objects are filled in place and the same data is sent back.
                return ExecuteSafe(localizedData, () => ExecuteLocalized(localizedData));
            }

            var customData = data as CustomActionData;
            if (customData != null)
            {
                // The result of the override is returned unchanged, and that is null by default.
                return OnCustomAction(customData);
            }

            // Any other ActionData type is an error that reaches the caller as an exception.
            throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, "Unknown action data: {0}", data.GetType().FullName));
        }

        /// <summary>
        /// Runs the action and replies with the (filled) data, or with the exception.
        /// </summary>
        private ActionData ExecuteSafe(ActionData data, Action action)
        {
            try
            {
                action();
                // The request object, changed by the action, is the reply.
                return data;
            }
            catch (Exception ex)
            {
                Logger.Warn("OnExecuteFunc: " + data.GetType().Name, ex);
                // Failures come back as an ActionDataException wrapping the original exception.
                return new ActionDataException { ServerException = new ServerException("Exception on server-side! See inner exception for more details!", ex) };
            }
        }

        /// <summary>
        /// Applies one change request of a client and returns the reply (the stored entries as sent to the clients).
        /// </summary>
        private EntryData Execute(EntryData data, IClientInfo caller)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            lock (_Sync)
            {
                IEnumerable<TServerEntry> mappedOld;
                switch (data.ChangeType)
                {
                    case EntryDataChangeType.Sync:
                        // Sync only reads. It returns the whole list and changes nothing.
                        return new EntryData(EntryDataChangeType.Sync, ToClient(_Entries));

                    case EntryDataChangeType.Clear:
                        // Clear empties the list, broadcasts the change and raises ListChanged.
                        Apply(EntryDataChangeType.Clear, new TServerEntry[0], null, null);
                        return new EntryData(EntryDataChangeType.Clear);

                    case EntryDataChangeType.Add:
                    case EntryDataChangeType.Insert:
                        {
                            // Without entries one new (empty) entry is created.
                            var input = data.Entries != null ? data.Entries.Cast<TClientEntry>().ToArray() : new TClientEntry[] { null };
                            var mapped = MapClientToServerObjects(data.ChangeType, input, null, out mappedOld).ToArray();
                            foreach (var entry in mapped)
                            {
                                // With AutoLock set and locking enabled, the new rows start locked
                                // by the caller. Otherwise they start unlocked, whatever the
                                // mapping put there.
                                entry.LockedBy = data.AutoLock == true && LockingMode != ServerLockingMode.None ? new ClientInfoCopy(caller) : null;
                            }
                            // data.Id is the anchor for Insert. The reply holds the new entries as
                            // sent to the clients, including their new ids.
                            return new EntryData(data.ChangeType, Apply(data.ChangeType, mapped, data.Id, null));
                        }

                    case EntryDataChangeType.Remove:
                        {
                            // Ids take precedence over the ids of Entries. Ids matching no stored
                            // entry are skipped silently.
                            var ids = data.Ids ?? (data.Entries != null ? data.Entries.Select(p => p.Id).ToArray() : new long[0]);
                            var removed = _Entries.Where(p => ids.Contains(p.Id)).ToArray();
                            // All locks are checked before anything is removed. One row locked by
                            // another client makes the whole request fail, and nothing is removed.
                            CheckLocks(removed, caller);
                            // When nothing matches, no broadcast is sent and no event is raised.
                            // The reply is then an empty id list.
                            if (removed.Length > 0)
                            {
                                Apply(EntryDataChangeType.Remove, removed, null, null);
                            }
                            // The reply lists only the ids that were actually removed.
                            return new EntryData(EntryDataChangeType.Remove, removed.Select(p => p.Id));
                        }

                    case EntryDataChangeType.Modify:
                        {
                            if (data.Entries == null)
                            {
                                throw new ArgumentException("Modify needs entries!");
                            }
                            var old = data.OrgEntries != null ? data.OrgEntries.Cast<TClientEntry>().ToArray() : null;
                            var mapped = MapClientToServerObjects(EntryDataChangeType.Modify, data.Entries.Cast<TClientEntry>().ToArray(), old, out mappedOld).ToArray();
                            var current = new TServerEntry[mapped.Length];
                            // Every target must exist before any lock is checked or anything is
                            // changed, so a missing id fails the request without side effects.
                            for (int i = 0; i < mapped.Length; i++)
                            {
                                current[i] = _Entries.FirstOrDefault(p => p.Id == mapped[i].Id);
                                if (current[i] == null)
                                {
                                    throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Entry {0} to modify not found!", mapped[i].Id));
                                }
                            }
                            CheckLocks(current, caller);
                            for (int i = 0; i < mapped.Length; i++)
                            {
                                // The server keeps the lock state; AutoLock/AutoUnlock change it.
                                var lockedBy = current[i].LockedBy;
                                if (LockingMode != ServerLockingMode.None)
                                {
                                    if (data.AutoLock == true)
                                    {
                                        lockedBy = new ClientInfoCopy(caller);
                                    }
                                    if (data.AutoUnlock == true)
                                    {
                                        lockedBy = null;
                                    }
                                }
                                mapped[i].LockedBy = lockedBy;
                            }
                            // mappedOld, the old state as mapped by the derived list, is passed on
                            // only to ListChanged.
                            return new EntryData(EntryDataChangeType.Modify, Apply(EntryDataChangeType.Modify, mapped, null, mappedOld));
                        }

                    default:
                        throw new NotSupportedException(String.Format(CultureInfo.InvariantCulture, "Unknown change type: {0}", data.ChangeType));
                }
            }
        }

        /// <summary>
        /// Applies a change to the stored entries, notifies the active clients and raises ListChanged.
        /// Must be called under the list lock.
        /// </summary>
        /// <returns>The entries as sent to the clients.</returns>
        private TClientEntry[] Apply(EntryDataChangeType changeType, TServerEntry[] entries, long? id, IEnumerable<TServerEntry> entriesOld)
        {
            switch (changeType)
            {
                case EntryDataChangeType.Sync:
                    _Entries.Clear();
                    _Entries.AddRange(entries);
                    break;
                case EntryDataChangeType.Clear:
                    _Entries.Clear();
                    break;
                case EntryDataChangeType.Add:
                    _Entries.AddRange(entries);
                    break;
                case EntryDataChangeType.Insert:
                    {
                        // A null id never matches, so Insert without an anchor also throws here.
                        var index = _Entries.FindIndex(p => p.Id == id);
                        if (index < 0)
                        {
                            throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Entry {0} to insert before not found!", id));
                        }
                        // The new entries go before the anchor. For example, with ids [1,2,3] and
                        // anchor 2, inserting 7 gives [1,7,2,3].
                        _Entries.InsertRange(index, entries);
                        break;
                    }
                case EntryDataChangeType.Remove:
                    foreach (var entry in entries)
                    {
                        // Every stored entry with that Id is removed.
                        _Entries.RemoveAll(p => p.Id == entry.Id);
                    }
                    break;
                case EntryDataChangeType.Modify:
                    foreach (var entry in entries)
                    {
                        var index = _Entries.FindIndex(p => p.Id == entry.Id);
                        if (index < 0)
                        {
                            throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "Entry {0} to modify not found!", entry.Id));
                        }
                        // The stored object is replaced with the new one, at the same position.
                        _Entries[index] = entry;
                    }
                    break;
            }

            // Clients are notified before ListChanged is raised, and both happen while the caller
            // holds _Sync.
            var clientEntries = NotifyChange(changeType, entries, id);

            var handler = ListChanged;
            if (handler != null)
            {
                // Handlers run with the list lock held and receive the server entries, not the
                // client entries.
                handler(this, new ServerListChangedEventArgs(new EntryData<IListServerEntryBase>(changeType, entries, id, entriesOld)));
            }
            return clientEntries;
        }

        /// <summary>
        /// Sends a change of the given entries to the active clients.
        /// </summary>
        private TClientEntry[] NotifyChange(EntryDataChangeType changeType, TServerEntry[] entries, long? id)
        {
            TClientEntry[] clientEntries = null;
            EntryData clientData;
            // Remove sends only ids and Clear sends no entries. Every other change type maps the
            // entries and includes the anchor id.
            if (changeType == EntryDataChangeType.Remove)
            {
                clientData = new EntryData(EntryDataChangeType.Remove, entries.Select(p => p.Id).ToArray());
            }
            else if (changeType == EntryDataChangeType.Clear)
            {
                clientData = new EntryData(EntryDataChangeType.Clear);
            }
            else
            {
                clientEntries = ToClient(entries);
                clientData = new EntryData(changeType, clientEntries, id);
            }
            NotifyActiveClients(new InternalListActionData(clientData));
            // This is null for Remove and Clear, because no client entries are mapped for them.
            return clientEntries;
        }

        #endregion

        #region Locking

        /// <summary>
        /// Throws a <see cref="LockingException"/> when one of the entries is locked by another client.
        /// </summary>
        private void CheckLocks(IEnumerable<TServerEntry> entries, IClientInfo caller)
        {
            if (LockingMode == ServerLockingMode.None)
            {
                return;
            }
            // The caller's own locks pass. Every conflicting row is collected, so the exception
            // reports all of them at once. The localized text uses a null culture.
            var conflicts = entries.Where(p => p.LockedBy != null && p.LockedBy.ClientId != caller.ClientId)
                .Select(p => CreateRowInfo(p.Id, p.LockedBy, LockedByOtherClientKey, null)).ToArray();
            if (conflicts.Length > 0)
            {
                throw new LockingException(new TryLockResult(false, conflicts));
            }
        }

        private TryLockResultRowInfo CreateRowInfo(long id, IClientInfo lockedBy, string key, CultureInfo culture)
        {
            // LocalizedText comes from Localize and is null by default. The key and the lock
            // holder are kept, so a later localized request can fill it in.
            var result = new LocalizedLockingResult(key, id, lockedBy) { LocalizedText = Localize(key, culture) };
            return new TryLockResultRowInfo { Id = id, LockedBy = lockedBy, LocalizedResult = result };
        }

        private TryLockResult ExecuteLocking(InternalListLockingData data)
        {
            if (LockingMode == ServerLockingMode.None)
            {
                // With locking off, every request succeeds and no rows are touched.
                return new TryLockResult(true);
            }
            // An unknown culture name throws here, and ExecuteSafe then turns that into an
            // exception reply.
            var culture = String.IsNullOrEmpty(data.CultureName) ? null : new CultureInfo(data.CultureName);
            var ids = data.Ids.ToArray();
            lock (_Sync)
            {
                var changed = new List<TServerEntry>();
                if (data.Action == InternalLockingAction.TryLock)
                {
                    // All or nothing: no row is locked while one of them is taken by another client.
                    var conflicts = new List<TryLockResultRowInfo>();
                    var rows = new List<TServerEntry>();
                    foreach (var id in ids)
                    {
                        var entry = _Entries.FirstOrDefault(p => p.Id == id);
                        if (entry == null)
                        {
                            // An id with no stored entry counts as a conflict, so the whole
                            // TryLock fails.
                            conflicts.Add(CreateRowInfo(id, null, RowNotFoundKey, culture));
                        }
                        else if (!data.Force && entry.LockedBy != null && entry.LockedBy.ClientId != data.ClientId)
                        {
                            // Force skips this check, so the caller takes over rows held by
                            // others. For example, if A holds row 2 and B tries to lock 2 and 3
                            // without Force, the request fails and nothing is locked. With Force,
                            // B gets both rows.
                            conflicts.Add(CreateRowInfo(id, entry.LockedBy, LockedByOtherClientKey, culture));
                        }
                        else
                        {
                            rows.Add(entry);
                        }
                    }
                    if (conflicts.Count > 0)
                    {
                        return new TryLockResult(false, conflicts);
                    }
                    foreach (var entry in rows)
                    {
                        // Rows the caller already holds are left as they are and are not broadcast
                        // again.
                        if (entry.LockedBy == null || entry.LockedBy.ClientId != data.ClientId)
                        {
                            // The request data serves as the client info of the new lock holder.
                            entry.LockedBy = new ClientInfoCopy(data);
                            changed.Add(entry);
                        }
                    }
                }
                else
                {
                    // Unlock frees the caller's rows among the ids, or all of its rows without ids.
                    foreach (var entry in _Entries)
                    {
                        // Only the caller's own locks are released. An empty id list releases
                        // every row the caller holds.
                        if (entry.LockedBy != null && entry.LockedBy.ClientId == data.ClientId && (ids.Length == 0 || ids.Contains(entry.Id)))
                        {
                            entry.LockedBy = null;
                            changed.Add(entry);
                        }
                    }
                }
                if (changed.Count > 0)
                {
                    // Lock changes are broadcast as Modify without raising ListChanged.
                    NotifyChange(EntryDataChangeType.Modify, changed.ToArray(), null);
                }
                // Success is also returned when nothing changed, such as an unlock of rows that
                // were never held.
                return new TryLockResult(true);
            }
        }

        #endregion

        #region Localization

        private void ExecuteLocalized(InternalListLocalizedData data)
        {
            var culture = data.Culture;
            foreach (var item in data.LocalizedObjects)
            {
                var header = item as LocalizedHeader;
                if (header != null)
                {
                    // Header texts are looked up by key only and may end up null.
                    header.LocalizedText = Localize(header.HeaderKey, culture);
                    continue;
                }
                var enumInfo = item as LocalizedEnumInfo;
                if (enumInfo != null)
                {
                    // The enum config is found by parameter name, ignoring case. Without one,
                    // every value falls back to its raw text.
                    var config = _ParameterConfig.OfType<ParameterEnumConfig>()
                        .FirstOrDefault(p => String.Equals(p.Name, enumInfo.ParameterName, StringComparison.OrdinalIgnoreCase));
                    foreach (var entry in enumInfo.Values)
                    {
                        var key = config != null ? config.GetLocalizationKeyFromValue(entry.Value) : null;
                        var text = key != null ? Localize(key, culture) : null;
                        // A value with no localized text shows its ToString result, so a null
                        // value stays null.
                        entry.LocalizedText = text ?? (entry.Value != null ? entry.Value.ToString() : null);
                    }
                    continue;
                }
                var lockingResult = item as LocalizedLockingResult;
                if (lockingResult != null)
                {
                    // The locking result is localized again with the culture of this request.
                    lockingResult.LocalizedText = Localize(lockingResult.Key, culture);
                }
            }
        }

        #endregion
    }
}
