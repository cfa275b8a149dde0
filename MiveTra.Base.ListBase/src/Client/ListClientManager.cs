/*
 * Two client managers connect to a list server and share the request and notification flow of
 * ListClientManagerBase. ListClientManager goes through a WCF-based Client and sends each
 * ActionData as serialized bytes. ListClientManagerSipc goes through a SipcClient proxy and passes
 * ActionData objects directly. Both stamp the client identity onto every request, rethrow a
 * ServerException carried back in a reply, and forward server pushes to OnInformData and
 * connection changes to OnConnectedChanged. StartConnect (or AssignSipcClient) must run before
 * ExecuteListFunc, because the client and proxy fields stay null until then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using MiveTra.Base.Communication.Distributed;
using MiveTra.Base.Logging;
using MiveTra.Base.ListBase.Contracts;
using MiveTra.Base.Services;

namespace MiveTra.Base.ListBase.Client
{
  /// <summary>
  /// Event arguments carrying the list clients that became connected.
  /// </summary>
  public class ListsConnectedEventArgs : EventArgs
  {
    public ListsConnectedEventArgs( IEnumerable<IListClient> lists )
    {
      Lists = lists;
    }

    public IEnumerable<IListClient> Lists { get; set; }
  }


  /// <summary>
  /// Event arguments carrying the new connection state.
  /// </summary>
  public class ConnectedChangedEventArgs : EventArgs
  {
    public ConnectedChangedEventArgs( bool connected )
    {
      Connected = connected;
    }

    public bool Connected { get; set; }
  }

  /// <summary>
  /// Manager that reaches the server through the WCF-based Client class, with payloads sent as byte
  /// arrays.
  /// </summary>
  public sealed class ListClientManager : ListClientManagerBase
  {
    #region Constructor

    public ListClientManager( ISynchronizeInvoke sync = null )
      : base( sync )
    {
    }

    #endregion
    #region Client Methods

    #region Client Connection handling

    /// <summary>
    /// Handlers are attached before InitWcf opens the connection, so connection changes and pushed
    /// data raised while it runs reach this manager.
    /// </summary>
    public void StartConnect( string host, string appName = null, string instanceName = null, BindingTimeouts bindingTimeouts = null )
    {
      _Client = new Client( this );
      _Client.ConnectedChanged += new ConnectedChangedEventHandler( ClientConnectedChanged );
      _Client.OnInformData += new InformDataCallback( OnClientInformData );
      _Client.InitWcf( host, appName, instanceName, bindingTimeouts );
    }

    private void OnClientInformData( string listName, ActionData data )
    {
      OnInformData( listName, data );
    }

    /// <summary>
    /// False until StartConnect has created a client, and again once Dispose has cleared it.
    /// </summary>
    public override bool IsConnected
    {
      get { return _Client != null && _Client.IsConnected; }
    }


    private void ClientConnectedChanged( object sender, bool isConnected )
    {
      OnConnectedChanged( isConnected );
    }

    #endregion

    /// <summary>
    /// Overwrites the identity fields on the caller's own data object. It then serializes the
    /// object, sends the bytes via ExecuteFunc and deserializes the reply. A null reply, or one
    /// that is not an ActionData, yields null. A reply carrying a ServerException is rethrown on
    /// this side.
    /// </summary>
    protected override ActionData ExecuteListFunc( string listName, ActionData data )
    {
      if( data == null ) throw new ArgumentNullException( "data" );

      if( Logger.IsInfoEnabled ) Logger.InfoFormat( "ExecuteFunc: Id: {0}, ListName: {1}", ClientId, listName );

      data.ClientId = ClientId;
      data.ClientHostName = ClientHostName;
      data.ClientProcessName = ClientProcessName;

      byte[] dataBuffer = Serializer.Serialize( data );

      // Depends on StartConnect having set _Client; before that the field is null.
      var resultData = _Client.ServerProxy.CallDirect<byte[]>( p => p.ExecuteFunc( listName, dataBuffer ) );
      if( resultData != null )
      {
        var result = Serializer.Deserialize( resultData ) as ActionData;
        if( result != null && result.ServerException != null )
        {
          throw result.ServerException;
        }
        return result;
      }
      return null;
    }

    #region Finish

    /// <summary>
    /// On disposing, the WCF client is disposed and released before the base class cleans up.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( _Client != null ) _Client.Dispose();
        _Client = null;
      }
      base.Dispose( disposing );
    }

    #endregion

    #endregion
    #region Fields

    private Client _Client;

    #endregion
  }

  /// <summary>
  /// Manager over an SIPC transport; it is also the callback object handed to the proxy, so server
  /// calls arrive in CallClient.
  /// </summary>
  public sealed class ListClientManagerSipc : ListClientManagerBase, IListBaseCallbackInterface
  {
    #region Constructor

    public ListClientManagerSipc( ISynchronizeInvoke sync = null )
      : base( sync )
    {
    }

    #endregion

    #region Client Methods

    #region Client Connection handling

    /// <summary>
    /// The SipcClient created here is owned by this instance and disposed with it. Only one
    /// StartConnect or AssignSipcClient call is accepted per instance, because a second call finds
    /// _ClientSideProxy set.
    /// </summary>
    public void StartConnect( ITransport transport )
    {
      if( transport == null ) throw new ArgumentNullException( "transport" );
      if( _ClientSideProxy != null ) throw new InvalidOperationException( "Client already assigned!" );
      _ClientManager = new SipcClient( transport, false );
      if (_Logger.IsInfoEnabled)
      {
        _Logger.InfoFormat("StartConnect: {0}", transport.GetType().FullName);
      }
      _ClientSideProxy = _ClientManager.CreateProxy<IListBaseServerInterface, IListBaseCallbackInterface>( this, false );
      _ClientSideProxy.ConnectedChanged += ClientSideProxyConnectedChanged;
      _ClientSideProxy.Start();
      _ClientManager.Start();
    }

    /// <summary>
    /// Uses a SipcClient owned by the caller. It is flagged as assigned so Dispose leaves it alive,
    /// and it is not started here. An already started client is only logged as an error, not
    /// rejected.
    /// </summary>
    public void AssignSipcClient(SipcClient sipcClient)
    {
      if (sipcClient == null) throw new ArgumentNullException("sipcClient");
      if (_ClientSideProxy != null) throw new InvalidOperationException("Client already assigned!");
      _ClientManagerAssigned = true;
      _ClientManager = sipcClient;
      if (_ClientManager.IsStarted)
      {
        _Logger.Error("AssignSipcClient: It is not allowed to assign a SipcClient, if the client is already started!");
      }
      _ClientSideProxy = _ClientManager.CreateProxy<IListBaseServerInterface, IListBaseCallbackInterface>(this, false);
      _ClientSideProxy.ConnectedChanged += ClientSideProxyConnectedChanged;
      _ClientSideProxy.Start();
    }
    #region Client side connection handling

    private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ListClientManagerSipc));

    /// <summary>
    /// Runs on every connect, including reconnects. It registers the client identity with the
    /// server before OnConnectedChanged is raised; on disconnect it only forwards the state.
    /// </summary>
    private void ClientSideProxyConnectedChanged( object sender, ConnectedChangedEventArgs<IListBaseServerInterface> e )
    {
      if (_Logger.IsInfoEnabled)
      {
        _Logger.InfoFormat("ClientSideProxyConnectedChanged: {0}", e.Connected);
      }
      if( e.Connected )
      {
        // The registration carries Register = true plus the same identity fields stamped onto
        // every request.
        var registerData = new RegisterActionData { Register = true };
        registerData.ClientId = ClientId;
        registerData.ClientHostName = ClientHostName;
        registerData.ClientProcessName = ClientProcessName;
        _ClientSideProxy.ServerObject.Register( registerData );
      }
      ClientConnectedChanged( e.Connected );
    }

    #endregion

    private void ClientConnectedChanged( bool isConnected )
    {
      OnConnectedChanged( isConnected );
    }

    public override bool IsConnected
    {
      get
      {
        if( _ClientSideProxy == null ) return false;
        return _ClientSideProxy.IsConnected;
      }
    }

    #endregion

    /// <summary>
    /// Unlike the WCF variant, the ActionData travels as an object without the byte serializer. A
    /// reply carrying a ServerException is rethrown here, and a null reply yields null.
    /// </summary>
    protected override ActionData ExecuteListFunc( string listName, ActionData data )
    {
      if( data == null ) throw new ArgumentNullException( "data" );

      data.ClientId = ClientId;
      data.ClientHostName = ClientHostName;
      data.ClientProcessName = ClientProcessName;

      var resultData = _ClientSideProxy.ServerObject.Execute( listName, data );
      if( resultData != null )
      {
        if (resultData.ServerException != null)
        {
          throw resultData.ServerException;
        }
        return resultData;
      }
      return null;
    }

    #region IListBaseCallbackInterface Members

    /// <summary>
    /// Server pushes arrive here and are forwarded unchanged to OnInformData.
    /// </summary>
    void IListBaseCallbackInterface.CallClient( string listName, ActionData data )
    {
      OnInformData( listName, data );
    }

    #endregion

    #region Finish

    /// <summary>
    /// Unsubscribes from the proxy and stops it. The SipcClient is disposed only when StartConnect
    /// created it, not when it came from AssignSipcClient.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( _ClientSideProxy != null )
        {
          _ClientSideProxy.ConnectedChanged -= ClientSideProxyConnectedChanged;
          _ClientSideProxy.Stop();
        }
        if( (_ClientManager != null) && (_ClientManagerAssigned == false) ) _ClientManager.Dispose();
        _ClientSideProxy = null;
      }
      base.Dispose( disposing );
    }

    #endregion

    #endregion
    #region Fields

    private SipcClient _ClientManager;

    /// <summary>
    /// True when the SipcClient came from AssignSipcClient, so its lifetime belongs to the caller.
    /// </summary>
    private bool _ClientManagerAssigned;
    private Proxy<IListBaseServerInterface> _ClientSideProxy;

    #endregion
  }

  /// <summary>
  /// Registration message sent with Register = true each time the SIPC proxy connects.
  /// </summary>
  [Serializable]
  public class RegisterActionData : ActionData
  {
    public bool Register { get; set; }
  }
}
