/*
 * Common root shape for configuration documents: a Global element plus the XLIFF 1.1 texts block,
 * which is read from and written to the element named xliff.
 */
using System.Xml.Serialization;

namespace MiveTra.Base.Config.Xml
{
    public abstract class ConfigRootNodeBase : ConfigBaseNode
    {
        protected ConfigRootNodeBase()
        {
        }

        public GlobalNode Global { get; set; }
        [XmlElement(ElementName = "xliff", Namespace = "urn:oasis:names:tc:xliff:document:1.1")]
        public LanguageNode Texts { get; set; }
    }
}
