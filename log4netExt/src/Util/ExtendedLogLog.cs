/*
 * Wraps log4net's internal LogLog so that each debug, warning and error line starts with the
 * calling object's type name and, if that object is an appender, its name in brackets; a null
 * source leaves the message unchanged. IsDebugEnabled passes LogLog's switch through, so callers
 * can skip building messages.
 */
using System;
using log4net.Appender;

namespace log4net.Util
{
    /// <summary>
    /// Internal debug output of an appender: the message is prefixed with the source's type and,
    /// for appenders, its name.
    /// </summary>
    internal static class ExtendedLogLog
    {
        public static bool IsDebugEnabled { get { return LogLog.IsDebugEnabled; } }

        private static string Prefix(object source, string message)
        {
            if (source == null)
                return message;
            IAppender appender = source as IAppender;
            // For a FileAppender named file, "opened" becomes "FileAppender [file]: opened"; a
            // source that is not an appender gets no bracket part.
            string name = appender != null ? " [" + appender.Name + "]" : "";
            return source.GetType().Name + name + ": " + message;
        }

        public static void Debug(object source, string message) { LogLog.Debug(Prefix(source, message)); }

        public static void Warn(object source, string message, Exception exception) { LogLog.Warn(Prefix(source, message), exception); }

        public static void Error(object source, string message) { LogLog.Error(Prefix(source, message)); }

        public static void Error(object source, string message, Exception exception) { LogLog.Error(Prefix(source, message), exception); }
    }
}
