/*
 * Keeps a table of proxy records, registers them with a server over a client transport on a
 * background worker thread, and routes calls coming from the server to local callback objects or
 * proxy event handlers. Public factory methods create Proxy<T> wrappers, and those wrappers use
 * the internal methods to add records, mark them for removal, and query or wait on their
 * connection state. Adding or marking a record signals an auto-reset event that wakes the worker.
 * The worker registers NotConnected records while the transport is connected and unregisters
 * ShouldBeRemoved ones. Transport connection events either wake the worker or push records back to
 * NotConnected so they are registered again, and one lock on the table guards both the dictionary
 * and the wake-up event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using IInvocation = global::Castle.DynamicProxy.IInvocation;
using MiveTra.Base.Communication.Distributed.Proxy;
using MiveTra.Base.Communication.Distributed.Transport;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Communication.Distributed
{
  /// <summary>
  /// Implements IParentManager so that intercepted proxy calls arrive in CallParent, while
  /// IDisposable runs the ordered shutdown in Dispose(bool).
  /// </summary>
  public sealed class SipcClient : IParentManager, IDisposable
  {
    // // // // // // // // // // // // // // // // // // // // // // // 
    //
    // Use _Logger only for error / fatal output or important stuff...
    //
    // // // // // // // // // // // // // // // // // // // // // // // 
    private static readonly ILogger _Logger = LogManager.GetLogger(typeof(SipcClient));

    /// <summary>
    /// Optional; when null or when the caller is already on its thread, callbacks run inline on
    /// whatever thread the transport raises them on.
    /// </summary>
    private readonly ISynchronizeInvoke _Sync;

    /// <summary>
    /// Created once per client and sent with every register and unregister request.
    /// </summary>
    private readonly IClientInfo _ClientInfo = new ClientInformation();
    /// <summary>
    /// Auto-reset, so several Set calls before the worker reaches WaitOne collapse into one
    /// wake-up; no work is lost because each pass rescans every record's state. Dispose closes it
    /// and sets it to null, which is why every Set checks for null under the table lock.
    /// </summary>
    private AutoResetEvent _CheckWork = new AutoResetEvent(false);
    private Thread _DoWorkThread = null;
    /// <summary>
    /// Volatile so the worker sees the flag written by Dispose without taking a lock.
    /// </summary>
    private volatile bool _End = false;
    /// <summary>
    /// Set to null by Dispose only after the worker has been joined.
    /// </summary>
    private IClientTransport _Transport;

    // // // // // // // // // // // // // // // // // // // // // // // 
    // 
    // Not always all objects but only the 'ProxyState.ShouldBeRemoved'/'ProxyState.Connecting' objects,
    // always use lock before element access...
    // 
    // // // // // // // // // // // // // // // // // // // // // // //
    private readonly Dictionary<Guid, ProxyInfo> _ServerObjects = new Dictionary<Guid, ProxyInfo>();

    /// <summary>
    /// Creates a new client instance.
    /// Immediatly after instantiation the client starts to try connecting to the server.
    /// </summary>
    /// <param name="transport">The transport that the client should use.</param>
    /// <param name="autoStart">'true' to automatically start the client in contrast to call 'Start()' manually.</param>
    /// <param name="sync">
    /// The <see cref="ISynchronizeInvoke"/> that determines the
    /// thread in which the callbacks invoked.
    /// </param>
    /// <exception cref="ArgumentNullException">Thrown when transport is '<c>null</c>'.</exception>
    public SipcClient(ITransport transport, bool autoStart = true, ISynchronizeInvoke sync = null)
    {
      // The transport is the only required argument; sync may be null and autoStart defaults to
      // true.
      if (transport == null)
      {
        throw new ArgumentNullException("transport");
      }

      _Sync = sync;

      // The handlers are attached before Start calls StartConnect, so connection and call events
      // raised by the new transport are not missed.
      _Transport = transport.CreateClient();
      _Transport.ConnectedChanged += TransportOnConnectedChanged;
      _Transport.ClientCalled += TransportClientCalled;

      if (_Logger.IsInfoEnabled)
      {
        _Logger.InfoFormat("SipcClient created with '{0}' as transport (autoStart: {1})", transport.GetType().FullName, autoStart);
      }

      // With autoStart false, no worker thread exists and no connect is attempted until Start is
      // called.
      if (autoStart)
      {
        Start();
      }
    }

    /// <summary>
    /// Calls the action synchronously (as possible) in the sync context passed in the constructor.
    /// </summary>
    /// <param name="action">The action to start.</param>
    /// <param name="synInvoke">
    /// '<c>true</c>' to try to start the action syncrhonously in contrast to asynchronously.
    /// Asynchronously is always the preferred way if possible.
    /// </param>
    private void SyncCall(Action action, bool synInvoke = false)
    {
      // This inline path ignores synInvoke, so the action always completes before SyncCall returns
      // here.
      if (_Sync == null || !_Sync.InvokeRequired)
      {
        if (action != null)
        {
          action();
        }
        return;
      }

      // Invoke blocks until the action has run on the sync thread, so a ReturnValue written by the
      // action is in place when the transport reads it after the call returns.
      if (synInvoke)
      {
        // This is only sync if the client is calling it (use Sync = false for that)...
        _Sync.Invoke(action, null);
      }
      else
      {
        // BeginInvoke returns at once; the action runs later and its result and exceptions are not
        // observed here.
        _Sync.BeginInvoke(action, null);
      }
    }

    /// <summary>
    /// Event raises have no result, so return values are switched off and handlers are queued
    /// asynchronously. Any other method goes to CallMethod, which decides for itself whether to
    /// block.
    /// </summary>
    private void TransportClientCalled(object sender, TransportClientCalledEventArgs e)
    {
      if (e.Invocation.Method.MemberType == MemberTypes.Event)
      {
        e.UseReturnValues = false;
        SyncCall(() => CallEventHandler(e));
      }
      else
      {
        CallMethod(e);
      }
    }

    /// <summary>
    /// Collects matching records in up to three passes under the lock. First it takes records whose
    /// InstanceId equals the call's CallbackInstanceId, which also switches return values on. Next
    /// it adds either the records named in ProxyIds or, if that list is empty, the records whose
    /// CallbackInstanceId matches. Example: the CallbackInstanceId equals proxy A's id and ProxyIds
    /// lists A and B, so the result is [A, B] with UseReturnValues true.
    /// </summary>
    private void CallMethod(TransportClientCalledEventArgs e)
    {
      bool useReturnValues = false;
      List<ProxyInfo> all;
      lock (_ServerObjects)
      {
        all = new List<ProxyInfo>();

        // InstanceId is the dictionary key, so this pass finds at most one record.
        ProxyInfo[] callbackInstances = _ServerObjects.Values.Where(p => p.Proxy.InstanceId == e.CallbackInstanceId).ToArray();
        foreach (ProxyInfo pi in callbackInstances)
        {
          if (!all.Any(p => ReferenceEquals(p, pi)))
          {
            all.Add(pi);
            useReturnValues = true;
          }
        }
        // Set before any callback runs. When it is true, SyncCall below uses the blocking Invoke,
        // so the result is written before CallMethod returns.
        e.UseReturnValues = useReturnValues;

        // ProxyIds entries are appended only when not already collected, so each proxy is invoked
        // once.
        if (e.ProxyIds != null && e.ProxyIds.Any())
        {
          // ProxyIds entries are matched against each record's own InstanceId, not its
          // CallbackInstanceId.
          ProxyInfo[] idInstances = _ServerObjects.Values.Where(p => e.ProxyIds.Any(q => p.Proxy.InstanceId == q)).ToArray();
          all.AddRange(idInstances.Where(pi => !all.Any(p => ReferenceEquals(p, pi))).ToArray());
        }
        else
        {
          // // // // // // // // // // // // // // // // // // // // // // 
          // 
          // Support for callback registration which is not directly passing the instance id...
          //
          // // // // // // // // // // // // // // // // // // // // // //
          ProxyInfo[] callbackIdInstances = _ServerObjects.Values.Where(p => p.Proxy.CallbackInstanceId == e.CallbackInstanceId).ToArray();
          foreach (ProxyInfo pi in callbackIdInstances)
          {
            if (!all.Any(p => ReferenceEquals(p, pi)))
            {
              all.Add(pi);
            }
          }
        }
      }

      // If nothing matched, the call is dropped without a log entry.
      if (all.Count > 0)
      {
        bool callbackInstanceFound = false;
        foreach (ProxyInfo proxyInfo in all)
        {
          try
          {
            // Records without a callback object are skipped. These are proxies created without a
            // callback interface.
            if (proxyInfo.CallbackInstance != null)
            {
              // ReSharper disable once AccessToModifiedClosure
              ProxyInfo callbackInstance = proxyInfo;
              callbackInstanceFound = true;
              // When several records run with blocking invoke, each one overwrites
              // Invocation.ReturnValue, so the last record's result remains.
              SyncCall(() => CallMethodDirect(e, callbackInstance), useReturnValues);
            }
          }
          catch (Exception exp)
          {
            // A failure in one record is logged and the loop continues, so the remaining records
            // are still called.
            _Logger.Error("Error during calling callback instance!", exp);
          }
        }

        if (!callbackInstanceFound)
        {
          // Reached only when records matched but none carried a callback object; all of them are
          // listed for diagnosis.
          _Logger.ErrorFormat("Could not find callback instance id!{0}", GetProxyInfosAsString(all));
        }
      }
    }

    /// <summary>
    /// Each entry starts with AppendLine, so the text begins with a line break and sits on its own
    /// lines after the log message.
    /// </summary>
    private static string GetProxyInfosAsString(IEnumerable<ProxyInfo> proxyInfos)
    {
      StringBuilder sb = new StringBuilder();
      foreach (ProxyInfo pi in proxyInfos)
      {
        sb.AppendLine();
        if (pi.Proxy != null)
        {
          sb.AppendFormat(CultureInfo.InvariantCulture, "Proxy: Type: {0}, Id: {1}, InstanceName: {2} / Callback: {3}, id: {4}",
            pi.Proxy.RegisteredInterfaceType,
            pi.Proxy.InstanceId,
            pi.Proxy.InstanceName,
            pi.Proxy.CallbackInterfaceType,
            pi.Proxy.CallbackInstanceId
            );
        }
        else
        {
          sb.Append("Proxy: (null)");
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Uses plain reflection on the stored callback object. Exceptions thrown by the target arrive
    /// wrapped in TargetInvocationException.
    /// </summary>
    private static void CallMethodDirect(TransportClientCalledEventArgs e, ProxyInfo proxyInfo)
    {
      object res = e.Invocation.Method.Invoke(proxyInfo.CallbackInstance, e.Invocation.Arguments);
      e.Invocation.ReturnValue = res;
    }

    /// <summary>
    /// Matches only on the record's own InstanceId. The method name is passed as the event name to
    /// the proxy, which raises its stored delegates and reports per-delegate failures through the
    /// logging callback.
    /// </summary>
    private void CallEventHandler(TransportClientCalledEventArgs e)
    {
      ProxyInfo[] callbackInstances;
      lock (_ServerObjects)
      {
        // The matches are copied under the lock so that handlers run outside it and can call back
        // into the client without deadlocking.
        callbackInstances = _ServerObjects.Values.Where(p => p.Proxy.InstanceId == e.CallbackInstanceId).ToArray();
      }

      if (callbackInstances.Length > 0)
      {
        foreach (ProxyInfo proxyInfo in callbackInstances)
        {
          try
          {
            proxyInfo.Proxy.CallEventHandler(e.Invocation.Method.Name, e.Invocation.Arguments, exp => _Logger.Error("Error during calling event delegates", exp));
          }
          catch (Exception exp)
          {
            _Logger.Error("Error during calling event handler!", exp);
          }
        }
      }
    }

    /// <summary>
    /// Starts the client which immediatly starts to connect to the server.
    /// Currently multiple calls are possible and the client will try 
    /// to re-register the proxies automatically if the connection is lost.
    /// </summary>
    public void Start()
    {
      // The worker is created once; later calls only restart the transport's connect.
      if (_DoWorkThread == null)
      {
        _Logger.Info("SipcClient now starting 'RegisterUnregisterThread'");

        // A background thread, so it does not keep the process alive on its own.
        _DoWorkThread = new Thread(RegisterUnregisterThread) { IsBackground = true, Name = "Client-RegisterProxyThread" };
        _DoWorkThread.Start();
      }

      _Transport.StartConnect();
    }

    /// <summary>
    /// Tells if the internal thread is already started.
    /// </summary>
    public bool IsStarted
    {
      // Becomes false again after Dispose clears the thread reference.
      get { return _DoWorkThread != null; }
    }

    /// <summary>
    /// Synchronously stops all connections and disables processing.
    /// </summary>
    public void Stop()
    {
      // Identical to Dispose.
      Dispose(true);
    }

    /// <summary>
    /// Synchronously stops all connections and disables processing.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// The order matters: raise _End, wake the worker, join it, close the wake-up event, then
    /// dispose the transport. This way the worker is neither waiting on a closed handle nor using a
    /// disposed transport. It must not be called from the worker thread, for example from a
    /// connected-changed callback raised during registration, because Join would wait on itself.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (disposing)
      {
        _Logger.Info("SipcClient: Disposing");
        // Set _End so that the internal thread stops...
        _End = true;

        // Trigger the internal thread...
        lock (_ServerObjects)
        {
          if (_CheckWork != null)
          {
            // Set under the table lock so it cannot overlap with the event being closed further
            // down.
            _CheckWork.Set();
          }
        }

        // Wait for the thread the terminate...
        if (_DoWorkThread != null)
        {
          // Blocks until the worker has woken, seen _End and returned.
          _DoWorkThread.Join();
        }
        _DoWorkThread = null;

        lock (_ServerObjects)
        {
          if (_CheckWork != null)
          {
            _CheckWork.Dispose();
          }
          _CheckWork = null;
        }

        // At this point we are sure that the internal processing is no more running...
        // No need for locks etc...

        IDisposable transport = _Transport;
        if (transport != null)
        {
          transport.Dispose();
        }
        // From here on the client cannot be started again through Start, since both the transport
        // and the event are gone.
        _Transport = null;
      }
    }

    public IClientInfo ClientInfo
    {
      get { return _ClientInfo; }
    }

    /// <summary>
    /// On connect, it only wakes the worker, which does the registration. On disconnect, records
    /// return to NotConnected so the next connect registers them again. Each such UpdateState
    /// raises the record's ChangedCallback with false while the table lock is held.
    /// </summary>
    private void TransportOnConnectedChanged(object sender, TransportConnectedEventArgs transportConnectedEventArgs)
    {
      bool isConnected = transportConnectedEventArgs.IsConnected; 
      if (isConnected)
      {
        _Logger.Info("Client connected");

        lock (_ServerObjects)
        {
          if (_CheckWork != null)
          {
            _CheckWork.Set();
          }
        }
      }
      else
      {
        _Logger.Info("Client disconnected");

        lock (_ServerObjects)
        {
          foreach (ProxyInfo pi in _ServerObjects.Values)
          {
            // Records waiting for removal keep their state so they are unregistered rather than
            // registered again.
            if (pi.State != ProxyState.ShouldBeRemoved)
            {
              pi.UpdateState(ProxyState.NotConnected);
            }
          }
        }
      }
    }

    /// <summary>
    /// Each wake-up does one full pass and then blocks again. Records are switched to Connecting
    /// under the lock so no other pass picks them up while the remote call runs outside the lock.
    /// ShouldBeRemoved records stay in the table while the transport is disconnected and are
    /// retried on a later wake-up.
    /// </summary>
    private void RegisterUnregisterThread(object o)
    {
      // ReSharper disable once LoopVariableIsNeverChangedInsideLoop
      while (true)
      {
        _CheckWork.WaitOne();
        if (_End)
        {
          return;
        }

        if (_Transport.IsConnected)
        {
          ProxyInfo[] toConnect;
          lock (_ServerObjects)
          {
            // ErrorOnServerDuringRegister records are not selected, so they are retried only after
            // a transport disconnect resets them to NotConnected.
            toConnect = _ServerObjects.Values.Where(p => p.State == ProxyState.NotConnected).ToArray();
            foreach (ProxyInfo pi in toConnect)
            {
              pi.UpdateState(ProxyState.Connecting);
            }
          }

          if (toConnect.Any())
          {
            DoConnect(toConnect);
          }
        }

        ProxyInfo[] toDisconnect;
        lock (_ServerObjects)
        {
          toDisconnect = _ServerObjects.Values.Where(p => p.State == ProxyState.ShouldBeRemoved).ToArray();
        }

        if (toDisconnect.Any())
        {
          if (_Transport.IsConnected)
          {
            DoDisconnect(toDisconnect);
          }
        }
      }
    }

    /// <summary>
    /// Sends one request for the whole batch with the register flag false, the counterpart of
    /// DoConnect's true. A record is removed only if the transport filled in an entry for it
    /// without a ServerException; the others stay ShouldBeRemoved for a later pass.
    /// </summary>
    private void DoDisconnect(ProxyInfo[] toDisconnect)
    {
      if (_Logger.IsInfoEnabled)
      {
        string all = String.Join(" / ", toDisconnect.Select(p => p.Proxy.InstanceId + " - " + p.Proxy.InstanceName + " - " + p.Proxy.RegisteredInterfaceType.FullName));
        _Logger.InfoFormat("Try to disconnect proxies {0}", all);
      }

      RegisterProxyData registerProxyData = new RegisterProxyData(_ClientInfo, false, toDisconnect.Select(p => p.Proxy).ToArray());

      bool disconnected = false;
      try
      {
        // The same transport call serves both registering and unregistering; the request's flag
        // tells them apart.
        _Transport.TryConnectProxies(registerProxyData);
        disconnected = true;
      }
      catch (Exception exp)
      {
        _Logger.Warn("Could not disconnect proxies", exp);
      }

      if (disconnected)
      {
        List<ProxyInfo> destroyedOnServer = new List<ProxyInfo>();
        foreach (ProxyInfo pi in toDisconnect)
        {
          // ReSharper disable once AccessToModifiedClosure
          RegisterProxyDataEntry res = registerProxyData.ProxyInformation.FirstOrDefault(p => p.ClientInstanceId == pi.Proxy.InstanceId);
          if (res != null && res.ServerException == null)
          {
            destroyedOnServer.Add(pi);
          }
        }

        lock (_ServerObjects)
        {
          foreach (ProxyInfo pi in destroyedOnServer)
          {
            _ServerObjects.Remove(pi.Id);
            // Called after removal so that the owner's ChangedCallback reports false for the
            // removed proxy.
            pi.UpdateState(ProxyState.NotConnected);
          }
        }
      }
    }

    /// <summary>
    /// Sends one request for the batch with the register flag true, and the transport fills in one
    /// entry per proxy, keyed by ClientInstanceId. If the transport throws, every record returns to
    /// NotConnected and is retried on a later wake-up.
    /// </summary>
    private void DoConnect(ProxyInfo[] toConnect)
    {
      if (_Logger.IsInfoEnabled)
      {
        string all = String.Join(" / ", toConnect.Select(p => p.Proxy.InstanceId + " - " + p.Proxy.InstanceName + " - " + p.Proxy.RegisteredInterfaceType.FullName));
        _Logger.InfoFormat("Try to connect proxies {0}", all);
      }

      RegisterProxyData registerProxyData = new RegisterProxyData(_ClientInfo, true, toConnect.Select(p => p.Proxy).ToArray());
      bool proxiesConnected = false;
      try
      {
        _Transport.TryConnectProxies(registerProxyData);
        proxiesConnected = true;
      }
      catch (Exception exp)
      {
        _Logger.Warn("Could not connect proxies", exp);
      }

      if (proxiesConnected)
      {
        foreach (ProxyInfo pi in toConnect)
        {
          // ReSharper disable once AccessToModifiedClosure
          RegisterProxyDataEntry res = registerProxyData.ProxyInformation.FirstOrDefault(p => p.ClientInstanceId == pi.Proxy.InstanceId);
          if (res != null)
          {
            pi.LastServerConnectException = res.ServerException;
            // Stored on the proxy so that CallMethod's fallback pass can match incoming callbacks
            // by this id.
            pi.Proxy.CallbackInstanceId = res.CallbackInstanceId;
            // A server-side exception leaves the record in the error state. That state triggers
            // ChangedCallback with false and does not release WaitForConnect waiters.
            pi.UpdateState(pi.LastServerConnectException == null ? ProxyState.Connected : ProxyState.ErrorOnServerDuringRegister);
          }
          else
          {
            // A missing entry is treated like a server error, with a synthesized exception so that
            // GetConnectedResult has something to report.
            pi.LastServerConnectException = new InvalidOperationException("Could not find the requested registered proxy data entry");
            pi.UpdateState(ProxyState.ErrorOnServerDuringRegister);
          }
        }
      }
      else
      {
        // Try it again the next time...
        foreach (ProxyInfo pi in toConnect)
        {
          pi.UpdateState(ProxyState.NotConnected);
        }
      }
    }

    /// <summary>
    /// Validates that the server type is an interface and, when a callback interface is given, that
    /// the instance is non-null and implements it. It then creates an intercepting proxy with a new
    /// Guid as its InstanceId, which is also the table key. The new record starts as NotConnected,
    /// the default enum value, so the worker woken below registers it once the transport is
    /// connected.
    /// </summary>
    internal ClientProxyClass GetServerObjectWithCallback<TServer>(string instanceName, ConnectedChangedCallback connectedChanged, Type callbackInterface, object callbackInstance)
      where TServer : class
    {
      Type serverType = typeof(TServer);
      if (!serverType.IsInterface)
      {
        throw new NotAnInterfaceException(String.Format(CultureInfo.InvariantCulture, "Passed server type must be an interface (it is {0})!", serverType));
      }

      if (callbackInterface != null)
      {
        if (!callbackInterface.IsInterface)
        {
          throw new NotAnInterfaceException("Passed callback type must be an interface!");
        }

        if (callbackInstance == null)
        {
          throw new ArgumentNullException("callbackInstance");
        }

        if (!callbackInterface.IsInstanceOfType(callbackInstance))
        {
          throw new InvalidOperationException("Callback instance must be implementing the callback interface!");
        }
      }

      ClientProxyClass proxy = MyInterceptor.CreateProxy<ClientProxyClass>(this, serverType, instanceName, Guid.NewGuid());
      proxy.CallbackInterfaceType = callbackInterface;
      // Called after CallbackInterfaceType has been assigned.
      proxy.InitEventHandling();

      if (_Logger.IsInfoEnabled)
      {
        _Logger.InfoFormat("GetServerObjectWithCallback: Id: {0} -N: {1} - T: {2}", proxy.InstanceId, proxy.InstanceName, proxy.RegisteredInterfaceType.FullName);
      }

      lock (_ServerObjects)
      {
        // Dictionary.Add throws on a duplicate key; a fresh Guid per proxy avoids that.
        _ServerObjects.Add(proxy.InstanceId, new ProxyInfo(proxy) { ChangedCallback = connectedChanged, CallbackInstance = callbackInstance });

        if (_CheckWork != null)
        {
          _CheckWork.Set();
        }
      }

      return proxy;
    }

    /// <summary>
    /// Only marks the record; the worker removes it from the table once the server confirms. A null
    /// proxy or an id that is no longer in the table throws InvalidOperationException, so marking
    /// the same proxy again after removal throws.
    /// </summary>
    internal void DisconnectServerObject(ClientProxyClass proxy)
    {
      if (proxy == null)
      {
        throw new InvalidOperationException("Passed object was not created from this 'client manager'!");
      }

      lock (_ServerObjects)
      {
        if (!_ServerObjects.ContainsKey(proxy.InstanceId))
        {
          throw new InvalidOperationException("Passed proxy is not registered at this 'client manager'!");
        }

        _ServerObjects[proxy.InstanceId].UpdateState(ProxyState.ShouldBeRemoved);

        if (_CheckWork != null)
        {
          _CheckWork.Set();
        }
      }
    }

    /// <summary>
    /// Looks the record up under the table lock but waits outside it, so the worker can change
    /// state meanwhile. -1 waits forever. It returns false for null, unknown proxies, or a timeout,
    /// and true at once if already Connected.
    /// </summary>
    internal bool WaitIsConnected(ClientProxyClass proxy, int millisecondsTimeout = -1)
    {
      if (proxy == null)
      {
        return false;
      }

      ProxyInfo pi;
      lock (_ServerObjects)
      {
        _ServerObjects.TryGetValue(proxy.InstanceId, out pi);
      }
      if (pi != null)
      {
        return pi.WaitForConnect(millisecondsTimeout);
      }

      return false;
    }

    /// <summary>
    /// Only Connected counts; Connecting, NotConnected and the error state all give false.
    /// </summary>
    internal bool IsConnected(ClientProxyClass proxy)
    {
      lock (_ServerObjects)
      {
        if (proxy == null)
        {
          return false;
        }

        ProxyInfo pi;
        _ServerObjects.TryGetValue(proxy.InstanceId, out pi);
        return pi != null && pi.State == ProxyState.Connected;
      }
    }

    [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#", Justification = "Wir sollten darüber beim Review eh mal nachdenken...")]
    internal bool GetConnectedResult(ClientProxyClass proxy, out Exception serverException)
    {
      serverException = null;
      lock (_ServerObjects)
      {
        if (proxy == null)
        {
          return false;
        }

        ProxyInfo pi;
        _ServerObjects.TryGetValue(proxy.InstanceId, out pi);
        if (pi != null)
        {
          Exception exp = pi.LastServerConnectException;
          if (exp != null)
          {
            serverException = exp;
          }

          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Event add and remove calls are handled locally first, so they work even before the proxy is
    /// connected. Any other call requires Connected and goes synchronously to the server. Failures
    /// are logged and rethrown unchanged with throw.
    /// </summary>
    void IParentManager.CallParent(IInvocation invocation)
    {
      if (HandleEventMethod(invocation))
      {
        return;
      }

      if (!IsConnected(invocation.Proxy as ClientProxyClass))
      {
        throw new ProxyNotConnectedException();
      }

      try
      {
        _Transport.CallServerSync(invocation);
      }
      catch(Exception exp)
      {
        _Logger.Error("CallParent failed", exp);
        throw;
      }
    }

    /// <summary>
    /// Recognizes an event accessor by its special name, one delegate argument, a void return, and
    /// an add_ or remove_ prefix. Example: add_Changed gives event Changed with add true, and
    /// remove_Changed gives Changed with add false. If the proxy's AddRemoveEvent returns false,
    /// the call falls through to the server.
    /// </summary>
    private static bool HandleEventMethod(IInvocation invocation)
    {
      if (invocation == null)
      {
        return false;
      }
      if (invocation.Method == null)
      {
        return false;
      }
      if (invocation.Arguments == null)
      {
        return false;
      }

      ClientProxyClass proxy = invocation.Proxy as ClientProxyClass;
      if (proxy == null)
      {
        return false;
      }

      if (invocation.Method.IsSpecialName &&
          invocation.Arguments.Length == 1)
      {
        Delegate del = invocation.Arguments[0] as Delegate;
        if (del != null && invocation.Method.ReturnType == typeof(void))
        {
          string name = invocation.Method.Name;
          string eventName;
          bool add = true;

          // IndexOf equal to 0 is a prefix test, and 4 and 7 are the lengths of the two prefixes.
          if (name.IndexOf("add_", StringComparison.Ordinal) == 0)
          {
            eventName = name.Substring(4);
          }
          else if (name.IndexOf("remove_", StringComparison.Ordinal) == 0)
          {
            eventName = name.Substring(7);
            add = false;
          }
          else
          {
            return false;
          }

          // The key combines the declaring interface's full name, which stays null if there is no
          // declaring type, with the event name.
          string callbackInterfaceName = null;
          if (invocation.Method.DeclaringType != null)
          {
            callbackInterfaceName = invocation.Method.DeclaringType.FullName;
          }

          if (proxy.AddRemoveEvent(SipcServer.GetEventInfoKey(callbackInterfaceName, eventName), add, del))
          {
            return true;
          }
        }
      }

      return false;
    }

    public Proxy<T> CreateProxy<T>(bool autoStart = true) where T : class
    {
      if (_Logger.IsInfoEnabled)
      {
        _Logger.InfoFormat("CreateProxy: T: '{0}' (autoStart: {1})", typeof(T).FullName, autoStart);
      }

      // The wrapper receives autoStart directly, unlike the overloads below.
      return new Proxy<T>(this, autoStart);
    }

    /// <summary>
    /// Creates a proxy object which is automatically connected to the server if 'autoStart' not '<c>false</c>' and
    /// if autoStart is set '<c>false</c>' the server object will be connected when calling '<c>Start</c>'.
    /// Same as calling '<c>CreateProxy&lt;TServer&gt;(false)</c>' and '<c>((CallbackSupport&lt;TCallback&gt;).RegisterCallback(TCallback)</c> on the created server instance
    /// plus optionally calling '<c>Start</c>' (if autoStart is given '<c>true</c>').
    /// </summary>
    /// <typeparam name="TServer">The server interface.</typeparam>
    /// <typeparam name="TCallback">The callback interface.</typeparam>
    /// <param name="callbackInstance">
    /// Callback instance which implements the callback interface '<c>TCallback</c>' 
    /// instance/object passed to the client should be a '<c>MarshalByRefObject</c>'.
    /// </param>
    /// <param name="autoStart">'true' for connect to the server immediatly.
    /// If set to <c>false</c> it's possible to call methods to the server
    /// but these methods will throw <see cref="ProxyNotConnectedException"/> until 'Start' is called and
    /// the proxy is connected.</param>
    public Proxy<TServer> CreateProxy<TServer, TCallback>(TCallback callbackInstance, bool autoStart = true)
      where TServer : class
      where TCallback : class
    {
      if (_Logger.IsInfoEnabled)
      {
        _Logger.InfoFormat("CreateProxy: TServer: '{0}' TCallback: {1}, CallbackInstance: {2} (autoStart: {3})", 
          typeof(TServer).FullName, typeof(TCallback).FullName, callbackInstance, autoStart);
      }

      // Created unstarted so that the callback is registered before the first connect; Start
      // follows only if requested.
      Proxy<TServer> proxy = new Proxy<TServer>(this, false);
      proxy.RegisterCallback(callbackInstance);
      if (autoStart)
      {
        proxy.Start();
      }

      return proxy;
    }
    
    public Proxy<TServer> CreateProxy<TServer, TCallback>(TCallback callbackInstance, string instanceName, bool autoStart = true)
      where TServer : class
      where TCallback : class
    {
      if (_Logger.IsInfoEnabled)
      {
        _Logger.InfoFormat("CreateProxy: TServer: '{0}' TCallback: {1}, CallbackInstance: {2} InstanceName: {3} (autoStart: {4})", 
          typeof(TServer).FullName, typeof(TCallback).FullName, callbackInstance, instanceName, autoStart);
      }

      Proxy<TServer> proxy = new Proxy<TServer>(this, false);
      // The instance name is set before Start so that the registration carries it.
      proxy.InstanceName = instanceName;
      proxy.RegisterCallback(callbackInstance);

      if (autoStart)
      {
        proxy.Start();
      }

      return proxy;
    }

    /// <summary>
    /// Like the callback overloads, it sets the name on an unstarted proxy and starts it only
    /// afterwards.
    /// </summary>
    public Proxy<T> CreateProxy<T>(bool autoStart, string instanceName) where T : class
    {
      if (_Logger.IsInfoEnabled)
      {
        _Logger.InfoFormat("CreateProxy: T: '{0}' InstanceName: {1} (autoStart: {2})", typeof(T).FullName, instanceName, autoStart);
      }

      Proxy<T> proxy = new Proxy<T>(this, false);
      proxy.InstanceName = instanceName;
      if (autoStart)
      {
        proxy.Start();
      }

      return proxy;
    }

    /// <summary>
    /// Identifies this client in every registration request and is marked serializable.
    /// </summary>
    [Serializable]
    private class ClientInformation : IClientInfo
    {
      public ClientInformation()
      {
        ClientId = Guid.NewGuid();
        ClientHostName = Environment.MachineName;
        try
        {
          Process p = Process.GetCurrentProcess();
          // Gives text such as app.exe:1234. If reading the process or its main module fails, the
          // error is logged and ClientProcessName stays null.
          ClientProcessName = String.Format(CultureInfo.InvariantCulture, "{0}:{1}", p.MainModule.ModuleName, p.Id);
        }
        catch (Exception exp)
        {
          _Logger.Error("Could not get process information", exp);
        }
      }
      public Guid ClientId { get; private set; }
      public string ClientHostName { get; private set; }
      public string ClientProcessName { get; private set; }

      public override string ToString()
      {
        return String.Format(CultureInfo.InvariantCulture, "ClientInfo: Id: {0}, Host: {1}, Process: {2}", ClientId, ClientHostName, ClientProcessName);
      }
    }

    /// <summary>
    /// NotConnected is the default value, so new records start in it.
    /// </summary>
    private enum ProxyState
    {
      NotConnected, Connecting, Connected, ShouldBeRemoved, ErrorOnServerDuringRegister
    }

    /// <summary>
    /// Per-proxy record holding the state, the owner's callbacks and the threads waiting for
    /// Connected. Its own lock guards the state and the wait list, separately from the table lock.
    /// </summary>
    private class ProxyInfo
    {
      private readonly object _WaitListSync = new object();
      private readonly List<AutoResetEvent> _WaitList = new List<AutoResetEvent>();
      private ProxyState _State;

      public ProxyInfo(ClientProxyClass proxy)
      {
        Proxy = proxy;
      }

      public ClientProxyClass Proxy { get; private set; }

      public ConnectedChangedCallback ChangedCallback;

      public Guid Id { get { return Proxy.InstanceId; } }

      public ProxyState State
      {
        get { return _State; }
      }

      public object CallbackInstance { get; set; }

      /// <summary>
      /// The state is written under the record's lock. Connecting and ShouldBeRemoved are silent
      /// transitions. Connected releases waiters, and every other state invokes ChangedCallback
      /// outside the lock, with true only for Connected. The callback runs on whichever thread
      /// calls this method: the worker, a transport thread, or one that holds the table lock.
      /// </summary>
      public void UpdateState(ProxyState newState)
      {
        lock (_WaitListSync)
        {
          _State = newState;
          if (newState == ProxyState.Connecting)
          {
            return;
          }

          if (newState == ProxyState.ShouldBeRemoved)
          {
            return;
          }

          // _State equals newState here, so this checks the new state.
          if (_State == ProxyState.Connected)
          {
            SetWaitList();
          }
        }

        try
        {
          if (ChangedCallback != null)
          {
            // Reads LastServerConnectException, which DoConnect assigns before calling
            // UpdateState, so the result reflects the latest attempt.
            ChangedCallback((_State == ProxyState.Connected), new ConnectResult() { ServerExceptionOnError = LastServerConnectException, ServerInterface = Proxy.RegisteredInterfaceType }, Proxy);
          }
        }
        catch (Exception exp)
        {
          _Logger.Error("Error calling the 'ChangeCallback'", exp);
        }
      }

      /// <summary>
      /// Monitor locks are re-entrant, so calling this method while UpdateState already holds the
      /// lock does not block.
      /// </summary>
      private void SetWaitList()
      {
        lock (_WaitListSync)
        {
          foreach (AutoResetEvent waitObj in _WaitList)
          {
            // Each waiter owns its own auto-reset event, so every current waiter is released
            // exactly once.
            waitObj.Set();
          }
        }
      }

      /// <summary>
      /// The state check and the list insert share the lock that UpdateState uses, so a switch to
      /// Connected cannot slip between them. The handle is removed under the same lock before using
      /// disposes it, so SetWaitList never signals a closed event.
      /// </summary>
      public bool WaitForConnect(int millisecondsTimeout)
      {
        using (AutoResetEvent waitObj = new AutoResetEvent(false))
        {
          lock (_WaitListSync)
          {
            if (State == ProxyState.Connected)
            {
              return true;
            }

            _WaitList.Add(waitObj);
          }

          bool res = waitObj.WaitOne(millisecondsTimeout);

          lock (_WaitListSync)
          {
            _WaitList.Remove(waitObj);
          }

          return res;
        }
      }

      /// <summary>
      /// Cleared on a successful registration and kept otherwise, for GetConnectedResult and
      /// ChangedCallback.
      /// </summary>
      public Exception LastServerConnectException;
    }
  }
}
