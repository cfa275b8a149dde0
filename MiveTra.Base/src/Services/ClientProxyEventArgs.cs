/*
 * Event data carrying a client proxy of any type and whether it is faulted.
 */
using System;

namespace MiveTra.Base.Services
{
    public class ClientProxyEventArgs<T> : EventArgs
    {
        /// <summary>
        /// isFaulted is false unless given; private setters fix both values after construction.
        /// </summary>
        public ClientProxyEventArgs(T proxy, bool isFaulted = false)
        {
            Proxy = proxy;
            IsFaulted = isFaulted;
        }
        #region Properties

        /// <summary>
        /// Client Proxy
        /// </summary>
        public T Proxy { get; private set; }

        /// <summary>
        /// Is Proxy Faulted?
        /// </summary>
        public bool IsFaulted { get; private set; }
        #endregion
    }
}
