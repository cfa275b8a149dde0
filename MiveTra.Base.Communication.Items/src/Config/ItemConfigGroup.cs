using System.Xml.Serialization;

namespace MiveTra.Base.Communication.Items.Config {
    /// <summary>
    /// Groupings for fully qualified DAIS Addresses as defined in
    /// Machine_ico_item.xml in order to allow more co-working unknowingly
    /// </summary>
    [XmlType("ItemGroup")]
    public class ItemConfigGroup : ItemConfigBase {
        /// <summary>
        /// One collection of addresses naming objects able to be pointed at by the interface one binds to
        /// </summary>
        [XmlArrayItem(ElementName = "Item")]
        public ItemConfigCollection Items { get { return _Items; } }
        /// <summary>
        /// Preset and readonly so XmlSerializer appends the nested Item elements to this instance;
        /// nested groups are flattened later by ParseItems.
        /// </summary>
        readonly ItemConfigCollection _Items = new ItemConfigCollection();
    }
}
