using System;
using System.Collections.Generic;

namespace MiveTra.Base.Communication.Distributed
{
    /// <summary>
    /// Values are per thread, so they are only seen on the thread that handles the server call.
    /// </summary>
    public static class ServerCallContext
    {
        /// <summary>
        /// ThreadStatic fields are initialized only on the first thread, hence no initializers;
        /// they are null on other threads until set.
        /// </summary>
        [ThreadStatic]
        private static IClientInfo _CurrentClient;

        [ThreadStatic]
        private static Guid? _CurrentProxyId;

        [ThreadStatic]
        private static IDictionary<string, object> _CurrentClientInformation;

        /// <summary>
        /// All three values are replaced together, so passing nulls clears the context for this
        /// thread.
        /// </summary>
        internal static void SetThreadClientInfo(IClientInfo client, IDictionary<string, object> clientInformation, Guid? proxyId)
        {
            ServerCallContext._CurrentClient = client;
            ServerCallContext._CurrentClientInformation = clientInformation;
            ServerCallContext._CurrentProxyId = proxyId;
        }

        /// <summary>
        /// Current client instance, <c>null</c> if not within a server call and if requested not from server threads.
        /// </summary>
        public static IClientInfo CurrentClient { get { return ServerCallContext._CurrentClient; } }

        /// <summary>
        /// Current client proxy id, <c>null</c> if not within a server call and if requested not from server threads or if not set by the client (older client versions).
        /// </summary>
        public static Guid? CurrentProxyId { get { return ServerCallContext._CurrentProxyId; } }

        /// <summary>
        /// Current client information dictionary, <c>null</c> if not within a server call and if requested not from server threads or if not set by the client (older client versions).
        /// </summary>
        public static IDictionary<string, object> CurrentClientInformation { get { return ServerCallContext._CurrentClientInformation; } }
    }
}
