/*
 * Exercises items over the OCCI provider against a simulated OCCI server. Each test-class instance
 * defines its own uniquely named simulated server with three items. CreateManager builds a manager
 * whose configuration maps logical item names onto that server through interface Occi1 with the
 * prefix "PLC.". Tests connect items through the manager, then read and write them and check the
 * simulated server's stored values, qualities and recorded change notifications. xUnit creates a
 * new instance for every test, so the unique server name keeps one test's simulated state out of
 * another's.
 */
using System;
using System.Linq;
using dotNETOcci;
using dotNETOcci.Simulation;
using MiveTra.Base.Communication.Items.Provider;
using Xunit;

namespace MiveTra.Base.Communication.Items.Tests
{
    /// <summary>
    /// Items over the OCCI provider against the simulated OCCI server.
    /// </summary>
    public class OcciItemTests
    {
        /// <summary>
        /// Unique per instance, so each test talks to a simulated server that no other test
        /// changes.
        /// </summary>
        private readonly string _Server = Test.UniqueName("srv");
        private readonly SimulatedOcciServer _Sim;

        public OcciItemTests()
        {
            // Defined in the constructor so the server exists before any test connects; the
            // late-server test shows that connecting to an undefined server gives NotConnected
            // instead.
            _Sim = SimulatedOcci.DefineServer(Test.Host, _Server);
            _Sim.DefineItem("PLC.Speed", OCCI_DATATYPE.OCCI_DT_INT, 3);
            _Sim.DefineItem("PLC.Name", OCCI_DATATYPE.OCCI_DT_STRING, "first");
            // Fixed is defined as read-only, which ReadWriteOneItem relies on to get a failing
            // write.
            _Sim.DefineItem("PLC.Fixed", OCCI_DATATYPE.OCCI_DT_REAL, 1.5, OCCI_ITEM_RWFLAG.OCCI_READ_ITEM);
        }

        private ItemManager CreateManager()
        {
            // Scaled and ScaledName reuse Speed and Name through conversion x10 (factor 10, offset
            // 5). Missing names an item id the server never defines. The interface prefix is put
            // in front of each item id, so Speed resolves to "PLC.Speed", as ItemLifecycle checks.
            return Test.Manager(Test.ConfigXml(
                Test.OcciInterface("Occi1", _Server, "PLC."),
                Test.ItemXml("Speed", "Occi1", "Speed") + Test.ItemXml("Name", "Occi1", "Name") + Test.ItemXml("Fixed", "Occi1", "Fixed")
                + Test.ItemXml("Scaled", "Occi1", "Speed", "x10") + Test.ItemXml("ScaledName", "Occi1", "Name", "x10") + Test.ItemXml("Missing", "Occi1", "Missing"),
                "<Conversions><Conversion xsi:type=\"byFactor\" id=\"x10\" factor=\"10\" offset=\"5\" /></Conversions>"));
        }

        [Fact]
        public void ItemLifecycle()
        {
            using (ItemManager manager = CreateManager())
            using (Item item = new Item("Speed"))
            {
                Assert.False(item.Connected);
                Assert.Null(item.Provider);
                Assert.Equal(ResultCode.Success, item.Connect(manager).ErrorCode);
                Assert.True(item.Connected);
                // The providers dictionary is indexed with "occi1" although the interface is
                // configured as "Occi1", and it yields the item's provider.
                Assert.Same(manager.Providers["occi1"], item.Provider);
                Assert.Equal("PLC.Speed", item.Address.ItemId);
                // A second Connect on a connected item reports AlreadyConnected rather than
                // reconnecting.
                Assert.Equal(ResultCode.AlreadyConnected, item.Connect(manager).ErrorCode);

                using (ItemManager other = CreateManager())
                {
                    // An item connected to one manager is refused by another; the refusal comes
                    // back as the item's result, not as an exception.
                    Assert.Equal(ResultCode.ItemManagerMismatch, other.Connect(item).Results[0].ErrorCode);
                }

                Assert.Equal(ResultCode.Success, item.Disconnect().ErrorCode);
                Assert.False(item.Connected);
                // After a successful disconnect, both Disconnect and Read report NotConnected.
                Assert.Equal(ResultCode.NotConnected, item.Disconnect().ErrorCode);
                Assert.Equal(ResultCode.NotConnected, item.Read().Result.ErrorCode);
            }
        }

        [Fact]
        public void ConnectGivesResultsInInputOrder()
        {
            using (ItemManager manager = CreateManager())
            {
                // Missing is configured but absent on the server, while Nowhere has no
                // configuration entry at all, so the two fail with different codes.
                Item[] items = { new Item("Missing"), new Item("Speed"), new Item("Nowhere"), new Item("Name") };
                ItemResults results = manager.Connect(items);
                // There is one result per input item, in input order, even when items in between
                // fail.
                Assert.Equal(new[] { ResultCode.InvalidAddress, ResultCode.Success, ResultCode.ConfigurationNotFound, ResultCode.Success }, results.Results.Select(r => r.ErrorCode).ToArray());
                Assert.Same(items[1], results.Results[1].Item);
                // The manager is Online although two of the four items failed.
                Assert.Equal(ItemManagerState.Online, manager.State);
            }
        }

        [Fact]
        public void ReadWriteOneItem()
        {
            using (ItemManager manager = CreateManager())
            using (Item speed = new Item("Speed"))
            using (Item name = new Item("Name"))
            using (Item fixedItem = new Item("Fixed"))
            {
                manager.Connect(speed, name, fixedItem);
                Assert.Equal(3, speed.Read().Value);

                // The string "42" is written to an int item, and the server is expected to hold
                // the integer 42.
                Assert.False(speed.Write("42").HasError);
                Assert.Equal(42, _Sim.GetValue("PLC.Speed"));
                Assert.Equal(42, speed.Read().Value);
                // After the read, Cache holds the last value seen for the item.
                Assert.Equal(42, speed.Cache.Value);

                // Write without an argument sends the value placed in WriteBuffer.
                name.WriteBuffer = "second";
                Assert.False(name.Write().HasError);
                Assert.Equal("second", _Sim.GetValue("PLC.Name"));

                // The value changes only on the server side, so reading "third" proves Read
                // fetches from the server rather than from the cache.
                _Sim.SetValue("PLC.Name", "third");
                ItemValueResult read = name.Read();
                Assert.Equal("third", read.Value);
                Assert.Equal(DataQuality.Good, read.Quality);

                // Writing to the read-only item gives ProviderError, and the server keeps 1.5.
                Assert.Equal(ResultCode.ProviderError, fixedItem.Write(2.5).ErrorCode);
                Assert.Equal(1.5, _Sim.GetValue("PLC.Fixed"));
            }
        }

        [Fact]
        public void BadQualityIsReportedByRead()
        {
            using (ItemManager manager = CreateManager())
            using (Item speed = new Item("Speed"))
            {
                manager.Connect(speed);
                // A bad major quality with the not-connected sub-quality reads as DataQuality.Bad
                // with result code NotConnected.
                _Sim.SetQuality("PLC.Speed", OCCI_MAJOR_QUALITY.OCCI_QUALITY_BAD, OCCI_ITEM_QUALITY.OCCI_QUALITY_NOT_CONNECTED);
                ItemValueResult result = speed.Read();
                Assert.Equal(DataQuality.Bad, result.Quality);
                Assert.Equal(ResultCode.NotConnected, result.Result.ErrorCode);
            }
        }

        [Fact]
        public void ConfiguredConversionIsAppliedOnReadAndWrite()
        {
            using (ItemManager manager = CreateManager())
            using (Item scaled = new Item("Scaled"))
            {
                manager.Connect(scaled);
                // The byFactor entry in the configuration becomes a FactorOffsetConversion on the
                // item.
                Assert.IsType<FactorOffsetConversion>(scaled.Conversion);
                // The physical value 3 becomes 3 × 10 + 5 = 35.0 on read.
                Assert.Equal(35.0, scaled.Read().Value);
                // Writing 55 stores (55 − 5) / 10 = 5 on the server.
                Assert.False(scaled.Write(55).HasError);
                Assert.Equal(5, _Sim.GetValue("PLC.Speed"));

                ItemCollection collection = new ItemCollection { scaled };
                // The collection read applies the same conversion: 5 × 10 + 5 = 55.0.
                Assert.Equal(55.0, collection.Read(collection).Results[0].Value);
                // Writing 105 stores (105 − 5) / 10 = 10.
                collection.Write(collection, new object[] { 105 });
                Assert.Equal(10, _Sim.GetValue("PLC.Speed"));
            }
        }

        [Fact]
        public void ValueTheConversionCannotConvertGivesAnErrorResult()
        {
            using (ItemManager manager = CreateManager())
            using (Item scaled = new Item("Scaled"))
            using (Item scaledName = new Item("ScaledName"))
            using (Item name = new Item("Name"))
            {
                manager.Connect(scaled, scaledName, name);
                // "hot" cannot pass the numeric conversion, and the failure comes back as
                // ProviderError rather than a thrown exception.
                Assert.Equal(ResultCode.ProviderError, scaled.Write("hot").ErrorCode);
                // ScaledName holds the string "first", which the factor conversion cannot turn
                // into a number.
                Assert.Equal(ResultCode.ProviderError, scaledName.Read().Result.ErrorCode);

                // the other items of the batch keep their values
                ItemCollection collection = new ItemCollection { scaled, name };
                ItemResults results = collection.Write(collection, new object[] { "hot", "second" });
                Assert.Equal(new[] { ResultCode.ProviderError, ResultCode.Success }, results.Results.Select(r => r.ErrorCode).ToArray());
                Assert.Equal("second", _Sim.GetValue("PLC.Name"));
                // The read batch behaves like the write batch: scaledName fails and name still
                // succeeds.
                Assert.Equal(new[] { ResultCode.ProviderError, ResultCode.Success }, new ItemCollection { scaledName, name }.Read(new[] { scaledName, name }).Results.Select(r => r.Result.ErrorCode).ToArray());
            }
        }

        [Fact]
        public void ChangeNotificationsGroupedByRateAndMarshalled()
        {
            using (ItemManager manager = CreateManager())
            using (Item speed = new Item("Speed", true, 15))
            using (Item name = new Item("Name", true, 20))
            {
                // TestSync is set before connecting; its Calls count is checked after
                // notifications have arrived.
                TestSync sync = new TestSync();
                manager.Sync = sync;
                ChangeRecorder speedChanges = new ChangeRecorder(speed);
                ChangeRecorder nameChanges = new ChangeRecorder(name);
                manager.Connect(speed, name);

                // Each auto-update item first reports quality Connected, then Good with its
                // initial value.
                speedChanges.Next(r => r.Quality == DataQuality.Connected);
                Assert.Equal(3, speedChanges.Next(r => r.Quality == DataQuality.Good).Value);
                Assert.Equal("first", nameChanges.Next(r => r.Quality == DataQuality.Good).Value);

                _Sim.SetValue("PLC.Speed", 7);
                speedChanges.Next(r => r.Quality == DataQuality.Good && Equals(r.Value, 7));
                // At least four notifications have passed the sync: speed's Connected, speed's
                // Good 3, name's Good "first" and speed's Good 7.
                Assert.True(sync.Calls >= 4);

                // 15 ms and 20 ms share the 20 ms group: removing one item rebuilds the group and
                // the other keeps its values coming.
                speed.Disconnect();
                _Sim.SetValue("PLC.Name", "again");
                nameChanges.Next(r => r.Quality == DataQuality.Good && Equals(r.Value, "again"));
            }
        }

        [Fact]
        public void ConnectionStateFollowsServer()
        {
            using (ItemManager manager = CreateManager())
            using (Item speed = new Item("Speed", true, 10))
            {
                ChangeRecorder changes = new ChangeRecorder(speed);
                // A manager that has connected nothing yet reports NotUsed.
                Assert.Equal(ItemManagerState.NotUsed, manager.State);
                manager.Connect(speed);
                Assert.Equal(ItemManagerState.Online, manager.State);
                changes.Next(r => r.Quality == DataQuality.Good);

                // The server dropping the connection shows up as a NotConnected notification. The
                // manager's state follows on its own, so the test polls with WaitFor.
                _Sim.Disconnect();
                changes.Next(r => r.Quality == DataQuality.NotConnected);
                Test.WaitFor(() => manager.State == ItemManagerState.Offline);
                // Reading without a connection fails, while the cache below still answers.
                Assert.Equal(ResultCode.NotConnected, speed.Read().Result.ErrorCode);
                // the cache keeps the last value without a connection
                Assert.Equal(3, speed.Cache.Value);

                // After reconnecting, the item reports Connected again and new values flow.
                _Sim.Reconnect();
                changes.Next(r => r.Quality == DataQuality.Connected);
                Test.WaitFor(() => manager.State == ItemManagerState.Online);
                _Sim.SetValue("PLC.Speed", 9);
                changes.Next(r => r.Quality == DataQuality.Good && Equals(r.Value, 9));

                // Shutting the server down drives the manager Offline the same way a disconnect
                // does.
                _Sim.Shutdown();
                changes.Next(r => r.Quality == DataQuality.NotConnected);
                Test.WaitFor(() => manager.State == ItemManagerState.Offline);
            }
        }

        [Fact]
        public void UnknownServerGivesNotConnectedAndAutoConnectItemIsRetriedWhenOnline()
        {
            // No simulated server with this name exists yet, so the first connect attempt cannot
            // reach one.
            string server = Test.UniqueName("late");
            using (ItemManager manager = Test.Manager(Test.ConfigXml(Test.OcciInterface("Occi1", server), Test.ItemXml("A", "Occi1", "A") + Test.ItemXml("B", "Occi1", "B"))))
            using (Item a = new Item("A", false, 0, true))
            using (Item b = new Item("B"))
            {
                // A is created with the fourth constructor argument set. Its connect fails while
                // the server is undefined, yet it is expected to become connected later without
                // another Connect call.
                Assert.Equal(ResultCode.NotConnected, a.Connect(manager).ErrorCode);

                SimulatedOcciServer sim = SimulatedOcci.DefineServer(Test.Host, server);
                sim.DefineItem("A", OCCI_DATATYPE.OCCI_DT_INT, 1);
                sim.DefineItem("B", OCCI_DATATYPE.OCCI_DT_INT, 2);
                // Connecting B brings the manager online. The next assertions expect A to be
                // connected and readable as a side effect.
                Assert.Equal(ResultCode.Success, b.Connect(manager).ErrorCode);
                Assert.True(a.Connected);
                Assert.Equal(1, a.Read().Value);
            }
        }

        [Fact]
        public void ChangeAutoUpdateSwitchesDataChanges()
        {
            using (ItemManager manager = CreateManager())
            using (Item speed = new Item("Speed", false, 10))
            using (Item name = new Item("Name"))
            {
                ChangeRecorder changes = new ChangeRecorder(speed);
                manager.Connect(speed, name);

                // The flags pair with the items by position: speed is switched on and name off.
                // Speed then delivers changes at the rate of 10 given in its constructor.
                ItemResults results = manager.ChangeAutoUpdate(new[] { speed, name }, new[] { true, false });
                Assert.False(results.HasErrors);
                Assert.True(speed.AutoUpdate);
                Assert.True(speed.Connected);
                _Sim.SetValue("PLC.Speed", 11);
                changes.Next(r => r.Quality == DataQuality.Good && Equals(r.Value, 11));

                manager.ChangeAutoUpdate(new[] { speed }, new[] { false });
                Assert.False(speed.AutoUpdate);
                // With auto-update off, explicit reads still work and return the last server
                // value.
                Assert.Equal(11, speed.Read().Value);
            }
        }

        [Fact]
        public void DisposeOfManagerDisconnectsItems()
        {
            // No using block here, because the test inspects the item and the manager after
            // Dispose.
            Item speed = new Item("Speed");
            ItemManager manager = CreateManager();
            manager.Connect(speed);
            // Disposing the manager is expected to disconnect its items and return its state to
            // NotUsed.
            manager.Dispose();
            Assert.False(speed.Connected);
            Assert.Equal(ItemManagerState.NotUsed, manager.State);
        }
    }
}
