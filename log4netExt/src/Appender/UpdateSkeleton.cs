/*
 * Base class for update requests built from a logging event and a correlation. The constructor
 * stores the correlation target's property as Key, the value computed for this event as NewValue,
 * the target's nested filter and the event itself. Subclasses add their selection condition to an
 * ADO.NET command through GetADOCommandBaseCond.
 */
using log4net.Appender;
using log4net.Appender.CorrelationAppender;
using log4net.Core;
using log4net.Filter;
using log4net.Config;
using log4net.Util;
using System.Data;
namespace log4net.Appender
{
    public abstract partial class UpdateSkeleton : IUpdate
    {
        #region private members

        private object m_key;
        private object m_value;
        private INestedFilter m_targetFilter;
        private LoggingEvent m_event;

        #endregion

        #region implementation of IUpdate

        /// <summary>
        /// Returns whether a condition was added to the command.
        /// </summary>
        public abstract bool GetADOCommandBaseCond(IDbCommand command, AdoNetOSAppender app);
        #endregion

        #region constructor

        /// <summary>
        /// correlation and its Target must be non-null; GetNewValue is called once here and its
        /// result is kept.
        /// </summary>
        protected UpdateSkeleton( LoggingEvent loggingEvent, ICorrelation correlation)
        {
            Key = correlation.Target.Property;
            NewValue = correlation.GetNewValue(loggingEvent);
            TargetFilter = correlation.Target.NestedFilter;

            Event = loggingEvent;
        }
        #endregion

        #region methods

        public object Key
        {
            get { return m_key; }
            set { m_key = value; }
        }

        public object NewValue
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public INestedFilter TargetFilter
        {
            get { return m_targetFilter; }
            set { m_targetFilter = value; }
        }

        public LoggingEvent Event
        {
            get { return m_event; }
            set { m_event = value; }
        }


        #endregion
    }

}
