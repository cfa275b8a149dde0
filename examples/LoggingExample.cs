/*
 * Writes a log4net XML configuration with a rolling-file appender and a readable XML appender,
 * configures a logging instance from it, and logs three events: one plain, one with an order bag,
 * and one with an exception. It then pulls the events back through the XML appender and prints
 * them, shuts logging down and prints the rolling file. The order matters: the config file must
 * exist before ConfigureAndWatch, and the rolling file is read only after Shutdown.
 */
using System;
using System.IO;
using System.Linq;
using log4net.Appender;
using log4net.Core;
using log4net.Util;

namespace Examples
{
    /// <summary>
    /// Fentavan.Logging / log4netExt: logs a few events to a rolling file and an XML file, then reads
    /// them back through the XML appender (the XML file is emptied by reading).
    /// Argument: optional output folder (default: the temp folder).
    /// </summary>
    public static class LoggingExample
    {
        public static void Run(string[] args)
        {
            // The first argument, when given, picks the folder, and all three files are placed in
            // it.
            string folder = args.Length > 0 ? args[0] : Path.GetTempPath();
            string rollingFile = Path.Combine(folder, "LoggingExample.log");
            string xmlFile = Path.Combine(folder, "LoggingExample.xml");
            string configFile = Path.Combine(folder, "LoggingExample.config");
            // The root logger at ALL sends every event to both appenders. The rolling file is
            // capped at 1MB with two backups. Its layout prints the STATION property, which is the
            // same upper-case key the read-back below uses.
            File.WriteAllText(configFile,
                "<log4net>" +
                "<appender name='rolling' type='log4net.Appender.FentavanRollingFileAppender'><file value='" + rollingFile + "' />" +
                "<maximumFileSize value='1MB' /><maxSizeRollBackups value='2' />" +
                "<layout type='log4net.Layout.PatternLayout'><conversionPattern value='%date %-5level %logger %property{STATION} - %message%newline' /></layout></appender>" +
                "<appender name='xml' type='log4net.Appender.XmlReadableAppender'><file value='" + xmlFile + "' /></appender>" +
                "<root><level value='ALL' /><appender-ref ref='rolling' /><appender-ref ref='xml' /></root>" +
                "</log4net>");

            Fentavan.LoggingImpl.Logging logging = new Fentavan.LoggingImpl.Logging();
            // ConfigureAndWatch reads the file written just above, so it must come after
            // WriteAllText.
            logging.ConfigureAndWatch("LoggingExample", "1", new FileInfo(configFile));
            logging.SetLoggingContext("station", "S1");

            Fentavan.Logging.LoggerExtended logger = logging.GetLoggerExtended(typeof(LoggingExample));
            // The bag is passed only to the Warn call, so only that event carries the order value.
            Fentavan.LaR.Context order = new Fentavan.LaR.Context();
            order.Add("order", 4711);
            logger.Info("machine started");
            logger.Warn(order, "order delayed");
            logger.Error("spindle stopped", new InvalidOperationException("overheated"));

            ReadableAppenderAttachedImpl reader = new ReadableAppenderAttachedImpl();
            // Single() expects exactly one XmlReadableAppender in the repository and throws if the
            // configuration declared none or more than one.
            reader.AddAppender(LoggerManager.GetRepository(logging.RepositoryName).GetAppenders().OfType<XmlReadableAppender>().Single());
            foreach (LoggingEvent loggingEvent in reader.ReadEvents())
            {
                // Properties missing from an event come back as null and print as empty text.
                Console.WriteLine("{0:HH:mm:ss} {1,-5} {2} {3} ORDER={4} STATION={5}", loggingEvent.TimeStamp, loggingEvent.Level, loggingEvent.LoggerName,
                    loggingEvent.RenderedMessage, loggingEvent.Properties["ORDER"], loggingEvent.Properties["STATION"]);
            }
            // The rolling file is read only after Shutdown, so the printout follows logging's
            // teardown.
            logging.Shutdown();
            Console.WriteLine("rolling file: " + rollingFile);
            Console.Write(File.ReadAllText(rollingFile));
        }
    }
}
