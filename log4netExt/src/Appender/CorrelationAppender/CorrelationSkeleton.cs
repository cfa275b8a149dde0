using System.Collections;
using System.Collections.Generic;
using System;
using log4net.Core;
using log4net.Appender;
using log4net.Util;
namespace log4net.Appender.CorrelationAppender
{
    /// <summary>
    /// Base class for correlations between a source and a target.
    /// </summary>
    public abstract class CorrelationSkeleton : ICorrelation
    {

         #region Correlation Modes
       
        /// <summary>
        /// Modes that determine how a correlation value is applied to a correlation target.
        /// </summary>
        public enum CorrelationModes
        {
            /// <summary>
            /// Mode: Ignores a new Correlation Value if the Correlation Target already has one attached.
            /// </summary>
            ignore = 0,

            /// <summary>
            /// Mode: Overwrites an existing Correlation Target with a new Correlation Value.
            /// </summary>
            overwrite = 1,

            /// <summary>
            /// Mode: Appends the new Correlation Value in front of an existing Correlation Value 
            /// in the Correlation Target.
            /// </summary>
            appendFirst = 2,

            /// <summary>
            /// Mode: Appends the new Correlation Value as the last item to the Correlation Target.
            /// </summary>
            appendLast = 3
        }
        #endregion

        #region Private Instance Fields


        /// <summary>
        /// Correlation Name
        /// </summary>
        private string m_name;

        /// <summary>
        /// Correlation Source
        /// </summary>
        private CorrelationSource m_source;

        /// <summary>
        /// Correlation Target
        /// </summary>
        private CorrelationTarget m_target;

        /// <summary>
        /// CorrelationMode
        /// </summary>
        private CorrelationModes m_correlationMode;

        /// <summary>
        /// The Error Handler (if any)
        /// </summary>
        private IErrorHandler m_errorHandler;

        /// <summary>
        /// Set by derived classes when a source value arrives older than an already written target
        /// event, i.e. earlier output may carry an outdated value.
        /// </summary>
        private bool m_updateNecessary;

        /// <summary>
        /// Keys are source event timestamps. SortedList keeps them ascending, so index 0 is always
        /// the oldest.
        /// </summary>
        private SortedList m_correlationValues;

        /// <summary>
        /// Upper bound on stored source values; defaults to 10.
        /// </summary>
        private int m_maxCorrelationSourceValues;


        #endregion Private Instance Fields

        #region Constructors


        /// <summary>
        /// Initializes a new instance of the <see cref="CorrelationSkeleton"/> class.
        /// </summary>
        public CorrelationSkeleton()
        {
            this.MaxCorrelationSourceValues = 10;
            // OnlyOnceErrorHandler reports only the first error, labelled with the concrete type's
            // name.
            this.m_errorHandler = new OnlyOnceErrorHandler(this.GetType().Name);
        }
        #endregion // Constructors




        #region Implementation of ICorrelation

        public abstract void Correlate(LoggingEvent loggingEvent);
        public abstract IUpdate GetUpdateRule(LoggingEvent loggingEvent, Core.IAppenderUpdatable app);

        /// <summary>
        /// Correlation Source, from which the Correlation Value is derived.
        /// 
        /// Exactly one source should be defined within a Correlation section.
        /// </summary>
        public virtual CorrelationSource Source
        {
            get
            {
                return this.m_source;
            }
            set
            {
                this.m_source = value;
            }
        }

        /// <summary>
        /// Correlation target, which will be supplied by Correlation Value
        /// computed by Source using Name and subordinate Route.
        /// 
        /// Exactly one target should be defined within a Correlation section.
        /// </summary>
        public virtual CorrelationTarget Target
        {
            get
            {
                return this.m_target;
            }
            set
            {
                this.m_target = value;
            }
        }

        /// <summary>
        /// Indicates, if for the current correlation set an update is necessary
        /// </summary>
        public virtual bool UpdateNecessary
        {
            get
            {
                return this.m_updateNecessary;
            }
            set
            {
                this.m_updateNecessary = value;
            }
        }

        /// <summary>
        /// Maximum number of stored CorrelationSource values
        /// </summary>
        public virtual int MaxCorrelationSourceValues
        {
            get
            {
                return this.m_maxCorrelationSourceValues;
            }
            set
            {
                this.m_maxCorrelationSourceValues = value;
            }
        }

        /// <summary>
        /// Stores correlation source values for a certain time
        /// </summary>
        public virtual SortedList CorrelationValues
        {
            get
            {
                // Created lazily without a lock. Derived classes lock on this instance around
                // access.
                if (m_correlationValues == null)
                {
                    this.m_correlationValues = new SortedList();
                }

                return this.m_correlationValues;
            }
        }

        /// <summary>
        /// The <see cref="IErrorHandler"/> for this appender.
        /// </summary>
        /// <value>
        /// The <see cref="IErrorHandler"/> for this appender.
        /// </value>
        /// <remarks>
        /// The <c>ErrorHandler</c> property specifies an <see cref="IErrorHandler"/>
        /// that will be used to report errors encountered when this appender is
        /// attempting to append <see cref="LoggingEvent">LoggingEvents</see>.
        /// </remarks>
        public virtual IErrorHandler ErrorHandler
        {
            get 
            {
                return m_errorHandler; 
            }
            set 
            {
                // Locks the same monitor that derived classes use around CorrelationValues.
                lock(this)
                { 
                    if (value == null) 
                    { 
                        // We do not throw exception here since the cause is probably a
                        // bad config file.
                        LogLog.Warn("AppenderSkeleton: You have tried to set a null error-handler."); 
                    } 
                    else 
                    { 
                        m_errorHandler = value; 
                    }
                }
            }
        }


        /// <summary>
        /// Correlation mode determines what shall happen, if for one logging-event
        /// a correlation exists multiple times.
        /// 
        /// ignore: Ignores a new Correlation Value if the Correlation Target already has one attached.
        /// 
        /// overwrite: Overwrites an existing Correlation Target with a new Correlation Value
        /// 
        /// appendFirst: Appends the new Correlation Value in front of an existing Correlation Value 
        /// in the Correlation Target.
        /// 
        /// appendLast: Appends the new Correlation Value as the last item to the Correlation Target.
        /// 
        /// Exactly one correlation behaviour should be defined within a Correlation section.
        /// </summary>
        public virtual object CorrelationMode
        {
            get
            {
                // Returns the int value, not the enum, so callers compare against
                // (int)CorrelationModes members. An unset mode is 0, i.e. ignore.
                return (int)this.m_correlationMode;
            }
            set
            {
                // setting CorrelationMode with string

                switch (value.ToString().ToLower())
                {
                    // Matching is case-insensitive on the text form, so "AppendFirst" or an enum
                    // member both work. An int such as 1 or unknown text leaves the mode
                    // unchanged, and null throws.
                    case "appendfirst":
                        m_correlationMode = CorrelationModes.appendFirst;
                        break;

                    case "appendlast":
                        m_correlationMode = CorrelationModes.appendLast;
                        break;

                    case "ignore":
                        m_correlationMode = CorrelationModes.ignore;
                        break;
                    case "overwrite":
                        m_correlationMode = CorrelationModes.overwrite;
                        break;
                }
            }
        }

        /// <summary>
        /// Checks that a source and a target are set for the correlation.
        /// </summary> 
        /// <returns> true if both source and target are set </returns> 
        public virtual bool PreCorrelateCheck()
        {
            // Only the first missing part is reported per call.
            if (m_source == null)
            {
                this.ErrorHandler.Error("CorrelationSkeleton: No source set for the correlation named [" + m_name + "].");
                return false;
            }
            if (m_target == null)
            {
                this.ErrorHandler.Error("CorrelationSkeleton: No target set for the correlation named [" + m_name + "].");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The name of the correlation
        /// </summary>
        /// <value>
        /// The name of the correlation
        /// </value>
        /// <remarks>
        /// <para>
        /// Gets or sets the name of the correlation.
        /// </para>
        /// </remarks>
        public virtual string Name
        {
            get { return this.m_name; }
            // Interned, so equal names share one instance. Setting null throws
            // ArgumentNullException from string.Intern.
            set { this.m_name = string.Intern(value); }
        }

        #endregion Implementation of ICorrelation
        #region Implementation of IUpdate
        public abstract object GetNewValue(LoggingEvent loggingEvent);

        /// <summary>
        /// Called for events matching the source, to record their source value.
        /// </summary>
        protected abstract void GetUpdateValue(LoggingEvent loggingEvent);

        public abstract void Write(LoggingEvent loggingEvent);

        #endregion Implementation of IUpdate
    }
}
