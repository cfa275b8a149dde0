using System;
using System.Threading;
using dotNETOcci;
using dotNETOcci.Simulation;
using MiveTra.Base.Communication.Items;
using MiveTra.Base.Communication.Items.Config;

namespace Examples
{
    /// <summary>MiveTra.Base.Communication.Items: two items on the simulated OCCI server, connected through an ItemManager.</summary>
    public static class ItemsExample
    {
        public static void Run(string[] args)
        {
            SimulatedOcciServer server = SimulatedOcci.DefineServer("127.0.0.1", "Demo");
            // The server item names are the provider's QualifiedItemPrefix "Line." plus the
            // mapping addresses.
            server.DefineItem("Line.Speed", OCCI_DATATYPE.OCCI_DT_INT, 120);
            server.DefineItem("Line.Recipe", OCCI_DATATYPE.OCCI_DT_STRING, "Oak");

            ItemManagerConfig config = new ItemManagerConfig();
            config.Providers.Add(new OcciProviderConfig { Id = "Occi1", HostName = "127.0.0.1", ServerName = "Demo", QualifiedItemPrefix = "Line." });
            config.ItemMappings.Add(new ItemConfigItem { Id = "Speed", QualifiedItemId = "Speed", Provider = "Occi1", Address = "Speed" });
            config.ItemMappings.Add(new ItemConfigItem { Id = "Recipe", QualifiedItemId = "Recipe", Provider = "Occi1", Address = "Recipe" });
            // Called after both mappings are added to the list.
            config.RebuildItemConfigDictionary();

            // The using blocks dispose the items first and the manager last.
            using (ItemManager manager = new ItemManager(config))
            using (Item speed = new Item("Speed", true, 50))
            using (Item recipe = new Item("Recipe", true, 50))
            {
                // One handler serves both items and takes the item from the sender; a null value
                // prints as "-".
                EventHandler<ItemChangedEventArgs> print = (s, e) => Console.WriteLine("changed {0}: {1} ({2})", ((Item)s).Address, e.Result.Value ?? "-", e.Result.Quality);
                speed.Changed += print;
                recipe.Changed += print;

                Console.WriteLine("connect: {0}", manager.Connect(speed, recipe).HasErrors ? "failed" : "ok");
                // The 200 ms pauses give Changed notifications time to print before the next line
                // of output.
                Thread.Sleep(200);
                Console.WriteLine("write Speed=150: {0}", speed.Write(150).ErrorCode);
                Thread.Sleep(200);
                Console.WriteLine("read Speed={0} Recipe={1}", speed.Read().Value, recipe.Read().Value);
                Console.WriteLine("state: {0}", manager.State);
            }
        }
    }
}
