/*
 * Checks the extra layout pieces against one shared logging event. The pieces are a converter that
 * prints only the properties whose keys match a regular expression, a converter that prints a
 * named property as a UTC date, and a time stamp layout that returns a DateTime in a chosen kind.
 */
using System;
using System.IO;
using log4net.Core;
using log4net.Layout;
using log4net.Repository;
using log4netExt.Layout;
using Xunit;

namespace log4netExt.Tests
{
    public class LayoutTests
    {
        private static LoggingEvent Event()
        {
            // A fresh repository name from a new GUID means repeated calls never reuse a name.
            ILoggerRepository repository = LoggerManager.CreateRepository("T" + Guid.NewGuid().ToString("N"));
            LoggingEvent e = new LoggingEvent(typeof(LayoutTests), repository, "L", Level.Info, "m", null);
            e.Properties["ORDER_ID"] = 7;
            e.Properties["ORDER_NAME"] = "x";
            e.Properties["USER"] = "bob";
            // The stamp is stored as local time converted from a UTC instant, so the UTC
            // assertions below pass only if the converters convert it back.
            e.Properties["STAMP"] = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc).ToLocalTime();
            return e;
        }

        // %propertyFiltered{regex}, %utcdate{PROPERTY} and the time stamp layout
        [Fact]
        public void ExtraLayoutsAndConverters()
        {
            LoggingEvent e = Event();
            ExtendedPatternLayout filtered = new ExtendedPatternLayout { ConversionPattern = "%propertyFiltered{^ORDER_}" };
            filtered.ActivateOptions();
            string text = filtered.Format(e);
            Assert.Contains("ORDER_ID=7", text);
            Assert.Contains("ORDER_NAME=x", text);
            // Only keys matching ^ORDER_ may appear, so USER must be left out entirely.
            Assert.DoesNotContain("USER", text);

            Assert.Equal("2020-05-06 07:08:09,000", new FentavanPatternLayout("%utcdate{STAMP}").Format(e));

            // Key is lowercase while the stored property is STAMP, so this passes only if the
            // lookup ignores case.
            FentavanTimeStampLayout stamp = new FentavanTimeStampLayout { Key = "stamp", DateTimeKind = FentavanTimeStampLayout.DateTimeKindEnum.utc };
            stamp.ActivateOptions();
            Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), stamp.Format(e));
            // With unspecified kind the value must come back exactly as stored, still in local
            // time.
            stamp.DateTimeKind = FentavanTimeStampLayout.DateTimeKindEnum.unspecified;
            Assert.Equal(e.Properties["STAMP"], stamp.Format(e));
        }
    }
}
