/*
 * Connects to a list service over WCF and relays the change notifications it pushes back. InitWcf
 * builds a ClientProxy with this object as the callback target, attaches the connect and closing
 * handlers and then initializes the proxy. On connect the client registers its identity for
 * callbacks, sets IsConnected and raises ConnectedChanged; on closing it does the same steps in
 * reverse order. Incoming InformClient calls deserialize the payload and hand it to OnInformData.
 */
using System;
using System.ServiceModel;
using MiveTra.Base.ListBase.Contracts;
using MiveTra.Base.Logging;
using MiveTra.Base.Services;

namespace MiveTra.Base.ListBase.Client {
  /// <summary>
  /// Callbacks bypass the synchronization context and may run concurrently, so OnInformData
  /// handlers can be called on several threads at once.
  /// </summary>
  [CallbackBehavior(UseSynchronizationContext=false, ConcurrencyMode=ConcurrencyMode.Multiple, MaxItemsInObjectGraph=Int32.MaxValue)]
  internal class Client : IDisposable, IListWcfCallback {
    private static readonly ILogger _Logger = LogManager.GetLogger(typeof(Client));
    internal IClientProxy<IListWcf> ServerProxy;
    private readonly IClientInfo _ClientInfo;

    public bool IsConnected { get; private set; }

    public Client(IClientInfo clientInfo) {
      if(clientInfo == null)
        throw new ArgumentNullException("clientInfo");

      _ClientInfo = clientInfo;
    }

    public InformDataCallback OnInformData;

    void IListWcfCallback.InformClient(string listName, byte[] data) {
      _Logger.Debug("ListChanged-Enter");
      // The cast throws if the payload does not deserialize to ActionData.
      var res = (ActionData) Serializer.Deserialize(data);
      // The local copy keeps a concurrent unsubscribe from turning the delegate null between the
      // check and the call.
      var copy = OnInformData;
      if(copy != null)
        copy(listName, res);
      _Logger.Debug("ListChanged-Leave");
    }

    public void InitWcf(string hostName, string appName, string instanceName, BindingTimeouts bindingTimeouts) {
      ServerProxy = new ClientProxy<IListWcf>(_Logger, this);
      if(bindingTimeouts == null)
        bindingTimeouts = BindingTimeouts.ShortTimeouts;
      // Handlers are attached before Init so that a connection made during Init is not missed.
      ServerProxy.Connected += ClientProxyConnected;
      ServerProxy.ClosingConnection += ClientProxyClosingConnection;
      // OnlyLocal is true when hostName is null or empty.
      ServerProxy.Init(SearchStrategy.LocalOnly, ServiceHostHelper.DefaultBindingHighQuotas(bindingTimeouts), new MetadataSearchOptions { HostName = hostName, OnlyLocal = String.IsNullOrEmpty(hostName), Application = appName, InstanceId = instanceName}, ReconnectTimer.Seconds);
    }

    private void ClientProxyConnected(object sender, ClientProxyEventArgs<IListWcf> e) {
      _Logger.Debug("in ClientProxyConnected");
      e.Proxy.RegisterCallback(new RegisterCallbackRequest {
          Register = true,
          ClientId = _ClientInfo.ClientId,
          HostName = _ClientInfo.ClientHostName,
          ProcessName = _ClientInfo.ClientProcessName
      });
      IsConnected = true;
      { var copy = ConnectedChanged; if(copy != null) copy(this, true); }
    }

    internal event ConnectedChangedEventHandler ConnectedChanged;

    private void ClientProxyClosingConnection(object sender, ClientProxyEventArgs<IListWcf> e) {
      _Logger.Debug("in ClientProxyClosingConnection");
      IsConnected = false;
      { var copy = ConnectedChanged; if(copy != null) copy(this, false); }
      // Subscribers learn of the disconnect before the callback registration is withdrawn.
      e.Proxy.RegisterCallback(new RegisterCallbackRequest {
          Register = false,
          ClientId = _ClientInfo.ClientId,
          HostName = _ClientInfo.ClientHostName,
          ProcessName = _ClientInfo.ClientProcessName
      });
    }

    #region IDisposable Members

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

    #region protected methods

    protected virtual void Dispose(bool disposing) {
      if(disposing) {
        if(ServerProxy != null)
          ServerProxy.Dispose();
        // Clearing the field makes a second Dispose call skip the proxy.
        ServerProxy = null;
      }
    }

    #endregion
  }
}
