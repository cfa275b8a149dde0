/*
 * Publishes a remoting sink under a configured URI when the plugin is attached to a repository.
 * Remote RemotingAppender clients can then push event batches, which are logged into that
 * repository. Each delivered event is logged and its logger name is passed to
 * FentavanXmlConfigurator.RegisterLogger. This happens either on the calling thread or, when
 * asynchronous sending is enabled, through a private queue drained by at most one thread-pool
 * callback at a time. The queue keeps batches in arrival order, while a counter and a manual-reset
 * event track how many batches are still pending. Shutdown disconnects the published sink.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.Remoting;
using System.Security;

namespace log4net.Plugin {
	public class FentavanRemoteLoggingServerPlugin : PluginSkeleton	{
	    #region FentavanRemoteLoggingSink Implementation

        /// <summary>
        /// Deriving from MarshalByRefObject means remote callers reach this instance by reference,
        /// not as a copy.
        /// </summary>
        private class FentavanRemoteLoggingSinkImpl : MarshalByRefObject, log4net.Appender.RemotingAppender.IRemoteLoggingSink
        {
            private readonly Queue<WorkItem> _WorkItems = new Queue<WorkItem>();
            /// <summary>
            /// True from the moment a drain callback is queued until it finds the queue empty. It
            /// is read and written only under the lock on _WorkItems, which guarantees there is at
            /// most one drainer.
            /// </summary>
            private bool _DelegateQueuedOrRunning = false;
            private readonly log4net.Repository.ILoggerRepository _Repository;
            /// <summary>
            /// The number of batches queued but not yet finished. It is changed only through
            /// Interlocked.
            /// </summary>
            private int _QueuedCallbackCount = 0;
            /// <summary>
            /// Starts signalled, meaning nothing is pending. It is reset for each new batch and set
            /// again when the pending count drops to zero.
            /// </summary>
            private ManualResetEvent _WorkQueueEmptyEvent = new ManualResetEvent(true);
            private log4net.Core.IErrorHandler _ErrorHandler;

            #region Constructors

            public FentavanRemoteLoggingSinkImpl(log4net.Repository.ILoggerRepository repository)
            {
                _Repository = repository;
                // The OnlyOnceErrorHandler reports only its first error.
                _ErrorHandler = new log4net.Util.OnlyOnceErrorHandler(this.GetType().Name);
                this.AsyncSending = false;
            }

            public FentavanRemoteLoggingSinkImpl(log4net.Repository.ILoggerRepository repository, bool asyncSending)
            {
                _Repository = repository;
                _ErrorHandler = new log4net.Util.OnlyOnceErrorHandler(this.GetType().Name);
                this.AsyncSending = asyncSending;
            }

            #endregion

            public virtual log4net.Core.IErrorHandler ErrorHandler {
                get {
                    return this._ErrorHandler;
                }
                set {
                    // A null handler is refused with a warning, and the current handler stays in
                    // place.
                    lock(this) {
                        if(value == null) {
                            // We do not throw exception here since the cause is probably a 
                            // bad config file.
                            log4net.Util.LogLog.Warn("FentavanRemoteLoggingSinkImpl: You have tried to set a null error-handler.");
                        } else {
                            _ErrorHandler = value;
                        }
                    }
                }
            }

            #region Asynchronous Worker Thread

            /// <summary>
            /// Fixed at construction; it chooses between the queued path and the direct path in
            /// LogEvents.
            /// </summary>
            private bool AsyncSending { get; set; }

            private void SendBuffer(log4net.Core.LoggingEvent[] events)
            {
                // The count is raised before queueing, so every decrement in the callback pairs
                // with an earlier increment and the count cannot go negative.
                this.BeginAsyncSend();

                try
                {
                    WaitCallback callback = new WaitCallback((object eventsStateParam) =>
                    {
                        try
                        {
                            this.SendBufferCallback(eventsStateParam);
                        }
                        finally
                        {
                            // This runs in finally so the count is decremented even if the
                            // callback throws.
                            this.EndAsyncSend();
                        }
                    });

                    this.QueueUserWorkItem(callback, events);
                }
                catch(Exception ex)
                {
                    this.ErrorHandler.Error("FentavanRemoteLoggingSinkImpl failed to queue LoggingEvent", ex);

                    // If we fail to queue the user work item then dec ref count
                    this.EndAsyncSend();
                }
            }

            private void SendBufferCallback(object state)
            {
                try
                {
                    // The state is the events array handed over by SendBuffer. Null entries are
                    // skipped. An exception stops the rest of that batch and is reported through
                    // ErrorHandler.
                    log4net.Core.LoggingEvent[] events = (log4net.Core.LoggingEvent[])state;
                    foreach(log4net.Core.LoggingEvent logEvent in events)
                    {
                        if(logEvent != null)
                        {
                            _Repository.Log(logEvent);
                            log4net.Config.FentavanXmlConfigurator.RegisterLogger(_Repository.Name, logEvent.LoggerName);
                        }
                    }
                }
                catch(Exception ex)
                {
                    this.ErrorHandler.Error("Failed in SendBufferCallback", ex);
                }
            }

            private void BeginAsyncSend()
            {
                // The event is reset before the count is raised, so it is not signalled while this
                // batch is pending.
                _WorkQueueEmptyEvent.Reset();
                System.Threading.Interlocked.Increment(ref _QueuedCallbackCount);
            }

            private void EndAsyncSend()
            {
                // Only the decrement that reaches zero signals that the queue is empty.
                if(System.Threading.Interlocked.Decrement(ref _QueuedCallbackCount) <= 0)
                {
                    _WorkQueueEmptyEvent.Set();
                }
            }

            private void QueueUserWorkItem(WaitCallback callback, object state)
            {
                WorkItem workItem = new WorkItem
                {
                    Callback = callback,
                    State = state,
                    Context = System.Threading.ExecutionContext.Capture()
                };

                lock(_WorkItems)
                {
                    _WorkItems.Enqueue(workItem);

                    // Enqueueing and checking the flag under one lock means an item is never left
                    // behind. Either the running drainer will still see it, or a new drainer is
                    // started.
                    if(!_DelegateQueuedOrRunning)
                    {
                        _DelegateQueuedOrRunning = true;
                        System.Threading.ThreadPool.UnsafeQueueUserWorkItem(ProcessQueuedItems, null);
                    }
                }
            }

            private void ProcessQueuedItems(object ignored)
            {
                // Process all available items in the queue.
                WorkItem workItem;

                while(true)
                {
                    // The lock is held only while dequeueing, so work items run outside it and new
                    // batches can be enqueued in the meantime.
                    lock (_WorkItems)
                    {
                        if (_WorkItems.Count == 0)
                        {
                            // No more work items! Done!
                            _DelegateQueuedOrRunning = false;
                            break;
                        }

                        workItem = _WorkItems.Dequeue();
                    }

                    try
                    {
                        workItem.Execute();
                    }
                    catch
                    {
                        this.ErrorHandler.Error("FentavanRemoteLoggingSinkImpl failed during ProcessQueuedItems.");
                        // The flag stays true, so a replacement drainer is queued to handle the
                        // remaining items before the exception is rethrown.
                        ThreadPool.UnsafeQueueUserWorkItem(ProcessQueuedItems, null);
                        throw;
                    }
                }
            }

            #endregion

            #region IRemoteLoggingSink Members

            /// <summary>
            /// A null batch is ignored. On the direct path, exceptions from logging reach the
            /// remote caller, because nothing here catches them.
            /// </summary>
            public void LogEvents(log4net.Core.LoggingEvent[] events)
            {
                if(events != null)
                {
                    if(this.AsyncSending)
                    {
                        this.SendBuffer(events);
                    }
                    else
                    {
                        foreach(log4net.Core.LoggingEvent logEvent in events)
                        {
                            if(logEvent != null)
                            {
                                _Repository.Log(logEvent);
                                log4net.Config.FentavanXmlConfigurator.RegisterLogger(_Repository.Name, logEvent.LoggerName);
                            }
                        }
                    }
                }
            }

            #endregion

            [SecurityCritical]
            public override object InitializeLifetimeService()
            {
                // Giving this infinite lifetime; leases must be managed from the client end.
                return null;
            }
        }

        #endregion

        #region Protected Members

        #region Protected Instance Variables

        /// <summary>
        /// The implementation of the 
        /// <see cref="log4net.Appender.RemotingAppender.IRemoteLoggingSink"/>
        /// interface.
        /// </summary>
        private FentavanRemoteLoggingSinkImpl _Sink;

        /// <summary>
        /// The <see cref="SinkUri"/> property backing field.
        /// </summary>
        private string _SinkUri;

        #endregion Protected Instance Variables

        #endregion Protected Members

        #region Private Members

        /// <summary>
        /// Queue logging events for asynchronous remote logging
        /// </summary>
        private readonly bool _AsyncSending;
        #endregion Private Members

        /// <summary>
        /// Leaves SinkUri null, so it has to be set before Attach publishes the sink.
        /// </summary>
        public FentavanRemoteLoggingServerPlugin()
			: base("FentavanRemoteLoggingServerPlugin:Unset URI")
		{
		}

		/// <summary>
		/// The plugin name is built from the URI at construction. Changing SinkUri later does not
		/// change the name.
		/// </summary>
		public FentavanRemoteLoggingServerPlugin(string sinkUri)
			: base("FentavanRemoteLoggingServerPlugin:" + sinkUri)
		{
		    _SinkUri = sinkUri;
        }

        public FentavanRemoteLoggingServerPlugin(string sinkUri, bool asyncSending)
            : this(sinkUri)
        {
            // Chaining to this(sinkUri) has already set _SinkUri; the asynchronous flag is the
            // only new value.
            _SinkUri = sinkUri;
            _AsyncSending = asyncSending;
        }

        #region Public Instance Properties

        /// <summary>
        /// Gets or sets the URI under which this sink is to be 
        /// remoted.
        /// </summary>
        /// <value>
        /// The URI under which this sink is to be remoted.
        /// </value>
        /// <remarks>
        /// <para>
        /// The URI under which this sink is to be remoted.
        /// </para>
        /// </remarks>
        public virtual string SinkUri {
            get {return _SinkUri;}
            set {_SinkUri = value;}
        }

        #endregion Public Instance Properties

        #region Override Implementation of PluginSkeleton

        /// <summary>
        /// Remotes the <see cref="FentavanRemoteLoggingSinkImpl"/> instance,
        /// is configured using this repository, with the sink URI configured in the 
        /// <see cref="SinkUri"/> property.
        /// </summary>
        /// <param name="repository">The <see cref="log4net.Repository.ILoggerRepository"/> that this plugin should attach to.</param>
        /// <remarks>
        /// <para>
        /// Create a marshal-by-ref object for the
        /// <see cref="log4net.Appender.RemotingAppender.IRemoteLoggingSink"/>,
        /// this object services incoming remoted logging calls.
        /// </para>
        /// </remarks>
        [SecuritySafeCritical]
        public override void Attach(log4net.Repository.ILoggerRepository repository)
        {
            // The base attachment runs first, then a new sink bound to this repository is created
            // with the asynchronous setting chosen at construction.
            base.Attach(repository);

            // Create the published object
            _Sink = new FentavanRemoteLoggingSinkImpl(repository, _AsyncSending);

            try
            {
                // The sink is published under _SinkUri as the remote logging sink interface type.
                // On failure the error is logged, and _Sink stays assigned.
                RemotingServices.Marshal(_Sink, _SinkUri, typeof(log4net.Appender.RemotingAppender.IRemoteLoggingSink));
            }
            catch(Exception ex)
            {
                log4net.Util.LogLog.Error("FentavanRemoteLoggingServerPlugin: Failed to Marshal remoting sink", ex);
            }
        }

        /// <summary>
        /// Disconnects the remoted <see cref="log4net.Appender.RemotingAppender.IRemoteLoggingSink"/> object.
        /// </summary>
        /// <remarks>
        /// <para>
        /// Disconnects the remoted <see cref="log4net.Appender.RemotingAppender.IRemoteLoggingSink"/> object.
        /// </para>
        /// </remarks>
        [SecuritySafeCritical]
        public override void Shutdown()
        {
            if(_Sink != null) {
                // Disconnects the published sink before dropping the reference and completing the
                // base shutdown.
                RemotingServices.Disconnect(_Sink);
            }
            _Sink = null;

            base.Shutdown();
        }

        #endregion Override Implementation of PluginSkeleton
    }
}
