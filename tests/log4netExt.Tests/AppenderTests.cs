/*
 * Tests the custom log4net appenders end to end. Each test configures a FentavanHierarchy from XML
 * through Repo.Create and logs through loggers fetched by repository name. RollingXml and
 * RemoteXml build the appender and root sections. WithServer opens a .NET Remoting TCP channel on
 * loopback on a free port, with a server repository that hosts a
 * FentavanRemoteLoggingServerPlugin. Received polls that repository's memory appender until the
 * expected events have arrived. Each remoting test registers and unregisters its own channel, so
 * the channel and sink names both carry the port.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Plugin;
using log4net.Repository.Hierarchy;
using log4net.Util;
using Xunit;

namespace log4netExt.Tests
{
    public class AppenderTests
    {
        /// <summary>
        /// monitored is concatenated through bool.ToString, which writes "True" or "False" into the
        /// XML; locking names a nested type of FileAppender, such as MinimalLock or ExclusiveLock.
        /// </summary>
        private static string RollingXml(string file, bool monitored, string locking) =>
            "<appender name='roll' type='log4net.Appender.FentavanRollingFileAppender'>" +
            "<file value='" + file + "' /><useFentavanLogPath value='true' /><monitored value='" + monitored + "' />" +
            "<lockingModel type='log4net.Appender.FileAppender+" + locking + "' />" +
            "<layout type='log4net.Layout.PatternLayout'><conversionPattern value='%level %message%newline' /></layout></appender>" +
            "<root><level value='ALL' /><appender-ref ref='roll' /></root>";

        // rolling file written (no Fentavan log folder on this machine: File is kept); Monitored drops writes under ExclusiveLock
        [Fact]
        public void RollingFile_WritesUnlessMonitoredUnderExclusiveLock()
        {
            string file = Repo.TempFile(".log");
            FentavanHierarchy hierarchy = Repo.Create(RollingXml(file, false, "MinimalLock"));
            FentavanLogManager.GetLogger(hierarchy.Name, "roll").Info("written");
            // Shutdown closes the appenders, so the file is complete and released before it is
            // read.
            hierarchy.Shutdown();
            Assert.Equal("INFO written", File.ReadAllText(file).Trim());

            string monitoredFile = Repo.TempFile(".log");
            FentavanHierarchy monitored = Repo.Create(RollingXml(monitoredFile, true, "ExclusiveLock"));
            FentavanLogManager.GetLogger(monitored.Name, "roll").Info("dropped");
            monitored.Shutdown();
            // A missing file and an empty file both count as the write having been dropped.
            Assert.False(File.Exists(monitoredFile) && File.ReadAllText(monitoredFile).Length > 0);
        }

        // events written as XML are read back (with level and properties) and the file is emptied
        [Fact]
        public void XmlReadableAppender_ReadsEventsBackAndEmptiesFile()
        {
            string file = Repo.TempFile(".xml");
            FentavanHierarchy hierarchy = Repo.Create(
                "<appender name='xml' type='log4net.Appender.XmlReadableAppender'><file value='" + file + "' /></appender>" +
                "<root><level value='ALL' /><appender-ref ref='xml' /></root>");
            // ORDER rides on the event as a property and has to survive the XML round trip.
            PropertiesDictionary bag = new PropertiesDictionary();
            bag["ORDER"] = "4711";
            LoggerExtended log = FentavanLogManager.GetLoggerExtended(hierarchy.Name, "xml.reader");
            log.Warn(bag, "first", null);
            // Report logs at the REPORT level under the same logger name, which produces the
            // second event.
            ReportLogManager.GetLogger(hierarchy.Name, "xml.reader").Report(bag);

            // ReadEvents returns the events stored by the added appender and empties its file,
            // which is why the second call below returns none.
            ReadableAppenderAttachedImpl attached = new ReadableAppenderAttachedImpl();
            attached.AddAppender(hierarchy.GetAppenders().OfType<XmlReadableAppender>().Single());
            LoggingEvent[] events = attached.ReadEvents();

            Assert.Equal(2, events.Length);
            Assert.Equal("first", events[0].RenderedMessage);
            Assert.Equal(Level.Warn, events[0].Level);
            // The logger name comes back upper-cased even though "xml.reader" was requested.
            Assert.Equal("XML.READER", events[0].LoggerName);
            Assert.Equal("4711", events[0].Properties["ORDER"]);
            Assert.Equal("REPORT", events[1].Level.Name);
            Assert.Empty(attached.ReadEvents());
            hierarchy.Shutdown();
        }

        // events go through a .NET Remoting sink on 127.0.0.1 into the server's repository, filtered properties stripped
        [Fact]
        public void Remoting_SendsFilteredEventsToServerRepository()
        {
            WithServer((sink, server) =>
            {
                FentavanHierarchy client = Repo.Create(RemoteXml(sink, ""));
                PropertiesDictionary bag = new PropertiesDictionary();
                // TMP is in the propertyBlacklist that RemoteXml configures; KEEP is not.
                bag["TMP"] = "x";
                bag["KEEP"] = "y";
                FentavanLogManager.GetLoggerExtended(client.Name, "remote.logger").Error(bag, "over the wire", null);

                // Received waits at most about ten seconds (100 polls of 100 ms) for the event to
                // reach the server.
                LoggingEvent received = Received(server, 1).Single();
                Assert.Equal("over the wire", received.RenderedMessage);
                Assert.Equal("REMOTE.LOGGER", received.LoggerName);
                Assert.Equal("y", received.Properties["KEEP"]);
                Assert.Null(received.Properties["TMP"]);
                // The client adds a loggingPath property that starts with its host name in
                // brackets.
                Assert.StartsWith("[" + SystemInfo.HostName + "]", received.Properties["loggingPath"].ToString());
                // The server records the name of every logger that sent it events.
                Assert.Contains("REMOTE.LOGGER", server.RegisteredLogger.ToArray());
                client.Shutdown();
            });
        }

        // events the failover appender holds are sent first, filtered and host-prefixed like the current ones
        [Fact]
        public void Remoting_SendsStoredFailoverEventsFiltered()
        {
            WithServer((sink, server) =>
            {
                // The xml appender is passed to RemoteXml as inner, so the remote appender refers
                // to it as its failover store.
                FentavanHierarchy client = Repo.Create(
                    "<appender name='xml' type='log4net.Appender.XmlReadableAppender'><file value='" + Repo.TempFile(".xml") + "' /></appender>" +
                    RemoteXml(sink, "<appender-ref ref='xml' />"));
                LoggingEvent stored = new LoggingEvent(typeof(AppenderTests), client, "STORED", Level.Info, "stored", null);
                stored.Properties["TMP"] = "x";
                // Appended straight to the failover file without going through the remote
                // appender, so it sits there as a held event before any current logging.
                client.GetAppenders().OfType<XmlReadableAppender>().Single().DoAppend(stored);
                FentavanLogManager.GetLogger(client.Name, "remote.logger").Info("current");

                // Two events are awaited, and the stored one must arrive first, ahead of
                // "current".
                LoggingEvent received = Received(server, 2).First();
                Assert.Equal("stored", received.RenderedMessage);
                Assert.Null(received.Properties["TMP"]);
                Assert.StartsWith("[" + SystemInfo.HostName + "]", received.Properties["loggingPath"].ToString());
                client.Shutdown();
            });
        }

        /// <summary>
        /// With bufferSize 1 every event is sent as soon as it is logged, so the remoting tests
        /// never call Flush.
        /// </summary>
        private static string RemoteXml(string sink, string inner) =>
            "<appender name='remote' type='log4net.Appender.FentavanRemotingAppender'>" +
            "<sink value='" + sink + "' /><bufferSize value='1' />" + inner +
            "<propertyBlacklist><property value='TMP' /></propertyBlacklist></appender>" +
            "<root><level value='ALL' /><appender-ref ref='remote' /></root>";

        /// <summary>
        /// Polls every 100 ms, at most 100 times, and returns whatever has arrived; the callers'
        /// assertions check the count.
        /// </summary>
        private static LoggingEvent[] Received(FentavanHierarchy server, int count)
        {
            MemoryAppender memory = Repo.Memory(server);
            for (int i = 0; i < 100 && memory.GetEvents().Length < count; i++)
                Thread.Sleep(100);
            return memory.GetEvents();
        }

        /// <summary>Runs <paramref name="test"/> with the sink URL of a server repository behind a TcpChannel on 127.0.0.1.</summary>
        private static void WithServer(Action<string, FentavanHierarchy> test)
        {
            // Binding to port 0 lets the operating system choose a free port, which is read off
            // and released for the channel.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            IDictionary channelProperties = new Hashtable { ["port"] = port, ["bindTo"] = "127.0.0.1", ["machineName"] = "127.0.0.1", ["name"] = "l4nx" + port };
            TcpChannel channel = new TcpChannel(channelProperties, new BinaryClientFormatterSinkProvider(),
                new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full });
            ChannelServices.RegisterChannel(channel, false);
            try
            {
                FentavanHierarchy server = Repo.Create(Repo.MemoryRoot);
                string sinkName = "sink" + port;
                // The plugin publishes the server repository under sinkName, and the URL passed to
                // the test must end with the same name.
                server.PluginMap.Add(new FentavanRemoteLoggingServerPlugin(sinkName));
                test("tcp://127.0.0.1:" + port + "/" + sinkName, server);
                server.Shutdown();
            }
            finally
            {
                // Runs in finally so the channel is unregistered even if the test throws; the
                // server repository is shut down only when the test returns normally.
                ChannelServices.UnregisterChannel(channel);
            }
        }
    }
}
