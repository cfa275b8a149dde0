/*
 * Declares a logger that, on top of IBaseLogger, tags every entry with a Context as well as a
 * severity. Each Category level has three forms: a plain message, a message with an exception, and
 * a format string with arguments. The Write family takes the Category as a parameter, while the
 * others carry it in their method name.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Logging
{
    /// <summary>
    /// This interface defines contextlogging functions
    /// </summary>
    public interface IContextLogger : IBaseLogger
    {
        /// <summary>
        /// Takes the severity as an argument, so a caller can choose it at run time instead of by
        /// choosing a method.
        /// </summary>
        void Write(Category category, Context context, object message);

        void Write(Category category, Context context, object message, Exception exception);

        void WriteFormat(Category category, Context context, string format, params object[] args);

        void Debug(Context context, object message);

        void Debug(Context context, object message, Exception exception);

        void DebugFormat(Context context, string format, params object[] args);

        void Info(Context context, object message);

        void Info(Context context, object message, Exception exception);

        void InfoFormat(Context context, string format, params object[] args);

        void Warn(Context context, object message);

        void Warn(Context context, object message, Exception exception);

        void WarnFormat(Context context, string format, params object[] args);

        /// <summary>
        /// The analyzer rule is silenced so this method can keep the same name as the
        /// Category.Error member it corresponds to.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Error")]
        void Error(Context context, object message);

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Error")]
        void Error(Context context, object message, Exception exception);

        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Error")]
        void ErrorFormat(Context context, string format, params object[] args);

        void Fatal(Context context, object message);
        
        void Fatal(Context context, object message, Exception exception);

        void FatalFormat(Context context, string format, params object[] args);
    }
}
