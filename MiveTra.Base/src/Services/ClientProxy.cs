/*
 * Wraps a WCF service contract T in a client that reconnects by itself. Init builds a
 * ChannelFactory (a duplex factory when the contract declares a callback contract) and starts a
 * background task that finds the endpoint, opens a channel and raises Connected. Calls go through
 * the private Proxy getter, which runs CheckProxy to wait for that search task and run it again
 * when no proxy exists. A channel fault runs ChannelFaulted, which raises ClosingConnection,
 * aborts the channel and searches again; if that search fails, a timer keeps relaunching it until
 * it succeeds. Init must run once before IsServerLocal or any Call method, and Dispose stops the
 * timer, waits for pending tasks and closes the channel and the factory.
 */
using MiveTra.Base.Logging;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Discovery;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace MiveTra.Base.Services
{
  /// <summary>
  /// Client Proxy to call WCF Services
  /// T - WCF Service Contract
  /// </summary>
  public class ClientProxy<T> : IClientProxy<T>, IDisposable
    where T : class
  {
    #region Members

    private readonly MiveTra.Base.Logging.ILogger _Logger;
    /// <summary>
    /// After Init, _SyncForTasks guards waits on and replacements of _SearchServiceTask, _SyncTimer
    /// guards only _TimerThreadCounter, and _FaultedSync guards the test-and-clear of _IsOnline in
    /// ChannelFaulted.
    /// </summary>
    private readonly object _SyncForTasks = new object();
    private readonly object _SyncTimer = new object();
    private readonly object _FaultedSync = new object();

    /// <summary>
    /// WCF Service Proxy 
    /// </summary>
    private T _Proxy;
    /// <summary>
    /// T as string
    /// </summary>
    private readonly string _InterfaceName;
    /// <summary>
    /// Search and create Proxy Task
    /// </summary>
    private Task<bool> _SearchServiceTask;
    /// <summary>
    /// Is contract with callback?
    /// </summary>
    private readonly bool _WithCallback;
    /// <summary>
    /// No check on Proxy if true
    /// </summary>
    private bool _IgnoreCheckProxy;

    /// <summary>
    /// Taken from the InterfaceVersionAttribute on T; it stays null when T has none, and
    /// CheckVersions then skips the compatibility test.
    /// </summary>
    private readonly InterfaceVersionAttribute _ClientVersion;
    private readonly object _Callback;
    /// <summary>
    /// Parsed from the VersionInfo extension of the discovery metadata in CheckVersions.
    /// </summary>
    private InterfaceVersionAttribute _ServerVersion;
    private ChannelFactory<T> _ChannelFactory;

    private readonly System.Collections.Generic.IEnumerable<IEndpointBehavior> _Behaviors;
    /// <summary>
    /// Stays null until both client and server versions are known.
    /// </summary>
    private bool? _Compatible;
    /// <summary>
    /// Cached endpoint: CreateProxy runs discovery again only while this is null, and failed opens
    /// or EndpointNotFoundException reset it to null.
    /// </summary>
    private EndpointAddress _Address;
    private Binding _Binding;
    private MetadataSearchOptions _SearchOptions;
    /// <summary>
    /// Strategy to search and Proxy
    /// </summary>
    private SearchStrategy _SearchStrategy;
    /// <summary>
    /// is instance created with CreateProxy
    /// </summary>
    private volatile bool _IsInitialized = false;
    /// <summary>
    /// Value for check on initialized (_InitTask is evaluated in IsOnline method)
    /// </summary>
    private bool _ProxyChecked = false;
    /// <summary>
    /// Init task
    /// </summary>
    private Task _InitTask;
    /// <summary>
    /// Is Service online?
    /// </summary>
    private bool _IsOnline;
    /// <summary>
    /// Execute with no net connect (in client server pc)
    /// </summary>
    private bool? _IsServerLocal;
    /// <summary>
    /// Timeout in ms
    /// </summary>
    private int _TimerRefreshTimeoutInMs = 1000 * 30;
    /// <summary>
    /// Created only by StartTimer after a failed search, and disposed by StopTimer once a search
    /// succeeds or on Dispose.
    /// </summary>
    private Timer _Timer;
    private readonly object _TimerSync = new object();
    /// <summary>
    /// Count of the active CheckTimer-Threads
    /// </summary>
    private int _TimerThreadCounter = 0;
    /// <summary>
    /// True only while OnConnected runs inside CreateProxy; during that window IsOnline reports
    /// true and ChannelFaulted puts itself back on a new task.
    /// </summary>
    private bool _ChannelConnectedCall;
    /// <summary>
    /// Counts consecutive failures of OnConnected; it is reset on success and only appears in the
    /// log.
    /// </summary>
    private int _OnConnectedFailed;
    /// <summary>
    /// Disposed?
    /// </summary>
    private bool _Disposed; 
    #endregion

    #region Ctor
    
    /// <summary>
    /// Client Proxy to call WCF Services
    /// </summary>
    public ClientProxy(ILogger logger, object callback = null)
    {
      // A null logger falls back to a logger obtained from LogManager for this type.
      if (logger != null)
        _Logger = logger;
      else
        _Logger = LogManager.GetLogger(typeof(ClientProxy<T>));

      _Callback = callback;
      
      _InterfaceName = typeof(T).Name;

      // Inherited attributes count as well; a T without ServiceContractAttribute is rejected here,
      // before any other state is set.
      var serviceContractAttributes = typeof(T).GetCustomAttributes(typeof(ServiceContractAttribute), true) as ServiceContractAttribute[];
      if (serviceContractAttributes.Length == 0)
      {
        _Logger.FatalFormat("ClientProxy<{0}>: Interface not define a {1}", _InterfaceName, typeof(ServiceContractAttribute).Name);
        throw new ArgumentException(_InterfaceName + " not define a " + typeof(ServiceContractAttribute).Name);
      }

      // Decides in Init whether a DuplexChannelFactory with an InstanceContext around _Callback is
      // built.
      _WithCallback = serviceContractAttributes[0].CallbackContract != null;

      if (_WithCallback && _Callback == null)
      {
        _Logger.FatalFormat("ClientProxy<{0}>: A service contract {0} with callback must define a callback instance", _InterfaceName);
        throw new ArgumentNullException("callback", "A service contract with callback must define a callback instance");
      }

      // Only the first InterfaceVersionAttribute is used.
      var versionAttributes = typeof(T).GetCustomAttributes(typeof(InterfaceVersionAttribute), true) as InterfaceVersionAttribute[];
      if (versionAttributes.Length >= 1)
      {
        _ClientVersion = versionAttributes[0];
        if (_Logger.IsInfoEnabled)
          _Logger.InfoFormat("ClientProxy<{0}>: Client version of {0} is {1}.{2}", _InterfaceName, _ClientVersion.Major, _ClientVersion.Minor);
      }

      // Default behavior list; the second constructor replaces this whole list rather than adding
      // to it.
      _Behaviors = new IEndpointBehavior[] { new FaultBehavior() };
    }

    /// <summary>
    /// Client Proxy to call WCF Services
    /// </summary>
    public ClientProxy(ILogger logger, System.Collections.Generic.IEnumerable<IEndpointBehavior> behaviors, object callback = null)
      : this(logger, callback)
    {
      // The chained constructor has already validated the contract and callback before this null
      // check runs.
      if (behaviors == null)
        throw new ArgumentNullException("behaviors");

      _Behaviors = behaviors;
    }
    #endregion

    #region Init

    /// <summary>
    /// Initialize Client Proxy.
    /// Uses BindingTimeouts.WcfDefaultTimeouts, MetadataSearchOptions with OnlyLocal=true, ReconnectTimer.Medium and SearchStrategy.Always.
    /// </summary>
    public void Init()
    {
      // Defaults: SearchStrategy.Always, the default binding with WCF default timeouts, local-only
      // search and a 30 second reconnect interval.
      Init(SearchStrategy.Always, ServiceHostHelper.DefaultBinding(BindingTimeouts.WcfDefaultTimeouts), new MetadataSearchOptions() { OnlyLocal = true }, ReconnectTimer.Medium);
    }

    /// <summary>
    /// Initialize Client Proxy.
    /// </summary>
    /// <param name="searchStrategy">Strategy to search and Proxy</param>
    /// <param name="binding">Binding for ChannelFactory</param>
    /// <param name="searchOptions">Options for searching in network</param>
    /// <param name="reconnectTimer">The interval, the timer tries to reconnect after the proxy is faulted.</param>
    public void Init(SearchStrategy searchStrategy, Binding binding, MetadataSearchOptions searchOptions, ReconnectTimer reconnectTimer)
    {
      // Init is single-use; a second call throws instead of rebuilding the factory.
      if (_IsInitialized)
        throw new InvalidOperationException("Client Proxy is already initialized");

      if (binding == null)
        throw new ArgumentNullException("binding");

      if (searchOptions == null)
        throw new ArgumentNullException("searchOptions");

      _SearchStrategy = searchStrategy;
      _Binding = binding;

      // A callback contract needs the duplex factory so that server callbacks are dispatched to
      // _Callback.
      if (_WithCallback)
      {
        var instanceContext = new InstanceContext(_Callback);
        _ChannelFactory = new DuplexChannelFactory<T>(instanceContext, _Binding);
      }
      else
        _ChannelFactory = new ChannelFactory<T>(_Binding);

      if (_Behaviors != null)
      {
        foreach (var behavior in _Behaviors)
        {
          _ChannelFactory.Endpoint.Behaviors.Add(behavior);
        }
      }

      // Maps the interval to milliseconds: Short 15000, Medium 30000 and Long 60000. None uses
      // Timeout.Infinite, so the timer, once created, never fires.
      switch (reconnectTimer)
      {
        case ReconnectTimer.Short:
          _TimerRefreshTimeoutInMs = 1000 * 15;
          break;
        case ReconnectTimer.Medium:
          _TimerRefreshTimeoutInMs = 1000 * 30;
          break;
        case ReconnectTimer.Long:
          _TimerRefreshTimeoutInMs = 1000 * 60;
          break;
        case ReconnectTimer.None:
          _TimerRefreshTimeoutInMs = Timeout.Infinite;
          break;
        default:
          throw new ArgumentOutOfRangeException("reconnectTimer", string.Format("{0} is a unknown value", reconnectTimer));
      }

      _SearchOptions = searchOptions;
      // Early search failures are logged at Warn; CheckProxy lowers this to Debug after a failed
      // retry, so repeated misses stay quiet until the Proxy getter raises it again.
      _SearchOptions.LogLevelCategory = Category.Warn;

      // IsOnline and CheckIfInitialized read this flag from other threads, which is why the field
      // is volatile.
      _IsInitialized = true; //Set before _SearchServiceTask initialize!

      // With Never, the search task is already complete with false, so no search runs until the
      // first call reaches CheckProxy, and no timer is started.
      if (_SearchStrategy != SearchStrategy.Never)
      {
        //start _SearchServiceTask
        _SearchServiceTask = Task.Factory.StartNew<bool>(TryCreateProxy);
        //call CheckProxy on first test if proxy cannot created
        _InitTask = Task.Factory.StartNew(() =>
        {
          // Runs CheckProxy in parallel with the search task, so a failed first search gets one
          // synchronous retry and then the timer; IsOnline(true) waits for this task.
          var checkResult = CheckProxy();

          // A false result that has a value means a failure on a live instance; null would mean
          // the instance is disposed.
          if (!checkResult.GetValueOrDefault() && checkResult.HasValue && _Logger.IsDebugEnabled)
            _Logger.DebugFormat("ClientProxy<{0}>: Start timer to search for the service", _InterfaceName);
        });
      }
      else
      {
        _SearchServiceTask = Task.Factory.StartNew<bool>(() =>
        {
          return false;
        });
      }
    }

    /// <summary>
    /// Guard used by IsServerLocal and the Call methods.
    /// </summary>
    private void CheckIfInitialized()
    {
      if (!_IsInitialized)
        throw new InvalidOperationException("Client Proxy is not initialized");
    } 
    #endregion

    /// <summary>
    /// Unless _IgnoreCheckProxy is set, every read validates the proxy through CheckProxy: false
    /// turns into TimeoutException, while null (disposed) returns the current _Proxy unchanged.
    /// </summary>
    private T Proxy
    {
      get
      {
        if (!_IgnoreCheckProxy)
        {
          _SearchOptions.LogLevelCategory = Category.Warn;

          var result = CheckProxy();

          if (!result.GetValueOrDefault() && result.HasValue)
            throw new TimeoutException("WCF Service " + _InterfaceName + " not found");
        }

        return _Proxy;
      }
    }

    /// <summary>
    /// Connects in steps: find or reuse an address, create the channel, open it, hook Faulted, then
    /// raise Connected. It returns true on success and also when disposed, so callers stop
    /// retrying; every failure returns false.
    /// </summary>
    private bool CreateProxy()
    {
      EndpointDiscoveryMetadata endpointDiscoveryMetadata;

      if (_Address == null)
      {
        endpointDiscoveryMetadata = FindService.FindMetadata(typeof(T), _SearchOptions);

        // With neither discovery metadata nor a known address there is nothing to connect to.
        if (endpointDiscoveryMetadata == null && _SearchOptions.KnownAddress == null)
          return false;

        _SearchOptions.LogLevelCategory = Category.Warn;

        // A known address is used without a version check, because only discovery metadata carries
        // VersionInfo.
        if (endpointDiscoveryMetadata == null)
          _Address = new EndpointAddress(_SearchOptions.KnownAddress);
        else
        {
          CheckVersions(endpointDiscoveryMetadata);
          _Address = endpointDiscoveryMetadata.Address;
        }
      }
      
      // Disposal may have happened during discovery; returning true ends the search without
      // touching the closed factory.
      if (_Disposed)
        return true;

      try
      {
        // Factory aborted or closed exceptions come from a concurrent Dispose; the return value is
        // true only in that disposed case.
        _Proxy = _ChannelFactory.CreateChannel(_Address);
      }
      catch (CommunicationObjectAbortedException ex)
      {
        _Logger.Error("ChannelFactory was aborted", ex);
        return _Disposed;
      }
      catch (ObjectDisposedException ex)
      {
        _Logger.Error("ChannelFactory was closed", ex);
        return _Disposed;
      }

      // If the proxy is not an IClientChannel, Open and the Faulted hook are skipped.
      var channel = _Proxy as IClientChannel;
      
      try
      {
        if (channel != null)
        {
          // Each open failure below aborts the channel and clears _Address, so the next attempt
          // runs discovery again instead of reusing an unreachable endpoint.
          channel.Open();
          if (_Logger.IsDebugEnabled)
            _Logger.DebugFormat("ClientProxy<{0}>: Open called, session: {1}", _InterfaceName, channel.SessionId);
        }
      }
      catch (EndpointNotFoundException ex)
      {
        _Logger.ErrorFormat("ClientProxy<{0}>: Endpoint not found. Open failed: {1}", _InterfaceName, ex);
        AbortProxy();
        _Address = null;
        return false;
      }
      catch (TimeoutException ex)
      {
        _Logger.ErrorFormat("ClientProxy<{0}>: TimeoutException during open channel (maybe a network-adapter is faulted): {1}", _InterfaceName, ex);
        AbortProxy();
        _Address = null;
        return false;
      }
      catch (CommunicationException ex)
      {
        _Logger.ErrorFormat("ClientProxy<{0}>: CommunicationException during open channel (maybe the service is closing): {1}", _InterfaceName, ex);
        AbortProxy();
        _Address = null;
        return false;
      }

      if (_Disposed)
        return true;

      try
      {
        //prevent Proxy-call in the following lines!
        _IgnoreCheckProxy = true;
        // Lets IsOnline answer true and makes ChannelFaulted defer itself while Connected handlers
        // run.
        _ChannelConnectedCall = true;

        // Faulted is hooked only after Open succeeded, so failures during Open are handled by the
        // catch blocks above rather than by ChannelFaulted.
        if (channel != null)
          channel.Faulted += ChannelFaulted;

        if (_Logger.IsDebugEnabled)
          _Logger.DebugFormat("ClientProxy<{0}>: OnConnected event called", _InterfaceName);

        OnConnected(_Proxy);

        if (_Logger.IsDebugEnabled)
          _Logger.DebugFormat("ClientProxy<{0}>: OnConnected event finished", _InterfaceName);

        _OnConnectedFailed = 0;
      }
      catch (Exception ex)
      {
        // A throwing Connected handler aborts the channel but keeps _Address, so the next attempt
        // reuses the same endpoint.
        _OnConnectedFailed++;

        _Logger.ErrorFormat("ClientProxy<{0}>: Open and register events failed (try {1}): {2}", _InterfaceName, _OnConnectedFailed, ex);

        AbortProxy();

        return false;
      }
      finally
      {
        // Both flags are cleared in every outcome, so later Proxy reads validate again.
        _ChannelConnectedCall = false;
        _IgnoreCheckProxy = false;
      }

      return true;
    }

    /// <summary>
    /// Body of every search task: turning any exception into false means waiting on the task and
    /// reading Result never throws because of CreateProxy.
    /// </summary>
    private bool TryCreateProxy()
    {
      try
      {
        return CreateProxy();
      }
      catch (Exception ex)
      {
        _Logger.ErrorFormat("ClientProxy<{0}>: Create proxy failed: {1}", _InterfaceName, ex);
        return false;
      }
    }

    private void CheckVersions(EndpointDiscoveryMetadata discoveryMetadata)
    {
      // Only the first extension is examined, and only when its local name is VersionInfo in any
      // letter case; Major and Minor values that do not parse count as 0.
      if (discoveryMetadata.Extensions.Count >= 1)
      {
        var versionInfo = discoveryMetadata.Extensions[0];
        if (versionInfo.Name.LocalName.Equals("VersionInfo", StringComparison.OrdinalIgnoreCase))
        {
          _ServerVersion = new InterfaceVersionAttribute(
              versionInfo.Attribute(XName.Get("Major")).Value.TryTo<int>() ?? 0,
              versionInfo.Attribute(XName.Get("Minor")).Value.TryTo<int>() ?? 0);

          if (_Logger.IsInfoEnabled)
            _Logger.InfoFormat("ClientProxy<{0}>: Server version of {0} is {1}.{2}", _InterfaceName, _ServerVersion.Major, _ServerVersion.Minor);
        }

        if (_ClientVersion != null && _ServerVersion != null)
        {
          // Same major and a server minor at least the client minor: client 2.3 with server 2.5 is
          // compatible, while server 2.1 or 3.0 is not.
          _Compatible = (_ServerVersion.Major == _ClientVersion.Major && _ServerVersion.Minor >= _ClientVersion.Minor);

          if (_Compatible.Value)
          {
            if (_Logger.IsInfoEnabled)
              _Logger.InfoFormat("ClientProxy<{0}>: Client and Server are compatible for {0}", _InterfaceName);
          }
          else
            _Logger.WarnFormat("ClientProxy<{0}>: Client and Server are not compatible for {0}", _InterfaceName);
        }
      }
    }

    /// <summary>
    /// Check the existence of the service proxy and recreate if necessary
    /// </summary>
    /// <returns>True if the proxy exists, else null (Dispose) and false</returns>
    private bool? CheckProxy()
    {
      //_ProxyChecked is only for one search thread. If another thread wants to check, wait for _SearchServiceTask
      var wasChecked = _ProxyChecked;
      _ProxyChecked = true;

      // Disposed instances yield null, which the Proxy getter treats as neither success nor
      // failure.
      if (_Disposed)
        return null;

      if (_SearchServiceTask == null)
        throw new ArgumentException("Call init method");

      // Held while the current search task is awaited, so only one thread at a time inspects or
      // replaces it.
      lock (_SyncForTasks)
      {
        _SearchServiceTask.Wait();

        if(!_SearchServiceTask.Result || _Proxy == null)
        {
          // With Background the existing task is kept and only its result is reported; the timer
          // is then the only source of further attempts.
          if (_SearchStrategy != SearchStrategy.Background)
            _SearchServiceTask.Dispose();

          if (_ProxyChecked)
          {
            if (wasChecked || _SearchStrategy != SearchStrategy.Never)
              _Logger.WriteFormat(_SearchOptions.LogLevelCategory, "ClientProxy<{0}>: Find service failed (first test)", _InterfaceName);
          }
          else if (_Logger.IsDebugEnabled)
            _Logger.DebugFormat("ClientProxy<{0}>: Find service should run (OnDemand)", _InterfaceName);

          // For Always and Never, a second synchronous attempt. Trace for Always: the first task
          // returns false, a new TryCreateProxy task runs and returns false, the timer starts, the
          // log level drops to Debug and false is returned.
          if (_SearchStrategy != SearchStrategy.Background)
          {
            _SearchServiceTask = Task.Factory.StartNew<bool>(TryCreateProxy);
            _SearchServiceTask.Wait();
          }
          
          //set LogLevelCategory to Debug if not already tried
          if (!_SearchServiceTask.Result)
          {
            // StartTimer throws when a timer already exists, hence the null test.
            if (_SearchStrategy != SearchStrategy.Never && _Timer == null)
              StartTimer();

            _Logger.WriteFormat(_SearchOptions.LogLevelCategory, "ClientProxy<{0}>: Find service failed (second/last test)", _InterfaceName);
            _SearchOptions.LogLevelCategory = Category.Debug;
            return false;
          }  
        }
      }

      return true;
    }

    /// <summary>
    /// Forces fault handling first, which aborts the current channel and may search again when the
    /// proxy was online, then makes sure a search task has produced a proxy, running one more
    /// synchronous attempt if not; the result says whether a proxy is available.
    /// </summary>
    private bool RecreateProxy()
    {
      ChannelFaulted(this, EventArgs.Empty);

      lock (_SyncForTasks)
      {
        if (_Disposed)
          return false;

        _SearchServiceTask.Wait();

        if (!_SearchServiceTask.Result || _Proxy == null)
        {
          _SearchServiceTask.Dispose();
          _SearchServiceTask = Task.Factory.StartNew<bool>(TryCreateProxy);
          _SearchServiceTask.Wait();
          return _SearchServiceTask.Result;
        }
      }

      return true;
    }

    /// <summary>
    /// Detaches the fault handler, aborts the channel and clears _Proxy; a proxy that is not an
    /// IClientChannel is left in place.
    /// </summary>
    private void AbortProxy()
    {
      _Logger.WarnFormat("ClientProxy<{0}>: Abort connection", _InterfaceName);
      var channel = _Proxy as IClientChannel;
      if (channel != null)
      {
        _Logger.WarnFormat("ClientProxy<{0}>: Session: {1}", _InterfaceName, channel.SessionId);
        channel.Faulted -= ChannelFaulted;
        channel.Abort();
        _Proxy = default(T);
      }
    }

    /// <summary>
    /// A proxy that is not an ICommunicationObject, null included, counts as faulted; the result is
    /// passed to event handlers in ClientProxyEventArgs.
    /// </summary>
    private static bool CheckIfChannelIsFaulted(T proxy)
    {
      var com = proxy as ICommunicationObject;

      if (com == null || com.State == CommunicationState.Faulted)
        return true;

      return false;
    }

    /// <summary>
    /// Client Channel Faulted
    /// </summary>
    private void ChannelFaulted(object sender, EventArgs e)
    {
      if (_Disposed)
        return;

      // The test-and-clear under the lock lets only one handler per online period continue; later
      // faults while offline return here.
      lock (_FaultedSync)
      {
        if (!_IsOnline)
          return;

        _IsOnline = false;
      }

      // A fault during OnConnected restores _IsOnline, clears the flag and queues the handler
      // again, so the queued call takes the normal path below.
      if (_ChannelConnectedCall)
      {
        _ChannelConnectedCall = false;
        lock (_FaultedSync)
          _IsOnline = true;
        _Logger.WarnFormat("ClientProxy<{0}>: Channel is faulted while the 'connected' event", _InterfaceName);
        Task.Factory.StartNew(() => ChannelFaulted(sender, e));
        return;
      }

      _Logger.WarnFormat("ClientProxy<{0}>: Channel is faulted", _InterfaceName);
      
      try
      {
        // Makes the Proxy read below return _Proxy directly instead of entering CheckProxy from
        // inside fault handling.
        _IgnoreCheckProxy = true;
        if (Proxy != null)
          OnClosingConnection(_Proxy);
      }
      catch (Exception ex)
      {
        _Logger.WarnFormat("ClientProxy<{0}>: Channel is faulted! Exception while closing connection: {1}", _InterfaceName, ex);
      }
      finally
      {
        _IgnoreCheckProxy = false;
        // Runs even when a ClosingConnection handler throws, so the faulted channel is always
        // abandoned.
        AbortProxy();
      }

      //don't try to find the service again on a fault if _SearchStrategy is never
      if (_SearchStrategy != SearchStrategy.Never && _Disposed == false)
      {
        // The search task is swapped for one already completed with false, so CheckProxy sees a
        // failure; the lock can be taken again inside CheckProxy because Monitor locks are
        // reentrant. With Background, CheckProxy does not search, so only the timer retries.
        lock (_SyncForTasks)
        {
          if (_SearchServiceTask != null)
          {
            //the current Task perhaps was faulted
            _SearchServiceTask.Wait();
            _SearchServiceTask.Dispose();
            _SearchServiceTask = Task.Factory.StartNew<bool>(() =>
            {
              return false;
            });
            
            var result = CheckProxy();

            if (!result.GetValueOrDefault() && result.HasValue)
            {
              _Logger.WarnFormat("ClientProxy<{0}>: Could not find Service", _InterfaceName);

              // CheckProxy may have started the timer already, and StartTimer would throw on a
              // second one.
              if (_Timer == null)
                StartTimer();
            }
          }
        }
      }
    }

    #region Timer
	  private void StartTimer()
	  {
		  // The due time and the period are both the reconnect interval; with Timeout.Infinite the
		  // callback never runs.
		  lock (_TimerSync)
		  {
			  if (_Timer != null)
				  throw new InvalidOperationException("_Timer is not null");

			  if (_Disposed)
				  return;

			  if (_Logger.IsDebugEnabled)
				  _Logger.DebugFormat("ClientProxy<{0}>: Start Timer with the interval {1} ms", _InterfaceName, _TimerRefreshTimeoutInMs);

			  _Timer = new Timer(new TimerCallback(CheckTimer), null, _TimerRefreshTimeoutInMs, _TimerRefreshTimeoutInMs);
		  }
	  }

	  /// <summary>
	  /// Safe to call repeatedly: the timer is disposed only while it exists.
	  /// </summary>
	  private void StopTimer()
	  {
		  lock (_TimerSync)
		  {
			  if (_Timer != null)
			  {
				  _Timer.Dispose();
				  _Timer = null;
			  }
		  }
	  }

	  [System.Diagnostics.DebuggerStepThrough]
	  private void CheckTimer(object state)
	  {
		  // The counter lets only one callback work at a time; a tick that overlaps a running one
		  // returns at once.
		  bool toMuch;
		  lock (_SyncTimer)
		  {
			  _TimerThreadCounter++;
			  toMuch = _TimerThreadCounter != 1;
		  }

		  try
		  {
			  if (toMuch)
			  {
				  return;
			  }

			  // A failed search is relaunched without waiting, and the next tick reads its result.
			  // With Medium, a search that fails is restarted at 30 s, checked at 60 s, and the
			  // timer stops on the first success.
			  lock (_SyncForTasks)
			  {
				  if (_Disposed)
					  return;

				  _SearchServiceTask.Wait();

				  if (!_SearchServiceTask.Result)
				  {
					  _SearchServiceTask.Dispose();
					  _Logger.WriteFormat(_SearchOptions.LogLevelCategory, "ClientProxy<{0}>: Find service {0} failed (first test)", _InterfaceName);
					  _SearchServiceTask = Task.Factory.StartNew<bool>(TryCreateProxy);
				  }
				  else
					  StopTimer();
			  }
		  }
		  catch (Exception ex)
		  {
			  // Exceptions are logged and swallowed, so a bad tick does not stop later ticks.
			  _Logger.ErrorFormat("ClientProxy<{0}>: Exception while CheckTimer {1}", _InterfaceName, ex);
		  }
		  finally
		  {
			  lock (_SyncTimer)
			  {
				  _TimerThreadCounter--;
			  }
		  }
	  } 
    #endregion
    
    #region Publics (IsOnline, IsServerLocal and event Connected)

    /// <summary>
    /// Exists a link to the service?
    /// </summary>
    public bool IsOnline(bool saveCheck = false)
    {
      // Returns the cached _IsOnline flag. With saveCheck it first waits for the init and search
      // tasks, and runs a synchronous search when no check has run yet.
      if (_Disposed)
      {
        _Logger.InfoFormat("ClientProxy<{0}>: IsOnline returns false. Reason: Instance is disposed", _InterfaceName);
        return false;
      }

      if (!_IsInitialized)
      {
        _Logger.InfoFormat("ClientProxy<{0}>: IsOnline returns false. Reason: _IsInitialized = false", _InterfaceName);
        return false;
      }

      // Connected handlers run before the flag settles; answering true lets them use the service.
      if (_ChannelConnectedCall)
        return true;
      
      if (saveCheck && _SearchServiceTask != null)
      {
        if (_InitTask != null)
          _InitTask.Wait();

        lock (_SyncForTasks)
        {
          if (_Disposed)
            return false;

          _SearchServiceTask.Wait();

          if (!_ProxyChecked)
          {
            _SearchServiceTask.Dispose();
            _SearchServiceTask = Task.Factory.StartNew<bool>(TryCreateProxy);
            _SearchServiceTask.Wait();
          }
        }
      }

      return _IsOnline;
    }

    /// <summary>
    /// Is local IP?
    /// </summary>
    public bool IsServerLocal
    {
      get
      {
        CheckIfInitialized();

        // A local-only search always counts as local; otherwise the answer is computed once and
        // cached.
        if (_SearchOptions.OnlyLocal)
          return true;

        if (_IsServerLocal.HasValue)
          return _IsServerLocal.Value;

        // An empty HostName is treated as local.
        if (string.IsNullOrEmpty(_SearchOptions.HostName))
          _IsServerLocal = true;
        else
          _IsServerLocal = ClientHelper.IsLocalIPAddress(_SearchOptions.HostName);

        return _IsServerLocal.Value;
      }
    }

    /// <summary>
    /// Connected event is called after register in service with OnConnected method
    /// </summary>
    public event EventHandler<ClientProxyEventArgs<T>> Connected;

    private void OnConnected(T proxy)
    {
      // Set before the event is raised, so Connected handlers already see the proxy as online.
      _IsOnline = true;

      if (_Logger.IsInfoEnabled)
        _Logger.InfoFormat("ClientProxy<{0}>: Connected", _InterfaceName);

      EventHandler<ClientProxyEventArgs<T>> eh = Connected;
      if (eh != null)
        eh(this, new ClientProxyEventArgs<T>(proxy, CheckIfChannelIsFaulted(proxy)));
    }

    /// <summary>
    /// ClosingConnection event is called if the connection is closing or faulted
    /// </summary>
    public event EventHandler<ClientProxyEventArgs<T>> ClosingConnection;

    private void OnClosingConnection(T proxy)
    {
      // Cleared before the event is raised, so ClosingConnection handlers already see the proxy as
      // offline.
      _IsOnline = false;

      if (_Logger.IsInfoEnabled)
        _Logger.InfoFormat("ClientProxy<{0}>: ClosingConnection", _InterfaceName);

      EventHandler<ClientProxyEventArgs<T>> eh = ClosingConnection;
      if (eh != null)
        eh(this, new ClientProxyEventArgs<T>(proxy, CheckIfChannelIsFaulted(proxy)));
    }
    #endregion

    #region Calls
    /// <summary>
    /// Calls the Service
    /// </summary>
    /// <typeparam name="TResult">Return value</typeparam>
    /// <param name="query">Call in Service, e.g. q => q.Foo(11)</param>
    public TResult CallDirect<TResult>(Func<T, TResult> query)
    {
      if(query == null)
        throw new ArgumentNullException("query");

      CheckIfInitialized();
      // The Proxy getter may throw TimeoutException when no service is found; exceptions from the
      // query reach the caller unchanged, with no retry.
      return query(Proxy);
    }

    /// <summary>
    /// Calls the Service
    /// </summary>
    /// <param name="query">Call in Service, e.g. q => q.Foo(11)</param>
    public void CallDirect(Action<T> query)
    {
      // Adapts the Action to the Func form by returning null.
      CallDirect<object>(q =>
      {
        query(q);
        return null;
      });
    }


    /// <summary>
    /// Calls the Service. Exceptions will be ignored. 
    /// </summary>
    /// <param name="query">Call in Service, e.g. q => q.Foo(11)</param>
    /// <param name="maxRetry">Max call attempts</param>
    public void TryCall(Action<T> query, int maxRetry = 1)
    {
      // Action form of TryCall, with null as the default value.
      TryCall<object>(q =>
      {
        query(q);
        return null;
      }, () => null, maxRetry);
    }

    /// <summary>
    /// Calls the Service. Exceptions will be ignored. 
    /// </summary>
    /// <param name="query">Call in Service, e.g. q => q.GetFoo(11)</param>
    /// <param name="defaultValue">Default value if an exception is thrown</param>
    /// <param name="maxRetry">Max call attempts</param>
    public TResult TryCall<TResult>(Func<T, TResult> query, Func<TResult> defaultValue, int maxRetry = 1)
    {
      if (query == null)
        throw new ArgumentNullException("query");

      if (defaultValue == null)
        throw new ArgumentNullException("defaultValue");

      CheckIfInitialized();

      // A do-while, so at least one call is made even when maxRetry is 0 or less. With maxRetry 1,
      // a CommunicationException recreates the proxy, retry becomes 2, the loop ends and the
      // default value is returned; maxRetry 2 allows a second call.
      var retry = 1;

      do
      {
        try
        {
          if (_Logger.IsDebugEnabled)
            _Logger.DebugFormat("ClientProxy<{0}>: Try to call proxy ({1})", _InterfaceName, retry);

          // A TimeoutException from the getter is not a CommunicationException, so it lands in the
          // general catch below.
          var proxy = Proxy;

          var result = query(proxy);

          if (_Logger.IsDebugEnabled)
            _Logger.DebugFormat("ClientProxy<{0}>: Called proxy ({1})", _InterfaceName, retry);

          return result;
        }
        catch (EndpointNotFoundException ex)
        {
          // Cleared so that recreating the proxy runs discovery again instead of reusing the
          // missing endpoint.
          _Address = null;
          if (RecreateProxy())
          {
            _Logger.WarnFormat("ClientProxy<{0}>: Endpoint not found. Proxy restored. {1}", _InterfaceName, ex.Message);
            retry++; //go ahead1
          }
          else
            break;
        }
        catch(FaultException ex)
        {
          // FaultException derives from CommunicationException, so this catch must precede it;
          // service faults are rethrown to the caller without recreating the proxy.
          _Logger.ErrorFormat("ClientProxy<{0}>: Call failed. Returned default value. {1}", _InterfaceName, ex.Message);
          throw;
        }
        catch (CommunicationException ex)
        {
          // Only when the proxy is restored does the loop try again; otherwise it ends and the
          // default value is returned.
          if (RecreateProxy())
          {
            _Logger.WarnFormat("ClientProxy<{0}>: Call failed. Proxy restored. {1}", _InterfaceName, ex.Message);
            retry++; //go ahead1
            continue;
          }
          else
            break;
        }
        catch (Exception ex)
        {
          // Other failures get one recreation attempt and return the default value immediately,
          // with no retry.
          _Logger.Warn("Couldn't call service", ex);

          RecreateProxy();

          _Logger.WarnFormat("ClientProxy<{0}>: Call failed. Returned default value.", _InterfaceName);
          return defaultValue();
        }
      }
      while (retry <= maxRetry);

      _Logger.WarnFormat("ClientProxy<{0}>: Returned default value (max retry arrived).", _InterfaceName);
      return defaultValue();
    }
    #endregion

    #region Dispose
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Set first, so a concurrent CreateProxy, ChannelFaulted or CheckTimer stops early once it
        // checks the flag.
        _Disposed = true;
        StopTimer();

        lock (_SyncForTasks)
        {
          if (_SearchServiceTask != null)
          {
            _SearchServiceTask.Wait();
            _SearchServiceTask.Dispose();
          }
          _SearchServiceTask = null;
        }

        // Waited outside the lock because the init task runs CheckProxy, which takes
        // _SyncForTasks.
        if (_InitTask != null)
        {
          _InitTask.Wait();
          _InitTask.Dispose();
          _InitTask = null;
        }

        var channel = _Proxy as IClientChannel;
        
        try
        {
          //prevent Proxy-call in the following lines!
          _IgnoreCheckProxy = true;
          // ClosingConnection is raised only for an online proxy; a throwing handler makes the
          // channel be aborted.
          if (_Proxy != null && _IsOnline)
            OnClosingConnection(_Proxy);
        }
        catch (Exception ex)
        {
          _Logger.WarnFormat("ClientProxy<{0}>: Exception on disposing ClientProxy: {1}", _InterfaceName, ex);
          AbortProxy();
        }
        finally
        {
          _IgnoreCheckProxy = false;
        }

        try
        {
          // Read again because AbortProxy may have cleared _Proxy above.
          channel = _Proxy as IClientChannel;
          if (channel != null)
          {
            // The handler is detached first, so closing the channel here does not run
            // ChannelFaulted during disposal.
            channel.Faulted -= ChannelFaulted;

            // A faulted channel cannot be closed cleanly, so it is aborted; close timeouts and
            // communication errors also lead to an abort.
            if (channel.State == CommunicationState.Faulted)
              AbortProxy();
            else
            {
              if (_Logger.IsDebugEnabled)
                _Logger.DebugFormat("ClientProxy<{0}>: Close connection", _InterfaceName);

              channel.Close();
            }
            
            channel.Dispose(); //dispose after ChannelFaulted is first out
          }
          _Proxy = default(T);
        }
        catch (TimeoutException)
        {
          AbortProxy();
        }
        catch (CommunicationException)
        {
          AbortProxy();
        }

        // Closed when healthy and aborted when faulted; a CommunicationException during Close also
        // ends in an abort, leaving the field set.
        if (_ChannelFactory != null)
        {
          try
          {
            if (_ChannelFactory.State == CommunicationState.Faulted)
            {
              _Logger.WarnFormat("ClientProxy<{0}>: Abort Channelfactory", _InterfaceName);
              _ChannelFactory.Abort();
            }
            else
            {
              if (_Logger.IsDebugEnabled)
                _Logger.DebugFormat("ClientProxy<{0}>: Close ChannelFactory", _InterfaceName);
              _ChannelFactory.Close();
            }

            _ChannelFactory = null;
          }
          catch (CommunicationException)
          {
            if (_ChannelFactory != null)
            {
              if (_Logger.IsDebugEnabled)
                _Logger.DebugFormat("ClientProxy<{0}>: Abort ChannelFactory after CommunicationException", _InterfaceName);
              _ChannelFactory.Abort();
            }
          }
        }
      }
    }
    #endregion
  }
}
