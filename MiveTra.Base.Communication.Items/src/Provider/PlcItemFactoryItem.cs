using System;
using System.Runtime.InteropServices;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Communication.Items.Provider
{
    /// <summary>
    ///   PlcItemFactory Item implementation based on System Architecture OPC interface (PlcItemFactoryComLib).
    /// </summary>
    public sealed class PlcItemFactoryItem : IProviderItem, IDisposable
    {
        //--------------------------------------------------------------------------------
        /// <summary>
        ///   Initializes a new instance of the <see cref="T:PlcItemFactoryItem" /> class.
        /// </summary>
        /// <param name="userItem">The user item.</param>
        /// <param name="plcItem">The PLC item.</param>
        /// <param name="activationContext">The activation context.</param>
        /// <exception cref="T:System.ArgumentNullException">
        ///   Thrown when userItem or plcItem is null.
        /// </exception>
        public PlcItemFactoryItem(Item userItem, PlcItemFactoryComLib.PlcItem plcItem, ActivationContext activationContext)
        {
            // The activation context is not validated. Every later COM call passes it to
            // RegFreeCall as given.
            if (userItem == null)
            {
                throw new ArgumentNullException("userItem");
            }

            if (plcItem == null)
            {
                throw new ArgumentNullException("plcItem");
            }
            if (_Logger.IsDebugEnabled)
            {
                _Logger.DebugFormat("Construct PlcItemFactoryItem with Address {0}", userItem.Address);
            }
            _UserItem = userItem;
            _Item = plcItem;
            _ActivationContext = activationContext;
            PlcItemFactory.RegFreeCall(_ActivationContext, () => _Item.DataChange += PlcItemDataChange);
            // Items start disconnected. The first good data change or an Online provider state
            // flips this and raises the Connected notification.
            _Connected = false;

            //Set Update Rate for Data Change
            if (_UserItem.UpdateRateInMilliseconds > 0)
            {
                // Update is requested only for a positive update rate. A zero or negative rate
                // leaves the item without update registration.
                PlcItemFactory.RegFreeCall(_ActivationContext, () => _Item.update(_UserItem.UpdateRateInMilliseconds));
            }
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        ///   Event handler for COM data change events.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="plcError">The PIF error.</param>
        private void PlcItemDataChange(Object value, Object plcError)
        {
            ItemChangedEventArgs args;

            // An error leaves Connected unchanged and reports a null value with Bad quality. The
            // cast to PlcItemException queries a COM interface, so it runs inside the activation
            // context like every other COM access. Any other error object type makes the cast
            // throw.
            if (plcError != null)
            {
                //There was an error with the item and it is treated as not connected - but we don't know the real value
                args =
                    new ItemChangedEventArgs(
                        new ItemValueResult(
                            (Object)null,
                            DataQuality.Bad,
                            (DateTime?)null,
                            new ItemResult(
                                _UserItem,
                                ResultCode.UnknownFailure,
                                PlcItemFactory.PifException2Text(
                                    _ActivationContext,
                                    PlcItemFactory.RegFreeCall(_ActivationContext, ()=>(PlcItemFactoryComLib.PlcItemException)plcError)
                                    )
                                )
                            )
                    );
            }
            else
            {
                //We got an item value - that's enough to assume the items are connected.
                Connected = true;

                // Setting Connected above may already have raised a separate Connected
                // notification, so subscribers see the connection event before this value event.
                args =
                    new ItemChangedEventArgs(
                        new ItemValueResult(
                            value,
                            DataQuality.Good,
                            (DateTime?)null,
                            new ItemResult(_UserItem)
                        )
                    );
            }

            // OnChanging and OnChanged receive the same args instance, in this order, for both
            // good and bad data changes.
            _UserItem.OnChanging(args);
            _UserItem.OnChanged(args);
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        ///   Provider state changed.
        /// </summary>
        /// <param name="state">The state.</param>
        internal void ProviderStateChanged(ProviderState state)
        {
            // Every provider state other than Online counts as disconnected, and the setter
            // ignores the state if it is unchanged.
            bool isConnected = false;
            if (state == ProviderState.Online)
            {
                isConnected = true;
            }

            Connected = isConnected;
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        ///   Gets the PIF item to work with PIF directly.
        /// </summary>
        /// <returns>The PIF item</returns>
        internal PlcItemFactoryComLib.PlcItem GetPifItem()
        {
            // This returns the same COM object this instance holds. It is released when this
            // instance is disposed.
            return _Item;
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        ///   Gets the actual cached value of the data item.
        /// </summary>
        /// <value>
        ///   The data value.
        /// </value>
        public ItemValueResult DataValue
        {
            get
            {
                ItemValueResult item2;
                try
                {
                    object value = null;

                    // The lambda assigns the captured local, so the cache value is only available
                    // after RegFreeCall returns.
                    PlcItemFactory.RegFreeCall(_ActivationContext, ()=> value = _Item.Cache);

                    // The cached value is reported as Good while connected, else as NotConnected.
                    // No timestamp is attached.
                    item2 = new ItemValueResult(value, _Connected ? DataQuality.Good : DataQuality.NotConnected, null, new ItemResult(_UserItem));
                }
                catch (COMException e)
                {
                    // Only COMException becomes a Bad result. Other exceptions propagate to the
                    // caller.
                    _Logger.Error(null, e);
                    item2 = new ItemValueResult(null, DataQuality.Bad, null,
                                                new ItemResult(_UserItem, ResultCode.UnknownFailure, e.Message));
                }
                return item2;
            }
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        ///   Gets a value indicating whether this <see cref="IProviderItem" /> is connected.
        /// </summary>
        /// <value>
        ///    <c>true</c> if connected; otherwise, <c>false</c>.
        /// </value>
        public bool Connected
        {
            get
            {
                return _Connected;
            }
            private set
            {
                // we lock it because this connected state is needed by the PlcItemFactoryReadGroup DoActionIfIdle method.
                ItemChangedEventArgs args;
                // The lock only guards the compare-and-set of _Connected, so a repeated state
                // raises no event. The event args are built inside it, but OnChanged is raised
                // after the lock is released, so subscriber handlers never run while holding
                // _ConnectedSyncObject.
                lock (_ConnectedSyncObject)
                {
                    if (_Connected == value)
                    {
                        return;
                    }

                    if (value)
                    {
                        //Construct the event for 'Connected'
                        args = new ItemChangedEventArgs(
                                                            new ItemValueResult(
                                                                (Object)null,
                                                                DataQuality.Connected,
                                                                (DateTime?)null,
                                                                new ItemResult(_UserItem)
                                                            )
                                                        );
                    }
                    else
                    {
                        //Construct the event for 'Not Connected'
                        args = new ItemChangedEventArgs(
                                                            new ItemValueResult(
                                                                (Object)null,
                                                                DataQuality.NotConnected,
                                                                (DateTime?)null,
                                                                new ItemResult(_UserItem)
                                                            )
                                                        );
                    }
                    // Set the connection Flag
                    _Connected = value;
                }// lock

                // notify the subscriber about the changed connection state.
                _UserItem.OnChanged(args);
            }
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        ///   Synchronously reads the value of the data item from the server.
        /// </summary>
        /// <returns>
        ///   The value of the item in its native data type.
        /// </returns>
        public ItemValueResult Read()
        {
            ItemValueResult a;
            try
            {
                object value=null;
                // Every access to the COM item goes through RegFreeCall so it runs inside the
                // registration-free activation context.
                PlcItemFactory.RegFreeCall(_ActivationContext, ()=>value = _Item.read());

                if (_Logger.IsDebugEnabled)
                {
                    _Logger.DebugFormat(" Read Item with Address {0} Value {1}", _UserItem.Address, value);
                }

                a = new ItemValueResult(value, DataQuality.Good, null, new ItemResult(_UserItem));
            }
            catch (COMException e)
            {
                // Only COM failures are turned into an UnknownFailure result carrying the COM
                // message. Other exceptions propagate.
                _Logger.Error(null, e);
                a = new ItemValueResult(null, DataQuality.Bad, null,
                                        new ItemResult(_UserItem, ResultCode.UnknownFailure, e.Message));
            }

            return a;
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        ///   Synchronously writes the value of the data item to the server.
        /// </summary>
        /// <param name="value">The value to set the Item to.</param>
        /// <returns>
        ///   The write result.
        /// </returns>
        public ItemResult Write(Object value)
        {
            ItemResult a;
            try
            {
                if (_Logger.IsDebugEnabled)
                {
                    // The value is logged before the call, so a failed write still shows what was
                    // attempted.
                    _Logger.DebugFormat(" Write Item with Address {0} Value {1}", _UserItem.Address, value);
                }
                PlcItemFactory.RegFreeCall(_ActivationContext, () => _Item.write(value));

                a = new ItemResult(_UserItem);
            }
            catch (COMException e)
            {
                _Logger.Error(null, e);
                // A failed write returns a result instead of throwing, so callers must check the
                // ResultCode.
                a = new ItemResult(_UserItem, ResultCode.UnknownFailure, e.Message);
            }

            return a;
        }

        #region IDisposable Members

        //--------------------------------------------------------------------------------
        /// <summary>
        ///   Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Dispose(false) is never called from within this class, so the disposing flag is
            // always true in practice.
            GC.SuppressFinalize(this);
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        ///   Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        private void Dispose(bool disposing)
        {
            if (_Logger.IsDebugEnabled)
            {
                _Logger.DebugFormat("Disposing PlcItemFactoryItem - Disposing flag is {0}", disposing);
            }
            try
            {
                // Reset is sent only for auto-updating items. The release below happens for every
                // COM object.
                if (_UserItem.AutoUpdate)
                {
                    // Reset must come before the release, because the item cannot be used once the
                    // COM object is released.
                    PlcItemFactory.RegFreeCall(_ActivationContext, () => _Item.reset());
                }
                if (Marshal.IsComObject(_Item))
                {
                    PlcItemFactory.RegFreeCall(_ActivationContext, ()=> Marshal.ReleaseComObject(_Item));
                }
            }
            catch (Exception e)
            {
                // Any failure during reset or release is logged and rethrown to the caller of
                // Dispose.
                _Logger.Error(null, e);
                throw;
            }
        }

        #endregion

        //--------------------------------------------------------------------------------

        #region private members

        //--------------------------------------------------------------------------------
        /// <summary>
        ///   Logger
        /// </summary>
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof (PlcItemFactoryItem));

        /// <summary>
        ///   User Item which is the base for the internal item
        /// </summary>
        private readonly Item _UserItem;

        /// <summary>
        ///   PlcItemFactory item interface
        /// </summary>
        private readonly PlcItemFactoryComLib.PlcItem _Item;

        //--------------------------------------------------------------------------------
        /// <summary>
        ///   Indicator if this Communication Item is connected (= available)
        /// </summary>
        private bool _Connected;

        /// <summary>
        /// Lock Object for ConnectedValue
        /// </summary>
        private readonly Object _ConnectedSyncObject = new Object();

        /// <summary>
        /// Activation context needed for regfree activation of non administrator
        /// </summary>
        private readonly ActivationContext _ActivationContext;

        #endregion
    }
}
