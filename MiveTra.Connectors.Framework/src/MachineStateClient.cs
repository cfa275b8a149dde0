/*
 * Keeps a local copy of a remote machine's device state and soft-key lamp states and raises change
 * events when they change. A client proxy looks for the service on the given host. On connect it
 * registers this object as the callback target and pulls the current state and lamp list; on
 * closing it resets to Off with no lamps. Service callbacks then update the same data. Events are
 * posted through the optional dispatcher when one is given, otherwise raised on the calling
 * thread. The lamp list is guarded by locking the list itself, and readers get a copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using MiveTra.Base.Logging;
using MiveTra.Base.Services;
using MiveTra.Connectors.Framework.Contracts;

namespace MiveTra.Connectors.Framework
{
    /// <summary>
    /// With Multiple concurrency and no synchronization context, callbacks can arrive on service
    /// threads at the same time, which is why the lamp list is locked and events can be routed
    /// through a dispatcher.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class MachineStateClient : IMachineStateCallback, IDisposable
    {
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof (MachineStateClient));
        private IClientProxy<IMachineState> _ClientProxy;
        /// <summary>
        /// Callers see Off until a connection reports a real state.
        /// </summary>
        private MachineDeviceState _MachineState = MachineDeviceState.Off;
        private readonly ISynchronizeInvoke _Dispatcher;
        /// <summary>
        /// Also serves as its own lock object in RebuildLampStates and LampStates.
        /// </summary>
        private readonly List<SoftKeyState> _LampStates = new List<SoftKeyState>();
        
        public MachineStateClient(string hostName, ISynchronizeInvoke dispatcher = null)
            : this(hostName, dispatcher, null)
        {
        }

        /// <summary>
        /// A null or empty host name both throw. When no proxy is injected, a ClientProxy is
        /// created with this instance as its callback object.
        /// </summary>
        internal MachineStateClient(string hostName, ISynchronizeInvoke dispatcher, IClientProxy<IMachineState> clientProxy)
        {
            if (string.IsNullOrEmpty(hostName))
            {
                throw new ArgumentNullException("hostName");
            }

            _Dispatcher = dispatcher;

            this._ClientProxy = clientProxy ?? new ClientProxy<IMachineState>(_Logger, this);
            this._ClientProxy.Connected += ClientProxyConnected;
            this._ClientProxy.ClosingConnection += ClientProxyClosingConnection;
            this._ClientProxy.Init(SearchStrategy.IdleForever, ServiceHostHelper.DefaultBinding(BindingTimeouts.ShortTimeouts), new MetadataSearchOptions { HostName = hostName}, ReconnectTimer.Local);
        }

        private void ClientProxyConnected(object sender, ClientProxyEventArgs<IMachineState> e)
        {
            // The callback is registered before the initial pulls, so later server pushes reach
            // the callback methods below.
            e.Proxy.RegisterCallback();

            this.MachineState = e.Proxy.MachineState().State;
            this.RebuildLampStates(e.Proxy.LampStates());
        }

        private void ClientProxyClosingConnection(object sender, ClientProxyEventArgs<IMachineState> e)
        {
            // reset MachineState if proxy closed
            this.MachineState = MachineDeviceState.Off;

            // An empty array clears the list and still raises LampStatesChanged, so listeners see
            // no lamps while disconnected.
            this.RebuildLampStates(new SoftKeyStatesResult[]{});

            // A faulted WCF channel cannot carry further calls, so unregistering is only attempted
            // on an orderly close.
            if (!e.IsFaulted)
            {
                e.Proxy.UnregisterCallback();
            }
        }

        /// <summary>
        /// Each call replaces the whole list, because the incoming sequence is the complete set.
        /// LampStatesChanged is raised on every call, even if nothing changed. The event is raised
        /// after the lock is released.
        /// </summary>
        private void RebuildLampStates(IEnumerable<SoftKeyStatesResult> states)
        {
            _Logger.Debug("RebuildLampStates");

            lock (this._LampStates)
            {
                this._LampStates.Clear();
                foreach (var s in states)
                {
                    this._LampStates.Add(ConvertState(s));
                }
            }
            if (_Dispatcher != null)
            {
                // BeginInvoke queues the handler on the dispatcher's thread and returns without
                // waiting.
                this._Dispatcher.BeginInvoke(new Action(OnLampStatesChanged), null);
            }
            else
            {
                this.OnLampStatesChanged();
            }
        }

        private static SoftKeyState ConvertState(SoftKeyStatesResult softKeyStatesResult)
        {
            return new SoftKeyState
                       {
                           Image = softKeyStatesResult.Image,
                           State = softKeyStatesResult.State
                       };
        }

        void IMachineStateCallback.MachineStateChanged(MachineStateResult state)
        {
            // A null notification is ignored and the current state is kept.
            if (state != null)
            {
                this.MachineState = state.State;
            }
        }

        void IMachineStateCallback.LampStatesChanged(IEnumerable<SoftKeyStatesResult> allStates)
        {
            RebuildLampStates(allStates);
        }

        private void OnMachineStateChanged()
        {
            // Copying the delegate first means an unsubscribe on another thread cannot null it
            // between the check and the call.
            var h = MachineStateChanged;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }

        private void OnLampStatesChanged()
        {
            var h = LampStatesChanged;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }

        public MachineDeviceState MachineState
        {
            get
            {
                return this._MachineState;
            }
            private set
            {
                // Only a real change logs and raises the event. For example, closing twice sets
                // Off → Off the second time and raises nothing.
                if (this._MachineState != value)
                {
                    if (_Logger.IsDebugEnabled)
                    {
                        _Logger.DebugFormat("Set new MachineState={0}", value);
                    }
                    this._MachineState = value;
                    if (this._Dispatcher != null)
                    {
                        this._Dispatcher.BeginInvoke(new Action(OnMachineStateChanged), null);
                    }
                    else
                    {
                        this.OnMachineStateChanged();
                    }
                }
            }
        }

        public event EventHandler MachineStateChanged;

        public IEnumerable<SoftKeyState> LampStates
        {
            get
            {
                lock (this._LampStates)
                {
                    // Returns a snapshot array, so callers can enumerate it while callbacks
                    // rebuild the list.
                    return this._LampStates.ToArray();
                }
            }
        }

        public event EventHandler LampStatesChanged;

        public Stream LoadContentFromServer(string iconName)
        {
            // If the call cannot be made, the fallback yields null, and the caller gets a null
            // Stream instead of an exception.
            var bytes = this._ClientProxy.TryCall(p => p.LoadContent(iconName), () => (IEnumerable<byte>) null);
            if (bytes == null)
            {
                return null;
            }
            // The bytes are copied into a new MemoryStream that the caller owns.
            return new MemoryStream(bytes.ToArray());
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this._ClientProxy != null)
                {
                    // The proxy is disposed before the handlers are removed. If it raises
                    // ClosingConnection while disposing, the reset handler still runs.
                    this._ClientProxy.Dispose();
                    this._ClientProxy.ClosingConnection -= ClientProxyClosingConnection;
                    this._ClientProxy.Connected -= ClientProxyConnected;
                    this._ClientProxy = null;
                }

                // Forces Off after disposal. This raises MachineStateChanged only if the state was
                // not already Off.
                this.MachineState = MachineDeviceState.Off;
            }
        }
    }
}
