/*
 * Keeps a locked list of entries that changes only through ApplyChange, which is fed by server
 * notifications, a Sync reply or another list's entries. Each change raises ListChanging before it
 * and ListChanged after it, both outside the lock. A client manager attaches itself through
 * IListClientManagerAccess.Init, passes configuration with SetConfig and forwards its connection
 * state. Every request, lock and custom action goes through that owner's ExecuteFunc, keyed by the
 * list name, and throws while no owner is attached. Replies are unwrapped into typed entries or
 * ids, and a missing reply gives an empty result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace MiveTra.Base.ListBase.Client
{
    /// <summary>
    /// Client side of one server list: a mirror of the server's entries that follows the server's
    /// notifications, and the requests that ask the server to change the list. The server is the only
    /// writer: the requests return the server's reply, the mirror changes when the notification arrives.
    /// </summary>
    /// <typeparam name="TEntry">Type of the entries sent by the server.</typeparam>
    public class ListClientBase<TEntry> : IListClientManagerAccess
        where TEntry : ListEntryBase
    {
        #region Fields

        /// <summary>
        /// Guards _Entries. Another list also takes this lock when it copies these entries in
        /// SyncFromOtherList.
        /// </summary>
        private readonly object _Sync = new object();
        private readonly List<TEntry> _Entries = new List<TEntry>();
        /// <summary>
        /// A read-only view over _Entries itself, not a copy, so readers see each change and do not
        /// take _Sync.
        /// </summary>
        private readonly ReadOnlyCollection<TEntry> _ServerList;
        private IListClientManagerInternal _Owner;
        private bool _IsActive = true;
        private IEnumerable<ParameterConfigBase> _ParameterConfig;
        private IEnumerable<ViewConfig> _Views;
        /// <summary>
        /// Stays typeof(TEntry) until SetConfig replaces it with the configured entry type.
        /// </summary>
        private Type _EntryType = typeof(TEntry);

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of this class
        /// </summary>
        /// <param name="name">Name of the server list</param>
        public ListClientBase(string name)
        {
            // An empty name is rejected too, with the same exception type.
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            Name = name;
            _ServerList = new ReadOnlyCollection<TEntry>(_Entries);
        }

        #endregion

        #region Properties

        public string Name { get; private set; }

        public IEnumerable<ParameterConfigBase> ParameterConfig
        {
            get { return _ParameterConfig; }
        }

        public IEnumerable<ViewConfig> Views
        {
            get { return _Views; }
        }

        public Type EntryType
        {
            get { return _EntryType; }
        }

        public ServerLockingMode LockingMode { get; private set; }

        public object Tag { get; set; }

        /// <summary>
        /// The entries as last sent by the server (read only).
        /// </summary>
        public IList ServerList
        {
            get { return _ServerList; }
        }

        /// <summary>
        /// The owning manager, which identifies this client at the server.
        /// </summary>
        public IClientInfo ClientInfo
        {
            get { return _Owner; }
        }

        public bool IsConnected
        {
            get
            {
                // Reports false for any owner that is not a ListClientManagerBase.
                var manager = _Owner as ListClientManagerBase;
                return manager != null && manager.IsConnected;
            }
        }

        public bool IsListConnected { get; private set; }

        public bool IsActive
        {
            get { return _IsActive; }
            set
            {
                // Setting the same value again does nothing, so the owner hears only about real
                // changes.
                if (_IsActive == value)
                {
                    return;
                }
                _IsActive = value;
                // Deactivating marks the entries as unsynchronized, because OnListChanged drops
                // notifications while the list is inactive.
                if (!value)
                {
                    ListIsSynchronized = false;
                }
                var owner = _Owner;
                if (owner != null)
                {
                    owner.ActiveChanged(Name);
                }
            }
        }

        public bool ListIsSynchronized { get; private set; }

        #endregion

        #region Events

        public event EventHandler<ConnectedChangedEventArgs> ConnectedChanged;

        public event EventHandler<ListConnectedEventArgs> ListConnectedChanged;

        public event EventHandler<ListChangedEventArgs> ListChanging;

        public event EventHandler<ListChangedEventArgs> ListChanged;

        public event EventHandler<CustomActionCallbackEventArgs> CustomActionCallback;

        #endregion

        #region Manager access

        /// <summary>
        /// Replaces any previous owner and moves the ConnectedChanged subscription with it, so only
        /// the current owner's events are forwarded. Passing null detaches the list.
        /// </summary>
        void IListClientManagerAccess.Init(IListClientManagerInternal owner)
        {
            if (_Owner != null)
            {
                _Owner.ConnectedChanged -= OwnerConnectedChanged;
            }
            _Owner = owner;
            if (_Owner != null)
            {
                _Owner.ConnectedChanged += OwnerConnectedChanged;
            }
        }

        private void OwnerConnectedChanged(object sender, ConnectedChangedEventArgs e)
        {
            ((IListClientManagerAccess)this).RaiseConnectedChanged(e.Connected);
        }

        void IListClientManagerAccess.SetConfig(ListConfig pl)
        {
            if (pl == null)
            {
                throw new ArgumentNullException("pl");
            }
            _ParameterConfig = pl.ParameterConfig;
            _Views = pl.Views;
            // From here on EntryType reports the configured type instead of TEntry.
            _EntryType = pl.EntryType;
            LockingMode = pl.LockingMode;
        }

        void IListClientManagerAccess.RaiseConnectedChanged(bool isConnected)
        {
            var handler = ConnectedChanged;
            if (handler != null)
            {
                handler(this, new ConnectedChangedEventArgs(isConnected));
            }
        }

        void IListClientManagerAccess.RaiseListConnectedChanged(bool isConnected)
        {
            // Set before the handlers run, so they read the new value.
            IsListConnected = isConnected;
            var handler = ListConnectedChanged;
            if (handler != null)
            {
                handler(this, new ListConnectedEventArgs(this, isConnected));
            }
        }

        /// <summary>
        /// Copies the entries of a list that is already active and applies them as a Sync, so this
        /// list becomes synchronized without a server call. A list of the same type is read under
        /// its own lock; any other list is read through ServerList. Each entry is cloned before it
        /// is used.
        /// </summary>
        void IListClientManagerAccess.SyncFromOtherList(IListClientManagerAccess alreadyActiveList)
        {
            if (alreadyActiveList == null)
            {
                throw new ArgumentNullException("alreadyActiveList");
            }
            ListEntryBase[] entries;
            var other = alreadyActiveList as ListClientBase<TEntry>;
            if (other != null)
            {
                lock (other._Sync)
                {
                    entries = other._Entries.Select(p => (ListEntryBase)p.Clone()).ToArray();
                }
            }
            else
            {
                entries = alreadyActiveList.ServerList.Cast<ListEntryBase>().Select(p => (ListEntryBase)p.Clone()).ToArray();
            }
            ApplyChange(new EntryData(EntryDataChangeType.Sync, entries));
        }

        #endregion

        #region Changes from the server

        /// <summary>
        /// Applies a change sent by the server; ignored while the list is inactive.
        /// </summary>
        public void OnListChanged(EntryData data)
        {
            // An inactive list keeps its old entries, and ListIsSynchronized stays false until a
            // Sync is applied.
            if (!IsActive)
            {
                return;
            }
            ApplyChange(data);
        }

        private void ApplyChange(EntryData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Both events share one args object. ListChanging runs while the old entries are still
            // in place, and both handlers run outside the lock.
            var args = new ListChangedEventArgs(this, data);
            var changing = ListChanging;
            if (changing != null)
            {
                changing(this, args);
            }
            // The cast throws before anything changes if the entries are not TEntry. Null Entries
            // count as empty.
            var entries = data.Entries != null ? data.Entries.Cast<TEntry>().ToArray() : new TEntry[0];
            lock (_Sync)
            {
                // Any other change type leaves the entries as they are, though both events still
                // fire.
                switch (data.ChangeType)
                {
                    case EntryDataChangeType.Sync:
                        _Entries.Clear();
                        _Entries.AddRange(entries);
                        // Only a Sync marks the list as synchronized again.
                        ListIsSynchronized = true;
                        break;
                    case EntryDataChangeType.Clear:
                        _Entries.Clear();
                        break;
                    case EntryDataChangeType.Add:
                        _Entries.AddRange(entries);
                        break;
                    case EntryDataChangeType.Insert:
                        {
                            // New entries go before the entry whose id is data.Id, or are appended
                            // if no entry has it. Example: with ids 1, 2, 3, Id 2 and two new
                            // entries, the list becomes 1, new, new, 2, 3.
                            var index = _Entries.FindIndex(p => p.Id == data.Id);
                            _Entries.InsertRange(index < 0 ? _Entries.Count : index, entries);
                            break;
                        }
                    case EntryDataChangeType.Remove:
                        {
                            // Removes by data.Ids when given, otherwise by the ids of the sent
                            // entries. Ids that are not present are ignored.
                            var ids = data.Ids ?? entries.Select(p => p.Id);
                            _Entries.RemoveAll(p => ids.Contains(p.Id));
                            break;
                        }
                    case EntryDataChangeType.Modify:
                        foreach (var entry in entries)
                        {
                            // Each sent entry replaces the entry with the same id in place. Ids
                            // that are not present are skipped, not added.
                            var index = _Entries.FindIndex(p => p.Id == entry.Id);
                            if (index >= 0)
                            {
                                _Entries[index] = entry;
                            }
                        }
                        break;
                }
            }
            var changed = ListChanged;
            if (changed != null)
            {
                changed(this, args);
            }
        }

        public void OnServerInform(CustomActionData data)
        {
            var handler = CustomActionCallback;
            if (handler != null)
            {
                handler(this, new CustomActionCallbackEventArgs(this, data));
            }
        }

        #endregion

        #region Requests to the server

        private IListClientManagerInternal Owner
        {
            get
            {
                // Throws until a manager has registered this list through Init.
                var owner = _Owner;
                if (owner == null)
                {
                    throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "List '{0}' is not registered at a client manager!", Name));
                }
                return owner;
            }
        }

        /// <summary>
        /// Sends one change request and returns the server's reply.
        /// </summary>
        private EntryData Execute(EntryData data)
        {
            var result = Owner.ExecuteFunc(Name, new InternalListActionData(data)) as InternalListActionData;
            // A reply of another type, or no reply, gives null.
            return result != null ? result.Data : null;
        }

        private static IEnumerable<T> ReplyEntries<T>(EntryData reply)
            where T : ListEntryBase
        {
            // The cast throws if the reply holds entries that are not T.
            return reply != null && reply.Entries != null ? reply.Entries.Cast<T>().ToArray() : new T[0];
        }

        public void ServerListTryAdd(bool autoLock = false)
        {
            // The mirror does not change here; it changes only when the server's notification
            // arrives.
            Execute(EntryData.CreateAdd(autoLock));
        }

        public T ServerListTryAdd<T>(T item, bool autoLock = false)
            where T : ListEntryBase
        {
            // Returns the first entry in the reply, or null when the reply has none.
            return ReplyEntries<T>(Execute(EntryData.CreateAdd(item, autoLock))).FirstOrDefault();
        }

        public IEnumerable<T> ServerListTryAddRange<T>(IEnumerable<T> items, bool autoLock = false)
            where T : ListEntryBase
        {
            return ReplyEntries<T>(Execute(EntryData.CreateAddRange(items, autoLock)));
        }

        public void ServerListTryClear()
        {
            Execute(EntryData.CreateClear());
        }

        public T ServerListTryInsert<T>(long id, T item = null, bool autoLock = false)
            where T : ListEntryBase
        {
            return ReplyEntries<T>(Execute(EntryData.CreateInsert(id, item, autoLock))).FirstOrDefault();
        }

        public IEnumerable<T> ServerListTryInsertRange<T>(long id, IEnumerable<T> items, bool autoLock = false)
            where T : ListEntryBase
        {
            return ReplyEntries<T>(Execute(EntryData.CreateInsertRange(id, items, autoLock)));
        }

        public bool ServerListTryRemove(long id)
        {
            // True only when the reply's Ids contain this id.
            return ServerListTryRemoveRange(new[] { id }).Contains(id);
        }

        public long[] ServerListTryRemoveRange(IEnumerable<long> ids)
        {
            var reply = Execute(EntryData.CreateRemove(ids));
            // Returns the reply's Ids; no reply or no ids gives an empty array.
            return reply != null && reply.Ids != null ? reply.Ids.ToArray() : new long[0];
        }

        public T ServerListTryModify<T>(long id, T item, T orgItem = null, bool autoLock = false, bool autoUnlock = false)
            where T : ListEntryBase
        {
            return ReplyEntries<T>(Execute(EntryData.CreateModify(id, item, orgItem, autoLock, autoUnlock))).FirstOrDefault();
        }

        public IEnumerable<EntryData> ServerListTryMultiple(IEnumerable<EntryData> items)
        {
            // Sends several EntryData in one request. Returns null when the reply is not a
            // multi-action result.
            var result = Owner.ExecuteFunc(Name, new InternalListMultiActionData(items)) as InternalListMultiActionData;
            return result != null ? result.Data : null;
        }

        /// <summary>
        /// Loads all entries from the server and applies them as Sync.
        /// </summary>
        public void ServerListTrySync()
        {
            // Unlike the other requests, the reply is applied here, with its own change type. It
            // is applied even while the list is inactive, because ApplyChange skips the IsActive
            // check.
            var reply = Execute(new EntryData(EntryDataChangeType.Sync));
            if (reply != null)
            {
                ApplyChange(reply);
            }
        }

        #endregion

        #region Locking

        private TryLockResult ExecuteLocking(InternalLockingAction action, IEnumerable<long> ids, bool force)
        {
            // All lock and unlock calls go through here. Returns null when the reply is not a
            // locking result.
            var result = Owner.ExecuteFunc(Name, new InternalListLockingData(action, ids, force)) as InternalListLockingData;
            return result != null ? result.TryLockResult : null;
        }

        public TryLockResult ServerListTryLock<T>(T item)
            where T : ListEntryBase
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            return ServerListTryLock(new[] { item.Id });
        }

        public TryLockResult ServerListTryLock<T>(IEnumerable<T> items)
            where T : ListEntryBase
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            return ServerListTryLock(items.Select(p => p.Id));
        }

        public TryLockResult ServerListTryLock(IEnumerable<long> itemIds)
        {
            return ExecuteLocking(InternalLockingAction.TryLock, itemIds, false);
        }

        public TryLockResult ServerListTryLockWithForceUnlock<T>(IEnumerable<T> items)
            where T : ListEntryBase
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            return ServerListTryLockWithForceUnlock(items.Select(p => p.Id));
        }

        public TryLockResult ServerListTryLockWithForceUnlock(IEnumerable<long> itemIds)
        {
            // Differs from ServerListTryLock only in the force flag sent with the request.
            return ExecuteLocking(InternalLockingAction.TryLock, itemIds, true);
        }

        public void ServerListUnlock<T>(T item)
            where T : ListEntryBase
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            ServerListUnlock(new[] { item.Id });
        }

        public void ServerListUnlock<T>(IEnumerable<T> items)
            where T : ListEntryBase
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            ServerListUnlock(items.Select(p => p.Id));
        }

        public void ServerListUnlock(IEnumerable<long> itemIds)
        {
            ExecuteLocking(InternalLockingAction.Unlock, itemIds, false);
        }

        /// <summary>
        /// Releases all rows this client holds.
        /// </summary>
        public void ServerListUnlock()
        {
            // Sends null instead of an id list.
            ExecuteLocking(InternalLockingAction.Unlock, null, false);
        }

        #endregion

        #region Localization and custom actions

        public IEnumerable<LocalizedObjectBase> LocalizeObjects(IEnumerable<LocalizedObjectBase> localizedObjects, CultureInfo cultureInfo)
        {
            // Returns null when the reply is not localization data.
            var result = Owner.ExecuteFunc(Name, new InternalListLocalizedData(localizedObjects, cultureInfo)) as InternalListLocalizedData;
            return result != null ? result.LocalizedObjects : null;
        }

        public CustomActionData ExecuteCustomAction(CustomActionData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // The request itself is sent as the action data. Any reply that is not
            // CustomActionData comes back as null.
            return Owner.ExecuteFunc(Name, data) as CustomActionData;
        }

        #endregion
    }
}
