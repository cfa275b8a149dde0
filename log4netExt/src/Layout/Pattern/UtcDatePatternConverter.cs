namespace log4net.Layout.Pattern
{
    using System;
    using System.IO;

    using log4net.Core;
    using log4net.DateFormatter;
    using log4net.Util;

    /// <summary>
    /// Write the event date using the <see cref="DatePatternConverter.Option"/> specified format
    /// to <see cref="System.DateTime.ToUniversalTime()"/>.
    /// </summary>
    /// <remarks>
    /// The date is looked up in the event properties under the name given by the
    /// option and written in UTC.
    /// </remarks>
    internal class UtcDatePatternConverter : PatternLayoutConverter
    {
        /// <summary>
        /// ISO8601 formatter (the package's DatePatternConverter keeps its formatter internal).
        /// </summary>
        private readonly IDateFormatter m_dateFormatter = new Iso8601DateFormatter();

        /// <summary>
        /// Write the event date using the <see cref="DatePatternConverter.Option"/> specified format to UTC time.
        /// </summary>
        /// <param name="writer">The writer to write to.</param>
        /// <param name="loggingEvent">The event being logged.</param>
        /// <remarks>
        /// <para>
        /// Write the event date using the <see cref="DatePatternConverter.Option"/> specified format 
        /// to <see cref="System.DateTime.ToUniversalTime()"/>.
        /// </para>
        /// </remarks>
        protected override void Convert(TextWriter writer, LoggingEvent loggingEvent)
        {
            // Without an option naming a property, nothing is written.
            if (Option != null)
            {
                try
                {
                    // The option names an event property holding a DateTime. A missing property or
                    // a non-DateTime value throws here, so nothing is written and the error is
                    // logged.
                    var origDateTime = (DateTime)loggingEvent.LookupProperty(this.Option);
                    // ToUniversalTime treats a DateTime of Unspecified kind as local time.
                    m_dateFormatter.FormatDate(origDateTime.ToUniversalTime(), writer);
                }
                catch (Exception ex)
                {
                    LogLog.Error("DatePatternConverter: Error occurred while converting date.", ex);
                }
            }
        }
    }
}
