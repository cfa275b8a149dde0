/*
 * Exposes the items of an OCCI data-access server through the dotNETOcci library. It opens one
 * session on first use and sorts connected items into server groups keyed by their rounded update
 * rate. Connect, Disconnect, Read, Write and ChangeAutoUpdate all split the caller's items by
 * GetMappingKey, handle each key's group, and write results back into arrays that follow the
 * caller's item order. _MapTable holds one MappingValue per key, which bundles the server group,
 * its provider items, their data types and the callback. A group is not edited in place: it is
 * rebuilt and swapped while both the table lock and the group's write lock are held, and reads and
 * writes hold its read lock. Session and shutdown callbacks switch the provider between Online and
 * Offline, and Dispose tears down items, groups, session and library in that order.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using MiveTra.Base.Communication.Items.Browse;
using MiveTra.Base.Communication.Items.Config;
using MiveTra.Base.Logging;
using dotNETOcci;
using dotNETOcci.Dio;
using dotNETOcci.Dio.Da;

namespace MiveTra.Base.Communication.Items.Provider
{
	/// <summary>
	/// Provides OCCI Items, typically OPC server items.
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Der occi Provider ist nun mal sehr komplex")]
	internal sealed class OcciProvider : ProviderBase, IOcciProvider
	{
		private static readonly ILogger _Logger = LogManager.GetLogger(typeof(OcciProvider));

		/// <summary>
		/// Separator character between server name and node names for the Occi browser.
		/// </summary>
		internal static char OcciNodeNameSperator = '.';

		/// <summary>
		/// Key for items without auto update or with a negative rate. Real rates are rounded to
		/// multiples of 10 and are never negative, so this key cannot collide with them in the
		/// shared map.
		/// </summary>
		private const int _NoUpdateKey = -1;
		private Occi _Occi;
		private readonly DistributedIo _DistributedIo;
		private readonly OcciShutdownNotifier _OcciShutdownNotifier;

		private DataAccess _DataAccess;
		private Session _Session;
		private OcciConnectionStatusNotifier _SessionNotifier;
		private readonly string _HostName;
		private readonly string _ServerName;
		/// <summary>
		/// Server byte order, known only after a session has been opened. GroupWrite reads its
		/// Value, so a write needs a session opened earlier. The value is kept when CreateBrowser
		/// closes its temporary session.
		/// </summary>
		private OCCI_BYTE_ORDER? _ByteOrder;
		private bool _Disposed;
		/// <summary>
		/// Built lazily by ConvertDataType on its first call and shared by all instances.
		/// </summary>
		private static Dictionary<OCCI_DATATYPE, Type> _DataTypeMapping;

		/// <summary>
		/// Caller items that currently have an OcciProviderItem attached; Dispose uses this list to
		/// disconnect whatever is still connected. It is guarded by locking the collection itself.
		/// </summary>
		private readonly Collection<Item> _ConnectedItems = new Collection<Item>();
		/// <summary>
		/// One entry per mapping key from GetMappingKey, and each entry's UpdateRate equals its
		/// key. Sync locks of entries are only entered while this dictionary is locked.
		/// </summary>
		private readonly Dictionary<int, MappingValue> _MapTable = new Dictionary<int, MappingValue>();
		/// <summary>
		/// Serialises session creation and disposal with the session and shutdown callbacks, so a
		/// state change from a callback cannot interleave with opening or closing the session.
		/// </summary>
		private readonly object _SessionSync = new object();
		/// <summary>
		/// Returned by State and IOcciProvider.ConnectionState, and changed only through
		/// OnStateChangedInternal.
		/// </summary>
		private ProviderState _State;

		/// <summary>
		/// Validates the configuration, then initialises the library and its distributed IO layer
		/// without connecting; IfSessionNotExistConnectToServer opens the session lazily. An empty
		/// host or server name is rejected with the same ArgumentNullException as a null
		/// configuration.
		/// </summary>
		public OcciProvider(OcciProviderConfig configuration)
		{
			_Logger.Debug("Construct OcciProvider");
			if( configuration == null || string.IsNullOrEmpty(configuration.HostName) || string.IsNullOrEmpty(configuration.ServerName) )
			{
				throw new ArgumentNullException("configuration");
			}
			_HostName = configuration.HostName;
			_ServerName = configuration.ServerName;
			try
			{
				_Occi = new Occi();
				_Occi.init();
				_DistributedIo = _Occi.distributed_io;
				// No policies are passed at this level; update rates are set per group by
				// CreateUpdateRatePolicy.
				_DistributedIo.init(new List<OCCI_POLICY>());
				_OcciShutdownNotifier = new OcciShutdownNotifier();
				// This notifier is handed to the session connect call, so a server shutdown
				// reaches OcciShutdownNotify until Dispose unsubscribes it.
				_OcciShutdownNotifier.ShutdownNotify += OcciShutdownNotify;

			}
			catch( OcciException ex )
			{
				// Library init errors are logged and rethrown, so the whole construction fails.
				_Logger.Error("Init failed", ex);
				throw;
			}
		}

		/// <summary>
		/// Opens a session only when none exists, and returns true only in that case. CreateBrowser
		/// uses the result to close a session it opened itself, while Connect keeps the session
		/// open. _SessionSync covers the whole check-and-create so two callers cannot both connect.
		/// </summary>
		private bool IfSessionNotExistConnectToServer()
		{
			lock(_SessionSync)
			{
				if( _Session == null )
				{
					_Session = _DistributedIo.connect(_HostName, _ServerName, typeof(OcciProvider).FullName, _OcciShutdownNotifier);
					_SessionNotifier = new OcciConnectionStatusNotifier();
					_SessionNotifier.DisconnectedNotify += SessionNotifierDisconnectedNotify;
					_SessionNotifier.ReconnectedNotify += SessionNotifierReconnectedNotify;
					// Registering the status callback routes session disconnect and reconnect to
					// the Offline and Online handlers below.
					_Session.connection_status_callback = _SessionNotifier;
					_DataAccess = _Session.data_access;
					// DataAccess and byte order are cached here for group creation, the browser
					// and GroupWrite.
					_ByteOrder = _Session.description.byte_order;
					OnStateChangedInternal(ProviderState.Online, "Connect");
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Allocates one result per caller item and lets ConnectGroup fill the positions for each
		/// rate group, so results come back in caller order however the items were grouped.
		/// </summary>
		private ItemResults InternalConnect(Item[] items)
		{
			ItemResult[] globalResults = new ItemResult[items.Length];
			foreach( IGrouping<int, Item> iGrouping in GetInternalGrouping(items) )
			{
				ConnectGroup(items, iGrouping, globalResults);
			}
			return new ItemResults(globalResults);
		}

		/// <summary>
		/// Connects one rate group. If a group already exists for that rate, a new group is built
		/// with the old items followed by the new ones, and the old group is then disposed. Results
		/// are written back to the positions of the items in the caller's array. An OcciException
		/// marks every item of the group with the converted error category. Any other exception is
		/// logged and marks every item of the group UnknownFailure.
		/// </summary>
		private void ConnectGroup(Item[] items, IGrouping<int, Item> grouping, ItemResult[] globalResults)
		{
			Item[] internalItemsOfGroup = grouping.ToArray(); //Zum beschleunigen der Laufzeit
			ItemResult[] resultsOfThisInternalGroup = new ItemResult[internalItemsOfGroup.Length];
			try
			{
				// Holding the table lock for the whole rebuild keeps other connect and disconnect
				// calls, and new read or write lookups, away from this key until the new group is
				// published.
				lock( _MapTable )
				{
					if( _MapTable.ContainsKey(grouping.Key) )
					{
						// add new item to existing group
						MappingValue mappingValue = _MapTable[grouping.Key];
						try
						{
							// The write lock waits until GroupRead and GroupWrite calls that are
							// already using the old group have finished.
							mappingValue.Sync.EnterWriteLock();
							OcciProviderItem[] oldItems = mappingValue.ListOfItems.Cast<OcciProviderItem>().ToArray();
							// Names are ordered old items first, then new ones. InternalConnect
							// relies on this order to map server slots back to items.
							List<string> allItemNamesOfNewGroup = oldItems.Select(i => i.ItemId).Concat(internalItemsOfGroup.Select(i => i.Address.ItemId)).ToList();
							//Prepare
							InternalConnect(mappingValue.UpdateRate, oldItems, internalItemsOfGroup, allItemNamesOfNewGroup, resultsOfThisInternalGroup);
							// The lock is released before Dispose, because Dispose disposes Sync
							// and sets it to null. The finally block then sees null and skips a
							// second release, so it releases the lock only when an exception left
							// it held.
							mappingValue.Sync.ExitWriteLock();
							//Remove the old group
							mappingValue.Dispose();
						}
						finally
						{
							if( mappingValue.Sync != null )
							{
								mappingValue.Sync.ExitWriteLock();
							}
						}
					}
					else
					{
						// A key without an entry gets a fresh group that contains only the new
						// items.
						List<string> allItemNamesOfNewGroup = internalItemsOfGroup.Select(i => i.Address.ItemId).ToList();
						InternalConnect(grouping.Key, null, internalItemsOfGroup, allItemNamesOfNewGroup, resultsOfThisInternalGroup);
					}
				}
				for( int i = 0; i < internalItemsOfGroup.Length; i++ )
				{
					// Array.IndexOf finds the first position of an item, so if the same Item
					// appears twice in the caller's array, only its first slot is filled.
					globalResults[Array.IndexOf(items, internalItemsOfGroup[i])] = resultsOfThisInternalGroup[i];
				}
			}
			catch( OcciException ex )
			{
				_Logger.Error("Connect failed", ex);
				foreach( Item item in internalItemsOfGroup )
				{
					// A server error fails the whole group, after InternalConnect has rolled back
					// what it had already attached.
					globalResults[Array.IndexOf(items, item)] = new ItemResult(item, ConvertToResultCode(ex.category), ex.Message);
				}
			}
			catch( Exception ex )
			{
				_Logger.Fatal("Create group failed", ex);
				foreach( Item item in internalItemsOfGroup )
				{
					globalResults[Array.IndexOf(items, item)] = new ItemResult(item, ResultCode.UnknownFailure, ex.Message);
				}
			}
		}

		/// <summary>
		/// Returns an empty list for a rate of 0 or less, so those groups are created without a
		/// rate policy. Otherwise it returns one required policy that carries the rate as an
		/// unsigned int.
		/// </summary>
		private static IList<OCCI_POLICY> CreateUpdateRatePolicy(int updateRate)
		{
			IList<OCCI_POLICY> itemPolicies = new List<OCCI_POLICY>();
			if( updateRate > 0 )
			{
				itemPolicies.Add(new OCCI_POLICY
				{
					id = OCCI_POLICY.OCCI_PO_DA_UPDATE_RATE,
					level = OCCI_POLICY_LEVEL.OCCI_POLICY_REQUIRED,
					value = new OCCI_VALUE()
					{
						datatype = OCCI_DATATYPE.OCCI_DT_UINT,
						value = Converters.TryTo<uint>(updateRate)
					}
				});
			}
			return itemPolicies;
		}

		/// <summary>
		/// If oldItems is null a new group is created, otherwise the existing group is extended by the new items.
		/// </summary>
		private MappingValue InternalConnect(int updateRate, IEnumerable<OcciProviderItem> oldItems, Item[] internalItemsOfGroup, List<string> allItemNamesOfNewGroup, ItemResult[] results)
		{
			// allItems mirrors the new group's layout: each old provider item at its position,
			// followed by one null placeholder per new item. Index i is therefore also the item's
			// slot in the new group and in itemErrors.
			List<OcciProviderItem> allItems = new List<OcciProviderItem>();
			if( oldItems != null )
			{
				allItems.AddRange(oldItems);
			}
			if( internalItemsOfGroup != null )
			{
				OcciProviderItem nullObject = null;
				allItems.AddRange(internalItemsOfGroup.Select(t => nullObject));
			}
			IList<OCCI_ITEM_ERROR> itemErrors;
			Group occiGroup = _DataAccess.create_group(Guid.NewGuid().ToString(), allItemNamesOfNewGroup, CreateUpdateRatePolicy(updateRate), out itemErrors);
			InternalGroupCallback internalGroupCallback = null;
			// The group's hash code becomes the GroupId. It is stamped on every item of the group
			// and carried in the callback's DataChangeEventArgs.
			int key = occiGroup.GetHashCode();
			// Only groups with a positive rate get a callback. Rate 0 and the no-update key
			// produce groups that are read only on request through GroupRead.
			if( updateRate > 0 )
			{
				internalGroupCallback = new InternalGroupCallback
				{
					GroupId = key
				};
			}
			// Counts the old items seen so far. Old items come first, so at any new item the
			// counter equals the number of old items.
			int counter = 0;

			List<IProviderItem> listOfItems = new List<IProviderItem>();
			List<Item> newConnectedItems = new List<Item>();
			MappingValue previousValue;
			// Remembered so the catch block can put the old entry back if publishing fails.
			_MapTable.TryGetValue(updateRate, out previousValue);
			// Group id and slot of every old item, put back if the new group cannot be published.
			List<Tuple<OcciProviderItem, int, uint>> oldPositions = allItems.Where(t => t != null).Select(t => Tuple.Create(t, t.GroupId, t.GroupIndex)).ToList();
			// The data type array comes from the server's item descriptions and is indexed by
			// GroupIndex in GroupWrite. ListOfItems holds only items that got a provider item, so
			// items the server rejected are missing from it.
			MappingValue mappingValue = new MappingValue(
				occiGroup,
				listOfItems,
				occiGroup.group_item_descriptions.Select(i => i.datatype).ToArray(),
				internalGroupCallback,
				updateRate);
			try
			{
				for( int i = 0; i < allItems.Count; i++ )
				{
					OcciProviderItem resultItem = null;
					if( allItems[i] != null )
					{
						// There is an old item
						counter++;
						resultItem = allItems[i];
						listOfItems.Add(resultItem);
					}
					else if( internalItemsOfGroup != null )
					{
						// Example: with 2 old and 3 new items, at i = 3 the counter is 2, so
						// realIndex is 1, the second new item, and results[1] belongs to it.
						int realIndex = i - counter;

						if( itemErrors[i].error_code == OCCI_ITEM_ERRORCODE.OCCI_ERR_SUCCESS )
						{
							try
							{
								// Create a new item
								resultItem = new OcciProviderItem(internalItemsOfGroup[realIndex], this);
								// Set true for newly created provider items; InternalDisconnect
								// and the rollback below clear it before they dispose the item.
								resultItem.DisconnectSelf = true;
								ProviderBase.AttachProviderItem(internalItemsOfGroup[realIndex], resultItem);

								lock( _ConnectedItems )
								{
									_ConnectedItems.Add(internalItemsOfGroup[realIndex]);
								}

								newConnectedItems.Add(internalItemsOfGroup[realIndex]);
								results[realIndex] = new ItemResult(internalItemsOfGroup[realIndex]);
							}
							catch
							{
								// A failure while attaching disposes the half-made provider item,
								// then the outer catch rolls back the items created earlier in
								// this call.
								if( resultItem != null )
								{
									resultItem.Dispose();
									resultItem = null;
								}

								_Logger.Error("Internal unknown error!");
								throw;
							}
							listOfItems.Add(resultItem);
						}
						else
						{
							// Items the server rejected get an error result and no provider item,
							// and their slot stays in the group unused.
							results[realIndex] = new ItemResult(internalItemsOfGroup[realIndex], ConvertToResultCode(itemErrors[i].error_code), itemErrors[i].reason);
						}
					}
					// Old and new items both get the new GroupId and slot; for old items this
					// overwrites the values saved in oldPositions.
					if( resultItem != null )
					{
						resultItem.GroupId = key;
						resultItem.GroupIndex = checked((uint)i);

						if( internalGroupCallback != null )
						{
							// Items subscribe to the new callback here; the old group's
							// MappingValue.Dispose later removes them from the old callback.
							internalGroupCallback.DataChanging += resultItem.DataChanging;
							internalGroupCallback.DataChange += resultItem.DataChange;
						}
					}
				}

				// Publishing replaces any old entry for this rate; ConnectGroup still disposes the
				// old MappingValue afterwards.
				_MapTable[mappingValue.UpdateRate] = mappingValue;
				//Call DataChanged after the new item was published
				PrepareChangedEvent(newConnectedItems, internalGroupCallback, occiGroup);
			}
			catch
			{
				// The rollback disposes and detaches the provider items created in this call and
				// restores the old items' group ids and slots. It puts the previous table entry
				// back if this call had replaced it, and disposes the new group before rethrowing.
				if( mappingValue != null )
				{
					foreach( Item newItem in newConnectedItems )
					{
						OcciProviderItem newProviderItem = ProviderBase.GetProviderItem(newItem) as OcciProviderItem;
						if( newProviderItem != null )
						{
							newProviderItem.DisconnectSelf = false;
							newProviderItem.Dispose();
							ProviderBase.DetachProviderItem(newItem, newProviderItem);
						}
						lock( _ConnectedItems )
						{
							_ConnectedItems.Remove(newItem);
						}
					}
					foreach( Tuple<OcciProviderItem, int, uint> oldPosition in oldPositions )
					{
						oldPosition.Item1.GroupId = oldPosition.Item2;
						oldPosition.Item1.GroupIndex = oldPosition.Item3;
					}
					MappingValue currentValue;
					// Checking that the entry is still this call's value avoids undoing the table
					// when the failure came before publishing.
					if( _MapTable.TryGetValue(updateRate, out currentValue) && currentValue == mappingValue )
					{
						if( previousValue != null )
						{
							_MapTable[updateRate] = previousValue;
						}
						else
						{
							_MapTable.Remove(updateRate);
						}
					}
					mappingValue.Dispose();
					mappingValue = null;
				}
				_Logger.Error("Internal unknown error!");
				throw;
			}
			return mappingValue;
		}

		/// <summary>
		/// Raises a Connected change on each new item first, then assigns the callback and starts
		/// server data change, so no value from this group's callback can arrive before the
		/// Connected notice.
		/// </summary>
		private void PrepareChangedEvent(IEnumerable<Item> newConnectedItems, InternalGroupCallback groupCallback, Group occiGroup)
		{
			// Fill all new connected items with a connected value.
			// All other values are caught by the IProviderItem Interface.
			foreach( Item item in newConnectedItems )
			{
				item.OnChanged(new ItemChangedEventArgs(new ItemValueResult(null, DataQuality.Connected, null, new ItemResult(item))));
			}
			if( groupCallback != null )
			{
				// The items' handlers were added earlier, so for each data change the provider's
				// own handler runs after them.
				groupCallback.DataChange += InternalOnDataChanged;
				occiGroup.callback = groupCallback;
				occiGroup.activate_data_change();
			}
		}

		/// <summary>
		/// Removes the given items from their rate group. If they are as many as the group holds,
		/// the table entry is dropped and the group disposed. Otherwise a new group is built from
		/// the remaining items and swapped in, and results are written back in caller order.
		/// </summary>
		private void DisconnectGroup(Item[] items, IGrouping<int, Item> grouping, ItemResult[] globalResults)
		{
			Item[] internalItemsOfGroup = grouping.ToArray();
			ItemResult[] resultsOfThisInternalGroup;

			try
			{
				resultsOfThisInternalGroup = new ItemResult[internalItemsOfGroup.Length];
				lock( _MapTable )
				{
					MappingValue mappingValue = _MapTable[grouping.Key];
					try
					{
						mappingValue.Sync.EnterWriteLock();

						// Example: for a group of 3 items, passing all 3 drops the entry; passing
						// 1 regroups the other 2 into slots 0 and 1.
						if( internalItemsOfGroup.Length == mappingValue.ListOfItems.Count )
						{
							_MapTable.Remove(mappingValue.UpdateRate);
							InternalDisconnect(internalItemsOfGroup, resultsOfThisInternalGroup, mappingValue);
							mappingValue.Sync.ExitWriteLock();
							mappingValue.Dispose();
						}
						else
						{
							// Remove this item and regenerate the group
							List<OcciProviderItem> allItems = mappingValue.ListOfItems.Cast<OcciProviderItem>().ToList();
							List<OcciProviderItem> remainingItems = allItems.Except(internalItemsOfGroup.Select(i => (OcciProviderItem)i.ProviderItem)).ToList();
							//Prepare events
							InternalDisconnect(internalItemsOfGroup, resultsOfThisInternalGroup, mappingValue);

							List<string> allItemNamesOfNewGroup = remainingItems.Select(i => i.ItemId).ToList();
							// With no new items InternalConnect writes no results, so null is
							// passed for them. The old mappingValue was already unhooked by
							// InternalDisconnect above.
							InternalConnect(mappingValue.UpdateRate, remainingItems, null, allItemNamesOfNewGroup, null);
							mappingValue.Sync.ExitWriteLock();
							mappingValue.Dispose();
						}
					}
					finally
					{
						if( mappingValue.Sync != null )
						{
							mappingValue.Sync.ExitWriteLock();
						}
					}
				}
				for( int i = 0; i < internalItemsOfGroup.Length; i++ )
				{
					globalResults[Array.IndexOf(items, internalItemsOfGroup[i])] = resultsOfThisInternalGroup[i];
				}
			}
			catch( OcciException ex )
			{
				_Logger.Error("Disconnect failed", ex);
				foreach( Item item in internalItemsOfGroup )
				{
					globalResults[Array.IndexOf(items, item)] = new ItemResult(item, ConvertToResultCode(ex.category), ex.Message);
				}
			}
		}

		/// <summary>
		/// First unhooks the provider's handler from the group's callback. Then, for each given
		/// item with an attached OcciProviderItem, it resets the slot and GroupId, notifies,
		/// disposes and detaches the provider item, removes the Item from _ConnectedItems and
		/// reports success. Items without a provider item keep a null result.
		/// </summary>
		private void InternalDisconnect(Item[] internalItemsOfGrouping, ItemResult[] resultsOfThisInternalGroup, MappingValue mappingValue)
		{
			DeactivateCallback(mappingValue.UpdateRate, mappingValue.CallbackChannel);
			for( int i = 0; i < internalItemsOfGrouping.Length; i++ )
			{
				OcciProviderItem providerItem = ProviderBase.GetProviderItem(internalItemsOfGrouping[i]) as OcciProviderItem;
				if( providerItem != null )
				{
					// ShutdownItems checks for GroupId 0 to skip items that no longer belong to a
					// group.
					providerItem.GroupIndex = UInt32.MaxValue;
					providerItem.GroupId = 0;
					providerItem.DisconnectSelf = false;
					providerItem.OcciShutdownNotify();
					providerItem.Dispose();
					ProviderBase.DetachProviderItem(internalItemsOfGrouping[i], providerItem);
					lock( _ConnectedItems )
					{
						_ConnectedItems.Remove(internalItemsOfGrouping[i]);
					}
					resultsOfThisInternalGroup[i] = new ItemResult(internalItemsOfGrouping[i]);
				}
			}
		}

		/// <summary>
		/// Reads the current values of one rate group in a single server call. Items without a
		/// provider item get NotConnected; the rest are read by their GroupIndex, and results are
		/// matched back by position.
		/// </summary>
		private void GroupRead(Item[] items, IGrouping<int, Item> grouping, ItemValueResult[] globalResults)
		{
			Item[] internalItemsOfGrouping = grouping.ToArray();
			try
			{
				MappingValue value;
				lock( _MapTable )
				{
					if( !_MapTable.ContainsKey(grouping.Key) )
					{
						ItemsAreNotConnected(items, globalResults, internalItemsOfGrouping);
						return;
					}
					value = _MapTable[grouping.Key];
					// The read lock is taken while the table is still locked, so a rebuild cannot
					// swap and dispose this entry between lookup and lock. A rebuild of this group
					// then waits for the read to finish.
					value.Sync.EnterReadLock();
				}
				try
				{
					Group occiGroup = value.OcciGroup;
					if( occiGroup == null )
					{
						ItemsAreNotConnected(items, globalResults, internalItemsOfGrouping);
						return;
					}
					List<uint> groupIndexes = new List<uint>();
					List<Item> validItemsForCall = new List<Item>();
					foreach( Item item in internalItemsOfGrouping )
					{
						OcciProviderItem providerItem = item.ProviderItem as OcciProviderItem;
						if( providerItem == null )
						{
							globalResults[Array.IndexOf(items, item)] = new ItemValueResult(null, DataQuality.NotConnected, null, new ItemResult(item, ResultCode.NotConnected, "Item is not connected"));
							continue;
						}
						groupIndexes.Add(providerItem.GroupIndex);
						validItemsForCall.Add(item);
					}

					if( groupIndexes.Any() )
					{
						bool allQualitiesGood;
						IList<OCCI_ITEM_QUALITY> itemQualities;
						IList<OCCI_VALUE> callResult = occiGroup.read(groupIndexes, out allQualitiesGood, out itemQualities);

						// callResult and itemQualities are taken to follow the order of
						// groupIndexes, so entry i belongs to validItemsForCall[i].
						for( int i = 0; i < callResult.Count; i++ )
						{
							object rawData = callResult[i].value;

							rawData = OcciProviderItem.GetRawData(rawData);

							// The timestamp comes from the quality's UTC time, the result code
							// from the quality overload of ConvertToResultCode, and the message is
							// the major quality's name.
							globalResults[Array.IndexOf(items, validItemsForCall[i])] = new ItemValueResult(rawData, GetQuality(itemQualities[i].major_quality), itemQualities[i].utc.DateTime, new ItemResult(validItemsForCall[i], ConvertToResultCode(itemQualities[i]), itemQualities[i].major_quality.ToString()));
						}
					}
				}
				finally
				{
					value.Sync.ExitReadLock();
				}
			}
			catch( OcciException ex )
			{
				_Logger.Error("Group read failed", ex);
				// On a server error every item of the group gets Bad quality, whether or not it
				// was connected.
				foreach( Item item in internalItemsOfGrouping )
				{
					globalResults[Array.IndexOf(items, item)] = new ItemValueResult(null, DataQuality.Bad, null, new ItemResult(item, ConvertToResultCode(ex.category), ex.Message));
				}
			}
		}

		/// <summary>
		/// values follows the order of the grouping, as built by Write. Each value is converted to
		/// the server data type of the item's slot before one write call, and per-item errors are
		/// mapped back by position.
		/// </summary>
		private void GroupWrite(Item[] items, object[] values, IGrouping<int, Item> grouping, ItemResult[] globalResults)
		{
			Item[] internalItemsOfGrouping = grouping.ToArray();
			try
			{
				MappingValue value;
				lock( _MapTable )
				{
					if( !_MapTable.ContainsKey(grouping.Key) )
					{
						ItemsAreNotConnected(items, globalResults, internalItemsOfGrouping);
						return;
					}
					value = _MapTable[grouping.Key];
					value.Sync.EnterReadLock();
				}
				try
				{
					Group occiGroup = value.OcciGroup;
					if( occiGroup == null )
					{
						ItemsAreNotConnected(items, globalResults, internalItemsOfGrouping);
						return;
					}
					List<OCCI_VALUE> occiValues = new List<OCCI_VALUE>();
					List<uint> groupIndexes = new List<uint>();
					List<Item> validItemsForCall = new List<Item>();
					for( int i = 0; i < internalItemsOfGrouping.Length; i++ )
					{
						Item item = internalItemsOfGrouping[i];
						OcciProviderItem providerItem = item.ProviderItem as OcciProviderItem;
						if( providerItem == null )
						{
							globalResults[Array.IndexOf(items, item)] = new ItemResult(item, ResultCode.NotConnected, "Item is not connected");
							continue;
						}
						groupIndexes.Add(providerItem.GroupIndex);
						// DatatypesOfItems is indexed by slot, so a value for slot 4 is converted
						// to the type the server reported for slot 4.
						OCCI_DATATYPE itemDatatype = value.DatatypesOfItems[providerItem.GroupIndex];
						// _ByteOrder.Value needs a session to have been opened; the byte order
						// only ends up in blob values.
						object convertedValue = ConvertedToOcciValueType(itemDatatype, _ByteOrder.Value, values[i]);

						occiValues.Add(new OCCI_VALUE { value = convertedValue, datatype = itemDatatype });
						validItemsForCall.Add(item);
					}
					if( validItemsForCall.Any() )
					{
						bool allGood;
						IList<OCCI_ITEM_ERROR> itemErrors;
						occiGroup.write(groupIndexes, occiValues, out allGood, out itemErrors);
						for( int i = 0; i < validItemsForCall.Count; i++ )
						{
							if( itemErrors[i].error_code == OCCI_ITEM_ERRORCODE.OCCI_ERR_SUCCESS )
							{
								globalResults[Array.IndexOf(items, validItemsForCall[i])] = new ItemResult(validItemsForCall[i]);
							}
							else
							{
								globalResults[Array.IndexOf(items, validItemsForCall[i])] = new ItemResult(validItemsForCall[i], ConvertToResultCode(itemErrors[i].error_code), itemErrors[i].reason);
							}
						}
					}
				}
				finally
				{
					value.Sync.ExitReadLock();
				}
			}
			catch( OcciException ex )
			{
				_Logger.Error("Write failed", ex);
				foreach( Item item in internalItemsOfGrouping )
				{
					globalResults[Array.IndexOf(items, item)] = new ItemResult(item, ConvertToResultCode(ex.category), ex.Message);
				}
			}
		}

		/// <summary>
		/// Converts a value to the .NET type of an OCCI data type using ConvertDataType and
		/// Converters.TryTo. Blob types wrap the byte data together with the byte order. Array
		/// types accept either an array, converted element by element, or a single value, wrapped
		/// into a one-element array. A failed conversion logs a warning and leaves null where the
		/// value would be.
		/// </summary>
		internal static object ConvertedToOcciValueType(OCCI_DATATYPE datatype, OCCI_BYTE_ORDER byteOrder, object value)
		{
			// Blob Handling
			if( datatype == OCCI_DATATYPE.OCCI_DT_BLOB )
			{
				OCCI_BLOB blob = new OCCI_BLOB();
				// Blob data goes through the UCHAR_ARRAY conversion, and the result is cast to
				// byte[].
				blob.data = (byte[])ConvertedToOcciValueType(OCCI_DATATYPE.OCCI_DT_UCHAR_ARRAY, byteOrder, value);
				blob.byte_order = byteOrder;
				return blob;
			}
			if( datatype == OCCI_DATATYPE.OCCI_DT_BLOB_ARRAY )
			{
				Array sourceArray = value as Array;
				if( sourceArray == null )
				{
					// A single non-array value becomes an array holding one blob.
					return new[] { (OCCI_BLOB)ConvertedToOcciValueType(OCCI_DATATYPE.OCCI_DT_BLOB, byteOrder, value) };
				}

				OCCI_BLOB[] blobArray = new OCCI_BLOB[sourceArray.Length];
				for( int i = 0; i < sourceArray.Length; i++ )
				{
					blobArray[i] = (OCCI_BLOB)ConvertedToOcciValueType(OCCI_DATATYPE.OCCI_DT_BLOB, byteOrder, sourceArray.GetValue(i));
				}
				return blobArray;
			}

			Array a = value as Array;
			if( OCCI_VALUE.is_array_type(datatype) )
			{
				// Since is_array_type holds here, XOR with the array mask yields the element data
				// type, whose .NET type is looked up next.
				datatype = (OCCI_DATATYPE)((long)datatype ^ OCCI_VALUE.OCCI_DT_MASK_ARRAY);
				if( a == null )
				{
					object newConvertedValue = Converters.TryTo(ConvertDataType(datatype), value);
					if( newConvertedValue == null )
					{
						_Logger.WarnFormat("Couldn't convert single array item {0} into a {1}", value ?? "(null)", datatype);
					}
					Array singleItemArray = Array.CreateInstance(ConvertDataType(datatype), 1);
					singleItemArray.SetValue(newConvertedValue, 0);
					return singleItemArray;
				}
				Type toTypeOfInternalValue = ConvertDataType(datatype);
				// An array that already has the target element type is returned as is, without
				// copying.
				if( toTypeOfInternalValue == a.GetType().GetElementType() )
				{
					return a;
				}
				// Otherwise a new array of the target element type is filled element by element,
				// and a failed element is logged with its index.
				Array convertedArray = Array.CreateInstance(toTypeOfInternalValue, a.Length);
				for( int i = 0; i < a.Length; i++ )
				{
					object newConvertedValue = Converters.TryTo(toTypeOfInternalValue, a.GetValue(i));
					if( newConvertedValue == null )
					{
						_Logger.WarnFormat("Couldn't convert {0} into a {1} (Index: {2})", a.GetValue(i) ?? "(null)", datatype, i);
					}
					convertedArray.SetValue(newConvertedValue, i);
				}
				return convertedArray;
			}
			object convertedValue = Converters.TryTo(ConvertDataType(datatype), value);
			if( convertedValue == null )
			{
				_Logger.WarnFormat("Couldn't convert {0} into a {1}", value ?? "(null)", datatype);
			}
			return convertedValue;
		}

		/// <summary>
		/// Removes only the provider's own handler; MappingValue.Dispose removes the items'
		/// handlers. Groups with a rate of 0 or less have no callback, so nothing is done for them.
		/// </summary>
		private void DeactivateCallback(int updateRateInMs, InternalGroupCallback callbackChannel)
		{
			if( updateRateInMs > 0 )
			{
				callbackChannel.DataChange -= InternalOnDataChanged;
			}
		}

		/// <summary>
		/// Forwards any group's data change to the base class without the values.
		/// </summary>
		private void InternalOnDataChanged(object sender, DataChangeEventArgs e)
		{
			OnDataChanged();
		}

		/// <summary>
		/// GroupBy keeps the order in which keys first appear and the order of items within each
		/// group.
		/// </summary>
		private static IEnumerable<IGrouping<int, Item>> GetInternalGrouping(IEnumerable<Item> items)
		{
			return items.GroupBy(GetMappingKey);
		}

		/// <summary>
		/// Rounds the update rate up to the next multiple of 10 so nearby rates share one group.
		/// For example, 15 gives ceil(1.5) * 10 = 20, 20 stays 20 and 0 stays 0. Items without auto
		/// update, or with a negative rate, get _NoUpdateKey.
		/// </summary>
		private static int GetMappingKey(Item item)
		{
			if( !item.AutoUpdate || item.UpdateRateInMilliseconds < 0 )
			{
				return _NoUpdateKey;
			}
			int key = (int)Math.Ceiling(item.UpdateRateInMilliseconds / 10d) * 10;
			return key;
		}

		#region Convert
		/// <summary>
		/// Both string kinds map to string, and both BLOB and UCHAR_ARRAY map to byte[]. Any type
		/// not listed throws ArgumentOutOfRangeException.
		/// </summary>
		internal static Type ConvertDataType(OCCI_DATATYPE datatype)
		{
			if( _DataTypeMapping == null )
			{
				_DataTypeMapping = new Dictionary<OCCI_DATATYPE, Type>
				{
					{ OCCI_DATATYPE.OCCI_DT_EMPTY, typeof(object) },
					{ OCCI_DATATYPE.OCCI_DT_BOOL, typeof(bool) },
					{ OCCI_DATATYPE.OCCI_DT_CHAR, typeof(sbyte) },
					{ OCCI_DATATYPE.OCCI_DT_UCHAR, typeof(byte) },
					{ OCCI_DATATYPE.OCCI_DT_SHORT, typeof(short) },
					{ OCCI_DATATYPE.OCCI_DT_USHORT, typeof(ushort) },
					{ OCCI_DATATYPE.OCCI_DT_INT, typeof(int) },
					{ OCCI_DATATYPE.OCCI_DT_UINT, typeof(uint) },
					{ OCCI_DATATYPE.OCCI_DT_LONG, typeof(long) },
					{ OCCI_DATATYPE.OCCI_DT_ULONG, typeof(ulong) },
					{ OCCI_DATATYPE.OCCI_DT_FLOAT, typeof(float) },
					{ OCCI_DATATYPE.OCCI_DT_REAL, typeof(double) },
					{ OCCI_DATATYPE.OCCI_DT_TIMESTAMP, typeof(DateTimeOffset) },
					{ OCCI_DATATYPE.OCCI_DT_STRING, typeof(string) },
					{ OCCI_DATATYPE.OCCI_DT_WSTRING, typeof(string) },
					{ OCCI_DATATYPE.OCCI_DT_BLOB, typeof(byte[]) },
					{ OCCI_DATATYPE.OCCI_DT_BOOL_ARRAY, typeof(bool[]) },
					{ OCCI_DATATYPE.OCCI_DT_CHAR_ARRAY, typeof(sbyte[]) },
					{ OCCI_DATATYPE.OCCI_DT_UCHAR_ARRAY, typeof(byte[]) },
					{ OCCI_DATATYPE.OCCI_DT_SHORT_ARRAY, typeof(short[]) },
					{ OCCI_DATATYPE.OCCI_DT_USHORT_ARRAY, typeof(ushort[]) },
					{ OCCI_DATATYPE.OCCI_DT_INT_ARRAY, typeof(int[]) },
					{ OCCI_DATATYPE.OCCI_DT_UINT_ARRAY, typeof(uint[]) },
					{ OCCI_DATATYPE.OCCI_DT_LONG_ARRAY, typeof(long[]) },
					{ OCCI_DATATYPE.OCCI_DT_ULONG_ARRAY, typeof(ulong[]) },
					{ OCCI_DATATYPE.OCCI_DT_FLOAT_ARRAY, typeof(float[]) },
					{ OCCI_DATATYPE.OCCI_DT_REAL_ARRAY, typeof(double[]) },
					{ OCCI_DATATYPE.OCCI_DT_TIMESTAMP_ARRAY, typeof(DateTimeOffset[]) },
					{ OCCI_DATATYPE.OCCI_DT_STRING_ARRAY, typeof(string[]) },
					{ OCCI_DATATYPE.OCCI_DT_WSTRING_ARRAY, typeof(string[]) },
					{ OCCI_DATATYPE.OCCI_DT_BLOB_ARRAY, typeof(byte[][]) }
				};
			}
			if( _DataTypeMapping.ContainsKey(datatype) )
			{
				return _DataTypeMapping[datatype];
			}
			throw new ArgumentOutOfRangeException("datatype");
		}

		/// <summary>
		/// Maps the error category of a failed library call: DIO becomes NotConnected, INTERNAL
		/// becomes ConfigurationNotFound, and the other listed categories become ProviderError.
		/// Unlisted categories throw.
		/// </summary>
		internal static ResultCode ConvertToResultCode(OCCI_ERROR_CATEGORY occiErrorCategory)
		{
			switch( occiErrorCategory )
			{
				case OCCI_ERROR_CATEGORY.OCCI_ERR_CATEGORY_DA:
					return ResultCode.ProviderError;
				case OCCI_ERROR_CATEGORY.OCCI_ERR_CATEGORY_AE:
					return ResultCode.ProviderError;
				case OCCI_ERROR_CATEGORY.OCCI_ERR_CATEGORY_DIO:
					return ResultCode.NotConnected;
				case OCCI_ERROR_CATEGORY.OCCI_ERR_CATEGORY_INTERNAL:
					return ResultCode.ConfigurationNotFound;
				case OCCI_ERROR_CATEGORY.OCCI_ERR_CATEGORY_LINK_MAINT:
					return ResultCode.ProviderError;
				default:
					throw new ArgumentOutOfRangeException("occiErrorCategory");
			}
		}

		/// <summary>
		/// Only success and ITEM_ID_NOT_FOUND (InvalidAddress) are distinguished; every other
		/// listed code is ProviderError. Unlisted codes throw with the code in the message.
		/// </summary>
		internal static ResultCode ConvertToResultCode(OCCI_ITEM_ERRORCODE occiItemErrorcode)
		{
			switch( occiItemErrorcode )
			{
				case OCCI_ITEM_ERRORCODE.OCCI_ERR_SUCCESS:
					return ResultCode.Success;
				case OCCI_ITEM_ERRORCODE.OCCI_ERR_ITEM_ID_NOT_FOUND:
					return ResultCode.InvalidAddress;
				case OCCI_ITEM_ERRORCODE.OCCI_ERR_ITEM_ID_DEFINITION:
					return ResultCode.ProviderError;
				case OCCI_ITEM_ERRORCODE.OCCI_ERR_ITEM_ACTIVE_NOT_POSSIBLE:
					return ResultCode.ProviderError;
				case OCCI_ITEM_ERRORCODE.OCCI_ERR_ITEM_INVALID_valueTYPE:
					return ResultCode.ProviderError;
				case OCCI_ITEM_ERRORCODE.OCCI_ERR_ITEM_PATH_DEFINITION:
					return ResultCode.ProviderError;
				case OCCI_ITEM_ERRORCODE.OCCI_ERR_ITEM_INVALID_OUTPUT_STATE:
					return ResultCode.ProviderError;
				case OCCI_ITEM_ERRORCODE.OCCI_ERR_ITEM_WRITE:
					return ResultCode.ProviderError;
				case OCCI_ITEM_ERRORCODE.OCCI_ERR_FORMAT_NOT_SUPPORTED:
					return ResultCode.ProviderError;
				default:
					throw new ArgumentOutOfRangeException("occiItemErrorcode", "Unknown error code " + occiItemErrorcode);
			}
		}

		internal static DataQuality GetQuality(OCCI_MAJOR_QUALITY occiMajorQuality)
		{
			switch( occiMajorQuality )
			{
				case OCCI_MAJOR_QUALITY.OCCI_QUALITY_GOOD:
					return DataQuality.Good;
				case OCCI_MAJOR_QUALITY.OCCI_QUALITY_BAD:
					return DataQuality.Bad;
				case OCCI_MAJOR_QUALITY.OCCI_QUALITY_UNCERTAIN:
					return DataQuality.Unknown;
				default:
					throw new ArgumentOutOfRangeException("occiMajorQuality");
			}
		}

		/// <summary>
		/// Only BAD is refined by its minor quality. UNCERTAIN counts as UnknownFailure here, while
		/// GetQuality reports it as Unknown.
		/// </summary>
		internal static ResultCode ConvertToResultCode(OCCI_ITEM_QUALITY occiQuality)
		{
			switch( occiQuality.major_quality )
			{
				case OCCI_MAJOR_QUALITY.OCCI_QUALITY_GOOD:
					return ResultCode.Success;
				case OCCI_MAJOR_QUALITY.OCCI_QUALITY_BAD:
					if( OCCI_ITEM_QUALITY.OCCI_QUALITY_ITEM_NOT_EXIST == occiQuality.minor_quality )
					{
						return ResultCode.InvalidAddress;
					}
					if( OCCI_ITEM_QUALITY.OCCI_QUALITY_NOT_CONNECTED == occiQuality.minor_quality )
					{
						return ResultCode.NotConnected;
					}
					if( OCCI_ITEM_QUALITY.OCCI_QUALITY_UPDATING_ITEMS == occiQuality.minor_quality )
					{
						return ResultCode.ServerNotAvailable;
					}
					return ResultCode.UnknownFailure;
				case OCCI_MAJOR_QUALITY.OCCI_QUALITY_UNCERTAIN:
					return ResultCode.UnknownFailure;
				default:
					throw new ArgumentOutOfRangeException("occiQuality");
			}
		}
		#endregion

		/// <summary>
		/// Handles a server shutdown under the session lock: it is ignored after Dispose, otherwise
		/// it marks the provider Offline and notifies grouped items. The session object is left as
		/// it is.
		/// </summary>
		private void OcciShutdownNotify(object sender, EventArgs eventArgs)
		{
			lock( _SessionSync )
			{
				if( _Disposed )
				{
					return;
				}
				OnStateChangedInternal(ProviderState.Offline, "ShutdownNotify");
				ShutdownItems();
			}
		}

		/// <summary>
		/// Logs every call as a warning, even without a change, but calls OnStateChanged only on an
		/// actual change. For example, a reconnect while already Online logs but raises nothing.
		/// </summary>
		private void OnStateChangedInternal(ProviderState newState, string reason)
		{
			ProviderState oldState = State;
			_State = newState;
			_Logger.WarnFormat("State of provider changed from {0} to {1}, Reason: {2}. Hostname={3}, Servername={4}", oldState, newState, reason, _HostName, _ServerName);
			if( newState != oldState )
			{
				OnStateChanged(new ProviderStateChangedEventArgs(oldState, newState));
			}
		}

		/// <summary>
		/// Calls OcciShutdownNotify on each provider item that is still in a group;
		/// InternalDisconnect sets GroupId to 0 on detached items.
		/// </summary>
		private void ShutdownItems()
		{
			lock( _MapTable )
			{
				foreach( KeyValuePair<int, MappingValue> keyValuePair in _MapTable )
				{
					IEnumerable<OcciProviderItem> items = keyValuePair.Value.ListOfItems.Cast<OcciProviderItem>();
					foreach( OcciProviderItem item in items )
					{
						if( item.GroupId != 0 )
						{
							item.OcciShutdownNotify();
						}
					}
				}
			}
		}

		/// <summary>
		/// Notifies every provider item of every group that the session is back; unlike
		/// ShutdownItems, it does not filter by GroupId.
		/// </summary>
		private void SendConnectItemsEvent()
		{
			lock( _MapTable )
			{
				foreach( KeyValuePair<int, MappingValue> keyValuePair in _MapTable.ToArray() )
				{
					IEnumerable<OcciProviderItem> items = keyValuePair.Value.ListOfItems.Cast<OcciProviderItem>();
					foreach( OcciProviderItem item in items )
					{
						item.OcciReconnectNotify();
					}
				}
			}
		}

		/// <summary>
		/// A session loss reported by the library gets the same handling as a server shutdown.
		/// </summary>
		private void SessionNotifierDisconnectedNotify(object sender, EventArgs e)
		{
			lock( _SessionSync )
			{
				if( _Disposed )
				{
					return;
				}
				OnStateChangedInternal(ProviderState.Offline, "Disconnected");
				ShutdownItems();
			}
		}

		/// <summary>
		/// Marks the provider Online and notifies all grouped items; the groups themselves are not
		/// recreated here.
		/// </summary>
		private void SessionNotifierReconnectedNotify(object sender, EventArgs e)
		{
			lock( _SessionSync )
			{
				if( _Disposed )
				{
					return;
				}
				OnStateChangedInternal(ProviderState.Online, "Reconnected");
				SendConnectItemsEvent();
			}
		}

		protected internal override ProviderState State
		{
			get
			{
				return _State;
			}
		}

		/// <summary>
		/// Only checks that parameters is not null; settings come from the configuration passed to
		/// the constructor.
		/// </summary>
		protected internal override void Initialize(IDictionary<string, string> parameters)
		{
			if( parameters == null )
			{
				throw new ArgumentNullException("parameters");
			}
		}

		/// <summary>
		/// Builds a browser from all item descriptions of the server. If no session was open, one
		/// is opened for the listing and closed again, and the cached data access and byte order
		/// stay behind. If item properties cannot be fetched, a warning is logged and the browser
		/// gets null properties; other library errors make this return null.
		/// </summary>
		public override IItemBrowser CreateBrowser(string entryNode = null)
		{
			try
			{
				bool disposeSession = IfSessionNotExistConnectToServer();
				IList<OCCI_ITEM_DESC> itemDescriptions = _DataAccess.item_descriptions;
				IList<OCCI_ITEM_PROPERTY_SET> itemProperties = null;
				try
				{
					IList<OCCI_ITEM_ERROR> errors;
					itemProperties = _DataAccess.get_item_properties(itemDescriptions.Select(i => i.item_handle).ToList(), out errors);
				}
				catch( OcciException ex )
				{
					_Logger.Warn("Couldn't get item properties", ex);
				}
				if( disposeSession )
				{
					DisposeSession();
				}
				// Passes false only when the server's byte order is known and big-endian.
				return new OcciItemBrowser(itemDescriptions, itemProperties, entryNode, _ByteOrder != OCCI_BYTE_ORDER.OCCI_BO_BIG);
			}
			catch( OcciException ex )
			{
				_Logger.Error("Create Browser failed", ex);
				return null;
			}
		}
		public override string HostName
		{
			get
			{
				return _HostName;
			}
		}

		/// <summary>
		/// Opens the session on first use. If that fails, every item gets a result from the error
		/// category instead of an exception. The session stays open for later calls.
		/// </summary>
		protected internal override ItemResults Connect(Item[] items)
		{
			if( items == null )
			{
				throw new ArgumentNullException("items");
			}
			try
			{
				IfSessionNotExistConnectToServer();
			}
			catch( OcciException ex )
			{
				_Logger.Error("Connect failed", ex);
				return new ItemResults(items.Select(i => new ItemResult(i, ConvertToResultCode(ex.category), ex.Message)));
			}
			return InternalConnect(items);
		}

		protected internal override ItemResults Disconnect(Item[] items)
		{
			return InternalDisconnect(items);
		}

		private ItemResults InternalDisconnect(Item[] items)
		{
			if( items == null )
			{
				throw new ArgumentNullException("items");
			}
			ItemResult[] globalResults = new ItemResult[items.Length];
			foreach( IGrouping<int, Item> iGrouping in GetInternalGrouping(items) )
			{
				DisconnectGroup(items, iGrouping, globalResults);
			}
			return new ItemResults(globalResults);
		}

		protected internal override ItemValueResults Read(Item[] items)
		{
			if( items == null )
			{
				throw new ArgumentNullException("items");
			}
			ItemValueResult[] globalResults = new ItemValueResult[items.Length];
			foreach( IGrouping<int, Item> iGrouping in GetInternalGrouping(items) )
			{
				GroupRead(items, iGrouping, globalResults);
			}
			return new ItemValueResults(globalResults);
		}

		/// <summary>
		/// Each item's value is taken from the item's position in items, so values must be at least
		/// as long as items.
		/// </summary>
		protected internal override ItemResults Write(Item[] items, object[] values)
		{
			if( items == null )
			{
				throw new ArgumentNullException("items");
			}
			if( values == null )
			{
				throw new ArgumentNullException("values");
			}
			ItemResult[] globalResults = new ItemResult[items.Length];
			foreach( IGrouping<int, Item> iGrouping in GetInternalGrouping(items) )
			{
				object[] array = iGrouping.Select(item => values[Array.IndexOf(items, item)]).ToArray();
				GroupWrite(items, array, iGrouping, globalResults);
			}
			return new ItemResults(globalResults);
		}

		/// <summary>
		/// Moves only items whose flag differs from their current AutoUpdate: they are disconnected
		/// from the group of their old key, their flag is flipped, and they are connected into the
		/// group of their new key. Items whose flag already matches get a null result. Zip stops at
		/// the shorter array, so extra entries are ignored.
		/// </summary>
		protected internal override ItemResults ChangeAutoUpdate(Item[] items, bool[] autoUpdate)
		{
			if( items == null )
			{
				throw new ArgumentNullException("items");
			}
			if( autoUpdate == null )
			{
				throw new ArgumentNullException("autoUpdate");
			}

			var itemsWithAutoUpdate = items.Zip(autoUpdate, (item, internalAutoUpdate) => new { item, internalAutoUpdate }).ToList();
			Item[] activateAutoUpdate = itemsWithAutoUpdate.Where(zip => zip.internalAutoUpdate && !zip.item.AutoUpdate).Select(zip => zip.item).ToArray();
			Item[] deactivateAutoUpdate = itemsWithAutoUpdate.Where(zip => !zip.internalAutoUpdate && zip.item.AutoUpdate).Select(zip => zip.item).ToArray();
			ItemResult[] globalResults = new ItemResult[items.Length];
			if( activateAutoUpdate.Length > 0 )
			{
				// The table lock is held across disconnect and reconnect, so other lookups cannot
				// see the items between groups; the locks taken inside ConnectGroup re-enter it on
				// the same thread.
				lock( _MapTable )
				{
					// The disconnect results are discarded; only the reconnect results are
					// returned.
					InternalDisconnect(activateAutoUpdate);

					foreach( Item item in activateAutoUpdate )
					{
						item.AutoUpdate = true;
					}
					foreach( IGrouping<int, Item> iGrouping in GetInternalGrouping(activateAutoUpdate) )
					{
						ConnectGroup(items, iGrouping, globalResults);
					}
				}
			}
			if( deactivateAutoUpdate.Length > 0 )
			{
				lock( _MapTable )
				{
					InternalDisconnect(deactivateAutoUpdate);
					foreach( Item item in deactivateAutoUpdate )
					{
						item.AutoUpdate = false;
					}
					foreach( IGrouping<int, Item> iGrouping in GetInternalGrouping(deactivateAutoUpdate) )
					{
						ConnectGroup(items, iGrouping, globalResults);
					}
				}
			}
			return new ItemResults(globalResults);
		}

		/// <summary>
		/// Sets _Disposed first so session callbacks that arrive during teardown return early. It
		/// then reports NotUsed and tears down in order: connected items (whose Item objects are
		/// also disposed), remaining groups, the session and the library. An OcciException in any
		/// step is logged and skips the steps after it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				_Disposed = true;
				_Logger.Debug("Disposing OcciProvider");
				ProviderState state = State;
				if( state != ProviderState.NotUsed )
				{
					OnStateChangedInternal(ProviderState.NotUsed, "Dispose");
				}
				try
				{
					if( _OcciShutdownNotifier != null )
					{
						_OcciShutdownNotifier.ShutdownNotify -= OcciShutdownNotify;
					}
					Item[] disconnectedItems = null;
					lock( _ConnectedItems )
					{
						// Disconnect all still connected items. 
						if( _ConnectedItems.Count > 0 )
						{
							// Copied under the lock because InternalDisconnect removes items from
							// this same collection.
							disconnectedItems = _ConnectedItems.ToArray();
						}
					}
					if( disconnectedItems != null )
					{
						InternalDisconnect(disconnectedItems);
						foreach( Item item in disconnectedItems )
						{
							item.Dispose();
						}
					}
					DisposeMapTable();
					DisposeSession();
					if( _Occi != null )
					{
						_Occi.Dispose();
						_Occi = null;
					}
				}
				catch( OcciException ex )
				{
					_Logger.Error("Dispose OcciProvider", ex);
				}
			}
		}

		/// <summary>
		/// Returns the current entry for the item's key, or null. The key is computed from the
		/// item's current AutoUpdate and rate.
		/// </summary>
		MappingValue IOcciProvider.DetermineMappingValue(Item item)
		{
			lock( _MapTable )
			{
				int mappingKey = GetMappingKey(item);
				if( _MapTable.ContainsKey(mappingKey) )
				{
					return _MapTable[mappingKey];
				}
				return null;
			}
		}

		/// <summary>
		/// Disconnects one item from the parent occi group.
		/// When all items are disconnected the parent occi group is deleted.
		/// </summary>
		/// <param name="item">Item which will be disconnected.</param>
		public void DisconnectItem(Item item)
		{
			Disconnect(new[] { item });
		}

		/// <summary>
		/// The current BYTE_ORDER of the connected Server.
		/// </summary>
		/// <returns>The byte order.</returns>
		public OCCI_BYTE_ORDER? DetermineByteOrder()
		{
			return _ByteOrder;
		}

		ProviderState IOcciProvider.ConnectionState
		{
			get
			{
				return _State;
			}
		}

		/// <summary>
		/// Unsubscribes from session status events and disposes the session, logging library
		/// errors. _Session becomes null so the next IfSessionNotExistConnectToServer opens a new
		/// one; _DataAccess and _ByteOrder keep their last values.
		/// </summary>
		private void DisposeSession()
		{
			lock( _SessionSync )
			{
				if( _SessionNotifier != null )
				{
					_SessionNotifier.DisconnectedNotify -= SessionNotifierDisconnectedNotify;
					_SessionNotifier.ReconnectedNotify -= SessionNotifierReconnectedNotify;
				}
				if( _Session != null )
				{
					try
					{
						_Session.Dispose();
					}
					catch( OcciException ex )
					{
						_Logger.Error("Dispose Occi Session", ex);
					}

					_Session = null;
				}
			}
		}

		/// <summary>
		/// Destroys the groups of the items and disposes the mapping value.
		/// The OcciProviderItem will be disconnected.
		/// </summary>
		private void DisposeMapTable()
		{
			lock( _MapTable )
			{
				if( _MapTable.Count > 0 )
				{
					// Provider items of all groups are collected and disposed before any group. A
					// failure disposing one group is logged, and the remaining groups are still
					// disposed.
					List<OcciProviderItem> items = _MapTable.Values.SelectMany(v => v.ListOfItems).Cast<OcciProviderItem>().ToList();
					// Disconnect the occi providers and their groups.
					foreach( OcciProviderItem i in items )
					{
						i.Dispose();
					}

					foreach( KeyValuePair<int, MappingValue> keyValuePair in _MapTable )
					{
						try
						{
							keyValuePair.Value.Dispose();
						}
						catch( OcciException ex )
						{
							_Logger.Error("Group dispose failed", ex);
						}
					}
					_MapTable.Clear();
				}
			}
		}

		/// <summary>
		/// Marks every item of a group NotConnected in an ItemResult array; the overload below does
		/// the same for read results, with NotConnected quality.
		/// </summary>
		private static void ItemsAreNotConnected(Item[] items, ItemResult[] globalResults, IEnumerable<Item> internalItemsOfGrouping)
		{
			foreach( Item item in internalItemsOfGrouping )
			{
				globalResults[Array.IndexOf(items, item)] = new ItemResult(item, ResultCode.NotConnected, "Item is not connected");
			}
		}

		private static void ItemsAreNotConnected(Item[] items, ItemValueResult[] globalResults, IEnumerable<Item> internalItemsOfGrouping)
		{
			foreach( Item item in internalItemsOfGrouping )
			{
				globalResults[Array.IndexOf(items, item)] = new ItemValueResult(null, DataQuality.NotConnected, null, new ItemResult(item, ResultCode.NotConnected, "Item is not connected"));
			}
		}

		/// <summary>
		/// Adapts the library's shutdown callback to a .NET event. The handler is copied to a local
		/// before the null check, so an unsubscribe in between cannot null it, and handler
		/// exceptions are logged rather than passed back to the library.
		/// </summary>
		private class OcciShutdownNotifier : ShutdownSubscriber
		{
			public override void shutdown_notify()
			{
				EventHandler shutdownNotify = ShutdownNotify;
				if( shutdownNotify != null )
				{
					try
					{
						shutdownNotify(this, EventArgs.Empty);
					}
					catch( Exception ex )
					{
						_Logger.Error("Unhandled exception while ShutdownNotify", ex);
					}
				}
			}

			internal event EventHandler ShutdownNotify;
		}

		/// <summary>
		/// Uses the same pattern as the shutdown notifier for the session disconnect and reconnect
		/// callbacks.
		/// </summary>
		private class OcciConnectionStatusNotifier : ConnectionStatusCallback
		{
			public override void session_disconnected()
			{
				EventHandler disconnectedNotify = DisconnectedNotify;
				if( disconnectedNotify != null )
				{
					try
					{
						disconnectedNotify(this, EventArgs.Empty);
					}
					catch( Exception ex )
					{
						_Logger.Error("Unhandled exception while DisconnectedNotify", ex);
					}
				}
			}

			public override void session_reconnected()
			{
				EventHandler reconnectedNotify = ReconnectedNotify;
				if( reconnectedNotify != null )
				{
					try
					{
						reconnectedNotify(this, EventArgs.Empty);
					}
					catch( Exception ex )
					{
						_Logger.Error("Unhandled exception while ReconnectedNotify", ex);
					}
				}
			}

			internal event EventHandler DisconnectedNotify;
			internal event EventHandler ReconnectedNotify;
		}

		/// <summary>
		/// Receives data change callbacks for one group and fans them out in two phases: first all
		/// DataChanging handlers, then all DataChange handlers, both with the same args object. If
		/// a handler throws, the remaining handlers of that event are skipped and the exception is
		/// logged.
		/// </summary>
		internal class InternalGroupCallback : GroupCallback
		{
			// Not a problem if an integer overflow is happening. Just avoid equal counter values.
			private int _TransactionCounter;
			internal int GroupId { get; set; }

			internal event EventHandler<DataChangeEventArgs> DataChanging;
			internal event EventHandler<DataChangeEventArgs> DataChange;

			public override void data_change(IList<uint> groupIndexes, IList<OCCI_VALUE> itemValues, bool allQualitiesGood, IList<OCCI_ITEM_QUALITY> itemQualities)
			{
				// The counter is read before it is incremented, so the first callback carries 0
				// and each later one carries the next value. DataChanging and DataChange of one
				// callback share that value.
				var dataChangeEventArgs = new DataChangeEventArgs
				{
					GroupId = GroupId,
					GroupIndexes = groupIndexes,
					ItemValues = itemValues,
					ItemQualities = itemQualities,
					TransactionCounter = _TransactionCounter++
				};
				EventHandler<DataChangeEventArgs> dataChangingEventHandler = DataChanging;
				if( dataChangingEventHandler != null )
				{
					try
					{
						dataChangingEventHandler(this, dataChangeEventArgs);
					}
					catch( Exception ex )
					{
						_Logger.Error("Unhandled exception while DataChanging", ex);
					}
				}
				EventHandler<DataChangeEventArgs> dataChangeEventHandler = DataChange;
				if( dataChangeEventHandler != null )
				{
					try
					{
						dataChangeEventHandler(this, dataChangeEventArgs);
					}
					catch( Exception ex )
					{
						_Logger.Error("Unhandled exception while DataChange", ex);
					}
				}
			}

			public override void async_read_completed(UInt32 invokeHandle, IList<uint> groupIndexes, IList<OCCI_VALUE> itemValues, bool allQualitiesGood, IList<OCCI_ITEM_QUALITY> itemQualities, OcciException error)
			{
				//not used
			}

			public override void async_write_completed(UInt32 invokeHandle, IList<uint> groupIndexes, bool allItemsGood, IList<OCCI_ITEM_ERROR> itemErrors, OcciException error)
			{
				//not used
			}
		}

		/// <summary>
		/// Bundles one server group with its provider items, the data type of each slot, its
		/// callback and its rate, plus the lock that guards use of the group.
		/// </summary>
		internal class MappingValue : IDisposable
		{
			internal MappingValue(Group occiGroup, List<IProviderItem> listOfItems, OCCI_DATATYPE[] datatypesOfItems, InternalGroupCallback callbackChannel, Int32 updateRate)
			{
				OcciGroup = occiGroup;
				ListOfItems = listOfItems;
				DatatypesOfItems = datatypesOfItems;
				CallbackChannel = callbackChannel;
				UpdateRate = updateRate;
				Sync = new ReaderWriterLockSlim();
			}

			internal Group OcciGroup { get; private set; }
			internal List<IProviderItem> ListOfItems { get; private set; }
			internal OCCI_DATATYPE[] DatatypesOfItems { get; private set; }
			internal InternalGroupCallback CallbackChannel { get; private set; }
			internal Int32 UpdateRate { get; private set; }
			internal ReaderWriterLockSlim Sync { get; private set; }

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Disposes the lock first and sets Sync to null, which ConnectGroup and
			/// DisconnectGroup check. It then unhooks item handlers, stops data change for positive
			/// rates and disposes the group. OcciExceptions from the group are logged and
			/// swallowed; any other exception is logged and rethrown, and OcciGroup is set to null
			/// in every case.
			/// </summary>
			private void Dispose(bool disposing)
			{
				if( disposing )
				{
					_Logger.Debug("Disposing OcciProvider.MappingValue");
					if( Sync != null )
					{
						Sync.Dispose();
						Sync = null;
					}
					try
					{
						if( CallbackChannel != null )
						{
							foreach( OcciProviderItem to in ListOfItems )
							{
								CallbackChannel.DataChanging -= to.DataChanging;
								CallbackChannel.DataChange -= to.DataChange;
							}
						}

						if( OcciGroup != null )
						{
							//Deactive the callback channel
							if( UpdateRate > 0 )
							{
								try
								{
									OcciGroup.deactivate_data_change();
								}
								catch( OcciException ex )
								{
									_Logger.Error("Deactivate data change failed", ex);
								}
							}
							try
							{
								OcciGroup.Dispose();
							}
							catch( OcciException ex )
							{
								_Logger.Error("Group dispose failed", ex);
							}
						}

					}
					catch( Exception ex )
					{
						_Logger.Error("Dispose MappingValue", ex);
						throw;
					}
					finally
					{
						OcciGroup = null;
					}
				}
			}
		}
	}
}
