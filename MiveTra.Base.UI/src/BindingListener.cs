/*
 * Sends WPF data-binding trace output into the log as warnings while the instance lives. The
 * constructor hooks it onto the binding trace source and sets that source's level to Error.
 * Disposing unhooks it, so an instance keeps logging until it is disposed.
 */
using System;
using System.Diagnostics;

using MiveTra.Base.Logging;

namespace MiveTra.Base.UI
{
    /// <summary>
    /// Writes WPF binding errors to the log while it lives.
    /// </summary>
    public class BindingListener : TraceListener
    {
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(BindingListener));

        public BindingListener()
        {
            PresentationTraceSources.Refresh();
            PresentationTraceSources.DataBindingSource.Listeners.Add(this);
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Error;
        }

        /// <summary>
        /// Ignored, so only text passed to WriteLine reaches the log.
        /// </summary>
        public override void Write(string message)
        {
        }

        public override void WriteLine(string message)
        {
            _Logger.Warn(message);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PresentationTraceSources.DataBindingSource.Listeners.Remove(this);
            }
            base.Dispose(disposing);
        }
    }
}
