/*
 * Tests item mapping, browsing and blob conversion against the simulated OCCI server.
 * ItemMappingCollection binds items to a field and a property of Machine, and reads and writes
 * them through that object. The provider's browser lists the symbol tree. ItemValueChecker
 * compares a blob item's members with a class layout before creating an ItemValueConverter for
 * both byte orders. DefineServer and CreateManager give every test the same server items and item
 * ids.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using dotNETOcci;
using dotNETOcci.Simulation;
using MiveTra.Base.Communication.Items.Browse;
using Xunit;

namespace MiveTra.Base.Communication.Items.Tests
{
    /// <summary>
    /// Speed is a field and Name is a property, so the mappings are tested against both kinds of
    /// member.
    /// </summary>
    public class Machine
    {
        public int Speed;
        public string Name { get; set; }
    }

    /// <summary>
    /// Matches DB.Rec: a 4-byte int at offset 0 and a 2-byte short at offset 4, six bytes in all.
    /// </summary>
    public class Record
    {
        public int A;
        public short B;
    }

    /// <summary>
    /// A 4-character fixed text slot followed by a signed byte, five bytes in all.
    /// </summary>
    public class Labelled
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string Name;
        public sbyte Delta;
    }

    /// <summary>
    /// A is a long of 8 bytes, which does not match the 4-byte member A of DB.Rec, so the symbol
    /// check fails.
    /// </summary>
    public class WrongRecord
    {
        public long A;
        public short B;
    }

    /// <summary>
    /// Item-to-property mapping, symbol browsing and blob conversion against the simulated OCCI server.
    /// </summary>
    public class MappingBrowseTests
    {
        private readonly string _Server = Test.UniqueName("srv");

        private SimulatedOcciServer DefineServer(OCCI_BYTE_ORDER byteOrder, byte[] record)
        {
            SimulatedOcciServer sim = SimulatedOcci.DefineServer(Test.Host, _Server, byteOrder);
            // Defined out of offset order: the browser sorts by the "Offset" property.
            sim.DefineItem("DB.Rec.B", OCCI_DATATYPE.OCCI_DT_SHORT, (short)0, OCCI_ITEM_RWFLAG.OCCI_READ_ITEM, 1, 0, null,
                SimulatedOcciServer.Property("Offset", OCCI_DATATYPE.OCCI_DT_UINT, 4u), SimulatedOcciServer.Property("Size", OCCI_DATATYPE.OCCI_DT_UINT, 2u));
            sim.DefineItem("DB.Rec.A", OCCI_DATATYPE.OCCI_DT_INT, 0, OCCI_ITEM_RWFLAG.OCCI_READ_ITEM, 1, 0, null,
                SimulatedOcciServer.Property("Offset", OCCI_DATATYPE.OCCI_DT_UINT, 0u), SimulatedOcciServer.Property("Size", OCCI_DATATYPE.OCCI_DT_UINT, 4u));
            // The blob's Size property of 6 equals the sum of A's 4 bytes and B's 2 bytes.
            sim.DefineItem("DB.Rec", OCCI_DATATYPE.OCCI_DT_BLOB, record, OCCI_ITEM_RWFLAG.OCCI_READWRITE_ITEM, 1, 6, null,
                SimulatedOcciServer.Property("Offset", OCCI_DATATYPE.OCCI_DT_UINT, 0u), SimulatedOcciServer.Property("Size", OCCI_DATATYPE.OCCI_DT_UINT, 6u));
            sim.DefineItem("DB.Speed", OCCI_DATATYPE.OCCI_DT_INT, 3, OCCI_ITEM_RWFLAG.OCCI_READWRITE_ITEM, 1, 0, null,
                SimulatedOcciServer.Property("Offset", OCCI_DATATYPE.OCCI_DT_UINT, 8u), SimulatedOcciServer.Property("Size", OCCI_DATATYPE.OCCI_DT_UINT, 4u));
            sim.DefineItem("DB.Name", OCCI_DATATYPE.OCCI_DT_STRING, "first", OCCI_ITEM_RWFLAG.OCCI_READWRITE_ITEM, 1, 0, null,
                SimulatedOcciServer.Property("Offset", OCCI_DATATYPE.OCCI_DT_UINT, 12u), SimulatedOcciServer.Property("Size", OCCI_DATATYPE.OCCI_DT_UINT, 20u));
            return sim;
        }

        private ItemManager CreateManager()
        {
            // Maps the item ids Speed, Name and Rec to DB.Speed, DB.Name and DB.Rec on provider
            // Occi1.
            return Test.Manager(Test.ConfigXml(Test.OcciInterface("Occi1", _Server),
                Test.ItemXml("Speed", "Occi1", "DB.Speed") + Test.ItemXml("Name", "Occi1", "DB.Name") + Test.ItemXml("Rec", "Occi1", "DB.Rec")));
        }

        [Fact]
        public void ItemToPropertyMapping()
        {
            SimulatedOcciServer sim = DefineServer(OCCI_BYTE_ORDER.OCCI_BO_LITTLE, new byte[6]);
            Machine machine = new Machine();
            using (ItemManager manager = CreateManager())
            using (ItemMappingCollection<Machine> mappings = new ItemMappingCollection<Machine>(machine))
            {
                Item speed = new Item("Speed", true, 10);
                Item name = new Item("Name");
                mappings.AddMapping(m => m.Speed, null, speed);
                mappings.AddMapping(m => m.Name, null, name);
                int itemsChanged = 0;
                int goodChanges = 0;
                mappings.ItemsChanged += (s, e) => itemsChanged++;
                mappings.ItemChanged += (s, e) => { if (e.Result.Quality == DataQuality.Good) goodChanges++; };
                Assert.False(manager.Connect(mappings.ToArray()).HasErrors);
                // The server's initial Speed value, 3, arrives as a Good change and is written
                // into the field.
                Test.WaitFor(() => goodChanges > 0);
                Assert.Equal(3, machine.Speed);

                // ReadObject reads every mapped item into the object, which brings Name's value
                // "first".
                Assert.False(mappings.ReadObject().HasErrors);
                Assert.Equal("first", machine.Name);

                machine.Speed = 8;
                machine.Name = "second";
                // WriteObject sends all mapped members, while WriteProperty below sends only the
                // member it selects.
                Assert.False(mappings.WriteObject().HasErrors);
                Assert.Equal(8, sim.GetValue("DB.Speed"));
                Assert.Equal("second", sim.GetValue("DB.Name"));

                machine.Name = "third";
                Assert.False(mappings.WriteProperty(m => m.Name).HasError);
                Assert.Equal("third", sim.GetValue("DB.Name"));

                // A change made on the server reaches machine.Speed through the subscription, with
                // no read call.
                sim.SetValue("DB.Speed", 21);
                Test.WaitFor(() => machine.Speed == 21);
                Assert.True(itemsChanged > 0);

                // Removing a mapping disconnects its item and takes it out of ItemCollection.
                // RemoveAllMappings disconnects the rest.
                mappings.RemoveMapping(speed);
                Assert.False(speed.Connected);
                Assert.Equal(1, mappings.ItemCollection.Count);
                mappings.RemoveAllMappings();
                Assert.False(name.Connected);
            }
        }

        [Fact]
        public void BrowseSymbols()
        {
            DefineServer(OCCI_BYTE_ORDER.OCCI_BO_LITTLE, new byte[6]);
            using (ItemManager manager = CreateManager())
            {
                IItemBrowser browser = manager.Providers["Occi1"].CreateBrowser();
                // The children come back as A and then B, ordered by offset. B reports a native
                // type of short and read-only access, and the server gives an alignment of 2 and
                // little-endian order.
                NodeInfo rec = browser.GetItems("DB.Rec", true, false).OfType<NodeInfo>().Single();
                Assert.Equal(new[] { "A", "B" }, rec.Children.Select(c => c.LocalName).ToArray());
                Assert.Equal(typeof(short), ((ItemInfo)rec.Children.Last()).NativeDataType);
                Assert.Equal(AccessRights.Read, ((ItemInfo)rec.Children.Last()).AccessRight);
                Assert.Equal(2, browser.Alignment);
                Assert.True(browser.IsLittleEndian);

                NodeInfo db = browser.GetItems("DB", true, false).Single();
                // MaximalLength comes from the Size property, which is 20 for DB.Name.
                Assert.Equal(20u, db.Children.OfType<ItemInfo>().Single(i => i.LocalName == "Name").MaximalLength);
                // With these flags the blob item Rec is not among DB's children. The call with the
                // flags swapped does include it.
                Assert.DoesNotContain(db.Children.OfType<ItemInfo>(), i => i.LocalName == "Rec");
                Assert.Contains(browser.GetItems("DB", false, true).Single().Children, i => i.LocalName == "Rec");
            }
        }

        [Fact]
        public void CheckSymbolsAndConvertBlobOfBothByteOrders()
        {
            foreach (OCCI_BYTE_ORDER byteOrder in new[] { OCCI_BYTE_ORDER.OCCI_BO_LITTLE, OCCI_BYTE_ORDER.OCCI_BO_BIG })
            {
                // Both arrays encode A = 0x01020304 and B = 5. Big-endian gives 01 02 03 04 | 00
                // 05, little-endian gives 04 03 02 01 | 05 00, so the same asserts hold for each
                // order.
                byte[] bytes = byteOrder == OCCI_BYTE_ORDER.OCCI_BO_BIG ? new byte[] { 1, 2, 3, 4, 0, 5 } : new byte[] { 4, 3, 2, 1, 5, 0 };
                DefineServer(byteOrder, bytes);
                using (ItemManager manager = CreateManager())
                using (Item rec = new Item("Rec"))
                {
                    manager.Connect(rec);
                    ItemValueCheckerResult<Record> check = ItemValueChecker.CheckSymbols<Record>(rec);
                    Assert.True(check.Success, check.ErrorText);
                    ItemValueConverter<Record> converter = check.CreateConverter();

                    Record record = converter.FromByteArray((byte[])rec.Read().Value);
                    Assert.Equal(0x01020304, record.A);
                    Assert.Equal(5, record.B);

                    record.B = 6;
                    rec.Write(converter.ToByteArray(record));
                    // After B is written as 6, the first four bytes still equal the original A in
                    // the server's byte order.
                    Assert.Equal(bytes.Take(4).ToArray(), ((byte[])rec.Read().Value).Take(4).ToArray());
                    Assert.Equal(6, converter.FromByteArray((byte[])rec.Read().Value).B);

                    // A failed check still returns a result, but CreateConverter on it throws
                    // InvalidOperationException.
                    ItemValueCheckerResult<WrongRecord> wrong = ItemValueChecker.CheckSymbols<WrongRecord>(rec);
                    Assert.False(wrong.Success);
                    Assert.Throws<InvalidOperationException>(() => wrong.CreateConverter());
                }
            }
        }

        [Fact]
        public void BlobConverterRoundTripAndUnconnectedItem()
        {
            // With true the bytes come out most significant first: A = 0x01020304 gives 1, 2, 3, 4
            // and B = 5 gives 0, 5.
            ItemValueConverter<Record> converter = new ItemValueConverter<Record>(true);
            byte[] bytes = converter.ToByteArray(new Record { A = 0x01020304, B = 5 });
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0, 5 }, bytes);

            // Passing true to ConvertToInstance reads the bytes back in that same order.
            Record record = new ItemValueResult(bytes, DataQuality.Good, null, new ItemResult(null)).ConvertToInstance<Record>(true);
            Assert.Equal(0x01020304, record.A);

            // a text that fills its slot, then a negative signed byte
            ItemValueConverter<Labelled> labelledConverter = new ItemValueConverter<Labelled>();
            Labelled labelled = labelledConverter.FromByteArray(labelledConverter.ToByteArray(new Labelled { Name = "ABCD", Delta = -1 }));
            Assert.Equal("ABCD", labelled.Name);
            Assert.Equal(-1, labelled.Delta);
            // A value that is not a byte array cannot be converted and throws ArgumentException.
            Assert.Throws<ArgumentException>(() => new ItemValueResult(5, DataQuality.Good, null, new ItemResult(null)).ConvertToInstance<Record>());

            // Checking symbols on an item that was never connected throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => ItemValueChecker.CheckSymbols<Record>(new Item("Rec")));
        }
    }
}
