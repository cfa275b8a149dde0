// The engine's document descriptions and their file reader (format: README, "Description file").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using MiveTra.RenneTo.Config.DotNetWrapper;

namespace MiveTra.RenneTo.Config.Library
{
    internal sealed class CfgDocumentDescription : CfgObject
    {
        public CfgGlobalDescription Global;
        public readonly List<CfgChildElementDescription> Children = new List<CfgChildElementDescription>();
        public readonly List<CfgElementDescription> Elements = new List<CfgElementDescription>();
        public readonly List<CfgEnumTypeDescription> EnumTypes = new List<CfgEnumTypeDescription>();
        public CfgNls Nls;

        /// <summary>The description's XML, kept for embedding it in a written file.</summary>
        public XElement Source;

        /// <summary>Reads a description from its XML (throws ConfigException when it is not one).</summary>
        public static CfgDocumentDescription Parse(CfgManager manager, XElement root)
        {
            // Matches only the local name, so a DocumentDescription root in any XML namespace is
            // accepted. CfgError.Raise builds the exception and this throw raises it; a null root
            // is reported with an empty name.
            if (root == null || root.Name.LocalName != "DocumentDescription")
            {
                throw CfgError.Raise(manager, CfgError.BadDescription, "AddDocumentDescription", "The description has no DocumentDescription root element (found '%1').", root == null ? string.Empty : root.Name.LocalName);
            }
            try
            {
                // new XElement(root) makes a deep copy with no parent, so later changes to the
                // caller's tree do not reach Source.
                var d = new CfgDocumentDescription { Mgr = manager, Source = new XElement(root) };
                d.Nls = new CfgNls(manager, null);
                // Child returns an empty detached element when Global is missing, so every Global
                // attribute then reads as an empty string instead of failing.
                var global = Child(root, "Global");
                d.Global = new CfgGlobalDescription
                {
                    Mgr = manager,
                    Version = new CfgVersion { Mgr = manager },
                    NamespaceName = Attr(global, "NamespaceName"),
                    NamespacePrefix = Attr(global, "NamespacePrefix"),
                    RootNode = Attr(global, "RootNode"),
                    NodeName = Attr(global, "NodeName"),
                };
                d.Global.Version.Set(Attr(global, "Version"));
                // Kids also matches by local name and keeps document order. The Select runs inside
                // AddRange, so any parse error surfaces here, inside the try.
                d.Children.AddRange(Kids(root, "Child").Select(c => ParseChild(manager, c)));
                foreach (var e in Kids(root, "Element"))
                {
                    // InsertCategory is parsed as InsertCategoryEnum and converted by its numeric
                    // value, so the two enums must keep the same number for each member.
                    var ed = new CfgElementDescription
                    {
                        Mgr = manager,
                        Owner = d,
                        Name = Attr(e, "Name"),
                        InsertCategory = (IElementDescription.InsertCategory)(int)ParseEnum(e, "InsertCategory", InsertCategoryEnum.Default),
                        DescriptionId = Attr(e, "DescriptionId"),
                        Comment = Attr(e, "Comment"),
                        LargeImage = Attr(e, "LargeImage"),
                        SmallImage = Attr(e, "SmallImage"),
                    };
                    // Only the Name attribute of each Submodel is kept; a missing name adds an
                    // empty string.
                    ed.Submodels.AddRange(Kids(e, "Submodel").Select(s => Attr(s, "Name")));
                    ed.Bases.AddRange(Kids(e, "Base").Select(b => new CfgBaseElementDescription { Mgr = manager, Name = Attr(b, "Name"), NamespacePrefix = Attr(b, "NamespacePrefix") }));
                    ed.Children.AddRange(Kids(e, "Child").Select(c => ParseChild(manager, c)));
                    ed.Sets.AddRange(Kids(e, "Set").Select(s => new CfgSetDescription { Mgr = manager, Name = Attr(s, "Name"), NamespacePrefix = Attr(s, "NamespacePrefix"), EnumName = Attr(s, "EnumName") }));
                    foreach (var a in Kids(e, "Attribute"))
                    {
                        var ad = new CfgAttributeDescription { Mgr = manager, Owner = ed };
                        // Every name in TextNames gets an entry, empty when the XML lacks that
                        // attribute, so the Texts of a parsed attribute always hold the full set
                        // of keys.
                        foreach (var name in CfgAttributeDescription.TextNames)
                        {
                            ad.Texts[name] = Attr(a, name);
                        }
                        ad.ValueType = ParseEnum(a, "ValueType", ValueTypeEnum.NotDefinedValue);
                        ad.ValidationType = ParseEnum(a, "ValidationType", ValidationTypeEnum.None);
                        ad.AttributeType = ParseEnum(a, "AttributeType", AttributeTypeEnum.Optional);
                        ad.PermissionType = ParseEnum(a, "PermissionType", PermissionTypeEnum.ReadWrite);
                        ad.PresentationType = ParseEnum(a, "PresentationType", PresentationTypeEnum.Default);
                        // Only the exact text "true" sets the flag; "True" or "1" leave it false.
                        ad.Identifier = Attr(a, "Identifier") == "true";
                        ad.CaseInsensitive = Attr(a, "CaseInsensitive") == "true";
                        uint sortId;
                        // For a missing or malformed SortId, TryParse yields 0, which is kept
                        // without an error.
                        uint.TryParse(Attr(a, "SortId"), NumberStyles.Integer, CultureInfo.InvariantCulture, out sortId);
                        ad.SortId = sortId;
                        ed.Attributes.Add(ad);
                    }
                    d.Elements.Add(ed);
                }
                foreach (var t in Kids(root, "EnumType"))
                {
                    // Any Type other than the exact text "IndexType", including none, makes a name
                    // type.
                    var et = new CfgEnumTypeDescription
                    {
                        Mgr = manager,
                        Name = Attr(t, "Name"),
                        Type = Attr(t, "Type") == "IndexType" ? IEnumTypeDescription.EnumType.IndexType : IEnumTypeDescription.EnumType.NameType,
                    };
                    // The values point back to the document through Owner, which their NLS lookup
                    // uses.
                    et.Values.AddRange(Kids(t, "Value").Select(v => new CfgEnumTypeValueDescription { Mgr = manager, Owner = d, Value = Attr(v, "Value"), NlsValue = Attr(v, "NlsValue") }));
                    d.EnumTypes.Add(et);
                }
                // Only the first xliff child is read. Its texts go into the document's Nls, which
                // ResolveText searches later.
                var xliff = root.Elements().FirstOrDefault(x => x.Name.LocalName == "xliff");
                if (xliff != null)
                {
                    d.Nls.ReadStandardXliff(xliff);
                }
                return d;
            }
            catch (ArgumentException ex)
            {
                // Enum.Parse throws ArgumentException for a name that is not a member of the enum,
                // and this reports it as a bad description with its message. Other exception types
                // are not caught.
                throw CfgError.Raise(manager, CfgError.BadDescription, "AddDocumentDescription", "The description is not valid: %1", ex.Message);
            }
        }

        private static CfgChildElementDescription ParseChild(CfgManager manager, XElement c)
        {
            // MinOccurs defaults to 0 and MaxOccurs to Unbounded. For example, MaxOccurs
            // "unbounded" and MaxOccurs "abc" both give 0xffffffff, and MinOccurs "2" gives 2.
            var child = new CfgChildElementDescription
            {
                Mgr = manager,
                Name = Attr(c, "Name"),
                NamespacePrefix = Attr(c, "NamespacePrefix"),
                MinOccurs = ParseOccurs(Attr(c, "MinOccurs"), 0),
                MaxOccurs = ParseOccurs(Attr(c, "MaxOccurs"), CfgChildElementDescription.Unbounded),
            };
            child.Defaults.AddRange(Kids(c, "Default").Select(x => ParseDefault(manager, x)));
            // A named default carries its own value list and a nested default tree, parsed like
            // any other Default.
            child.NamedDefaults.AddRange(Kids(c, "NamedDefault").Select(x =>
                {
                    var named = new CfgNamedDefaultElementDescription { Mgr = manager, Name = Attr(x, "Name") };
                    named.Values.AddRange(Kids(x, "Value").Select(v => new CfgDefaultElementValueDescription { Mgr = manager, Name = Attr(v, "Name"), Value = Attr(v, "Value") }));
                    named.Defaults.AddRange(Kids(x, "Default").Select(y => ParseDefault(manager, y)));
                    return named;
                }));
            return child;
        }

        private static CfgDefaultElementDescription ParseDefault(CfgManager manager, XElement x)
        {
            // Amount defaults to 1 and may be "unbounded". Nested Default elements recurse, so the
            // depth of the tree follows the XML nesting.
            var result = new CfgDefaultElementDescription { Mgr = manager, Name = Attr(x, "Name"), Amount = ParseOccurs(Attr(x, "Amount"), 1) };
            result.Values.AddRange(Kids(x, "Value").Select(v => new CfgDefaultElementValueDescription { Mgr = manager, Name = Attr(v, "Name"), Value = Attr(v, "Value") }));
            result.Defaults.AddRange(Kids(x, "Default").Select(y => ParseDefault(manager, y)));
            return result;
        }

        private static uint ParseOccurs(string text, uint fallback)
        {
            // The literal is compared case-sensitively; "Unbounded" falls through to the number
            // parse, fails and returns the fallback.
            if (text == "unbounded")
            {
                return CfgChildElementDescription.Unbounded;
            }
            uint value;
            // Surrounding white space is allowed. Text that is not a uint in range, such as "-1"
            // or "4294967296", yields the fallback.
            return uint.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }

        private static T ParseEnum<T>(XElement e, string name, T fallback) where T : struct
        {
            string text = Attr(e, name);
            // An empty text, which Attr also returns for a missing attribute, gives the fallback.
            if (text.Length == 0)
            {
                return fallback;
            }
            // Enum.Parse matches member names case-sensitively and also accepts a numeric string,
            // even one that no named member has.
            return (T)Enum.Parse(typeof(T), text);
        }

        private static XElement Child(XElement e, string localName)
        {
            // An element created for a missing child belongs to no tree and is only read from.
            return e.Elements().FirstOrDefault(x => x.Name.LocalName == localName) ?? new XElement(localName);
        }

        private static IEnumerable<XElement> Kids(XElement e, string localName)
        {
            return e.Elements().Where(x => x.Name.LocalName == localName);
        }

        private static string Attr(XElement e, string name)
        {
            var a = e.Attribute(name);
            // Never returns null, so callers can compare the result or test its Length without
            // checks.
            return a == null ? string.Empty : a.Value;
        }

        /// <summary>The text of a description id in the actual language, or the id itself.</summary>
        public string ResolveText(string id)
        {
            // A null or empty id is returned as it is, null included. An id with no NLS text is
            // also returned unchanged, so "X" without an entry resolves to "X".
            var text = string.IsNullOrEmpty(id) ? null : Nls.Find(id);
            return text == null ? id : text.Text;
        }
    }

    internal sealed class CfgGlobalDescription : CfgObject
    {
        public CfgVersion Version;
        public string NamespaceName, NamespacePrefix, RootNode, NodeName;
    }

    internal sealed class CfgChildElementDescription : CfgObject
    {
        /// <summary>
        /// Unbounded is uint.MaxValue, the value ParseOccurs gives for "unbounded".
        /// </summary>
        public const uint Unbounded = 0xffffffff;
        public string Name, NamespacePrefix;
        public uint MinOccurs, MaxOccurs;
        public readonly List<CfgDefaultElementDescription> Defaults = new List<CfgDefaultElementDescription>();
        public readonly List<CfgNamedDefaultElementDescription> NamedDefaults = new List<CfgNamedDefaultElementDescription>();
    }

    internal sealed class CfgBaseElementDescription : CfgObject
    {
        public string Name, NamespacePrefix;
    }

    internal sealed class CfgSetDescription : CfgObject
    {
        public string Name, NamespacePrefix, EnumName;
    }

    internal sealed class CfgDefaultElementValueDescription : CfgObject
    {
        public string Name, Value;
    }

    internal sealed class CfgDefaultElementDescription : CfgObject
    {
        public string Name;
        public uint Amount;
        public readonly List<CfgDefaultElementValueDescription> Values = new List<CfgDefaultElementValueDescription>();
        public readonly List<CfgDefaultElementDescription> Defaults = new List<CfgDefaultElementDescription>();
    }

    internal sealed class CfgNamedDefaultElementDescription : CfgObject
    {
        public string Name;
        public readonly List<CfgDefaultElementValueDescription> Values = new List<CfgDefaultElementValueDescription>();
        public readonly List<CfgDefaultElementDescription> Defaults = new List<CfgDefaultElementDescription>();
    }

    /// <summary>An element description that may be added at some place, optionally with named defaults.</summary>
    internal sealed class CfgAppendable : CfgObject
    {
        public CfgElementDescription Element;
        public CfgNamedDefaultElementDescription NamedDefault;

        /// <summary>The transparent element the new element goes into (null when it goes in directly).</summary>
        public CfgElementDescription Via;
    }

    internal sealed class CfgElementDescription : CfgObject
    {
        public CfgDocumentDescription Owner;
        public string Name, DescriptionId, Comment, LargeImage, SmallImage;
        public IElementDescription.InsertCategory InsertCategory;
        public readonly List<string> Submodels = new List<string>();
        public readonly List<CfgAttributeDescription> Attributes = new List<CfgAttributeDescription>();
        public readonly List<CfgBaseElementDescription> Bases = new List<CfgBaseElementDescription>();
        public readonly List<CfgChildElementDescription> Children = new List<CfgChildElementDescription>();
        public readonly List<CfgSetDescription> Sets = new List<CfgSetDescription>();

        /// <summary>
        /// Resolved through the owning document's NLS texts, so Owner must be set; Parse sets it.
        /// </summary>
        public string ResolvedDescriptionId { get { return Owner.ResolveText(DescriptionId); } }

        public CfgAttributeDescription FindAttribute(string name)
        {
            // Compares names ordinally and returns the first match, or null.
            return Attributes.FirstOrDefault(a => a.Name == name);
        }

        /// <summary>True when the base is one of the bases, directly or through a base's own bases.</summary>
        public bool IsDerivedFrom(string baseName)
        {
            return IsDerivedFrom(baseName, new HashSet<CfgElementDescription>());
        }

        private bool IsDerivedFrom(string baseName, HashSet<CfgElementDescription> seen)
        {
            // seen ends the walk on a cycle such as A based on B and B based on A. It is shared
            // across branches: a description met again was already searched and returned false, so
            // skipping it cannot change the result.
            if (!seen.Add(this))
            {
                return false;
            }
            foreach (var b in Bases)
            {
                // Names are compared without their NamespacePrefix. Trace: A has base B and B has
                // base C; A.IsDerivedFrom("C") fails the direct test on B, finds B through the
                // manager and succeeds there.
                if (b.Name == baseName)
                {
                    return true;
                }
                // A base name with no description in the manager is only checked by name and is
                // not followed.
                var baseDescription = Mgr.FindElementDescription(b.Name);
                if (baseDescription != null && baseDescription.IsDerivedFrom(baseName, seen))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>All element descriptions derived from this one.</summary>
        public IEnumerable<CfgElementDescription> Derived()
        {
            // Every description is tested, each walking its own chain of bases, and the query runs
            // again on each enumeration. This description is excluded because one that reaches its
            // own name through its bases would otherwise match itself.
            return Mgr.AllElementDescriptions().Where(d => d != this && d.IsDerivedFrom(Name));
        }
    }

    internal sealed class CfgAttributeDescription : CfgObject
    {
        /// <summary>
        /// Each of these names becomes a key of Texts when Parse reads an attribute.
        /// </summary>
        public static readonly string[] TextNames = { "Name", "DefaultValue", "ValidationExpression", "DescriptionId", "Reference", "DllClass", "DllName", "Info1", "Info1Description", "Info2", "Info2Description", "Info3", "Info3Description", "Info4", "Info4Description", "Info5", "Info5Description" };
        public CfgElementDescription Owner;
        public readonly Dictionary<string, string> Texts = new Dictionary<string, string>();
        public ValueTypeEnum ValueType;
        public ValidationTypeEnum ValidationType;
        public AttributeTypeEnum AttributeType;
        public PermissionTypeEnum PermissionType;
        public PresentationTypeEnum PresentationType;
        public bool Identifier, CaseInsensitive;
        public uint SortId;

        public string Text(string name)
        {
            string value;
            // Missing keys read as empty, matching what Parse stores for absent XML attributes.
            return Texts.TryGetValue(name, out value) ? value : string.Empty;
        }

        public string Name { get { return Text("Name"); } }

        /// <summary>
        /// Goes through the element to its document, so both Owner links must be set.
        /// </summary>
        public string ResolvedDescriptionId { get { return Owner.Owner.ResolveText(Text("DescriptionId")); } }

        /// <summary>The enum type of an enum, enum list or set attribute (named by Reference, else by a set description, else by the attribute's name).</summary>
        public CfgEnumTypeDescription EnumType
        {
            get
            {
                // Precedence is a non-empty Reference, else the EnumName of a set with the
                // attribute's name, else the attribute's own name. For example, attribute "Color"
                // with no Reference and a set "Color" naming "Colors" looks up "Colors". The type
                // is looked up again on each read and may be null.
                var set = Owner.Sets.FirstOrDefault(s => s.Name == Name);
                string name = Text("Reference").Length > 0 ? Text("Reference") : (set != null ? set.EnumName : Name);
                return Mgr.FindEnumType(name);
            }
        }

        public CfgEnumTypeValueDescription FindEnumValue(string raw)
        {
            var type = EnumType;
            if (type == null || raw == null)
            {
                return null;
            }
            // Index types take raw as a position: with values a, b and c, "1" gives b, while "3",
            // "-1" or "x" give null.
            if (type.Type == IEnumTypeDescription.EnumType.IndexType)
            {
                int index;
                return int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) && index >= 0 && index < type.Values.Count ? type.Values[index] : null;
            }
            // Name types compare raw with each Value, ignoring case only for CaseInsensitive
            // attributes; when values repeat, the first match wins.
            var comparison = CaseInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return type.Values.FirstOrDefault(v => string.Equals(v.Value, raw, comparison));
        }

        /// <summary>The raw text that stands for an enum value (its index for index types).</summary>
        public string RawOf(CfgEnumTypeValueDescription value)
        {
            var type = EnumType;
            // For index types, the raw text is the position in Values, the inverse of
            // FindEnumValue. A value not in the list gives "-1", which FindEnumValue maps back to
            // null.
            if (type != null && type.Type == IEnumTypeDescription.EnumType.IndexType)
            {
                return type.Values.IndexOf(value).ToString(CultureInfo.InvariantCulture);
            }
            // When no enum type is found, or the type is a name type, the value's own text is the
            // raw form.
            return value.Value;
        }
    }

    internal sealed class CfgEnumTypeDescription : CfgObject
    {
        public string Name;
        public IEnumTypeDescription.EnumType Type;
        public readonly List<CfgEnumTypeValueDescription> Values = new List<CfgEnumTypeValueDescription>();
    }

    internal sealed class CfgEnumTypeValueDescription : CfgObject
    {
        public CfgDocumentDescription Owner;
        public string Value, NlsValue;

        /// <summary>
        /// Null when the value names no NLS text, and also when the document's Nls has no entry for
        /// it.
        /// </summary>
        public CfgNlsText ResolvedNlsValue { get { return string.IsNullOrEmpty(NlsValue) ? null : Owner.Nls.Find(NlsValue); } }

        public string ResolvedNlsValueAsString
        {
            get
            {
                var text = ResolvedNlsValue;
                // Falls back to the raw Value when no NLS text resolves.
                return text == null ? Value : text.Text;
            }
        }
    }
}
