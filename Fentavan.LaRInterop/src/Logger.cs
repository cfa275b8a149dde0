/*
 * Exposes a named logger to COM clients by forwarding each call to the Fentavan.Logging logger
 * fetched in the constructor. Every level from Trace to Fatal offers three ways to log: a plain
 * message, an IContext whose wrapped LaR context is passed on, or parallel key and value arrays
 * that GetContextFromArrays turns into a new LaR context. The Is...Enabled methods return the
 * underlying logger's answer for that level.
 */
using System;
using System.Runtime.InteropServices;
using log4net.Interfaces;

namespace Fentavan.LaRInterop
{
	[Guid("C98CAF6B-3135-4c37-9ED3-C5DA7CC32553")]
	public interface ILogger
	{
		[DispId(1)]
		void Trace(object message);
		[DispId(2)]
		void TraceContext(IContext context);
		/// <summary>
		/// The arrays arrive as SAFEARRAYs of BSTR and VARIANT, and they are paired by index, not
		/// by name.
		/// </summary>
		[DispId(3)]
		void TraceArrays([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]  ref string[] keys, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref object[] values);
		[DispId(4)]
		bool IsTraceEnabled();
		[DispId(5)]
		void Debug(object message);
		[DispId(6)]
		void DebugContext(IContext context);
		[DispId(7)]
		void DebugArrays([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]  ref string[] keys, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref object[] values);
		[DispId(8)]
		bool IsDebugEnabled();
		[DispId(9)]
		void Info(object message);
		[DispId(10)]
		void InfoContext(IContext context);
		[DispId(11)]
		void InfoArrays([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]  ref string[] keys, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref object[] values);
		[DispId(12)]
		bool IsInfoEnabled();
		[DispId(13)]
		void Warn(object message);
		[DispId(14)]
		void WarnContext(IContext context);
		[DispId(15)]
		void WarnArrays([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]  ref string[] keys, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref object[] values);
		[DispId(16)]
		bool IsWarnEnabled();
		[DispId(17)]
		void Error(object message);
		[DispId(18)]
		void ErrorContext(IContext context);
		[DispId(19)]
		void ErrorArrays([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]  ref string[] keys, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref object[] values);
		[DispId(20)]
		bool IsErrorEnabled();
		[DispId(21)]
		void Fatal(object message);
		[DispId(22)]
		void FatalContext(IContext context);
		[DispId(23)]
		void FatalArrays([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)]  ref string[] keys, [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref object[] values);
		[DispId(24)]
		bool IsFatalEnabled();
	}

	[
		Guid("BFCFDA01-EA53-4f31-BCFA-03EB90806956"),
		Microsoft.VisualBasic.ComClass("BFCFDA01-EA53-4f31-BCFA-03EB90806956", "C98CAF6B-3135-4c37-9ED3-C5DA7CC32553"),
		ClassInterface(ClassInterfaceType.None)
	]
	public class Logger : ILogger
	{
		#region "ComRegister"
		internal const string classID = "BFCFDA01-EA53-4f31-BCFA-03EB90806956";
		internal const string interfaceID = "C98CAF6B-3135-4c37-9ED3-C5DA7CC32553";
		#endregion

		/// <summary>
		/// Fetched once from the logging instance; all methods on this object write through it.
		/// </summary>
		Fentavan.Logging.ILogger log;

		/// <summary>
		/// Instances come from Logging.GetLogger, which passes its own LoggingImpl instance, so
		/// that instance must already be configured when this runs.
		/// </summary>
		public Logger(Fentavan.LoggingImpl.ILogging logging, string loggerName)
		{
			log = logging.GetLogger(loggerName);
		}

		public void Debug(object message)
		{
			log.Debug(message);
		}

		public void DebugContext(IContext context)
		{
			// Logs the LaR context wrapped by the interop Context, so entries added there,
			// including shifted dates, reach the logger as stored.
			log.Debug(context.GetContext());
		}

		public void DebugArrays(ref string[] keys, ref object[] values)
		{
			// A fresh context is built on each call. The caller's arrays are only read, even
			// though they are passed by reference.
			log.Debug(GetContextFromArrays(keys, values));
		}

		public bool IsDebugEnabled()
		{
			return log.IsDebugEnabled();
		}

		public void Info(object message)
		{
			log.Info(message);
		}

		public void InfoContext(IContext context)
		{
			log.Info(context.GetContext());
		}

		public void InfoArrays(ref string[] keys, ref object[] values)
		{
			log.Info(GetContextFromArrays(keys, values));
		}

		public bool IsInfoEnabled()
		{
			return log.IsInfoEnabled();
		}

		public void Warn(object message)
		{
			log.Warn(message);
		}

		public void WarnContext(IContext context)
		{
			log.Warn(context.GetContext());
		}

		public void WarnArrays(ref string[] keys, ref object[] values)
		{
			log.Warn(GetContextFromArrays(keys, values));
		}

		public bool IsWarnEnabled()
		{
			return log.IsWarnEnabled();
		}

		public void Error(object message)
		{
			log.Error(message);
		}

		public void ErrorContext(IContext context)
		{
			log.Error(context.GetContext());
		}

		public void ErrorArrays(ref string[] keys, ref object[] values)
		{
			log.Error(GetContextFromArrays(keys, values));
		}

		public bool IsErrorEnabled()
		{
			return log.IsErrorEnabled();
		}

		public void Fatal(object message)
		{
			log.Fatal(message);
		}

		public void FatalContext(IContext context)
		{
			log.Fatal(context.GetContext());
		}

		public void FatalArrays(ref string[] keys, ref object[] values)
		{
			log.Fatal(GetContextFromArrays(keys, values));
		}

		public bool IsFatalEnabled()
		{
			return log.IsFatalEnabled();
		}

		public void Trace(object message)
		{
			log.Trace(message);
		}

		public void TraceContext(IContext context)
		{
			log.Trace(context.GetContext());
		}

		public void TraceArrays(ref string[] keys, ref object[] values)
		{
			log.Trace(GetContextFromArrays(keys, values));
		}

		public bool IsTraceEnabled()
		{
			return log.IsTraceEnabled();
		}

		/// <summary>
		/// Builds a new LaR context from parallel arrays; every ...Arrays method uses it.
		/// </summary>
		private Fentavan.LaR.IContext GetContextFromArrays(string[] keys, object[] values)
		{
			// Only the shorter length is used, so surplus entries are dropped. For example, three
			// keys with two values give at most two entries.
			int count = keys.Length > values.Length ? values.Length : keys.Length;
			Fentavan.LaR.IContext cont = new Fentavan.LaR.Context();

			for (int i = 0; i < count; i++)
			{
				string key = keys[i];
				object obj = values[i];
				// Pairs with a null key or a null value are skipped, so the result can hold fewer
				// entries than count.
				if(key != null && obj != null)
				{
					cont.Add(key, obj);
				}
			}
			return cont;
		}
	}
}
