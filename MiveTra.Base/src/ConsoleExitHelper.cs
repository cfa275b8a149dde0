using System;
using System.Collections.Generic;
using System.Threading;
using MiveTra.Base.Logging;

namespace MiveTra.Base
{
    /// <summary>
    /// Provides a mechanism to catch/consume aplication termination.
    /// </summary>
    /// <remarks>
    /// Serevals actions are required for successfull handling of console exit:
    /// - 1. Handle console exit via native interop (http://stackoverflow.com/questions/13919800/find-out-when-a-console-window-is-closed)
    /// - 2. Stop Service and do dispose of those via this instance.
    /// </remarks>
    public sealed class ConsoleExitHelper: IDisposable
    {
        //// Note: Do *NOT* use LazyLogger as we need to log event
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ConsoleExitHelper));
        private static readonly List<ConsoleExitHelper> _Instances = new List<ConsoleExitHelper>();
        /// <summary>
        /// Held in a static field so the delegate passed to native code stays reachable; a
        /// collected delegate would crash when Windows invokes the handler.
        /// </summary>
        private static readonly NativeMethods.ConsoleCtrlDelegate _Handler = ConsoleOnExitStatic;

        private ManualResetEvent _EndEvent;
        private bool _WaitForExit;
        private bool _Disposed;
        private object _SelfDisposed = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="waitForExit">Block/wait for asynchrone operation</param>
        public ConsoleExitHelper(bool waitForExit = true)
        {
            this._EndEvent = new ManualResetEvent(false);
            this._WaitForExit = waitForExit;
            NativeMethods.SetConsoleCtrlHandler(_Handler, true);
            Microsoft.Win32.SystemEvents.SessionEnded += SystemEventsSessionEnded;
            lock (_Instances)
            {
                _Instances.Add(this);
            }
        }

        // Dient zum Beenden wenn die Taste X oder "CTRL + C" gedrückt wird
        private static bool ConsoleOnExitStatic(uint ctrlType)
        {
            _Logger.WarnFormat("Console exit with type {0}", ctrlType);

            ConsoleExitHelper[] instances;
            lock (_Instances)
            {
                instances = _Instances.ToArray();
            }
            foreach (var instance in instances)
            {
                DoTerminate(instance);
            }
            // Returning true reports the signal as handled, so later handlers are not called.
            return true;
        }

        /// <summary>
        /// End event that can be used for waiting on a pending operatoin
        /// </summary>
        public EventWaitHandle EndEvent
        {
            get { return this._EndEvent; }
        }

        private void SystemEventsSessionEnded(object sender, Microsoft.Win32.SessionEndedEventArgs e)
        {
            _Logger.WarnFormat("SessionEnded with reason {0}", e.Reason);
            DoTerminate(this);
        }

        /// <summary>
        /// Signalizes Termination and waits / blocks for response
        /// </summary>
        /// <remarks>
        /// If this call is placed in concunction with synchronous processing, we will get a deadlock
        /// as we do not response to console exit.
        /// </remarks>
        internal static void DoTerminate(ConsoleExitHelper instance)
        {
            // Read once into a local so the null check and Set use the same reference even if
            // Dispose clears the field meanwhile.
            var event_ = instance._EndEvent;
            if(event_ != null)
            {
                event_.Set();
            }

            // Without waitForExit the helper only signals and lets shutdown continue.
            if(instance._WaitForExit)
            {
                lock(instance._SelfDisposed)
                {
                    if(!instance._Disposed)
                    {
                        // Wait releases the lock and blocks until Dispose pulses; checking
                        // _Disposed under the same lock avoids waiting forever when Dispose
                        // already ran.
                        Monitor.Wait(instance._SelfDisposed);
                    }
                }
            }
        }

        #region IDisposable implementation
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if(disposing)
            {
                // Pulse before taking the _Instances lock below so a waiting console handler
                // is released first.
                if(this._WaitForExit)
                {
                    lock(this._SelfDisposed)
                    {
                        this._Disposed = true;
                        Monitor.PulseAll(_SelfDisposed);
                    }
                }

                var event_ = this._EndEvent;
                this._EndEvent = null;
                if(event_ != null)
                {
                    event_.Close();
                }

                lock(_Instances)
                {
                    _Instances.Remove(this);
                }
            }
        }
        #endregion
    }
}
