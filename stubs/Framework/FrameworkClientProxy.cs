// Stands in for the WCF connection to the machine framework's services (MiveTra.Base.Services.ClientProxy<T>):
// the calls go straight to an in-memory service object instead of a discovered channel.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using MiveTra.Base.Services;

namespace MiveTra.Framework.Stubs
{
    /// <summary>
    /// An <see cref="IClientProxy{T}"/> that calls an in-memory service. <see cref="Online"/> switches the connection.
    /// </summary>
    public sealed class FrameworkClientProxy<T> : IClientProxy<T> where T : class
    {
        private readonly T _Service;
        private bool _Online;
        private bool _IsDisposed;

        public FrameworkClientProxy(T service, bool online = true)
        {
            if (service == null) throw new ArgumentNullException("service");
            _Service = service;
            _Online = online;
        }

        #region Recorded Init arguments

        public int InitCount { get; private set; }
        public MetadataSearchOptions LastSearchOptions { get; private set; }
        public ReconnectTimer? LastReconnectTimer { get; private set; }

        #endregion

        /// <summary>
        /// Whether the service is reachable. Going online raises Connected, going offline raises a faulted ClosingConnection.
        /// </summary>
        public bool Online
        {
            get { return _Online; }
            set
            {
                if (_Online == value) return;
                _Online = value;
                if (value)
                    Raise(Connected, false);
                else
                    Raise(ClosingConnection, true);
            }
        }

        public void Init()
        {
            InitCount++;
            if (_Online)
                Raise(Connected, false);
        }

        public void Init(SearchStrategy searchStrategy, Binding binding, MetadataSearchOptions searchOptions, ReconnectTimer reconnectTimer = ReconnectTimer.Medium)
        {
            LastSearchOptions = searchOptions;
            LastReconnectTimer = reconnectTimer;
            Init();
        }

        public bool IsOnline(bool saveCheck = false)
        {
            return _Online;
        }

        public bool IsServerLocal
        {
            get { return true; }
        }

        public event EventHandler<ClientProxyEventArgs<T>> Connected;

        public event EventHandler<ClientProxyEventArgs<T>> ClosingConnection;

        public TResult CallDirect<TResult>(Func<T, TResult> query)
        {
            return query(Channel());
        }

        public void CallDirect(Action<T> query)
        {
            query(Channel());
        }

        public void TryCall(Action<T> query, int maxRetry = 1)
        {
            TryCall(s => { query(s); return true; }, () => false, maxRetry);
        }

        public TResult TryCall<TResult>(Func<T, TResult> query, Func<TResult> defaultValue, int maxRetry = 1)
        {
            for (int i = 0; i < Math.Max(1, maxRetry); i++)
            {
                if (!_Online)
                    break;
                try
                {
                    return query(_Service);
                }
                catch (Exception)
                {
                    // a failed call counts like a broken channel: try again, then fall back
                }
            }
            return defaultValue();
        }

        public void Dispose()
        {
            if (_IsDisposed) return;
            _IsDisposed = true;
            Raise(ClosingConnection, !_Online);
        }

        private T Channel()
        {
            if (!_Online)
                throw new CommunicationObjectFaultedException(typeof(T).Name + " is offline");
            return _Service;
        }

        private void Raise(EventHandler<ClientProxyEventArgs<T>> handler, bool isFaulted)
        {
            if (handler != null)
                handler(this, new ClientProxyEventArgs<T>(_Service, isFaulted));
        }
    }
}
