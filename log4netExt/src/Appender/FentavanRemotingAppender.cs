using System;
using System.Text.RegularExpressions;
using log4net.Core;
using log4net.Util;
using System.Threading;
using System.Runtime.Remoting;
using System.Net.Sockets;
using System.Collections;
using log4net.Layout;
using System.Collections.Generic;
using log4net.Config;
using System.Timers;

namespace log4net.Appender
{
    /// <summary>
    /// Sends buffered events to a remote logging sink on a background queue. Attached appenders act
    /// as the fallback while the sink is unreachable. Once the sink answers again, the events they
    /// stored are read back and resent.
    /// </summary>
    public class FentavanRemotingAppender : FilteredAppenderSkeleton,IAppenderAttachable
    {
        #region private Fields

        /// <summary>
        /// Starts signaled, so OnClose does not wait when nothing was ever sent.
        /// </summary>
        private readonly ManualResetEvent _WorkQueueEmptyEvent = new ManualResetEvent(true);
        /// <summary>
        /// Number of send callbacks that are counted but not yet finished. The empty event is set
        /// again only when this drops to zero or below.
        /// </summary>
        private int _QueuedCallbackCount;
        private string _SinkUrl;
        private RemotingAppender.IRemoteLoggingSink _SinkObj;
        private string _Server = string.Empty;
        /// <summary>
        /// Milliseconds between connection tests. It is read only in ActivateOptions, so setting it
        /// after activation does not change the timer.
        /// </summary>
        private int _PingIntervall = 5000;
        private readonly object _ConnectionStateSyncObj;
        /// <summary>
        /// Starts true, so the first send goes straight to the sink. The first socket or remoting
        /// failure sets it false, and only TestConnection sets it true again.
        /// </summary>
        private bool _Connected = true;
        private System.Timers.Timer _TimerConnectionTest;
        private readonly Queue<WorkItem> _WorkItems = new Queue<WorkItem>();
        private ReadableAppenderAttachedImpl _AppenderAttachedImpl = null;
        /// <summary>
        /// Guarded by the lock on _WorkItems. It is true while one ProcessQueuedItems drain is
        /// queued or running, so work items run one at a time in queue order.
        /// </summary>
        private bool _DelegateQueuedOrRunning = false;
        /// <summary>
        /// True while the attached appenders may hold events that have not been resent. ImportFile
        /// clears it and a failover write sets it again.
        /// </summary>
        private bool _ImportFile = true;
        #endregion

        #region Constructor

        public FentavanRemotingAppender() : base() 
        {
            _ConnectionStateSyncObj = new object();
        }

        #endregion 

        #region Properties

        public int PingIntervall
        {
            get { return _PingIntervall; }
            set { _PingIntervall = value; }
        }

        public string Sink
        {
            get { return _SinkUrl; }
            set { _SinkUrl = value; }
        }

        public string ServerName
        {
            get 
            {
                // Computed once and cached. If Sink does not match, _Server stays empty and the
                // regex runs again on every get.
                if (_Server == string.Empty)
                {
                    Regex reg = new Regex(@".*://(?<server>[^(:|/)]*):(?<port>d*).*");
                    if (reg.IsMatch(this.Sink))
                    {
                        _Server = reg.Match(this.Sink).Groups["server"].Value;
                    }
                }
                return _Server; 
            }
        }

        #endregion 

        #region Activation and Configuration-Checking

        [System.Security.SecuritySafeCritical] // we can't set the framework version properly. Therefore TypeFilterLevel becomes "Low" and remoting sink <= V1.2.0 does not work.
        public override void ActivateOptions()
        {
            base.ActivateOptions();
            // Activator.GetObject only builds a proxy and does not contact the server, so an
            // unreachable sink shows up on the first LogEvents call.
            IDictionary props = new Hashtable();
            props["typeFilterLevel"] = "Full";
            this._SinkObj = (RemotingAppender.IRemoteLoggingSink)Activator.GetObject(typeof(RemotingAppender.IRemoteLoggingSink), this._SinkUrl, props);

            //Create Timer
            this._TimerConnectionTest = new System.Timers.Timer(this.PingIntervall);
            this._TimerConnectionTest.AutoReset = false; // do not loop, but repeat after test has completed in TestConnection
            this._TimerConnectionTest.Elapsed += new System.Timers.ElapsedEventHandler(this.TimerConnectionTestElapsed);
        }

        /// <summary>
        /// Gets called every defined interval. By default every 5 seconds.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerConnectionTestElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.TestConnection();
        }

        #endregion 

        #region SecondParty Appender
        /// <summary>
        /// Sends the contents of the buffer.
        /// </summary>
        /// <param name="events">The buffer containing the events.</param>
        protected override void SendBuffer(LoggingEvent[] events)
        {
            // Counted before queuing, so OnClose cannot see an empty queue in the gap between
            // queuing and running.
            this.BeginAsyncSend();
            try
            {
                // EndAsyncSend runs in finally, so the count drops even when sending throws.
                WaitCallback callback = delegate(object eventsParam)
                {
                    try { this.SendBufferCallback(eventsParam); }
                    finally { this.EndAsyncSend(); }
                };
                this.QueueUserWorkItem(callback, events);
            }
            catch (Exception ex)
            {
                // The callback never runs on this path, so the count is released here instead.
                this.ErrorHandler.Error("FentavanRemotingAppender [" + this.Name + "] failed to queue LoggingEvent",ex);
                //the sendercallback is not queued!
                this.EndAsyncSend();
            }
        }

        /// <summary>
        /// Stops the connection test timer, releases the buffer, waits for the queued events
        /// to be sent and then releases the attached appenders.
        /// </summary>
        protected override void OnClose()
        {
            // This is the same lock the attach and remove methods take, so the appender list
            // cannot change while closing.
            lock (this)
            {
                if (_TimerConnectionTest != null)
                {
                    this._TimerConnectionTest.Stop();
                    this._TimerConnectionTest.Close();
                    this._TimerConnectionTest = null;
                }
                // Flushing the buffer may call SendBuffer again, which adds to the queued count
                // that is waited on below.
                base.OnClose(); // release the entire buffer
            }

            // Wait for the work queue to become empty.  This means all events in the buffer have been 
            // put into the work queue.  This does not neccessarily mean that the work queue has been
            // completed.
            if (!_WorkQueueEmptyEvent.WaitOne(30000, false))
            {
                this.ErrorHandler.Error("FentavanRemotingAppender [" + Name + "] failed to send all queued events before close, in OnClose.");
            }

            lock (this)
            {
                //close all appenders if present, also buffers
                if (_AppenderAttachedImpl != null)
                {
                    //Close attached appenders
                    _AppenderAttachedImpl.RemoveAllAppenders(); // release all appender in the list.
                }
            }

            //this fix is necessary because of some remote-problems
            Console.WriteLine("");
        }
        #endregion 

        #region Private Methods

        /// <summary>
        /// Signals the beginning of an async send operation.
        /// </summary>
        private void BeginAsyncSend()
        {
            // Reset happens before the increment, so a concurrent EndAsyncSend cannot leave the
            // event set while work is pending.
            _WorkQueueEmptyEvent.Reset();
            Interlocked.Increment(ref _QueuedCallbackCount);
        }

        /// <summary>
        /// Signals the ending of an async send operation.
        /// </summary>
        private void EndAsyncSend()
        {
            // Uses <= 0 so the event is still set if the count ever goes below zero.
            if (Interlocked.Decrement(ref _QueuedCallbackCount) <= 0) { _WorkQueueEmptyEvent.Set(); }
        }

        /// <summary>
        /// The actual async sending of the events.
        /// </summary>
        /// <param name="state">The events to log.</param>
        private void SendBufferCallback(object state)
        {
            LoggingEvent[] events = null;
            try
            {        
                // Clone the array of events which will be processed in the background, this ensures 
                // the collection is stable
                events = (LoggingEvent[])state;
                // Events stored by the fallback appenders are placed in front of the current ones,
                // so they are filtered like them.
                lock (this._ConnectionStateSyncObj) { if (this._Connected) this.ImportFile(ref events); }
                // Copies keep the same index as their originals because the loop writes
                // eventsOutbound[i].
                LoggingEvent[] eventsOutbound = new LoggingEvent[events.Length];

                lock (events.SyncRoot)
                {
                    for (int i = events.Length - 1; i >= 0; i--)
                    {
                        LoggingEvent currentEvent = events[i]; 
                        LoggingEvent copiedEvent = null;

                        //Wenn FilteredAppenderSkeleton verwendet wird, ist die Einstellung "CopyPropertiesToAgents"
                        //nicht möglich. FilteredAppenderSkeleton entfernt alle nicht geforderten Properties
                        //für Remoting, bzw. diejenigen, welche eine Remoting-Blockade erwirken. 
                        if ((base.m_propertyHeadFilter!=null) || (this.m_openSchemaBlacklist !=null))
                        {
                            copiedEvent = this.RemoveBlacklistedOrFilteredProperties(currentEvent);
                        }
                        else
                        {
                            copiedEvent = events[i].Clone(Fix);
                        }

                        if (copiedEvent != null)
                        {
                            string keyLoggingPath = ConstantDefinitions.loggingPathProperty;
                            // The host prefix is added once, e.g. "[web01]" followed by the
                            // existing path. An event that already starts with it is left alone,
                            // so resent events do not get the prefix twice.
                            if (copiedEvent.Properties[keyLoggingPath] == null || !copiedEvent.Properties[keyLoggingPath].ToString().StartsWith("[" + SystemInfo.HostName + "]"))
                            {
                                copiedEvent.Properties[keyLoggingPath] = "[" + SystemInfo.HostName + "]" + copiedEvent.Properties[keyLoggingPath];
                            }
                        }
                        eventsOutbound[i] = copiedEvent;
                    }
                }
                events = eventsOutbound;

                // Passing lockTaken by ref means the finally block exits only a lock that was
                // actually acquired.
                bool lockTaken = false;
                Monitor.Enter(this._ConnectionStateSyncObj, ref lockTaken);
                try
                {
                    //Keine Appenders
                    if ((this._AppenderAttachedImpl == null) || (this._AppenderAttachedImpl.Appenders.Count < 1))
                    {
                        //Anbindung vorhanden
                        if (this._Connected)
                        {
                            // Without fallback appenders there is nowhere to keep events, so they
                            // are dropped with an error while disconnected.
                            this._SinkObj.LogEvents(eventsOutbound);
                        }
                        else  //Anbindung nicht vorhanden
                        {
                            //keine Vorkehrung. Events gehen verloren. (SinkObj löst eine RemotingException aus.)
                            this.ErrorHandler.Error("FentavanRemotingAppender [" + this.Name + "] failed in SendBufferCallback. No connection established.");
                        }
                    }
                    else //Appenders Count > 0
                    {
                        //Anbindung vorhanden
                        if (this._Connected)
                        {
                            this._SinkObj.LogEvents(eventsOutbound);
                        }
                        else //Anbindung nicht vorhanden
                        {
                            //Write to failover
                            this._AppenderAttachedImpl.AppendLoopOnAppenders(events);
                            // Marks that the fallback now holds events which must be imported on
                            // the next connected send.
                            this._ImportFile = true;
                        }
                    }
                }
                finally
                {
                    if (lockTaken) Monitor.Exit(this._ConnectionStateSyncObj);
                }
            }
            //SocketException beim Remoting-Connect-Error
            catch (SocketException sockEx)
            {

                // A socket failure switches to the disconnected state and retries through the
                // fallback path.
                LogLog.Debug("FentavanRemotingAppender [" + this.Name + "] failed in SendBufferCallback, try write to failover.");
                WriteToFailoverOrDiscard(events, sockEx);
            }
            catch (RemotingException remotingEx)
            {
                LogLog.Debug("FentavanRemotingAppender [" + this.Name +
                                      "] failed in SendBufferCallback, try write to failover.");
                WriteToFailoverOrDiscard(events, remotingEx);
            }
            catch (Exception remEx)
            {
                this.ErrorHandler.Error("FentavanRemotingAppender [" + this.Name + "] failed in SendBufferCallback",remEx);
            }
        }

        /// <summary>
        /// Marks the connection as lost and starts the test timer, then sends the events again.
        /// Because _Connected is now false, the retry goes to the fallback appenders, or the events
        /// are discarded when none are attached.
        /// </summary>
        private void WriteToFailoverOrDiscard(LoggingEvent[] events, Exception ex)
        {
            //Connection-Parameter setzen
            bool lockTaken = false;
            try
            {
                // Checked again under the lock, so only the first failing thread flips the state
                // and starts the timer.
                if (this._Connected)
                {
                    Monitor.Enter(this._ConnectionStateSyncObj, ref lockTaken);
                    if (this._Connected) 
                    {
                        this._Connected = false;
                        if (this._TimerConnectionTest != null)
                        {
                            this._TimerConnectionTest.Start();
                        }
                    }
                }
            }
            catch (Exception inEx)
            {
                this.ErrorHandler.Error("FentavanRemotingAppender [" + this.Name + "] failed in Starting TimerTestConnection", inEx);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(this._ConnectionStateSyncObj);
            }

            //Failover-Behaviour

            //if no failover configured discard event.
            if ((this._AppenderAttachedImpl == null) || (this._AppenderAttachedImpl.Appenders.Count < 1))
            {
                this.ErrorHandler.Error("FentavanRemotingAppender [" + this.Name + "] failed in SendBufferCallback",ex);
            }
            else //write to failover
            {
                try
                {
                    if (events != null)
                    {
                        // On re-entry _Connected is false, so SendBufferCallback takes the
                        // failover branch instead of calling the sink.
                        this.SendBufferCallback(events);
                    }
                }
                catch (Exception e)
                {
                    this.ErrorHandler.Error("FentavanRemotingAppender [" + this.Name + "] failed to resend events., in Catch.",e);
                }
            }
        }

        /// <summary>
        /// Testet die Verbindung und importiert den buffer, wenn die Verbindung wieder hergestellt wurde.
        /// </summary>
        public void TestConnection()
        {
            bool lockTaken = false;
            try
            {
                //Serverstatus
                switch (this.ServerStatus)
                {
                    case ServerStatus.Available:
                        // The lock is held across the import and the send, so no other send can
                        // interleave with the resend of stored events.
                        Monitor.Enter(this._ConnectionStateSyncObj, ref lockTaken);
                        // abort TimerCallback
                        if (this._TimerConnectionTest != null)
                        {
                            this._TimerConnectionTest.Stop();
                        }
                        // set Appender-Data
                        this._Connected = true;
                        // set DummyEvent if Mem-Buffer is empty, so that ImportFile will start correctly
                        LoggingEvent[] events = new LoggingEvent[] { };
                        //Import Failover, if an Appender is attached
                        this.ImportFile(ref events);
                        // Begin and End bracket the resend so OnClose waits for it.
                        // SendBufferCallback calls ImportFile again, but _ImportFile is already
                        // false, so the stored events are not added twice.
                        this.BeginAsyncSend();
                        this.SendBufferCallback(events);
                        this.EndAsyncSend();
                        break;
                    default:
                        //Run Again, when Interval has elapsed
                        if (this._TimerConnectionTest != null)
                        {
                            // AutoReset is false, so the timer must be restarted by hand after
                            // each failed test.
                            this._TimerConnectionTest.Start();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.Error("FentavanRemotingAppender [" + Name + "] failed in TestConnection", ex);
            }
            finally 
            {
                if (lockTaken) Monitor.Exit(this._ConnectionStateSyncObj);
            }
        }

        private void ImportFile(ref LoggingEvent[] events)
        {
            //Import buffer only, if buffer has content.
            if (_ImportFile)
            {
                // Inject Failover-Buffer into mem-buffer
                List<LoggingEvent> lst = new List<LoggingEvent>();
                // Pulls the events stored by the fallback appenders. It yields nothing when no
                // appender list exists.
                LoggingEvent[] bufEvents = _AppenderAttachedImpl != null ? _AppenderAttachedImpl.ReadEvents() : null;

                if (bufEvents != null)
                {
                    lst.AddRange(bufEvents);
                }

                // block reimport
                this._ImportFile = false;

                if (events != null)
                {
                    lst.AddRange(events);
                }
                // Stored events come first, then current ones: 3 stored plus 2 new gives 5, with
                // the stored 3 in front.
                events = lst.ToArray();
            }
        }

        /// <summary>
        /// Testet die Verbindung zum Logger-Server.
        /// </summary>
        private ServerStatus ServerStatus
        {
            get
            {
                try
                {
                    //Send empty message to test connection to server.
                    if (this._SinkObj != null)
                    {
                        // A null batch serves as the probe. Any exception from the call counts as
                        // NotAvailable.
                        this._SinkObj.LogEvents(null);
                        return ServerStatus.Available;
                    }
                }
                catch (Exception ex) // We have no connection
                {
                    ErrorHandler.Error("FentavanRemotingAppender [" + Name + "] failed in TestConnection", ex);
                }
                return ServerStatus.NotAvailable;
            }
        }

        #endregion 

        #region IAppenderAttachable

        #region Writeable Aproach
        /// <summary>
        /// Adds an <see cref="IAppender"/> to the list of appenders of this
        /// instance.
        /// </summary>
        /// <param name="newAppender">The <see cref="IAppender"/> to add to this appender.</param>
        /// <remarks>
        /// <para>
        /// If the specified <see cref="IAppender"/> is already in the list of
        /// appenders, then it won't be added again.
        /// </para>
        /// </remarks>
        virtual public void AddAppender(IAppender newAppender)
        {
            if (newAppender == null) throw new ArgumentNullException("newAppender");
            lock (this)
            {
                if (_AppenderAttachedImpl == null)
                {
                    // Created lazily on first attach. It stays null until then, and the send path
                    // treats null as having no fallback.
                    _AppenderAttachedImpl = new ReadableAppenderAttachedImpl();
                }
                _AppenderAttachedImpl.AddAppender(newAppender);
            }
        }

        /// <summary>
        /// Gets the appenders contained in this appender as an 
        /// <see cref="AppenderCollection"/>.
        /// </summary>
        /// <remarks>
        /// If no appenders can be found, then an <see cref="AppenderCollection.EmptyCollection"/>
        /// is returned.
        /// </remarks>
        virtual public AppenderCollection Appenders
        {
            get
            {
                lock(this)
                {
                    if (_AppenderAttachedImpl == null)
                        return AppenderCollection.EmptyCollection;
                    else
                        return _AppenderAttachedImpl.Appenders;
                }
            }
        }

        /// <summary>
        /// Looks for the appender with the specified name.
        /// </summary>
        /// <param name="name">The name of the appender to lookup.</param>
        /// <returns>The appender with the specified name, or <c>null</c>.</returns>
        /// <remarks>
        /// <para>
        /// Get the named appender attached to this appender. If the appender is not
        /// found <c>null</c> is returned.
        /// </para>
        /// </remarks>
        virtual public IAppender GetAppender(string name)
        {
            lock(this)
            {
                if (_AppenderAttachedImpl == null || name == null)
                    return null;
                    
                return _AppenderAttachedImpl.GetAppender(name);
            }
        }

        /// <summary>
        /// Removes all previously added appenders from this appender.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This is useful when re-reading configuration information.
        /// </para>
        /// </remarks>
        virtual public void RemoveAllAppenders()
        {
            lock(this)
            {
                if (_AppenderAttachedImpl != null)
                {
                    _AppenderAttachedImpl.RemoveAllAppenders();
                    // Set to null so the send and import paths see no fallback afterwards.
                    _AppenderAttachedImpl = null;
                }
            }
        }

        /// <summary>
        /// Removes the specified appender from the list of appenders.
        /// </summary>
        /// <param name="appender">The appender to remove.</param>
        /// <returns>The appender removed from the list</returns>
        /// <remarks>
        /// The appender removed is not closed.
        /// If you are discarding the appender you must call
        /// <see cref="IAppender.Close"/> on the appender removed.
        /// </remarks>
        virtual public IAppender RemoveAppender(IAppender appender)
        {
            lock(this)
            {
                if (appender != null && _AppenderAttachedImpl != null)
                    return _AppenderAttachedImpl.RemoveAppender(appender);
            }
            return null;
        }

        /// <summary>
        /// Removes the appender with the specified name from the list of appenders.
        /// </summary>
        /// <param name="name">The name of the appender to remove.</param>
        /// <returns>The appender removed from the list</returns>
        /// <remarks>
        /// <para>
        /// The appender removed is not closed.
        /// If you are discarding the appender you must call
        /// <see cref="IAppender.Close"/> on the appender removed.
        /// </para>
        /// </remarks>
        virtual public IAppender RemoveAppender(string name)
        {
            lock(this)
            {
                if (name != null && _AppenderAttachedImpl != null)
                    return _AppenderAttachedImpl.RemoveAppender(name);
            }
            return null;
        }
        #endregion
        #endregion 

        #region Thread Queue
        /// <summary>
        /// The caller's ExecutionContext is captured, so the callback still runs in that context
        /// even though the pool call is the unsafe variant.
        /// </summary>
        private void QueueUserWorkItem(WaitCallback callback, object state)
        {
            WorkItem item = new WorkItem()
            {
                Callback = callback,
                State = state,
                Context = ExecutionContext.Capture()
            };
            lock (this._WorkItems)
            {
                this._WorkItems.Enqueue(item);
                if (!this._DelegateQueuedOrRunning)
                {
                    this._DelegateQueuedOrRunning = true;
                    // Only one drain is queued at a time, which keeps sends ordered.
                    ThreadPool.UnsafeQueueUserWorkItem(
                        ProcessQueuedItems, null);
                }
            }
        }
        private void ProcessQueuedItems(object ignored)
        {
            // Process all available items in the queue.
            while (true)
            {
                WorkItem item;
                lock (this._WorkItems)
                {
                    // The flag is cleared under the same lock as Enqueue. An item added after this
                    // check therefore starts a new drain.
                    if (this._WorkItems.Count == 0)
                    {
                        // No more work items!
                        this._DelegateQueuedOrRunning = false;
                        break;
                    }

                    item = this._WorkItems.Dequeue();
                }

                // Execute the work item.
                try
                {
                    item.Execute();
                }
                catch
                {
                    this.ErrorHandler.Error("FentavanRemotingAppender [" + Name + "] failed during ProcessQueuedItems.");
                    // Queue processing continues with the next work item.
                    ThreadPool.UnsafeQueueUserWorkItem(ProcessQueuedItems, null);
                    throw;
                }
            }
        }
        #endregion

    }

}

#region WorkItem Class
class WorkItem
{
    public WaitCallback Callback;
    public Object State;
    public ExecutionContext Context;

    /// <summary>
    /// Static, so one delegate is shared by every work item.
    /// </summary>
    static private ContextCallback _contextCallback = (s) =>
    {
        var item = (WorkItem)s;
        item.Callback(item.State);
    };

    public void Execute()
    {
        if (this.Context != null)
        {
            // Run the work item in the context in 
            // which it was queued.
            ExecutionContext.Run(this.Context,
                _contextCallback, this);
        }
        else
        {
            // Run the work item without a context.
            this.Callback(this.State);
        }
    }
}

#endregion
