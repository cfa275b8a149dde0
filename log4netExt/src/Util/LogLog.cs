extern alias l4n;

using System;

namespace log4net.Util {
    /// <summary>
    /// The log4net 1.2.10 form of the internal debug log (<c>LogLog.Debug(message)</c> etc.), which the
    /// code calls; everything goes to the log4net package's <c>LogLog</c> (internal-debug switch,
    /// quiet mode) with this class' caller unknown, so the source type is <c>LogLog</c> itself.
    /// Compiled into each assembly that calls it (internal), hiding the package class there.
    /// </summary>
    internal static class LogLog {
        public static bool IsDebugEnabled {
            get { return l4n::log4net.Util.LogLog.IsDebugEnabled; }
        }

        public static void Debug(string message) {
            l4n::log4net.Util.LogLog.Debug(typeof(LogLog), message);
        }

        public static void Debug(string message, Exception exception) {
            l4n::log4net.Util.LogLog.Debug(typeof(LogLog), message, exception);
        }

        public static void Warn(string message) {
            l4n::log4net.Util.LogLog.Warn(typeof(LogLog), message);
        }

        public static void Warn(string message, Exception exception) {
            l4n::log4net.Util.LogLog.Warn(typeof(LogLog), message, exception);
        }

        public static void Error(string message) {
            l4n::log4net.Util.LogLog.Error(typeof(LogLog), message);
        }

        public static void Error(string message, Exception exception) {
            l4n::log4net.Util.LogLog.Error(typeof(LogLog), message, exception);
        }
    }
}
