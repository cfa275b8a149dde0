/*
 * Correlation parameter that names a target property. Its pre-correlation check reports an error
 * and returns false only when the name is null, so an empty string passes. Event matching is
 * inherited from the base nested-filter check.
 */
using log4net.Core;
using log4net.Filter;

namespace log4net.Appender.CorrelationAppender {
    public class CorrelationTarget : CorrelationParameterSkeleton {

        #region Fields

        private string m_targetProperty;

        #endregion

        #region Initialization
        
        public CorrelationTarget() {

        }
        #endregion

        #region Properties

        public virtual string Property {
            get { return m_targetProperty; }
            set { m_targetProperty = value; }
        }

        #endregion

        public override bool PreCorrelateCheck() {
            if (m_targetProperty == null) {
                ErrorHandler.Error("CorrelationSource: No targetProperty set for the target in a correlation.");
                return false;
            }
            return true;
        }
    }
}
