// Element trees in file form (XML) and XPath selection over a System.Xml mirror of a document.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MiveTra.RenneTo.Config.Library
{
    /// <summary>
    /// ToXml writes an element tree in file form and FromXml reads it back. Elements in the
    /// namespaces IsEngineBlock lists are kept out of the tree, except meta:MetaData, which becomes
    /// metadata.
    /// </summary>
    internal static class CfgXml
    {
        private static readonly XNamespace _Pd = CfgNs.Pd;
        private static readonly XNamespace _Meta = CfgNs.Meta;

        /// <summary>The element in file form: metadata as meta:MetaData children, pd:CommentedOut for commented-out elements.</summary>
        public static XElement ToXml(CfgElement e, bool withMeta, bool withCommentedOut)
        {
            XNamespace ns = e.NamespaceUri;
            var x = new XElement(ns + e.LocalName);
            // A namespace declaration is written only where the prefix or URI differs from the
            // parent's. Children in the parent's namespace rely on the parent's declaration, and a
            // root always declares its own.
            if (e.Prefix.Length > 0 && e.NamespaceUri.Length > 0 && (e.Parent == null || e.Parent.Prefix != e.Prefix || e.Parent.NamespaceUri != e.NamespaceUri))
            {
                x.Add(new XAttribute(XNamespace.Xmlns + e.Prefix, e.NamespaceUri));
            }
            // Only attributes with a non-null Raw are written; Mirror and SelectPossible use the
            // same filter.
            foreach (var a in e.Attributes.Where(a => a.Raw != null))
            {
                XNamespace ans = a.NamespaceUri;
                // The prefix is declared unless it is xml, which needs no declaration, unless it
                // is already declared here, or unless it is the element's own prefix.
                if (a.Prefix.Length > 0 && a.Prefix != "xml" && a.NamespaceUri.Length > 0 && x.Attribute(XNamespace.Xmlns + a.Prefix) == null && a.Prefix != e.Prefix)
                {
                    x.Add(new XAttribute(XNamespace.Xmlns + a.Prefix, a.NamespaceUri));
                }
                x.Add(new XAttribute(ans + a.LocalName, a.Raw));
            }
            // Copies the xsi attributes FromXml kept, declaring xmlns:xsi once, at the first of
            // them.
            foreach (var a in e.XsiAttributes)
            {
                if (x.Attribute(XNamespace.Xmlns + "xsi") == null)
                {
                    x.Add(new XAttribute(XNamespace.Xmlns + "xsi", CfgNs.Xsi));
                }
                x.Add(new XAttribute(a));
            }
            if (e.CommentedOut)
            {
                x.Add(new XAttribute(_Pd + "CommentedOut", "true"));
            }
            // Text comes before metadata and children, so mixed content comes back as one leading
            // text.
            if (e.Text != null)
            {
                x.Add(new XText(e.Text));
            }
            if (withMeta)
            {
                foreach (var m in e.MetaDatas)
                {
                    x.Add(MetaToXml(m));
                }
            }
            foreach (var child in e.Children)
            {
                // The flag filters children only: e itself is always written, marked by
                // pd:CommentedOut. Both flags pass down the whole recursion.
                if (withCommentedOut || !child.CommentedOut)
                {
                    x.Add(ToXml(child, withMeta, withCommentedOut));
                }
            }
            return x;
        }

        public static XElement MetaToXml(CfgMetaData m)
        {
            // Null names, origins and values become empty strings, so a round trip reads them back
            // as empty, not null.
            return new XElement(_Meta + "MetaData", new XAttribute("Name", m.Name ?? string.Empty), new XAttribute("Origin", m.Origin ?? string.Empty),
                m.Items.Select(i => new XElement(_Meta + "Item", new XAttribute("Name", i.Name ?? string.Empty), new XAttribute("Value", i.Value ?? string.Empty))));
        }

        public static CfgMetaData MetaFromXml(CfgManager manager, CfgElement owner, XElement x)
        {
            // A missing attribute casts to null. Only direct meta:Item children become items.
            var m = new CfgMetaData { Mgr = manager, Owner = owner, Name = (string)x.Attribute("Name"), Origin = (string)x.Attribute("Origin") };
            m.Items.AddRange(x.Elements(_Meta + "Item").Select(i => new CfgMetaDataItem { Mgr = manager, Owner = m, Name = (string)i.Attribute("Name"), Value = (string)i.Attribute("Value") }));
            return m;
        }

        /// <summary>True for the engine's own blocks, which are no config elements.</summary>
        public static bool IsEngineBlock(XElement x)
        {
            var ns = x.Name.NamespaceName;
            // Compares namespace URIs exactly, so the prefix does not matter.
            return ns == CfgNs.Xliff || ns == CfgNs.Pd || ns == CfgNs.Dc || ns == CfgNs.Meta || ns == CfgNs.Ph;
        }

        /// <summary>Builds an element tree from file form; the engine blocks under it are left to the caller.</summary>
        public static CfgElement FromXml(CfgManager manager, XElement x, CfgDocument document, CfgElement parent)
        {
            var e = new CfgElement(manager, x.Name.LocalName) { Document = document, Parent = parent, NamespaceUri = x.Name.NamespaceName };
            if (e.NamespaceUri.Length > 0)
            {
                // An element in a default namespace finds no prefix, which leaves Prefix empty
                // while NamespaceUri is set.
                e.Prefix = x.GetPrefixOfNamespace(x.Name.Namespace) ?? string.Empty;
            }
            foreach (var a in x.Attributes())
            {
                // Declarations are dropped because ToXml rebuilds them from prefixes and URIs.
                if (a.IsNamespaceDeclaration)
                {
                    continue;
                }
                if (a.Name.NamespaceName == CfgNs.Xsi)
                {
                    // xsi attributes are kept outside Attributes, so Mirror never exposes them to
                    // XPath.
                    e.XsiAttributes.Add(new XAttribute(a));
                    continue;
                }
                if (a.Name == _Pd + "CommentedOut")
                {
                    // Only the exact value "true" sets the flag.
                    e.CommentedOut = a.Value == "true";
                    continue;
                }
                var attribute = new CfgAttribute(manager, e, a.Name.LocalName, a.Value) { NamespaceUri = a.Name.NamespaceName };
                if (attribute.NamespaceUri.Length > 0)
                {
                    attribute.Prefix = x.GetPrefixOfNamespace(a.Name.Namespace) ?? string.Empty;
                }
                e.Attributes.Add(attribute);
            }
            var texts = x.Nodes().OfType<XText>().ToList();
            // Whitespace-only text, such as indentation, leaves Text null. A CDATA section or any
            // non-blank text keeps every text node, concatenated with its whitespace.
            if (texts.Count > 0 && texts.Any(t => t is XCData || !string.IsNullOrWhiteSpace(t.Value)))
            {
                e.Text = string.Concat(texts.Select(t => t.Value));
            }
            foreach (var child in x.Elements())
            {
                // Metadata is tested before IsEngineBlock because its namespace also counts as an
                // engine namespace. Other engine blocks are skipped here.
                if (child.Name == _Meta + "MetaData")
                {
                    e.MetaDatas.Add(MetaFromXml(manager, e, child));
                }
                else if (!IsEngineBlock(child))
                {
                    e.Children.Add(FromXml(manager, child, document, e));
                }
            }
            return e;
        }

        /// <summary>Sets the document of an element and all its descendants.</summary>
        public static void SetDocument(CfgElement e, CfgDocument document)
        {
            foreach (var x in e.SelfAndDescendants())
            {
                x.Document = document;
            }
        }
    }

    /// <summary>XPath over a System.Xml mirror of a document.</summary>
    internal static class CfgXPath
    {
        /// <summary>
        /// Wraps the roots when a document has several, because an XmlDocument takes one document
        /// element. Absolute and Select must agree on this name for paths to match.
        /// </summary>
        private const string _WrapperName = "Document";

        /// <summary>Absolute path with an index on every step; Select finds it again.</summary>
        public static string Absolute(CfgElement e)
        {
            var steps = new List<string>();
            for (var x = e; x != null; x = x.Parent)
            {
                // Inserting at the front while walking up gives root-first steps, for example
                // "/Config[1]/Item[2]" for the second Item under Config.
                steps.Insert(0, Step(x));
            }
            var root = steps.Count > 0 ? e.SelfAndAncestors().Last() : e;
            // With several roots the path starts at the wrapper, for example
            // "/Document/Config[1]/Item[2]", as in the mirror Select builds.
            string prefix = root.Document != null && root.Document.Roots.Count > 1 ? "/" + _WrapperName : string.Empty;
            return prefix + "/" + string.Join("/", steps);
        }

        private static string Step(CfgElement x)
        {
            // The index is the 1-based position among Siblings with the same Name, which is how
            // XPath counts a predicate on a name step.
            return x.Name + "[" + (x.Siblings.Where(s => s.Name == x.Name).ToList().IndexOf(x) + 1).ToString(CultureInfo.InvariantCulture) + "]";
        }

        public static string Absolute(CfgAttribute a)
        {
            // For example "/Config[1]/Item[2]/@Id".
            return Absolute(a.Owner) + "/@" + a.Name;
        }

        public static IEnumerable<CfgElement> SelfAndAncestors(this CfgElement e)
        {
            for (var x = e; x != null; x = x.Parent)
            {
                yield return x;
            }
        }

        /// <summary>Path from one element to another (".." steps up to the common ancestor, then indexed steps down).</summary>
        public static string Relative(CfgElement from, CfgElement to)
        {
            var up = from.SelfAndAncestors().ToList();
            var down = to.SelfAndAncestors().ToList();
            // The nearest element of from's chain that is also in to's chain. It is null when the
            // two are in different trees.
            var common = up.FirstOrDefault(down.Contains);
            var steps = new List<string>();
            // Adds one ".." for each element of from's chain below common, from itself included.
            foreach (var x in up)
            {
                if (x == common)
                {
                    break;
                }
                steps.Add("..");
            }
            var tail = new List<string>();
            foreach (var x in down)
            {
                if (x == common)
                {
                    break;
                }
                // Walking up from to while inserting at the front gives the steps from below
                // common down to to.
                tail.Insert(0, Step(x));
            }
            if (common == null)
            {
                // Without a common ancestor, the absolute path of to is returned and the built
                // steps are unused.
                return Absolute(to);
            }
            steps.AddRange(tail);
            // From A[1]/B[1]/C[1] to A[1]/D[2] gives "../../D[2]"; from A to its child B[1] gives
            // "B[1]"; from an element to itself gives ".".
            return steps.Count == 0 ? "." : string.Join("/", steps);
        }

        /// <summary>Selects elements and attributes; the context is the element, or the document when null.</summary>
        public static List<CfgObject> Select(CfgManager manager, CfgDocument document, CfgElement context, string xpath)
        {
            // The mirror and map are rebuilt on every call, so they always reflect the current
            // tree. The map leads each mirror node back to its engine element or attribute.
            var map = new Dictionary<XmlNode, CfgObject>();
            var mirror = new XmlDocument();
            // Prefixes are registered during mirroring, so an XPath can use the document's own
            // prefixes.
            var namespaces = new XmlNamespaceManager(mirror.NameTable);
            XmlNode parent = mirror;
            if (document.Roots.Count > 1)
            {
                parent = mirror.AppendChild(mirror.CreateElement(_WrapperName));
            }
            // With no context, the XmlDocument node is the context, so relative paths start above
            // the roots or the wrapper.
            XmlNode contextNode = mirror;
            foreach (var root in document.Roots)
            {
                parent.AppendChild(Mirror(mirror, namespaces, root, map));
            }
            if (context != null)
            {
                // context must be an element of this document; First throws when no map entry
                // matches.
                contextNode = map.First(p => p.Value == context).Key;
            }
            try
            {
                // SelectNodes also throws XPathException for an expression that is not a node set,
                // such as count(*).
                var nodes = contextNode.SelectNodes(xpath, namespaces);
                var result = new List<CfgObject>();
                foreach (XmlNode node in nodes)
                {
                    CfgObject o;
                    // Nodes without a map entry, such as text nodes or the wrapper, are dropped.
                    // Results keep SelectNodes' order.
                    if (map.TryGetValue(node, out o))
                    {
                        result.Add(o);
                    }
                }
                return result;
            }
            catch (XPathException ex)
            {
                // %1 and %2 take the XPath and the parser's message.
                throw CfgError.Raise(manager, CfgError.InvalidEdit, "Select", "The XPath '%1' is not valid: %2", xpath, ex.Message);
            }
        }

        /// <summary>Attributes at "elementpath/@name" (or "@name", "@*"): the present ones plus, detached, those the description allows but the element lacks.</summary>
        public static List<CfgAttribute> SelectPossible(CfgManager manager, CfgDocument document, CfgElement context, string xpath)
        {
            // Splits at the last @. "Item[1]/@Id" gives path "Item[1]" and name "Id"; "@*" gives
            // an empty path and every name. A path without @ takes all names.
            int at = xpath.LastIndexOf('@');
            string elementPath = at < 0 ? xpath : xpath.Substring(0, at).TrimEnd('/');
            string name = at < 0 ? "*" : xpath.Substring(at + 1);
            // An empty path or "." means the context, or every root when context is null, without
            // the mirror. Other paths go through Select, keeping elements only.
            var elements = elementPath.Length == 0 || elementPath == "."
                ? (context == null ? document.Roots : new List<CfgElement> { context })
                : Select(manager, document, context, elementPath).OfType<CfgElement>().ToList();
            var result = new List<CfgAttribute>();
            foreach (var e in elements)
            {
                // Present names come first, then description names not yet listed, so each name
                // appears once per element.
                var names = e.Attributes.Where(a => a.Raw != null).Select(a => a.Name).ToList();
                var description = e.Description;
                if (description != null)
                {
                    names.AddRange(description.Attributes.Select(a => a.Name).Where(n => !names.Contains(n)));
                }
                foreach (var n in names.Where(n => name == "*" || n == name))
                {
                    // A missing attribute becomes a new CfgAttribute owned by e with a null value.
                    // This method does not add it to e.Attributes.
                    result.Add(e.FindAttribute(n) ?? new CfgAttribute(manager, e, n, null));
                }
            }
            return result;
        }

        private static XmlElement Mirror(XmlDocument mirror, XmlNamespaceManager namespaces, CfgElement e, Dictionary<XmlNode, CfgObject> map)
        {
            // Unprefixed elements get no namespace even when NamespaceUri is set, so an XPath
            // names them without a prefix.
            var x = e.Prefix.Length > 0 ? mirror.CreateElement(e.Prefix, e.LocalName, Ns(namespaces, e.Prefix, e.NamespaceUri)) : mirror.CreateElement(e.LocalName);
            map[x] = e;
            foreach (var a in e.Attributes.Where(a => a.Raw != null))
            {
                var xa = a.Prefix.Length > 0 ? mirror.CreateAttribute(a.Prefix, a.LocalName, Ns(namespaces, a.Prefix, a.NamespaceUri)) : mirror.CreateAttribute(a.LocalName);
                xa.Value = a.Raw;
                x.Attributes.Append(xa);
                // Attribute nodes are mapped too, which lets Select return attributes.
                map[xa] = a;
            }
            if (e.Text != null)
            {
                x.AppendChild(mirror.CreateTextNode(e.Text));
            }
            // Every child is mirrored, commented-out ones included, unlike ToXml with
            // withCommentedOut false.
            foreach (var child in e.Children)
            {
                x.AppendChild(Mirror(mirror, namespaces, child, map));
            }
            return x;
        }

        private static string Ns(XmlNamespaceManager namespaces, string prefix, string uri)
        {
            if (uri.Length == 0)
            {
                // A prefix without a URI gets "urn:cfg:" plus the prefix, so the prefixed node and
                // the XPath prefix still have a namespace.
                uri = "urn:cfg:" + prefix;
            }
            // The first URI registered for a prefix wins. If "a" came first with one URI, a later
            // node using "a" with another URI is created in the first URI.
            if (namespaces.LookupNamespace(prefix) == null)
            {
                namespaces.AddNamespace(prefix, uri);
            }
            return namespaces.LookupNamespace(prefix);
        }
    }
}
