/*
 * Tests that a list registered on an SIPC list server reaches two client managers sharing one
 * in-process transport: one manager connects on its own, the other is handed a separately built
 * SipcClient. Connect waits for the manager's ListsConnected event, registers a "Tools" client
 * list and returns it only after that list has seen two Sync notifications. The test then adds
 * three tools through the first client and checks that the second sees all of them in one Add
 * notification, then checks how a failed server-side modify surfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MiveTra.Base.Communication.Distributed;
using MiveTra.Base.ListBase.Client;
using MiveTra.Base.ListBase.Server;
using Xunit;

namespace MiveTra.Base.ListBase.Tests
{
    public class SipcListTests
    {
        private static ListClientBase<Tool> Connect(ListClientManagerBase manager, Action start)
        {
            // The handler is attached before start runs, so a connection that completes at once
            // still sets the event.
            var connected = new ManualResetEvent(false);
            manager.ListsConnected += (s, e) => connected.Set();
            start();
            Assert.True(connected.WaitOne(Wait.Timeout));
            var client = new ListClientBase<Tool>("Tools");
            var syncs = 0;
            // Interlocked is used because ListChanged may be raised on another thread than the one
            // polling the counter in Wait.For.
            client.ListChanged += (s, e) => { if (e.Data.ChangeType == EntryDataChangeType.Sync) Interlocked.Increment(ref syncs); };
            manager.RegisterList(client);
            Assert.True(Wait.For(() => syncs >= 2));
            return client;
        }

        // lists over SIPC on one in-process transport, a client manager with its own SIPC client
        // and one on an assigned client; modifications reach the other client batched.
        [Fact]
        public void ListsOverSipcWithBatching()
        {
            var transport = new InProcessTransport();
            var list = new ToolList();
            list.AddOnServer(new Tool { Name = "a" });
            using (var server = new ListServerManagerSipc())
            {
                server.RegisterList(list);
                server.MillisecondsToQueueModifications = 300;
                server.Start(transport);

                using (var first = new ListClientManagerSipc())
                using (var sipcClient = new SipcClient(transport, false))
                using (var second = new ListClientManagerSipc())
                {
                    var firstList = Connect(first, () => first.StartConnect(transport));
                    // This manager gets a ready SipcClient instead of its own, so Connect is
                    // started through sipcClient.Start and not StartConnect.
                    second.AssignSipcClient(sipcClient);
                    var secondList = Connect(second, sipcClient.Start);
                    Assert.Equal(new[] { "a" }, Wait.Names(secondList));

                    var adds = new List<int>();
                    secondList.ListChanged += (s, e) => { if (e.Data.ChangeType == EntryDataChangeType.Add) lock (adds) adds.Add(e.Data.Entries.Count()); };
                    firstList.ServerListTryAdd(new Tool { Name = "b" });
                    firstList.ServerListTryAdd(new Tool { Name = "c" });
                    firstList.ServerListTryAdd(new Tool { Name = "d" });
                    Assert.True(Wait.For(() => { lock (adds) return adds.Sum() == 3; }));
                    Assert.Equal(new[] { "a", "b", "c", "d" }, Wait.Names(secondList));
                    lock (adds) Assert.Equal(new[] { 3 }, adds.ToArray());

                    var unknown = new Tool();
                    // A fresh Tool's Id is not held by the server list, so the modify fails on the
                    // server and comes back as a ServerException wrapping an ArgumentException.
                    var error = Assert.Throws<ServerException>(() => secondList.ServerListTryModify(unknown.Id, unknown));
                    Assert.IsType<ArgumentException>(error.InnerException);
                }
            }
        }
    }
}
