/*
 * An XmlRoot attribute with an added Prefix. ConfigSerializer binds that Prefix to the attribute's
 * Namespace when it writes documents of the marked type.
 */
using System;
using System.Xml.Serialization;

namespace MiveTra.Base.Config.Xml
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.ReturnValue)]
    public sealed class XmlRootWithPrefixAttribute : XmlRootAttribute
    {
        public XmlRootWithPrefixAttribute()
        {
        }

        public string Prefix
        {
            get;
            set;
        }
    }
}
