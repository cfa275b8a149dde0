/*
 * Defines a tool list as the list tests use it: the Tool entry type with its parameter properties,
 * the ToolList server list with a view, German texts, a ping custom action and auto-save hooks
 * that record their calls. LocalHost registers one ToolList with an in-process server manager and
 * starts it. Its Connect joins a client through a local-process client manager and returns only
 * after the list configuration and two Sync changes have arrived. Wait polls a condition for up to
 * 10 seconds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using MiveTra.Base.ListBase.Client;
using MiveTra.Base.ListBase.Server;

namespace MiveTra.Base.ListBase.Tests
{
    public enum ToolKind
    {
        Drill,
        Saw
    }

    [Serializable]
    public class ColorConfig : ParameterConfigCustomBase
    {
    }

    [Serializable]
    public class Tool : ListEntryBase
    {
        [Parameter]
        public string Name { get; set; }

        [Parameter]
        public double Length { get; set; }

        [Parameter]
        public ToolKind Kind { get; set; }

        /// <summary>
        /// Color is marked as a status column and carries ColorConfig as its parameter
        /// configuration type.
        /// </summary>
        [Parameter(ConfigType = typeof(ColorConfig), StatusColumn = true)]
        public int Color { get; set; }

        public string Comment { get; set; }
    }

    [Serializable]
    public class PingAction : CustomActionData
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// A server list as a program defines it: columns from the entry type plus one view, German texts,
    /// auto-save into a plain list and a custom action.
    /// </summary>
    public class ToolList : ListServerBase<Tool>
    {
        /// <summary>
        /// Gets one comma-joined string of entry names per DoAutoSave call; adds happen under a
        /// lock on the list itself, so readers should lock it too.
        /// </summary>
        public readonly List<string> Saved = new List<string>();
        /// <summary>
        /// Counts DoAutoRestore calls; incremented with Interlocked.
        /// </summary>
        public int Restores;

        public ToolList(ServerLockingMode lockingMode = ServerLockingMode.None)
            : base("Tools")
        {
            LockingMode = lockingMode;
            var view = new ViewConfig { Name = "Default" };
            // Reuses the column configuration found by name; First throws
            // InvalidOperationException if no parameter is named "Name", so renaming Tool.Name
            // breaks construction.
            view.Parameters.Add(new ViewConfigParameter(ParameterConfig.First(p => p.Name == "Name"), true));
            // Length is added by name and is writable only under the access right "Edit" in
            // "Tools".
            view.Parameters.Add(new ViewConfigParameter("Length", new ViewConfigParameterAccessRightWritable("Tools", "Edit")));
            Views.Add(view);
        }

        public void AddOnServer(params Tool[] tools)
        {
            // Reports the tools as an Add change; the remaining arguments are passed as null.
            DataChanged(EntryDataChangeType.Add, tools, null, null);
        }

        public void Inform(string text)
        {
            InformClients(new PingAction { Text = text });
        }

        protected override string Localize(string key, CultureInfo culture)
        {
            // Only de-DE gets texts; any other culture, a null culture or an unknown key such as
            // "ToolKind.Drill" yields null.
            if (culture == null || culture.Name != "de-DE") return null;
            switch (key)
            {
                case "Name": return "Bezeichnung";
                case "ToolKind.Saw": return "Säge";
                // The text for the base class's lock message is a format string with two
                // placeholders.
                case LockedByOtherClientKey: return "Zeile {0} gesperrt von {1}";
                default: return null;
            }
        }

        protected override CustomActionData OnCustomAction(CustomActionData data)
        {
            var ping = data as PingAction;
            // A PingAction with Text "x" is answered with "pong x"; any other action data gets
            // null.
            return ping != null ? new PingAction { Text = "pong " + ping.Text } : null;
        }

        public override void DoAutoSave(IAutoSaveManager manager)
        {
            // With entries named "a" and "b", adds "a,b".
            lock (Saved) Saved.Add(string.Join(",", Entries.Select(p => p.Name)));
        }

        public override void DoAutoRestore(IAutoSaveManager manager)
        {
            Interlocked.Increment(ref Restores);
            // A restore replaces the content through a Sync change holding the single entry
            // "restored".
            DataChanged(EntryDataChangeType.Sync, new[] { new Tool { Name = "restored" } }, null, null);
        }
    }

    internal static class Wait
    {
        /// <summary>
        /// In milliseconds, i.e. 10 s; Connect also uses it for its wait handle.
        /// </summary>
        public const int Timeout = 10000;

        public static bool For(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddMilliseconds(Timeout);
            while (!condition())
            {
                // Returns false rather than throwing, so each caller decides how to fail.
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        public static string[] Names(ListClientBase<Tool> list)
        {
            return list.ServerList.Cast<Tool>().Select(p => p.Name).ToArray();
        }
    }

    /// <summary>
    /// One list hosted in-process with clients connected through the local-process managers.
    /// </summary>
    internal sealed class LocalHost : IDisposable
    {
        public readonly ListServerManagerLocalProcess Server = new ListServerManagerLocalProcess();
        public readonly ToolList List;
        private readonly List<IDisposable> _Clients = new List<IDisposable>();

        public LocalHost(ToolList list)
        {
            List = list;
            // The list is registered before Start.
            Server.RegisterList(list);
            Server.Start();
        }

        public ListClientBase<Tool> Connect(out ListClientManagerLocalProcess manager)
        {
            manager = new ListClientManagerLocalProcess();
            var connected = new ManualResetEvent(false);
            // Subscribed before StartConnect so that a connection completing at once still sets
            // the event.
            manager.ListsConnected += (s, e) => connected.Set();
            manager.StartConnect(Server);
            if (!connected.WaitOne(Wait.Timeout)) throw new TimeoutException("no list config");
            var client = new ListClientBase<Tool>("Tools");
            // the first Sync is the manager's load, the second the server's answer to the activation
            var syncs = 0;
            // The handler may run on another thread, hence the interlocked increment.
            EventHandler<ListChangedEventArgs> onSync = (s, e) => { if (e.Data.ChangeType == EntryDataChangeType.Sync) Interlocked.Increment(ref syncs); };
            client.ListChanged += onSync;
            manager.RegisterList(client);
            if (!Wait.For(() => syncs >= 2)) throw new TimeoutException("no sync");
            // Detached so that later Sync changes no longer touch the local counter.
            client.ListChanged -= onSync;
            // Only client managers are kept; Dispose disposes them in the order they connected.
            _Clients.Add(manager);
            return client;
        }

        public ListClientBase<Tool> Connect()
        {
            ListClientManagerLocalProcess manager;
            return Connect(out manager);
        }

        public void Dispose()
        {
            foreach (var client in _Clients) client.Dispose();
        }
    }
}
