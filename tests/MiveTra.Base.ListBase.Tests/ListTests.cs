/*
 * Tests the list base through a server-side ToolList of Tool entries. LocalHost connects
 * in-process clients to that list. The tests cover column and view definitions, parameter values
 * and localization, in-process hosting, and client requests that the server applies and broadcasts
 * to other active clients. They also cover row locking, custom actions and auto-save. Updates
 * reach other clients asynchronously, so assertions on them poll with Wait.For. ServerNames reads
 * the server's own entries for comparison with a client's copy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using MiveTra.Base.ListBase.Client;
using MiveTra.Base.ListBase.Server;
using Xunit;

namespace MiveTra.Base.ListBase.Tests
{
    public class ListTests
    {
        // the columns come from the [Parameter] properties, the view and the entry types from the
        // list; the client receives them with the list config.
        [Fact]
        public void DefineServerList()
        {
            // The list is built with AllowEdit, but the client further down reports Pessimistic.
            var list = new ToolList(ServerLockingMode.AllowEdit);
            var configs = list.ParameterConfig.ToDictionary(p => p.Name);
            // The keys are sorted before comparing, because dictionary enumeration order is not
            // guaranteed.
            Assert.Equal(new[] { "Color", "Id", "Kind", "Length", "Name" }, configs.Keys.OrderBy(p => p).ToArray());
            Assert.IsType<ParameterConfigValue<long>>(configs["Id"]);
            Assert.True(configs["Id"].IsReadOnly);
            Assert.IsType<ParameterConfigString>(configs["Name"]);
            Assert.IsType<ParameterConfigValue<double>>(configs["Length"]);
            Assert.IsType<ParameterEnumConfig<ToolKind>>(configs["Kind"]);
            var color = Assert.IsType<ColorConfig>(configs["Color"]);
            // The color column is marked as the status column and holds int values.
            Assert.Equal(typeof(int), color.ValueType);
            Assert.True(color.StatusColumn);
            Assert.Equal(typeof(Tool), list.EntryType);
            Assert.Equal(typeof(Tool), list.TransferEntryType);

            using (var host = new LocalHost(list))
            {
                var client = host.Connect();
                Assert.Equal(5, client.ParameterConfig.Count());
                var view = client.Views.Single();
                // The single view exposes Name and Length in that order, not all five columns.
                Assert.Equal(new[] { "Name", "Length" }, view.Parameters.Select(p => p.ParameterName).ToArray());
                Assert.True(view.Parameters[0].Writable);
                Assert.IsType<ViewConfigParameterAccessRightWritable>(view.Parameters[1].AccessRights.Single());
                // The list was created with AllowEdit, and the client is expected to report
                // Pessimistic.
                Assert.Equal(ServerLockingMode.Pessimistic, client.LockingMode);
                Assert.Equal(typeof(Tool), client.EntryType);
            }
        }

        // values through the configs (property or additional parameter, with conversion) and the
        // localisation keys, also as the client gets them localized by the server.
        [Fact]
        public void ParameterValuesAndLocalizationKeys()
        {
            var list = new ToolList();
            var tool = new Tool();
            var length = list.ParameterConfig.First(p => p.Name == "Length");
            // The text "2,5" is parsed with a comma as decimal separator, giving 2.5 on the Length
            // property.
            length.SetValue(tool, "2,5");
            Assert.Equal(2.5, tool.Length);
            Assert.Equal(2.5, length.GetValue(tool));
            // Text that is not a number throws InvalidCastException rather than being ignored.
            Assert.Throws<InvalidCastException>(() => length.SetValue(tool, "abc"));

            // Tool has no Extra property. The value "7" is stored as the int 7 in
            // AdditionalParameters under the lower-case key "extra".
            var extra = new ParameterConfigValue<int> { Name = "Extra" };
            extra.SetValue(tool, "7");
            Assert.Equal(7, tool.AdditionalParameters["extra"]);
            Assert.Equal(7, extra.GetValue(tool));

            var kind = (ParameterEnumConfig)list.ParameterConfig.First(p => p.Name == "Kind");
            // The enum key is the type name and the member name joined by a dot.
            Assert.Equal("ToolKind.Saw", kind.GetLocalizationKeyFromValue(ToolKind.Saw));
            var selection = new ParameterConfigSelection<int> { Name = "Size" };
            selection.Selections.Add(selection.Selections.CreateEntry(1, "Size.Small"));
            Assert.Equal("Size.Small", selection.GetLocalizationKeyFromValue(1));
            // A value without a selection entry has no key and gives null.
            Assert.Null(selection.GetLocalizationKeyFromValue(2));

            var objects = new List<LocalizedObjectBase>();
            list.ParameterConfig.First(p => p.Name == "Name").FillLocalizationObjects(objects);
            kind.FillLocalizationObjects(objects);
            // Headers appear in the order the configs filled them: Name, then Kind.
            Assert.Equal(new[] { "Name", "Kind" }, objects.OfType<LocalizedHeader>().Select(p => p.HeaderKey).ToArray());

            using (var host = new LocalHost(list))
            {
                var client = host.Connect();
                var result = client.LocalizeObjects(objects, new CultureInfo("de-DE")).ToArray();
                // Under de-DE the Name header becomes "Bezeichnung", while the Kind header has no
                // text and gives null.
                Assert.Equal(new[] { "Bezeichnung", null }, result.OfType<LocalizedHeader>().Select(p => p.LocalizedText).ToArray());
                var enumInfo = result.OfType<LocalizedEnumInfo>().Single();
                // Saw has a German entry; Drill has none and comes back as "Drill".
                Assert.Equal("Säge", kind.GetLocalizedEntryFormValue(enumInfo, ToolKind.Saw).LocalizedText);
                Assert.Equal("Drill", kind.GetLocalizedEntryFormValue(enumInfo, ToolKind.Drill).LocalizedText);
            }
        }

        // a client manager started before the server connects once the server starts; a list
        // registered later is loaded; unregistering and disposing disconnect.
        [Fact]
        public void InProcessHosting()
        {
            var list = new ToolList();
            list.AddOnServer(new Tool { Name = "a" }, new Tool { Name = "b" });
            // The list is registered on the server before the server is started.
            var server = new ListServerManagerLocalProcess();
            server.RegisterList(list);
            using (var manager = new ListClientManagerLocalProcess())
            {
                IListClient[] connectedLists = null;
                var connected = new ManualResetEvent(false);
                manager.ListsConnected += (s, e) => { connectedLists = e.Lists.ToArray(); connected.Set(); };
                // StartConnect does not block or connect while the server is not running.
                manager.StartConnect(server);
                Assert.False(manager.IsConnected);
                server.Start();
                Assert.True(connected.WaitOne(Wait.Timeout));
                Assert.True(manager.IsConnected);
                // Lists announced on connect are inactive until a client registers for them.
                Assert.False(connectedLists.Single().IsActive);
                Assert.Equal("Tools", connectedLists.Single().Name);

                var client = new ListClientBase<Tool>("Tools");
                var listConnected = new List<bool>();
                client.ListConnectedChanged += (s, e) => listConnected.Add(e.IsConnected);
                // Registering the client loads the server's entries a and b.
                manager.RegisterList(client);
                Assert.Equal(new[] { "a", "b" }, Wait.Names(client));
                Assert.True(client.IsConnected);
                Assert.True(client.IsListConnected);
                Assert.Same(manager, client.ClientInfo);

                manager.UnregisterList(client);
                Assert.False(client.IsListConnected);
                // ListConnectedChanged fires true on register and false on unregister.
                Assert.Equal(new[] { true, false }, listConnected.ToArray());
                // After unregistering, requests from the client throw InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => client.ServerListTryAdd());
            }
        }

        // the client asks, the server changes and notifies all active clients; the requests
        // return what the server stored; errors arrive as ServerException.
        [Fact]
        public void ClientListWork()
        {
            using (var host = new LocalHost(new ToolList()))
            {
                var client = host.Connect();
                var other = host.Connect();
                var changes = new List<EntryDataChangeType>();
                // Events may arrive on other threads, so the counter uses Interlocked and the list
                // is locked.
                var changing = 0;
                client.ListChanging += (s, e) => Interlocked.Increment(ref changing);
                client.ListChanged += (s, e) => { lock (changes) changes.Add(e.Data.ChangeType); };

                // The server assigns a non-zero id to the added entry.
                var a = client.ServerListTryAdd(new Tool { Name = "a" });
                Assert.NotEqual(0, a.Id);
                var range = client.ServerListTryAddRange(new[] { new Tool { Name = "c" }, new Tool { Name = "d" } }).ToArray();
                // Insert places an entry before the given id, so b lands before c and "0" before
                // a. The argumentless Add appends a nameless entry, giving 0, a, b, c, d, null.
                var b = client.ServerListTryInsert(range[0].Id, new Tool { Name = "b" });
                client.ServerListTryInsertRange(a.Id, new[] { new Tool { Name = "0" } });
                client.ServerListTryAdd();
                Assert.True(Wait.For(() => Wait.Names(other).Length == 6));
                Assert.Equal(new[] { "0", "a", "b", "c", "d", null }, Wait.Names(other));

                b.Name = "B";
                Assert.Equal("B", client.ServerListTryModify(b.Id, b).Name);
                // Removing the same id a second time returns false.
                Assert.True(client.ServerListTryRemove(range[1].Id));
                Assert.False(client.ServerListTryRemove(range[1].Id));
                // RemoveRange returns only the ids it actually removed, so the unknown 12345678 is
                // left out.
                Assert.Equal(new[] { a.Id }, client.ServerListTryRemoveRange(new[] { a.Id, 12345678L }));
                // With a and d removed and b renamed, the order is 0, B, c, null.
                Assert.True(Wait.For(() => Wait.Names(other).SequenceEqual(new[] { "0", "B", "c", null })));
                Assert.Equal(Wait.Names(other), ServerNames(host));

                var unknown = new Tool { Name = "x" };
                // Modifying an entry the server does not know fails as a ServerException that
                // wraps an ArgumentException.
                var error = Assert.Throws<ServerException>(() => client.ServerListTryModify(unknown.Id, unknown));
                Assert.IsType<ArgumentException>(error.InnerException);
                Assert.Throws<ServerException>(() => client.ServerListTryInsert(12345678L, new Tool()));

                // One result comes back per request, in request order: the added m, then the
                // removed id of c.
                var results = client.ServerListTryMultiple(new[]
                    {
                        EntryData.CreateAdd(new Tool { Name = "m" }),
                        EntryData.CreateRemove(range[0].Id)
                    }).ToArray();
                Assert.Equal("m", results[0].Entries.Cast<Tool>().Single().Name);
                Assert.Equal(new[] { range[0].Id }, results[1].Ids);
                Assert.True(Wait.For(() => Wait.Names(client).SequenceEqual(new[] { "0", "B", null, "m" })));
                Assert.True(Wait.For(() => Wait.Names(other).SequenceEqual(new[] { "0", "B", null, "m" })));

                // an inactive list ignores updates and is synchronized again when activated
                other.IsActive = false;
                client.ServerListTryClear();
                Assert.True(Wait.For(() => Wait.Names(client).Length == 0));
                client.ServerListTryAdd(new Tool { Name = "z" });
                // The sleep gives an update time to reach the inactive client, which must still
                // show its four old names.
                Thread.Sleep(200);
                Assert.Equal(4, Wait.Names(other).Length);
                // Reactivating makes the client resynchronize, leaving only "z".
                other.IsActive = true;
                Assert.True(Wait.For(() => Wait.Names(other).SequenceEqual(new[] { "z" })));
                lock (changes)
                {
                    Assert.Contains(EntryDataChangeType.Clear, changes);
                    Assert.Contains(EntryDataChangeType.Insert, changes);
                    Assert.Contains(EntryDataChangeType.Modify, changes);
                    Assert.Contains(EntryDataChangeType.Remove, changes);
                    // Every ListChanged was preceded by exactly one ListChanging.
                    Assert.Equal(changes.Count, changing);
                }

                // A sync from the server reproduces the single entry "z".
                client.ServerListTrySync();
                Assert.Equal(new[] { "z" }, Wait.Names(client));

                // The server answers the ping with "pong " in front of the text.
                Assert.Equal("pong hi", ((PingAction)client.ExecuteCustomAction(new PingAction { Text = "hi" })).Text);
                string informed = null;
                other.CustomActionCallback += (s, e) => informed = ((PingAction)e.Data).Text;
                // A server-side Inform reaches the other client through CustomActionCallback.
                host.List.Inform("news");
                Assert.True(Wait.For(() => informed == "news"));
            }
        }

        private static string[] ServerNames(LocalHost host)
        {
            return host.List.Entries.Select(p => p.Name).ToArray();
        }

        // pessimistic row locks: all or nothing, enforced on modify/remove, visible to the other
        // clients, taken over by force, freed by unlock and when the holder leaves.
        [Fact]
        public void RowLocking()
        {
            using (var host = new LocalHost(new ToolList(ServerLockingMode.Pessimistic)))
            {
                ListClientManagerLocalProcess firstManager;
                // The manager comes out so the test can read its client identity and later dispose
                // it.
                var first = host.Connect(out firstManager);
                var second = host.Connect();
                var a = first.ServerListTryAdd(new Tool { Name = "a" });
                // The extra argument adds b already locked by the first client.
                var b = first.ServerListTryAdd(new Tool { Name = "b" }, true);
                Assert.Equal(firstManager.ClientId, b.LockedBy.ClientId);

                Assert.True(first.ServerListTryLock(a).Success);
                // The second client sees both rows locked by the first client.
                Assert.True(Wait.For(() => second.ServerList.Cast<Tool>().All(p => p.LockedBy != null && p.LockedBy.ClientId == firstManager.ClientId)));

                // The lock is all or nothing: a and b are held by the first client and one id is
                // unknown. It fails with row information for each requested id, in request order.
                var result = second.ServerListTryLock(new[] { a.Id, b.Id, 12345678L });
                Assert.False(result.Success);
                Assert.Equal(new[] { a.Id, b.Id, 12345678L }, result.RowInformation.Select(p => p.Id).ToArray());
                Assert.Equal(firstManager.ClientHostName, result.RowInformation.First().LockedBy.ClientHostName);
                Assert.Equal("Row " + a.Id + " is locked by " + firstManager.ClientProcessName + " on " + firstManager.ClientHostName + " (" + firstManager.ClientId + ")",
                    result.RowInformation.First().LocalizedResult.ToString());

                a.Name = "A";
                // A non-holder's modify fails with a LockingException whose message contains
                // "FAILED".
                var error = Assert.Throws<ServerException>(() => second.ServerListTryModify(a.Id, a));
                Assert.Contains("FAILED", Assert.IsType<LockingException>(error.InnerException).Message);
                Assert.Throws<ServerException>(() => second.ServerListTryRemove(b.Id));
                // The holder may modify. The trailing arguments leave a unlocked afterwards, as
                // the next assertion checks.
                Assert.Equal("A", first.ServerListTryModify(a.Id, a, null, false, true).Name);
                Assert.Null(host.List.Entries.First().LockedBy);

                // Force-unlock takes over b from the first client.
                Assert.True(second.ServerListTryLockWithForceUnlock(new[] { b.Id }).Success);
                // The first client's unlock no longer touches b, which stays with the second
                // client.
                first.ServerListUnlock();
                Assert.Equal(second.ClientInfo.ClientId, host.List.Entries.Last().LockedBy.ClientId);
                Assert.True(first.ServerListTryLock(new[] { a.Id }).Success);

                // Disposing the first manager frees the lock it still held on a.
                firstManager.Dispose();
                Assert.True(Wait.For(() => second.ServerList.Cast<Tool>().First().LockedBy == null));
                second.ServerListUnlock(new[] { b.Id });
                Assert.True(host.List.Entries.All(p => p.LockedBy == null));
            }
        }

        // without a locking mode every lock succeeds and nothing is enforced.
        [Fact]
        public void NoLockingMode()
        {
            using (var host = new LocalHost(new ToolList()))
            {
                var first = host.Connect();
                var second = host.Connect();
                // Without a locking mode, adding with the lock flag leaves LockedBy null.
                var a = first.ServerListTryAdd(new Tool { Name = "a" }, true);
                Assert.Null(a.LockedBy);
                Assert.True(first.ServerListTryLock(a).Success);
                Assert.True(second.ServerListTryLock(a).Success);
                // Removal is not enforced either, even though both clients locked the row.
                Assert.True(second.ServerListTryRemove(a.Id));
            }
        }

        // the auto-save manager restores on start and saves after changes.
        [Fact]
        public void AutoSave()
        {
            var list = new ToolList();
            using (var host = new LocalHost(list))
            using (var autoSave = new AutoSaveManager(AutoSavingMode.Immediate, 0))
            {
                autoSave.RegisterList(list);
                // Starting with true restores the list once, leaving the single entry "restored".
                autoSave.Start(true);
                Assert.Equal(1, list.Restores);
                Assert.Equal(new[] { "restored" }, list.Entries.Select(p => p.Name).ToArray());

                var client = host.Connect();
                client.ServerListTryAdd(new Tool { Name = "x" });
                // Saved is filled from another thread, so it is read under its lock until
                // "restored,x" appears.
                Assert.True(Wait.For(() => { lock (list.Saved) return list.Saved.Contains("restored,x"); }));
                autoSave.Stop(true);
                // a change after Stop is counted for the next start
                list.AddOnServer(new Tool { Name = "y" });
            }

            var cyclic = new ToolList();
            using (var autoSave = new AutoSaveManager(AutoSavingMode.Cyclic, 1))
            {
                autoSave.RegisterList(cyclic);
                // Starting with false skips the restore.
                autoSave.Start(false);
                Assert.Equal(0, cyclic.Restores);
                cyclic.AddOnServer(new Tool { Name = "c" });
                Assert.True(Wait.For(() => { lock (cyclic.Saved) return cyclic.Saved.Count == 1; }));
                cyclic.AddOnServer(new Tool { Name = "d" });
                // Resetting discards the pending change from d, so no second save follows within
                // the sleep.
                autoSave.ResetListChanges(cyclic);
                Thread.Sleep(1500);
                Assert.Single(cyclic.Saved);
                autoSave.Stop(false);
            }
        }
    }
}
