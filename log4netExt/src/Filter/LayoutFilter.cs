using System;

using log4net.Core;
using log4net.Layout;
using log4net.Util;

namespace log4net.Filter
{
    /// <summary>
    /// This Filter extends the StringMatchFilter. Unlike the StringMatchFilter this 
    /// Filter allows string matching with Layouts instead of std LogEvent-properties.
    /// </summary>
    public class LayoutFilter : StringMatchFilter
    {
        private IRawLayout m_layout;
        private string m_internalConversionPattern;

        /// <summary>
        /// The layout that this filter uses to format the log event
        /// into a string.
        /// </summary>
        /// <value>
        /// The layout that this filter uses to format the log event
        /// into a string.
        /// </value>
        public IRawLayout Layout
        {
            get { return m_layout; }
            set { m_layout = value; }
        }

        /// <summary>
        /// The conversion pattern this filter is created from.
        /// </summary>
        /// <value>
        /// The conversion pattern this filter is created from.
        /// </value>
        public string InternalConversionPattern
        {
            get { return m_internalConversionPattern; }
            set { m_internalConversionPattern = value; }
        }

        /// <summary>
        /// Decide whether the string formatted by the <see cref="Layout"/> matches.
        /// </summary>
        /// <param name="loggingEvent">The <see cref="LoggingEvent"/> to decide upon</param>
        /// <returns>The decision of the filter: Allowed to log or not</returns>
        /// <remarks>
        /// <para>
        /// If the formatted string matches the regular expression or contains the string to match,
        /// <see cref="FilterDecision.Accept"/> or <see cref="FilterDecision.Deny"/> is returned
        /// depending on AcceptOnMatch, otherwise it returns <see cref="FilterDecision.Neutral"/>.
        /// </para>
        /// </remarks>
        public override FilterDecision Decide(LoggingEvent loggingEvent)
        {
            if (loggingEvent == null)
            {
                throw new ArgumentNullException("loggingEvent");
            }

            // Without a layout there is nothing to match against, so the filter stays neutral and
            // leaves the decision to later filters in the chain.
            if (m_layout == null)
            {
                return FilterDecision.Neutral;
            }

            // Matching runs on the layout output, not the raw message. The result may be any
            // object; it is turned into a string on the next line.
            object formatted = m_layout.Format(loggingEvent);

            // Requires the event to carry a repository. Its renderer map converts the layout
            // result into the string that is matched.
            string toMatch = loggingEvent.Repository.RendererMap.FindAndRender(formatted);

            // Neutral when rendering yields null or when neither a string nor a regex is
            // configured.
            if (toMatch == null || (m_stringToMatch == null && m_regexToMatch == null))
            {
                return FilterDecision.Neutral;
            }

            // A configured regex takes precedence; StringToMatch is only consulted when no regex
            // is set.
            if (m_regexToMatch != null)
            {
                if (!m_regexToMatch.Match(toMatch).Success)
                {
                    // The message is not accepted, filter says we have no opinion
                    return FilterDecision.Neutral;
                }

                if (m_acceptOnMatch)
                {
                    // Filter says accept this message
                    return FilterDecision.Accept;
                }
                else
                {
                    // Filter says deny this message
                    return FilterDecision.Deny;
                }

            }
            else if (m_stringToMatch != null)
            {
                // Case-sensitive substring test. The match string may appear anywhere in the
                // formatted output.
                if (toMatch.IndexOf(m_stringToMatch) == -1)
                {
                    // The message is not accepted, filter says we have no opinion
                    return FilterDecision.Neutral;
                }

                if (m_acceptOnMatch)
                {
                    // Filter says accept this message
                    return FilterDecision.Accept;
                }
                else
                {
                    // Filter says deny this message
                    return FilterDecision.Deny;
                }
            }
            else
            {
                return FilterDecision.Neutral;
            }
        }
    }
}
