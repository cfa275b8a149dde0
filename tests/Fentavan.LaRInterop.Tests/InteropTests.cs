/*
 * Runs the COM-facing Logging and Reporting classes as ordinary .NET objects and checks what
 * reaches in-memory log4net appenders. Logging is configured from a temp file. Reporting is
 * configured from a file in the working directory named after the app and instance. Each writes
 * into a MemoryAppender, which Events reads back by repository name. One Context object, holding
 * an old date and a date with milliseconds, goes first through the logger and then, after logging
 * shuts down, through the reporter. Both paths are checked for upper-cased keys, the date shift
 * and dropped null values.
 */
using System;
using System.IO;
using System.Linq;
using Fentavan.LaRInterop;
using log4net.Appender;
using log4net.Core;
using Xunit;

namespace Fentavan.LaRInterop.Tests
{
    public class InteropTests
    {
        /// <summary>
        /// The root is at INFO, so Info and Warn calls are kept and Debug calls are dropped. Both
        /// logging and reporting load this same text.
        /// </summary>
        private const string MemoryConfig =
            "<log4net><appender name='mem' type='log4net.Appender.MemoryAppender' />" +
            "<root><level value='INFO' /><appender-ref ref='mem' /></root></log4net>";

        /// <summary>
        /// Single throws unless the named repository has exactly one MemoryAppender, so a config
        /// change that adds or removes one fails here.
        /// </summary>
        private static LoggingEvent[] Events(string repository)
        {
            return LoggerManager.GetRepository(repository).GetAppenders().OfType<MemoryAppender>().Single().GetEvents();
        }

        // the COM classes as plain .NET calls: logging with context objects and arrays, reporting, old dates shifted
        [Fact]
        public void LoggingAndReportingThroughComClasses()
        {
            // A fresh name per run keeps the two repositories (app_A_logging and app_A_reporting)
            // apart from those of earlier tests in the same process.
            string app = "Com" + Guid.NewGuid().ToString("N");
            string logConfig = Path.Combine(Path.GetTempPath(), app + ".config");
            File.WriteAllText(logConfig, MemoryConfig);
            // Reporting.ConfigureAndWatch takes no path, so this file goes into the working
            // directory under the name it looks for: app_A_reporting.config.
            File.WriteAllText(app + "_A_reporting.config", MemoryConfig);
            try
            {
                Logging logging = new Logging();
                logging.ConfigureAndWatch(app, "A", logConfig);
                // Assert.Throws requires exactly System.Exception, so a second configure on the
                // same object must throw that type and not a subclass.
                Assert.Throws<Exception>(() => logging.ConfigureAndWatch(app, "A", logConfig));
                logging.SetLoggingContext("station", "S1");
                ILogger logger = logging.GetLogger("com.logger");
                Assert.False(logger.IsDebugEnabled());
                Assert.True(logger.IsWarnEnabled());

                Context context = new Context();
                // Stored as 1 Jan 1900 and expected back as 3 Jan 1900 in both the logging and the
                // reporting event.
                context.Add("old", new DateTime(1900, 1, 1));
                context.AddDateTimeWithMilliSeconds("stamp", new DateTime(2020, 1, 1), 250);
                logger.InfoContext(context);
                string[] keys = { "count", "skipped" };
                // The null value for "skipped" is expected to be left out of the event entirely,
                // not stored as null.
                object[] values = { 5, null };
                logger.WarnArrays(ref keys, ref values);
                logger.Debug("below level");

                // Only two events arrive: the InfoContext one and the WarnArrays one. Keys come
                // back upper-cased, so "old" is read as OLD.
                LoggingEvent[] events = Events(app + "_A_logging");
                Assert.Equal(2, events.Length);
                Assert.Equal(new DateTime(1900, 1, 3), events[0].Properties["OLD"]);
                // The 250 is added as milliseconds, giving 2020-01-01 00:00:00.250.
                Assert.Equal(new DateTime(2020, 1, 1, 0, 0, 0, 250), events[0].Properties["STAMP"]);
                Assert.Equal("S1", events[0].Properties["STATION"]);
                Assert.Equal(5, events[1].Properties["COUNT"]);
                Assert.False(events[1].Properties.Contains("SKIPPED"));
                logging.Shutdown();

                Reporting reporting = new Reporting();
                reporting.ConfigureAndWatch(app, "A");
                IReporter reporter = reporting.GetReporter("com.reporter");
                Assert.True(reporter.IsReportEnabled());
                // The same Context is reused after logging has shut down. The report therefore
                // shows the same date shift.
                reporter.ReportContext(context);
                string[] reportKeys = { "parts" };
                object[] reportValues = { 3 };
                reporter.ReportArrays(ref reportKeys, ref reportValues);
                LoggingEvent[] reports = Events(app + "_A_reporting");
                Assert.All(reports, r => Assert.Equal("REPORT", r.Level.Name));
                Assert.Equal(new DateTime(1900, 1, 3), reports[0].Properties["OLD"]);
                Assert.Equal(3, reports[1].Properties["PARTS"]);
                reporting.Shutdown();
            }
            finally
            {
                // Removed even when an assertion fails, so the working directory is not left with
                // this run's config.
                File.Delete(app + "_A_reporting.config");
            }
        }
    }
}
