/*
 * Maps the Global element's six attributes to string properties; every value, CreationDate
 * included, stays raw text with no parsing, and other attributes or children go to the inherited
 * collections.
 */
using System.Xml.Serialization;

namespace MiveTra.Base.Config.Xml
{
    public class GlobalNode : ConfigBaseNode
    {
        [XmlAttribute("MachineNumber")]
        public string MachineNumber { get; set; }
        [XmlAttribute("ProductKey")]
        public string ProductKey { get; set; }
        [XmlAttribute("Creator")]
        public string Creator { get; set; }
        [XmlAttribute("CreationDate")]
        public string CreationDate { get; set; }
        [XmlAttribute("GeneratorVersion")]
        public string GeneratorVersion { get; set; }
        [XmlAttribute("Customer")]
        public string Customer { get; set; }
    }
}
