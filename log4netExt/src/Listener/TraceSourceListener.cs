using System;
using System.Diagnostics;
using System.Reflection;
using log4net.Core;
using log4net.TraceListener;
using log4net.Util;

namespace log4net.Listener
{

    /// <summary>
    /// This listener can be used to log the data that is traced by a specific <see cref="TraceSource"/>.
    /// </summary>
    public class TraceSourceListener : IListener
    {
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TraceSourceListener()
        {
        }

        #endregion Constructors

        #region Public Instance Properties

        /// <summary>
        /// The full qualified type name of the TraceSource implementation that should be used.
        /// </summary>
        /// <value>
        /// The full qualified type name of the TraceSource implementation that should be used.
        /// </value>
        /// <remarks>
        /// Ex. The default implementation System.Diagnostics.TraceSource is used by specifing
        /// "System.Diagnostics.TraceSource" as value for this type. The AssemblyQualifiedName is optional.
        /// </remarks>
        public string TraceSourceType
        {
            get;
            internal set;
        }

        /// <summary>
        /// This name of a Property within the newly created TracceSource class that should be used instead of
        /// just creating a new instane.
        /// </summary>
        /// <value>
        /// The name of the static property within the TraceSource class.
        /// </value>
        public string PropertyName
        {
            get;
            internal set;
        }

        private TraceSource _Source;
        private log4net.TraceListener.LogTraceListener _LogTraceListener;
        #endregion

        /// <summary>
        /// Activates the nessesary actions for this listener. This will create a new TraceSource class
        /// of the requested type and will register a new LogTraceListener within this TraceSource. Any 
        /// data that is sent via TraceSource.TraceData or TraceSource.TraceEvent will be logged with 
        /// the provied logger.
        /// </summary>
        /// <param name="logger">The logger the data should be logged.</param>
        public bool Activate(ILogger logger)
        {
            // The trace source is created on first activation and then reused. _LogTraceListener
            // is also created only once, so a later Activate with another logger still writes to
            // the first logger.
            if (_Source == null)
            {
                _Source = CreateTraceSource();
            }

            // Without a source, Activate returns false and ExtendedLogger does not keep this
            // listener.
            if (_Source == null)
            {
                return false;
            }

            if (_LogTraceListener == null)
            {
                _LogTraceListener = new log4net.TraceListener.LogTraceListener(logger, false);
            }

            // Runs on every successful Activate, so activating the same instance twice adds the
            // same LogTraceListener to the source again.
            _Source.Listeners.Add(_LogTraceListener);
            LogLog.Debug(String.Format("Added LogTraceListener to TraceSource {0}", _Source.Name));
            // The switch level decides which TraceData and TraceEvent calls reach the logger. It
            // is logged here only as a diagnostic.
            if (_Source.Switch != null)
            {
                LogLog.Debug(String.Format("TraceLevel of TraceSource {0} is {1}", _Source.Name, _Source.Switch.Level));
            }
            return true;
        }

        /// <summary>
        /// Creates the trace source of the requested type or reads it from the requested static property.
        /// </summary>
        /// <returns>The trace source or <see langword="null"/> if it could not be created.</returns>
        private TraceSource CreateTraceSource()
        {
            // Without TraceSourceType nothing is created, and Activate returns false.
            if (TraceSourceType != null)
            {
                Type type = null;

                try
                {
                    // The name is resolved case-insensitively, and a missing type throws. That
                    // exception is caught, logged, and turned into null.
                    type = SystemInfo.GetTypeFromString(TraceSourceType, true, true);
                }
                catch (Exception ex)
                {
                    LogLog.Error(String.Format("Could not create Type from {0}", TraceSourceType), ex);
                    return null;
                }

                // With PropertyName set, the source is read from a static property (GetValue with
                // a null target). An instance property throws and is logged. A value of another
                // type becomes null through the as cast.
                if (PropertyName != null)
                {
                    try
                    {
                        PropertyInfo property = type.GetProperty(PropertyName);

                        if (property == null)
                        {
                            LogLog.Warn(String.Format("Could not create TraceSourceListener of type {0} and property {1}. Property does not exist.", TraceSourceType, PropertyName));
                            return null;
                        }

                        return property.GetValue(null, null) as TraceSource;
                    }
                    catch (Exception ex)
                    {
                        LogLog.Error(String.Format("Could not create TraceSourceListener of type {0} and property {1}", TraceSourceType, PropertyName), ex);
                    }
                }
                else
                {
                    try
                    {
                        // Without PropertyName, the type needs a public parameterless constructor.
                        // A failed construction or cast is logged, and null is returned.
                        return (TraceSource)System.Activator.CreateInstance(type);
                    }
                    catch (Exception ex)
                    {
                        LogLog.Error(String.Format("Could not create TraceSourceListener of type {0}", TraceSourceType, PropertyName), ex);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Closes the listener  and removes the LogTraceListener instance
        /// from the provided TraceSource class.
        /// </summary>
        public void Close()
        {
            // Only detaches the LogTraceListener. _Source and _LogTraceListener are kept, so a
            // later Activate re-attaches the same instances.
            if ((_Source != null) && (_LogTraceListener != null))
            {
                _Source.Listeners.Remove(_LogTraceListener);
            }
        }
    }
}
