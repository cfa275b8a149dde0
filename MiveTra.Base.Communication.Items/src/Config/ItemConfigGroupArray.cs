using System.Xml.Serialization;

namespace MiveTra.Base.Communication.Items.Config {
    /// <summary>
    /// This type describes a configuration item for var length arrays provided throug IItemManager.GetValue etc.
    /// </summary>
    [XmlType("ItemGroupArray")]
    public class ItemConfigGroupArray : ItemConfigGroup { }
}
