using System;
using System.Xml.Serialization;

namespace MiveTra.Base.Communication.Items.Config {
    /// <summary>
    /// Abstract base class of items in LogicalItems xml tree
    /// </summary>
    public abstract class ItemConfigBase {
        /// <summary>
        /// Item's id; equals node name within LogicalItems-tree
        /// Attribute is checked.
        /// </summary>
        [XmlAttribute("id")]
        public string Id { get; set; }
        /// <summary>
        /// Full dais item address, <see cref="Communication.Items.IPlcItemFactory"/>, or occi resource id
        /// </summary>
        [XmlAttribute("qualifiedItemId")]
        public string QualifiedItemId { get; set; }
        /// <summary>
        /// Switches an item off or on
        /// </summary>
        [XmlAttribute("deactivated")]
        public bool Deactivated { get; set; }
    }
}
