/*
 * Correlation parameter that holds a raw layout. Its pre-correlation check reports an error
 * through the error handler and returns false when no layout is set. Event matching comes
 * unchanged from the base class's nested-filter check.
 */
using log4net.Core;
using log4net.Layout;

namespace log4net.Appender.CorrelationAppender {
    public class CorrelationSource : CorrelationParameterSkeleton {

        #region Fields

        private IRawLayout m_layout;

        #endregion

        #region Initialization

        public CorrelationSource() {
        }
        #endregion

        #region Properties

        public virtual IRawLayout Layout {
            get {
                return m_layout;
            }
            set {
                m_layout = value;
            }
        }

        #endregion // Properties

        public override bool PreCorrelateCheck() {
            if (m_layout == null) {
                ErrorHandler.Error("CorrelationSource: No layout set for the source in a correlation.");
                return false;
            }
            return true;
        }
    }
}
