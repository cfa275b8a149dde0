namespace MiveTra.Base
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using MiveTra.Base.Logging;

    /// <summary>
    /// The call context to synchronous invocation based on <see cref="Task"/>.
    /// </summary>
    public class CallOrderedContext : IDisposable
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(CallOrderedContext));

        /// <summary>
        /// The sync.
        /// </summary>
        private readonly object _Sync = new object();

        /// <summary>
        /// The maximal number of queued elements.
        /// </summary>
        private readonly int _MaxElements = int.MaxValue;

        /// <summary>
        /// The break all.
        /// </summary>
        private bool _BreakAll;

        /// <summary>
        /// The current task.
        /// </summary>
        private Task _CurrentTask;

        /// <summary>
        /// Initializes a new instance of the <see cref="CallOrderedContext"/> class.
        /// </summary>
        public CallOrderedContext()
        {
            // A completed seed task, so the first AddTask always has a task to chain onto.
            _CurrentTask = Task.Factory.StartNew(() => { });
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CallOrderedContext"/> class.
        /// </summary>
        /// <param name="maxElements">
        /// Maximal length of the queue.
        /// </param>
        public CallOrderedContext(int maxElements)
            : this()
        {
            _MaxElements = maxElements;
        }

        /// <summary>
        /// Schedules the <paramref name="action"/> as chained task.
        /// </summary>
        /// <param name="action">
        /// The action.
        /// </param>
        public void AddTask(Action action)
        {
            int localCount;
            lock (_Sync)
            {
                if (_CurrentTask == null)
                {
                    return;
                }

                // Each action is a continuation of the previous one, so actions run strictly in
                // the order added. A faulted link does not stop the next one from running.
                _CurrentTask = _CurrentTask.ContinueWith((t) =>
                {
                    t.Dispose();
                    t = null;

                    try
                    {
                        if (!_BreakAll)
                        {
                            action.Invoke();
                        }
                    }
                    catch (Exception exc)
                    {
                        _Logger.Error("Unhandled exception in CallOrderedContext", exc);
                        throw;
                    }
                    finally
                    {
                        Interlocked.Decrement(ref _Count);
                    }
                });

                // localCount is the value before the increment. With _MaxElements 5, the event
                // first fires on the call that finds 6 already counted.
                localCount = Interlocked.Increment(ref _Count) - 1;
            }

            // Raised after the lock is released, so handlers run without holding _Sync.
            if (localCount > _MaxElements)
            {
                OnQueueOverflowed();
            }
        }

        /// <summary>
        /// Gets or sets the length of queue.
        /// </summary>
        public int Count { get { return _Count; } set { _Count = value; } }

        /// <summary>
        /// The length of queue.
        /// </summary>
        private int _Count;

        /// <summary>
        /// Cancels all pending tasks.
        /// </summary>
        public void Clear()
        {
            lock (_Sync)
            {
                try
                {
                    // While set, pending links still run but skip their actions. Holding the lock
                    // keeps new actions from being added until the chain drains.
                    _BreakAll = true;
                    _CurrentTask.Wait();
                }
                finally
                {
                    // Reset in finally, so later actions still run if Wait throws because the last
                    // link faulted.
                    _BreakAll = false;
                }
            }
        }

        /// <summary>
        /// Occurs when queue overflowed.
        /// </summary>
        public event EventHandler QueueOverflowed;

        /// <summary>
        /// Raises the <see cref="QueueOverflowed"/> event.
        /// </summary>
        private void OnQueueOverflowed()
        {
            if (QueueOverflowed != null)
            {
                QueueOverflowed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting resources.
        /// </summary>
        /// <param name="disposing">
        /// True to release managed resources.
        /// </param>
        private void Dispose(bool disposing)
        {
            Task task;
            if (disposing)
            {
                lock (_Sync)
                {
                    task = _CurrentTask;
                    // Null marks the context as disposed, and AddTask then drops new actions.
                    _CurrentTask = null;
                }

                if (task != null)
                {
                    // Blocks until every queued action has run.
                    task.Wait();
                    task.Dispose();
                    task = null;
                }
            }
        }
    }
}
