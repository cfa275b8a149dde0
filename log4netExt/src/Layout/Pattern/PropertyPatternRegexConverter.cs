using System;
using System.IO;
using System.Text.RegularExpressions;
using log4net.Core;
using log4net.Repository;
using log4net.Util;
namespace log4net.Layout.Pattern
{
    /// <summary>
    /// Property pattern converter
    /// </summary>
    /// <remarks>
    /// <para>
    /// Writes out the properties whose names match the regular expression
    /// set in the <b>Option</b> property.
    /// </para>
    /// <para>
    /// If the <b>Option</b> is set to <c>null</c>
    /// then all the properties are written as key=value pairs.
    /// </para>
    /// </remarks>
    internal sealed class PropertyPatternRegexConverter : PatternLayoutConverter
    {
        private readonly OnlyOnceErrorHandler _ErrorHandler;

        public PropertyPatternRegexConverter()
        {
            _ErrorHandler = new OnlyOnceErrorHandler(nameof(PropertyPatternRegexConverter));
        }

        /// <summary>
        /// Write the property value to the output
        /// </summary>
        /// <param name="writer">The TextWriter to write to.</param>
        /// <param name="loggingEvent">The event being logged</param>
        /// <remarks>
        /// <para>
        /// Writes out the properties whose names match the regular expression
        /// set in the <b>Option</b> property.
        /// </para>
        /// <para>
        /// If the <b>Option</b> is set to <c>null</c>
        /// then all the properties are written as key=value pairs.
        /// </para>
        /// </remarks>
        protected override void Convert(TextWriter writer, LoggingEvent loggingEvent)
        {
            // The regex is built again for each event; an invalid pattern is reported once and
            // output falls back to every property.
            Regex searchPattern = null;
            try
            {
                // An empty Option is treated like null and writes all properties.
                if (!string.IsNullOrEmpty(Option))
                {
                    searchPattern = new Regex(Option);
                }
            }
            catch (Exception e)
            {
                _ErrorHandler.Error(string.Format("Unable to parse regex string '{0}'", Option), e);
            }

            if (searchPattern != null)
            {
                WriteDictionaryProperties(writer, loggingEvent.Repository, loggingEvent.GetProperties(), searchPattern);
            }
            else
            {
                PatternConverter.WriteDictionary(writer, loggingEvent.Repository, loggingEvent.GetProperties());
            }
        }


        private static void WriteDictionaryProperties(TextWriter writer, ILoggerRepository repository, System.Collections.IDictionary value, Regex regex)
        {
            WriteDictionaryProperties(writer, repository, value.GetEnumerator(), regex);
        }

        /// <summary>
        /// Writes matching entries as "{k1=v1, k2=v2}"; with no match the output is "{}".
        /// </summary>
        private static void WriteDictionaryProperties(TextWriter writer, ILoggerRepository repository, System.Collections.IDictionaryEnumerator value, Regex regex)
        {
            // {k1=v1, k2=v2}

            writer.Write("{");

            var first = true;
            while (value.MoveNext())
            {
                // Keys that are not strings are always skipped, since the regex can only test
                // text.
                var s = value.Key as string;
                if (s != null && regex.IsMatch(s))
                {
                    // The separator goes only before the second and later written entries, so
                    // skipped keys leave no stray comma.
                    if (first) { first = false; }
                    else { writer.Write(", "); }
                    WriteObject(writer, repository, value.Key);
                    writer.Write("=");
                    WriteObject(writer, repository, value.Value);
                }
            }
            writer.Write("}");
        }
    }
}
