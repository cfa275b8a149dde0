using System;
using System.Xml.Serialization;

namespace MiveTra.Base.Config.Xml
{
    /// <summary>
    /// The XmlIdentifierAttribute is the sender in a XmlIdentifierAttribute-XmlIdentifierLinkAttribute
    /// connection. Exact one property of type object may have this attribute otherwise an exception
    /// is thrown. 
    /// There may be only one identifier within an array.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class XmlLinkIdentifierAttribute : Attribute
    {
    }


    /// <summary>
    /// Use the attribute to mark an array of child items, whose identifier
    /// settings will be used to build up the references.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class XmlLinkContainerAttribute : Attribute
    {
        /// <summary>
        /// Must equal exactly the declared type of the XmlLinkValue properties that look items up
        /// in this container, because the mapping is keyed by that type.
        /// </summary>
        public Type ContainerType { get; private set; }

        public XmlLinkContainerAttribute(Type containerType)
        {
            ContainerType = containerType;
        }
    }

    /// <summary>
    /// The XmlLinkKeyAttribute is the receicer in a XmlIdentifierAttribute-XmlIdentifierLinkAttribute
    /// connection. If any XmlLinkValueAttribute will be matched, an exaction
    /// XmlLinkKeyAttribute with the proper Id has to be exist, otherwise an 
    /// exception will be thrown. 
    /// Multiple attributes of this kind within a single class is not allowed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class XmlLinkKeyAttribute : Attribute
    {
        /// <summary>
        /// A key and a value on the same object are paired when their Pair numbers are equal. With
        /// the default 0, a class can hold one pair without arguments; any further pairs on the
        /// same class need distinct numbers.
        /// </summary>
        public int Pair { get; private set; }

        /// <summary>
        /// The XmlLinkKeyAttribute is the receicer in a XmlIdentifierAttribute-XmlIdentifierLinkAttribute
        /// connection. 
        /// </summary>
        /// <param name="pair">XmlIdentifierLinkAttribute will link with the XmlIdentifiertAttribute through this value</param>
        public XmlLinkKeyAttribute(int pair = 0)
        {
            Pair = pair;
        }
    }

    /// <summary>
    /// The XmlLinkValueAttribute is a special XmlIgnoreAttribute. XmlIdentifierAttribute is the sender in a 
    /// XmlLinkKeyAttribute-XmlLinkValueAttribute connection. On serialization only the Id is exported, the item marked with 
    /// the XmlIdentifierAttribute would always leed to a circular reference. On desirialization
    /// the Id is converted into a typed item reference again.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class XmlLinkValueAttribute : XmlIgnoreAttribute
    {
        /// <summary>
        /// Deriving from XmlIgnoreAttribute makes XmlSerializer skip this property, so only the
        /// paired key is written and LinkManager rebuilds the reference from it. Pair must match
        /// the XmlLinkKeyAttribute on the same object.
        /// </summary>
        public int Pair { get; private set; }

        /// <summary>
        /// The XmlIdentifierLinkAttribute is a special XmlIgnoreAttribute. XmlIdentifierAttribute is the sender in a 
        /// XmlLinkKeyAttribute-XmlLinkValueAttribute connection. On serialization only the Id is exported, the item marked with 
        /// the XmlIdentifierAttribute would always leed to a circular reference. On desirialization
        /// the Id is converted into a typed item reference again.
        /// </summary>
        public XmlLinkValueAttribute(int pair = 0)
        {
            Pair = pair;
        }

    }

    /// <summary>
    /// Marks the property to be ignored by the LinkManager.
    /// Useful if a property returns the same child items as another property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class XmlLinkIgnoreAttribute : Attribute
    {
    }
}
