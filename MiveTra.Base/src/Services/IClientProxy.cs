using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace MiveTra.Base.Services
{
    /// <summary>
    /// The strategy that will be used during the initialization of the IClientProxy
    /// </summary>
    public enum SearchStrategy
    {
        /// <summary>
        /// Only if a call of the CallDirect() or TryCall() method detects that offline, the search will start
        /// </summary>
        OnDemand,

        /// <summary>
        /// The search for the service will be started immediately and a permanent search will take place in the background
        /// </summary>
        Always,

        /// <summary>
        /// The search for the service will be started immediately and run in the background, but once the service could be found, no further searches will take place
        /// </summary>
        Background,

        /// <summary>
        /// No search at initialization; the service is searched on the first use, and neither a reconnect nor a timer follows
        /// </summary>
        Never,

        /// <summary>
        /// Same as <see cref="Always"/>: the service is found whenever it appears
        /// </summary>
        IdleForever = Always,

        /// <summary>
        /// Same as <see cref="Always"/>; the locality comes from MetadataSearchOptions.OnlyLocal
        /// </summary>
        LocalOnly = Always,

        /// <summary>
        /// Same as <see cref="Always"/>
        /// </summary>
        Metadata = Always,

        /// <summary>
        /// Same as <see cref="OnDemand"/>
        /// </summary>
        MetadataExchange = OnDemand,

        /// <summary>
        /// Same as <see cref="Always"/>
        /// </summary>
        SearchOnly = Always
    }

    /// <summary>
    /// Wait between reconnect attempts; the values are given in the member comments.
    /// </summary>
    public enum ReconnectTimer
    {
        /// <summary>
        /// 3 Seconds
        /// </summary>
        Short,

        /// <summary>
        /// 10 Seconds
        /// </summary>
        Medium,

        /// <summary>
        /// 60 Seconds
        /// </summary>
        Long,

        /// <summary>
        /// No reconnect timer
        /// </summary>
        None,

        /// <summary>
        /// Same as <see cref="None"/>
        /// </summary>
        No = None,

        /// <summary>
        /// Same as <see cref="Short"/>, for a local service
        /// </summary>
        Local = Short,

        /// <summary>
        /// Same as <see cref="Medium"/>
        /// </summary>
        On = Medium,

        /// <summary>
        /// Same as <see cref="Short"/>
        /// </summary>
        Seconds = Short
    }

    /// <summary>
    /// Represents the actual status of a service proxy and provides important events and methods.
    /// </summary>
    /// <remarks>
    /// This interface is implemented by the ClientProxy class, refer to there too
    /// </remarks>
    /// <typeparam name="T">The interface that describes the Service contract</typeparam>
    public interface IClientProxy<T> : IDisposable where T : class
    {
        /// <summary>
        /// Initializes with default strategy, binding and search options.
        /// </summary>
        void Init();

        /// <summary>
        /// OnDemand searches only once a call finds the service offline; Always and Background
        /// start searching at once, but only Always keeps searching after the service is found.
        /// </summary>
        void Init(SearchStrategy searchStrategy, Binding binding, MetadataSearchOptions searchOptions, ReconnectTimer reconnectTimer = ReconnectTimer.Medium);

        /// <summary>
        /// Returns true if the communication object has been opened and can communicate
        /// </summary>
        /// <param name="saveCheck">Optional parameter if a offline status should be double checked</param>
        /// <returns>true if the communication object is in the Opened state.</returns>
        bool IsOnline(bool saveCheck = false);

        /// <summary>
        /// Returns true if the server address is the local machine
        /// </summary>
        bool IsServerLocal { get; }

        /// <summary>
        /// Is raised when the service has been found and established the communication
        /// </summary>
        event EventHandler<ClientProxyEventArgs<T>> Connected;

        /// <summary>
        /// Direct calls the given method with a generic return value. No try catch.
        /// </summary>
        /// <typeparam name="TResult">The return value.</typeparam>
        /// <param name="query">A lambda expression to get the return value of a method.</param>
        TResult CallDirect<TResult>(Func<T, TResult> query);

        /// <summary>
        /// Direct calls the given method. No try catch.
        /// </summary>
        /// <param name="query">A lambda expression to call a method.</param>
        void CallDirect(Action<T> query);

        /// <summary>
        /// Try/catch calls the given method. Exceptions will be logged as message.
        /// The ChannelFactory will increase reconnect timer in case of exception occurs.
        /// </summary>
        /// <param name="query">A lambda expression to call a method.</param>
        /// <param name="maxRetry">Max retries before try/catch through exception.</param>
        void TryCall(Action<T> query, int maxRetry = 1);

        /// <summary>
        /// Try/catch calls the given method with a generic return value. Exceptions will be logged as message.
        /// The ChannelFactory will increase reconnect timer in case of exception occurs.
        /// </summary>
        /// <typeparam name="TResult">The return value.</typeparam>
        /// <param name="query">A lambda expression to get the return value of a method.</param>
        /// <param name="onClientProxyFault">Default</param>
        /// <param name="callXTimes">Max retries before try/catch through exception.</param>
        /// <returns>The proxies return value of the method.</returns>
        TResult TryCall<TResult>(Func<T, TResult> query, Func<TResult> onClientProxyFault, int callXTimes = 1);

        /// <summary>
        /// Is raised when the connection to the service no more exists
        /// </summary>
        event EventHandler<ClientProxyEventArgs<T>> ClosingConnection;
    }
}
