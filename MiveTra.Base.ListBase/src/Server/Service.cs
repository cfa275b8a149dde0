/*
 * Per-session WCF endpoint that connects one remote client to the ListServerManager stored as the
 * Tag of the hosting ServiceHostWithTag. RegisterCallback records the client, subscribes this
 * session to the manager's events and announces the connection. From then on, manager broadcasts
 * pass through OnInformClient, filtered by client id, and go out over the callback channel via
 * CallbackHelper with this session's CallOrderedContext. ExecuteFunc deserializes a request, runs
 * it on the manager and serializes the reply. Deregistration, a failed callback and Dispose all
 * detach the session again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using MiveTra.Base.Communication;
using MiveTra.Base.ListBase.Client;
using MiveTra.Base.ListBase.Contracts;
using MiveTra.Base.Logging;
using MiveTra.Base.Services;

namespace MiveTra.Base.ListBase.Server
{
  /// <summary>
  /// One instance per client session; Multiple concurrency means incoming calls and manager-raised
  /// events can run on this instance at the same time.
  /// </summary>
  [ServiceBehavior(
    InstanceContextMode = InstanceContextMode.PerSession,
    ConcurrencyMode = ConcurrencyMode.Multiple,
    MaxItemsInObjectGraph = Int32.MaxValue
    )]
  internal sealed class Service : ServiceBase, IListWcf
  {
    private static readonly ILogger _Logger = LogManager.GetLogger(typeof(Service));

    private IClientInfo _ClientInfo;
    private IListWcfCallback _ClientCallback;
    private Guid _ClientId;
    private ListServerManager _Owner;
    /// <summary>
    /// Every callback for this session is made through this one context; Dispose sets it to null,
    /// which OnInformClient checks.
    /// </summary>
    private CallOrderedContext _Context = new CallOrderedContext();
    /// <summary>
    /// Shared by all sessions and guarded by locking the list itself. Entries hold the callback
    /// only weakly, and an entry is removed only when a later AddClient finds its channel
    /// collected.
    /// </summary>
    private static readonly List<ClientInfo> _Clients = new List<ClientInfo>();

    public Service()
    {
      _Logger.Debug("Service");
      AttachCallbackContextForRemoteDebugging(_Context);
    }

    #region IListWcf Members

    /// <summary>
    /// Client calls this function to register for callbacks
    /// </summary>
    /// <exception cref="ArgumentNullException">Request must not be null</exception>
    public void RegisterCallback(RegisterCallbackRequest request)
    {
      if (request == null) throw new ArgumentNullException("request");

      RegisterCallback(request.Register, request.ClientId, request.HostName, request.ProcessName);
    }

    /// <summary>
    /// Client calls this function to register for callbacks
    /// </summary>
    /// <param name="register">True to register otherwise false</param>
    /// <param name="clientId">The unique id of the client - must be kept between multiple runs</param>
    /// <param name="hostName">The name of the host</param>
    /// <param name="processName">The name of the process</param>
    private void RegisterCallback(bool register, Guid clientId, string hostName, string processName)
    {
      if (_Logger.IsDebugEnabled)
      {
        _Logger.DebugFormat(
          "RegisterCallback: {0}, ClientId: {1}, Host: {2}, Process: {3}",
          register, clientId, hostName, processName
        );
      }

      // Labels this session in the base class's remote-debugging info, for both registering and
      // deregistering.
      RemoteDebuggingInfo.Name = clientId.ToString();
      RemoteDebuggingInfo.HostName = hostName;
      RemoteDebuggingInfo.ProcessName = processName;

      // Deregistration acts only while a callback is held, so repeated calls after the first do
      // nothing.
      if (register == false)
      {
        if (_ClientCallback != null)
        {
          var owner = _Owner;
          if (owner != null)
          {
            // _Owner is cleared before the manager is notified, so a nested or concurrent
            // deregistration finds no owner and does not report the disconnect twice.
            _Owner = null;
            owner.ClientChangedFromWcf(_ClientInfo, false);
            owner.OnInformClient -= OnInformClient;
          }

          _ClientCallback = null;
        }
      }
      else
      {
        // Outside an active WCF call there is no operation context, and registration then does
        // nothing.
        OperationContext opContext = OperationContext.Current;

        if (opContext != null)
        {
          //Get a reference to the registered service handler
          var serviceHost = opContext.Host as ServiceHostWithTag<ListServerManager>;
          //Save a reference to the client callback interface
          var newClientCallback = opContext.GetCallbackChannel<IListWcfCallback>();
          // The manager is taken from the host's Tag, so the host must be a
          // ServiceHostWithTag<ListServerManager>.
          if (serviceHost == null) throw new InvalidOperationException("Service host not setup correctly. Missing valid Tag.");

          // Only one registration per session is accepted; a second one throws.
          if (_ClientCallback == null)
          {
            _Owner = serviceHost.Tag;
            _ClientId = clientId;
            _ClientInfo = AddClient(newClientCallback, clientId, hostName, processName);
            _ClientCallback = newClientCallback;

            // The config handler is subscribed only for the duration of ClientConnected, so
            // configuration the manager sends while this client connects passes through this
            // session, and the session stops receiving config events afterwards.
            _Owner.OnSendConfigToClient += _Owner_OnSendConfigToClient;
            _Owner.ClientConnected(_ClientInfo);
            _Owner.OnSendConfigToClient -= _Owner_OnSendConfigToClient;

            // Change notifications are hooked up only after the config has been sent, and the
            // manager hears about the new client last.
            _Owner.OnInformClient += OnInformClient;
            _Owner.ClientChangedFromWcf(_ClientInfo, true);
          }
          else
          {
            throw new InvalidOperationException("Callback already registered!");
          }
        }
      }

      if (_Logger.IsDebugEnabled)
        _Logger.DebugFormat("RegisterCallback: {0}- Leave", register);
    }

    /// <summary>
    /// A null clients array reaches every session; otherwise the call is skipped unless this
    /// session's id is listed. For example, an array holding ids A and B reaches only the sessions
    /// registered as A or B.
    /// </summary>
    private void _Owner_OnSendConfigToClient(string list, byte[] data, IClientInfo[] clients)
    {
      if (clients != null && clients.Any(p => p.ClientId == _ClientId) == false)
        return;

      _Logger.Debug("_Owner_OnSendConfigToClient-enter");

      // The channel is handed over as a getter rather than as the current value; if it yields
      // null, the WCF call is skipped. ClientCallFailed is the handler for a failed call.
      CallbackHelper.CallClientOrdered(_Context, () => _ClientCallback,
        (IListWcfCallback channel) =>
        {
          _Logger.Debug("_Owner_OnSendConfigToClient-before WCF-call");
          if (channel != null)
          {
            channel.InformClient(list, data);
            _Logger.Debug("_Owner_OnSendConfigToClient-after WCF-call");
          }
        },
        ClientCallFailed,
        _Logger);

        _Logger.Debug("_Owner_OnSendConfigToClient-leave");
    }

    /// <summary>
    /// Reacts to a failed callback by deregistering this session with its stored identity; any
    /// exception from that is logged, not rethrown.
    /// </summary>
    private void ClientCallFailed()
    {
      _Logger.Warn("ClientCallFailed!");
      try
      {
        RegisterCallback(false, _ClientInfo.ClientId, _ClientInfo.ClientHostName, _ClientInfo.ClientProcessName);
      }
      catch (Exception ex)
      {
        _Logger.Error(ex);
      }
    }

    /// <summary>
    /// Informs all connected Clients about changes of the server list
    /// </summary>
    /// <param name="listName">Name of the changed list</param>
    /// <param name="bytes">The serialized data that describes the change. Including:
    /// * EventId
    /// * PropertyName
    /// * Value
    /// </param>
    private void OnInformClient(string listName, byte[] bytes, IClientInfo[] clients)
    {
      // Events arriving after Dispose find _Context null and are logged and dropped.
      if (_Context == null)
      {
        _Logger.Error("OnInformClient: Service already disposed!");
        return;
      }

      // Uses the same client-id filter as _Owner_OnSendConfigToClient.
      if (clients != null && clients.Any(p => p.ClientId == _ClientId) == false)
        return;

      _Logger.Debug("OnInformClient-enter");

      CallbackHelper.CallClientOrdered(_Context, () => _ClientCallback,
        (IListWcfCallback channel) =>
        {
          _Logger.Debug("OnInformClient-before WCF-call");
          if (channel != null)
          {
            channel.InformClient(listName, bytes);
            _Logger.Debug("OnInformClient-after WCF-call");
          }
        },
        ClientCallFailed,
        _Logger);

      _Logger.Debug("OnListChanged-leave");
    }

    /// <summary>
    /// Execute a function within the provider
    /// </summary>
    byte[] IListWcf.ExecuteFunc(string listName, byte[] data)
    {
      // Uses the manager from the host's Tag rather than _Owner, so requests are handled even in a
      // session that has not registered a callback.
      OperationContext opContext = OperationContext.Current;
      if (opContext != null)
      {
        var serviceHost = opContext.Host as ServiceHostWithTag<ListServerManager>;
        if (serviceHost != null)
        {
          // The cast throws if the bytes deserialize to an object that is not ActionData.
          var actionData = (ActionData)Contracts.Serializer.Deserialize(data);
          var returnData = serviceHost.Tag.ExecuteFuncFromWcf(listName, actionData);

          if (returnData != null)
            return Contracts.Serializer.Serialize(returnData);
        }
      }
      // Null is returned when there is no operation context, the host carries no manager tag, or
      // the manager returned no data.
      return null;
    }
    #endregion

    /// <summary>
    /// Creates the client record, adds it to the shared list, then sweeps out every entry whose
    /// callback has been collected.
    /// </summary>
    private static IClientInfo AddClient(
      IListWcfCallback callback, Guid clientId, string hostName, string processName)
    {
      var ci = new ClientInfo();
      ci.CallbackInterface = new WeakReference(callback);
      ci.ClientId = clientId;
      ci.ClientHostName = hostName;
      ci.ClientProcessName = processName;

      lock (_Clients)
      {
        _Clients.Add(ci);
        // i advances only when nothing was removed, because RemoveAt shifts the next entry into
        // slot i; this way adjacent dead entries are all removed.
        for (int i = 0; i < _Clients.Count; )
        {
          if (_Clients[i].CallbackInterface.IsAlive == false)
            _Clients.RemoveAt(i);
          else
            ++i;
        }
      }
      return ci;
    }

    /// <summary>
    /// After the base session sync, pushes the list state to this session's client through the
    /// manager captured at registration.
    /// </summary>
    protected override void SyncSession()
    {
      base.SyncSession();
      _Owner.SyncListToClientFromWcf(_ClientInfo);
    }

    #region Disposable

    /// <summary>
    /// Managed cleanup mirrors deregistration: report the disconnect, unsubscribe from change
    /// events, drop the owner and callback, then dispose the context and set it to null. The shared
    /// _Clients entry is left for AddClient's sweep.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (_ClientCallback != null)
        {
          if (_Owner != null)
          {
            _Owner.ClientChangedFromWcf(_ClientInfo, false);
            _Owner.OnInformClient -= OnInformClient;
            _Owner = null;
          }
          _ClientCallback = null;
        }

        if (_Context != null)
        {
          _Context.Dispose();
        }
        _Context = null;
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// The finalizer passes false, so event unsubscription and context disposal are skipped on that
    /// path.
    /// </summary>
    ~Service()
    {
      Dispose(false);
    }

    #endregion

  }
}
