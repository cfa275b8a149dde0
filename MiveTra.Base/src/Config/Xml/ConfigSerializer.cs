/*
 * Reads and writes configuration documents whose root type is T. Read loads and validates the file
 * through XmlHelper, can apply an XSLT, and then deserializes. Write serializes into an
 * XmlDocument, can apply an XSLT, and hands the text to XmlHelper.SaveFile. Both paths take their
 * XmlSerializer from a lock-guarded static cache keyed by Overrides and ExtraTypes, and the
 * namespace prefixes gathered in the constructor are used only when writing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace MiveTra.Base.Config.Xml
{
    public class ConfigSerializer<T> where T : ConfigRootNodeBase, new()
    {
        private readonly XmlSerializerNamespaces _Namespaces = new XmlSerializerNamespaces();

        public ConfigSerializer()
        {
            // Default namespaces
            _Namespaces.Add("xl", "urn:oasis:names:tc:xliff:document:1.1");
            _Namespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            _Namespaces.Add("pd", "http://www.fentavan.de/prodef");
            _Namespaces.Add("dc", "http://www.fentavan.de/documentChanges");
            _Namespaces.Add("meta", "http://www.fentavan.de/metadata");
            _Namespaces.Add("ph", "http://www.fentavan.de/proresultHeader");

            // If T is marked with XmlRootWithPrefixAttribute, its Prefix and Namespace are
            // registered as well, so output uses that prefix for the root's namespace.
            var prefixAttribute = typeof(T).GetCustomAttribute(typeof(XmlRootWithPrefixAttribute)) as XmlRootWithPrefixAttribute;
            if (prefixAttribute != null)
            {
                AddNamespace(prefixAttribute.Prefix, prefixAttribute.Namespace);
            }
        }

        /// <summary>
        /// Only Serialize uses _Namespaces, so prefixes added here affect Write output and have no
        /// effect on Read.
        /// </summary>
        public void AddNamespace(string prefix, string ns)
        {
            _Namespaces.Add(prefix, ns);
        }

        public IEnumerable<Type> ExtraTypes { get; set; }
        public XmlAttributeOverrides Overrides { get; set; }

        public T Read(string fileName, IXPathNavigable xsltTransformation = null)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            // LoadFile throws XmlException when validation fails, so Deserialize only ever sees
            // content that passed validation.
            var fileContent = XmlHelper.LoadFile(fileName);

            var doc = new XmlDocument();
            doc.LoadXml(fileContent);

            if (xsltTransformation != null)
            {
                doc = XmlHelper.XsltTransform(doc, xsltTransformation);
            }

            return Deserialize(doc);
        }

        public void Write(string fileName, string definitionFileName, T data, IXPathNavigable xsltTransformation = null)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            var doc = Serialize(data);
            if (xsltTransformation != null)
            {
                doc = XmlHelper.XsltTransform(doc, xsltTransformation);
            }

            string xml;
            using (var writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                doc.Save(writer);
                xml = writer.ToString();
            }

            XmlHelper.SaveFile(fileName, definitionFileName, xml);
        }

        private T Deserialize(XmlDocument xmlDocument)
        {
            using (var reader = new XmlNodeReader(xmlDocument))
            {
                var serializer = CreateSerializer();
                var retVal = serializer.Deserialize(reader) as T;
                return retVal;
            }
        }

        private XmlDocument Serialize(T data)
        {
            var doc = new XmlDocument();
            var navi = doc.CreateNavigator();
            // The navigator's AppendChild writer builds nodes straight into the empty document,
            // and the using block closes it so the nodes are committed before doc is returned.
            using (var writer = navi.AppendChild())
            {
                var serializer = CreateSerializer();
                serializer.Serialize(writer, data, _Namespaces);
            }

            return doc;
        }

        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each T has its own cache
        /// list and lock, and entries are only ever added.
        /// </summary>
        private static readonly object _SerializerCacheLock = new object();
        private static readonly List<Tuple<XmlAttributeOverrides, Type[], XmlSerializer>> _SerializerCache = new List<Tuple<XmlAttributeOverrides, Type[], XmlSerializer>>();

        /// <summary>
        /// An XmlSerializer is kept for each combination of ExtraTypes and Overrides, so that
        /// assigning other ExtraTypes or Overrides takes effect on the next Read or Write.
        /// </summary>
        private XmlSerializer CreateSerializer()
        {
            Type[] extraTypes = null;
            if (ExtraTypes != null)
            {
                extraTypes = ExtraTypes.ToArray();
            }

            var overrides = Overrides;
            lock (_SerializerCacheLock)
            {
                // Overrides are compared by reference, so two distinct XmlAttributeOverrides
                // objects with equal content get separate serializers. Extra types are compared as
                // sequences with null treated as empty: ExtraTypes = null and an empty array share
                // one entry, while {A, B} and {B, A} do not.
                var cached = _SerializerCache.FirstOrDefault(e => e.Item1 == overrides && (e.Item2 ?? Type.EmptyTypes).SequenceEqual(extraTypes ?? Type.EmptyTypes));
                if (cached != null)
                {
                    return cached.Item3;
                }

                // Built and added while the lock is held, so concurrent callers with the same key
                // cannot add two entries.
                var serializer = new XmlSerializer(typeof(T), overrides, extraTypes, null, null);
                _SerializerCache.Add(Tuple.Create(overrides, extraTypes, serializer));

                return serializer;
            }
        }
    }
}
