using System;
using System.Threading.Tasks;
using MiveTra.Base.Logging;
using MiveTra.Base.Services;
using MiveTra.Connectors.Framework.Contracts;

namespace MiveTra.Connectors.Framework
{
    /// <summary>
    /// Client to the startup framework.
    /// </summary>
    public static class StarterProcessClient
    {
        #region Members

        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(StarterProcessClient));

        /// <summary>
        /// The process ID.
        /// </summary>
        private static readonly int _ProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;

        /// <summary>
        /// The process request object.
        /// </summary>
        private static readonly ProcessRequest _Request = new ProcessRequest { ProcessId = _ProcessId };

        #endregion Members

        #region Public methods

        /// <summary>
        /// Send the information that the process has started.
        /// </summary>
        /// <returns>
        /// <c>true</c> when the incoming request was processed, <c>false</c> when not.
        /// </returns>
        public static bool ProcessStarted()
        {
            using (var clientProxy = new ClientProxy<IStart>(_Logger))
            {
                // The same static request, holding the current process ID captured once at type
                // load, is sent for every notification.
                return SendWcfRequest(clientProxy, p => p.ProcessStarted(_Request));
            }
        }

        /// <summary>
        /// Send the information that the process has started.
        /// </summary>
        public static void ProcessStartedAsync()
        {
            // The task is not awaited or observed, so the result is only visible in the log and
            // the caller continues at once.
            Task.Factory.StartNew(() => ProcessStarted());
        }

        /// <summary>
        /// Send the information that the process was canceled.
        /// </summary>
        /// <returns>
        /// <c>true</c> when the incoming request was processed, <c>false</c> when not.
        /// </returns>
        public static bool ProcessCanceled()
        {
            using (var clientProxy = new ClientProxy<IStart>(_Logger))
            {
                return SendWcfRequest(clientProxy, p => p.ProcessCanceled(_Request));
            }
        }

        /// <summary>
        /// Send the information that the process was canceled.
        /// </summary>
        public static void ProcessCanceledAsync()
        {
            Task.Factory.StartNew(() => ProcessCanceled());
        }

        /// <summary>
        /// Send the information that the process was terminated unwanted.
        /// </summary>
        /// <returns>
        /// <c>true</c> when the incoming request was processed, <c>false</c> when not.
        /// </returns>
        public static bool ProcessTerminated()
        {
            using (var clientProxy = new ClientProxy<IStart>(_Logger))
            {
                return SendWcfRequest(clientProxy, p => p.ProcessTerminated(_Request));
            }
        }

        /// <summary>
        /// Send the information that the process was terminated unwanted.
        /// </summary>
        public static void ProcessTerminatedAsync()
        {
            Task.Factory.StartNew(() => ProcessTerminated());
        }

        #endregion Public methods

        #region Private and internal methods

        /// <summary>
        /// Sends a WCF request.
        /// </summary>
        /// <param name="clientProxy">
        /// The client proxy.
        /// </param>
        /// <param name="proxyAction">
        /// The action to call on the contract.
        /// </param>
        /// <returns>
        /// <c>true</c> when the request was sent, <c>false</c> when not.
        /// </returns>
        internal static bool SendWcfRequest(IClientProxy<IStart> clientProxy, Action<IStart> proxyAction)
        {
            // Null arguments throw instead of returning false, since this indicates a programming
            // error, not a communication failure.
            if (clientProxy == null) throw new ArgumentNullException("clientProxy");
            if (proxyAction == null) throw new ArgumentNullException("proxyAction");

            var metadataSearchOptions = new MetadataSearchOptions { OnlyLocal = true };
            // Init runs on every call because each public method builds a fresh proxy; OnlyLocal
            // limits the metadata search to the local machine, and ReconnectTimer.No means a
            // failed call is not retried.
            clientProxy.Init(SearchStrategy.MetadataExchange, ServiceHostHelper.DefaultBinding(), metadataSearchOptions, ReconnectTimer.No);

            // The fallback delegate returns false, so a failed call yields false instead of
            // reaching the caller, and the async variants rely on that.
            var success = clientProxy.TryCall(proxy =>
            {
                proxyAction(proxy);
                return true;
            }, () => false);

            if (success)
            {
                // proxyAction.Method.Name is the name of the lambda's compiled method, not of the
                // contract operation, so the log shows a generated name.
                if (_Logger.IsInfoEnabled) _Logger.InfoFormat("The startup process received the request {0} from processId {1}", proxyAction.Method.Name, _ProcessId);
            }
            else
            {
                // Error logging is unconditional, unlike the info branch, so failures always reach
                // the log.
                _Logger.ErrorFormat("The startup process not receive the request {0} from processId {1}", proxyAction.Method.Name, _ProcessId);
            }

            return success;
        }

        #endregion Private and internal methods
    }
}
