using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace MiveTra.Base.Communication.Items.Config {
    /// <summary>
    /// Represents heterogenous collection <see cref="ItemConfigBase"/>.
    /// </summary>
    [XmlInclude(typeof(ItemConfigItem))]
    [XmlInclude(typeof(ItemConfigGroupArray))]
    [XmlInclude(typeof(ItemConfigGroup))]
    public class ItemConfigCollection : Collection<ItemConfigBase> { }
}
