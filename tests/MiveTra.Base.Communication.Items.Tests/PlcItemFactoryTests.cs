/*
 * Exercises the same item layer over the PLC item factory provider, backed by the in-memory
 * PlcItemStore. Store addresses are four-part arrays of driver, host, server name and item id.
 * Address builds them for this instance's unique server name, so each test sees its own entries.
 * Tests cover connect results and read/write, addressing without a configuration entry, change
 * notifications with server state, and collections that span this provider and a simulated OCCI
 * server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dotNETOcci;
using dotNETOcci.Simulation;
using MiveTra.Base.Communication.Items.Provider;
using PlcItemFactoryComLib;
using Xunit;

namespace MiveTra.Base.Communication.Items.Tests
{
    /// <summary>
    /// Items over the PLC item factory provider against the in-memory PLC item store.
    /// </summary>
    public class PlcItemFactoryTests
    {
        private readonly string _Server = Test.UniqueName("opc");

        public PlcItemFactoryTests()
        {
            // Only Level and Name are defined; the configured Missing item is deliberately left
            // out of the store.
            PlcItemStore.Define(Address("Tank.Level"), 12);
            PlcItemStore.Define(Address("Tank.Name"), "tank");
        }

        private string[] Address(string itemId)
        {
            // The order matches the address parts used in
            // PhysicalAddressConnectsWithoutConfigEntry: driver "OPC", host name, server name,
            // then item id.
            return new[] { "OPC", Test.Host, _Server, itemId };
        }

        private ItemManager CreateManager()
        {
            return Test.Manager(Test.ConfigXml(
                Test.PifInterface("Pif1", _Server),
                Test.ItemXml("Level", "Pif1", "Tank.Level") + Test.ItemXml("Name", "Pif1", "Tank.Name") + Test.ItemXml("Missing", "Pif1", "Tank.Missing")));
        }

        [Fact]
        public void LifecycleReadWrite()
        {
            using (ItemManager manager = CreateManager())
            using (Item level = new Item("Level"))
            using (Item missing = new Item("Missing"))
            {
                ItemResults results = manager.Connect(level, missing);
                Assert.Equal(ResultCode.Success, results.Results[0].ErrorCode);
                // An item absent from the store fails with UnknownFailure here; the OCCI provider
                // reports InvalidAddress for the same case.
                Assert.Equal(ResultCode.UnknownFailure, results.Results[1].ErrorCode);
                Assert.True(level.Connected);
                Assert.False(missing.Connected);

                Assert.Equal(12, level.Read().Value);
                Assert.False(level.Write(30).HasError);
                Assert.Equal(30, PlcItemStore.GetValue(Address("Tank.Level")));
                // The write also updates the item's cache to 30.
                Assert.Equal(30, level.Cache.Value);

                Assert.Equal(ResultCode.Success, level.Disconnect().ErrorCode);
                Assert.False(level.Connected);
                // The same item can be connected again after a disconnect.
                Assert.Equal(ResultCode.Success, level.Connect(manager).ErrorCode);
                // Browsing is not supported by this provider and throws instead of returning a
                // result.
                Assert.Throws<NotSupportedException>(() => level.Provider.CreateBrowser("Tank"));
            }
        }

        [Fact]
        public void PhysicalAddressConnectsWithoutConfigEntry()
        {
            using (ItemManager manager = CreateManager())
            {
                // The server part of a physical address is given as a dictionary keyed by
                // PlcItemFactoryServerAddress values.
                Dictionary<Enum, string> server = new Dictionary<Enum, string>
                    {
                        { PlcItemFactoryServerAddress.Driver, "OPC" }, { PlcItemFactoryServerAddress.HostName, Test.Host }, { PlcItemFactoryServerAddress.ServerName, _Server }
                    };
                // The interface, item id and server parts alone are enough to connect; no ItemXml
                // entry names this item.
                using (Item item = new Item(new Address("Pif1", "Tank.Name", server)))
                using (Item noDriver = new Item(new Address("Pif1", "Tank.Name")))
                {
                    ItemResults results = manager.Connect(item, noDriver);
                    Assert.Equal(ResultCode.Success, results.Results[0].ErrorCode);
                    // Without the server parts the address cannot be resolved and gives
                    // InvalidAddress.
                    Assert.Equal(ResultCode.InvalidAddress, results.Results[1].ErrorCode);
                    Assert.Equal("tank", item.Read().Value);
                }
            }
        }

        [Fact]
        public void ChangesStateAndAutoUpdate()
        {
            using (ItemManager manager = CreateManager())
            using (Item level = new Item("Level", true, 50))
            using (Item name = new Item("Name"))
            {
                manager.Sync = new TestSync();
                ChangeRecorder levelChanges = new ChangeRecorder(level);
                ChangeRecorder nameChanges = new ChangeRecorder(name);
                manager.Connect(level, name);
                levelChanges.Next(r => r.Quality == DataQuality.Connected);
                Assert.Equal(12, levelChanges.Next(r => r.Quality == DataQuality.Good).Value);
                // The manager state changes asynchronously, so the test polls for Online.
                Test.WaitFor(() => manager.State == ItemManagerState.Online);

                PlcItemStore.SetValue(Address("Tank.Level"), 13);
                levelChanges.Next(r => r.Quality == DataQuality.Good && Equals(r.Value, 13));

                // Switching auto-update on for a connected item makes it deliver its current value
                // as a Good notification.
                Assert.False(manager.ChangeAutoUpdate(new[] { name }, new[] { true }).HasErrors);
                Assert.Equal("tank", nameChanges.Next(r => r.Quality == DataQuality.Good).Value);

                // The server state is set through the three-part prefix without an item id, and it
                // affects every item on that server.
                PlcItemStore.SetServerState(new[] { "OPC", Test.Host, _Server }, false);
                levelChanges.Next(r => r.Quality == DataQuality.NotConnected);
                Test.WaitFor(() => manager.State == ItemManagerState.Offline);

                PlcItemStore.SetServerState(new[] { "OPC", Test.Host, _Server }, true);
                levelChanges.Next(r => r.Quality == DataQuality.Connected);
                Test.WaitFor(() => manager.State == ItemManagerState.Online);
            }
        }

        [Fact]
        public void ItemCollectionReadsAcrossProvidersInInputOrder()
        {
            // A simulated OCCI server joins the same manager, so one collection spans two
            // providers.
            string occiServer = Test.UniqueName("srv");
            SimulatedOcciServer sim = SimulatedOcci.DefineServer(Test.Host, occiServer);
            sim.DefineItem("Speed", OCCI_DATATYPE.OCCI_DT_INT, 5);
            using (ItemManager manager = Test.Manager(Test.ConfigXml(
                Test.PifInterface("Pif1", _Server) + Test.OcciInterface("Occi1", occiServer),
                Test.ItemXml("Level", "Pif1", "Tank.Level") + Test.ItemXml("Speed", "Occi1", "Speed") + Test.ItemXml("Name", "Pif1", "Tank.Name"))))
            using (ItemCollection items = new ItemCollection { new Item("Level"), new Item("Speed"), new Item("Name") })
            {
                // notConnected shares the name "Name" with a connected item but is never connected
                // itself.
                Item notConnected = new Item("Name");
                manager.Connect(items.ToArray());
                // The order passed to Read differs from the collection's order and contains an
                // item that is not in it.
                Item[] order = { items.ElementAt(2), notConnected, items.ElementAt(1), items.ElementAt(0) };

                ItemValueResults read = items.Read(order);
                // Results follow the argument order: Name "tank", the unconnected item null, OCCI
                // Speed 5, Level 12.
                Assert.Equal(new object[] { "tank", null, 5, 12 }, read.Results.Select(r => r.Value).ToArray());
                Assert.Equal(ResultCode.NotConnected, read.Results[1].Result.ErrorCode);

                // Values pair with items by position, so "x" goes to the unconnected item and
                // fails while the other three are written.
                ItemResults written = items.Write(order, new object[] { "new", "x", 6, 13 });
                Assert.Equal(ResultCode.NotConnected, written.Results[1].ErrorCode);
                Assert.Equal(6, sim.GetValue("Speed"));
                Assert.Equal("new", PlcItemStore.GetValue(Address("Tank.Name")));
                Assert.Equal(13, PlcItemStore.GetValue(Address("Tank.Level")));
            }
        }
    }
}
