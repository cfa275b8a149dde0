namespace MiveTra.Base.Communication.Items
{
    using System;

    using MiveTra.Base.Communication.Items.Config;
    using MiveTra.Base.Communication.Items.Provider;

    using Logging;

    /// <summary>
    /// Item
    /// </summary>
    public sealed class Item : IDisposable
    {
        /// <summary>
        /// Logger for logging.
        /// </summary>
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(Item));

        /// <summary>
        /// ProviderItem reference
        /// </summary>
        internal IProviderItem ProviderItem;

        /// <summary>
        /// ItemManager reference
        /// </summary>
        internal ItemManager Manager;

        /// <summary>
        /// Dispode flag
        /// </summary>
        private bool _Disposed;

        /// <summary>
        /// Address
        /// </summary>
        private readonly Address _Address;

        /// <summary>
        /// Constructor for Item using config path
        /// </summary>
        /// <param name="configPath">path in configuration - <seealso cref="Address(string)"/></param>
        /// <param name="autoUpdate">auto update enabled</param>
        /// <param name="updateRateInMilliseconds">update rate in ms for auto update</param>
        /// <param name="autoConnectAttempt">true enable api to connect this item automatic on first access (Get/Set-Methods) with default item manager</param>
        public Item(string configPath, bool autoUpdate = false, int updateRateInMilliseconds = 0, bool autoConnectAttempt = false)
            : this(new Address(configPath), autoUpdate, updateRateInMilliseconds, autoConnectAttempt)
        {
            // This body runs only after the chained constructor has checked and stored its
            // arguments, so a constructor exception skips this log.
            if (_Logger.IsDebugEnabled)
            {
                _Logger.DebugFormat("Contructing item configPath: {0} autoUpdate: {1} updateRateInMilliseconds: {2} autoConnectAttempt: {3}", configPath, autoUpdate, updateRateInMilliseconds, autoConnectAttempt);
            }
        }

        /// <summary>
        /// Constructor for Item
        /// </summary>
        /// <param name="address">Address</param>
        /// <param name="autoUpdate">auto update enabled</param>
        /// <param name="updateRateInMilliseconds">update rate in ms for auto update</param>
        /// <param name="autoConnectAttempt">true enable api to connect this item automatic on first access (Get/Set-Methods) with default item manager</param>
        public Item(Address address, bool autoUpdate = false, int updateRateInMilliseconds = 0, bool autoConnectAttempt = false)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            if (_Logger.IsDebugEnabled)
            {
                _Logger.DebugFormat("Construct Item address: {0} autoUpdate: {1} updateRateInMilliseconds: {2}", address, autoUpdate, updateRateInMilliseconds);
            }

            // Zero is allowed when AutoUpdate is off; only negative rates are rejected here.
            if (updateRateInMilliseconds < 0)
            {
                throw new ArgumentException("updateRateInMilliseconds must be > 0", "updateRateInMilliseconds");
            }

            if (autoUpdate && updateRateInMilliseconds == 0)
            {
                throw new ArgumentException("autoUpdate needs updateRateInMilliseconds > 0", "updateRateInMilliseconds");
            }

            // The address is cloned so that Init, which rewrites Provider, ItemId and Server, only
            // changes this item's copy and never the caller's.
            _Address = (Address)address.Clone();

            AutoUpdate = autoUpdate;
            UpdateRateInMilliseconds = updateRateInMilliseconds;
            AutoConnectAttempt = autoConnectAttempt;
        }

        /// <summary>
        /// Address for Item
        /// </summary>
        public Address Address { get { return _Address; } }

        /// <summary>
        /// auto update enabled<br/>
        /// </summary>
        public bool AutoUpdate { get; set; }

        /// <summary>
        /// update rate in ms for auto update<br/>
        /// </summary>
        public int UpdateRateInMilliseconds { get; set; }

        /// <summary>
        /// true enable api to connect this item automatic on first access (Get/Set-Methods) with default item manager<br/>
        /// </summary>
        public bool AutoConnectAttempt { get; set; }

        /// <summary>
        /// State of connection
        /// </summary>
        public bool Connected
        {
            get
            {
                if (ProviderItem == null)
                {
                    return false;
                }

                return ProviderItem.Connected;
            }
        }

        /// <summary>
        /// Read value from plc.
        /// Item must be connected
        /// </summary>
        /// <returns>Value</returns>
        public ItemValueResult Read()
        {
            // Without this check ProviderItem may be null; Connected is false whenever
            // ProviderItem is null.
            if (!Connected)
            {
                return new ItemValueResult(null, DataQuality.NotConnected, null, new ItemResult(this, ResultCode.NotConnected, "item not connected"));
            }

            ItemValueResult result = ProviderItem.Read();
            if (!result.HasError && Conversion != null)
                result = ItemManager.Logical(this, result);

            if (!result.HasError)
            {
                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat("Read Item: {0} Value: {1}", Address, result.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Write value to plc
        /// Item must be connected
        /// </summary>
        /// <param name="value">value to write</param>
        ///<returns>Item result</returns>
        public ItemResult Write(object value)
        {
            // The write is logged before the connection check, so writes that fail as not
            // connected are logged too.
            if (_Logger.IsDebugEnabled)
            {
                _Logger.DebugFormat("Write Item: {0} Value: {1}", Address, value);
            }

            if (!Connected)
            {
                return new ItemResult(this, ResultCode.NotConnected, "item not connected");
            }

            object physical;
            ItemResult converted = ItemManager.Physical(this, value, out physical);
            return converted.HasError ? converted : ProviderItem.Write(physical);
        }

        /// <summary>
        /// Write value from <see cref="WriteBuffer"/> to plc
        /// Item must be connected
        /// </summary>
        /// <returns>Item result</returns>
        public ItemResult Write()
        {
            return Write(WriteBuffer);
        }

        /// <summary>
        /// Connect to plc using item manager
        /// </summary>
        /// <param name="manager">item manger</param>
        /// <returns>Item result</returns>
        public ItemResult Connect(ItemManager manager)
        {
            if (manager == null)
            {
                throw new ArgumentNullException("manager");
            }

            // The manager is only stored when the item is not yet connected, so a second Connect
            // keeps the first manager.
            if (Connected)
            {
                return new ItemResult(this, ResultCode.AlreadyConnected, "The item is already connected");
            }

            Manager = manager;

            ItemResults result = Manager.Connect(this);

            // One item is passed in, so the manager's result list is read at index 0 for this
            // item's own result.
            return result.Results[0];
        }

        /// <summary>
        /// Disconnect from plc using item manager<br/>
        /// </summary>
        /// <returns>Item result</returns>
        public ItemResult Disconnect()
        {
            ItemResult result;
            if (!Connected)
            {
                result = new ItemResult(this, ResultCode.NotConnected, "item not connected");
            }
            else if (Manager != null)
            {
                ItemResults connectResult = Manager.Disconnect(this);
                // The manager is cleared whatever the disconnect result, so a later Disconnect
                // reports NotConnected or UnknownItemManager and never calls the old manager
                // again.
                Manager = null;
                result = connectResult.Results[0];
            }
            else
            {
                result = new ItemResult(this, ResultCode.UnknownItemManager, "no manager available");
            }

            return result;
        }

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="config">manager configuration</param>
        /// <returns>item result</returns>
        internal ItemResult Init(ItemManagerConfig config)
        {
            try
            {
                ItemResult result = this.Address.Init(config);
                // The result is rebuilt with this item as its source, because Address.Init creates
                // its results without an item.
                return new ItemResult(this, result.ErrorCode, result.ErrorText);
            }
            catch (Exception e)
            {
                // Any exception, including a null config for a ConfigPath address, comes back as
                // an UnknownFailure result rather than being thrown.
                return new ItemResult(this, ResultCode.UnknownFailure, e.ToString());
            }
        }

        #region Events

        /// <summary>
        /// Block return value old than the allowed item value quality is in this state<br/>
        /// F.e. Read Value from Plc, connection lost => quality BadOutOfService, Value = null<br/>
        /// And we block value counter.<br/>
        /// Connection is up but still the value and the quality is old => quality Bad, Value = null<br/>
        /// Connection is up and the value and the quality is new => quality Bad, Value = xy
        /// </summary>
        internal event EventHandler<ItemChangedEventArgs> Changing;

        /// <summary>
        /// Raises the <see cref="Changing"/> event
        /// </summary>
        /// <param name="args">The <see cref="ItemChangedEventArgs"/> instance containing the event data.</param>
        internal void OnChanging(ItemChangedEventArgs args)
        {
            this.OnChangedInternal(args, Changing);
        }

        /// <summary>
        /// Event on item value changed
        /// </summary>
        public event EventHandler<ItemChangedEventArgs> Changed;

        /// <summary>
        /// Raises the <see cref="Changed"/> event
        /// </summary>
        /// <param name="args">The <see cref="ItemChangedEventArgs"/> instance containing the event data.</param>
        internal void OnChanged(ItemChangedEventArgs args)
        {
            this.OnChangedInternal(args, Changed);
        }

        /// <summary>
        /// Raises the changed event internal
        /// </summary>
        /// <param name="args">The <see cref="ItemChangedEventArgs"/> instance containing the event data.</param>
        /// <param name="changedHandler">The changed handler.</param>
        private void OnChangedInternal(ItemChangedEventArgs args, EventHandler<ItemChangedEventArgs> changedHandler)
        {
            if (_Logger.IsDebugEnabled)
            {
                _Logger.DebugFormat("Item {0} changed; Quality: {1}; ValueChanged: {2}", this.Address, args.Result.Quality, args.Result.Value);
            }
            
            // The handler is copied to a local so that it cannot become null between the null
            // check and the call.
            var evtDelegate = changedHandler;
            if (evtDelegate != null)
            {
                if (Manager != null && Manager.Sync != null && Manager.Sync.InvokeRequired)
                {
                    // When a sync object is set and asks for it, handlers run asynchronously
                    // through BeginInvoke, so the caller does not wait for them.
                    Manager.Sync.BeginInvoke(evtDelegate, new object[] { this, args });
                }
                else
                {
                    evtDelegate(this, args);
                }
            }
        }

        #endregion

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Dispose Item
        /// </summary>
        /// <param name="disposing">true if called from user, false if called from destructor</param>
        private void Dispose(bool disposing)
        {
            if (this._Disposed)
            {
                return;
            }

            // The flag is set first, so a second Dispose call, including one made from inside
            // Disconnect, returns at once.
            this._Disposed = true;

            if (disposing)
            {
                if (Connected)
                {
                    Disconnect();
                }
                else if (Manager != null)
                {
                    // An item that is not connected but still has a manager is taken off the
                    // manager's auto-connect list, so the manager does not keep connecting it.
                    Manager.RemoveAutoConnectItem(this);
                }

                if (this.ProviderItem != null)
                {
                    this.ProviderItem.Dispose();
                }
            }
        }

        /// <summary>
        /// Value to write when calling Write Method without Input
        /// </summary>
        public object WriteBuffer { get; set; }

        /// <summary>
        /// Read value only from cache - Item don't have to be connected<br/>
        /// Quality: <seealso cref="DataQuality"/><br/>
        /// DateTime: TimeStamp of Cache value (UTC) - <seealso cref="DateTime"/><br/>
        /// DateTime: Timestamp can co from provider Timestamp (e.g. OPC valut timestamp) or if the provide don't support timestamps (e.g. DAIS) from <see cref="MiveTra.Base.Communication.Items.Provider.IProviderItem.SetCacheTagStamp"/>
        /// </summary>
        public ItemValueResult Cache
        {
            get
            {
                if (ProviderItem != null)
                {
                    return ProviderItem.DataValue;
                }

                return new ItemValueResult(null, DataQuality.NotConnected, null, new ItemResult(this, ResultCode.NotConnected, "item not connected"));
            }
        }

        /// <summary>
        /// User conversion from one to another value repesentation
        /// </summary>
        public IItemConversion Conversion { get; set; }

        /// <summary>
        /// Provider reference
        /// </summary>
        public ProviderBase Provider
        {
            get
            {
                // Without a manager there is no provider.
                if (Manager != null && Manager.Providers.ContainsKey(Address.Provider))
                {
                    return Manager.Providers[Address.Provider];
                }

                return null;
            }
        }

        /// <summary>
        /// Default properties
        /// </summary>
        public object Tag { get; set; }
    }
}
