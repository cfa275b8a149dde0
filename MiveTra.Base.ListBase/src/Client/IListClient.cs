/*
 * Defines the client-side view of one server list: its configuration, a local entry list,
 * connection and activity state, change events, and the Try-style calls that send adds, inserts,
 * removes, modifications, syncs and locks to the server. Application code sees only the public
 * IListClient. The internal IListClientManagerAccess lets the owning manager initialise a client,
 * hand it its ListConfig and raise its connection events. IListClientManagerInternal is the
 * manager surface a client calls back into to route ActionData for a list and to report activity
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace MiveTra.Base.ListBase.Client
{
  /// <summary>
  /// Interface of a list-client.
  /// </summary>
  /// <remarks>
  /// <see cref="IListClient"/> defines the common interface to one list. The sent
  /// list elements can be identified by their type <see cref="EntryType"/>. Additionally
  /// the provided <see cref="ConnectedChanged"/> event delivers the information
  /// about the current connection state to the provider. This means if the event is 
  /// raised with one <see cref="ConnectedChangedEventArgs.IsConnected"/>true then that the change of the provided 
  /// list <see cref="ListChanged"/> is connected to the provider.
  /// </remarks>
  public interface IListClient
  {
    /// <summary>
    /// Identifies the list; the manager-facing calls ExecuteFunc and ActiveChanged take a list name
    /// as their key.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Called with one change of the server list, packaged as EntryData.
    /// </summary>
    void OnListChanged(EntryData data);

    /// <summary>
    /// Parameter and view definitions for this list, in the same shapes the server side exposes
    /// through its ParameterConfig and Views.
    /// </summary>
    IEnumerable<ParameterConfigBase> ParameterConfig { get; }
    IEnumerable<ViewConfig> Views { get; }

    /// <summary>
    /// Execute an <see cref="CustomActionData" />
    /// </summary>
    /// <param name="data">data</param>
    /// <returns></returns>
    CustomActionData ExecuteCustomAction(CustomActionData data);

    /// <summary>
    /// Receives a CustomActionData sent from the server side rather than requested by this client.
    /// </summary>
    void OnServerInform(CustomActionData data);

    /// <summary>
    /// List with all entries.
    /// </summary>
    IList ServerList { get; }

    /// <summary>
    /// Connection status of the list.
    /// </summary>
    bool IsConnected { get; }

    /// <summary>
    /// Distinct from IsConnected; the manager reports list connection and overall connection
    /// through separate methods, RaiseListConnectedChanged and RaiseConnectedChanged.
    /// </summary>
    bool IsListConnected { get; }

    /// <summary>
    /// The client can be set to inactive and active state afterwards. This ignores
    /// all updates of the list from the server, it doesn't care about NotifyParent changes.
    /// Setting the state to active will cause all entries within the list to be updated with the
    /// information from the server.
    /// </summary>
    bool IsActive { get; set; }

    /// <summary>
    /// Describes the element type that is sent from or to the server.
    /// </summary>
    Type EntryType { get; }

    /// <summary>
    /// Tag that can be set by client
    /// </summary>
    object Tag { get; set; }

    /// <summary>
    /// Event that is raised when the connection state changes.
    /// </summary>
    event EventHandler<ConnectedChangedEventArgs> ConnectedChanged;

    /// <summary>
    /// Event that is raised when the connection state of the list changes.
    /// </summary>
    event EventHandler<ListConnectedEventArgs> ListConnectedChanged;

    /// <summary>
    /// Event that is raised for each change of the list within the <see cref="ListChanging"/> state.
    /// </summary>
    event EventHandler<ListChangedEventArgs> ListChanging;

    /// <summary>
    /// Event that is raised for each change of the list within the <see cref="ListChanged"/> state.
    /// </summary>
    /// <remarks>
    /// See <see cref="ITokenManager.ListSynced"/> for special information
    /// about the <see cref="ListChangedEventArgs.Entry"/> of the event.
    /// </remarks>
    event EventHandler<ListChangedEventArgs> ListChanged;

    /// <summary>
    /// Raised with CustomActionCallbackEventArgs for custom action traffic arriving at the client.
    /// </summary>
    event EventHandler<CustomActionCallbackEventArgs> CustomActionCallback;

    /// <summary>
    /// Localize the content of a list
    /// </summary>
    IEnumerable<LocalizedObjectBase> LocalizeObjects(IEnumerable<LocalizedObjectBase> localizedObjects, CultureInfo cultureInfo);

    ////////////////////////////////////////////////////////////
    // new api

    /// <summary>
    /// ClientInfo
    /// </summary>
    IClientInfo ClientInfo { get; }

    /// <summary>
    /// ServerListTryAdd
    /// </summary>
    void ServerListTryAdd(bool autoLock = false);

    /// <summary>
    /// ServerListTryAdd
    /// </summary>
    T ServerListTryAdd<T>(T item, bool autoLock = false)
      where T: ListEntryBase;

    /// <summary>
    /// ServerListTryAddRange
    /// </summary>
    IEnumerable<T> ServerListTryAddRange<T>(IEnumerable<T> items, bool autoLock = false)
      where T: ListEntryBase;

    /// <summary>
    /// ServerListTryClear
    /// </summary>
    void ServerListTryClear();

    /// <summary>
    /// ServerListTryInsert
    /// </summary>
    T ServerListTryInsert<T>(Int64 id, T item = null, bool autoLock = false)
      where T: ListEntryBase;

    /// <summary>
    /// ServerListTryInsertRange
    /// </summary>
    IEnumerable<T> ServerListTryInsertRange<T>(
      Int64 id, IEnumerable<T> items, bool autoLock = false)
      where T: ListEntryBase;

    /// <summary>
    /// ServerListTryRemove
    /// </summary>
    bool ServerListTryRemove(Int64 id);

    /// <summary>
    /// ServerListTryRemoveRange
    /// </summary>
    Int64[] ServerListTryRemoveRange(IEnumerable<Int64> ids);

    /// <summary>
    /// ServerListTryModify
    /// </summary>
    T ServerListTryModify<T>(Int64 id, T item, T orgItem = null,
      bool autoLock = false, bool autoUnlock = false)
      where T: ListEntryBase;

    /// <summary>
    /// ServerListTryMultiple
    /// </summary>
    IEnumerable<EntryData> ServerListTryMultiple(IEnumerable<EntryData> items);

    /// <summary>
    /// ServerListTrySync
    /// </summary>
    void ServerListTrySync();

    /// <summary>
    /// LockingMode
    /// </summary>
    ServerLockingMode LockingMode { get; }

    /// <summary>
    /// ServerListTryLock (single entry)
    /// </summary>
    TryLockResult ServerListTryLock<TEntry>(TEntry item)
      where TEntry: ListEntryBase;

    /// <summary>
    /// ServerListTryLock (multiple entry)
    /// </summary>
    TryLockResult ServerListTryLock<T>(IEnumerable<T> items)
      where T: ListEntryBase;

    /// <summary>
    /// ServerListTryLock
    /// </summary>
    TryLockResult ServerListTryLock(IEnumerable<Int64> itemIds);

    /// <summary>
    /// ServerListTryLockWithForceUnlock
    /// </summary>
    TryLockResult ServerListTryLockWithForceUnlock<T>(IEnumerable<T> items)
      where T: ListEntryBase;

    /// <summary>
    /// ServerListTryLockWithForceUnlock
    /// </summary>
    TryLockResult ServerListTryLockWithForceUnlock(IEnumerable<Int64> itemIds);

    /// <summary>
    /// ServerListUnlock (single entry)
    /// </summary>
    void ServerListUnlock<T>(T item)
      where T: ListEntryBase;

    /// <summary>
    /// ServerListUnlock (multiple entry)
    /// </summary>
    void ServerListUnlock<T>(IEnumerable<T> items)
      where T: ListEntryBase;

    /// <summary>
    /// ServerListUnlock
    /// </summary>
    void ServerListUnlock(IEnumerable<Int64> itemIds);

    /// <summary>
    /// ServerListUnlock
    /// </summary>
    void ServerListUnlock();
  }

  /// <summary>
  /// Manager-only extension of IListClient, used to wire a client into its manager and drive its
  /// state from outside.
  /// </summary>
  internal interface IListClientManagerAccess: IListClient
  {
    /// <summary>
    /// Supplies the owning manager, whose ExecuteFunc routes ActionData for a list and whose
    /// ActiveChanged receives activity reports.
    /// </summary>
    void Init(IListClientManagerInternal owner);
    void SetConfig(ListConfig pl);
    /// <summary>
    /// These two let the manager fire ListConnectedChanged and ConnectedChanged from outside the
    /// client, since C# events can only be raised by their declaring type.
    /// </summary>
    void RaiseListConnectedChanged(bool isConnected);
    void RaiseConnectedChanged(bool isConnected);
    /// <summary>
    /// Takes the list state from another client instance that is already active.
    /// </summary>
    void SyncFromOtherList(IListClientManagerAccess alreadyActiveList);
    Boolean ListIsSynchronized { get; }
  }

  /// <summary>
  /// Manager surface seen by clients; through IClientInfo it also carries the client id, host name
  /// and process name of this side.
  /// </summary>
  internal interface IListClientManagerInternal: IClientInfo
  {
    event EventHandler<ConnectedChangedEventArgs> ConnectedChanged;
    /// <summary>
    /// Routes ActionData for the named list and returns the resulting ActionData.
    /// </summary>
    ActionData ExecuteFunc(String listName, ActionData data);
    /// <summary>
    /// Called with the name of a list whose active state changed.
    /// </summary>
    void ActiveChanged(string listName);
  }

  /// <summary>
  /// Signature for delivering ActionData addressed to one list by name.
  /// </summary>
  internal delegate void InformDataCallback(String listName, ActionData data);
}
