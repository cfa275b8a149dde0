using System;
using System.Collections.Generic;

namespace MiveTra.Base.Communication.Distributed.Server
{
    /// <summary>
    /// Client information sent along with every server call made from the current thread. The server
    /// sees a copy as <see cref="ServerCallContext.CurrentClientInformation"/>; values must be serializable.
    /// An empty context sends nothing.
    /// </summary>
    public static class ClientCallContext
    {
        [ThreadStatic]
        private static Dictionary<string, object> _Information;

        /// <summary>
        /// Read by the client transport on every call; null when nothing was set on this thread.
        /// </summary>
        internal static IDictionary<string, object> InformationInternal { get { return ClientCallContext._Information; } }

        /// <summary>
        /// Sets (or replaces) one value sent with the calls of the current thread.
        /// </summary>
        public static void SetInformation(string key, object value)
        {
            if (key == null) { throw new ArgumentNullException("key"); }
            if (ClientCallContext._Information == null)
            {
                ClientCallContext._Information = new Dictionary<string, object>(StringComparer.Ordinal);
            }
            ClientCallContext._Information[key] = value;
        }

        /// <summary>
        /// Removes all values of the current thread.
        /// </summary>
        public static void ClearInformation()
        {
            ClientCallContext._Information = null;
        }
    }
}
