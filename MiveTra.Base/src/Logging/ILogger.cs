using System;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Logging
{
    /// <summary>
    /// The logger handed out by <see cref="LogManager.GetLogger(Type)"/>.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Gets the name of the logger.
        /// </summary>
        string Name { get; }

        bool IsEnabled(Category category);

        void Write(Category category, object message);

        void Write(Category category, object message, Exception exception);

        void WriteFormat(Category category, string format, params object[] args);

        bool IsDebugEnabled { get; }

        void Debug(object message);

        void Debug(object message, Exception exception);

        /// <summary>
        /// Logs the given parts as one message, separated by blanks.
        /// </summary>
        void Debug(params object[] messageParts);

        void DebugFormat(string format, params object[] args);

        bool IsInfoEnabled { get; }

        void Info(object message);

        void Info(object message, Exception exception);

        void InfoFormat(string format, params object[] args);

        bool IsWarnEnabled { get; }

        void Warn(object message);

        void Warn(object message, Exception exception);

        void WarnFormat(string format, params object[] args);

        bool IsErrorEnabled { get; }

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Error")]
        void Error(object message);

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Error")]
        void Error(object message, Exception exception);

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Error")]
        void ErrorFormat(string format, params object[] args);

        bool IsFatalEnabled { get; }

        void Fatal(object message);

        void Fatal(object message, Exception exception);

        void FatalFormat(string format, params object[] args);
    }
}
