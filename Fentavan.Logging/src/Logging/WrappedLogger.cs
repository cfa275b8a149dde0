/*
 * Forwards each logging call for one named logger to the real logger held by the Logging
 * implementation, and drops the call while no real logger exists yet. Each public method reads the
 * private Log property once. That property asks the implementation for a logger under the stored
 * name and yields null when the implementation is absent or returns another wrapper. Every level
 * (Debug, Error, Fatal, Info, Trace, Warn) has the same six overloads with the same read, check
 * and forward shape, and the single-context overloads also require a ReadOnlyPropertiesDictionary.
 * The lookup is repeated on every call, so the same wrapper starts delivering messages once
 * configuration makes the lookup return a real logger.
 */
using System;
using log4net;
using log4net.Util;
using Fentavan.LaR;
using IFormatProvider = System.IFormatProvider;

namespace Fentavan.Logging
{
    /// <summary>
    /// A logger wrapper when Logging has not been configured
    /// </summary>
    /// <remarks>
    /// each call asks the Logging instance for the real logger. Until Logging
    /// has been configured the calls are dropped.
    /// </remarks>
    internal class WrappedLogger : LoggerExtended
    {
        /// <summary>
        /// Fixed at construction; used as the key for every lookup and returned by GetName until a
        /// real logger is found.
        /// </summary>
        private readonly string _LoggerName;
        /// <summary>
        /// May be null; since the field is readonly, a wrapper built with null never forwards
        /// anything and every call is dropped.
        /// </summary>
        private readonly Fentavan.LoggingImpl.Logging _LoggingImpl;

        /// <summary>
        /// Only stores its arguments and performs no lookup, so a wrapper can be created before
        /// configuration; neither argument is validated.
        /// </summary>
        internal WrappedLogger(Fentavan.LoggingImpl.Logging logging,
                               string loggerName)
        {
            this._LoggingImpl = logging;
            _LoggerName = loggerName;
        }

        #region Properties

        /// <summary>
        /// Returns null while Logging is unconfigured, because the lookup would just return another
        /// WrappedLogger. Every method below treats null as "drop the call". Each access repeats
        /// the lookup and creates a new Logger object.
        /// </summary>
        private LoggerExtended Log
        {
            get
            {
                // With no implementation there is nothing to ask, so null is returned without a
                // lookup or a diagnostic message.
                if (_LoggingImpl == null)
                {
                    return null;
                }
                // The name is looked up again on each access rather than cached, which lets the
                // result change once configuration happens.
                LoggerExtended logger = _LoggingImpl.GetLoggerExtended(_LoggerName);
                // Forwarding to a returned wrapper would make that wrapper repeat the same lookup,
                // and it would get yet another wrapper for as long as configuration is absent;
                // treating it as null ends the chain here.
                if (logger is WrappedLogger)
                {
                    // Written for each dropped call and shown only through log4net's internal
                    // diagnostics, not through any configured appender.
                    LogLog.Debug("Logging is not yet configured");
                    return null;
                }
                return logger;
            }
        }

        #endregion Properties

        #region Operator Implementations

        /// <summary>
        /// Before configuration this falls back to the name the wrapper was created with.
        /// </summary>
        public override string GetName()
        {
            ILogger logger = Log;
            // Example: a wrapper created with "App.Db" returns "App.Db" before configuration and
            // afterwards whatever name the real logger reports.
            return logger != null ? logger.GetName() : _LoggerName;
        }
        #endregion Operator Implementations

        #region Debug

        public override void Debug(object message)
        {
            // Log is read into a local so the lookup runs once per call and the instance that
            // passed the null check is the one used.
            ILogger logger = Log;
            if (logger != null)
            {
                logger.Debug(message);
            }
        }
        
        /// <summary>
        /// Unlike Logger, this overload does not check the context for null, so a null context
        /// throws once logging is configured. A dictionary of the wrong type is reported through
        /// LogLog instead of being logged.
        /// </summary>
        public override void Debug(Fentavan.LaR.IContext context)
        {
            // The dictionary check runs only after a logger is found, so before configuration a
            // context of any kind is dropped without a LogLog message.
            ILogger logger = Log;
            if (logger != null)
            {
                // The is test is false for a null dictionary and true for
                // ReadOnlyPropertiesDictionary or any subclass of it, so a null dictionary takes
                // the error branch.
                if (context.GetDictionary() is ReadOnlyPropertiesDictionary)
                {
                    logger.Debug(context);
                }
                else
                {
                    // The context is not forwarded in this branch, so nothing reaches the real
                    // logger at this level.
                    LogLog.Error("could not report context");
                }
            }
        }

        /// <summary>
        /// Passes the context through unchanged, so the real Logger applies its own dictionary
        /// check and fallback.
        /// </summary>
        public override void Debug(IContext context, object message)
        {
            // Overloads that take a context with a message keep the local typed as LoggerExtended
            // and call through that reference. The (object) overloads use ILogger instead.
            LoggerExtended logger = Log;
            if (logger != null)
            {
                logger.Debug(context, message);
            }
        }

        public override void Debug(IContext context, object message, Exception ex)
        {
            LoggerExtended logger = Log;
            if (logger != null)
            {
                logger.Debug(context, message, ex);
            }
        }

        /// <summary>
        /// Message and exception are passed on unchanged; a null exception is simply forwarded.
        /// </summary>
        public override void Debug(object message, Exception exception)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.Debug(message, exception);
            }
        }

        /// <summary>
        /// The args array is handed over as is, so formatting happens only inside the real logger.
        /// Before configuration the format string is never parsed.
        /// </summary>
        public override void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.DebugFormat(provider, format, args);
            }
        }
        #endregion

        #region Error

        /// <summary>
        /// Mirrors the Debug overloads at Error level, with the same single lookup and null guard.
        /// </summary>
        public override void Error(object message)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.Error(message);
            }
        }
        
        /// <summary>
        /// Same dictionary check as the single-context Debug overload, with the same silent drop
        /// before configuration.
        /// </summary>
        public override void Error(Fentavan.LaR.IContext context)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                if (context.GetDictionary() is ReadOnlyPropertiesDictionary)
                {
                    logger.Error(context);
                }
                else
                {
                    LogLog.Error("could not report context");
                }
            }
        }
        
        /// <summary>
        /// Forwards context and message together, leaving any check of the context to the real
        /// logger.
        /// </summary>
        public override void Error(IContext context, object message)
        {
            LoggerExtended logger = Log;
            if (logger != null)
            {
                logger.Error(context, message);
            }
        }

        public override void Error(IContext context, object message, Exception exception)
        {
            LoggerExtended logger = Log;
            if (logger != null)
            {
                logger.Error(context, message, exception);
            }
        }

        public override void Error(object message, Exception exception)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.Error(message, exception);
            }
        }

        public override void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.ErrorFormat(provider, format, args);
            }
        }
        #endregion

        #region Fatal

        /// <summary>
        /// Mirrors the Debug overloads at Fatal level; before configuration even fatal messages are
        /// dropped.
        /// </summary>
        public override void Fatal(object message)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.Fatal(message);
            }
        }
        
        /// <summary>
        /// Same dictionary check and error branch as the other single-context overloads.
        /// </summary>
        public override void Fatal(Fentavan.LaR.IContext context)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                if (context.GetDictionary() is ReadOnlyPropertiesDictionary)
                {
                    logger.Fatal(context);
                }
                else
                {
                    LogLog.Error("could not report context");
                }
            }
        }

        public override void Fatal(IContext context, object message)
        {
            LoggerExtended logger = Log;
            if (logger != null)
            {
                logger.Fatal(context, message);
            }
        }

        public override void Fatal(IContext context, object message, Exception exception)
        {
            LoggerExtended logger = Log;
            if (logger != null)
            {
                logger.Fatal(context, message, exception);
            }
        }

        public override void Fatal(object message, Exception exception)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.Fatal(message, exception);
            }
        }

        public override void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.FatalFormat(provider, format, args);
            }
        }
        #endregion

        #region Info

        /// <summary>
        /// Mirrors the Debug overloads at Info level.
        /// </summary>
        public override void Info(object message)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.Info(message);
            }
        }
        
        /// <summary>
        /// Same dictionary check as the other single-context overloads; a failure is reported
        /// through LogLog.Error, not logged at Info.
        /// </summary>
        public override void Info(Fentavan.LaR.IContext context)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                if (context.GetDictionary() is ReadOnlyPropertiesDictionary)
                {
                    logger.Info(context);
                }
                else
                {
                    LogLog.Error("could not report context");
                }
            }
        }

        public override void Info(IContext context, object message)
        {
            LoggerExtended logger = Log;
            if (logger != null)
            {
                logger.Info(context, message);
            }
        }

        public override void Info(IContext context, object message, Exception exception)
        {
            LoggerExtended logger = Log;
            if (logger != null)
            {
                logger.Info(context, message, exception);
            }
        }

        public override void Info(object message, Exception exception)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.Info(message, exception);
            }
        }

        public override void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.InfoFormat(provider, format, args);
            }
        }
        #endregion

        #region Trace

        /// <summary>
        /// Mirrors the Debug overloads at Trace level.
        /// </summary>
        public override void Trace(object message)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.Trace(message);
            }
        }
        
        /// <summary>
        /// Same dictionary check as the other single-context overloads.
        /// </summary>
        public override void Trace(Fentavan.LaR.IContext context)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                if (context.GetDictionary() is ReadOnlyPropertiesDictionary)
                {
                    logger.Trace(context);
                }
                else
                {
                    LogLog.Error("could not report context");
                }
            }
        }

        public override void Trace(IContext context, object message)
        {
            LoggerExtended logger = Log;
            if (logger != null)
            {
                logger.Trace(context, message);
            }
        }

        public override void Trace(IContext context, object message, Exception exception)
        {
            LoggerExtended logger = Log;
            if (logger != null)
            {
                logger.Trace(context, message, exception);
            }
        }

        public override void Trace(object message, Exception exception)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.Trace(message, exception);
            }
        }

        public override void TraceFormat(IFormatProvider provider, string format, params object[] args)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.TraceFormat(provider, format, args);
            }
        }
        #endregion

        #region Warn
        /// <summary>
        /// Mirrors the Debug overloads at Warn level.
        /// </summary>
        public override void Warn(object message)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.Warn(message);
            }
        }
        
        /// <summary>
        /// Same dictionary check as the other single-context overloads.
        /// </summary>
        public override void Warn(Fentavan.LaR.IContext context)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                if (context.GetDictionary() is ReadOnlyPropertiesDictionary)
                {
                    logger.Warn(context);
                }
                else
                {
                    LogLog.Error("could not report context");
                }
            }
        }

        public override void Warn(IContext context, object message)
        {
            LoggerExtended logger = Log;
            if (logger != null)
            {
                logger.Warn(context, message);
            }
        }

        public override void Warn(IContext context, object message, Exception exception)
        {
            LoggerExtended logger = Log;
            if (logger != null)
            {
                logger.Warn(context, message, exception);
            }
        }

        public override void Warn(object message, Exception exception)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.Warn(message, exception);
            }
        }

        /// <summary>
        /// As with the other Format overloads, the arguments are formatted only by the real logger
        /// after configuration.
        /// </summary>
        public override void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            ILogger logger = Log;
            if (logger != null)
            {
                logger.WarnFormat(provider, format, args);
            }
        }
        #endregion Warn

        #region IsEnabled

        /// <summary>
        /// Before configuration every level reports disabled, so guarded log statements are
        /// skipped.
        /// </summary>
        public override bool IsWarnEnabled()
        {
            ILogger logger = Log;
            // The && short-circuit returns false without calling into a null logger, and it still
            // performs just one lookup.
            return (logger != null) && logger.IsWarnEnabled();
        }

        /// <summary>
        /// Same single lookup and short-circuit as IsWarnEnabled, at Debug level.
        /// </summary>
        public override bool IsDebugEnabled()
        {
            ILogger logger = Log;
            return (logger != null) && logger.IsDebugEnabled();
        }

        /// <summary>
        /// Same pattern at Error level.
        /// </summary>
        public override bool IsErrorEnabled()
        {
            ILogger logger = Log;
            return (logger != null) && logger.IsErrorEnabled();
        }

        /// <summary>
        /// Same pattern at Fatal level.
        /// </summary>
        public override bool IsFatalEnabled()
        {
            ILogger logger = Log;
            return (logger != null) && logger.IsFatalEnabled();
        }

        /// <summary>
        /// Same pattern at Info level.
        /// </summary>
        public override bool IsInfoEnabled()
        {
            ILogger logger = Log;
            return (logger != null) && logger.IsInfoEnabled();
        }

        /// <summary>
        /// Same pattern at Trace level; the answer can change between calls once configuration
        /// occurs, because each call looks the logger up again.
        /// </summary>
        public override bool IsTraceEnabled()
        {
            ILogger logger = Log;
            return (logger != null) && logger.IsTraceEnabled();
        }

        #endregion
    }
}
