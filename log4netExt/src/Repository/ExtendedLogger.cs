using System;
using System.Collections.Generic;
using System.Security.Principal;

using log4net.Core;
using log4net.Util;
using log4net.Repository.Hierarchy;
using System.Diagnostics;
using log4net.Listener;

namespace log4net.Repository
{
	/// <summary>
    /// Abstract Fentavan specific class that defines additional abilities like listener management. 
    /// A logger is the primary means by which logging events are generated and directed to 
    /// the correct <see cref="log4net.Appender.IAppender"/> to be output.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This is a reduced <see cref="log4net.Repository.Hierarchy.Logger"/> implementation 
    /// </para>
    /// </remarks>
    public abstract class ExtendedLogger : Hierarchy.Logger
    {
        #region Fields
        /// <summary>
        /// Guards _Listeners. It is created once in the constructor, so each logger instance locks
        /// on its own object.
        /// </summary>
        private readonly Object _ListenerSync;
        /// <summary>
        /// Created lazily on the first AddListener; null means no listener was ever added.
        /// </summary>
        private List<IListener> _Listeners;
        #endregion Fields
        /// <summary>
        /// This constructor created a new <see cref="ExtendedLogger"/> instance and
        /// sets its name.
        /// </summary>
        /// <param name="name">The name of the <see cref="ExtendedLogger"/>.</param>
        /// <remarks>
        /// <para>
        /// This constructor is protected and designed to be used by
        /// a subclass that is not abstract.
        /// </para>
        /// <para>
        /// Loggers are constructed by <see cref="log4net.Repository.Hierarchy.ILoggerFactory"/>
        /// objects. See <see cref="log4net.Repository.Hierarchy.ExtendedLoggerFactory"/>
        /// for an example.
        /// </para>
        /// </remarks>
        protected ExtendedLogger(string name)
            : base(name)
        {
            _ListenerSync = new Object();
        }

        /// <summary>
        /// Adds a new listenr to existent listeners attached to the current logger.
        /// </summary>
        /// <param name="newListener">New listener.</param>
        /// <exception cref="ArgumentNullException">If the parameter <paramref name="newListener"/> is <see langword="null"/>.</exception>.
        public virtual void AddListener(IListener newListener)
        {
            if (newListener == null)
                throw new ArgumentNullException("newListener");
            // Activate runs while the lock is held, so a slow activation blocks other listener
            // changes on this logger.
            lock (_ListenerSync)
            {
                if (_Listeners == null)
                    _Listeners = new List<IListener>();

                // Duplicates, judged by Equals, are ignored. A listener is kept only when Activate
                // returns true; one that fails to activate is dropped without Close.
                if (!_Listeners.Contains(newListener))
                {
                    // Activate action here..
                    if (newListener.Activate(this))
                    {
                        LogLog.Debug("ExtendedLogger: Adding listener of type [" + newListener.GetType() + "] to logger [" + this.Name + "].");
                        _Listeners.Add(newListener);
                    }
                }
            }
        }

        /// <summary>
        /// Remove all listeners.
        /// </summary>
        public virtual void RemoveAllListener()
        {
            lock (_ListenerSync)
            {
                if (_Listeners != null)
                {
                    // Each listener is closed before the list is cleared. An exception from Close
                    // leaves the later listeners open and the list unchanged.
                    foreach (IListener listener in _Listeners)
                    {
                        listener.Close();
                    }
                    _Listeners.Clear();
                }
            }
        }
    }
}
