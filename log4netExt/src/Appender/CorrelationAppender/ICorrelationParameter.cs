using log4net.Filter;
using log4net.Core;

namespace log4net.Appender.CorrelationAppender {
    public interface ICorrelationParameter {
        
        /// <summary>
        /// All Nested Filters areapplied to this Property
        /// </summary>
        INestedFilter NestedFilter { get; set; }
        
        /// <summary>
        /// Called before any event is correlated; false means the parameter is not usable and
        /// should not be used for matching.
        /// </summary>
        bool PreCorrelateCheck();
        
        /// <summary>
        /// Test if Event Matches Requirements of this ICorrelationParameter  
        /// </summary>
        /// <param name="loggingEvent"></param>
        bool CorrelateEvent(LoggingEvent loggingEvent);
        
        ///<summary>
        /// Gets and sets the error handler. The ErrorHandler will be invoked
        /// when an error occurs processing this parameter.
        /// </summary>
        IErrorHandler ErrorHandler { get; set; }
    }
}
