/*
 * Base for every XML-mapped configuration node. Elements and attributes that no property maps are
 * gathered while reading and written back while writing, so unknown content survives a read-write
 * round trip.
 */
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Serialization;

namespace MiveTra.Base.Config.Xml
{
    public abstract class ConfigBaseNode
    {
        private readonly Collection<XmlElement> _XmlNodes = new Collection<XmlElement>();
        private readonly Collection<XmlAttribute> _XmlAttributes = new Collection<XmlAttribute>();

        protected ConfigBaseNode()
        {
        }

        /// <summary>
        /// Getter-only, so XmlSerializer adds items into this existing collection and the property
        /// is never null.
        /// </summary>
        [XmlAnyElement]
        public Collection<XmlElement> XmlNodes
        {
            get
            {
                return _XmlNodes;
            }
        }

        [XmlAnyAttribute]
        public Collection<XmlAttribute> XmlAttributes
        {
            get
            {
                return _XmlAttributes;
            }
        }
    }
}
