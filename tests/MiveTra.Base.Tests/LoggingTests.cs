/*
 * Checks the logging wrapper built on log4net. LogManager.Init loads an XML config that routes
 * every level to an in-memory appender, and the test afterwards gathers the captured events from
 * all log4net repositories, keeping those whose logger name contains LoggingTests. Loggers are
 * fetched by type, optionally with a name extension, and context loggers attach the entries of a
 * Context bag to each event as properties.
 */
using System;
using System.IO;
using System.Linq;
using log4net.Appender;
using Level = log4net.Core.Level;
using MiveTra.Base.Logging;
using Xunit;

namespace MiveTra.Base.Tests
{
    public class LoggingTests
    {
        // Init from a file, typed and extended loggers, the context logger's bag, the
        // Debug(params object[]) form
        [Fact]
        public void InitGetLoggerAndContextLogger()
        {
            var file = System.IO.Path.Combine(TestFolder.Create(), "test.log4net");
            // The root level ALL lets Debug events reach the memory appender, which the Debug
            // assertion below relies on.
            File.WriteAllText(file, "<log4net><appender name='mem' type='log4net.Appender.MemoryAppender' />" +
                                    "<root><level value='ALL' /><appender-ref ref='mem' /></root></log4net>");
            LogManager.Init(file);
            Assert.Equal(file, LogManager.ConfigurationFile);

            ILogger logger = LogManager.GetLogger(typeof(LoggingTests));
            Assert.True(logger.IsEnabled(Category.Info));
            logger.WriteFormat(Category.Warn, "value {0}", 42);
            // The params form joins its arguments with spaces, so this logs 'call 7 x'.
            logger.Debug("call", 7, "x");
            // The extension '..ext' shows up as a trailing '.EXT' on the logger name, compared
            // without regard to case.
            Assert.EndsWith(".EXT", LogManager.GetLogger(typeof(LoggingTests), "..ext").Name, StringComparison.OrdinalIgnoreCase);

            IContextLogger contextLogger = LogManager.GetContextLogger(typeof(LoggingTests));
            var context = new Context();
            context.Add("station", "S1");
            contextLogger.Write(Category.Error, context, "with bag");
            // A null context is rejected with ArgumentNullException instead of being logged
            // without a bag.
            Assert.Throws<ArgumentNullException>(() => contextLogger.Info(null, "x"));

            var events = log4net.LogManager.GetAllRepositories().SelectMany(r => r.GetAppenders()).OfType<MemoryAppender>()
                .SelectMany(a => a.GetEvents()).Where(e => e.LoggerName.IndexOf("LoggingTests", StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            Assert.Contains(events, e => e.Level == Level.Warn && e.RenderedMessage == "value 42");
            Assert.Contains(events, e => e.Level == Level.Debug && e.RenderedMessage == "call 7 x");
            // The bag key 'station' is found as 'STATION' among the event properties.
            Assert.Contains(events, e => e.Level == Level.Error && e.RenderedMessage == "with bag" && "S1".Equals(e.Properties["STATION"]));
        }
    }
}
