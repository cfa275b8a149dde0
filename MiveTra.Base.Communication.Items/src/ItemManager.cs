namespace MiveTra.Base.Communication.Items
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;

    using MiveTra.Base.Communication.Items.Config;
    using MiveTra.Base.Communication.Items.Provider;

    using Logging;

    /// <summary>
    /// Creates the providers of an item configuration and connects, disconnects, reads and writes
    /// items through them, grouped by provider; results come back in the order of the input.
    /// </summary>
    public sealed class ItemManager : IDisposable
    {
        /// <summary>
        /// Logger for logging.
        /// </summary>
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ItemManager));

        /// <summary>
        /// Configuration the items are resolved against
        /// </summary>
        private readonly ItemManagerConfig _Config;

        /// <summary>
        /// Providers by provider id
        /// </summary>
        private readonly Dictionary<string, ProviderBase> _Providers = new Dictionary<string, ProviderBase>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Items whose connect failed while AutoConnectAttempt was set; retried when their provider goes Online
        /// </summary>
        private readonly List<Item> _AutoConnectItems = new List<Item>();

        /// <summary>
        /// Dispose flag
        /// </summary>
        private bool _Disposed;

        /// <summary>
        /// Constructor for ItemManager: one provider per configured interface. A provider that
        /// cannot be created is logged and left out, so its items get UnknownProvider.
        /// </summary>
        /// <param name="config">item manager configuration</param>
        public ItemManager(ItemManagerConfig config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            _Config = config;
            foreach (BaseProvider providerConfig in config.Providers)
            {
                try
                {
                    ProviderBase provider = null;
                    if (providerConfig is OcciProviderConfig)
                    {
                        provider = new OcciProvider((OcciProviderConfig)providerConfig);
                    }
                    else if (providerConfig is PlcItemFactoryBase)
                    {
                        provider = new PlcItemFactory((PlcItemFactoryBase)providerConfig);
                    }

                    if (provider != null)
                    {
                        provider.StateChanged += ProviderStateChanged;
                        _Providers.Add(providerConfig.Id, provider);
                    }
                }
                catch (Exception e)
                {
                    _Logger.Error(string.Format(CultureInfo.InvariantCulture, "Provider {0} could not be created", providerConfig.Id), e);
                }
            }
        }

        /// <summary>
        /// Providers by id (case-insensitive)
        /// </summary>
        public IDictionary<string, ProviderBase> Providers
        {
            get { return _Providers; }
        }

        /// <summary>
        /// When set, item change events are marshalled through it
        /// </summary>
        public ISynchronizeInvoke Sync { get; set; }

        /// <summary>
        /// Connection state of all providers
        /// </summary>
        public ItemManagerState State
        {
            get
            {
                ProviderState[] states = _Providers.Values.Select(p => p.State).ToArray();
                if (states.All(s => s == ProviderState.NotUsed))
                {
                    return ItemManagerState.NotUsed;
                }

                if (states.All(s => s == ProviderState.Online))
                {
                    return ItemManagerState.Online;
                }

                return states.Any(s => s == ProviderState.Online) ? ItemManagerState.PartlyOnline : ItemManagerState.Offline;
            }
        }

        /// <summary>
        /// Connect items
        /// </summary>
        /// <param name="items">items to connect</param>
        /// <returns>one result per item, in input order</returns>
        public ItemResults Connect(params Item[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            ItemResult[] results = new ItemResult[items.Length];
            List<int> toConnect = new List<int>();
            for (int i = 0; i < items.Length; i++)
            {
                Item item = items[i];
                if (item.Manager != null && item.Manager != this)
                {
                    results[i] = new ItemResult(item, ResultCode.ItemManagerMismatch, "The item belongs to another item manager");
                    continue;
                }

                if (item.Connected)
                {
                    results[i] = new ItemResult(item, ResultCode.AlreadyConnected, "The item is already connected");
                    continue;
                }

                item.Manager = this;
                results[i] = item.Init(_Config);
                if (!results[i].HasError)
                {
                    SetConversion(item);
                    toConnect.Add(i);
                }
            }

            HandOn(items, toConnect, results, (provider, group) => provider.Connect(group).Results, item => new ItemResult(item, ResultCode.UnknownProvider, "Unknown provider " + item.Address.Provider));

            lock (_AutoConnectItems)
            {
                foreach (int i in toConnect)
                {
                    _AutoConnectItems.Remove(items[i]);
                    if (results[i].HasError && items[i].AutoConnectAttempt)
                    {
                        _AutoConnectItems.Add(items[i]);
                    }
                }
            }

            return new ItemResults(results);
        }

        /// <summary>
        /// Disconnect items
        /// </summary>
        /// <param name="items">items to disconnect</param>
        /// <returns>one result per item, in input order</returns>
        public ItemResults Disconnect(params Item[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            ItemResult[] results = new ItemResult[items.Length];
            List<int> connected = Filter(items, results, r => r);
            HandOn(items, connected, results, (provider, group) => provider.Disconnect(group).Results, item => new ItemResult(item, ResultCode.UnknownProvider, "Unknown provider " + item.Address.Provider));
            return new ItemResults(results);
        }

        /// <summary>
        /// Switch auto update of connected items
        /// </summary>
        /// <param name="items">items</param>
        /// <param name="autoUpdate">new auto update flag per item</param>
        /// <returns>one result per item, in input order</returns>
        public ItemResults ChangeAutoUpdate(Item[] items, bool[] autoUpdate)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            if (autoUpdate == null || autoUpdate.Length != items.Length)
            {
                throw new ArgumentException("one flag per item needed", "autoUpdate");
            }

            ItemResult[] results = new ItemResult[items.Length];
            List<int> connected = Filter(items, results, r => r);

            // The provider leaves the slots of unchanged items empty.
            HandOn(items, connected, results, (provider, group) => provider.ChangeAutoUpdate(group, group.Select(item => autoUpdate[Array.IndexOf(items, item)]).ToArray()).Results.Select((r, k) => r.Item == null ? new ItemResult(group[k]) : r).ToList(), item => new ItemResult(item, ResultCode.UnknownProvider, "Unknown provider"));
            return new ItemResults(results);
        }

        /// <summary>
        /// Read connected items (for ItemCollection)
        /// </summary>
        internal ItemValueResults Read(Item[] items)
        {
            ItemValueResult[] results = new ItemValueResult[items.Length];
            List<int> connected = Filter(items, results, r => new ItemValueResult(null, DataQuality.NotConnected, null, r));
            HandOn(items, connected, results, (provider, group) => provider.Read(group).Results, item => new ItemValueResult(null, DataQuality.NotConnected, null, new ItemResult(item, ResultCode.UnknownProvider, "Unknown provider")));
            for (int i = 0; i < items.Length; i++)
            {
                if (!results[i].HasError && items[i].Conversion != null)
                {
                    results[i] = Logical(items[i], results[i]);
                }
            }

            return new ItemValueResults(results);
        }

        /// <summary>
        /// Write connected items (for ItemCollection)
        /// </summary>
        internal ItemResults Write(Item[] items, object[] values)
        {
            ItemResult[] results = new ItemResult[items.Length];
            List<int> connected = Filter(items, results, r => r);
            // A value the conversion cannot convert keeps its error result and is not handed on.
            object[] physical = new object[items.Length];
            connected.RemoveAll(i => (results[i] = Physical(items[i], values[i], out physical[i])).HasError);
            HandOn(items, connected, results, (provider, group) => provider.Write(group, group.Select(item => physical[Array.IndexOf(items, item)]).ToArray()).Results, item => new ItemResult(item, ResultCode.UnknownProvider, "Unknown provider"));
            return new ItemResults(results);
        }

        /// <summary>
        /// Takes the item off the retry list
        /// </summary>
        internal void RemoveAutoConnectItem(Item item)
        {
            lock (_AutoConnectItems)
            {
                _AutoConnectItems.Remove(item);
            }
        }

        /// <summary>
        /// Dispose the providers, which disconnect their items
        /// </summary>
        public void Dispose()
        {
            if (_Disposed)
            {
                return;
            }

            _Disposed = true;
            foreach (ProviderBase provider in _Providers.Values)
            {
                provider.StateChanged -= ProviderStateChanged;
                provider.Dispose();
            }

            lock (_AutoConnectItems)
            {
                _AutoConnectItems.Clear();
            }

            _Providers.Clear();
        }

        /// <summary>
        /// Value for the provider, converted by the item's conversion; a value the conversion
        /// cannot convert gives a ProviderError result
        /// </summary>
        internal static ItemResult Physical(Item item, object value, out object physical)
        {
            physical = null;
            try
            {
                physical = item.Conversion == null ? value : item.Conversion.LogicalToPhysical(value);
                return new ItemResult(item);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return new ItemResult(item, ResultCode.ProviderError, ex.Message);
            }
        }

        /// <summary>
        /// Read result converted by the item's conversion; a value the conversion cannot convert
        /// gives a ProviderError result
        /// </summary>
        internal static ItemValueResult Logical(Item item, ItemValueResult result)
        {
            try
            {
                return new ItemValueResult(item.Conversion.PhysicalToLogical(result.Value), result.Quality, result.Timestamp, result.Result);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                return new ItemValueResult(null, DataQuality.Bad, null, new ItemResult(item, ResultCode.ProviderError, ex.Message));
            }
        }

        /// <summary>
        /// Sets the NotConnected result of items that are not connected through this manager and
        /// returns the positions of the others.
        /// </summary>
        private List<int> Filter<TResult>(Item[] items, TResult[] results, Func<ItemResult, TResult> notConnected)
        {
            List<int> connected = new List<int>();
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].Manager != null && items[i].Manager != this)
                {
                    results[i] = notConnected(new ItemResult(items[i], ResultCode.ItemManagerMismatch, "The item belongs to another item manager"));
                }
                else if (!items[i].Connected)
                {
                    results[i] = notConnected(new ItemResult(items[i], ResultCode.NotConnected, "item not connected"));
                }
                else
                {
                    connected.Add(i);
                }
            }

            return connected;
        }

        /// <summary>
        /// Hands the items at the given positions to their providers, one call per provider, and
        /// puts the results back at the items' positions.
        /// </summary>
        private void HandOn<TResult>(Item[] items, IEnumerable<int> positions, TResult[] results, Func<ProviderBase, Item[], IList<TResult>> call, Func<Item, TResult> unknownProvider)
        {
            foreach (IGrouping<ProviderBase, int> group in positions.GroupBy(i => FindProvider(items[i])))
            {
                int[] groupPositions = group.ToArray();
                if (group.Key == null)
                {
                    foreach (int position in groupPositions)
                    {
                        results[position] = unknownProvider(items[position]);
                    }

                    continue;
                }

                IList<TResult> providerResults = call(group.Key, groupPositions.Select(p => items[p]).ToArray());
                for (int k = 0; k < groupPositions.Length; k++)
                {
                    results[groupPositions[k]] = providerResults[k];
                }
            }
        }

        /// <summary>
        /// Provider of the item or null
        /// </summary>
        private ProviderBase FindProvider(Item item)
        {
            ProviderBase provider;
            if (item.Address.Provider != null && _Providers.TryGetValue(item.Address.Provider, out provider))
            {
                return provider;
            }

            return null;
        }

        /// <summary>
        /// Gives an item without conversion the conversion its configuration names
        /// </summary>
        private void SetConversion(Item item)
        {
            ItemConfigItem configItem;
            if (item.Conversion != null || item.Address.Mode != AddressType.ConfigPath || !_Config.ItemConfigDictionary.TryGetValue(item.Address.ConfigPath, out configItem) || string.IsNullOrEmpty(configItem.Conversion))
            {
                return;
            }

            ConversionBaseConfig conversion = _Config.Conversions.FirstOrDefault(c => string.Equals(c.Id, configItem.Conversion, StringComparison.OrdinalIgnoreCase));
            ConversionByFactor byFactor = conversion as ConversionByFactor;
            ConversionByAssembly byAssembly = conversion as ConversionByAssembly;
            if (byFactor != null)
            {
                item.Conversion = new FactorOffsetConversion(byFactor.Factor, byFactor.Offset);
            }
            else if (byAssembly != null)
            {
                item.Conversion = (IItemConversion)Activator.CreateInstance(Type.GetType(byAssembly.TypeName + ", " + byAssembly.Assembly, true));
            }
            else
            {
                _Logger.WarnFormat("Conversion {0} of item {1} not found", configItem.Conversion, item.Address);
            }
        }

        /// <summary>
        /// Retries the waiting items of a provider that went Online
        /// </summary>
        private void ProviderStateChanged(object sender, ProviderStateChangedEventArgs e)
        {
            if (e.NewState != ProviderState.Online)
            {
                return;
            }

            Item[] retry;
            lock (_AutoConnectItems)
            {
                retry = _AutoConnectItems.Where(i => FindProvider(i) == sender).ToArray();
            }

            if (retry.Length > 0)
            {
                _Logger.InfoFormat("Retry connecting {0} items", retry.Length);
                Connect(retry);
            }
        }
    }
}
