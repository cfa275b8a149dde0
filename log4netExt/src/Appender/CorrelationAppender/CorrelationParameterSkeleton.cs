using log4net.Filter;
using log4net.Core;
using log4net.Util;

namespace log4net.Appender.CorrelationAppender {
    public abstract class CorrelationParameterSkeleton : ICorrelationParameter {
        #region Fields

        private log4net.Filter.INestedFilter m_nestedFilter;

        /// <summary>The error handler in use by this parameter instance.</summary>
        private IErrorHandler m_errorHandler;
        #endregion

        #region Initialization
        
        public CorrelationParameterSkeleton() {
            // Each parameter starts with its own handler named after the concrete type, so
            // ErrorHandler is never null even if never set.
            m_errorHandler = new OnlyOnceErrorHandler(this.GetType().Name);
        }

        #endregion
        #region Properties

        /// <summary>
        /// All NestedFilters are applied together
        /// </summary>
        public log4net.Filter.INestedFilter NestedFilter {
            get { return m_nestedFilter; }
            set { m_nestedFilter = value; }
        }
        #endregion

        #region Implement ICorrelationParameter Methods

        ///<summary>
        /// Performs initial checks before processing starts
        /// </summary>
        public abstract bool PreCorrelateCheck();

        /// <summary>
        /// Tests if loggingEvent matches correlation requirements
        /// </summary>
        /// <param name="loggingEvent"></param>
        public virtual bool CorrelateEvent(LoggingEvent loggingEvent) {

            // With no nested filter an event never matches; only an explicit Accept returns true,
            // and Deny and Neutral both fall through to false.
            if (m_nestedFilter != null) {
                switch (m_nestedFilter.Decide(loggingEvent)) {
                    case FilterDecision.Deny:
                        break;
                    case FilterDecision.Neutral:
                        break;
                    case FilterDecision.Accept:

                        return true;

                }
            }

            return false;
        }

        ///<summary>
        /// Gets and sets the error handler. The ErrorHandler will be invoked
        /// when an error occurs processing this parameter.
        /// </summary>
        public virtual IErrorHandler ErrorHandler {
            get {
                return m_errorHandler; 
            }
            set {
                // A null value is only warned about and the previous handler is kept, so the
                // getter never returns null.
                lock (this) {
                    if (value == null) {
                        LogLog.Warn("CorrelationParameterSkeleton: You have tried to set a null error-handler.");
                    }
                    else {
                        m_errorHandler = value;
                    }
                }
            }
        }

        #endregion // // Implement ICorrelationParameterMethods


    }
}
