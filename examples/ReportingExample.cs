/*
 * Writes a console-appender configuration under the file name the reporting setup looks for, then
 * configures reporting and sets a shift context. It reports one bag with a parts count through a
 * named reporter and shuts down. The config file is deleted in finally, even when reporting
 * throws.
 */
using System;
using System.IO;

namespace Examples
{
    /// <summary>
    /// Fentavan.Reporting: reports one context bag at the REPORT level to the console. The
    /// configuration is read from "&lt;app&gt;_&lt;instance&gt;_reporting.config" in the working directory.
    /// </summary>
    public static class ReportingExample
    {
        public static void Run(string[] args)
        {
            // "ReportingExample" and "1" here must match the application and instance passed to
            // ConfigureAndWatch below, or the file is not the one read.
            string configFile = "ReportingExample_1_reporting.config";
            // The layout prints the SHIFT and PARTS properties, which come from the context set
            // below and the reported bag.
            File.WriteAllText(configFile,
                "<log4net><appender name='console' type='log4net.Appender.ConsoleAppender'>" +
                "<layout type='log4net.Layout.PatternLayout'><conversionPattern value='%level %logger SHIFT=%property{SHIFT} PARTS=%property{PARTS} - %date%newline' /></layout></appender>" +
                "<root><level value='ALL' /><appender-ref ref='console' /></root></log4net>");
            try
            {
                Fentavan.Reporting.Reporting.ConfigureAndWatch("ReportingExample", "1");
                Fentavan.Reporting.Reporting.SetReportingContext("shift", "early");
                Fentavan.Reporting.IReporter reporter = Fentavan.Reporting.Reporting.GetReporter("press.counter");
                Fentavan.LaR.Context bag = new Fentavan.LaR.Context();
                bag.Add("parts", 42);
                reporter.Report(bag);
                // Shutdown stays inside try, so the file is deleted only after reporting has been
                // torn down.
                Fentavan.Reporting.Reporting.Shutdown();
            }
            finally
            {
                File.Delete(configFile);
            }
        }
    }
}
