using System;
using System.Collections.Generic;
using System.Threading;
using dotNETOcci;
using dotNETOcci.Dio;
using dotNETOcci.Dio.Da;
using dotNETOcci.Simulation;
using MiveTra.Base.Communication.Items.Events;
using Xunit;

namespace MiveTra.Base.Communication.Items.Tests
{
    public class ResultAndOcciTests
    {
        [Fact]
        public void I12_ResultTypes()
        {
            ItemResults results = new ItemResults(new[] { new ItemResult(null), new ItemResult(null, ResultCode.NotConnected, "down") });
            Assert.True(results.HasErrors);
            Assert.False(new ItemResults(new[] { new ItemResult(null) }).HasErrors);

            ItemValueResult value = new ItemValueResult("42", DataQuality.Good, null, new ItemResult(null));
            Assert.Equal(42, value.ValueTo<int>());
            Assert.Equal(42, value.TryValueTo<int>());
            Assert.Null(new ItemValueResult(null, DataQuality.Bad, null, new ItemResult(null)).TryValueTo<int>());
            Assert.Null(value.TryValueToArray<int>());
            Assert.True(new ItemValueResults(new[] { value, new ItemValueResult(null, DataQuality.Bad, null, new ItemResult(null, ResultCode.ProviderError, "x")) }).HasErrors);

            SubscriptionResults subscriptionResults = new SubscriptionResults(new SubscriptionResult(null), new SubscriptionResult(null, ResultCode.ProviderError, "x"));
            Assert.Equal(2, subscriptionResults.Results.Count);
            Assert.True(subscriptionResults.HasErrors);
        }

        [Fact]
        public void FactorOffsetConversionPairsInverse()
        {
            FactorOffsetConversion conversion = new FactorOffsetConversion(2, 1);
            Assert.Equal(7.0, conversion.PhysicalToLogical(3));
            Assert.Equal(3.0, conversion.LogicalToPhysical(7.0));
            Assert.Equal(4.0, new FactorOffsetConversion(null, null).PhysicalToLogical((short)4));
            Assert.Null(conversion.LogicalToPhysical(null));
        }

        [Fact]
        public void I13_OcciValueVocabulary()
        {
            OCCI_BLOB blob = new OCCI_BLOB { data = new byte[] { 1, 2 }, byte_order = OCCI_BYTE_ORDER.OCCI_BO_BIG };
            OCCI_VALUE value = new OCCI_VALUE { datatype = OCCI_DATATYPE.OCCI_DT_BLOB_ARRAY, value = new[] { blob } };
            OCCI_VALUE copy = (OCCI_VALUE)value.Clone();
            OCCI_BLOB copiedBlob = ((OCCI_BLOB[])copy.value)[0];
            Assert.NotSame(blob, copiedBlob);
            copiedBlob.data[0] = 9;
            Assert.Equal(1, blob.data[0]);
            Assert.Equal(OCCI_BYTE_ORDER.OCCI_BO_BIG, ((OCCI_BLOB)blob.Clone()).byte_order);
            Assert.Equal("size=2, data=01-02", blob.ToString());

            Assert.True(OCCI_VALUE.is_array_type(OCCI_DATATYPE.OCCI_DT_INT_ARRAY));
            Assert.False(OCCI_VALUE.is_array_type(OCCI_DATATYPE.OCCI_DT_STRING));
            Assert.True(OCCI_VALUE.is_string_type(OCCI_DATATYPE.OCCI_DT_WSTRING_ARRAY));
            Assert.False(OCCI_VALUE.is_string_type(OCCI_DATATYPE.OCCI_DT_BLOB));

            OcciException error = Assert.Throws<OcciException>(() => new Occi().distributed_io.connect(Test.Host, Test.UniqueName("none"), "test", null));
            Assert.StartsWith("OCCI_ERROR: OCCI_ERR_SERVER_NOT_AVAILABLE, category: OCCI_ERR_CATEGORY_DIO, info: '", error.Message);
        }

        private sealed class Callback : GroupCallback
        {
            public readonly List<int> Threads = new List<int>();
            public readonly List<IList<uint>> Indexes = new List<IList<uint>>();

            public override void data_change(IList<uint> group_indexes, IList<OCCI_VALUE> item_values, bool all_qualities_good, IList<OCCI_ITEM_QUALITY> item_qualities)
            {
                lock (Threads)
                {
                    Threads.Add(Thread.CurrentThread.ManagedThreadId);
                    Indexes.Add(group_indexes);
                }
            }

            public override void async_read_completed(uint invoke_handle, IList<uint> group_indexes, IList<OCCI_VALUE> item_values, bool all_qualities_good, IList<OCCI_ITEM_QUALITY> item_qualities, OcciException error) { }

            public override void async_write_completed(uint invoke_handle, IList<uint> group_indexes, bool all_items_good, IList<OCCI_ITEM_ERROR> item_errors, OcciException error) { }
        }

        [Fact]
        public void I14_SimulatedServerThroughTheClientApi()
        {
            SimulatedOcciServer sim = SimulatedOcci.DefineServer(Test.Host, Test.UniqueName("srv"));
            sim.DefineItem("A", OCCI_DATATYPE.OCCI_DT_INT, 1);
            sim.DefineItem("B", OCCI_DATATYPE.OCCI_DT_TIMESTAMP, new DateTime(2020, 1, 2, 0, 0, 0, DateTimeKind.Utc));
            using (Occi occi = new Occi())
            using (Session session = occi.distributed_io.connect(Test.Host, sim.ServerName, "test", null))
            {
                IList<OCCI_ITEM_ERROR> errors;
                List<OCCI_POLICY> rate = new List<OCCI_POLICY> { new OCCI_POLICY { id = OCCI_POLICY.OCCI_PO_DA_UPDATE_RATE, level = OCCI_POLICY_LEVEL.OCCI_POLICY_REQUIRED, value = new OCCI_VALUE { datatype = OCCI_DATATYPE.OCCI_DT_UINT, value = 10u } } };
                Group group = session.data_access.create_group("g", new[] { "A", "X", "B" }, rate, out errors);
                Assert.Equal(new[] { OCCI_ITEM_ERRORCODE.OCCI_ERR_SUCCESS, OCCI_ITEM_ERRORCODE.OCCI_ERR_ITEM_ID_NOT_FOUND, OCCI_ITEM_ERRORCODE.OCCI_ERR_SUCCESS }, new[] { errors[0].error_code, errors[1].error_code, errors[2].error_code });
                Assert.Equal(OCCI_DATATYPE.OCCI_DT_TIMESTAMP, group.group_item_descriptions[2].datatype);

                bool allGood;
                IList<OCCI_ITEM_QUALITY> qualities;
                IList<OCCI_VALUE> values = group.read(new uint[] { 2, 1 }, out allGood, out qualities);
                Assert.IsType<DateTimeOffset>(values[0].value);
                Assert.False(allGood);
                Assert.Equal(OCCI_ITEM_QUALITY.OCCI_QUALITY_ITEM_NOT_EXIST, qualities[1].minor_quality);

                group.write(new uint[] { 0, 2 }, new[] { new OCCI_VALUE { value = 5 }, new OCCI_VALUE { value = "no time" } }, out allGood, out errors);
                Assert.Equal(OCCI_ITEM_ERRORCODE.OCCI_ERR_ITEM_INVALID_valueTYPE, errors[1].error_code);
                Assert.Equal(5, sim.GetValue("A"));

                Callback withRate = new Callback();
                Callback withoutRate = new Callback();
                Group noRate = session.data_access.create_group("n", new[] { "A" }, new List<OCCI_POLICY>(), out errors);
                noRate.callback = withoutRate;
                noRate.activate_data_change();
                group.callback = withRate;
                group.activate_data_change();
                Test.WaitFor(() => { lock (withRate.Threads) return withRate.Threads.Count >= 1; });
                sim.SetValue("A", 6);
                Test.WaitFor(() => { lock (withRate.Threads) return withRate.Threads.Count >= 2; });
                Assert.Equal(new uint[] { 0 }, withRate.Indexes[1]);
                Assert.DoesNotContain(Thread.CurrentThread.ManagedThreadId, withRate.Threads);
                Assert.Equal(new uint[] { 0, 2 }, withRate.Indexes[0]);
                Assert.Empty(withoutRate.Threads);

                sim.Shutdown();
                Assert.Throws<OcciException>(() => group.read(new uint[] { 0 }, out allGood, out qualities));
                sim.Reconnect();
                Assert.Equal(6, group.read(new uint[] { 0 }, out allGood, out qualities)[0].value);
            }
        }
    }
}
