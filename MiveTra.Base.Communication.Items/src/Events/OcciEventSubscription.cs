/*
 * Subscribes to named event types on a remote OCCI server and passes each delivered batch on to
 * listeners. Init creates the Occi object, connects a session, checks that the server supports
 * events, maps the requested names to type ids, subscribes, and turns on delivery. The three
 * handles are stored in fields only after every step succeeds; otherwise the finally block
 * disposes them. Batches flow from InternalEventSink (the OCCI callback) to SinkEveventsOccurred,
 * which stamps each event with this subscription and its type name, then raises EventsOccurred.
 * Reconnect notices from EventConnectionStatus subscribe the stored ids again and raise
 * SessionReconnected, and Dispose detaches the handlers and releases events, session and Occi in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using dotNETOcci;
using dotNETOcci.Dio;
using dotNETOcci.Dio.Ev;
using MiveTra.Base.Logging;
using MiveTra.Base.Communication.Items.Config;

namespace MiveTra.Base.Communication.Items.Events
{
    using Events = dotNETOcci.Dio.Ev.Events;
    public sealed class OcciEventSubscription : IOcciEventSubscription
    {
        /// <summary>
        /// A single static logger is used by this class and by its nested classes.
        /// </summary>
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(OcciEventSubscription));
        /// <summary>
        /// A non-null _Occi is the "initialized" marker checked by Init, AcknowledgeEvent and
        /// ReadHistory. It is set together with _Session and _Events only at the end of a
        /// successful Init.
        /// </summary>
        private Occi _Occi;
        private Session _Session;
        private Events _Events;
        private EventConnectionStatus _ConnectionStatus;
        /// <summary>
        /// ThreadStatic gives each thread its own copy, so the flag is true only on the thread that
        /// is currently running SinkEveventsOccurred.
        /// </summary>
        [ThreadStatic]
        private static bool _CallbackFromOcci;

        /// <summary>
        /// Lets tests reach the sink and call events_occurred directly, without a server.
        /// </summary>
        internal InternalEventSink InternalEventSinkForTest
        {
            get { return _InternalEventSink; }
        }

        /// <summary>
        /// The chained constructor runs first and stores a one-element array. This check then runs
        /// and throws ArgumentNullException for both a null and an empty name.
        /// </summary>
        public OcciEventSubscription(OcciProviderConfig provider, string eventName)
            : this(provider, new[] { eventName })
        {
            if (string.IsNullOrEmpty(eventName))
            {
                throw new ArgumentNullException("eventName");
            }
        }

        public OcciEventSubscription(OcciProviderConfig provider, IEnumerable<string> eventNames)
            : this(provider, eventNames, false)
        {
        }

        /// <summary>
        /// Maps each subscribed event type id to its name. It is empty until Init fills it, and it
        /// is then read by SetEventTypeName and by the reconnect handler.
        /// </summary>
        private Dictionary<uint, string> _EventTypes = new Dictionary<uint, string>();
        private readonly InternalEventSink _InternalEventSink = new InternalEventSink();

        /// <summary>
        /// withHistory is stored and later passed to activate_event_occurred in Init.
        /// </summary>
        public OcciEventSubscription(OcciProviderConfig provider, IEnumerable<string> eventNames, bool withHistory)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            Provider = provider;
            if (eventNames == null)
            {
                throw new ArgumentNullException("eventNames");
            }
            EventNames = eventNames;
            WithHistory = withHistory;
        }

        public OcciProviderConfig Provider { get; private set; }
        public bool WithHistory { get; private set; }
        public IEnumerable<string> EventNames { get; private set; }

        /// <summary>
        /// OCCI failures come back as a SubscriptionResults with an error code rather than as an
        /// exception. Any other exception is logged and rethrown. Calling Init again after it
        /// succeeded returns AlreadyConnected without touching the connection.
        /// </summary>
        public SubscriptionResults Init()
        {
            try
            {
                if (_Occi != null)
                {
                    return new SubscriptionResults(
                        new SubscriptionResult(this, ResultCode.AlreadyConnected, "Subscription is already connected")
                    );
                }
                // The sink handler is attached before the connection exists so that no delivered
                // batch is missed; any attachment left by an earlier failed Init is removed first,
                // so it is attached only once. Dispose detaches it.
                _InternalEventSink.InternalEventOccured -= SinkEveventsOccurred;
                _InternalEventSink.InternalEventOccured += SinkEveventsOccurred;
                // The handles stay in locals until success; the finally block disposes whichever
                // ones are still non-null.
                Occi occi = null;
                Session session = null;
                Events events = null;

                // errorCode follows the current stage so the catch can report it. A failure in new
                // Occi or init gives ProviderError, a failing connect gives ServerNotAvailable,
                // and any failure after the capability check gives ProviderError again.
                ResultCode errorCode = ResultCode.ProviderError;
                try
                {
                    occi = new Occi();
                    occi.init();

                    errorCode = ResultCode.ServerNotAvailable;
                    // A new GUID string is passed as the third argument, so each Init call
                    // supplies a different value.
                    session = occi.distributed_io.connect(Provider.HostName, Provider.ServerName, Guid.NewGuid().ToString(), null);

                    var serverIdentification = Provider.HostName + "/" + Provider.ServerName;
                    // kind_of_io is a set of flags. The AND keeps only the events bit, and the
                    // result must equal that bit for the server to count as supporting events.
                    if ((session.description.kind_of_io & OCCI_SERVER_DESC.OCCI_IO_DIO_EVENTS) != OCCI_SERVER_DESC.OCCI_IO_DIO_EVENTS)
                    {
                        // This return does not throw. Because the locals were not cleared, the
                        // finally block still disposes the session and the Occi object.
                        return new SubscriptionResults(
                            new SubscriptionResult(this, ResultCode.ProviderError,
                                "Server (" + serverIdentification + ") not support events")
                        );
                    }

                    errorCode = ResultCode.ProviderError;
                    // SessionId is simply the hash code of the session object.
                    _ConnectionStatus = new EventConnectionStatus
                    {
                        SessionId = session.GetHashCode(),
                        ServerIdentification = serverIdentification
                    };
                    _ConnectionStatus.SessionReconnected += ConnectionStatusSessionReconnected;
                    // Registering the status object routes the session's disconnect and reconnect
                    // notifications to EventConnectionStatus.
                    session.connection_status_callback = _ConnectionStatus;

                    events = session.events;
                    // Delivered batches go to the sink, whose handler was attached above.
                    events.event_callback = _InternalEventSink;

                    // Names are matched ordinally, so the match is case-sensitive, and requested
                    // names the server does not list are dropped without notice. If the server
                    // lists the same id twice, ToDictionary throws ArgumentException. That is not
                    // an OcciException, so the outer catch logs and rethrows it.
                    _EventTypes = events.event_types
                        .Where(i => EventNames.Contains(i.name, StringComparer.Ordinal))
                        .ToDictionary(k => k.event_type_id, v => v.name);
                    // An empty map only logs a warning. The empty list is still subscribed and
                    // Init still reports success.
                    if(_EventTypes.Count == 0)
                    {
                        _Logger.WarnFormat("No event types to subscribe");
                    }
                    events.subscribe_events(_EventTypes.Keys.ToList());
                    events.activate_event_occurred(WithHistory);

                    // Ownership passes to the fields here; clearing the locals below stops the
                    // finally block from disposing the live handles.
                    _Occi = occi;
                    _Session = session;
                    _Events = events;

                    occi = null;
                    session = null;
                    events = null;
                    
                    return new SubscriptionResults(
                        new SubscriptionResult(this)
                    );
                }
                catch (OcciException e)
                {
                    _Logger.Error("A occi exception occurred", e);
                    return new SubscriptionResults(
                        new SubscriptionResult(this, errorCode, e.Message)
                    );
                }
                finally
                {
                    // Cleanup runs in reverse order of creation, and an OcciException here is
                    // logged so it does not replace the result being returned.
                    try
                    {
                        if (events != null) { events.Dispose(); }
                        if (session != null) { session.Dispose(); }
                        if (occi != null) { occi.Dispose(); }
                    }
                    catch (OcciException e)
                    {
                        _Logger.Error("Something wrong while Dispose", e);
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("Unhandled exception while Init", ex);
                throw;
            }
        }

        /// <summary>
        /// Runs when the session reports a reconnect. It sends the same stored id list to
        /// subscribe_events again before telling listeners, and relies on _Events having been set
        /// by a successful Init.
        /// </summary>
        private void ConnectionStatusSessionReconnected(object sender, EventArgs e)
        {
            _Events.subscribe_events(_EventTypes.Keys.ToList());
            var handler = SessionReconnected;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> SessionReconnected;

        /// <summary>
        /// Gets or sets an optional data object to pass through the event.
        /// This property is not used inside of this class
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Only events built by this class (OcciEventData) are accepted; anything else throws. When
        /// called from inside an EventsOccurred handler, the acknowledge runs on a new task that
        /// the caller does not wait for, so acknowledge_event is not called on the thread still
        /// inside OCCI's delivery callback.
        /// </summary>
        public void AcknowledgeEvent(IOcciEventData eventData, string comment = null)
        {
            if (_Occi == null)
            {
                throw new InvalidOperationException("This class is not initialized");
            }
            if (eventData == null)
            {
                throw new ArgumentNullException("eventData");
            }

            var occiEvent = eventData as OcciEventData;
            if (occiEvent == null)
            {
                throw new InvalidOperationException("This is not a OCCI event!");
            }
            if (_CallbackFromOcci)
            {
                Task.Factory.StartNew(() => _Events.acknowledge_event(eventData.EventId, comment));
            }
            else
            {
                _Events.acknowledge_event(eventData.EventId, comment);
            }
        }

        /// <summary>
        /// Never throws OcciException. It returns an empty list when not initialized, and a list
        /// containing only the events converted before the failure if OCCI fails. Events whose type
        /// id is not in _EventTypes are left out. A conversion failure such as an unknown severity
        /// is not caught and propagates.
        /// </summary>
        public IEnumerable<IOcciEventData> ReadHistory()
        {
            var occiEventhistoryData = new List<OcciEventData>();

            if (_Occi == null)
            {
                _Logger.ErrorFormat("Couldn't read history, because this class was not successfully initialized. Details: Host: {0}, ServerName: {1}",
                    Provider.HostName, Provider.ServerName);
                return occiEventhistoryData;
            }

            try
            {
                var occiEventHistory = _Events.read_history();
                foreach (var occiEvent in occiEventHistory)
                {
                    var occiEventdata = new OcciEventData(occiEvent, this);
                    if (SetEventTypeName(occiEventdata))
                    {
                        occiEventhistoryData.Add(occiEventdata);
                    }
                }
            }
            catch (OcciException e)
            {
                _Logger.Error("Something wrong while read_history", e);
            }
            return occiEventhistoryData;
        }

        public event EventHandler<EventSubscriptionEventArgs> EventsOccurred;


        /// <summary>
        /// An immutable snapshot of one OCCI event, converted to this library's enums and numbers.
        /// </summary>
        internal class OcciEventData : IOcciEventData
        {
            public OcciEventData(OCCI_EVENT occiEvent, OcciEventSubscription subscription)
            {
                // Values is never null: if there are no values, the result is an empty collection.
                if (occiEvent.values == null)
                {
                    Values = new Collection<object>();
                }
                else
                {
                    Values = new Collection<object>(
                        occiEvent.values.Select(i => (object)i.value).ToArray()
                    );
                }
                Category = ConvertCategory(occiEvent.category);
                AcknowledgeRequired = occiEvent.acknowledge_required;
                State = ConvertState(occiEvent.state);
                Severity = ConvertSeverity(occiEvent.severity);
                Message = occiEvent.msg;
                Source = occiEvent.source;
                UtcTime = occiEvent.utc;
                EventTypeId = occiEvent.event_type_id;
                EventId = occiEvent.event_id;
                // The sink passes null here; SinkEveventsOccurred replaces it with the owning
                // subscription before listeners see the event.
                Subscription = subscription;
            }

            /// <summary>
            /// The numbers rise in steps of 200 with the OCCI order, from Notice 200 to Emergency
            /// 1200. Any other severity throws, which aborts the whole batch being converted.
            /// </summary>
            private static ushort ConvertSeverity(OCCI_SEVERITY occiSeverity)
            {
                switch (occiSeverity)
                {
                    case OCCI_SEVERITY.OCCI_SEVERITY_EMERGENCY:
                        return 1200;
                    case OCCI_SEVERITY.OCCI_SEVERITY_ALERT:
                        return 1000;
                    case OCCI_SEVERITY.OCCI_SEVERITY_CRITICAL:
                        return 800;
                    case OCCI_SEVERITY.OCCI_SEVERITY_ERROR:
                        return 600;
                    case OCCI_SEVERITY.OCCI_SEVERITY_WARNING:
                        return 400;
                    case OCCI_SEVERITY.OCCI_SEVERITY_NOTICE:
                        return 200;
                    default:
                        throw new ArgumentOutOfRangeException("occiSeverity");
                }
            }

            /// <summary>
            /// Maps each OCCI event state one-to-one; an unknown state throws and aborts the batch
            /// being converted.
            /// </summary>
            private static EventState ConvertState(OCCI_IO_DIO_EVENTSTATE occiIoDioEventstate)
            {
                switch (occiIoDioEventstate)
                {
                    case OCCI_IO_DIO_EVENTSTATE.OCCI_IO_DIO_EVENTSTATE_NO:
                        return EventState.No;
                    case OCCI_IO_DIO_EVENTSTATE.OCCI_IO_DIO_EVENTSTATE_ACTIVE:
                        return EventState.Active;
                    case OCCI_IO_DIO_EVENTSTATE.OCCI_IO_DIO_EVENTSTATE_ACKNOWLEDGED:
                        return EventState.Acknowledged;
                    case OCCI_IO_DIO_EVENTSTATE.OCCI_IO_DIO_EVENTSTATE_TYPE_ACKNOWLEDGED:
                        return EventState.TypeAcknowledged;
                    case OCCI_IO_DIO_EVENTSTATE.OCCI_IO_DIO_EVENTSTATE_ALL_ACKNOWLEDGED:
                        return EventState.AllAcknowledged;
                    default:
                        throw new ArgumentOutOfRangeException("occiIoDioEventstate");
                }
            }

            /// <summary>
            /// The category is a raw number compared with the OCCI_EVENT constants. Any value other
            /// than alarm, warning or message throws.
            /// </summary>
            private static EventCategory ConvertCategory(uint category)
            {
                if (category == OCCI_EVENT.OCCI_EVENT_CATEGORY_ALARM)
                {
                    return EventCategory.Alarm;
                }
                if (category == OCCI_EVENT.OCCI_EVENT_CATEGORY_WARNING)
                {
                    return EventCategory.Warning;
                }
                if (category == OCCI_EVENT.OCCI_EVENT_CATEGORY_MESSAGE)
                {
                    return EventCategory.Message;
                }
                throw new ArgumentOutOfRangeException("category");
            }


            #region Implementation of IOcciEventData

            public uint EventId { get; private set; }

            public uint EventTypeId { get; private set; }

            /// <summary>
            /// Filled in by SetEventTypeName. It stays null when the type id is not in the
            /// subscription map.
            /// </summary>
            public string EventTypeName { get; internal set; }

            public DateTimeOffset UtcTime { get; private set; }

            public string Source { get; private set; }

            public string Message { get; private set; }

            public ushort Severity { get; private set; }

            public EventState State { get; private set; }

            public bool AcknowledgeRequired { get; private set; }

            public EventCategory Category { get; private set; }

            public Collection<object> Values { get; private set; }

            /// <summary>
            /// The internal setter lets SinkEveventsOccurred attach the subscription after the sink
            /// has built the event.
            /// </summary>
            public IOcciEventSubscription Subscription { get; internal set; }

            #endregion
        }

        /// <summary>
        /// Receives OCCI session state changes, logs them with the server identification, and
        /// raises the matching internal events.
        /// </summary>
        internal class EventConnectionStatus : ConnectionStatusCallback
        {
            internal int SessionId { get; set; }
            internal string ServerIdentification { get; set; }

            internal event EventHandler SessionDisconnected;

            internal event EventHandler SessionReconnected;

            /// <summary>
            /// A disconnect is logged as an error and a reconnect as a warning.
            /// </summary>
            public override void session_disconnected()
            {
                OcciEventSubscription._Logger.ErrorFormat("session_disconnected for {0}", ServerIdentification);
                var handler = SessionDisconnected;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }

            public override void session_reconnected()
            {
                OcciEventSubscription._Logger.WarnFormat("session_reconnected for {0}", ServerIdentification);
                var handler = SessionReconnected;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The object OCCI calls with delivered batches. It only converts events and forwards them;
        /// subscription lookup happens in the outer class.
        /// </summary>
        internal class InternalEventSink : EventCallback
        {
            internal EventHandler<EventSubscriptionEventArgs> InternalEventOccured;

            /// <summary>
            /// A null list throws. When no handler is attached, the batch is ignored without being
            /// converted.
            /// </summary>
            public override void events_occurred(IList<OCCI_EVENT> events)
            {
                if (events == null)
                {
                    throw new ArgumentNullException("events");
                }

                var handler = InternalEventOccured;
                if (handler != null)
                {
                    // The whole batch is converted before any handler runs, so one unconvertible
                    // event throws and no event from the batch is delivered.
                    var occiEvents = events.Select(i => new OcciEventData(i, null)).ToArray();

                    try
                    {
                        var args = new EventSubscriptionEventArgs(occiEvents);
                        handler(this, args);
                    }
                    catch (Exception e)
                    {
                        _Logger.Error(null, e);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the OCCI callback thread. The flag is set for the whole call, and the finally
        /// block clears it even if a handler throws.
        /// </summary>
        private void SinkEveventsOccurred(object sender, EventSubscriptionEventArgs e)
        {
            try
            {
                _CallbackFromOcci = true;
                var handler = EventsOccurred;
                if (handler != null)
                {
                    // OfType keeps only events built by the sink and drops anything else in the
                    // args.
                    var occiEvents = e.Events.OfType<OcciEventData>().ToArray();
                    foreach (var occiEvent in occiEvents)
                    {
                        occiEvent.Subscription = this;
                        // The return value is ignored here. Unlike ReadHistory, events with an
                        // unknown type id are still forwarded, with a null EventTypeName.
                        SetEventTypeName(occiEvent);
                    }

                    try
                    {
                        var args = new EventSubscriptionEventArgs(occiEvents);
                        handler(this, args);
                    }
                    catch (Exception ex)
                    {
                        _Logger.Error(null, ex);
                        throw;
                    }
                }
            }
            finally
            {
                _CallbackFromOcci = false;
            }
        }

        /// <summary>
        /// Returns true and sets EventTypeName when the id is in the subscription map; otherwise it
        /// returns false and leaves the event unchanged.
        /// </summary>
        private bool SetEventTypeName(OcciEventData occiEvent)
        {
            if (_EventTypes.ContainsKey(occiEvent.EventTypeId))
            {
                occiEvent.EventTypeName = _EventTypes[occiEvent.EventTypeId];
                return true;
            }

            return false;
        }


        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Handlers are detached first so no callback reaches this object during teardown, and
        /// delivery is deactivated before the events object is disposed. Each release has its own
        /// try, so one OcciException does not skip the rest. Setting each field to null makes a
        /// second Dispose skip it, and lets a later Init connect again because _Occi is then null.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_ConnectionStatus != null)
                {
                    _ConnectionStatus.SessionReconnected -= ConnectionStatusSessionReconnected;
                }
                if (_InternalEventSink != null)
                {
                    _InternalEventSink.InternalEventOccured -= SinkEveventsOccurred;
                }
                if (_Events != null)
                {
                    try
                    {
                        _Events.deactivate_event_occurred();
                    }
                    catch (OcciException e)
                    {
                        _Logger.Error("deactivate_event_occurred failed", e);
                    }

                    try
                    {
                        _Events.Dispose();
                    }
                    catch (OcciException e)
                    {
                        _Logger.Error("Exception while Events dispose", e);
                    }
                    _Events = null;
                }
                if (_Session != null)
                {
                    try
                    {
                        _Session.Dispose();
                    }
                    catch (OcciException e)
                    {
                        _Logger.Error("Exception while Session dispose", e);
                    }
                    _Session = null;
                }
                if (_Occi != null)
                {
                    try
                    {
                        _Occi.Dispose();
                    }
                    catch (OcciException e)
                    {
                        _Logger.Error("Exception while occi dispose", e);
                    }
                    _Occi = null;
                }
            }
        }
    }
}
