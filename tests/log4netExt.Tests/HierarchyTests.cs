/*
 * Tests FentavanHierarchy and the configurator and log managers built on it. Most tests create a
 * hierarchy from XML through Repo.Create, log through loggers fetched by repository name, and read
 * the events from the memory appender that Repo.Memory returns for the MemoryRoot configuration.
 * The tests show that logger names are stored upper-cased, that REPORT is in the level map, and
 * that a reconfiguration resets the loggers the new XML no longer names.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using log4net;
using log4net.Config;
using log4net.Core;
using log4net.Repository.Hierarchy;
using log4net.Util;
using Xunit;

namespace log4netExt.Tests
{
    public class HierarchyTests
    {
        // upper-cased names, REPORT level, loggers a new configuration no longer names are reset
        [Fact]
        public void Hierarchy_UpperCasesNames_KnowsReport_ResetsUnusedLoggers()
        {
            // Logger a.b gets level WARN, additivity off and an appender of its own, so a reset
            // shows in all three.
            string xml = Repo.MemoryRoot +
                "<appender name='other' type='log4net.Appender.MemoryAppender' />" +
                "<logger name='a.b' additivity='false'><level value='WARN' /><appender-ref ref='other' /></logger>";
            FentavanHierarchy hierarchy = Repo.Create(xml);

            Logger logger = (Logger)hierarchy.GetLogger("a.b");
            Assert.Equal("A.B", logger.Name);
            // Exists finds the logger whatever the case of the name, because names are stored
            // upper-cased.
            Assert.Same(logger, hierarchy.Exists("A.b"));
            Assert.Equal(FentavanLevel.Report, hierarchy.LevelMap["REPORT"]);
            Assert.Equal(Level.Warn, logger.Level);
            Assert.Single(logger.Appenders.ToArray());
            Assert.Contains(logger, hierarchy.GetXmlConfiguredLoggers());

            // The new XML names only the root, so a.b loses its appender and level and gets
            // additivity back.
            FentavanXmlConfigurator.Configure(hierarchy, Repo.Write(Repo.MemoryRoot));

            Assert.Empty(logger.Appenders.ToArray());
            Assert.Null(logger.Level);
            Assert.True(logger.Additivity);
            Assert.DoesNotContain(logger, hierarchy.GetXmlConfiguredLoggers());
        }

        // a watched file is reloaded after a change and ConfigurationChanged is raised; remote loggers register once
        [Fact]
        public void ConfigureAndWatch_ReloadsChangedFile_AndRegistersLoggersOnce()
        {
            string name = "T" + Guid.NewGuid().ToString("N");
            // Created directly instead of through Repo.Create, so the handler is attached before
            // the first configuration is loaded.
            FentavanHierarchy hierarchy = (FentavanHierarchy)LoggerManager.CreateRepository(name, typeof(FentavanHierarchy));
            // MemoryRoot sets the root level to ALL; the replacement gives INFO instead.
            FileInfo file = Repo.Write(Repo.MemoryRoot.Replace("ALL", "INFO"));
            int changes = 0;
            hierarchy.ConfigurationChanged += (s, e) => Interlocked.Increment(ref changes);

            FentavanXmlConfigurator.ConfigureAndWatch(hierarchy, file);
            Assert.Equal(Level.Info, hierarchy.Root.Level);
            // Loading the file the first time already raises ConfigurationChanged once.
            Assert.Equal(1, changes);

            Repo.Write(Repo.MemoryRoot.Replace("ALL", "ERROR"), file);
            // The watcher reloads after a delay, so the test polls for up to about five seconds
            // until both the new level and a second change event have appeared.
            for (int i = 0; i < 50 && (hierarchy.Root.Level != Level.Error || changes < 2); i++)
                Thread.Sleep(100);
            Assert.Equal(Level.Error, hierarchy.Root.Level);
            // At least two, since one write may trigger more than one reload.
            Assert.True(changes >= 2);

            FentavanXmlConfigurator.RegisterLogger(name, "remote.Logger");
            // The second call differs only in case and adds nothing, leaving a single upper-cased
            // entry.
            FentavanXmlConfigurator.RegisterLogger(name, "REMOTE.LOGGER");
            Assert.Equal(new object[] { "REMOTE.LOGGER" }, hierarchy.RegisteredLogger.ToArray());
        }

        // property bag and repository properties reach the event (bag wins); Trace and REPORT levels
        [Fact]
        public void LogWithPropertyBag_AndReport()
        {
            FentavanHierarchy hierarchy = Repo.Create(Repo.MemoryRoot);
            // APP comes only from the repository; SHARED is set in both places to show that the
            // bag value wins.
            hierarchy.Properties["APP"] = "repo";
            hierarchy.Properties["SHARED"] = "repo";
            PropertiesDictionary bag = new PropertiesDictionary();
            bag["SHARED"] = "bag";

            LoggerExtended log = FentavanLogManager.GetLoggerExtended(hierarchy.Name, "x.y");
            // Names that differ only in case return the same LoggerExtended instance.
            Assert.Same(log, FentavanLogManager.GetLoggerExtended(hierarchy.Name, "X.Y"));
            log.Info(bag, "hello", null);
            // Trace without a bag still receives the repository's APP property.
            log.Trace("trace");
            ReportLogManager.GetLogger(hierarchy.Name, "rep").Report(bag);

            LoggingEvent[] events = Repo.Memory(hierarchy).GetEvents();
            Assert.Equal(3, events.Length);
            Assert.Equal("hello", events[0].RenderedMessage);
            Assert.Equal("repo", events[0].Properties["APP"]);
            Assert.Equal("bag", events[0].Properties["SHARED"]);
            Assert.Equal(Level.Trace, events[1].Level);
            Assert.Equal("repo", events[1].Properties["APP"]);
            Assert.Equal(FentavanLevel.Report, events[2].Level);
            Assert.Equal("REP", events[2].LoggerName);

            // With the threshold at Emergency, REPORT is disabled; setting All enables it again.
            hierarchy.Threshold = Level.Emergency;
            Assert.False(ReportLogManager.GetLogger(hierarchy.Name, "rep").IsReportEnabled);
            hierarchy.Threshold = Level.All;
            Assert.True(ReportLogManager.GetLogger(hierarchy.Name, "rep").IsReportEnabled);
        }

        // the 1-, 2- and 3-argument format forms of the ILog carry the repository properties too
        [Fact]
        public void FormatForms_CarryRepositoryProperties()
        {
            FentavanHierarchy hierarchy = Repo.Create(Repo.MemoryRoot);
            hierarchy.Properties["STATION"] = "S1";
            ILog log = FentavanLogManager.GetLogger(hierarchy.Name, "fmt");
            // Each call renders its arguments joined together; for example "{0}{1}{2}" with 1, 2
            // and 3 gives "123".
            log.DebugFormat("{0}", 1);
            log.InfoFormat("{0}{1}", 1, 2);
            log.WarnFormat("{0}{1}{2}", 1, 2, 3);
            log.ErrorFormat("{0}", 1);
            log.FatalFormat("{0}{1}", 1, 2);

            LoggingEvent[] events = Repo.Memory(hierarchy).GetEvents();
            Assert.Equal(new[] { "1", "12", "123", "1", "12" }, events.Select(e => e.RenderedMessage));
            Assert.All(events, e => Assert.Equal("S1", e.Properties["STATION"]));
        }
    }
}
