/*
 * One trans-unit: Id comes from the id attribute and Text from the source child, while target and
 * any other children land in the inherited XmlNodes.
 */
using System.Xml.Serialization;

namespace MiveTra.Base.Config.Xml
{
    public class LanguageUnit : ConfigBaseNode
    {
        [XmlAttribute("id")]
        public string Id
        {
            get;
            set;
        }

        [XmlElement("source")]
        public string Text
        {
            get;
            set;
        }
    }
}
