using System;
using System.ServiceModel;
using MiveTra.Base.Communication.Distributed.Proxy;

namespace MiveTra.Base.Communication.Distributed
{
    /// <summary>
    /// Proxy for a <see cref="SipcServer">SiProPcTools RPC server</see> instance. <br />
    /// This class is used to make calls to a remote instance only using the interface. <br />
    /// You can subscribe to objects published at a server by using name-auto detection (if the server type only provides one specific interface)
    /// or by using explicitly requesting specific interface proxies.<br />
    /// </summary>
    /// <seealso cref="SipcClient" />
    public sealed class Proxy<T> where T : class
    {
        /// <summary>
        /// Shared client object; every connect, wait and disconnect goes through it.
        /// </summary>
        private readonly SipcClient _ClientManager;
        
        private string _InstanceName;
        private object _CallbackInstance;
        private Type _CallbackType;
        /// <summary>
        /// Non-null from Start until Stop; this is the "started" state that guards the setters and
        /// the Id and WaitConnected members.
        /// </summary>
        private ClientProxyClass _Proxy;
        private ConnectResult _LastConnectedResult;

        /// <summary>
        /// Creates a proxy for a <see cref="SipcServer">SiProPcTools RPC server</see> instance.
        /// </summary>
        /// <param name="clientManager">Parent client object.</param>
        /// <param name="autoStart">Whether to automatically connect to a server instance.</param>
        internal Proxy(SipcClient clientManager, bool autoStart)
        {
            _ClientManager = clientManager;
            if (autoStart)
                Start();
        }

        /// <summary>
        /// Instance name used to connect. <br />
        /// If <c>null</c> (<b>Nothing</b> in VB.Net) the default instance will be used.
        /// </summary>
        public string InstanceName
        {
            get { return _InstanceName; }
            set
            {
                // The name is passed only when Start creates the proxy, so changing it afterwards
                // would have no effect.
                if (_Proxy != null)
                    throw new InvalidOperationException("Setting the instance name is only possible if the proxy is not connected!");

                _InstanceName = value;
            }
        }

        /// <summary>
        /// Event called if the connection state changes.
        /// </summary>
        public event EventHandler<ConnectedChangedEventArgs<T>> ConnectedChanged;

        /// <summary>
        /// At most one callback per proxy, and only before Start, because Start passes its type and
        /// instance to the server.
        /// </summary>
        internal void RegisterCallback<TCallback>(TCallback callbackInstance) where TCallback : class
        {
            if (callbackInstance == null)
                throw new ArgumentNullException("callbackInstance");

            if (_Proxy != null)
                throw new InvalidOperationException("Setting the callback is only possible if the proxy is not connected!");

            if (_CallbackInstance != null)
                throw new InvalidOperationException("Changing the callback is only possible if the proxy is not yet set!");

            _CallbackInstance = callbackInstance;
            _CallbackType = typeof(TCallback);
        }

        internal void RemoveCallback<TCallback>(TCallback callbackInstance) where TCallback : class
        {
            if (callbackInstance == null)
                throw new ArgumentNullException("callbackInstance");

            if (_Proxy != null)
                throw new InvalidOperationException("Removing the callback is only possible if the proxy is not connected!");

            // Only the instance that was registered can remove it, compared by reference.
            if (!object.ReferenceEquals(_CallbackInstance, callbackInstance))
                throw new InvalidOperationException("Removing a different callback is not possible!");

            _CallbackInstance = null;
            _CallbackType = null;
        }

        /// <summary>
        /// Connects to the server instance. <br />
        /// <b>NOTE:</b> This method is asynchronous since connection failures will lead to long blocking calls.
        /// </summary>
        public void Start()
        {
            if (_Proxy != null)
                throw new InvalidOperationException("Proxy already started!");

            // Gets the remote object from the client manager; later connection changes arrive
            // through ProxyConnectedChanged.
            _Proxy = _ClientManager.GetServerObjectWithCallback<T>(InstanceName, new ConnectedChangedCallback(ProxyConnectedChanged), _CallbackType, _CallbackInstance);
        }

        /// <summary>
        /// Unique instance id.
        /// </summary>
        public Guid Id
        {
            get
            {
                if (_Proxy == null)
                    throw new InvalidOperationException("Proxy not yet started!");

                return _Proxy.InstanceId;
            }
        }

        /// <summary>
        /// Blocks until the instance is connected.
        /// </summary>
        public void WaitConnected()
        {
            if (_Proxy == null)
                throw new InvalidOperationException("Proxy not yet started!");

            // Minus one waits without a timeout.
            _ClientManager.WaitIsConnected(_Proxy, -1);
        }

        /// <summary>
        /// Blocks until the instance is connected or the timespan has elapsed.
        /// </summary>
        /// <param name="millisecondsTimeout">Timespan in milliseconds to wait.</param>
        /// <returns>Returns <c>true</c> if the instance succesfully connected, else <c>false</c>.</returns>
        public bool WaitConnected(int millisecondsTimeout)
        {
            if (_Proxy == null)
                throw new InvalidOperationException("Proxy not yet started!");

            return _ClientManager.WaitIsConnected(_Proxy, millisecondsTimeout);
        }

        /// <summary>
        /// Returns whether the instance is connected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // Reports false rather than throwing when not started, unlike Id and
                // WaitConnected.
                if (_Proxy == null)
                    return false;

                return _ClientManager.IsConnected(_Proxy);
            }
        }

        /// <summary>
        /// Returns the last information about the connection received from the server. <br />
        /// When there is an error this information could be the result of a server assertion on connect.
        /// </summary>
        public ConnectResult ConnectResult
        {
            get { return _LastConnectedResult; }
        }

        /// <summary>
        /// The result is stored before the event is raised so handlers reading ConnectResult see
        /// the new value.
        /// </summary>
        private void ProxyConnectedChanged(bool connected, ConnectResult result, object value)
        {
            _LastConnectedResult = result;
            RaiseConnectedChanged(connected, result);
        }

        /// <summary>
        /// Stops connection to the instance.
        /// </summary>
        public void Stop()
        {
            // Calling Stop when not started does nothing, so it may be called more than once.
            if (_Proxy == null)
                return;

            _ClientManager.DisconnectServerObject(_Proxy);
            // ConnectedChanged is not raised here; the last result is cleared so a stopped proxy
            // reports none.
            _LastConnectedResult = null;
            _Proxy = null;
        }

        private void RaiseConnectedChanged(bool connected, ConnectResult result)
        {
            // Copied to a local so a handler unsubscribing on another thread between the check and
            // the call cannot cause a null call.
            var ev = ConnectedChanged;
            if (ev != null)
                ev(this, new ConnectedChangedEventArgs<T> {Connected = connected, Result = result, Proxy = this});
        }

        /// <summary>
        /// Returns a proxy instance, using the specific server object interface.<br />
        /// If the proxy is disconnected this property will be null (<b>Nothing</b> in VB.Net), else the proxy instance.
        /// </summary>
        public T ServerObject
        {
            // Null when not started or when the proxy object does not implement T.
            get { return _Proxy as T; }
        }
    }

    /// <summary>
    /// Arguments of the <see cref="Proxy{T}.ConnectedChanged" /> event.
    /// </summary>
    public class ConnectedChangedEventArgs<T> : EventArgs where T : class
    {
        /// <summary>
        /// Connect state of the proxy instance.
        /// </summary>
        public bool Connected { get; set; }

        /// <summary>
        /// Result returned from the server on connect errors. <c>null</c> (<b>Nothing</b> in VB.Net) if <see cref="Connected" /> is <c>true</c>. <br />
        /// <b>Other possibilities:</b><br />
        /// <see cref="ConnectResult.ServerInterface" /> contains all interfaces published at the server for the requested instance name. <br />
        /// <see cref="ConnectResult.ServerExceptionOnError" /> contains an exception which was thrown by the server's connect event of the server instance.
        /// </summary>
        public ConnectResult Result { get; set; }

        /// <summary>
        /// Proxy where the state changed.
        /// </summary>
        public Proxy<T> Proxy { get; set; }
    }
}
