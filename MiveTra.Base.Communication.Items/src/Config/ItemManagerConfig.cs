using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using MiveTra.Base.Config;
using MiveTra.Base.Interfaces;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Communication.Items.Config {
    /// <summary>
    /// This represents the config as in Config.xml - LogicalTree
    /// </summary>
    [XmlRoot(ElementName = "LogicalItems")]
    public class ItemManagerConfig {
        readonly ProviderConfigCollection _Providers = new ProviderConfigCollection();
        readonly ConversionConfigCollection _Conversions = new ConversionConfigCollection();
        readonly ItemConfigCollection _ItemMappings = new ItemConfigCollection();
        ItemConfigDictionary _ItemConfigDictionary = new ItemConfigDictionary();
        Collection<OcciEventGroup> _OcciEventGroups = new Collection<OcciEventGroup>();

        /// <summary>
        /// C'Tor
        /// </summary>
        public ItemManagerConfig() { }

        /// <summary>
        /// C'Tor
        /// </summary>
        public ItemManagerConfig(ConfigManager configManager) {
            // Rejected up front because the XML lookup below cannot run without it.
            if (configManager == null) {
                throw new ArgumentNullException("configManager");
            }
            XmlDocument doc = configManager.GetXml(_DefaultConfigRoot);
            using (XmlNodeReader reader = new XmlNodeReader(doc)) {
                XmlSerializer ser = new XmlSerializer(typeof(ItemManagerConfig));
                ItemManagerConfig tempItemManagerConfig = ser.Deserialize(reader) as ItemManagerConfig;
                // Conversions, mappings, providers and event groups are taken from the
                // deserialized instance.
                _Conversions = tempItemManagerConfig._Conversions;
                _OcciEventGroups = tempItemManagerConfig._OcciEventGroups;
                _ItemConfigDictionary = tempItemManagerConfig._ItemConfigDictionary;
                _ItemMappings = tempItemManagerConfig._ItemMappings;
#pragma warning disable 612
                _Providers = tempItemManagerConfig._Providers;
#pragma warning restore 612
                // The dictionary copied above is never filled by deserialization since it is
                // XmlIgnore, so it must be rebuilt from the mappings here.
                RebuildItemConfigDictionary();
            }
        }

        static readonly ILogger _Logger = LogManager.GetLogger(typeof(ItemManagerConfig));

        private const string _DefaultConfigRoot = "/Config/Controller/LogicalItems";

        /// <summary>
        /// Loads the item configuration.
        /// </summary>
        /// <param name="configManager">An <see cref="IConfigManager"/> singleton instance.</param>
        /// <param name="configRoot">Path to the xml root element. If null, the default node will be loaded. The default node is defined by <see cref="_DefaultConfigRoot"/></param>
        /// <returns>Trees configuration object, whose root element is described by <paramref name="configRoot"/></returns>
        public static ItemManagerConfig Load(IConfigManager configManager, string configRoot = null) {
            if (configManager == null) {
                throw new ArgumentNullException("configManager");
            }
            // Null selects the default root; an empty string is passed through unchanged.
            if (configRoot == null) {
                configRoot = _DefaultConfigRoot;
            }
            XmlDocument doc = configManager.GetXml(configRoot);
            // A missing node is logged and yields null rather than an exception, so callers must
            // check the result.
            if (doc == null) {
                _Logger.Info("No XmlDocument for the specified node in the logical tree.");
                return null;
            }
            using (XmlNodeReader reader = new XmlNodeReader(doc)) {
                XmlSerializer ser = new XmlSerializer(typeof(ItemManagerConfig));
                ItemManagerConfig config = ser.Deserialize(reader) as ItemManagerConfig;
                if (config != null) {
                    // Deserialization leaves the XmlIgnore dictionary empty, so it is built before
                    // the config is handed out.
                    config.RebuildItemConfigDictionary();
                }
                return config;
            }
        }

        /// <summary>
        /// Loads logical tree from xml element.
        /// </summary>
        /// <param name="items">Element whose child nodes are to be parsed</param>
        /// <param name="itemsDictionary">Destination dictionary</param>
        /// <param name="providers">Collection of providers used to complete fully qualified addresses</param>
        protected static void ParseItems(ItemConfigCollection items, ItemConfigDictionary itemsDictionary, ProviderConfigCollection providers) {
            if (items == null) {
                throw new ArgumentNullException("items");
            }
            if (itemsDictionary == null) {
                throw new ArgumentNullException("itemsDictionary");
            }
            // Groups recurse, so items from every nesting depth end up in one flat dictionary
            // keyed by QualifiedItemId.
            foreach (ItemConfigBase item in items) {
                ItemConfigGroup group = item as ItemConfigGroup;
                if (group != null) {
                    ParseItems(group.Items, itemsDictionary, providers);
                } else {
                    ItemConfigItem configItem = item as ItemConfigItem;
                    if (configItem != null) {
                        // Dictionary.Add throws on a duplicate QualifiedItemId, compared ignoring
                        // case, so ids must be unique across all groups.
                        itemsDictionary.Add(item.QualifiedItemId, configItem);

                        ProviderConfigCollection providerList = providers;
                        // Looks up the provider by Id; when none matches, the address is left
                        // without a prefix.
                        BaseProvider provider = (from p in providerList where p.Id == configItem.Provider select p).FirstOrDefault<BaseProvider>();
                        // The dictionary holds a prefixed copy, so the configured item keeps its own
                        // Address for later rebuilds. Address must not be null when a provider
                        // matches.
                        if (provider != null) itemsDictionary[item.QualifiedItemId] = new ItemConfigItem { Id = configItem.Id, QualifiedItemId = configItem.QualifiedItemId, Deactivated = configItem.Deactivated, Provider = configItem.Provider, Conversion = configItem.Conversion, Address = configItem.Address.Insert(0, provider.QualifiedItemPrefix) };
                    } else {
                        // Any ItemConfigBase that is neither a group nor an item stops the whole
                        // parse.
                        throw new NotSupportedException();
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all ip addresses in <see cref="ItemManagerConfig.Providers"/> with the given new host name
        /// </summary>
        /// <param name="newHostName">the new host name, this may be for example a DNS name or an IP address</param>
        public void ManipulateHostNameForAllProviders(string newHostName) {
            // Empty is rejected too, even though the exception type names only null.
            if (String.IsNullOrEmpty(newHostName)) {
                throw new ArgumentNullException("newHostName");
            }
            // Only OCCI, DAIS and OPC providers have a HostName; OPC-UA and ADS entries are left
            // unchanged.
            foreach (BaseProvider item in _Providers) {
                var occiProvider = item as OcciProviderConfig;
                if (occiProvider != null) {
                    occiProvider.HostName = newHostName;
                }

                var daisProvider = item as PlcItemFactoryDais;
                if (daisProvider != null) {
                    daisProvider.HostName = newHostName;
                }

                var opcProvider = item as PlcItemFactoryOpc;
                if (opcProvider != null) {
                    opcProvider.HostName = newHostName;
                }
            }
        }

        /// <summary>
        /// Holds the list of providers for interface instances
        /// </summary>
        [XmlArrayItem(ElementName = "Interface")]
        [XmlArray("Interfaces")]
        public ProviderConfigCollection Providers {
            get { return _Providers; }
        }

        /// <summary>
        /// Holds the list of configurations of converters
        /// </summary>
        [XmlArrayItem(ElementName = "Conversion")]
        public ConversionConfigCollection Conversions {
            get { return _Conversions; }
        }

        /// <summary>
        /// Holds the list of defined Item Names, including their nested groupings
        /// </summary>
        [XmlArrayItem(ElementName = "Item")]
        public ItemConfigCollection ItemMappings {
            get { return _ItemMappings; }
        }

        /// <summary>
        /// Caches resolved logical tree configuration
        /// </summary>
        [XmlIgnore]
        public ItemConfigDictionary ItemConfigDictionary {
            get { return _ItemConfigDictionary; }
        }

        /// <summary>
        /// Reparses tree config, should be called after changing ItemMappings collection
        /// </summary>
        public void RebuildItemConfigDictionary() {
            // Cleared first so a rebuild replaces old entries; otherwise Add would throw on every
            // id already present.
            ItemConfigDictionary.Clear();
            ParseItems(ItemMappings, ItemConfigDictionary, Providers);
        }

        /// <summary>
        /// Structural container for grouping items into named pair of OcciSubscriptions (whole, changed) with configurable duration and rate
        /// </summary>
        [XmlArrayItem(ElementName = "OcciEventGroup")]
        [XmlArray("OcciEventMappings")]
        public Collection<OcciEventGroup> OcciEventGroups {
            get { return _OcciEventGroups; }
        }

        /// <summary>
        /// Converts arrays into single items
        /// </summary>
        /// <param name="itemId">Item identifier</param>
        /// <param name="sizeOfArray">Array size</param>
        /// <returns>*Returns true if itemId was found.</returns>
        public bool ExpandItemArray(string itemId, int sizeOfArray) {
            // An unknown id is left as it is and reported through the false return.
            bool res = _ItemConfigDictionary.ContainsKey(itemId);
            if (res) {
                ItemConfigItem item = _ItemConfigDictionary[itemId];
                // The array entry itself is removed and replaced by one entry per element. A size
                // of zero or less leaves no entries at all.
                _ItemConfigDictionary.Remove(itemId);
                for (int i1 = 0; i1 < sizeOfArray; i1++) {
                    ItemConfigItem newItem = new ItemConfigItem();
                    newItem.Address = ReplaceStringWithIndex(item.Address, i1);
                    newItem.Id = ReplaceStringWithIndex(item.Id, i1);
                    newItem.QualifiedItemId = ReplaceStringWithIndex(item.QualifiedItemId, i1);
                    newItem.Provider = item.Provider;
                    newItem.Conversion = item.Conversion;
                    // The key is built from itemId, not from the item's QualifiedItemId, so the
                    // two templates may differ.
                    _ItemConfigDictionary.Add(ReplaceStringWithIndex(itemId, i1), newItem);
                }
            }
            return res;
        }

        /// <summary>
        /// '#' is replaced by the zero-based index and '*' by the one-based index. For index 2,
        /// "a#" gives "a2" and "a*" gives "a3". Text without either character comes back unchanged,
        /// and null text throws.
        /// </summary>
        static string ReplaceStringWithIndex(string text, int index) {
            // A second placeholder would receive the same index, so more than one is refused.
            if (text.Count(i => i == '#' || i == '*') > 1) {
                throw new InvalidOperationException("Multiple substitute characters. Only one # or * is allowed");
            }
            return text.Replace("#", index.ToString(CultureInfo.InvariantCulture)).Replace("*", (index + 1).ToString(CultureInfo.InvariantCulture));
        }
    }
}
