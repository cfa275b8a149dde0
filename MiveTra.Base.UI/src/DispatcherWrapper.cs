/*
 * Lets code written for ISynchronizeInvoke marshal delegates onto the WPF Dispatcher captured at
 * construction, so the wrapper must be created on the thread that should run the calls.
 * BeginInvoke queues the delegate and wraps the DispatcherOperation in a private IAsyncResult.
 * EndInvoke unwraps it and blocks, and Invoke calls directly when already on that thread.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace MiveTra.Base.UI
{
    /// <summary>
    /// ISynchronizeInvoke over the Dispatcher of the thread that creates the wrapper.
    /// </summary>
    public class DispatcherWrapper : ISynchronizeInvoke
    {
        private readonly Dispatcher _Dispatcher;

        public DispatcherWrapper()
        {
            // CurrentDispatcher creates a dispatcher for a thread that has none, so a wrapper
            // built on a worker thread binds to that thread.
            _Dispatcher = Dispatcher.CurrentDispatcher;
        }

        public bool InvokeRequired
        {
            get { return !_Dispatcher.CheckAccess(); }
        }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            return new DispatcherAsyncResult(_Dispatcher.BeginInvoke(method, args));
        }

        public object EndInvoke(IAsyncResult result)
        {
            var asyncResult = (DispatcherAsyncResult)result;
            // Blocks until the operation ends; the cast throws for an IAsyncResult that
            // BeginInvoke did not return.
            asyncResult.Operation.Wait();
            return asyncResult.Operation.Result;
        }

        /// <summary>
        /// Runs the delegate on the dispatcher thread (directly when called from it).
        /// </summary>
        public object Invoke(Delegate method, object[] args)
        {
            if (!InvokeRequired)
            {
                return method.DynamicInvoke(args);
            }
            return _Dispatcher.Invoke(method, args);
        }

        private sealed class DispatcherAsyncResult : IAsyncResult
        {
            internal DispatcherAsyncResult(DispatcherOperation operation)
            {
                Operation = operation;
            }

            internal DispatcherOperation Operation { get; private set; }

            public bool IsCompleted
            {
                // Aborted counts as completed, so callers do not wait on an operation that will
                // never run.
                get { return Operation.Status == DispatcherOperationStatus.Completed || Operation.Status == DispatcherOperationStatus.Aborted; }
            }

            public System.Threading.WaitHandle AsyncWaitHandle
            {
                get
                {
                    // Each access makes and subscribes a new event. The second check covers an
                    // operation that ends between the first status read and subscribing.
                    var handle = new System.Threading.ManualResetEvent(IsCompleted);
                    Operation.Completed += (s, e) => handle.Set();
                    Operation.Aborted += (s, e) => handle.Set();
                    if (IsCompleted)
                    {
                        handle.Set();
                    }
                    return handle;
                }
            }

            public object AsyncState
            {
                get { return null; }
            }

            public bool CompletedSynchronously
            {
                get { return false; }
            }
        }
    }
}
