/*
 * Runs the diagnose server over real WCF on loopback and talks to it through duplex channels, as a
 * framework viewer does. The tests check pushed and requested messages, culture switching,
 * translation, the server events that answer viewer requests, and journal sessions. Each test
 * starts a server under its own application name, opens channels with Connect, and aborts them in
 * a finally block before the server is disposed. The Viewer puts callbacks into blocking queues,
 * so the test thread can wait up to ten seconds for a push. The last three tests stay in process:
 * a serializer round trip, the translator cache and the reverse contract conversions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using MiveTra.Base.Services;
using Xunit;
using C = MiveTra.Connectors.Framework.Diagnose.Contracts;

namespace MiveTra.Connectors.Framework.Diagnose.Tests
{
    /// <summary>
    /// The diagnose server on loopback, reached by a framework viewer through its known address.
    /// </summary>
    public class DiagnoseServerTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the loopback redirect is in place before
        /// any server starts; the setting is static and stays for later tests.
        /// </summary>
        public DiagnoseServerTests()
        {
            // the host listens on loopback only (its default address carries the machine's name)
            Services.Host.BaseAddressFunc = lAppName => new UriBuilder(ServiceHostHelper.ServiceHostBaseAddress(lAppName)) { Host = "127.0.0.1" }.Uri;
        }

        /// <summary>
        /// UseSynchronizationContext = false keeps callbacks off any context of the blocked test
        /// thread. ConcurrencyMode.Multiple lets a push arrive while a call on the same channel is
        /// still running.
        /// </summary>
        [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
        private sealed class Viewer : C.IDiagnoseCallback, C.IJournalCallback
        {
            /// <summary>
            /// Diagnose pushes and journal pushes get separate queues because one Viewer serves
            /// both callback contracts.
            /// </summary>
            private readonly BlockingCollection<C.Message[]> _Changes = new BlockingCollection<C.Message[]>();
            private readonly BlockingCollection<C.Message[]> _Journal = new BlockingCollection<C.Message[]>();

            /// <summary>
            /// Each batch is turned into an array at once, so the test reads a fixed copy after the
            /// callback has returned.
            /// </summary>
            public void MessageChanges(IEnumerable<C.Message> changes) { _Changes.Add(changes.ToArray()); }
            public void NewStatusMessages(IEnumerable<C.Message> newMessages) { _Journal.Add(newMessages.ToArray()); }

            public C.Message[] NextChange() { return Take(_Changes); }
            public C.Message[] NextJournal() { return Take(_Journal); }

            private static C.Message[] Take(BlockingCollection<C.Message[]> lQueue)
            {
                C.Message[] lMessages;
                // Waits at most 10000 ms; on timeout the test fails with "no callback" instead of
                // hanging.
                Assert.True(lQueue.TryTake(out lMessages, 10000), "no callback");
                return lMessages;
            }
        }

        private static T Connect<T>(DiagnoseServer lServer, object lViewer, string lEndpoint)
        {
            // discovery does not run here: the viewer knows the address
            var lBase = lServer.BaseAddress.ToString().TrimEnd('/');
            // The InstanceContext sends callbacks on this channel to lViewer, and the binding is
            // the helper's high-quota binding with the host timeouts.
            var lFactory = new DuplexChannelFactory<T>(new InstanceContext(lViewer),
                ServiceHostHelper.DefaultBindingHighQuotas(BindingTimeouts.HostTimeouts), new EndpointAddress(lBase + "/" + lEndpoint));
            var lChannel = lFactory.CreateChannel();
            // Mono's listener takes one connection after the other: each is opened before the next
            ((ICommunicationObject)lChannel).Open();
            return lChannel;
        }

        /// <summary>
        /// Abort tears the channel down without a closing handshake, so cleanup does not wait on a
        /// faulted or busy channel.
        /// </summary>
        private static void Abort(object lChannel)
        {
            ((ICommunicationObject)lChannel).Abort();
        }

        /// <summary>
        /// Builds a server-side Message whose TextId is "T" plus the id: Alarm("m1") has TextId
        /// "Tm1", which Translating turns into "de:Tm1".
        /// </summary>
        private static Message Alarm(string lId, MessageState lState = MessageState.ActiveUnacknowledged)
        {
            return new Message { Id = lId, TextId = "T" + lId, ClassId = "C1", ClassCategory = MessageClassCategory.Error, State = lState, Priority = 1, SourceId = "S1" };
        }

        private static DiagnoseServer Translating(string lAppName)
        {
            var lServer = new DiagnoseServer(lAppName);
            // Each text id is answered with locale + ":" + id, so every translated text shows
            // which culture was asked for.
            lServer.GetLocalizedText += (s, e) => e.LocalizedText = e.TextIds.Select(id => e.Locale + ":" + id).ToArray();
            return lServer;
        }

        [Fact]
        public void HostPublishesMessagesToARegisteredViewer()
        {
            var lViewer = new Viewer();
            using (var lServer = Translating("DiagHostTest"))
            {
                // There is no base address until the server has started.
                Assert.Null(lServer.BaseAddress);
                lServer.SetMessage(Alarm("m0"));
                lServer.StartServer(false);
                // A second start while the server is running is rejected.
                Assert.Throws<ArgumentException>(() => lServer.StartServer(false));
                // Mono's service side does not match the replies of callbacks, so there a session takes
                // one push and then no further request: one viewer session watches, another one asks.
                var lWatcher = Connect<C.IDiagnose>(lServer, lViewer, "Diagnose");
                var lDiagnose = Connect<C.IDiagnose>(lServer, lViewer, "Diagnose");
                try
                {
                    // A new session starts in the culture "de".
                    Assert.Equal("de", lDiagnose.CurrentCulture());
                    lServer.SetMessages(new[] { Alarm("m1"), Alarm("m2", MessageState.ActiveAcknowledged) });
                    // registering pushes every active message (the start reset the earlier one), translated
                    lWatcher.RegisterCallback();
                    var lNew = lViewer.NextChange();
                    Assert.Equal(new[] { "m1", "m2" }, lNew.Select(m => m.Id));
                    Assert.Equal("de:Tm1", lNew[0].Text);
                    // ActiveUnacknowledged maps to Active | Unacknowledged, while the acknowledged
                    // m2 carries only Active.
                    Assert.Equal(C.MessageStates.Active | C.MessageStates.Unacknowledged, lNew[0].State);
                    Assert.Equal(C.MessageStates.Active, lNew[1].State);
                    Assert.All(lNew, m => Assert.Equal(C.MessageStateChanges.Active, m.StateChanges));

                    var lChanged = Alarm("m1");
                    lChanged.TextId = "Tx";
                    lChanged.Priority = 5;
                    // Setting an existing id replaces its text id and priority, so the next read
                    // shows "de:Tx" and priority 5.
                    lServer.SetMessage(lChanged);
                    lServer.ChangeState("m2", MessageState.ActiveUnacknowledged);
                    var lActive = lDiagnose.ActiveMessages().ToArray();
                    Assert.Equal("de:Tx", lActive[0].Text);
                    Assert.Equal(5, lActive[0].Priority);
                    Assert.Equal(C.MessageStates.Active | C.MessageStates.Unacknowledged, lActive[1].State);

                    // True when the session switches, false when it already uses that culture.
                    Assert.True(lDiagnose.ChangeCulture("en"));
                    Assert.False(lDiagnose.ChangeCulture("en"));
                    // Both messages are translated again for the session's new culture.
                    Assert.Equal(new[] { "en:Tx", "en:Tm2" }, lDiagnose.ActiveMessages().Select(m => m.Text));

                    lServer.Reset("m2");
                    Assert.Equal(new[] { "m1" }, lDiagnose.ActiveMessages().Select(m => m.Id));
                    // m1's class category is Error, so resetting the Warning category leaves it
                    // active.
                    lServer.ResetCategory(MessageClassCategory.Warning);
                    Assert.Single(lDiagnose.ActiveMessages());
                    lServer.ResetAll();
                    Assert.Empty(lDiagnose.ActiveMessages());
                }
                finally
                {
                    Abort(lWatcher);
                    Abort(lDiagnose);
                }

                lServer.StopServer();
                // Stopping clears the base address again.
                Assert.Null(lServer.BaseAddress);
                // a stopped server starts again
                lServer.StartServer(false, "DiagHostTest2");
                // A restart under a new application name ends the base address with that name.
                Assert.EndsWith("/DiagHostTest2", lServer.BaseAddress.ToString().TrimEnd('/'));
            }
        }

        [Fact]
        public void UntranslatedMessagesShowTheirTextIds()
        {
            var lViewer = new Viewer();
            // No GetLocalizedText handler is attached, so texts fall back to their text ids.
            using (var lServer = new DiagnoseServer("DiagNoTextTest"))
            {
                lServer.StartServer(false);
                lServer.SetMessage(Alarm("m1"));
                var lDiagnose = Connect<C.IDiagnose>(lServer, lViewer, "Diagnose");
                try
                {
                    Assert.Equal("Tm1", lDiagnose.ActiveMessages().Single().Text);
                    // the ids shown without an answer are not kept: a handler added later translates them
                    lServer.GetLocalizedText += (s, e) => e.LocalizedText = e.TextIds.Select(id => e.Locale + ":" + id).ToArray();
                    Assert.Equal("de:Tm1", lDiagnose.ActiveMessages().Single().Text);
                }
                finally
                {
                    Abort(lDiagnose);
                }
            }
        }

        [Fact]
        public void ViewerRequestsAreAnsweredThroughTheServerEvents()
        {
            // A unique data folder; HGPRODDATAPATH points there so files the server writes land in
            // it, and the old value is restored in the finally block.
            var lDataPath = Path.Combine(Path.GetTempPath(), "DiagTest" + Guid.NewGuid().ToString("N"));
            var lOldDataPath = Environment.GetEnvironmentVariable("HGPRODDATAPATH");
            Environment.SetEnvironmentVariable("HGPRODDATAPATH", lDataPath);
            var lViewer = new Viewer();
            // Handlers run on service threads, so they report through this queue and the test
            // waits on it with Take.
            var lEvents = new BlockingCollection<string>();
            using (var lServer = Translating("DiagEventTest"))
            {
                // Counts GetSources calls; the single read after two tree requests shows the
                // sources are read once and reused.
                int lSourceReads = 0;
                lServer.GetSources += (s, e) =>
                    {
                        lSourceReads++;
                        var lRoot = new Source { Id = "S0", TextId = "TS0", SourceClassId = "SC" };
                        lRoot.Childs.Add(new Source { Id = "S1", TextId = "TS1", SourceClassId = "SC" });
                        e.Sources = new[] { lRoot };
                    };
                lServer.GetSourceClasses += (s, e) => e.SourceClasses = new[] { new SourceClass { Id = "SC", TextId = "TSC" } };
                lServer.AcknowledgmentSelected += (s, e) => lEvents.Add("ack " + string.Join(",", e.MessageIds) + " " + e.AcknowledgmentId);
                // Every requested class is set to Warning, which the viewer then receives in place
                // of the category the message carries.
                lServer.GetMessageClasses += (s, e) => { foreach (var lClass in e.MessageClasses) lClass.ClassCategory = MessageClassCategory.Warning; };
                lServer.Causes += (s, e) =>
                    {
                        // Records modifier, locale, ids and the incoming cause name, or "-" when
                        // no causes were sent, as on a Get.
                        lEvents.Add(e.Modifier + " " + e.Locale + " " + string.Join(",", e.MessageIds) + " " + (e.CauseCollection == null ? "-" : e.CauseCollection.Single().Name));
                        e.CauseCollection = new[] { new Cause { Id = "c1", Name = "worn blade", RelatedMessageIds = e.MessageIds } };
                    };
                lServer.ModifyAdditionalParameters += (s, e) =>
                    {
                        var lImage = e.Parameters.Single();
                        // The image parameter arrives as a file path; its length on disk shows the
                        // 4 sent data bytes were written to a file.
                        lEvents.Add("modify " + e.MessageId + " " + File.ReadAllBytes((string)lImage.ValueParameter).Length);
                        e.ModifiesSuccessfully = new[] { true };
                    };
                lServer.ReadJournal += (s, e) =>
                    {
                        // Handle 7 marks this journal read, and the close events report it back.
                        e.Handle = 7;
                        e.Messages = new[] { Alarm("j1") };
                        e.LocalizedText = new[] { "journal " + e.Locale + " " + e.BatchSize };
                    };
                lServer.ReadJournalNext += (s, e) => { e.Messages = new Message[0]; e.LocalizedText = new string[0]; };
                lServer.ReadJournalClose += (s, e) => lEvents.Add("close " + e.Handle);

                lServer.StartServer(false);
                lServer.SetMessage(Alarm("m1"));
                var lDiagnose = Connect<C.IDiagnose>(lServer, lViewer, "Diagnose");
                var lJournal = Connect<C.IJournal>(lServer, lViewer, "Journal");
                try
                {
                    // The user name and comment are stored on the message; the event only gets the
                    // message ids and the acknowledgment id.
                    lDiagnose.UserAcknowledge(new C.UserAcknowledgeRequest { MessageIds = new[] { "m1" }, AcknowledgmentId = "a1", UserName = "anna", Comment = "done" });
                    Assert.Equal("ack m1 a1", Take(lEvents));
                    var lActive = lDiagnose.ActiveMessages().Single();
                    Assert.Equal("anna", lActive.AcknowledgingOperator);
                    Assert.Equal("done", lActive.LastAcknowledgingOperatorComment);

                    Assert.Equal(C.MessageClassCategory.Warning, lDiagnose.GetMessageClasses(new[] { "C1" }).Single().ClassCategory);

                    var lTree = lDiagnose.GetSourceTree();
                    Assert.Equal(new[] { "de:TS0", "de:TS1" }, lTree.Sources.Select(x => x.Name));
                    Assert.Equal("de:TSC", lTree.SourceClasses.Single().Name);
                    // "unknown" yields nothing, and m1's SourceId S1 finds the child node of the
                    // tree.
                    Assert.Equal(new[] { "S1" }, lDiagnose.GetSourceTreeData(new[] { "m1", "unknown" }).Select(x => x.Id));
                    Assert.Equal(1, lSourceReads);

                    Assert.Equal("worn blade", lDiagnose.GetCauses(new[] { "m1" }).Single().Name);
                    // A plain request raises Causes with the modifier Get and no cause collection,
                    // hence "-".
                    Assert.Equal("Get de m1 -", Take(lEvents));
                    lDiagnose.EditCauses(C.CauseModifier.Create, new[] { "m1" }, new[] { new C.Cause { Id = "c2", Name = "dust", RelatedMessageIds = new[] { "m1" }, Parameters = new C.Parameter[0] } });
                    Assert.Equal("Create de m1 dust", Take(lEvents));

                    var lResponse = lDiagnose.ModifyParameters(new[]
                        {
                            new C.ParameterList { MessageId = "m1", Parameters = new[] { new C.Parameter { Id = "p1", Type = C.ParameterType.Image, Value = "scan.png", Data = new byte[] { 1, 2, 3, 4 } } } }
                        });
                    Assert.True(lResponse.Single().ChangedSuccessful.Single());
                    Assert.Equal("modify m1 4", Take(lEvents));
                    // The image was saved as scan.png under GenericConnector in the data folder.
                    Assert.True(File.Exists(Path.Combine(lDataPath, "GenericConnector", "scan.png")));

                    var lRead = lJournal.ReadJournal(new C.ReadJournalRequest { BatchSize = 20 }).Single();
                    Assert.Equal("journal de 20", lRead.Text);
                    Assert.Empty(lJournal.ReadJournalNext());
                    lJournal.ReadJournalClose();
                    Assert.Equal("close 7", Take(lEvents));

                    // a journal read left open is closed after 10 s without a request
                    lJournal.ReadJournal(new C.ReadJournalRequest());
                    Assert.Equal("close 7", Take(lEvents, 20000));

                    // new journal entries are pushed to a registered journal viewer (its last request here)
                    lJournal.RegisterCallback();
                    lServer.NewJournalMessages(new[] { Alarm("j2") });
                    // The pushed journal entry is translated in the session culture "de".
                    Assert.Equal("de:Tj2", lViewer.NextJournal().Single().Text);
                }
                finally
                {
                    Abort(lDiagnose);
                    Abort(lJournal);
                    Environment.SetEnvironmentVariable("HGPRODDATAPATH", lOldDataPath);
                    // The folder exists only if the server wrote a file, so it is deleted only
                    // then.
                    if (Directory.Exists(lDataPath))
                        Directory.Delete(lDataPath, true);
                }
            }
        }

        /// <summary>
        /// Waits up to lTimeout ms for the next event and fails with "no event" if none arrives.
        /// </summary>
        private static string Take(BlockingCollection<string> lEvents, int lTimeout = 10000)
        {
            string lEvent;
            Assert.True(lEvents.TryTake(out lEvent, lTimeout), "no event");
            return lEvent;
        }

        [Fact]
        public void AcknowledgeFlagCrossesTheWire()
        {
            var lSerializer = new DataContractSerializer(typeof(C.Message));
            using (var lStream = new MemoryStream())
            {
                lSerializer.WriteObject(lStream, new C.Message { Id = "m1", State = C.MessageStates.Active | C.MessageStates.Acknowledge, StateChanges = C.MessageStateChanges.Acknowledge });
                // The stream is rewound so the reader starts at the first byte written.
                lStream.Position = 0;
                var lMessage = (C.Message)lSerializer.ReadObject(lStream);
                Assert.Equal(C.MessageStates.Active | C.MessageStates.Unacknowledged, lMessage.State);
                Assert.Equal(C.MessageStateChanges.Acknowledge, lMessage.StateChanges);
            }
        }

        [Fact]
        public void CachedNullTextIsATranslation()
        {
            using (var lServer = new DiagnoseServer("DiagNullTextTest"))
            {
                // "b" is answered with null, while other ids get "t:" plus the id.
                lServer.GetLocalizedText += (s, e) => e.LocalizedText = e.TextIds.Select(id => id == "b" ? null : "t:" + id).ToArray();
                var lCache = new Services.TranslatorCache(lServer, new Services.MessageManager(lServer));
                // The first call caches null for "b"; the second mixes that cached null with fresh
                // answers for "a" and "c", and the null stays instead of falling back to the id.
                lCache.GetTranslatedText("de", LocalizedType.Message, new[] { "b" });
                Assert.Equal(new[] { "t:a", null, "t:c" }, lCache.GetTranslatedText("de", LocalizedType.Message, new[] { "a", "b", "c" }));
            }
        }

        [Fact]
        public void ViewerContractsConvertBack()
        {
            // The reverse conversion maps the contract's LocalizableText back to the server's
            // parameter type.
            Assert.Equal(ParameterType.LocalizableText, Parameter.ConvertReverseParameter(new C.Parameter { Id = "p1", Type = C.ParameterType.LocalizableText }).Type);
            var lCause = Cause.ConvertReverseCauses(new[] { new C.Cause { Id = "c" } }).Single();
            // A contract cause without lists becomes one with empty related ids and parameters.
            Assert.Empty(lCause.RelatedMessageIds);
            Assert.Empty(lCause.ParameterList);
        }
    }
}
