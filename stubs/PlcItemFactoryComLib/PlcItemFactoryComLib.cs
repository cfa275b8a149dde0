// Stand-in for the COM PLC item factory (the PlcItemFactoryCOM.dll interop): plain managed types,
// no COM. PLC items live in the in-memory PlcItemStore, which a run or a test fills; values read
// are the values defined or written. Events (data changes, connection state) are raised on the
// store's own thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace PlcItemFactoryComLib
{
    public delegate void PlcItemDataChangeEventHandler(object value, object plcError);

    public delegate void FactoryConnectionStateEventHandler(object serverAddressArray, int state);

    public interface PlcItemException
    {
        int getNumber();
        string getText();
        string getSource();
        int getLine();
    }

    public interface Description
    {
        int updateRate { get; set; }
        bool initialActiveState { get; set; }
        object address { get; set; }
    }

    public interface PlcItem
    {
        void update(int updateRate);
        object read();
        void write(object value);
        object groupRead();
        void groupWrite(object value);
        object Cache { get; }
        void reset();
        event PlcItemDataChangeEventHandler DataChange;
    }

    public interface Factory
    {
        void setActivationContext(int activationContext);
        void setConfiguration(int setting, string value);
        void groupInitPlcItems(Description[] descriptions, PlcItem[] items, out object exceptions);
        void groupRemovePlcItems(PlcItem[] items, out object exceptions);
        void groupRead(PlcItem[] items, out object exceptions);
        void groupWrite(PlcItem[] items, out object exceptions);
        void groupSetItemActiveState(bool active, PlcItem[] items, out object exceptions);
        void ShutdownPlcItem();
        /// <summary>
        /// (server address string[] {driver, host|AmsNetId|Url, server|Port|Namespace}, state):
        /// 1 disconnected, 2 connected.
        /// </summary>
        event FactoryConnectionStateEventHandler ConnectionStateChanged;
    }

    public class PlcItemExceptionClass : PlcItemException
    {
        private readonly int _Number;
        private readonly string _Text;

        public PlcItemExceptionClass(int number, string text)
        {
            _Number = number;
            _Text = text;
        }

        public int getNumber() { return _Number; }
        public string getText() { return _Text; }
        public string getSource() { return "PlcItemStore"; }
        public int getLine() { return 0; }
    }

    public class DescriptionClass : Description
    {
        public int updateRate { get; set; }
        public bool initialActiveState { get; set; }
        public object address { get; set; }
    }

    public class PlcItemClass : PlcItem
    {
        internal string[] Address;
        internal bool Active;
        private object _Cache;
        private object _GroupValue;
        private object _Staged;

        public event PlcItemDataChangeEventHandler DataChange;

        /// <summary>
        /// The store pushes each change at once, so no rate applies.
        /// </summary>
        public void update(int updateRate)
        {
        }

        public object read()
        {
            lock (PlcItemStore.Sync)
            {
                _Cache = PlcItemStore.Get(Bound());
                return _Cache;
            }
        }

        public void write(object value)
        {
            lock (PlcItemStore.Sync)
            {
                PlcItemStore.Set(Bound(), value);
                _Cache = value;
            }
        }

        public object groupRead()
        {
            return _GroupValue;
        }

        public void groupWrite(object value)
        {
            _Staged = value;
        }

        public object Cache
        {
            get { return _Cache; }
        }

        public void reset()
        {
            Active = false;
        }

        /// <summary>
        /// Address of a bound item whose server is up; else the COMException a COM call gives.
        /// </summary>
        internal string[] Bound()
        {
            if (Address == null)
                throw new COMException("PLC item is not initialised", unchecked((int)0x80004005));
            if (!PlcItemStore.IsServerUp(Address))
                throw new COMException("PLC server not connected", unchecked((int)0x80004005));
            return Address;
        }

        internal void FetchForGroup()
        {
            _GroupValue = PlcItemStore.Get(Bound());
            _Cache = _GroupValue;
        }

        internal void CommitStaged()
        {
            PlcItemStore.Set(Bound(), _Staged);
            _Cache = _Staged;
        }

        internal void Raise(object value)
        {
            PlcItemDataChangeEventHandler handler = DataChange;
            if (Active && Address != null && handler != null)
            {
                _Cache = value;
                handler(value, null);
            }
        }
    }

    public class FactoryClass : Factory
    {
        private readonly List<PlcItemClass> _Items = new List<PlcItemClass>();
        private readonly HashSet<string> _AnnouncedServers = new HashSet<string>();

        public FactoryClass()
        {
            PlcItemStore.Register(this);
        }

        public event FactoryConnectionStateEventHandler ConnectionStateChanged;

        public void setActivationContext(int activationContext)
        {
        }

        public void setConfiguration(int setting, string value)
        {
        }

        /// <summary>
        /// Binds each item to its description's address. The first time this factory binds an
        /// item of a server that is up, it reports that server as connected.
        /// </summary>
        public void groupInitPlcItems(Description[] descriptions, PlcItem[] items, out object exceptions)
        {
            exceptions = ForEach(items, (item, i) =>
                {
                    string[] address = descriptions[i].address as string[];
                    if (address == null || address.Length != 4 || !PlcItemStore.Contains(address))
                        return new PlcItemExceptionClass(2, "Unknown item " + (address == null ? "(null)" : string.Join(", ", address)));
                    item.Address = address;
                    item.Active = descriptions[i].initialActiveState;
                    _Items.Add(item);
                    string[] server = address.Take(3).ToArray();
                    if (PlcItemStore.IsServerUp(address) && _AnnouncedServers.Add(string.Join("|", server)))
                        PlcItemStore.Post(() => RaiseConnectionState(server, 2));
                    if (item.Active)
                    {
                        object value = PlcItemStore.Get(address);
                        PlcItemStore.Post(() => item.Raise(value));
                    }
                    return null;
                });
        }

        public void groupRemovePlcItems(PlcItem[] items, out object exceptions)
        {
            exceptions = ForEach(items, (item, i) =>
                {
                    if (!_Items.Remove(item))
                        return new PlcItemExceptionClass(3, "PLC item is not initialised");
                    item.Address = null;
                    item.Active = false;
                    return null;
                });
        }

        public void groupRead(PlcItem[] items, out object exceptions)
        {
            exceptions = ForEach(items, (item, i) => Try(item.FetchForGroup));
        }

        public void groupWrite(PlcItem[] items, out object exceptions)
        {
            exceptions = ForEach(items, (item, i) => Try(item.CommitStaged));
        }

        public void groupSetItemActiveState(bool active, PlcItem[] items, out object exceptions)
        {
            exceptions = ForEach(items, (item, i) =>
                {
                    if (item.Address == null)
                        return new PlcItemExceptionClass(3, "PLC item is not initialised");
                    bool raise = active && !item.Active && PlcItemStore.IsServerUp(item.Address);
                    item.Active = active;
                    if (raise)
                    {
                        object value = PlcItemStore.Get(item.Address);
                        PlcItemStore.Post(() => item.Raise(value));
                    }
                    return null;
                });
        }

        public void ShutdownPlcItem()
        {
            lock (PlcItemStore.Sync)
            {
                foreach (PlcItemClass item in _Items)
                {
                    item.Address = null;
                    item.Active = false;
                }
                _Items.Clear();
                PlcItemStore.Unregister(this);
            }
        }

        internal void OnValueChanged(string[] address, object value)
        {
            foreach (PlcItemClass item in _Items.Where(i => i.Active && i.Address.SequenceEqual(address)))
            {
                PlcItemClass target = item;
                PlcItemStore.Post(() => target.Raise(value));
            }
        }

        internal void OnServerState(string[] server, bool up)
        {
            if (_Items.Any(i => i.Address.Take(3).SequenceEqual(server)))
                PlcItemStore.Post(() => RaiseConnectionState(server, up ? 2 : 1));
        }

        private void RaiseConnectionState(string[] server, int state)
        {
            FactoryConnectionStateEventHandler handler = ConnectionStateChanged;
            if (handler != null)
                handler(server, state);
        }

        private static PlcItemException Try(Action action)
        {
            try
            {
                action();
                return null;
            }
            catch (COMException e)
            {
                return new PlcItemExceptionClass(e.ErrorCode, e.Message);
            }
        }

        /// <summary>
        /// Runs the action per item; the result is null when every item succeeded, else an array
        /// parallel to the items holding null or a PlcItemException.
        /// </summary>
        private static object ForEach(PlcItem[] items, Func<PlcItemClass, int, PlcItemException> action)
        {
            PlcItemException[] errors = new PlcItemException[items.Length];
            lock (PlcItemStore.Sync)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    PlcItemClass item = items[i] as PlcItemClass;
                    errors[i] = item == null ? new PlcItemExceptionClass(1, "Not a PLC item") : action(item, i);
                }
            }
            return errors.Any(e => e != null) ? errors : null;
        }
    }

    /// <summary>
    /// The in-memory PLC: item values by address {driver, host|AmsNetId|Url,
    /// server|Port|Namespace, itemId}, and which servers are up.
    /// </summary>
    public static class PlcItemStore
    {
        internal static readonly object Sync = new object();
        private static readonly Dictionary<string, object> _Values = new Dictionary<string, object>();
        private static readonly HashSet<string> _DownServers = new HashSet<string>();
        private static readonly List<FactoryClass> _Factories = new List<FactoryClass>();
        private static readonly BlockingCollection<Action> _Queue = new BlockingCollection<Action>();

        static PlcItemStore()
        {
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
                            System.Diagnostics.Trace.WriteLine("PLC item store event failed: " + e);
                        }
                    }
                });
            thread.IsBackground = true;
            thread.Name = "PlcItemStore";
            thread.Start();
        }

        /// <summary>
        /// Defines an item with its first value.
        /// </summary>
        public static void Define(string[] address, object value)
        {
            lock (Sync)
            {
                _Values[Key(address)] = value;
            }
        }

        /// <summary>
        /// Changes a value; active items bound to it get a data change.
        /// </summary>
        public static void SetValue(string[] address, object value)
        {
            lock (Sync)
            {
                if (!Contains(address))
                    throw new KeyNotFoundException(Key(address));
                Set(address, value);
            }
        }

        public static object GetValue(string[] address)
        {
            lock (Sync)
            {
                return Get(address);
            }
        }

        /// <summary>
        /// Takes a server {driver, host, server} down or up; factories with items on it raise
        /// their connection-state event (1 disconnected, 2 connected).
        /// </summary>
        public static void SetServerState(string[] server, bool up)
        {
            lock (Sync)
            {
                bool changed = up ? _DownServers.Remove(Key(server)) : _DownServers.Add(Key(server));
                if (!changed)
                    return;
                foreach (FactoryClass factory in _Factories)
                    factory.OnServerState(server, up);
            }
        }

        internal static bool Contains(string[] address)
        {
            return _Values.ContainsKey(Key(address));
        }

        internal static bool IsServerUp(string[] address)
        {
            return !_DownServers.Contains(Key(address.Take(3)));
        }

        internal static object Get(string[] address)
        {
            object value;
            if (!_Values.TryGetValue(Key(address), out value))
                throw new COMException("Unknown item " + Key(address), unchecked((int)0x80004005));
            return value;
        }

        internal static void Set(string[] address, object value)
        {
            _Values[Key(address)] = value;
            foreach (FactoryClass factory in _Factories)
                factory.OnValueChanged(address, value);
        }

        internal static void Register(FactoryClass factory)
        {
            lock (Sync)
            {
                _Factories.Add(factory);
            }
        }

        internal static void Unregister(FactoryClass factory)
        {
            _Factories.Remove(factory);
        }

        internal static void Post(Action action)
        {
            _Queue.Add(action);
        }

        private static string Key(IEnumerable<string> parts)
        {
            return string.Join("|", parts);
        }
    }
}
