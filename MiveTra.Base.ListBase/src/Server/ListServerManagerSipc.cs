/*
 * Exposes registered lists to remote clients over an SIPC server and pushes list changes back to
 * them through a callback proxy. The server is either created by Start or supplied through
 * AssignSipcServer, and lists must be registered before either call. Clients register through the
 * server interface, which maps their list client id to the SIPC connection they called on;
 * notifications find their target clients through that mapping, and disconnects remove entries
 * from it. While MillisecondsToQueueModifications is positive, list change data is buffered per
 * client in a ServerQueue, which on a timer drops superseded changes, merges runs of the same
 * change type and sends what remains.
 */
using System ;
using System.Collections.Generic ;
using System.Globalization ;
using System.Linq ;
using System.ServiceModel ;
using System.Timers ;
using MiveTra.Base.Communication.Distributed ;
using MiveTra.Base.ListBase.Client ;
using SipcClientInfo = MiveTra.Base.Communication.Distributed.IClientInfo ;

namespace MiveTra.Base.ListBase.Server
{
  using System.Text ;

  /// <summary>
  /// Server manager
  /// </summary>
  public sealed class ListServerManagerSipc :
    ListServerManagerBase ,
    IDisposable ,
    IListBaseServerInterface
  {
    /// <summary>
    /// Created by Start or AssignSipcServer and used for every call back to clients; while it is
    /// null, a notification to all clients sends nothing and RegisterList is still allowed.
    /// </summary>
    private CallbackProxy<IListBaseCallbackInterface> _CallbackProxy ;
    private SipcServer _ServerManager ;
    /// <summary>
    /// True when the server came from AssignSipcServer; Dispose then drops its reference to that
    /// server without disposing it.
    /// </summary>
    private bool _ServerManagerAssigned ;
    private int _MillisecondsToQueueModifications ;
    /// <summary>
    /// Maps each registered list client, compared by ClientId only, to the SIPC connection it
    /// registered on and its optional change queue. Every read and write locks this dictionary.
    /// </summary>
    private readonly Dictionary<IClientInfo , MappingInfo> _ClientInfoMapping = new Dictionary<IClientInfo , MappingInfo>( new ClientInfoComparer( ) ) ;

    /// <summary>
    /// Registers the list.
    /// </summary>
    /// <typeparam name="TServerEntry">Type of the server entry.</typeparam>
    /// <typeparam name="TClientEntry">Type of the client entry.</typeparam>
    /// <param name="list">List.</param>
    public override void RegisterList<TServerEntry , TClientEntry>( ListServerBase2<TServerEntry , TClientEntry> list )
    {
      // Once a server is started or assigned the proxy exists, so registering a list after that is
      // refused.
      if (_CallbackProxy != null)
      {
        throw new InvalidOperationException( "You must create the list before starting the manager!" ) ;
      }

      base.RegisterList( list ) ;
    }

    /// <summary>
    /// Notifies the client.
    /// </summary>
    /// <param name="listName">Name of the list.</param>
    /// <param name="data">The data.</param>
    /// <param name="clients">The clients to notify. Set to <c>null</c> to notify all known clients.</param>
    protected override void NotifyClient( string listName , ActionData data , IClientInfo [ ] clients )
    {
      NotifyClientInternal( listName , data , clients ) ;
    }

    /// <summary>
    /// Chooses between buffering and direct sending: only InternalListActionData is buffered, and
    /// only while the queue delay is positive; any other data, including null, goes straight to the
    /// clients.
    /// </summary>
    private void NotifyClientInternal( string listName , ActionData data , IClientInfo [ ] clients )
    {
      var internalListActionData = data as InternalListActionData ;
      if (internalListActionData != null && MillisecondsToQueueModifications > 0)
      {
        NotifyClientInternalWithServerQueue( listName , clients , internalListActionData ) ;
        return ;
      }

      if (clients == null)
      {
        if (Logger.IsInfoEnabled)
        {
          if (data != null)
          {
            Logger.InfoFormat( "NotifyClient (all): ListName: {0}, Data: {1}" , listName , data.GetType( ).FullName ) ;
          }
          else
          {
            Logger.InfoFormat( "NotifyClient (all): ListName: {0}, Data: (null)" , listName ) ;
          }
        }

        // With clients null the call goes to every SIPC client of the proxy, not only those
        // registered in the mapping, unlike the queued path.
        if (_CallbackProxy != null)
        {
          _CallbackProxy.Clients.All.CallClient( listName , data ) ;
        }
      }
      else
      {
        // get the clientinfos
        var clientInfos = new List<SipcClientInfo>( ) ;
        // Each list client is translated to its SIPC connection; unknown ones are logged and
        // skipped, and if none is found no call is made.
        foreach (var clientInfo in clients)
        {
          MappingInfo mappingInfo ;
          lock (_ClientInfoMapping)
          {
            _ClientInfoMapping.TryGetValue( clientInfo , out mappingInfo ) ;
          }

          if (mappingInfo != null)
          {
            clientInfos.Add( mappingInfo.ClientInfo ) ;
          }
          else
          {
            if (Logger.IsErrorEnabled)
            {
              Logger.ErrorFormat( "NotifyClient: ListName: {0}, Sipc client for: '{1} - {2} - {3}' not found!" , listName , clientInfo.ClientId , clientInfo.ClientProcessName , clientInfo.ClientHostName ) ;
            }
          }
        }

        if (clientInfos.Count > 0)
        {
          if (Logger.IsInfoEnabled)
          {
            if (data != null)
            {
              Logger.InfoFormat( "NotifyClient: ListName: {0}, Data: {1}, Clients: {2}" ,
                                 listName ,
                                 data.GetType( ).FullName ,
                                 string.Join( " / " , clientInfos.Select( p => string.Format( CultureInfo.InvariantCulture , "{0} - {1} - {2}" , p.ClientId , p.ClientProcessName , p.ClientHostName ) ) ) ) ;
            }
            else
            {
              Logger.InfoFormat( "NotifyClient: ListName: {0}, Data: (null), Clients: {1}" , listName , string.Join( " / " , clientInfos.Select( p => string.Format( CultureInfo.InvariantCulture , "{0} - {1} - {2}" , p.ClientId , p.ClientProcessName , p.ClientHostName ) ) ) ) ;
            }
          }

          _CallbackProxy.Clients.CallSpecific( clientInfos.ToArray( ) ).CallClient( listName , data ) ;
        }
      }
    }

    /// <summary>
    /// Buffers the change for each target client. A null client list means every client registered
    /// in the mapping at this moment, taken as a snapshot under the lock.
    /// </summary>
    private void NotifyClientInternalWithServerQueue( string listName , IClientInfo [ ] clients , InternalListActionData listActionData )
    {
      if (clients == null)
      {
        lock (_ClientInfoMapping)
        {
          clients = _ClientInfoMapping.Keys.ToArray( ) ;
        }
      }

      if (Logger.IsInfoEnabled)
      {
        Logger.InfoFormat( "NotifyClient: ListName: {0}, Data: {1}, Clients: {2}" ,
                           listName ,
                           listActionData.GetType( ).FullName ,
                           string.Join( " / " ,
                                        clients.Select(
                                                       p => string.Format( CultureInfo.InvariantCulture , "{0} - {1} - {2}" , p.ClientId , p.ClientProcessName , p.ClientHostName ) ) ) ) ;
      }

      // get the clientinfos
      var clientInfos = new List<MappingInfo>( ) ;
      foreach (var clientInfo in clients)
      {
        MappingInfo mappingInfo ;
        lock (_ClientInfoMapping)
        {
          _ClientInfoMapping.TryGetValue( clientInfo , out mappingInfo ) ;
        }

        if (mappingInfo != null)
        {
          clientInfos.Add( mappingInfo ) ;
        }
        else
        {
          if (Logger.IsErrorEnabled)
          {
            Logger.ErrorFormat( "NotifyClient: ListName: {0}, Sipc client for: '{1} - {2} - {3}' not found!" , listName , clientInfo.ClientId , clientInfo.ClientProcessName , clientInfo.ClientHostName ) ;
          }
        }
      }

      // The queue is created lazily under a lock on the mapping entry, so concurrent notifications
      // for one client share a single queue. Its callback sends each aggregated action separately
      // to this one SIPC connection, using the delay in force at creation; later delay changes
      // reach it through ChangeTime.
      foreach (var mappingInfo in clientInfos)
      {
        var clientInfo = mappingInfo.ClientInfo ;
        lock (mappingInfo)
        {
          if (mappingInfo.ServerQueue == null)
          {
            mappingInfo.ServerQueue = new ServerQueue( MillisecondsToQueueModifications ,
                                                       ( l , d ) =>
                                                         {
                                                           foreach (var ad in d)
                                                           {
                                                             _CallbackProxy.Clients.CallSpecific( new [ ] { clientInfo } ).CallClient( l , ad ) ;
                                                           }
                                                         } ) ;
          }
        }

        // Adding happens outside the entry lock; the queue guards its own list.
        mappingInfo.ServerQueue.Add( listName , listActionData ) ;
      }
    }

    /// <summary>
    /// Disposes this instance.
    /// </summary>
    public void Dispose( )
    {
      // Queues are disposed first because disposing a queue flushes its pending changes through
      // the callback proxy, which is cleared further down.
      DisposeServerQueue( ) ;

      // A server passed to AssignSipcServer is only dropped here, not disposed.
      if (_ServerManager != null && !_ServerManagerAssigned)
      {
        _ServerManager.Dispose( ) ;
      }
      _ServerManager = null ;

      if (_CallbackProxy != null)
      {
        _CallbackProxy.Clients.ClientConnectedChanged -= ClientsClientConnectedChanged ;
      }
      _CallbackProxy = null ;

      // Each list is detached from this manager before the registry is cleared.
      if (_Lists.Count > 0)
      {
        foreach (IListServerInternal list in _Lists.Values)
        {
          list.DetachManager( this ) ;
        }

        _Lists.Clear( ) ;
      }
    }

    /// <summary>
    /// Disposes the server queue.
    /// </summary>
    private void DisposeServerQueue( )
    {
      // Disposing a queue sends anything still buffered; the entry's queue is then set to null, so
      // a later notification with a positive delay creates a fresh one.
      lock (_ClientInfoMapping)
      {
        foreach (var serverQueue in _ClientInfoMapping)
        {
          if (serverQueue.Value.ServerQueue != null)
          {
            serverQueue.Value.ServerQueue.Dispose( ) ;
            serverQueue.Value.ServerQueue = null ;
          }
        }
      }
    }

    /// <summary>
    /// Starts the specified transport.
    /// </summary>
    /// <param name="transport">The transport.</param>
    public void Start( ITransport transport )
    {
      Start( new [ ] { transport } ) ;
    }

    /// <summary>
    /// Starts the specified transports.
    /// </summary>
    /// <param name="transports">The transports.</param>
    public void Start( IEnumerable<ITransport> transports )
    {
      if (transports == null)
      {
        throw new ArgumentNullException( "transports" ) ;
      }

      // Start and AssignSipcServer exclude each other, and each may succeed only once.
      if (_ServerManager != null)
      {
        throw new InvalidOperationException( "Server already assigned!" ) ;
      }

      _ServerManager = new SipcServer( ) ;

      // The lambda returns this manager whatever its argument, so one instance serves the server
      // interface for all clients.
      _CallbackProxy = _ServerManager.RegisterProxy<IListBaseServerInterface , IListBaseCallbackInterface>( p => this , null ) ;
      // Only set here; AssignSipcServer does not set it.
      _CallbackProxy.Clients.UseTaskForConnectedEvent = false ;
      // The disconnect handler is attached before the transports are started.
      _CallbackProxy.Clients.ClientConnectedChanged += ClientsClientConnectedChanged ;
      _ServerManager.Start( transports ) ;
    }

    /// <summary>
    /// Assigns the sipc server. This manager will not dispose this server.
    /// Call this before accepting clients!
    /// </summary>
    /// <param name="sipcServer">The sipc server.</param>
    public void AssignSipcServer( SipcServer sipcServer )
    {
      if (sipcServer == null)
      {
        throw new ArgumentNullException( "sipcServer" ) ;
      }

      if (_ServerManager != null)
      {
        throw new InvalidOperationException( "Server already assigned!" ) ;
      }

      // Marks the server as borrowed so Dispose will not dispose it.
      _ServerManagerAssigned = true ;

      _ServerManager = sipcServer ;

      // Same proxy registration as Start; the server itself is not started here.
      _CallbackProxy = _ServerManager.RegisterProxy<IListBaseServerInterface , IListBaseCallbackInterface>( p => this , null ) ;
      _CallbackProxy.Clients.ClientConnectedChanged += ClientsClientConnectedChanged ;
    }

    /// <summary>
    /// Only disconnects are handled here; mappings are created through Register.
    /// </summary>
    private void ClientsClientConnectedChanged( object sender , ClientChangedEventArgs e )
    {
      // remove mapping
      if (!e.Connected)
      {
        var removed = new List<KeyValuePair<IClientInfo , MappingInfo>>( ) ;
        lock (_ClientInfoMapping)
        {
          foreach (var mappingInfo in _ClientInfoMapping)
          {
            // Matched by SIPC connection id, not by list client id, so one dropped connection
            // removes every mapping registered over it.
            if (mappingInfo.Value.ClientInfo.ClientId == e.ClientInfo.ClientId)
            {
              removed.Add( mappingInfo ) ;
            }
          }

          // Removing after the enumeration keeps it valid.
          foreach (var mappingInfo in removed)
          {
            _ClientInfoMapping.Remove( mappingInfo.Key ) ;
          }
        }

        // Listeners are told outside the lock, once per list client that used the dropped
        // connection, and the client list is logged after each removal.
        foreach (var mappingInfo in removed)
        {
          Logger.InfoFormat( "Client {0} disconnected from assigned SIPC client ({1})" , mappingInfo.Key.ClientId , mappingInfo.Value.ClientInfo.ClientId ) ;

          DumpConnectedClients( ) ;

          ClientChanged( mappingInfo.Key , false ) ;
        }
      }
    }

    /// <summary>
    /// Copies the mapping under the lock and formats it outside, writing one line per registered
    /// client with its list client id and SIPC connection id.
    /// </summary>
    private void DumpConnectedClients( )
    {
      KeyValuePair<IClientInfo , MappingInfo> [ ] clients ;
      lock (_ClientInfoMapping)
      {
        clients = _ClientInfoMapping.ToArray( ) ;
      }

      var sb = new StringBuilder( "Connected clients:" ) ;
      foreach (var client in clients)
      {
        sb.AppendLine( ) ;
        sb.AppendFormat( CultureInfo.InvariantCulture , "Clientid: {0}, SipcClientId: {1}" , client.Key.ClientId , client.Value.ClientInfo.ClientId ) ;
      }

      Logger.Info( sb.ToString( ) ) ;
    }

    /// <summary>
    /// Client requests are passed to the base class unchanged.
    /// </summary>
    ActionData IListBaseServerInterface.Execute( string listName , ActionData data )
    {
      return ExecuteFunc( listName , data ) ;
    }

    /// <summary>
    /// The register data doubles as the mapping key, so a client is identified by its ClientId. The
    /// SIPC connection is taken from the current call context, which makes this valid only while
    /// serving a client call.
    /// </summary>
    void IListBaseServerInterface.Register( RegisterActionData data )
    {
      if (data == null)
      {
        throw new ArgumentNullException( "data" ) ;
      }

      var clientInfo = ServerCallContext.CurrentClient ;
      // Registering again with the same ClientId replaces the old mapping with a new entry that
      // has no queue yet. The config is sent before listeners hear of the new client.
      if (data.Register)
      {
        lock (_ClientInfoMapping)
        {
          _ClientInfoMapping [ data ] = new MappingInfo( clientInfo ) ;
        }

        Logger.InfoFormat( "Client {0} registered from assigned SIPC client ({1})" , data.ClientId , clientInfo.ClientId ) ;

        DumpConnectedClients( ) ;

        SendConfigToClient( data ) ;

        ClientChanged( data , true ) ;
      }
      else
      {
        // Unregistering an unknown client does nothing and logs nothing; a known one is removed
        // and reported as disconnected while the lock is held.
        var found = false ;
        lock (_ClientInfoMapping)
        {
          if (_ClientInfoMapping.ContainsKey( data ))
          {
            _ClientInfoMapping.Remove( data ) ;

            found = true ;
            ClientChanged( data , false ) ;
          }
        }

        if (found)
        {
          Logger.InfoFormat( "Client {0} unregistered from assigned SIPC client ({1})" , data.ClientId , clientInfo.ClientId ) ;

          DumpConnectedClients( ) ;
        }
      }
    }

    /// <summary>
    /// Gets or sets the milliseconds to queue modifications.
    /// </summary>
    /// <value>
    /// The milliseconds to queue modifications.
    /// </value>
    public int MillisecondsToQueueModifications
    {
      get { return _MillisecondsToQueueModifications ; }
      // A positive value retimes existing queues; zero or less disposes them, flushing what they
      // hold, so later changes are sent directly. The field is written last, after the queues are
      // adjusted.
      set
      {
        if (value > 0)
        {
          lock (_ClientInfoMapping)
          {
            foreach (var mappingInfo in _ClientInfoMapping)
            {
              if (mappingInfo.Value.ServerQueue != null)
              {
                mappingInfo.Value.ServerQueue.ChangeTime( value ) ;
              }
            }
          }
        }
        else
        {
          DisposeServerQueue( ) ;
        }

        _MillisecondsToQueueModifications = value ;
      }
    }

    /// <summary>
    /// Pairs a registered list client's SIPC connection with its change queue, which stays null
    /// until the first buffered notification.
    /// </summary>
    internal class MappingInfo
    {
      public MappingInfo(SipcClientInfo clientInfo)
      {
        ClientInfo = clientInfo ;
      }

      public SipcClientInfo ClientInfo { get ; private set ; }

      public ServerQueue ServerQueue { get ; set ; }
    }

    /// <summary>
    /// Compares list clients by ClientId alone, so different objects such as register data and
    /// stored keys find the same entry; two nulls are equal and null hashes to 0.
    /// </summary>
    private class ClientInfoComparer : IEqualityComparer<IClientInfo>
    {
      #region Implementation of IEqualityComparer<IClientInfo>

      public bool Equals( IClientInfo x , IClientInfo y )
      {
        if (x == null && y == null)
        {
          return true ;
        }

        return x != null && y != null && x.ClientId == y.ClientId ;
      }

      public int GetHashCode( IClientInfo obj )
      {
        return obj != null ? obj.ClientId.GetHashCode( ) : 0 ;
      }

      #endregion
    }

    /// <summary>
    /// Buffers list changes for one client for a set time, then reduces them and sends them per
    /// list through the callback given at construction.
    /// </summary>
    internal class ServerQueue : IDisposable
    {
      private readonly Action<string , IEnumerable<ActionData>> _Action ;
      private Timer _Timer ;
      private readonly List<Tuple<string , InternalListActionData>> _Queue = new List<Tuple<string , InternalListActionData>>( ) ;

      public ServerQueue( int millisecondsToQueueModifications , Action<string , IEnumerable<ActionData>> action )
      {
        _Action = action ;
        _Timer = new Timer( millisecondsToQueueModifications ) ;
        _Timer.Elapsed += TimerElapsed ;
      }

      /// <summary>
      /// Stops the timer and takes the whole queue under the lock, so changes added while sending
      /// wait for the next interval. Entries are grouped by list name ignoring case, and each list
      /// keeps the order of its changes. Also called directly, with null arguments, to flush at
      /// once.
      /// </summary>
      private void TimerElapsed( object sender , ElapsedEventArgs e )
      {
        Tuple<string , InternalListActionData> [ ] datas ;
        lock (_Queue)
        {
          _Timer.Stop( ) ;

          datas = _Queue.ToArray( ) ;
          _Queue.Clear( ) ;
        }

        var lists = datas.GroupBy( i => i.Item1 , StringComparer.OrdinalIgnoreCase ).ToArray( ) ;

        foreach (var list in lists)
        {
          var listName = list.Key ;
          var actions = list.Select( i => i.Item2 ).ToArray( ) ;
          OptimizeQueueAndCallAggregate( actions , listName ) ;
        }
      }

      /// <summary>
      /// Reduces one list's changes before sending. Nothing before the last Clear or Sync matters,
      /// so the sequence starts there: Add 1, Clear, Add 2, Sync, Modify 3 becomes Sync, Modify 3.
      /// </summary>
      private void OptimizeQueueAndCallAggregate( InternalListActionData [ ] actions , string listName )
      {
        var newFirstEntry = actions.LastOrDefault( i => i.Data.ChangeType == EntryDataChangeType.Clear || i.Data.ChangeType == EntryDataChangeType.Sync ) ;
        if (newFirstEntry != null)
        {
          actions = actions.SkipWhile( i => i != newFirstEntry ).ToArray( ) ;
        }

        // aggregate the changes, add-remove-modify

        // remove all modifications which deleted afterwards
        var obsoleteIds = actions.Where( i => i.Data.ChangeType == EntryDataChangeType.Remove ).SelectMany( i => SelectIds( i.Data ) ).ToArray( ) ;
        var newEntries =
          actions.Where( i => i.Data.ChangeType == EntryDataChangeType.Add ||
                              i.Data.ChangeType == EntryDataChangeType.Insert ).SelectMany( i => SelectIds( i.Data ) ).ToArray( ) ;
        // Ids both added and removed in this batch vanish from every group. Example: Add 5, Modify
        // 5, Remove 5, each carrying id 5 in its Entries or Ids, leaves all three groups empty, so
        // each is dropped as null and nothing is sent for id 5.
        var addedAndDeletedInThisQueue = obsoleteIds.Intersect( newEntries ).ToArray( ) ;

        if (actions.Any( ))
        {
          var groups = GroupOrderedByTypes( actions ) ;

          // The removed ids are passed as the modification filter. Modify entries for an id that
          // is also removed in this batch are dropped.
          var reworkedAction = groups.Select(
                                             i =>
                                             CreateAggregateActionData( i , addedAndDeletedInThisQueue , obsoleteIds ) ).ToList(
                                                                                                                                                     ).Where( i => i != null ) ;
          var resultActionData = reworkedAction.ToList( ) ;
          if (resultActionData.Any( ))
          {
            // The callback runs only if at least one group survived, on the timer thread or on the
            // thread that flushes.
            _Action( listName , resultActionData ) ;
          }
        }
      }

      /// <summary>
      /// Collects every id a change refers to, from its single Id, its Ids and its entries; the
      /// result may hold duplicates and is empty when all three are null.
      /// </summary>
      private static IEnumerable<long> SelectIds( EntryData data )
      {
        var ids = new List<long>( ) ;
        if (data.Id != null)
        {
          ids.Add( data.Id.Value ) ;
        }

        if (data.Ids != null)
        {
          ids.AddRange( data.Ids ) ;
        }

        if (data.Entries != null)
        {
          ids.AddRange( data.Entries.Select( i => i.Id ) ) ;
        }

        return ids ;
      }

      /// <summary>
      /// Splits the actions into runs, relying on GroupBy calling the key selector in source order;
      /// it needs at least one action, which the caller checks. A change of type moves to a new
      /// key, and so does any action with a server exception or a single Id, which therefore starts
      /// a new group. Example: Add, Add, Modify, Add gives keys 0, 0, 1, 2. The keys depend on
      /// captured counters, so the caller enumerates the result once.
      /// </summary>
      private static IEnumerable<IEnumerable<InternalListActionData>> GroupOrderedByTypes( InternalListActionData [ ] actions )
      {
        var lastType = actions.First( ).Data.ChangeType ;
        var changeTypeChangeCounter = 0 ;
        var groups = actions.GroupBy( i =>
                                        {
                                          if (i.Data.ChangeType != lastType)
                                          {
                                            changeTypeChangeCounter++ ;
                                            lastType = i.Data.ChangeType ;
                                          }
                                          if (i.ServerException != null || i.Data.Id != null)
                                          {
                                            changeTypeChangeCounter++ ;
                                          }

                                          return changeTypeChangeCounter ;
                                        } ) ;
        return groups ;
      }

      /// <summary>
      /// Folds one run into a single action of the run's first change type. Entries, original
      /// entries and ids are merged per id, and the single Id and the server exception are the
      /// first non-null ones in the run. Returns null when filtering emptied a run that had entries
      /// or ids, so the caller drops it.
      /// </summary>
      private static InternalListActionData CreateAggregateActionData( IEnumerable<InternalListActionData> dataToAggregate , IEnumerable<long> ignoreEntries , IEnumerable<long> ignoreModifications )
      {
        var rawdata = dataToAggregate.Select( i => i.Data ) ;

        var changeType = rawdata.First( ).ChangeType ;
        var entries = MergeEntries( rawdata , i => i.Entries , i => i.Id , ignoreEntries , ignoreModifications , changeType ) ;
        var orgentries = MergeEntries( rawdata , i => i.OrgEntries , i => i.Id , ignoreEntries , ignoreModifications , changeType ) ;
        var ed = new EntryData( changeType , entries , rawdata.Select( i => i.Id ).FirstOrDefault( i => i != null ) , orgentries , false , false ) ;
        ed.Ids = MergeEntries( rawdata , i => i.Ids , i => i , ignoreEntries , ignoreModifications , changeType ) ;
        var id = new InternalListActionData(
                                     ed ,
                                     dataToAggregate.Select( i => i.ServerException ).FirstOrDefault( i => i != null ) ) ;

        if (IsActionDataEmpty( ed , rawdata ))
        {
          return null ;
        }

        return id ;
      }

      /// <summary>
      /// True when merging left the entries or ids empty although the inputs had some, meaning
      /// every item was filtered out. An action whose inputs carried neither entries nor ids is
      /// kept.
      /// </summary>
      private static bool IsActionDataEmpty( EntryData entryData , IEnumerable<EntryData> dataEntries )
      {
        if (entryData.Entries != null && !entryData.Entries.Any( ) && dataEntries.Where( i => i.Entries != null ).SelectMany( i => i.Entries ).Any( ))
        {
          return true ;
        }

        if (entryData.Ids != null && !entryData.Ids.Any( ))
        {
          return dataEntries.Where( i => i.Ids != null ).SelectMany( i => i.Ids ).Any( ) ;
        }

        return false ;
      }

      /// <summary>
      /// Filters before deduplicating: ids in ignoreEntries are dropped for any change type, while
      /// ids in ignoreModifications are dropped only from Modify runs. Example: with only Remove 7
      /// in the batch, a Modify of 7 disappears but the Remove of 7 is still sent.
      /// </summary>
      private static IEnumerable<TOutput> MergeEntries<TInput , TOutput>( IEnumerable<TInput> dataEntries ,
                                                                          Func<TInput , IEnumerable<TOutput>> getOutput ,
                                                                          Func<TOutput , long> getId ,
                                                                          IEnumerable<long> ignoreEntries ,
                                                                          IEnumerable<long> ignoreModifications ,
                                                                          EntryDataChangeType changeType )
      {
        // The list is reversed before grouping and reversed back after, and each group keeps its
        // First element. This keeps one entry per id: the latest entry for that id, at the
        // position of its last occurrence.
        var entries = dataEntries.Where( i => getOutput( i ) != null ).SelectMany( getOutput ).Where( i => !ignoreEntries.Contains( getId( i ) ) )
          .Where( i => (!ignoreModifications.Contains( getId( i ) ) && changeType == EntryDataChangeType.Modify) || changeType != EntryDataChangeType.Modify ).Reverse( )
          .GroupBy( getId ).Select( i => i.First( ) ).Reverse( ).ToArray( ) ;

        return entries ;
      }

      /// <summary>
      /// Appends under the lock and starts the timer, which keeps running until the next flush
      /// stops it.
      /// </summary>
      public void Add( string listName , InternalListActionData data )
      {
        lock (_Queue)
        {
          _Queue.Add( new Tuple<string , InternalListActionData>( listName , data ) ) ;
          _Timer.Start( ) ;
        }
      }

      /// <summary>
      /// Queues a batch and flushes it on the caller's thread right away, sending it together with
      /// anything already pending before returning.
      /// </summary>
      internal void AddSync( string listName , IEnumerable<InternalListActionData> data )
      {
        lock (_Queue)
        {
          foreach (var d in data)
          {
            _Queue.Add( new Tuple<string , InternalListActionData>( listName , d ) ) ;
          }
        }

        TimerElapsed( null , null ) ;
      }

      /// <summary>
      /// Changes the time.
      /// </summary>
      /// <param name="millisecondsToQueueModifications">The milliseconds to queue modifications.</param>
      public void ChangeTime( int millisecondsToQueueModifications )
      {
        // Serialized with Add and flushing through the queue lock.
        lock (_Queue)
        {
          _Timer.Interval = millisecondsToQueueModifications ;
        }
      }

      #region IDisposable Members

      public void Dispose( )
      {
        Dispose( true ) ;
        GC.SuppressFinalize( this ) ;
      }

      /// <summary>
      /// Flushes pending changes before the timer is released, so disposing sends them rather than
      /// losing them; a second call finds the timer null and does nothing.
      /// </summary>
      protected virtual void Dispose( bool disposing )
      {
        if (disposing && _Timer != null)
        {
          TimerElapsed( null , null ) ;

          if (_Timer != null)
          {
            _Timer.Dispose( ) ;
          }

          _Timer = null ;
        }
      }

      #endregion
    }

    /// <summary>
    /// Grouping helper that keeps source order and groups only adjacent items.
    /// </summary>
    internal static class LinqExtension
    {
      /// <summary>
      /// Unlike GroupBy, an item joins a group only if its key equals the key of the item before
      /// it. Example: keys a, a, b, a yield three groups: a with two items, then b, then a again.
      /// When keys compare equal, the group's key becomes the latest item's key.
      /// </summary>
      internal static IEnumerable<IGrouping<TKey , TSource>> GroupByWithOrder<TSource , TKey>( IEnumerable<TSource> source , Func<TSource , TKey> keySelector , IEqualityComparer<TKey> comparer )
      {
        GroupingWithOrder<TKey , TSource> lastGrouping = null ;
        foreach (var item in source)
        {
          var key = keySelector( item ) ;
          if (lastGrouping is object && comparer.Equals( lastGrouping.Key , key ))
          {
            lastGrouping.Key = key ;
            lastGrouping.Add( item ) ;
          }
          else
          {
            if (lastGrouping != null && lastGrouping.Any( ))
            {
              yield return lastGrouping ;
            }

            lastGrouping = new GroupingWithOrder<TKey , TSource>( ) ;
            lastGrouping.Key = key ;
            lastGrouping.Add( item ) ;
          }
        }

        if (lastGrouping != null && lastGrouping.Any( ))
        {
          yield return lastGrouping ;
        }
      }

      /// <summary>
      /// A list that also carries the group key, so each run can be returned as an IGrouping.
      /// </summary>
      private class GroupingWithOrder<TKey , TElement> : List<TElement> , IGrouping<TKey , TElement>
      {
        #region IGrouping<TKey,TElement> Members

        public TKey Key { get ; set ; }

        #endregion
      }
    }
  }
}
