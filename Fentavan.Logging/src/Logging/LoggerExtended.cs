using System;
using log4net;
using IFormatProvider=System.IFormatProvider;
using Fentavan.LaR;
using log4net.Util;

namespace Fentavan.Logging
{

    /// <summary>
    /// An abstract base class that implements the logging interface defined by <see cref="ILogger"/>.
    /// </summary>
    public abstract class LoggerExtended : ILogger
    {
        #region Abstract methods

        /// <summary>
        /// Gets the name of the <see cref="ILogger">logger</see>.
        /// </summary>
        /// <returns>
        /// The name of the <see cref="ILogger">logger</see>.
        /// </returns>
        public abstract string GetName();

        public abstract void Debug(object message);
        
        public abstract void Debug(IContext context);

        /// <summary>
        /// Default body only writes a LogLog warning; the message is not logged. Subclasses must
        /// override this to get output.
        /// </summary>
        public virtual void Debug(IContext context, object message)
        {
            LogLog.Warn("Method not implemented in an overridden class");
        }

        public virtual void Debug(IContext context, object message, Exception exception)
        {
            LogLog.Warn("Method not implemented in an overridden class");
        }

        public abstract void Debug(object message, Exception exception);

        public abstract void DebugFormat(
          IFormatProvider provider,
          string format,
          params object[] args);

        public abstract void Error(object message);
        
        public abstract void Error(IContext context);

        public virtual void Error(IContext context, object message)
        {
            LogLog.Warn("Method not implemented in an overridden class");
        }

        public virtual void Error(IContext context, object message, Exception exception)
        {
            LogLog.Warn("Method not implemented in an overridden class");
        }

        public abstract void Error(object message, Exception exception);

        public abstract void ErrorFormat(
          IFormatProvider provider,
          string format,
          params object[] args);

        public abstract void Fatal(object message);
        
        public abstract void Fatal(IContext context);

        public virtual void Fatal(IContext context, object message)
        {
            LogLog.Warn("Method not implemented in an overridden class");
        }

        public virtual void Fatal(IContext context, object message, Exception exception)
        {
            LogLog.Warn("Method not implemented in an overridden class");
        }

        public abstract void Fatal(object message, Exception exception);

        public abstract void FatalFormat(
          IFormatProvider provider,
          string format,
          params object[] args);

        public abstract void Info(object message);
        
        public abstract void Info(IContext context);

        public virtual void Info(IContext context, object message)
        {
            LogLog.Warn("Method not implemented in an overridden class");
        }

        public virtual void Info(IContext context, object message, Exception exception)
        {
            LogLog.Warn("Method not implemented in an overridden class");
        }

        public abstract void Info(object message, Exception exception);

        public abstract void InfoFormat(
          IFormatProvider provider,
          string format,
          params object[] args);

        public abstract void Trace(object message);
        
        public abstract void Trace(IContext context);

        public virtual void Trace(IContext context, object message)
        {
            LogLog.Warn("Method not implemented in an overridden class");
        }

        public virtual void Trace(IContext context, object message, Exception exception)
        {
            LogLog.Warn("Method not implemented in an overridden class");
        }

        public abstract void Trace(object message, Exception exception);

        public abstract void TraceFormat(
          IFormatProvider provider,
          string format,
          params object[] args);

        public abstract void Warn(object message);
        
        public abstract void Warn(IContext context);

        public virtual void Warn(IContext context, object message)
        {
            LogLog.Warn("Method not implemented in an overridden class");
        }

        public virtual void Warn(IContext context, object message, Exception exception)
        {
            LogLog.Warn("Method not implemented in an overridden class");
        }

        public abstract void Warn(object message, Exception exception);

        public abstract void WarnFormat(
          IFormatProvider provider,
          string format,
          params object[] args);

        /// <summary>
        /// The level checks are methods rather than properties, unlike the log4net logger they
        /// wrap.
        /// </summary>
        public abstract bool IsDebugEnabled();

        public abstract bool IsErrorEnabled();

        /// <summary>
        /// Checks if this logger is enabled for the <see cref="ILogger.Fatal"/> 
        /// level.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if this logger is enabled for <see cref="ILogger.Fatal"/> 
        /// events, <see langword="false"/> otherwise.
        /// </returns>
        public abstract bool IsFatalEnabled();

        /// <summary>
        /// Checks if this logger is enabled for the <see cref="ILogger.Info"/> 
        /// level.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if this logger is enabled for <see cref="ILogger.Info"/> 
        /// events, <see langword="false"/> otherwise.
        /// </returns>
        public abstract bool IsInfoEnabled();

        /// <summary>
        /// Checks if this logger is enabled for the <see cref="ILogger.Trace"/> 
        /// level.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if this logger is enabled for <see cref="ILogger.Trace"/> 
        /// events, <see langword="false"/> otherwise.
        /// </returns>
        public abstract bool IsTraceEnabled();

        /// <summary>
        /// Checks if this logger is enabled for the <see cref="ILogger.Warn"/> 
        /// level.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if this logger is enabled for <see cref="ILogger.Warn"/> 
        /// events, <see langword="false"/> otherwise.
        /// </returns>
        public abstract bool IsWarnEnabled();

        #endregion
    }
}
