/*
 * Tests three log4net extensions on hierarchies that Repo builds from XML, reading events back
 * through Repo.Memory. It checks a TraceSourceListener declared inside a logger, which bridges
 * TraceSources.Source into that logger and is detached or replaced when the configuration reloads.
 * It also covers LimitedFileSizeTraceListener's size-limited rolling and its writer mode, and
 * UnitTestAppender attachment driven by a hierarchy flag. The traced events reach the memory
 * appender with a delay, so the trace tests poll or sleep before asserting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Repository.Hierarchy;
using log4net.TraceListener;
using Xunit;

namespace log4netExt.Tests
{
    /// <summary>
    /// The XML names this type and its Source property, so they must stay public and static.
    /// </summary>
    public static class TraceSources
    {
        /// <summary>
        /// SourceLevels.All lets Information, Warning and Error events through to the listener.
        /// </summary>
        public static TraceSource Source { get; } = new TraceSource("l4nx", SourceLevels.All);
    }

    public class ListenerTests
    {
        // a <listener> in a logger bridges a TraceSource into the logger; a reload does not add it twice
        [Fact]
        public void TraceSourceListener_BridgesTraceSourceOncePerConfiguration()
        {
            string xml = Repo.MemoryRoot +
                "<logger name='trace'><listener type='log4net.Listener.TraceSourceListener'>" +
                "<traceSourceType value='log4netExt.Tests.TraceSources, log4netExt.Tests' /><propertyName value='Source' /></listener></logger>";
            FentavanHierarchy hierarchy = Repo.Create(xml);
            TraceSources.Source.TraceEvent(TraceEventType.Warning, 1, "from trace");
            // Polls for up to 50 × 100 ms = 5 s until the bridged event arrives.
            for (int i = 0; i < 50 && Repo.Memory(hierarchy).GetEvents().Length == 0; i++)
                Thread.Sleep(100);
            // Single means exactly one listener delivered the event.
            LoggingEvent first = Repo.Memory(hierarchy).GetEvents().Single();
            Assert.Equal("from trace", first.RenderedMessage);
            // The logger configured as 'trace' is expected to report TRACE.
            Assert.Equal("TRACE", first.LoggerName);
            // TraceEventType.Warning maps to log4net Warn.
            Assert.Equal(Level.Warn, first.Level);

            // Reloading the same XML must leave one listener, so only "again" appears, and only
            // once.
            FentavanXmlConfigurator.Configure(hierarchy, Repo.Write(xml));
            TraceSources.Source.TraceEvent(TraceEventType.Error, 2, "again");
            // A fixed wait, so that a duplicate delivered late would still be seen.
            Thread.Sleep(1000);
            Assert.Equal(new[] { "again" }, Repo.Memory(hierarchy).GetEvents().Select(e => e.RenderedMessage));

            // The new configuration lacks the logger, so its listener must be removed from the
            // source.
            FentavanXmlConfigurator.Configure(hierarchy, Repo.Write(Repo.MemoryRoot));
            TraceSources.Source.TraceEvent(TraceEventType.Error, 3, "detached");
            Thread.Sleep(1000);
            Assert.Empty(Repo.Memory(hierarchy).GetEvents());
        }

        // a trace without args (how .NET's TraceInformation(string) calls; Mono's is empty) is logged as it is
        [Fact]
        public void TraceSourceListener_LogsMessageWithoutArgs()
        {
            FentavanHierarchy hierarchy = Repo.Create(Repo.MemoryRoot +
                "<logger name='plain'><listener type='log4net.Listener.TraceSourceListener'>" +
                "<traceSourceType value='log4netExt.Tests.TraceSources, log4netExt.Tests' /><propertyName value='Source' /></listener></logger>");
            // A null args array means the braces must be logged literally rather than formatted.
            TraceSources.Source.TraceEvent(TraceEventType.Information, 0, "as {is}", null);
            for (int i = 0; i < 50 && Repo.Memory(hierarchy).GetEvents().Length == 0; i++)
                Thread.Sleep(100);
            Assert.Equal("as {is}", Repo.Memory(hierarchy).GetEvents().Single().RenderedMessage);
        }

        // the trace file keeps appending and is started anew once it reaches its size limit
        [Fact]
        public void LimitedFileSizeTraceListener_AppendsAndStaysUnderLimit()
        {
            string file = Repo.TempFile(".trace");
            LimitedFileSizeTraceListener listener = new LimitedFileSizeTraceListener(file);
            // The limit is 1024 bytes.
            listener.Attributes["MaxLogFileSize"] = "1024";
            listener.WriteLine("one");
            listener.WriteLine("two");
            Assert.Equal(new[] { "one", "two" }, File.ReadAllLines(file));
            // Indent level 1 puts four spaces before "three".
            listener.IndentLevel = 1;
            listener.Write("three");
            listener.IndentLevel = 0;
            // An empty WriteLine ends line three.
            listener.WriteLine("");
            Assert.Equal("    three", File.ReadAllLines(file)[2]);
            // 100 lines of 30 characters plus a newline come to about 3100 bytes, several times
            // the limit.
            for (int i = 0; i < 100; i++)
                listener.WriteLine(new string('x', 30));
            listener.Close();
            Assert.True(new FileInfo(file).Length <= 1024);
            // the full file is rolled into the backups, no line is lost
            Assert.Equal(103, new[] { file, file + ".1", file + ".2" }.Sum(f => File.ReadAllLines(f).Length));

            // a writer handed in stays open over several messages
            StringWriter writer = new StringWriter();
            // Writes go to the given writer, which stays open between messages.
            LimitedFileSizeTraceListener writerListener = new LimitedFileSizeTraceListener(writer);
            writerListener.WriteLine("a");
            writerListener.WriteLine("b");
            Assert.Equal("a" + Environment.NewLine + "b" + Environment.NewLine, writer.ToString());
        }

        // unit-test console output is attached to root and non-additive configured loggers only, and detached again
        [Fact]
        public void UnitTestAppender_AttachAndDetach()
        {
            FentavanHierarchy hierarchy = Repo.Create(Repo.MemoryRoot +
                "<logger name='solo' additivity='false'><appender-ref ref='mem' /></logger><logger name='shared' />");
            // Setting the flag attaches the appender to root and to non-additive configured
            // loggers.
            hierarchy.UnitTestAppenderActive = true;
            // Counts the UnitTestAppender instances on the named logger.
            Func<string, int> count = n => ((Logger)hierarchy.GetLogger(n)).Appenders.OfType<UnitTestAppender>().Count();
            Assert.Single(hierarchy.Root.Appenders.OfType<UnitTestAppender>());
            Assert.Equal(1, count("solo"));
            // 'shared' is additive and reaches root's appender through its parent, so it gets none
            // of its own.
            Assert.Equal(0, count("shared"));
            // Clearing the flag removes the appender from root and from 'solo'.
            hierarchy.UnitTestAppenderActive = false;
            Assert.Empty(hierarchy.Root.Appenders.OfType<UnitTestAppender>());
            Assert.Equal(0, count("solo"));
        }
    }
}
