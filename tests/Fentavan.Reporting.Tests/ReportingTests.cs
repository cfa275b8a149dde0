/*
 * Drives the static Reporting entry point through one report cycle. ConfigXml builds a config with
 * a FileAppender and a MemoryAppender. The FileAppender's pattern prints the level, the logger and
 * the PARTS and SHIFT properties; the MemoryAppender is read directly. The test writes this config
 * as app_A_reporting.config in the working directory, where ConfigureAndWatch(app, "A") reads it.
 * It then rewrites the file to OFF and waits for the watch to apply the change.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Fentavan.LaR;
using Fentavan.Reporting;
using log4net.Appender;
using log4net.Core;
using Xunit;

namespace Fentavan.Reporting.Tests
{
    public class ReportingTests
    {
        private static string ConfigXml(string file, string level) =>
            "<log4net><appender name='file' type='log4net.Appender.FileAppender'><file value='" + file + "' />" +
            "<layout type='log4net.Layout.PatternLayout'><conversionPattern value='%level %logger PARTS=%property{PARTS} SHIFT=%property{SHIFT}%newline' /></layout></appender>" +
            "<appender name='mem' type='log4net.Appender.MemoryAppender' />" +
            "<root><level value='" + level + "' /><appender-ref ref='file' /><appender-ref ref='mem' /></root></log4net>";

        // configure from <app>_<inst>_reporting.config, report a bag at REPORT with reporting context values, watch for changes, shut down
        [Fact]
        public void ReportContextBag_WatchAndShutdown()
        {
            string app = "Rep" + Guid.NewGuid().ToString("N");
            string configFile = app + "_A_reporting.config";
            string reportFile = Path.Combine(Path.GetTempPath(), app + ".log");
            File.WriteAllText(configFile, ConfigXml(reportFile, "ALL"));
            int changes = 0;
            Reporting.ConfigurationChangedEvent += () => Interlocked.Increment(ref changes);
            try
            {
                Reporting.ConfigureAndWatch(app, "A");
                Reporting.SetReportingContext("shift", "early");
                Reporting.SetReportingContext("line", "L1");
                Reporting.RemoveReportingContext("LINE");
                IReporter reporter = Reporting.GetReporter("press.counter");
                Context bag = new Context();
                bag.Add("parts", 3);
                Assert.True(reporter.IsReportEnabled());
                // The reporter name comes back upper-cased: "press.counter" becomes PRESS.COUNTER.
                Assert.Equal("PRESS.COUNTER", reporter.GetName());
                reporter.Report(bag);

                MemoryAppender memory = LoggerManager.GetRepository(app + "_A_reporting").GetAppenders().OfType<MemoryAppender>().Single();
                LoggingEvent e = memory.GetEvents().Single();
                Assert.Equal("REPORT", e.Level.Name);
                Assert.Equal(3, e.Properties["PARTS"]);
                Assert.False(e.Properties.Contains("LINE"));

                File.WriteAllText(configFile, ConfigXml(reportFile, "OFF"));
                // The reload happens on the watcher's schedule. The loop polls at most 50 times
                // 100 ms (about 5 s) until reports are off and the change event has fired.
                for (int i = 0; i < 50 && (reporter.IsReportEnabled() || changes == 0); i++)
                    Thread.Sleep(100);
                Assert.False(reporter.IsReportEnabled());
                Assert.True(changes >= 1);

                Reporting.ClearReportingContext();
                Reporting.Shutdown();
                // Shutdown closes the FileAppender so its text can be read. The only line is the
                // report written before the switch to OFF. log4net's FileAppender appends by
                // default, so that line survives the reload. SHIFT shows the context value as set,
                // still in lower case.
                Assert.Equal("REPORT PRESS.COUNTER PARTS=3 SHIFT=early", File.ReadAllText(reportFile).Trim());
            }
            finally
            {
                File.Delete(configFile);
            }
        }
    }
}
