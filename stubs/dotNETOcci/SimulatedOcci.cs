// Stand-in for the native OCCI client library: the in-memory simulated OCCI servers. A run or a
// test defines servers, their items (with descriptions, properties and values) and event types,
// then sets values, raises events and tells a server to disconnect, reconnect or shut down. Data
// changes, events, session state and shutdown notices reach the client on the server's own thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using dotNETOcci.Dio;

namespace dotNETOcci.Simulation
{
    /// <summary>
    /// Registry of the simulated servers, found by host and server name (ignoring case).
    /// </summary>
    public static class SimulatedOcci
    {
        private static readonly List<SimulatedOcciServer> _Servers = new List<SimulatedOcciServer>();

        /// <summary>
        /// Defines (or replaces) a server. Without events the server description lacks
        /// OCCI_SERVER_DESC.OCCI_IO_DIO_EVENTS.
        /// </summary>
        public static SimulatedOcciServer DefineServer(string hostName, string serverName, OCCI_BYTE_ORDER byteOrder = OCCI_BYTE_ORDER.OCCI_BO_LITTLE, bool withEvents = true)
        {
            SimulatedOcciServer server = new SimulatedOcciServer(hostName, serverName, byteOrder, withEvents);
            lock (_Servers)
            {
                _Servers.RemoveAll(s => Matches(s, hostName, serverName));
                _Servers.Add(server);
            }
            return server;
        }

        public static SimulatedOcciServer Find(string hostName, string serverName)
        {
            lock (_Servers)
            {
                return _Servers.FirstOrDefault(s => Matches(s, hostName, serverName));
            }
        }

        private static bool Matches(SimulatedOcciServer server, string hostName, string serverName)
        {
            return string.Equals(server.HostName, hostName, StringComparison.OrdinalIgnoreCase) && string.Equals(server.ServerName, serverName, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// One simulated server.
    /// </summary>
    public sealed class SimulatedOcciServer
    {
        internal readonly object Sync = new object();
        internal readonly List<SimulatedItem> Items = new List<SimulatedItem>();
        internal readonly List<Session> Sessions = new List<Session>();
        internal readonly List<OCCI_EVENT_TYPE_DESC> EventTypes = new List<OCCI_EVENT_TYPE_DESC>();
        internal readonly List<OCCI_EVENT> History = new List<OCCI_EVENT>();
        private readonly BlockingCollection<Action> _Queue = new BlockingCollection<Action>();
        private uint _NextEventId = 1;

        internal SimulatedOcciServer(string hostName, string serverName, OCCI_BYTE_ORDER byteOrder, bool withEvents)
        {
            HostName = hostName;
            ServerName = serverName;
            ByteOrder = byteOrder;
            SupportsEvents = withEvents;
            IsConnected = true;
            Thread thread = new Thread(() =>
                {
                    foreach (Action action in _Queue.GetConsumingEnumerable())
                    {
                        try
                        {
                            action();
                        }
                        catch (Exception e)
                        {
                            System.Diagnostics.Trace.WriteLine("Simulated OCCI callback failed: " + e);
                        }
                    }
                });
            thread.IsBackground = true;
            thread.Name = "SimulatedOcci " + serverName;
            thread.Start();
        }

        public string HostName { get; private set; }
        public string ServerName { get; private set; }
        public OCCI_BYTE_ORDER ByteOrder { get; private set; }
        public bool SupportsEvents { get; private set; }
        public bool IsConnected { get; private set; }
        public bool IsShutdown { get; private set; }

        /// <summary>
        /// Defines an item; names are '.'-separated paths. The value is stored as the boxed type
        /// of the datatype (e.g. int for OCCI_DT_INT, OCCI_BLOB for OCCI_DT_BLOB).
        /// </summary>
        public void DefineItem(string name, OCCI_DATATYPE datatype, object value, OCCI_ITEM_RWFLAG rwflag = OCCI_ITEM_RWFLAG.OCCI_READWRITE_ITEM, uint countElements = 1, uint maxLen = 0, string description = null, params OCCI_ITEM_PROPERTY[] properties)
        {
            if (rwflag < OCCI_ITEM_RWFLAG.OCCI_READ_ITEM || rwflag > OCCI_ITEM_RWFLAG.OCCI_READWRITE_ITEM)
                throw new ArgumentOutOfRangeException("rwflag");
            lock (Sync)
            {
                if (FindItem(name) != null)
                    throw new ArgumentException("item " + name + " already defined", "name");
                SimulatedItem item = new SimulatedItem(this, (uint)Items.Count + 1, name, description ?? name, datatype, rwflag, countElements, maxLen, properties);
                if (!item.TrySet(value))
                    throw new ArgumentException("value does not fit " + datatype, "value");
                Items.Add(item);
            }
        }

        /// <summary>
        /// Builds an item property, e.g. Property("Offset", OCCI_DATATYPE.OCCI_DT_UINT, 4u).
        /// </summary>
        public static OCCI_ITEM_PROPERTY Property(string name, OCCI_DATATYPE datatype, object value)
        {
            return new OCCI_ITEM_PROPERTY { name = name, value = new OCCI_VALUE { datatype = datatype, value = value } };
        }

        public void SetValue(string name, object value)
        {
            lock (Sync)
            {
                if (!GetItem(name).TrySet(value))
                    throw new ArgumentException("value does not fit the item", "value");
            }
        }

        public object GetValue(string name)
        {
            lock (Sync)
            {
                return GetItem(name).CopyValue().value;
            }
        }

        public void SetQuality(string name, OCCI_MAJOR_QUALITY major, uint minor = 0)
        {
            lock (Sync)
            {
                SimulatedItem item = GetItem(name);
                item.Major = major;
                item.Minor = minor;
                item.Touch();
            }
        }

        public void DefineEventType(uint eventTypeId, string name, string description = null)
        {
            lock (Sync)
            {
                EventTypes.Add(new OCCI_EVENT_TYPE_DESC { event_type_id = eventTypeId, name = name, desc = description ?? name });
            }
        }

        /// <summary>
        /// Records a new active event and sends it to every session that subscribed its type.
        /// Category is one of OCCI_EVENT.OCCI_EVENT_CATEGORY_*; severity one of OCCI_SEVERITY_*.
        /// Returns the event id.
        /// </summary>
        public uint RaiseEvent(uint eventTypeId, uint category, OCCI_SEVERITY severity, string message, string source = null, bool acknowledgeRequired = true, params object[] values)
        {
            if (category < OCCI_EVENT.OCCI_EVENT_CATEGORY_ALARM || category > OCCI_EVENT.OCCI_EVENT_CATEGORY_MESSAGE)
                throw new ArgumentOutOfRangeException("category");
            if (severity < OCCI_SEVERITY.OCCI_SEVERITY_EMERGENCY || severity > OCCI_SEVERITY.OCCI_SEVERITY_NOTICE)
                throw new ArgumentOutOfRangeException("severity");
            lock (Sync)
            {
                OCCI_EVENT occiEvent = new OCCI_EVENT
                {
                    event_id = _NextEventId++,
                    event_type_id = eventTypeId,
                    category = category,
                    severity = severity,
                    msg = message,
                    source = source ?? ServerName,
                    acknowledge_required = acknowledgeRequired,
                    state = OCCI_IO_DIO_EVENTSTATE.OCCI_IO_DIO_EVENTSTATE_ACTIVE,
                    utc = DateTimeOffset.UtcNow,
                    values = values.Select(v => new OCCI_VALUE { datatype = SimulatedItem.DataTypeOf(v), value = v }).ToList()
                };
                History.Add(occiEvent);
                Publish(occiEvent);
                return occiEvent.event_id;
            }
        }

        public OCCI_IO_DIO_EVENTSTATE GetEventState(uint eventId)
        {
            lock (Sync)
            {
                return GetEvent(eventId).state;
            }
        }

        /// <summary>
        /// The comment given with the last acknowledge of an event.
        /// </summary>
        public string GetAcknowledgeComment(uint eventId)
        {
            lock (Sync)
            {
                GetEvent(eventId);
                string comment;
                return _AckComments.TryGetValue(eventId, out comment) ? comment : null;
            }
        }

        private readonly Dictionary<uint, string> _AckComments = new Dictionary<uint, string>();

        internal void AcknowledgeEvent(uint eventId, string comment)
        {
            lock (Sync)
            {
                OCCI_EVENT occiEvent = History.FirstOrDefault(e => e.event_id == eventId);
                if (occiEvent == null)
                    throw OcciError.Create(OCCI_ERROR_CODE.OCCI_ERR_NOT_FOUND, OCCI_ERROR_CATEGORY.OCCI_ERR_CATEGORY_AE, "no event " + eventId, "acknowledge_event");
                _AckComments[eventId] = comment;
                if (occiEvent.state == OCCI_IO_DIO_EVENTSTATE.OCCI_IO_DIO_EVENTSTATE_ACTIVE)
                {
                    occiEvent.state = OCCI_IO_DIO_EVENTSTATE.OCCI_IO_DIO_EVENTSTATE_ACKNOWLEDGED;
                    occiEvent.utc = DateTimeOffset.UtcNow;
                    Publish(occiEvent);
                }
            }
        }

        /// <summary>
        /// The connection to the server drops: sessions are told, calls fail with category DIO
        /// and data changes stop.
        /// </summary>
        public void Disconnect()
        {
            lock (Sync)
            {
                if (!IsConnected)
                    return;
                IsConnected = false;
                foreach (Session session in Sessions)
                {
                    ConnectionStatusCallback cb = session.connection_status_callback;
                    if (cb != null)
                        Post(cb.session_disconnected);
                }
            }
        }

        /// <summary>
        /// The connection (or a shut down server) is back: sessions are told and every group
        /// sends all its values again.
        /// </summary>
        public void Reconnect()
        {
            lock (Sync)
            {
                if (IsConnected && !IsShutdown)
                    return;
                IsConnected = true;
                IsShutdown = false;
                foreach (Session session in Sessions)
                {
                    foreach (Dio.Da.Group group in session.Groups)
                        group.ResendAll();
                    ConnectionStatusCallback cb = session.connection_status_callback;
                    if (cb != null)
                        Post(cb.session_reconnected);
                }
            }
        }

        /// <summary>
        /// The server shuts down: shutdown subscribers are told, calls fail and new connects are
        /// refused until Reconnect.
        /// </summary>
        public void Shutdown()
        {
            lock (Sync)
            {
                if (IsShutdown)
                    return;
                IsShutdown = true;
                foreach (Session session in Sessions)
                {
                    ShutdownSubscriber subscriber = session.Subscriber;
                    if (subscriber != null)
                        Post(subscriber.shutdown_notify);
                }
            }
        }

        internal Session Open(ShutdownSubscriber subscriber)
        {
            lock (Sync)
            {
                if (IsShutdown || !IsConnected)
                    throw OcciError.Create(OCCI_ERROR_CODE.OCCI_ERR_SERVER_NOT_AVAILABLE, OCCI_ERROR_CATEGORY.OCCI_ERR_CATEGORY_DIO, "server " + HostName + "/" + ServerName + " not available", "connect");
                Session session = new Session(this, subscriber);
                Sessions.Add(session);
                return session;
            }
        }

        internal void Post(Action action)
        {
            _Queue.Add(action);
        }

        internal SimulatedItem FindItem(string name)
        {
            return Items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.Ordinal));
        }

        private SimulatedItem GetItem(string name)
        {
            SimulatedItem item = FindItem(name);
            if (item == null)
                throw new KeyNotFoundException("no item " + name);
            return item;
        }

        private OCCI_EVENT GetEvent(uint eventId)
        {
            OCCI_EVENT occiEvent = History.FirstOrDefault(e => e.event_id == eventId);
            if (occiEvent == null)
                throw new KeyNotFoundException("no event " + eventId);
            return occiEvent;
        }

        private void Publish(OCCI_EVENT occiEvent)
        {
            if (IsShutdown || !IsConnected)
                return;
            foreach (Session session in Sessions)
            {
                Dio.Ev.Events events = session.EventsIfCreated;
                if (events != null)
                    events.Deliver(new[] { occiEvent });
            }
        }
    }

    /// <summary>
    /// One item of a simulated server.
    /// </summary>
    internal sealed class SimulatedItem
    {
        private static readonly Dictionary<OCCI_DATATYPE, Type> _Types = new Dictionary<OCCI_DATATYPE, Type>
            {
                { OCCI_DATATYPE.OCCI_DT_BOOL, typeof(bool) }, { OCCI_DATATYPE.OCCI_DT_CHAR, typeof(sbyte) },
                { OCCI_DATATYPE.OCCI_DT_UCHAR, typeof(byte) }, { OCCI_DATATYPE.OCCI_DT_SHORT, typeof(short) },
                { OCCI_DATATYPE.OCCI_DT_USHORT, typeof(ushort) }, { OCCI_DATATYPE.OCCI_DT_INT, typeof(int) },
                { OCCI_DATATYPE.OCCI_DT_UINT, typeof(uint) }, { OCCI_DATATYPE.OCCI_DT_LONG, typeof(long) },
                { OCCI_DATATYPE.OCCI_DT_ULONG, typeof(ulong) }, { OCCI_DATATYPE.OCCI_DT_FLOAT, typeof(float) },
                { OCCI_DATATYPE.OCCI_DT_REAL, typeof(double) }, { OCCI_DATATYPE.OCCI_DT_TIMESTAMP, typeof(DateTimeOffset) },
                { OCCI_DATATYPE.OCCI_DT_STRING, typeof(string) }, { OCCI_DATATYPE.OCCI_DT_WSTRING, typeof(string) },
                { OCCI_DATATYPE.OCCI_DT_BLOB, typeof(OCCI_BLOB) }
            };

        private readonly SimulatedOcciServer _Server;
        private readonly OCCI_ITEM_DESC _Description;
        private object _Value;

        internal SimulatedItem(SimulatedOcciServer server, uint handle, string name, string description, OCCI_DATATYPE datatype, OCCI_ITEM_RWFLAG rwflag, uint countElements, uint maxLen, IEnumerable<OCCI_ITEM_PROPERTY> properties)
        {
            _Server = server;
            _Description = new OCCI_ITEM_DESC { item_handle = handle, name = name, desc = description, datatype = datatype, rwflag = rwflag, count_elements = countElements, max_len = maxLen };
            Properties = (properties ?? new OCCI_ITEM_PROPERTY[0]).ToList();
            Major = OCCI_MAJOR_QUALITY.OCCI_QUALITY_GOOD;
        }

        internal uint Handle { get { return _Description.item_handle; } }
        internal string Name { get { return _Description.name; } }
        internal OCCI_DATATYPE DataType { get { return _Description.datatype; } }
        internal OCCI_ITEM_RWFLAG RwFlag { get { return _Description.rwflag; } }
        internal List<OCCI_ITEM_PROPERTY> Properties { get; private set; }
        internal OCCI_MAJOR_QUALITY Major { get; set; }
        internal uint Minor { get; set; }
        internal DateTimeOffset Utc { get; private set; }
        internal long Version { get; private set; }

        internal void Touch()
        {
            Utc = DateTimeOffset.UtcNow;
            Version++;
        }

        /// <summary>
        /// Stores the value converted to the datatype's boxed type; false if it does not convert
        /// (an empty value only fits OCCI_DT_EMPTY).
        /// </summary>
        internal bool TrySet(object value)
        {
            if (value == null && DataType != OCCI_DATATYPE.OCCI_DT_EMPTY)
                return false;
            try
            {
                _Value = Normalize(DataType, value);
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                return false;
            }
            Touch();
            return true;
        }

        internal OCCI_VALUE CopyValue()
        {
            return (OCCI_VALUE)new OCCI_VALUE { datatype = DataType, value = _Value }.Clone();
        }

        internal OCCI_ITEM_QUALITY CopyQuality()
        {
            return new OCCI_ITEM_QUALITY { major_quality = Major, minor_quality = Minor, utc = Utc };
        }

        internal OCCI_ITEM_DESC CopyDescription()
        {
            return new OCCI_ITEM_DESC { item_handle = _Description.item_handle, name = _Description.name, desc = _Description.desc, rwflag = _Description.rwflag, datatype = _Description.datatype, count_elements = _Description.count_elements, max_len = _Description.max_len };
        }

        private object Normalize(OCCI_DATATYPE datatype, object value)
        {
            if (value == null || datatype == OCCI_DATATYPE.OCCI_DT_EMPTY)
                return value;
            if (OCCI_VALUE.is_array_type(datatype))
            {
                OCCI_DATATYPE elementType = (OCCI_DATATYPE)((uint)datatype ^ OCCI_VALUE.OCCI_DT_MASK_ARRAY);
                Array source = value as Array;
                if (source == null || source is byte[] && elementType == OCCI_DATATYPE.OCCI_DT_BLOB)
                    source = new[] { value };
                Array result = Array.CreateInstance(_Types[elementType], source.Length);
                for (int i = 0; i < source.Length; i++)
                    result.SetValue(Normalize(elementType, source.GetValue(i)), i);
                return result;
            }
            if (datatype == OCCI_DATATYPE.OCCI_DT_BLOB)
            {
                OCCI_BLOB blob = value as OCCI_BLOB;
                if (blob != null)
                    return blob;
                byte[] data = value as byte[];
                if (data == null)
                    throw new InvalidCastException("blob needs byte[]");
                return new OCCI_BLOB { data = data, byte_order = _Server.ByteOrder };
            }
            if (datatype == OCCI_DATATYPE.OCCI_DT_TIMESTAMP)
            {
                if (value is DateTime)
                    return new DateTimeOffset((DateTime)value);
                return (DateTimeOffset)value;
            }
            if (OCCI_VALUE.is_string_type(datatype))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, _Types[datatype], CultureInfo.InvariantCulture);
        }

        internal static OCCI_DATATYPE DataTypeOf(object value)
        {
            if (value == null)
                return OCCI_DATATYPE.OCCI_DT_EMPTY;
            foreach (KeyValuePair<OCCI_DATATYPE, Type> pair in _Types)
            {
                if (pair.Value == value.GetType())
                    return pair.Key;
            }
            return OCCI_DATATYPE.OCCI_DT_EMPTY;
        }
    }
}
