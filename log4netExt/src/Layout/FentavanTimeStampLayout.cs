using System;

using log4net.Core;
using log4net.Util;
using log4net.Repository;
using log4net.Appender;

namespace log4net.Layout {
    /// <summary>
    /// Formats the current DateTime kind of a LoggingEvent
    /// </summary>
    /// <remarks>
    /// This allows you to enrich the log file by transforming the current logging-event DateTime into String data (utc or local time).
    /// </remarks>
    public class FentavanTimeStampLayout :  IRawLayout, IOptionHandler {
        /// <summary>
        /// used internally to represent DateTime kind
        /// </summary>
        public enum DateTimeKindEnum {
            /// <summary>
            /// utc logging time
            /// </summary>
            utc,
            /// <summary>
            /// local (machine) logging time
            /// </summary>
            local,
            /// <summary>
            /// unspecified time (as given)
            /// </summary>
            unspecified
        }

        /// <summary>
        /// Defaults to utc, the first enum member.
        /// </summary>
        private DateTimeKindEnum m_dateTimeKind;
        private string m_key;
        /// <summary>
        /// Constructor
        /// </summary> 
        public FentavanTimeStampLayout() {
        }

        /// <summary>
        /// Initialize layout options
        /// </summary>
        /// <remarks>
        /// <para>
        /// this method must be called after all the properties have been set.
        /// It is the last chance to set
        /// up the object before it is called upon to format an object.
        /// </para>
        /// </remarks>
        public void ActivateOptions() {
            if (m_key == null) {
                LogLog.Warn("FentavanTimeStampLayout: Key option not set for layout.");
            }
        }

        /// <summary>
        /// Gets or Sets the Key for the DateTime in the LoggingEvents' Property.
        /// Defaults to <c>null</c>.
        /// </summary>
        /// <value>
        /// The key of the DateTime property
        /// </value>
        public string Key {
            get { return m_key; }
            // Upper-cased on set; a null value throws here.
            set { m_key = value.ToUpper(); }
        }

        /// <summary>
        /// Gets or Sets How to log the DateTime (utc and local)
        /// </summary>
        public DateTimeKindEnum DateTimeKind {
            get { return m_dateTimeKind; }
            set {
                try {
                    // The cast cannot fail, so the catch never changes the value; out-of-range
                    // values are kept.
                    m_dateTimeKind = (DateTimeKindEnum)value;
                }
                catch {
                    m_dateTimeKind = DateTimeKindEnum.utc;
                }
            }
        }

        /// <summary>
        /// Produces the layout DateTime for a given LoggingEvent
        /// </summary>
        /// <param name="loggingEvent">the event to layout</param>
        public virtual object Format(LoggingEvent loggingEvent) {
            // LookupProperty uses the key exactly as stored, and it is upper-cased on set. A
            // property stored under a mixed-case name is not found and gives null.
            object value = loggingEvent.LookupProperty(m_key);
            if (value is DateTime) {
                switch (m_dateTimeKind) {
                    case DateTimeKindEnum.local:
                        // Returned unchanged; no conversion to local time is applied.
                        return (DateTime)loggingEvent.LookupProperty(m_key);
                    case DateTimeKindEnum.utc:
                        // ToUniversalTime treats an Unspecified kind as local time.
                        return ((DateTime)loggingEvent.LookupProperty(m_key)).ToUniversalTime();
                    default:
                        // unspecified and any other value give the time as given.
                        return (DateTime)value;
                }
            }
            return null;
        }
    }
}
