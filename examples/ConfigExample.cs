using System;
using System.IO;
using System.Linq;
using MiveTra.RenneTo.Config.DotNetWrapper;

namespace Examples
{
    /// <summary>MiveTra.RenneTo.Config.DotNetWrapper: loads a small config file, changes one attribute, writes it and prints the standard XML.</summary>
    public static class ConfigExample
    {
        public static void Run(string[] args)
        {
            string folder = Path.Combine(Path.GetTempPath(), "ConfigExample");
            Directory.CreateDirectory(folder);
            // The sample is written only when the file is missing, so a later run reads the
            // previous run's output with MachineNumber 4712.
            string file = args.Length > 0 ? args[0] : Path.Combine(folder, "cfg.xml");
            if (!File.Exists(file))
            {
                File.WriteAllText(file, "<Config><Global MachineNumber=\"4711\" Customer=\"Demo\"/><Axis Name=\"X\" Speed=\"1.5\"/></Config>");
            }
            using (var home = new Home())
            {
                var manager = home.CreateAndAddDocumentManager();
                manager.FileName = file;
                manager.Read();
                manager.Validate();
                Console.WriteLine("Read {0}: {1}", file, manager.ValidationState);

                // First() throws if reading produced no document.
                var global = manager.Documents.First().SelectElement("/Config/Global");
                global.SetAttributeRawValue("MachineNumber", "4712");
                // Writes back to the same file that was read.
                manager.Write();
                Console.WriteLine("Wrote {0} (MachineNumber=4712)", file);

                Console.WriteLine(manager.ExportToStandardXml(false));
            }
        }
    }
}
