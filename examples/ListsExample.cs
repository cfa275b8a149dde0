using System;
using System.Linq;
using System.Threading;
using MiveTra.Base.ListBase;
using MiveTra.Base.ListBase.Client;
using MiveTra.Base.ListBase.Server;

namespace Examples
{
    /// <summary>
    /// MiveTra.Base.ListBase: hosts the list "Parts" in this process, connects a client list, adds and
    /// modifies an entry through the server and prints the client's view.
    /// </summary>
    public static class ListsExample
    {
        /// <summary>One row of the list; the [Parameter] properties are its columns.</summary>
        [Serializable]
        public class Part : ListEntryBase
        {
            [Parameter]
            public string Name { get; set; }

            [Parameter]
            public int Count { get; set; }
        }

        /// <summary>The server side of the list.</summary>
        public class PartList : ListServerBase<Part>
        {
            public PartList()
                : base("Parts")
            {
            }
        }

        public static void Run(string[] args)
        {
            var server = new ListServerManagerLocalProcess();
            server.RegisterList(new PartList());
            server.Start();

            using (var manager = new ListClientManagerLocalProcess())
            {
                var connected = new ManualResetEvent(false);
                manager.ListsConnected += (s, e) => connected.Set();
                manager.StartConnect(server);
                connected.WaitOne(10000);

                var client = new ListClientBase<Part>("Parts");
                client.ListChanged += (s, e) => Console.WriteLine("ListChanged: {0}", e.Data);
                manager.RegisterList(client);

                // The server stores the entry (with a new id) and notifies the client, which updates
                // its view asynchronously.
                var part = client.ServerListTryAdd(new Part { Name = "Screw", Count = 10 });
                WaitFor(() => client.ServerList.Count == 1);
                part.Count = 25;
                client.ServerListTryModify(part.Id, part);
                WaitFor(() => ((Part)client.ServerList[0]).Count == 25);

                Console.WriteLine("Client view of '{0}':", client.Name);
                foreach (var config in client.ParameterConfig)
                {
                    Console.Write("{0,-8}", config.Name);
                }
                Console.WriteLine();
                foreach (var entry in client.ServerList.Cast<Part>())
                {
                    foreach (var config in client.ParameterConfig)
                    {
                        Console.Write("{0,-8}", config.GetValue(entry));
                    }
                    Console.WriteLine();
                }
            }
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++)
            {
                Thread.Sleep(20);
            }
        }
    }
}
