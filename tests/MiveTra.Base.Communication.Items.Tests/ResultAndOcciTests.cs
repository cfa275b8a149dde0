/*
 * Checks small value types and the OCCI vocabulary on their own. It covers how result containers
 * aggregate HasErrors, conversion helpers on ItemValueResult, and FactorOffsetConversion
 * arithmetic in both directions. It also checks deep cloning and the string form of OCCI values,
 * the datatype classification helpers and the error message for an unreachable server. The last
 * test shows how the OCCI provider treats an unknown item placed between known ones.
 */
using System;
using System.Linq;
using dotNETOcci;
using dotNETOcci.Simulation;
using MiveTra.Base.Communication.Items.Events;
using Xunit;

namespace MiveTra.Base.Communication.Items.Tests
{
    public class ResultAndOcciTests
    {
        [Fact]
        public void ResultTypes()
        {
            // A result built from only an item carries no error, and a single failing result is
            // enough for HasErrors.
            ItemResults results = new ItemResults(new[] { new ItemResult(null), new ItemResult(null, ResultCode.NotConnected, "down") });
            Assert.True(results.HasErrors);
            Assert.False(new ItemResults(new[] { new ItemResult(null) }).HasErrors);

            ItemValueResult value = new ItemValueResult("42", DataQuality.Good, null, new ItemResult(null));
            // The stored string "42" is converted to the int 42. TryValueTo gives the same value
            // as a nullable, and null when the value is null.
            Assert.Equal(42, value.ValueTo<int>());
            Assert.Equal(42, value.TryValueTo<int>());
            Assert.Null(new ItemValueResult(null, DataQuality.Bad, null, new ItemResult(null)).TryValueTo<int>());
            // A scalar value does not convert to an array, so the result is null.
            Assert.Null(value.TryValueToArray<int>());
            Assert.True(new ItemValueResults(new[] { value, new ItemValueResult(null, DataQuality.Bad, null, new ItemResult(null, ResultCode.ProviderError, "x")) }).HasErrors);

            // The results are passed as separate arguments and end up in Results in that order.
            SubscriptionResults subscriptionResults = new SubscriptionResults(new SubscriptionResult(null), new SubscriptionResult(null, ResultCode.ProviderError, "x"));
            Assert.Equal(2, subscriptionResults.Results.Count);
            Assert.True(subscriptionResults.HasErrors);
        }

        [Fact]
        public void FactorOffsetConversionPairsInverse()
        {
            // With factor 2 and offset 1, 3 × 2 + 1 = 7 on the logical side, and (7 − 1) / 2 = 3
            // back.
            FactorOffsetConversion conversion = new FactorOffsetConversion(2, 1);
            Assert.Equal(7.0, conversion.PhysicalToLogical(3));
            Assert.Equal(3.0, conversion.LogicalToPhysical(7.0));
            // Null factor and offset leave the value unchanged, and the short 4 comes back as the
            // double 4.0.
            Assert.Equal(4.0, new FactorOffsetConversion(null, null).PhysicalToLogical((short)4));
            // Null passes through LogicalToPhysical as null.
            Assert.Null(conversion.LogicalToPhysical(null));
        }

        [Fact]
        public void OcciValueVocabulary()
        {
            OCCI_BLOB blob = new OCCI_BLOB { data = new byte[] { 1, 2 }, byte_order = OCCI_BYTE_ORDER.OCCI_BO_BIG };
            OCCI_VALUE value = new OCCI_VALUE { datatype = OCCI_DATATYPE.OCCI_DT_BLOB_ARRAY, value = new[] { blob } };
            // The assertions below show the clone is deep: the blob in the copy is a new instance
            // with its own data array.
            OCCI_VALUE copy = (OCCI_VALUE)value.Clone();
            OCCI_BLOB copiedBlob = ((OCCI_BLOB[])copy.value)[0];
            Assert.NotSame(blob, copiedBlob);
            copiedBlob.data[0] = 9;
            Assert.Equal(1, blob.data[0]);
            Assert.Equal(OCCI_BYTE_ORDER.OCCI_BO_BIG, ((OCCI_BLOB)blob.Clone()).byte_order);
            // The string form gives the size and the bytes as hyphen-separated hex.
            Assert.Equal("size=2, data=01-02", blob.ToString());

            Assert.True(OCCI_VALUE.is_array_type(OCCI_DATATYPE.OCCI_DT_INT_ARRAY));
            Assert.False(OCCI_VALUE.is_array_type(OCCI_DATATYPE.OCCI_DT_STRING));
            // Wide-string arrays count as string types; a blob does not.
            Assert.True(OCCI_VALUE.is_string_type(OCCI_DATATYPE.OCCI_DT_WSTRING_ARRAY));
            Assert.False(OCCI_VALUE.is_string_type(OCCI_DATATYPE.OCCI_DT_BLOB));

            // Connecting to a server name nobody defined throws OcciException, with
            // SERVER_NOT_AVAILABLE in the DIO category.
            OcciException error = Assert.Throws<OcciException>(() => new Occi().distributed_io.connect(Test.Host, Test.UniqueName("none"), "test", null));
            Assert.StartsWith("OCCI_ERROR: OCCI_ERR_SERVER_NOT_AVAILABLE, category: OCCI_ERR_CATEGORY_DIO, info: '", error.Message);
        }

        [Fact]
        public void SimulatedServerAsTheOcciProviderUsesIt()
        {
            string server = Test.UniqueName("srv");
            SimulatedOcciServer sim = SimulatedOcci.DefineServer(Test.Host, server);
            // A fixed timestamp, so the read value and the change value can be compared by
            // equality.
            DateTimeOffset stamp = new DateTimeOffset(2020, 1, 2, 0, 0, 0, TimeSpan.Zero);
            sim.DefineItem("A", OCCI_DATATYPE.OCCI_DT_INT, 1);
            sim.DefineItem("B", OCCI_DATATYPE.OCCI_DT_TIMESTAMP, stamp);
            using (ItemManager manager = Test.Manager(Test.ConfigXml(Test.OcciInterface("Occi1", server),
                Test.ItemXml("A", "Occi1", "A") + Test.ItemXml("X", "Occi1", "X") + Test.ItemXml("B", "Occi1", "B"))))
            using (Item a = new Item("A", true, 10))
            using (Item x = new Item("X", true, 10))
            using (Item b = new Item("B", true, 10))
            {
                ChangeRecorder changes = new ChangeRecorder(b);
                ItemResults results = manager.Connect(a, x, b);
                // X is not defined on the server and fails with InvalidAddress; A and B on either
                // side of it still connect.
                Assert.Equal(new[] { ResultCode.Success, ResultCode.InvalidAddress, ResultCode.Success }, results.Results.Select(r => r.ErrorCode).ToArray());

                // the unknown name keeps its slot, so B reads and changes from the third slot
                Assert.Equal(stamp, b.Read().Value);
                Assert.Equal(stamp, changes.Next(r => r.Quality == DataQuality.Good).Value);

                // a value that does not convert to the item's datatype is refused by the server
                Assert.Equal(ResultCode.ProviderError, b.Write("no time").ErrorCode);
                // The refused write leaves the stored timestamp unchanged.
                Assert.Equal(stamp, sim.GetValue("B"));
            }
        }
    }
}
