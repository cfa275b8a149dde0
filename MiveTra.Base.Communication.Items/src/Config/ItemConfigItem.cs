using System.Xml.Serialization;

namespace MiveTra.Base.Communication.Items.Config {
    /// <summary>
    /// This type defines one specific item name inside the logical config tree
    /// </summary>
    [XmlType("Item")]
    public class ItemConfigItem : ItemConfigBase {
        /// <summary>
        /// used to point to one specific <see cref="ProviderInstance"/> identified by it's <see cref="BaseProvider.Id"/>
        /// </summary>
        [XmlAttribute("provider")]
        public string Provider { get; set; }

        /// <summary>
        /// fully qualified communication address, i.e. ip address and such
        /// </summary>
        [XmlAttribute("address")]
        public string Address { get; set; }

        /// <summary>
        /// optional [<see cref="ConversionConfigCollection"/>] attribute <see cref="ConversionBaseConfig.Id"/> in order to allow conversion
        /// </summary>
        [XmlAttribute("conversion")]
        public string Conversion { get; set; }
    }
}
