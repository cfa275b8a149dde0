using System;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using MiveTra.Base.ListBase;
using MiveTra.Base.ListBase.Client;
using MiveTra.Base.ListBase.Server;
using MiveTra.Base.ListBase.UI;
using MiveTra.Base.UI;
using MiveTra.Base.UI.Controls;

namespace Examples
{
    /// <summary>
    /// MiveTra.Base.ListBase.UI: a server list "Tools" hosted in this process, its client list, and a Table that a
    /// TableAdapter fills from it and keeps in step with the server. Needs WPF (Windows, .NET Framework 4.8).
    /// </summary>
    public static class ListGridExample
    {
        /// <summary>One row of the list; the [Parameter] properties become the table's columns.</summary>
        [Serializable]
        public class ToolEntry : ListEntryBase
        {
            [Parameter]
            public string Name { get; set; }

            [Parameter]
            public double Diameter { get; set; }

            [Parameter]
            public bool Active { get; set; }
        }

        /// <summary>The server side of the list "Tools".</summary>
        public class ToolList : ListServerBase<ToolEntry>
        {
            public ToolList()
                : base("Tools")
            {
            }
        }

        public static void Run(string[] args)
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                Console.WriteLine("ListGrid: the Table control needs WPF (Windows, .NET Framework 4.8); it does not run under Mono.");
                return;
            }
            // WPF controls live on an STA thread with a dispatcher.
            var lThread = new Thread(RunOnUiThread);
            lThread.SetApartmentState(ApartmentState.STA);
            lThread.Start();
            lThread.Join();
        }

        private static void RunOnUiThread()
        {
            // Server: the list in a list server manager of this process.
            var lServer = new ListServerManagerLocalProcess();
            lServer.RegisterList(new ToolList());
            lServer.Start();

            // Client: list events arrive on this (the UI) thread through the DispatcherWrapper.
            using (var lClients = new ListClientManagerLocalProcess(new DispatcherWrapper()))
            {
                var lList = new ListClientBase<ToolEntry>("Tools");
                lClients.RegisterList(lList);
                lClients.StartConnect(lServer);

                // Attach the list to a table: columns come from the list's parameter config, rows from its entries.
                var lTable = new Table();
                var lAdapter = new TableAdapter(lList);
                TableHelper.SetAttachTableAdapter(lTable, lAdapter);

                if (!WaitFor(() => lList.IsListConnected && lTable.ItemsSource is RowDataCollection, 5000))
                {
                    Console.WriteLine("ListGrid: the list did not connect");
                    return;
                }
                Console.WriteLine("columns: {0}", string.Join(", ", lTable.Columns.Cast<Telerik.Windows.Controls.GridViewColumn>().Select(c => c.Name)));

                // Changes go to the server; the table follows the server's notifications.
                lList.ServerListTryAdd(new ToolEntry { Name = "Drill 8", Diameter = 8.0, Active = true });
                lList.ServerListTryAdd(new ToolEntry { Name = "Mill 12", Diameter = 12.0 });
                var lRows = (RowDataCollection)lTable.ItemsSource;
                WaitFor(() => lRows.Count == 2, 5000);
                foreach (RowData lRow in lRows)
                {
                    Console.WriteLine("row {0}: {1}", lRow.Id, string.Join(" | ", lRow.Select(c => c.Content)));
                }

                // Detach: the adapter no longer follows the list and the table is emptied.
                TableHelper.SetAttachTableAdapter(lTable, null);
                Console.WriteLine("detached, table enabled: {0}", lTable.IsEnabled);
            }
        }

        /// <summary>Runs the dispatcher of this thread until the condition holds or the time is up.</summary>
        private static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            DateTime lEnd = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.UtcNow > lEnd)
                {
                    return false;
                }
                var lFrame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => lFrame.Continue = false));
                Dispatcher.PushFrame(lFrame);
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
