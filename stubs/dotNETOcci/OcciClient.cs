// Stand-in for the native OCCI client library: the managed client API (Occi, DistributedIo,
// Session, DataAccess, Group, Events and the callback base classes) and the two value classes the
// wrapper lacks. Every call is answered by the in-memory simulated servers of
// dotNETOcci.Simulation.SimulatedOcci; callbacks run on the simulated server's own thread.
using System;
using System.Collections.Generic;
using System.Linq;
using dotNETOcci.Dio;
using dotNETOcci.Simulation;

namespace dotNETOcci
{
    /// <summary>
    /// One alarm, warning or message of a server.
    /// </summary>
    public class OCCI_EVENT
    {
        public static UInt32 OCCI_EVENT_CATEGORY_ALARM = 1;
        public static UInt32 OCCI_EVENT_CATEGORY_WARNING = 2;
        public static UInt32 OCCI_EVENT_CATEGORY_MESSAGE = 3;

        public IList<OCCI_VALUE> values { get; set; }
        public UInt32 category { get; set; }
        public bool acknowledge_required { get; set; }
        public OCCI_IO_DIO_EVENTSTATE state { get; set; }
        public OCCI_SEVERITY severity { get; set; }
        public String msg { get; set; }
        public String source { get; set; }
        public DateTimeOffset utc { get; set; }
        public UInt32 event_type_id { get; set; }
        public UInt32 event_id { get; set; }

        internal OCCI_EVENT Copy()
        {
            OCCI_EVENT copy = (OCCI_EVENT)MemberwiseClone();
            copy.values = values == null ? null : values.Select(v => (OCCI_VALUE)v.Clone()).ToList();
            return copy;
        }
    }

    /// <summary>
    /// Description of the server a session is connected to.
    /// </summary>
    public class OCCI_SERVER_DESC
    {
        /// <summary>
        /// Flag in kind_of_io: the server delivers events.
        /// </summary>
        public static UInt32 OCCI_IO_DIO_EVENTS = 0x0002;

        public OCCI_BYTE_ORDER byte_order { get; set; }
        public UInt32 kind_of_io { get; set; }
    }

    /// <summary>
    /// Library entry.
    /// </summary>
    public sealed class Occi : IDisposable
    {
        private readonly DistributedIo _DistributedIo = new DistributedIo();

        public void init()
        {
        }

        public DistributedIo distributed_io
        {
            get { return _DistributedIo; }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Builds the OcciException the library raises.
    /// </summary>
    internal static class OcciError
    {
        internal static OcciException Create(OCCI_ERROR_CODE code, OCCI_ERROR_CATEGORY category, string info, string function)
        {
            return new OcciException(code, category, info, function, "SimulatedOcci", 0);
        }
    }
}

namespace dotNETOcci.Dio
{
    public abstract class ShutdownSubscriber
    {
        public abstract void shutdown_notify();
    }

    public abstract class ConnectionStatusCallback
    {
        public abstract void session_disconnected();

        public abstract void session_reconnected();
    }

    public sealed class DistributedIo
    {
        public void init(IList<OCCI_POLICY> policies)
        {
        }

        /// <summary>
        /// Opens a session on a defined server; an unknown or shut down server throws
        /// OCCI_ERR_SERVER_NOT_AVAILABLE (category DIO).
        /// </summary>
        public Session connect(String host, String server, String client_name, ShutdownSubscriber subscriber)
        {
            SimulatedOcciServer simulatedServer = SimulatedOcci.Find(host, server);
            if (simulatedServer == null)
                throw OcciError.Create(OCCI_ERROR_CODE.OCCI_ERR_SERVER_NOT_AVAILABLE, OCCI_ERROR_CATEGORY.OCCI_ERR_CATEGORY_DIO, "no server " + host + "/" + server, "connect");
            return simulatedServer.Open(subscriber);
        }
    }

    public sealed class Session : IDisposable
    {
        internal readonly SimulatedOcciServer Server;
        internal readonly ShutdownSubscriber Subscriber;
        internal readonly List<Da.Group> Groups = new List<Da.Group>();
        private readonly Da.DataAccess _DataAccess;
        private Ev.Events _Events;
        internal bool Closed;

        internal Session(SimulatedOcciServer server, ShutdownSubscriber subscriber)
        {
            Server = server;
            Subscriber = subscriber;
            _DataAccess = new Da.DataAccess(this);
        }

        public ConnectionStatusCallback connection_status_callback { get; set; }

        public Da.DataAccess data_access
        {
            get { return _DataAccess; }
        }

        public OCCI_SERVER_DESC description
        {
            get
            {
                return new OCCI_SERVER_DESC { byte_order = Server.ByteOrder, kind_of_io = Server.SupportsEvents ? OCCI_SERVER_DESC.OCCI_IO_DIO_EVENTS : 0 };
            }
        }

        public Ev.Events events
        {
            get
            {
                lock (Server.Sync)
                {
                    if (_Events == null)
                        _Events = new Ev.Events(this);
                    return _Events;
                }
            }
        }

        internal Ev.Events EventsIfCreated
        {
            get { return _Events; }
        }

        /// <summary>
        /// Throws the exception the library gives for a session whose server is shut down or
        /// disconnected.
        /// </summary>
        internal void CheckUsable(string function)
        {
            if (Closed)
                throw new ObjectDisposedException("Session");
            if (Server.IsShutdown)
                throw OcciError.Create(OCCI_ERROR_CODE.OCCI_ERR_SERVER_SHUTDOWN, OCCI_ERROR_CATEGORY.OCCI_ERR_CATEGORY_DIO, "server is shut down", function);
            if (!Server.IsConnected)
                throw OcciError.Create(OCCI_ERROR_CODE.OCCI_ERR_SERVER_DISCONNECTED, OCCI_ERROR_CATEGORY.OCCI_ERR_CATEGORY_DIO, "server is disconnected", function);
        }

        public void Dispose()
        {
            Da.Group[] groups;
            lock (Server.Sync)
            {
                if (Closed)
                    return;
                Closed = true;
                groups = Groups.ToArray();
                Server.Sessions.Remove(this);
            }
            foreach (Da.Group group in groups)
                group.Dispose();
        }
    }
}

namespace dotNETOcci.Dio.Da
{
    public abstract class GroupCallback
    {
        public abstract void data_change(IList<uint> group_indexes, IList<OCCI_VALUE> item_values, bool all_qualities_good, IList<OCCI_ITEM_QUALITY> item_qualities);

        public abstract void async_read_completed(UInt32 invoke_handle, IList<uint> group_indexes, IList<OCCI_VALUE> item_values, bool all_qualities_good, IList<OCCI_ITEM_QUALITY> item_qualities, OcciException error);

        public abstract void async_write_completed(UInt32 invoke_handle, IList<uint> group_indexes, bool all_items_good, IList<OCCI_ITEM_ERROR> item_errors, OcciException error);
    }

    public sealed class DataAccess
    {
        private readonly Session _Session;

        internal DataAccess(Session session)
        {
            _Session = session;
        }

        public IList<OCCI_ITEM_DESC> item_descriptions
        {
            get
            {
                lock (_Session.Server.Sync)
                {
                    _Session.CheckUsable("item_descriptions");
                    return _Session.Server.Items.Select(i => i.CopyDescription()).ToList();
                }
            }
        }

        /// <summary>
        /// Errors and the group's item descriptions are parallel to item_names; an unknown name
        /// gets OCCI_ERR_ITEM_ID_NOT_FOUND and an empty description. The update rate is taken
        /// from a required OCCI_PO_DA_UPDATE_RATE policy.
        /// </summary>
        public Group create_group(String name, IList<string> item_names, IList<OCCI_POLICY> policies, out IList<OCCI_ITEM_ERROR> item_errors)
        {
            uint rate = 0;
            foreach (OCCI_POLICY policy in policies ?? new List<OCCI_POLICY>())
            {
                if (policy.id == OCCI_POLICY.OCCI_PO_DA_UPDATE_RATE && policy.level == OCCI_POLICY_LEVEL.OCCI_POLICY_REQUIRED && policy.value != null && policy.value.datatype == OCCI_DATATYPE.OCCI_DT_UINT)
                    rate = (uint)policy.value.value;
            }
            lock (_Session.Server.Sync)
            {
                _Session.CheckUsable("create_group");
                SimulatedItem[] slots = item_names.Select(n => _Session.Server.FindItem(n)).ToArray();
                item_errors = slots.Select(s => new OCCI_ITEM_ERROR
                {
                    error_code = s == null ? OCCI_ITEM_ERRORCODE.OCCI_ERR_ITEM_ID_NOT_FOUND : OCCI_ITEM_ERRORCODE.OCCI_ERR_SUCCESS,
                    reason = s == null ? "item not found" : string.Empty
                }).ToList();
                Group group = new Group(_Session, slots, item_names, rate);
                _Session.Groups.Add(group);
                return group;
            }
        }

        public IList<OCCI_ITEM_PROPERTY_SET> get_item_properties(IList<uint> item_handles, out IList<OCCI_ITEM_ERROR> item_errors)
        {
            lock (_Session.Server.Sync)
            {
                _Session.CheckUsable("get_item_properties");
                List<OCCI_ITEM_PROPERTY_SET> sets = new List<OCCI_ITEM_PROPERTY_SET>();
                List<OCCI_ITEM_ERROR> errors = new List<OCCI_ITEM_ERROR>();
                foreach (uint handle in item_handles)
                {
                    SimulatedItem item = _Session.Server.Items.FirstOrDefault(i => i.Handle == handle);
                    sets.Add(new OCCI_ITEM_PROPERTY_SET { properties = item == null ? new List<OCCI_ITEM_PROPERTY>() : item.Properties.Select(p => new OCCI_ITEM_PROPERTY { name = p.name, value = (OCCI_VALUE)p.value.Clone() }).ToList() });
                    errors.Add(new OCCI_ITEM_ERROR { error_code = item == null ? OCCI_ITEM_ERRORCODE.OCCI_ERR_ITEM_ID_NOT_FOUND : OCCI_ITEM_ERRORCODE.OCCI_ERR_SUCCESS, reason = string.Empty });
                }
                item_errors = errors;
                return sets;
            }
        }
    }

    /// <summary>
    /// A group of items; group indexes are the slots of the name list it was created with.
    /// </summary>
    public sealed class Group : IDisposable
    {
        private readonly Session _Session;
        private readonly SimulatedItem[] _Slots;
        private readonly long[] _SentVersions;
        private readonly IList<OCCI_ITEM_DESC> _Descriptions;
        private readonly uint _Rate;
        private System.Threading.Timer _Timer;
        private bool _Active;

        internal Group(Session session, SimulatedItem[] slots, IList<string> names, uint rate)
        {
            _Session = session;
            _Slots = slots;
            _Rate = rate;
            _SentVersions = new long[slots.Length];
            _Descriptions = slots.Select((s, i) => s == null ? new OCCI_ITEM_DESC { name = names[i], datatype = OCCI_DATATYPE.OCCI_DT_EMPTY } : s.CopyDescription()).ToList();
        }

        public IList<OCCI_ITEM_DESC> group_item_descriptions
        {
            get { return _Descriptions; }
        }

        public GroupCallback callback { get; set; }

        /// <summary>
        /// Starts sending data changes at the group's update rate; the first one holds every item.
        /// A group without a rate sends none.
        /// </summary>
        public void activate_data_change()
        {
            lock (_Session.Server.Sync)
            {
                _Session.CheckUsable("activate_data_change");
                if (_Rate == 0 || _Active)
                    return;
                _Active = true;
                ResendAll();
                _Timer = new System.Threading.Timer(Tick, null, (int)_Rate, (int)_Rate);
            }
        }

        public void deactivate_data_change()
        {
            lock (_Session.Server.Sync)
            {
                _Active = false;
                if (_Timer != null)
                {
                    _Timer.Dispose();
                    _Timer = null;
                }
            }
        }

        internal void ResendAll()
        {
            for (int i = 0; i < _SentVersions.Length; i++)
                _SentVersions[i] = -1;
        }

        private void Tick(object state)
        {
            List<uint> indexes = new List<uint>();
            List<OCCI_VALUE> values = new List<OCCI_VALUE>();
            List<OCCI_ITEM_QUALITY> qualities = new List<OCCI_ITEM_QUALITY>();
            lock (_Session.Server.Sync)
            {
                if (!_Active || _Session.Server.IsShutdown || !_Session.Server.IsConnected)
                    return;
                for (int i = 0; i < _Slots.Length; i++)
                {
                    SimulatedItem item = _Slots[i];
                    if (item == null || item.Version == _SentVersions[i])
                        continue;
                    _SentVersions[i] = item.Version;
                    indexes.Add((uint)i);
                    values.Add(item.CopyValue());
                    qualities.Add(item.CopyQuality());
                }
            }
            GroupCallback cb = callback;
            if (indexes.Count > 0 && cb != null)
            {
                bool allGood = qualities.All(q => q.major_quality == OCCI_MAJOR_QUALITY.OCCI_QUALITY_GOOD);
                _Session.Server.Post(() =>
                    {
                        if (_Active)
                            cb.data_change(indexes, values, allGood, qualities);
                    });
            }
        }

        public IList<OCCI_VALUE> read(IList<uint> group_indexes, out bool all_qualities_good, out IList<OCCI_ITEM_QUALITY> item_qualities)
        {
            lock (_Session.Server.Sync)
            {
                _Session.CheckUsable("read");
                List<OCCI_VALUE> values = new List<OCCI_VALUE>();
                List<OCCI_ITEM_QUALITY> qualities = new List<OCCI_ITEM_QUALITY>();
                foreach (uint index in group_indexes)
                {
                    SimulatedItem item = index < _Slots.Length ? _Slots[index] : null;
                    if (item == null)
                    {
                        values.Add(new OCCI_VALUE { datatype = OCCI_DATATYPE.OCCI_DT_EMPTY });
                        qualities.Add(new OCCI_ITEM_QUALITY { major_quality = OCCI_MAJOR_QUALITY.OCCI_QUALITY_BAD, minor_quality = OCCI_ITEM_QUALITY.OCCI_QUALITY_ITEM_NOT_EXIST, utc = DateTimeOffset.UtcNow });
                    }
                    else if (item.RwFlag == OCCI_ITEM_RWFLAG.OCCI_WRITE_ITEM)
                    {
                        values.Add(new OCCI_VALUE { datatype = item.DataType });
                        qualities.Add(new OCCI_ITEM_QUALITY { major_quality = OCCI_MAJOR_QUALITY.OCCI_QUALITY_BAD, minor_quality = OCCI_ITEM_QUALITY.OCCI_QUALITY_INVALID_RW_FLAG, utc = DateTimeOffset.UtcNow });
                    }
                    else
                    {
                        values.Add(item.CopyValue());
                        qualities.Add(item.CopyQuality());
                    }
                }
                all_qualities_good = qualities.All(q => q.major_quality == OCCI_MAJOR_QUALITY.OCCI_QUALITY_GOOD);
                item_qualities = qualities;
                return values;
            }
        }

        /// <summary>
        /// A read-only item gives OCCI_ERR_ITEM_WRITE, a value that does not convert to the item's
        /// datatype OCCI_ERR_ITEM_INVALID_valueTYPE, an unknown slot OCCI_ERR_ITEM_ID_NOT_FOUND.
        /// </summary>
        public void write(IList<uint> group_indexes, IList<OCCI_VALUE> item_values, out bool all_items_good, out IList<OCCI_ITEM_ERROR> item_errors)
        {
            lock (_Session.Server.Sync)
            {
                _Session.CheckUsable("write");
                List<OCCI_ITEM_ERROR> errors = new List<OCCI_ITEM_ERROR>();
                for (int i = 0; i < group_indexes.Count; i++)
                {
                    uint index = group_indexes[i];
                    SimulatedItem item = index < _Slots.Length ? _Slots[index] : null;
                    OCCI_ITEM_ERRORCODE code = OCCI_ITEM_ERRORCODE.OCCI_ERR_SUCCESS;
                    if (item == null)
                        code = OCCI_ITEM_ERRORCODE.OCCI_ERR_ITEM_ID_NOT_FOUND;
                    else if (item.RwFlag == OCCI_ITEM_RWFLAG.OCCI_READ_ITEM)
                        code = OCCI_ITEM_ERRORCODE.OCCI_ERR_ITEM_WRITE;
                    else if (!item.TrySet(item_values[i] == null ? null : item_values[i].value))
                        code = OCCI_ITEM_ERRORCODE.OCCI_ERR_ITEM_INVALID_valueTYPE;
                    errors.Add(new OCCI_ITEM_ERROR { error_code = code, reason = code.ToString() });
                }
                all_items_good = errors.All(e => e.error_code == OCCI_ITEM_ERRORCODE.OCCI_ERR_SUCCESS);
                item_errors = errors;
            }
        }

        public void Dispose()
        {
            deactivate_data_change();
            lock (_Session.Server.Sync)
            {
                _Session.Groups.Remove(this);
            }
        }
    }
}

namespace dotNETOcci.Dio.Ev
{
    public abstract class EventCallback
    {
        public abstract void events_occurred(IList<OCCI_EVENT> events);
    }

    /// <summary>
    /// Event access of one session.
    /// </summary>
    public sealed class Events : IDisposable
    {
        private readonly Session _Session;
        private HashSet<uint> _Subscribed = new HashSet<uint>();
        private bool _Active;

        internal Events(Session session)
        {
            _Session = session;
        }

        public EventCallback event_callback { get; set; }

        public IList<OCCI_EVENT_TYPE_DESC> event_types
        {
            get
            {
                lock (_Session.Server.Sync)
                {
                    _Session.CheckUsable("event_types");
                    return _Session.Server.EventTypes.Select(t => new OCCI_EVENT_TYPE_DESC { name = t.name, desc = t.desc, event_type_id = t.event_type_id }).ToList();
                }
            }
        }

        public void subscribe_events(IList<uint> event_type_ids)
        {
            lock (_Session.Server.Sync)
            {
                _Session.CheckUsable("subscribe_events");
                _Subscribed = new HashSet<uint>(event_type_ids);
            }
        }

        /// <summary>
        /// With history, the server's recorded events of the subscribed types are sent first.
        /// </summary>
        public void activate_event_occurred(bool with_history)
        {
            lock (_Session.Server.Sync)
            {
                _Session.CheckUsable("activate_event_occurred");
                _Active = true;
                if (with_history)
                    Deliver(_Session.Server.History);
            }
        }

        public void deactivate_event_occurred()
        {
            lock (_Session.Server.Sync)
            {
                _Active = false;
            }
        }

        public void acknowledge_event(UInt32 event_id, String comment)
        {
            lock (_Session.Server.Sync)
            {
                _Session.CheckUsable("acknowledge_event");
            }
            _Session.Server.AcknowledgeEvent(event_id, comment);
        }

        public IList<OCCI_EVENT> read_history()
        {
            lock (_Session.Server.Sync)
            {
                _Session.CheckUsable("read_history");
                return _Session.Server.History.Select(e => e.Copy()).ToList();
            }
        }

        /// <summary>
        /// Called under the server lock; the callback itself runs on the server thread.
        /// </summary>
        internal void Deliver(IEnumerable<OCCI_EVENT> events)
        {
            EventCallback cb = event_callback;
            List<OCCI_EVENT> batch = events.Where(e => _Subscribed.Contains(e.event_type_id)).Select(e => e.Copy()).ToList();
            if (!_Active || cb == null || batch.Count == 0)
                return;
            _Session.Server.Post(() => cb.events_occurred(batch));
        }

        public void Dispose()
        {
            deactivate_event_occurred();
        }
    }
}
