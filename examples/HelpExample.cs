using System;
using System.IO;
using MiveTra.Base.UI.HelpSystem;
using MiveTra.Base.UI.HelpSystem.KeyMapping;

namespace Examples
{
    /// <summary>MiveTra.Base.UI.HelpSystem: writes a small help mapping and looks up a help key in it; argument: the key, default "Drilling".</summary>
    public static class HelpExample
    {
        public static void Run(string[] args)
        {
            string lKey = args.Length > 0 ? args[0] : "Drilling";
            string lFolder = Path.Combine(Path.GetTempPath(), "HelpExample");
            Directory.CreateDirectory(lFolder);
            // The mapping file is rewritten on every run. "Drilling" carries an anchor after '#';
            // the other keys give only a document.
            File.WriteAllLines(Path.Combine(lFolder, KeyCache.MappingFileName), new[]
            {
                "; key=document[#anchor]",
                "Drilling=DRILLINGPARAMETERS#Depth",
                "Cutting=ABCDEFGHI",
                "Start=index"
            });
            Console.WriteLine("mapping {0}", Path.Combine(lFolder, KeyCache.MappingFileName));
            MappingData lData = KeyCache.GetMappingData(lFolder, lKey);
            // A null result is reported as "not mapped" and ends the run.
            if (lData == null)
            {
                Console.WriteLine("{0}: not mapped", lKey);
                return;
            }
            Console.WriteLine("{0}: document {1}, anchor '{2}', looked up in the sub-folder '{3}' of the help root", lKey, lData.HelpDocument, lData.DocumentAnchor, HelpViewer.CurrentLanguageCode);
        }
    }
}
