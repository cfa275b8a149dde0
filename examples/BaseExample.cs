using System;
using System.Globalization;
using System.IO;
using MiveTra.Base.Config;
using MiveTra.Base.Units;

namespace Examples
{
    /// <summary>MiveTra.Base: reads values through a ConfigManager from a small config tree and converts 25.4 mm to inch.</summary>
    public static class BaseExample
    {
        public static void Run(string[] args)
        {
            // a small h1 control file, mounted at /Control
            var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "base_example_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var h1 = System.IO.Path.Combine(folder, "h1");
            File.WriteAllText(h1, "-----------------------------------------------------------------------\nSpindleSpeed 18000 ; rpm\nEND\n");

            // the tree as the program builds it: the shipped BaseConfig.xml at /Config/Software/Base
            var configConfig = new ConfigConfig();
            configConfig.AddBaseProvider();
            configConfig.Providers.Add(new H1ProviderConfig { ConfigFileName = h1 });
            var configManager = new ConfigManager(configConfig);

            Console.WriteLine("/Config/Software/Base/Screen/@Diagonal = {0}", configManager.GetValue("/Config/Software/Base/Screen/@Diagonal"));
            Console.WriteLine("/Control/SpindleSpeed = {0}", configManager.GetValue("/Control/SpindleSpeed"));

            var inch = UnitConverter.ConvertTo(25.4, Unit.LengthMillimeter, Unit.LengthInch);
            Console.WriteLine("25.4 mm = {0} {1}", inch.ToString(CultureInfo.InvariantCulture),
                UnitEnumHelper.ToIUnit(Unit.LengthInch).ToShortName(CultureInfo.InvariantCulture));
            Directory.Delete(folder, true);
        }
    }
}
