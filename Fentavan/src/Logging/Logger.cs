/*
 * Declares the logging contract. Each of six levels offers four overloads: a plain message, an
 * IContext payload, a message with an exception, and a format string with a provider. Each level
 * also has a check for whether it is enabled. The parameterless ConfigFileChangedEventHandler
 * delegate is the type of the configuration-changed event in ILogging.
 */
using System;
using Fentavan.LaR;

namespace Fentavan.Logging
{
	/// <summary>
	/// It takes no arguments, so subscribers learn only that the configuration changed, not what
	/// changed.
	/// </summary>
	public delegate void ConfigFileChangedEventHandler();
	
	public interface ILogger
	{	
		string GetName();
		
		//debug methods
		void Debug(object message);
		/// <summary>
		/// The IContext overloads log a set of keyed values instead of one message object.
		/// </summary>
		void Debug(IContext context);
		void Debug(object message,Exception exception);
		void DebugFormat(IFormatProvider provider, string format, params object[] args);
		
		//error methods
		void Error(object message);
		void Error(IContext context);
		void Error(object message,Exception exception);
		void ErrorFormat(IFormatProvider provider, string format, params object[] args);
		
		//fatal methods
		void Fatal(object message);
		void Fatal(IContext context);
		void Fatal(object message,Exception exception);
		void FatalFormat(IFormatProvider provider, string format, params object[] args);
		
		//info methods
		void Info(object message);
		void Info(IContext context);
		void Info(object message,Exception exception);
		void InfoFormat(IFormatProvider provider, string format, params object[] args);
		
		//trace methods
		void Trace(object message);
		void Trace(IContext context);
		void Trace(object message,Exception exception);
		void TraceFormat(IFormatProvider provider, string format, params object[] args);
		
		//warn methods
		void Warn(object message);
		void Warn(IContext context);
		void Warn(object message,Exception exception);
		void WarnFormat(IFormatProvider provider, string format, params object[] args);
		
		//status enabled methods
		bool IsWarnEnabled();
		bool IsDebugEnabled();
		bool IsErrorEnabled();
		bool IsFatalEnabled();
		bool IsInfoEnabled();
		bool IsTraceEnabled();
	}
}
