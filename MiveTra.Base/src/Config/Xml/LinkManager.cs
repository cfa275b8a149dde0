using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using MiveTra.Base.Logging;

namespace MiveTra.Base.Config.Xml
{
    /// <summary>
    /// Walks an object graph by reflection and pairs properties marked with the XmlLink attributes.
    /// ResolveReferences sets each link from its key, and UpdateKeys sets each key from its link.
    /// </summary>
    public class LinkManager
    {
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(LinkManager));

        #region Private data

        private class PropertyInfoValue
        {
            /// <summary>
            /// Property of the parent object (which has a reference to a property of the child object)
            /// </summary>
            public PropertyInfo Property { get; set; }

            /// <summary>
            /// Value of the property of the child object (for a collection of child items the Property 
            /// belongs to the container)
            /// </summary>
            public object PropertyValue { get; set; }

            /// <summary>
            /// Parent object
            /// </summary>
            public object ParentObject { get; set; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Set all references of the given object.
        /// </summary>
        /// <param name="data">All used references have to be in this parameter too. The function
        /// has no side effects</param>
        public void ResolveReferences(object data)
        {
            UpdateXmlLinks(data, false);
        }

        /// <summary>
        /// Refresh all nessesary keys of the given object.
        /// </summary>
        /// <param name="data">All used references have to be in this parameter too. The function
        /// has no side effects</param>
        public void UpdateKeys(object data)
        {
            UpdateXmlLinks(data, true);
        }

        #endregion

        #region Private functions

        private void UpdateXmlLinks(object data, bool refreshKeys)
        {
            // Generate for all data a list of its properties (plus corresponding property values and its parent object)
            var propertyValues = new List<PropertyInfoValue>();
            // Seeding the visited set with null makes the walk stop at null values without a
            // separate check.
            BuildPropertyDescriptions(new HashSet<object> { null }, propertyValues, data);
            // Generate a description to map referenced identifiers to its containerobjects
            var containerList = CreateIdentifiersToReferenceMapping(propertyValues);
            // links and keys are lazy queries. keys is evaluated again, with reflection, for every
            // link.
            var links = from p in propertyValues
                        let attrib = p.Property.GetCustomAttribute(typeof(XmlLinkValueAttribute)) as XmlLinkValueAttribute
                        where null != attrib
                        select new { Info = p, LinkValue = attrib };
            var keys = from p in propertyValues
                       let attrib = p.Property.GetCustomAttribute(typeof(XmlLinkKeyAttribute)) as XmlLinkKeyAttribute
                       where null != attrib
                       select new { Info = p, LinkKey = attrib };
            // Update all links
            foreach (var linkValue in links)
            {
                // Look for the corresponding key with the same pair value whose property references the same object
                var link = keys.FirstOrDefault(x => x.LinkKey.Pair == linkValue.LinkValue.Pair
                     && ReferenceEquals(x.Info.ParentObject, linkValue.Info.ParentObject));
                if (null == link)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "For the type with the id {0} has no '{1}'-Attribute set.", linkValue.LinkValue.Pair, typeof(XmlLinkKeyAttribute).Name));
                }
                // Look if a mapping described in the link container exists
                Dictionary<object, object> identifiersToReference = null;
                // The link property's declared type must equal a container's ContainerType
                // exactly; base or derived types do not match.
                if (!containerList.TryGetValue(linkValue.Info.Property.PropertyType, out identifiersToReference))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        "Couldn't find '{0}' of type {1}", typeof(XmlLinkContainerAttribute).Name, linkValue.Info.Property.PropertyType));
                }
                // Resolve references by value
                if (refreshKeys)
                {
                    // This is a reverse lookup by reference: the key becomes the identifier of the
                    // container item that is the link's current value. If no item or more than one
                    // item matches, the key is set to null and a warning is logged.
                    var keyPairs = identifiersToReference.Where(i => ReferenceEquals(i.Value, linkValue.Info.PropertyValue)).ToArray();
                    object key = null;

                    if (1 != keyPairs.Length)
                    {
                        _Logger.WarnFormat("Couldn't find a resolved value of type {0} for key {1}", linkValue.Info.Property.PropertyType, link.Info.PropertyValue);
                    }
                    else
                    {
                        key = keyPairs.Single().Key;
                    }

                    link.Info.Property.SetValue(linkValue.Info.ParentObject, key, null);
                }
                else
                {
                    // A null key value clears the link without a lookup. An unknown
                    // key leaves value null, so the link is cleared and a warning is logged.
                    object value = null;
                    if (null != link.Info.PropertyValue && !identifiersToReference.TryGetValue(link.Info.PropertyValue, out value))
                    {
                        _Logger.WarnFormat("Couldn't find a XmlIdentifier of type {0} with the key {1}",
                                        linkValue.Info.Property.PropertyType, link.Info.PropertyValue);
                    }
                    linkValue.Info.Property.SetValue(linkValue.Info.ParentObject, value, null);
                }
            }
        }

        private void BuildPropertyDescriptions(HashSet<object> doneElements, ICollection<PropertyInfoValue> propertyValues, object data)
        {
            // Strings are IEnumerable<char> and would otherwise be walked character by character.
            // The visited set uses Equals, so equal boxed values are descended into only once,
            // though each property holding them is still recorded.
            if (doneElements.Contains(data) || data is string) { return; }
            doneElements.Add(data);
            var typeOfObject = data.GetType();
            // For collections only the items are walked. The collection's own properties, such as
            // Count, are not recorded.
            var enumerated = data as IEnumerable;
            if (null != enumerated)
            {
                // Works also for multi dimensional arrays and any collection type
                foreach (var item in enumerated)
                {
                    BuildPropertyDescriptions(doneElements, propertyValues, item);
                }
                return;
            }
            // Only public instance properties are considered.
            var properties = typeOfObject.GetProperties();
            foreach (var p in properties)
            {
                if (p.PropertyType == typeof(XmlAttribute[]) || p.PropertyType == typeof(XmlElement[]) || p.PropertyType == typeof(XmlDocument))
                {
                    // skip arrays of non referenced xml members because they may represent circular references
                    continue;
                }
                var attrib = p.GetCustomAttribute(typeof(XmlLinkIgnoreAttribute)) as XmlLinkIgnoreAttribute;
                // Indexers are skipped because GetValue would need index arguments.
                if (null == attrib && 0 == p.GetIndexParameters().Count())
                {
                    var value = p.GetValue(data, null);
                    // Each property is recorded before its value is walked, so a parent's entries
                    // come before those of its children.
                    propertyValues.Add(new PropertyInfoValue { Property = p, PropertyValue = value, ParentObject = data });
                    BuildPropertyDescriptions(doneElements, propertyValues, value);
                }
            }
        }

        private static Dictionary<Type, Dictionary<object, object>> CreateIdentifiersToReferenceMapping(List<PropertyInfoValue> propertyValues)
        {
            // Mapping identifier to the referenced item
            var identifiers = new Dictionary<Type, Dictionary<object, object>>();
            // Find all properties with the attribute XmlLinkContainerAttribute
            var containerList = from p in propertyValues
                                let linkContainer = p.Property.GetCustomAttribute(typeof(XmlLinkContainerAttribute)) as XmlLinkContainerAttribute
                                where null != linkContainer
                                select new { Property = p, LinkContainer = linkContainer };
            containerList.ToList().ForEach(p =>
            {
                // Array should be an index-able collection
                var collection = p.Property.PropertyValue as IEnumerable<object>;
                if (null != collection)
                {
                    Dictionary<object, object> mapping = null;
                    // Containers that share a ContainerType fill one mapping, so identifiers must
                    // be unique across all of them. Dictionary.Add throws on a duplicate or null
                    // identifier.
                    if (!identifiers.TryGetValue(p.LinkContainer.ContainerType, out mapping))
                    {
                        mapping = new Dictionary<object, object>();
                        identifiers.Add(p.LinkContainer.ContainerType, mapping);
                    }
                    // Generate a mapping between the key (identifier) and the item within the container
                    // therefor a Linq query is used
                    // PropertyInfoValue.ParentObject will be the array -> search for all properties where the ParentObject 
                    // has an identical reference and get the one with the attribute 'XmlLinkIdentifierAttribute'
                    collection.ToList().ForEach(i =>
                    {
                        // This scans all recorded properties for each item, so the cost grows with
                        // items times properties.
                        var indentifier = from x in propertyValues
                                          where ReferenceEquals(x.ParentObject, i) && null != x.Property.GetCustomAttribute(typeof(XmlLinkIdentifierAttribute))
                                          select x;
                        var first = indentifier.ToArray();
                        // Each item needs exactly one identifier property; zero or several throws.
                        if (1 != first.Length)
                        {
                            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Type {0} has {1} properties with an '{2}'. Only one is allowed.", i.GetType(), first.Length, typeof(XmlLinkIdentifierAttribute).Name));
                        }
                        mapping.Add(first.Single().PropertyValue, i);
                    });
                }
            });
            return identifiers;
        }
        #endregion
    }
    /// <summary>
    /// .NET Framework 4.0 has no GetCustomAttribute extension method on MemberInfo, so this class
    /// supplies it.
    /// </summary>
    static class CustomAttributeExtensions
    {
        internal static Attribute GetCustomAttribute(
          this MemberInfo element,
          Type attributeType)
        {
            return Attribute.GetCustomAttribute(
              element, attributeType);
        }
    }
}
