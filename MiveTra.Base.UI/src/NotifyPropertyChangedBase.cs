using System;
using System.ComponentModel;
using System.Linq.Expressions;

using MiveTra.Base.Logging;

namespace MiveTra.Base.UI
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged by a property expression and gives each
    /// subclass a logger of its own type.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Logger of the runtime type.
        /// </summary>
        protected ILogger _Logger;

        protected NotifyPropertyChangedBase()
        {
            _Logger = LogManager.GetLogger(GetType());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the name of the property the expression reads, e.g.
        /// RaisePropertyChanged(() => DialogResult).
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }
            var body = propertyExpression.Body as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException("The expression must name a property.", "propertyExpression");
            }
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(body.Member.Name));
            }
        }
    }

    /// <summary>
    /// Logging helpers used by the view models.
    /// </summary>
    internal static class LoggerExtensions
    {
        /// <summary>
        /// Builds and writes the debug message only when debug output is enabled.
        /// </summary>
        public static void DebugIfEnabled(this ILogger logger, Func<object> message)
        {
            if (logger != null && logger.IsDebugEnabled)
            {
                logger.Debug(message());
            }
        }
    }
}
