/*
 * Tests OCCI event subscriptions, single and config-built, against a simulated OCCI server that
 * each test defines under its own unique name. Event handlers push what they receive into a
 * blocking queue, and Next takes from it with a timeout, so each test checks events in the order
 * they arrive. The tests cover history given on Init, filtering live events by type name,
 * acknowledging, including from inside a handler, the result codes for unreachable or unsuitable
 * servers, and resubscribing after the simulated session drops.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using dotNETOcci;
using dotNETOcci.Simulation;
using MiveTra.Base.Communication.Items.Config;
using MiveTra.Base.Communication.Items.Events;
using Xunit;

namespace MiveTra.Base.Communication.Items.Tests
{
    /// <summary>
    /// OCCI alarm/event subscriptions against the simulated OCCI server.
    /// </summary>
    public class EventTests
    {
        /// <summary>
        /// xUnit creates a fresh instance for each test, so every test gets its own server name and
        /// queue.
        /// </summary>
        private readonly string _Server = Test.UniqueName("ev");
        private readonly BlockingCollection<IOcciEventData> _Received = new BlockingCollection<IOcciEventData>();

        private IOcciEventData Next()
        {
            IOcciEventData data;
            // Waits at most 20 seconds, so a missing event fails the test with "no event" instead
            // of hanging.
            Assert.True(_Received.TryTake(out data, TimeSpan.FromSeconds(20)), "no event");
            return data;
        }

        private OcciProviderConfig Provider(string server)
        {
            return new OcciProviderConfig { Id = "Occi1", HostName = Test.Host, ServerName = server };
        }

        [Fact]
        public void SubscribeAcknowledgeAndReadHistory()
        {
            SimulatedOcciServer sim = SimulatedOcci.DefineServer(Test.Host, _Server);
            sim.DefineEventType(1, "Overheat");
            sim.DefineEventType(2, "Door");
            // This event is raised before any subscription exists. With the history flag passed as
            // true below, it is the first event received after Init.
            uint old = sim.RaiseEvent(1, OCCI_EVENT.OCCI_EVENT_CATEGORY_WARNING, OCCI_SEVERITY.OCCI_SEVERITY_WARNING, "warm", "Oven", true, 71.5);

            using (OcciEventSubscription subscription = new OcciEventSubscription(Provider(_Server), new[] { "Overheat" }, true))
            {
                subscription.EventsOccurred += (s, e) => { foreach (IOcciEventData d in e.Events) _Received.Add(d); };
                Assert.False(subscription.Init().HasErrors);
                // A second Init on a connected subscription gives a single AlreadyConnected
                // result.
                Assert.Equal(ResultCode.AlreadyConnected, subscription.Init().Results.Single().ErrorCode);

                IOcciEventData history = Next();
                Assert.Equal(old, history.EventId);
                Assert.Equal(EventCategory.Warning, history.Category);
                // Per these asserts the OCCI severities map to numbers: warning to 400, error to
                // 600, alert to 1000.
                Assert.Equal(400, history.Severity);
                Assert.Equal(71.5, history.Values.Single());
                Assert.Same(subscription, history.Subscription);

                // Type 2 ("Door") is not subscribed, so the next event received is the Overheat
                // alarm raised after it; this shows filtering by type name.
                sim.RaiseEvent(2, OCCI_EVENT.OCCI_EVENT_CATEGORY_MESSAGE, OCCI_SEVERITY.OCCI_SEVERITY_NOTICE, "door open");
                uint id = sim.RaiseEvent(1, OCCI_EVENT.OCCI_EVENT_CATEGORY_ALARM, OCCI_SEVERITY.OCCI_SEVERITY_ERROR, "hot", "Oven");
                IOcciEventData alarm = Next();
                Assert.Equal(id, alarm.EventId);
                Assert.Equal("Overheat", alarm.EventTypeName);
                Assert.Equal(EventCategory.Alarm, alarm.Category);
                Assert.Equal(EventState.Active, alarm.State);
                Assert.Equal(600, alarm.Severity);
                Assert.Equal("hot", alarm.Message);

                // The acknowledgement comes back as another event with the same id and state
                // Acknowledged, and the simulator stores the comment.
                subscription.AcknowledgeEvent(alarm, "seen");
                IOcciEventData acknowledged = Next();
                Assert.Equal(id, acknowledged.EventId);
                Assert.Equal(EventState.Acknowledged, acknowledged.State);
                Assert.Equal("seen", sim.GetAcknowledgeComment(id));

                // ReadHistory returns the earlier warning and then the alarm.
                Assert.Equal(new[] { old, id }, subscription.ReadHistory().Select(e => e.EventId).ToArray());
            }
        }

        [Fact]
        public void AcknowledgeFromInsideTheHandlerIsQueued()
        {
            SimulatedOcciServer sim = SimulatedOcci.DefineServer(Test.Host, _Server);
            sim.DefineEventType(1, "Overheat");
            // This constructor takes a single event name and no history flag.
            using (OcciEventSubscription subscription = new OcciEventSubscription(Provider(_Server), "Overheat"))
            {
                subscription.EventsOccurred += (s, e) =>
                    {
                        foreach (IOcciEventData d in e.Events)
                        {
                            _Received.Add(d);
                            // The state check keeps the Acknowledged notification that follows
                            // from being acknowledged again. The two Next calls show the
                            // acknowledgement made inside the handler still arrives as a later
                            // event.
                            if (d.State == EventState.Active)
                                subscription.AcknowledgeEvent(d);
                        }
                    };
                subscription.Init();
                uint id = sim.RaiseEvent(1, OCCI_EVENT.OCCI_EVENT_CATEGORY_ALARM, OCCI_SEVERITY.OCCI_SEVERITY_CRITICAL, "hot");
                Assert.Equal(EventState.Active, Next().State);
                Assert.Equal(EventState.Acknowledged, Next().State);
                Assert.Equal(OCCI_IO_DIO_EVENTSTATE.OCCI_IO_DIO_EVENTSTATE_ACKNOWLEDGED, sim.GetEventState(id));
            }
        }

        [Fact]
        public void InitFailsForUnknownServerAndServerWithoutEvents()
        {
            // Init against this server gives ProviderError, while a server name that was never
            // defined gives ServerNotAvailable.
            SimulatedOcci.DefineServer(Test.Host, _Server, OCCI_BYTE_ORDER.OCCI_BO_LITTLE, false);
            using (OcciEventSubscription noEvents = new OcciEventSubscription(Provider(_Server), "Overheat"))
            using (OcciEventSubscription unknown = new OcciEventSubscription(Provider(Test.UniqueName("none")), "Overheat"))
            {
                Assert.Equal(ResultCode.ProviderError, noEvents.Init().Results.Single().ErrorCode);
                Assert.Equal(ResultCode.ServerNotAvailable, unknown.Init().Results.Single().ErrorCode);
                // A subscription that never connected returns an empty history and throws
                // InvalidOperationException on acknowledge.
                Assert.Empty(unknown.ReadHistory());
                Assert.Throws<InvalidOperationException>(() => unknown.AcknowledgeEvent(null));
            }
        }

        [Fact]
        public void CollectionFromConfigResubscribesAfterReconnect()
        {
            SimulatedOcciServer sim = SimulatedOcci.DefineServer(Test.Host, _Server);
            sim.DefineEventType(7, "Overheat");
            // The second subscription is deactivated, so the collection built from this group
            // holds only one.
            string xml = Test.ConfigXml(Test.OcciInterface("Occi1", _Server), "",
                "<OcciEventMappings><OcciEventGroup name=\"Alarms\"><OcciEventSubscriptions>"
                + "<OcciEventSubscription interface=\"Occi1\"><OcciEvents><OcciEvent>Overheat</OcciEvent></OcciEvents></OcciEventSubscription>"
                + "<OcciEventSubscription interface=\"Occi1\" deactivated=\"true\"><OcciEvents><OcciEvent>Overheat</OcciEvent></OcciEvents></OcciEventSubscription>"
                + "</OcciEventSubscriptions></OcciEventGroup></OcciEventMappings>");
            ItemManagerConfig config = Test.Config(xml);
            using (OcciEventSubscriptionCollection collection = new OcciEventSubscriptionCollection(config, "Alarms"))
            {
                Assert.Single(collection);
                // A group name that is not in the config gives an empty collection.
                Assert.Empty(new OcciEventSubscriptionCollection(config, "Other"));
                BlockingCollection<bool> reconnected = new BlockingCollection<bool>();
                collection.SessionReconnected += (s, e) => reconnected.Add(true);
                collection.EventsOccurred += (s, e) => { foreach (IOcciEventData d in e.Events) _Received.Add(d); };
                Assert.False(collection.Init().HasErrors);

                // Dropping and restoring the session raises SessionReconnected. The alarm raised
                // after that still arrives, so the collection subscribed again.
                sim.Disconnect();
                sim.Reconnect();
                Assert.True(reconnected.TryTake(out _, TimeSpan.FromSeconds(20)));
                uint id = sim.RaiseEvent(7, OCCI_EVENT.OCCI_EVENT_CATEGORY_ALARM, OCCI_SEVERITY.OCCI_SEVERITY_ALERT, "hot");
                IOcciEventData data = Next();
                Assert.Equal(id, data.EventId);
                Assert.Equal(1000, data.Severity);
                sim.RaiseEvent(7, OCCI_EVENT.OCCI_EVENT_CATEGORY_ALARM, OCCI_SEVERITY.OCCI_SEVERITY_EMERGENCY, "burning");
                // Emergency gives a higher severity than alert.
                Assert.True(Next().Severity > data.Severity);
            }
        }
    }
}
