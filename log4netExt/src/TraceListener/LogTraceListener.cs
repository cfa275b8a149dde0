/*
 * Forwards System.Diagnostics trace output to a log4net logger off the tracing thread. Each
 * TraceEvent, Write or WriteLine call becomes a LoggingEvent placed on a locked queue. A
 * thread-pool callback then drains that queue into the logger while it holds a write lock. With
 * recursion checking on, any trace raised on the thread that holds that lock is dropped, so the
 * logger's own tracing cannot feed back into the listener.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Globalization;

using log4net.Core;

namespace log4net.TraceListener
{
    internal class LogTraceListener : System.Diagnostics.TraceListener
    {
        /// <summary>
        /// Destination logger; its Repository and Name are stamped on every queued event.
        /// </summary>
        private readonly ILogger _Log;
        /// <summary>
        /// Pending events, shared by tracing threads and the drain callback and guarded by locking
        /// on the queue object itself.
        /// </summary>
        private readonly Queue<LoggingEvent> _LogEventsToSend;
        // for why, see http://stackoverflow.com/questions/5080138/is-monitor-synchronization-reentrant
        private readonly bool _CheckRecursive;
        /// <summary>
        /// Held in write mode by the pool thread that is draining. TryEnterWriteLock(0) makes a
        /// second drainer give up at once, and IsWriteLockHeld is true only on the owning thread.
        /// </summary>
        private ReaderWriterLockSlim _SendLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Messages that contain this text are discarded in TraceEvent.
        /// </summary>
        private const string _ItemsSourceTimingIssueTrace = "ContentAlignment; DataItem=null;";

        /// <summary>
        /// A null logger throws ArgumentNullException; checkRecursive defaults to true.
        /// </summary>
        internal LogTraceListener(ILogger logger, bool checkRecursive = true)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _Log = logger;
            _CheckRecursive = checkRecursive;

            _LogEventsToSend = new Queue<LoggingEvent>();
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            if (_CheckRecursive && IsRecursiveCallInSameThread()) { return; }
            // Formats with the current culture only when args is non-null, then hands off to the
            // string overload, which applies the filters.
            TraceEvent(eventCache, source, eventType, id, args == null ? format : String.Format(CultureInfo.CurrentCulture, format, args));
        }



        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // Null or empty messages and those containing the marker text are dropped before
            // anything is queued.
            if (string.IsNullOrEmpty(message)) { return; }
            if (message.Contains(_ItemsSourceTimingIssueTrace)) { return; }

            if (_CheckRecursive && IsRecursiveCallInSameThread()) { return; }

            // Critical maps to Fatal, and Error, Warning and Information map to the levels of the
            // same name. Every other type, e.g. Verbose, Start or Stop, becomes Debug.
            switch (eventType)
            {
                case TraceEventType.Critical:
                    lock (_LogEventsToSend) { _LogEventsToSend.Enqueue(new LoggingEvent(typeof(LogTraceListener), _Log.Repository, _Log.Name, Level.Fatal, message, null)); };
                    break;
                case TraceEventType.Error:
                    lock (_LogEventsToSend) { _LogEventsToSend.Enqueue(new LoggingEvent(typeof(LogTraceListener), _Log.Repository, _Log.Name, Level.Error, message, null)); };
                    break;
                case TraceEventType.Warning:
                    lock (_LogEventsToSend) { _LogEventsToSend.Enqueue(new LoggingEvent(typeof(LogTraceListener), _Log.Repository, _Log.Name, Level.Warn, message, null)); };
                    break;
                case TraceEventType.Information:
                    lock (_LogEventsToSend) { _LogEventsToSend.Enqueue(new LoggingEvent(typeof(LogTraceListener), _Log.Repository, _Log.Name, Level.Info, message, null)); };
                    break;
                default:
                    lock (_LogEventsToSend) { _LogEventsToSend.Enqueue(new LoggingEvent(typeof(LogTraceListener), _Log.Repository, _Log.Name, Level.Debug, message, null)); };
                    break;
            }

            EnureWorkItemQueued();
        }

        public override void Write(string message)
        {
            if (_CheckRecursive && IsRecursiveCallInSameThread()) { return; }
            // Each Write fragment becomes its own Debug event through WriteLine; no partial-line
            // buffering is done.
            WriteLine(message);
        }

        public override void WriteLine(string message)
        {
            if (_CheckRecursive && IsRecursiveCallInSameThread()) { return; }
            lock (_LogEventsToSend)
            {
                _LogEventsToSend.Enqueue(new LoggingEvent(typeof(LogTraceListener), _Log.Repository, _Log.Name, Level.Debug, message, null));
            }
            EnureWorkItemQueued();
        }



        /// <summary>
        /// Schedules a drain only when the queue holds fewer than two items after enqueueing, i.e.
        /// the new item is alone and no drain is assumed pending. For example, a count of 1 queues
        /// a callback and a count of 3 does not.
        /// </summary>
        private void EnureWorkItemQueued()
        {
            int queueSize;
            lock (_LogEventsToSend)
            {
                queueSize = _LogEventsToSend.Count;
            }
            if (queueSize < 2)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(SendLogEventsCallback));
            }
        }

        /// <summary>
        /// Dequeues one event per write-lock acquisition, so tracing threads can keep enqueueing in
        /// between. If another thread holds the lock, the loop breaks and leaves the remaining
        /// items to that drainer.
        /// </summary>
        private void SendLogEventsCallback(Object state)
        {
            while (_LogEventsToSend.Count > 0)
            {
                if (_SendLock.TryEnterWriteLock(0))
                {
                    try
                    {
                        LoggingEvent itemToSend = null;
                        lock (_LogEventsToSend)
                        {
                            //http://msdn.microsoft.com/de-de/library/s8a4c94f.aspx
                            //If you attempt to dequeue an element when the queue is empty, an InvalidOperationException exception is thrown.
                            if (_LogEventsToSend.Count > 0)
                            {
                                try
                                {
                                    itemToSend = _LogEventsToSend.Dequeue();
                                }
                                catch (InvalidOperationException invalidOperation)
                                {
                                    Util.LogLog.Warn("Could not dequeue LoggingEvent from Queue", invalidOperation);
                                }
                            }
                        }

                        // The logger runs while the write lock is held, so any trace it emits on
                        // this thread is seen as recursive and dropped.
                        if (itemToSend != null) { _Log?.Log(itemToSend); }
                    }
                    finally
                    {
                        // Released in finally, so a throwing logger cannot leave the lock held and
                        // block every later drain.
                        _SendLock.ExitWriteLock();
                    }
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// True only on a thread inside the locked section of SendLogEventsCallback.
        /// </summary>
        bool IsRecursiveCallInSameThread()
        {
            return _SendLock.IsWriteLockHeld;
        }


    }
}
