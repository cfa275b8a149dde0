/*
 * Forwards every call of the LoggerExtended base to one wrapped log4net extended logger, which is
 * held for the object's whole lifetime. Plain calls pass the message and exception straight
 * through. Calls that take an IContext first inspect the context's dictionary: when it is a
 * log4net ReadOnlyPropertiesDictionary, the dictionary goes to the wrapped logger with the
 * message, so its properties travel with the event. The shorter context overloads fill the missing
 * arguments with null and delegate to the three-argument form of the same level. The level checks
 * read the wrapped logger's enabled flags on each call.
 */
namespace Fentavan.Logging
{
	using System;
    using Log4Logger = log4net.Core.ILogger;
    using IFormatProvider = System.IFormatProvider;
    using Fentavan.LaR;
    using log4net.Util;
    using log4net.Core;

    /// <summary>
    /// The class is internal and its only constructor is internal, so code outside this assembly
    /// sees it only through the LoggerExtended base.
    /// </summary>
    internal class Logger : LoggerExtended
    {
        /// <summary>
        /// This is the target of all forwarding, set once in the constructor and never replaced; no
        /// method checks it for null before using it.
        /// </summary>
        private readonly log4net.LoggerExtended _Log;

        #region internal constructors

        internal Logger(log4net.LoggerExtended logger)
        {
            this._Log = logger;
        }

        #endregion internal constructors

        #region Operator Implementations

        public override string GetName()
        {
            // The name comes from the inner log4net logger, so _Log must be a LoggerWrapperImpl at
            // run time; any other implementation makes this cast throw InvalidCastException.
            return ((LoggerWrapperImpl)_Log).Logger.Name;
        }

        #endregion Operator Implementations

        #region Debug

        public override void Debug(object message)
        {
            _Log.Debug(message);
        }

        /// <summary>
        /// Logging with only a context records a null message and no exception at this level; every
        /// other level below repeats this pattern.
        /// </summary>
        public override void Debug(Fentavan.LaR.IContext context)
        {
            Debug(context, null, null);
        }

        public override void Debug(IContext context, object message)
        {
            Debug(context, message, null);
        }

        public override void Debug(IContext context, object message, Exception exception)
        {
            // The context's properties are used only when its dictionary is a
            // ReadOnlyPropertiesDictionary. A null context, or any other dictionary type, falls
            // back to logging the message and exception alone, and the context's values are
            // dropped without notice; for example, Debug(null, "x", ex) logs "x" with ex and no
            // properties. GetDictionary is called once for the test and again for the value passed
            // on.
            if (context != null && context.GetDictionary() is ReadOnlyPropertiesDictionary)
			{
				_Log.Debug(context.GetDictionary() as ReadOnlyPropertiesDictionary, message, exception);
			}
			else
			{
				_Log.Debug(message, exception);
			}
        }

        public override void Debug(object message, Exception exception)
        {
            _Log.Debug(message, exception);
        }

        /// <summary>
        /// The provider, format and arguments are passed unchanged, and the formatting is left to
        /// the wrapped logger.
        /// </summary>
        public override void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            _Log.DebugFormat(provider, format, args);
        }

        #endregion Debug

        #region Error

        public override void Error(object message)
        {
            _Log.Error(message);
        }

        public override void Error(Fentavan.LaR.IContext context)
        {
            Error(context, null, null);
        }

        public override void Error(IContext context, object message)
        {
            Error(context, message, null);
        }

        public override void Error(IContext context, object message, Exception exception)
        {
            // This uses the same dictionary test as Debug: only a ReadOnlyPropertiesDictionary
            // reaches the wrapped Error call, and anything else logs the message and exception
            // without properties.
            if (context != null && context.GetDictionary() is ReadOnlyPropertiesDictionary)
			{
				_Log.Error(context.GetDictionary() as ReadOnlyPropertiesDictionary, message, exception);
			}
			else
			{
				_Log.Error(message, exception);
			}
        }

        public override void Error(object message, Exception exception)
        {
            _Log.Error(message, exception);
        }

        public override void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            _Log.ErrorFormat(provider, format, args);
        }

        #endregion

        #region Fatal

        public override void Fatal(object message)
        {
            _Log.Fatal(message);
        }

        public override void Fatal(Fentavan.LaR.IContext context)
        {
            Fatal(context, null, null);
        }

        public override void Fatal(IContext context, object message)
        {
            Fatal(context, message, null);
        }

        public override void Fatal(IContext context, object message, Exception exception)
        {
            // This uses the same dictionary test as Debug; a null context still logs the message
            // at Fatal level.
            if (context != null && context.GetDictionary() is ReadOnlyPropertiesDictionary)
			{
				_Log.Fatal(context.GetDictionary() as ReadOnlyPropertiesDictionary, message, exception);
			}
			else
			{
				_Log.Fatal(message, exception);
			}
        }

        public override void Fatal(object message, Exception exception)
        {
            _Log.Fatal(message, exception);
        }

        public override void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            _Log.FatalFormat(provider, format, args);
        }

        #endregion 

        #region Info 

        public override void Info(object message)
        {
            _Log.Info(message);
        }

        public override void Info(Fentavan.LaR.IContext context)
        {
            Info(context, null, null);
        }

        public override void Info(IContext context, object message)
        {
            Info(context, message, null);
        }

        public override void Info(IContext context, object message, Exception exception)
        {
            if (context != null && context.GetDictionary() is ReadOnlyPropertiesDictionary)
			{
				_Log.Info(context.GetDictionary() as ReadOnlyPropertiesDictionary, message, exception);
			}
			else
			{
				// Unlike Debug, Error and Fatal, the fallback here goes through this class's own
				// Info(message, exception) override, which ends in the same _Log.Info call; a
				// subclass that overrides that overload would also receive these fallbacks.
				Info(message, exception);
			}
        }

        public override void Info(object message, Exception exception)
        {
            _Log.Info(message, exception);
        }

        public override void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            _Log.InfoFormat(provider, format, args);
        }

        #endregion

        #region Trace

        public override void Trace(object message)
        {
            _Log.Trace(message);
        }

        public override void Trace(Fentavan.LaR.IContext context)
        {
            Trace(context, null, null);
        }

        public override void Trace(IContext context, object message)
        {
            Trace(context, message, null);
        }

        public override void Trace(IContext context, object message, Exception exception)
        {
            if (context != null && context.GetDictionary() is ReadOnlyPropertiesDictionary)
			{
				_Log.Trace(context.GetDictionary() as ReadOnlyPropertiesDictionary, message, exception);
			}
			else
			{
				// As in Info, the fallback routes through this class's own two-argument Trace
				// overload rather than calling _Log directly.
				Trace(message, exception);
			}
        }

        public override void Trace(object message, Exception exception)
        {
            _Log.Trace(message, exception);
        }

        public override void TraceFormat(IFormatProvider provider, string format, params object[] args)
        {
            _Log.TraceFormat(provider, format, args);
        }

        #endregion

        #region Warn

        public override void Warn(object message)
        {
            _Log.Warn(message);
        }
        
        public override void Warn(Fentavan.LaR.IContext context)
        {
            Warn(context, null, null);
        }

        public override void Warn(IContext context, object message)
        {
            Warn(context, message, null);
        }

        public override void Warn(IContext context, object message, Exception exception)
        {
            if (context != null && context.GetDictionary() is ReadOnlyPropertiesDictionary)
			{
				_Log.Warn(context.GetDictionary() as ReadOnlyPropertiesDictionary, message, exception);
			}
			else
			{
				// As in Info and Trace, the fallback passes through this class's own two-argument
				// Warn overload before reaching _Log.
				Warn(message, exception);
			}
        }

        public override void Warn(object message, Exception exception)
        {
            _Log.Warn(message, exception);
        }

        public override void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            _Log.WarnFormat(provider, format, args);
        }

        #endregion Warn

        #region IsEnabled

        public override bool IsWarnEnabled()
        {
            // Each check reads the wrapped logger's flag afresh and nothing is cached here, so
            // callers can test it before building a costly message.
            return _Log.IsWarnEnabled;
        }

        public override bool IsDebugEnabled()
        {
            return _Log.IsDebugEnabled;
        }

        public override bool IsErrorEnabled()
        {
            return _Log.IsErrorEnabled;
        }

        public override bool IsFatalEnabled()
        {
            return _Log.IsFatalEnabled;
        }

        public override bool IsInfoEnabled()
        {
            return _Log.IsInfoEnabled;
        }

        public override bool IsTraceEnabled()
        {
            return _Log.IsTraceEnabled;
        }

        #endregion
    }
}
