/*
 * Exercises the instance-based Fentavan.LoggingImpl.Logging against log4net MemoryAppenders
 * configured from temporary XML files. Config writes or rewrites such a file at a given root
 * level. Events reads back what the single MemoryAppender of the object's repository has captured.
 * The first test covers repository naming, reloading on repeat calls, context values, the
 * unit-test appender and shutdown. The second covers loggers taken before configuration, the six
 * levels, property bags, formats and level checks.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Fentavan.LaR;
using Fentavan.Logging;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fentavan.Logging.Tests
{
    public class LoggingTests
    {
        /// <summary>
        /// Config fills {0} with the root level; the XML has no other braces, so string.Format
        /// leaves the rest as it is.
        /// </summary>
        private const string MemoryRoot =
            "<appender name='mem' type='log4net.Appender.MemoryAppender' />" +
            "<root><level value='{0}' /><appender-ref ref='mem' /></root>";

        private static FileInfo Config(string level, FileInfo file = null)
        {
            // With no file given, a new temp name is used. Passing an existing file overwrites it,
            // which is how a test changes a watched configuration, as in Config("WARN", first).
            file = file ?? new FileInfo(Path.Combine(Path.GetTempPath(), "fl_" + Guid.NewGuid().ToString("N") + ".config"));
            File.WriteAllText(file.FullName, "<log4net>" + string.Format(MemoryRoot, level) + "</log4net>");
            return file;
        }

        private static LoggingEvent[] Events(Fentavan.LoggingImpl.Logging logging)
        {
            return LoggerManager.GetRepository(logging.RepositoryName).GetAppenders().OfType<MemoryAppender>().Single().GetEvents();
        }

        // one repository per app/instance, watched, repeat calls reload the first file, context values, unit-test output, shutdown
        [Fact]
        public void ConfigureAndWatch_ContextValuesAndShutdown()
        {
            Fentavan.LoggingImpl.Logging logging = new Fentavan.LoggingImpl.Logging();
            string app = "App" + Guid.NewGuid().ToString("N");
            int changes = 0;
            // Counted with Interlocked because the event can be raised by the file watch on a
            // thread other than the test's.
            logging.ConfigurationChangedEvent += () => Interlocked.Increment(ref changes);
            // Set before ConfigureAndWatch; the later Warn event is expected not to carry EARLY,
            // so context set before configuration is not kept.
            logging.SetLoggingContext("early", 1);
            FileInfo first = Config("INFO");

            logging.ConfigureAndWatch(app, "A", first);
            Assert.Equal(app + "_A_logging", logging.RepositoryName);
            FentavanHierarchy hierarchy = (FentavanHierarchy)LoggerManager.GetRepository(logging.RepositoryName);
            Assert.Equal("INFO", hierarchy.Root.Level.Name);

            // The first file is rewritten to WARN, then a second call names instance B with an
            // ERROR file. The asserts expect the repository to stay app_A_logging with root at
            // WARN, so a repeat call reloads the first file and ignores its new arguments.
            Config("WARN", first);
            logging.ConfigureAndWatch(app, "B", Config("ERROR"));
            Assert.Equal("WARN", hierarchy.Root.Level.Name);
            Assert.Equal(app + "_A_logging", logging.RepositoryName);
            Assert.True(changes >= 1);

            logging.SetLoggingContext("station", "S1");
            logging.SetLoggingContext("line", "L1");
            // "LINE" removes the entry set as "line", and events carry STATION rather than
            // station, so context keys are handled in upper case.
            logging.RemoveLoggingContext("LINE");
            logging.GetLogger("ctx").Warn("with context");
            // Root is at WARN by now, so this Warn call yields exactly one event.
            LoggingEvent e = Events(logging).Single();
            Assert.Equal("S1", e.Properties["STATION"]);
            Assert.False(e.Properties.Contains("LINE"));
            Assert.False(e.Properties.Contains("EARLY"));

            logging.UnitTestAppenderActive = true;
            // Turning the flag on adds exactly one UnitTestAppender to root. It is switched off
            // again so that no extra appender remains.
            Assert.Single(hierarchy.Root.Appenders.ToArray(), a => a.GetType().Name == "UnitTestAppender");
            logging.UnitTestAppenderActive = false;

            // The appender is fetched before Shutdown so that its events can still be read
            // afterwards; the Error after shutdown must not add a second event.
            MemoryAppender memory = LoggerManager.GetRepository(logging.RepositoryName).GetAppenders().OfType<MemoryAppender>().Single();
            logging.Shutdown();
            logging.GetLogger("ctx").Error("after shutdown");
            Assert.Single(memory.GetEvents());
        }

        // loggers taken before configuration drop calls and write once configured; six levels, bags, formats, checks
        [Fact]
        public void Loggers_BeforeAndAfterConfiguration()
        {
            Fentavan.LoggingImpl.Logging logging = new Fentavan.LoggingImpl.Logging();
            // Both loggers are taken before any configuration. Calls on them are dropped until
            // ConfigureAndWatch runs, and after that the same objects write.
            ILogger early = logging.GetLogger("early.logger");
            LoggerExtended earlyExtended = logging.GetLoggerExtended(typeof(LoggingTests));
            Context bag = new Context();
            bag.Add("order", 7);
            early.Info("dropped");
            Assert.False(early.IsInfoEnabled());

            // At ALL every level passes, including Trace and Debug.
            logging.ConfigureAndWatch("App" + Guid.NewGuid().ToString("N"), "A", Config("ALL"));
            // Warn with only a bag gives an event whose message is null and whose properties come
            // from the bag (ORDER = 7).
            early.Warn(bag);
            early.Info("written");
            earlyExtended.Error(bag, "extended", new InvalidOperationException("boom"));

            LoggerExtended log = logging.GetLoggerExtended("late");
            log.Trace(bag, "trace");
            log.Debug("debug", new Exception("x"));
            log.FatalFormat(CultureInfo.InvariantCulture, "{0}-{1}", 1, 2);
            Assert.True(log.IsTraceEnabled());
            Assert.Equal("LATE", log.GetName());

            LoggingEvent[] events = Events(logging);
            // Six events in call order; the Info "dropped" call made before configuration is
            // absent.
            Assert.Equal(new[] { "WARN", "INFO", "ERROR", "TRACE", "DEBUG", "FATAL" }, events.Select(x => x.Level.Name));
            Assert.Null(events[0].MessageObject);
            Assert.Equal(7, events[0].Properties["ORDER"]);
            // Logger names are upper-cased: "early.logger" is stored as EARLY.LOGGER, and GetName
            // returns LATE.
            Assert.Equal("EARLY.LOGGER", events[1].LoggerName);
            Assert.Equal("extended", events[2].RenderedMessage);
            Assert.Equal("boom", events[2].ExceptionObject.Message);
            Assert.Equal(7, events[3].Properties["ORDER"]);
            Assert.Equal("1-2", events[5].RenderedMessage);

            ((FentavanHierarchy)LoggerManager.GetRepository(logging.RepositoryName)).Threshold = Level.Error;
            // Raising the hierarchy threshold to Error turns Warn off for this logger even though
            // root stays at ALL.
            Assert.False(log.IsWarnEnabled());
            Assert.True(log.IsErrorEnabled());
        }
    }
}
