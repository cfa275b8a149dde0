/*
 * Checks what loading the item configuration produces from one XML tree, read either through a
 * ConfigManager with an XML file provider or through a TestConfigManager. The tests look at the
 * flat item dictionary keyed by qualified id, the provider address prefix, conversions and OCCI
 * event groups. They also cover expanding array items that carry a '#' placeholder, rewriting
 * provider host names, and the codes Connect gives for deactivated and unknown items.
 */
using System;
using System.Linq;
using MiveTra.Base.Communication.Items.Config;
using MiveTra.Base.Config;
using Xunit;

namespace MiveTra.Base.Communication.Items.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// Holds three interfaces of different types, one factor conversion, a group with a nested
        /// ItemGroupArray, a deactivated item and one event group. Only Occi1 has a non-empty
        /// QualifiedItemPrefix, "PLC.", and it shows up in the addresses of items that use Occi1.
        /// </summary>
        private const string _Xml = "<Config><Controller><LogicalItems xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">"
            + "<Interfaces>"
            + "<Interface xsi:type=\"Occi\" id=\"Occi1\" hostname=\"hostA\" serverName=\"S1\" QualifiedItemPrefix=\"PLC.\" />"
            + "<Interface xsi:type=\"PlcItemFactoryDAIS\" id=\"Dais1\" QualifiedItemPrefix=\"\" Hostname=\"hostB\" ServerName=\"S2\" />"
            + "<Interface xsi:type=\"PlcItemFactoryADS\" id=\"Ads1\" QualifiedItemPrefix=\"\" AmsNetId=\"1.2.3.4.1.1\" Port=\"851\" />"
            + "</Interfaces>"
            + "<Conversions><Conversion xsi:type=\"byFactor\" id=\"x10\" factor=\"10\" offset=\"5\" /></Conversions>"
            + "<ItemMappings>"
            + "<Item xsi:type=\"ItemGroup\" id=\"Machine\"><Items>"
            + "<Item xsi:type=\"Item\" id=\"Speed\" qualifiedItemId=\"Machine.Speed\" provider=\"Occi1\" address=\"Speed\" conversion=\"x10\" />"
            + "<Item xsi:type=\"ItemGroupArray\" id=\"Axes\"><Items>"
            + "<Item xsi:type=\"Item\" id=\"Pos#\" qualifiedItemId=\"Machine.Pos#\" provider=\"Dais1\" address=\"DB1.Pos[*]\" />"
            + "</Items></Item>"
            + "</Items></Item>"
            + "<Item xsi:type=\"Item\" id=\"Off\" qualifiedItemId=\"Off\" provider=\"Occi1\" address=\"Off\" deactivated=\"true\" />"
            + "</ItemMappings>"
            + "<OcciEventMappings><OcciEventGroup name=\"Alarms\"><OcciEventSubscriptions>"
            + "<OcciEventSubscription interface=\"Occi1\" withHistory=\"true\"><OcciEvents><OcciEvent>Overheat</OcciEvent></OcciEvents></OcciEventSubscription>"
            + "</OcciEventSubscriptions></OcciEventGroup></OcciEventMappings>"
            + "</LogicalItems></Controller></Config>";

        [Fact]
        public void LoadBuildsFlatItemTreeWithProviderPrefixAndExpandsArrays()
        {
            // the item config file as a program mounts it: an XmlProvider in the ConfigManager's tree
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "items_" + Guid.NewGuid().ToString("N") + ".xml");
            System.IO.File.WriteAllText(file, _Xml);
            ConfigConfig configConfig = new ConfigConfig();
            configConfig.Providers.Add(new XmlProviderConfig { LogicalRootNode = "/Config", ConfigFileName = file });
            ItemManagerConfig config = new ItemManagerConfig(new ConfigManager(configConfig));
            // The file is deleted before any assert, so the asserts can only pass if everything
            // they read was loaded by the time the constructor returned.
            System.IO.File.Delete(file);

            Assert.Equal(3, config.Providers.Count);
            // The lowercase key finds the item declared as "Machine.Speed", so dictionary lookups
            // ignore case. Its address "Speed" comes back as "PLC.Speed" because Occi1's prefix is
            // put in front.
            Assert.Equal("PLC.Speed", config.ItemConfigDictionary["machine.speed"].Address);
            // The item keeps the conversion's id as a string; the conversion object itself sits in
            // Conversions.
            Assert.Equal("x10", config.ItemConfigDictionary["Machine.Speed"].Conversion);
            Assert.Equal(10, ((ConversionByFactor)config.Conversions.Single()).Factor);
            Assert.Equal("Overheat", config.OcciEventGroups.Single().OcciEventSubscriptions.Single().EventNames.Single());
            // ProviderParameter is deserialized on its own: the XML attribute ends up in
            // Attributes and the child element in Nodes.
            ProviderParameter parameter = (ProviderParameter)new System.Xml.Serialization.XmlSerializer(typeof(ProviderParameter))
                .Deserialize(new System.IO.StringReader("<ProviderParameter rack=\"1\"><Slot>2</Slot></ProviderParameter>"));
            Assert.Equal("1", parameter.Attributes.Single().Value);
            Assert.Equal("2", parameter.Nodes.Single().InnerText);

            // Expanding with count 3 removes the "Machine.Pos#" entry and adds Machine.Pos0, Pos1
            // and Pos2. For Pos2 the address "DB1.Pos[*]" becomes "DB1.Pos[3]", one above the id
            // index, and each copy keeps the provider.
            Assert.True(config.ExpandItemArray("Machine.Pos#", 3));
            Assert.False(config.ItemConfigDictionary.ContainsKey("Machine.Pos#"));
            Assert.Equal("DB1.Pos[3]", config.ItemConfigDictionary["Machine.Pos2"].Address);
            Assert.Equal("Dais1", config.ItemConfigDictionary["Machine.Pos0"].Provider);
            // A key that is not in the dictionary gives false rather than an exception.
            Assert.False(config.ExpandItemArray("Unknown#", 3));

            // Only the OCCI and DAIS providers are checked for the new host name.
            config.ManipulateHostNameForAllProviders("127.0.0.1");
            Assert.Equal("127.0.0.1", config.Providers.OfType<OcciProviderConfig>().Single().HostName);
            Assert.Equal("127.0.0.1", config.Providers.OfType<PlcItemFactoryDais>().Single().HostName);
        }

        [Fact]
        public void LoadOfMissingNodeGivesNullAndRebuildReplacesEntries()
        {
            // A logical path that has no node gives null instead of a config.
            Assert.Null(ItemManagerConfig.Load(new TestConfigManager(_Xml), "/Config/Nothing"));

            ItemManagerConfig config = ItemManagerConfig.Load(new TestConfigManager(_Xml));
            config.ItemMappings.Add(new ItemConfigItem { Id = "New", QualifiedItemId = "New", Provider = "Ads1", Address = "MAIN.x" });
            // The item added to ItemMappings is looked up only after this rebuild.
            config.RebuildItemConfigDictionary();
            Assert.Equal("MAIN.x", config.ItemConfigDictionary["New"].Address);
            // the provider prefix is added once, however often the dictionary is rebuilt
            Assert.Equal("PLC.Speed", config.ItemConfigDictionary["Machine.Speed"].Address);
        }

        [Fact]
        public void ExpandItemArrayRefusesTwoPlaceholders()
        {
            ItemManagerConfig config = new ItemManagerConfig();
            // The parameterless constructor gives an empty config whose dictionary can be filled
            // directly. This address has both a '#' and a '*' placeholder, and expanding it
            // throws.
            config.ItemConfigDictionary.Add("A#", new ItemConfigItem { Id = "A#", QualifiedItemId = "A#", Address = "X#*" });
            Assert.Throws<InvalidOperationException>(() => config.ExpandItemArray("A#", 2));
        }

        [Fact]
        public void DeactivatedAndUnknownItemsAreReportedByConnect()
        {
            using (ItemManager manager = Test.Manager(_Xml))
            {
                // Connect gives one result per item, in argument order.
                ItemResults results = manager.Connect(new Item("Off"), new Item("NotThere"));
                Assert.Equal(ResultCode.Deactivated, results.Results[0].ErrorCode);
                Assert.Equal(ResultCode.ConfigurationNotFound, results.Results[1].ErrorCode);
            }
        }
    }
}
