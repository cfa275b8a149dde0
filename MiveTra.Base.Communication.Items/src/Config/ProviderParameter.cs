using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Serialization;

namespace MiveTra.Base.Communication.Items.Config {
    /// <summary>
    /// This structure allows the definition any extending xml nodes,
    /// which are parsable by the provider itself.
    /// </summary>
    public class ProviderParameter {
        /// <summary>
        /// Unspecific nodes of the ProviderParameter, which can be parsed by the
        /// specific instance <see cref="Communication.Items.IPlcItemFactory"/>
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        [XmlAnyElement]
        public XmlElement[] Nodes { get; set; }

        /// <summary>
        /// Unspecific nodes of the ProviderParameter, which can be parsed by the
        /// specific instance <see cref="Communication.Items.IPlcItemFactory"/>
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        [XmlAnyAttribute]
        public XmlAttribute[] Attributes { get; set; }
    }
}
