using System;
using System.IO;

namespace Examples
{
    /// <summary>
    /// Fentavan.LaRInterop: the COM classes called as plain .NET: logs one event with a context property and
    /// reports one bag, both to the console. The reporting configuration is read from
    /// "&lt;app&gt;_&lt;instance&gt;_reporting.config" in the working directory.
    /// </summary>
    public static class LaRInteropExample
    {
        public static void Run(string[] args)
        {
            // The same text configures both logging and reporting. The pattern prints the STATION,
            // ORDER and PARTS properties of each event.
            const string console = "<log4net><appender name='console' type='log4net.Appender.ConsoleAppender'>" +
                "<layout type='log4net.Layout.PatternLayout'><conversionPattern value='%level %logger STATION=%property{STATION} ORDER=%property{ORDER} PARTS=%property{PARTS} - %message%newline' /></layout></appender>" +
                "<root><level value='ALL' /><appender-ref ref='console' /></root></log4net>";
            string logConfig = Path.Combine(Path.GetTempPath(), "LaRInteropExample.config");
            // The name is relative, so it resolves in the working directory. It must match the
            // "LaRInteropExample" and "1" passed to reporting.ConfigureAndWatch.
            string reportConfig = "LaRInteropExample_1_reporting.config";
            File.WriteAllText(logConfig, console);
            File.WriteAllText(reportConfig, console);
            try
            {
                Fentavan.LaRInterop.Logging logging = new Fentavan.LaRInterop.Logging();
                logging.ConfigureAndWatch("LaRInteropExample", "1", logConfig);
                logging.SetLoggingContext("station", "S1");
                Fentavan.LaRInterop.ILogger logger = logging.GetLogger("script.logger");
                Fentavan.LaRInterop.Context order = new Fentavan.LaRInterop.Context();
                order.Add("order", 4711);
                logger.WarnContext(order);
                // Logging is shut down before reporting is configured and used.
                logging.Shutdown();

                Fentavan.LaRInterop.Reporting reporting = new Fentavan.LaRInterop.Reporting();
                reporting.ConfigureAndWatch("LaRInteropExample", "1");
                Fentavan.LaRInterop.IReporter reporter = reporting.GetReporter("script.reporter");
                Fentavan.LaRInterop.Context bag = new Fentavan.LaRInterop.Context();
                bag.Add("parts", 42);
                reporter.ReportContext(bag);
                reporting.Shutdown();
            }
            finally
            {
                File.Delete(logConfig);
                File.Delete(reportConfig);
            }
        }
    }
}
