/*
 * Wraps one user Item as a provider item tied to a slot in an OCCI group, identified by GroupId
 * and GroupIndex. Data-change events from the group are filtered down to this slot, turned into
 * ItemValueResult objects, cached, and passed on to the user item through OnChanging or OnChanged.
 * Shutdown and reconnect notifications push connection-quality results the same way. Read and
 * Write look up the group mapping through the provider and hold its read lock around the group
 * call, and OCCI exceptions become Bad or error results instead of propagating. DataValue serves
 * the cache, which change events, shutdown and successful reads fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dotNETOcci;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Communication.Items.Provider
{
  internal sealed class OcciProviderItem : IProviderItem, IDisposable
  {
    #region Fields

    private static readonly ILogger _Logger = LogManager.GetLogger(typeof(OcciProviderItem));

    private readonly IOcciProvider _Provider;

    private readonly Item _UserItem;

    /// <summary>
    /// Last result from a change event, a shutdown notification or a successful Read; it stays
    /// unset until one of these happens.
    /// </summary>
    private ItemValueResult _Cache;

    /// <summary>
    /// Keeps DataValue answering NotConnected until the cache has been filled once.
    /// </summary>
    private bool _Cached;

    /// <summary>
    /// Position of this item inside its OCCI group; Read and Write treat UInt32.MaxValue as not
    /// connected.
    /// </summary>
    private uint _GroupIndex;

    #endregion

    #region Constructors

    /// <summary>
    /// Both arguments are required; a null one throws ArgumentNullException.
    /// </summary>
    public OcciProviderItem(Item userItem, IOcciProvider provider)
    {
      if (_Logger.IsDebugEnabled)
      {
        _Logger.DebugFormat("Construct OcciProviderItem {0}", userItem.Address);
      }

      if (userItem == null)
      {
        throw new ArgumentNullException("userItem");
      }

      if (provider == null)
      {
        throw new ArgumentNullException("provider");
      }

      _UserItem = userItem;
      _Provider = provider;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Handles the changing notification; it differs from DataChange only in the Item callback it
    /// invokes.
    /// </summary>
    internal void DataChanging(object sender, DataChangeEventArgs e)
    {
      InternalDataChange(e, (i, a) => i.OnChanging(a));
    }

    internal void DataChange(object sender, DataChangeEventArgs e)
    {
      InternalDataChange(e, (i, a) => i.OnChanged(a));
    }

    /// <summary>
    /// The position of GroupIndex in e.GroupIndexes also indexes ItemValues and ItemQualities, so
    /// for GroupIndexes [4, 7, 9] and GroupIndex 7, subIndex is 1. Events for another GroupId, or
    /// without this index, are ignored.
    /// </summary>
    private void InternalDataChange(DataChangeEventArgs e, Action<Item, ItemChangedEventArgs> invocation)
    {
      uint index = GroupIndex;
      var subIndex = e.GroupIndexes.IndexOf(index);
      if (subIndex != -1 && e.GroupId == GroupId)
      {
        var v1 = e.ItemValues[subIndex].value;
        v1 = GetRawData(v1);
        var result1 = new ItemValueResult(v1, OcciProvider.GetQuality(e.ItemQualities[subIndex].major_quality), e.ItemQualities[subIndex].utc.DateTime, new ItemResult(_UserItem, OcciProvider.ConvertToResultCode(e.ItemQualities[subIndex]), e.ItemQualities[subIndex].major_quality.ToString()));
        // The cache is set before the callback runs, so handlers that read DataValue see the new
        // value.
        _Cache = result1;
        _Cached = true;

        invocation(_UserItem, new ItemChangedEventArgs(result1, e.TransactionCounter));
      }
    }

    internal void OcciShutdownNotify()
    {
      // Keeps the last cached value but marks it NotConnected with no timestamp.
      var v = new ItemValueResult(_Cache != null ? _Cache.Value : null, DataQuality.NotConnected, null, new ItemResult(_UserItem, ResultCode.NotConnected, "NotConnected"));
      _Cache = v;
      _Cached = true;
      _UserItem.OnChanged(new ItemChangedEventArgs(v));
    }

    internal void OcciReconnectNotify()
    {
      // Reports Connected quality with a success result but leaves the cache alone, so DataValue
      // keeps the shutdown result until the next event or read.
      var v = new ItemValueResult(_Cache != null ? _Cache.Value : null, DataQuality.Connected, null, new ItemResult(_UserItem));

      _UserItem.OnChanged(new ItemChangedEventArgs(v));
    }

    /// <summary>
    /// Looked up again on every access; null means the provider has no mapping for this item.
    /// </summary>
    private OcciProvider.MappingValue MappingValue
    {
      get
      {
        return _Provider.DetermineMappingValue(_UserItem);
      }
    }

    internal uint GroupIndex
    {
      get
      {
        return _GroupIndex;
      }
      set
      {
        _GroupIndex = value;
      }
    }

    internal int GroupId
    {
      get;
      set;
    }

    internal string ItemId
    {
      get
      {
        return _UserItem.Address.ItemId;
      }
    }

    internal bool DisconnectSelf
    {
      get;
      set;
    }

    #endregion

    #region IProviderItem Members

    public ItemValueResult DataValue
    {
      get
      {
        if (_Cached)
        {
          return _Cache;
        }

        return new ItemValueResult(null, DataQuality.NotConnected, null, new ItemResult(_UserItem, ResultCode.NotConnected, "NotConnected"));
      }
    }

    public bool Connected
    {
      get
      {
        // A GroupId of 0 counts as not connected whatever the provider state is.
        return GroupId != 0 && _Provider.ConnectionState == ProviderState.Online;
      }
    }

    public ItemValueResult Read()
    {
      ItemValueResult result;
      try
      {
        var mappingItem = MappingValue;
        if (mappingItem == null)
        {
          return new ItemValueResult(null, DataQuality.NotConnected, null, new ItemResult(_UserItem, ResultCode.NotConnected, "NotConnected"));
        }

        try
        {
          // The lock is held from the group check through the group call; the early return below
          // still releases it through the finally block.
          mappingItem.Sync.EnterReadLock();

          if (mappingItem.OcciGroup == null || GroupIndex == UInt32.MaxValue)
          {
            return new ItemValueResult(null, DataQuality.NotConnected, null, new ItemResult(_UserItem, ResultCode.NotConnected, "NotConnected"));
          }

          IList<OCCI_ITEM_QUALITY> qualities;
          bool overallSuccess;
          // Only one index is requested, so the returned values and qualities each refer to this
          // item at position 0.
          var value = mappingItem.OcciGroup.read(new List<uint> { GroupIndex }, out overallSuccess, out qualities);
          var val = value.First().value;
          val = GetRawData(val);
          // Only successful reads update the cache; a failed read returns a null value with the
          // converted result code and is not cached.
          if (overallSuccess)
          {
            result = new ItemValueResult(val, OcciProvider.GetQuality(qualities[0].major_quality), qualities[0].utc.DateTime, new ItemResult(_UserItem));
            _Cache = result;
            _Cached = true;
          }
          else
          {
            result = new ItemValueResult(null, OcciProvider.GetQuality(qualities[0].major_quality), qualities[0].utc.DateTime, new ItemResult(_UserItem, OcciProvider.ConvertToResultCode(qualities[0]), qualities[0].ToString()));
          }

          if (_Logger.IsDebugEnabled)
          {
            _Logger.DebugFormat("Read Item with Address {0} - Value: {1}", _UserItem.Address, val);
          }
        }
        finally
        {
          if (mappingItem.Sync != null)
          {
            mappingItem.Sync.ExitReadLock();
          }
        }
      }
      catch (OcciException ex)
      {
        _Logger.Error("Read failed", ex);
        result = new ItemValueResult(null, DataQuality.Bad, null, new ItemResult(_UserItem, OcciProvider.ConvertToResultCode(ex.category), ex.Message));
      }

      return result;
    }

    /// <summary>
    /// Replaces an OCCI_BLOB with its data and an OCCI_BLOB array with an array of each blob's
    /// data; any other value is returned unchanged.
    /// </summary>
    internal static object GetRawData(object value)
    {
      if (value is OCCI_BLOB)
      {
        var blob = value as OCCI_BLOB;
        value = blob.data;
      }

      var blobs = value as OCCI_BLOB[];

      if (blobs != null)
      {
        value = (from b in blobs select b.data).ToArray();
      }

      return value;
    }

    public ItemResult Write(object value)
    {
      ItemResult result;
      try
      {
        if (_Logger.IsDebugEnabled)
        {
          _Logger.DebugFormat("Write Item with Address {0} - Value {1}", _UserItem.Address, value);
        }

        var mappingItem = MappingValue;
        if (mappingItem == null || GroupIndex == UInt32.MaxValue)
        {
          return new ItemResult(_UserItem, ResultCode.NotConnected, "Item is not connected");
        }

        try
        {
          mappingItem.Sync.EnterReadLock();

          if (mappingItem.OcciGroup == null)
          {
            return new ItemResult(_UserItem, ResultCode.NotConnected, "Item is not connected");
          }

          var i = GroupIndex;
          // The datatype list is read by the same GroupIndex position, and that datatype drives
          // both the value conversion and the tag on the OCCI_VALUE.
          var occiRetDataType = mappingItem.DatatypesOfItems.ElementAt((Int32)i);
          var byteorder = _Provider.DetermineByteOrder();
          // When the provider gives no byte order, the result is NotConnected and nothing is
          // written.
          if (byteorder != null)
          {
            var convertedValue = OcciProvider.ConvertedToOcciValueType(occiRetDataType, byteorder.Value, value);
            var itemVector = new List<uint> { i };
            var valuesToPublish = new List<OCCI_VALUE> { new OCCI_VALUE { value = convertedValue, datatype = occiRetDataType } };
            bool group;
            IList<OCCI_ITEM_ERROR> itemError;
            mappingItem.OcciGroup.write(itemVector, valuesToPublish, out group, out itemError);
            // When the group flag is false, the first item error supplies the result code and
            // reason.
            if (group)
            {
              result = new ItemResult(_UserItem);
            }
            else
            {
              result = new ItemResult(_UserItem, OcciProvider.ConvertToResultCode(itemError[0].error_code), itemError[0].reason);
            }
          }
          else
          {
            result = new ItemResult(_UserItem, ResultCode.NotConnected, "Couldn't determinate datatype of this item");
          }
        }
        finally
        {
          if (mappingItem.Sync != null)
          {
            mappingItem.Sync.ExitReadLock();
          }
        }
      }
      catch (OcciException ex)
      {
        _Logger.Error("Write failed", ex);
        result = new ItemResult(_UserItem, OcciProvider.ConvertToResultCode(ex.category), ex.Message);
      }

      return result;
    }

    #endregion

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only the disposing path does any work.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (_Logger.IsDebugEnabled)
        {
          _Logger.DebugFormat("Disposing OcciProviderItem {0}", ItemId);
        }

        try
        {
          // The item is disconnected from the provider only when DisconnectSelf is set; a failure
          // is logged and rethrown.
          if (DisconnectSelf)
          {
            _Provider.DisconnectItem(_UserItem);
          }
        }
        catch (Exception ex)
        {
          _Logger.Error("Dispose occi Item", ex);
          throw;
        }
      }
    }
  }
}
