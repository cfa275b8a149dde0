// The document manager: file I/O, standard XML, descriptions, validation, generation and links.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using MiveTra.RenneTo.Config.DotNetWrapper;

namespace MiveTra.RenneTo.Config.Library
{
    internal sealed partial class CfgManager : CfgValidatable
    {
        /// <summary>
        /// Namespaces of the engine's own blocks, used to tell engine blocks from document content
        /// when reading and writing.
        /// </summary>
        private static readonly XNamespace _Pd = CfgNs.Pd;
        private static readonly XNamespace _Ph = CfgNs.Ph;

        /// <summary>
        /// Public lists of all allocated objects, the loaded documents and the parsed descriptions,
        /// shared with the rest of the library.
        /// </summary>
        public readonly List<CfgObject> Allocated = new List<CfgObject>();
        public readonly List<CfgDocument> Documents = new List<CfgDocument>();
        public readonly List<CfgDocumentDescription> Descriptions = new List<CfgDocumentDescription>();
        public readonly CfgHeader Header;
        public string FileName = string.Empty;
        public bool IncludeDescriptionsInFile;
        /// <summary>
        /// Set by Import and CreateDocument, cleared by Read and by a successful Write.
        /// </summary>
        public bool Changed;
        public bool AutoGenerate, AutoValidate, AutoResolveLinks;

        public CfgManager()
        {
            // The manager is its own Mgr, so code written against CfgValidatable can reach the
            // manager from any object, including this one.
            Mgr = this;
            Header = new CfgHeader(this);
        }

        /// <summary>
        /// Validation walks from the manager to its documents.
        /// </summary>
        public override IEnumerable<CfgValidatable> ValidationChildren { get { return Documents; } }

        #region descriptions

        public IEnumerable<CfgElementDescription> AllElementDescriptions()
        {
            // Descriptions are searched in the order they were added, so when two define the same
            // element or enum type name, FindElementDescription and FindEnumType return the
            // earlier one.
            return Descriptions.SelectMany(d => d.Elements);
        }

        public CfgElementDescription FindElementDescription(string name)
        {
            return AllElementDescriptions().FirstOrDefault(d => d.Name == name);
        }

        public CfgEnumTypeDescription FindEnumType(string name)
        {
            return Descriptions.SelectMany(d => d.EnumTypes).FirstOrDefault(t => t.Name == name);
        }

        /// <summary>The description whose root node is the document's first root (else the first description).</summary>
        public CfgDocumentDescription DescriptionOf(CfgDocument document)
        {
            var root = document.Roots.FirstOrDefault();
            // A document with no roots, or whose first root names no description's RootNode, falls
            // back to the first description; with no descriptions loaded the result is null.
            return Descriptions.FirstOrDefault(d => root != null && d.Global.RootNode == root.LocalName) ?? Descriptions.FirstOrDefault();
        }

        public void AddDescriptionFile(string fileName)
        {
            // The second argument names the API function that is reported in any raised error.
            AddDescription(LoadXml(fileName, "AddDocumentDescription").Root);
        }

        public void AddDescriptionXml(string xml)
        {
            AddDescription(ParseXml(xml, "AddDocumentDescriptionFromXmlString").Root);
        }

        private void AddDescription(XElement root)
        {
            Descriptions.Add(CfgDocumentDescription.Parse(this, root));
        }

        #endregion

        #region read / write

        private XDocument LoadXml(string fileName, string function)
        {
            // An empty name or a missing file raises FileNotFound before any load is attempted.
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                throw CfgError.Raise(this, CfgError.FileNotFound, function, "The file '%1' does not exist.", fileName);
            }
            try
            {
                return XDocument.Load(fileName, LoadOptions.None);
            }
            catch (XmlException ex)
            {
                // Parse errors become NotWellFormed, while IO and access errors below are reported
                // as FileNotFound together with the system message.
                throw CfgError.Raise(this, CfgError.NotWellFormed, function, "The file '%1' is no well-formed XML: %2", fileName, ex.Message);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                throw CfgError.Raise(this, CfgError.FileNotFound, function, "The file '%1' cannot be read: %2", fileName, ex.Message);
            }
        }

        public XDocument ParseXml(string xml, string function)
        {
            try
            {
                // Null text is parsed as empty, which is not well-formed and so raises
                // NotWellFormed.
                return XDocument.Parse(xml ?? string.Empty);
            }
            catch (XmlException ex)
            {
                throw CfgError.Raise(this, CfgError.NotWellFormed, function, "The XML text is not well-formed: %1", ex.Message);
            }
        }

        /// <summary>Reads FileName and its &lt;base&gt;LLL.XLF side files into a fresh set of documents.</summary>
        public void Read(bool readDescriptions)
        {
            // LoadDocuments replaces the whole document set first; only then are the language side
            // files read, and only into the first document's texts.
            var xml = LoadXml(FileName, "Read");
            LoadDocuments(xml.Root, readDescriptions);
            if (Documents.Count > 0)
            {
                Documents[0].Nls.ReadSideFiles(FileName);
            }
            Changed = false;
        }

        /// <summary>Reads the standard XML (or a file's content) into a fresh set of documents.</summary>
        public void Import(string xml)
        {
            // Import always takes descriptions embedded in the XML and marks the manager changed,
            // because the content did not come from FileName.
            LoadDocuments(ParseXml(xml, "ImportFromStandardXml").Root, true);
            Changed = true;
        }

        private void LoadDocuments(XElement root, bool readDescriptions)
        {
            // Undo and redo history is dropped together with the old documents, so neither can act
            // on objects that no longer belong to the manager.
            Documents.Clear();
            _undo.Clear();
            _redo.Clear();
            // Two layouts are read: a pd:Documents wrapper whose pd:Document children each hold
            // one document's non-engine root elements, or any other root element, which becomes
            // one document with that element as its single root.
            var documentRoots = root.Name == _Pd + "Documents"
                ? root.Elements(_Pd + "Document").Select(d => d.Elements().Where(x => !CfgXml.IsEngineBlock(x)).ToList()).ToList()
                : new List<List<XElement>> { new List<XElement> { root } };
            // Engine blocks may sit directly under the wrapper or inside a pd:Document; in the
            // single-root layout they are the root's own children.
            var blocks = root.Name == _Pd + "Documents" ? root.Elements().Concat(root.Elements(_Pd + "Document").SelectMany(d => d.Elements())) : root.Elements();
            foreach (var roots in documentRoots)
            {
                var document = new CfgDocument(this);
                foreach (var x in roots)
                {
                    // Roots are built with no parent element and attached to their document.
                    document.Roots.Add(CfgXml.FromXml(this, x, document, null));
                }
                Documents.Add(document);
            }
            // Texts and change blocks are attached to the first document only; with no documents
            // they are ignored.
            var first = Documents.FirstOrDefault();
            foreach (var block in blocks.Where(CfgXml.IsEngineBlock).ToList())
            {
                // The xliff block is recognized by local name alone, in any namespace.
                if (block.Name.LocalName == "xliff" && first != null)
                {
                    first.Nls.ReadStandardXliff(block);
                }
                else if (block.Name == _Ph + "Header")
                {
                    ReadHeader(block);
                }
                else if (block.Name == _Pd + "Descriptions" && readDescriptions)
                {
                    foreach (var description in block.Elements())
                    {
                        AddDescription(description);
                    }
                }
                else if (block.Name.NamespaceName == CfgNs.Dc && first != null)
                {
                    ReadChanges(first, block);
                }
            }
        }

        private void ReadHeader(XElement x)
        {
            foreach (var name in CfgHeader.Names)
            {
                // Every known header name is written, with an absent attribute stored as an empty
                // string.
                Header.Values[name] = (string)x.Attribute(name) ?? string.Empty;
            }
            Header.ModelVersion.Set((string)x.Attribute("ModelVersion"));
            Header.Version.Set((string)x.Attribute("Version"));
        }

        /// <summary>The documents in file form (engine blocks included, texts excluded).</summary>
        private XElement ToFileXml()
        {
            var blocks = new List<XElement>();
            // An empty header is left out of the file.
            if (!Header.IsEmpty)
            {
                blocks.Add(new XElement(_Ph + "Header",
                    CfgHeader.Names.Select(n => new XAttribute(n, Header.Get(n))),
                    new XAttribute("ModelVersion", Header.ModelVersion.ToString()),
                    new XAttribute("Version", Header.Version.ToString())));
            }
            if (IncludeDescriptionsInFile && Descriptions.Count > 0)
            {
                // Each description's source XML is written as a copy, and only when
                // IncludeDescriptionsInFile is set.
                blocks.Add(new XElement(_Pd + "Descriptions", Descriptions.Select(d => new XElement(d.Source))));
            }
            var first = Documents.FirstOrDefault();
            // The changes block carries the first document's changes and comments and is written
            // only when there is at least one of either.
            if (first != null && (first.Changes.Count > 0 || first.Comments.Count > 0))
            {
                blocks.Add(ChangesToXml(first));
            }
            // File form keeps meta data and commented-out elements, so Read can restore them.
            return Compose(true, true, blocks);
        }

        private XElement Compose(bool withMeta, bool withCommentedOut, List<XElement> blocks)
        {
            // One document with one root is written as that root element with the blocks as its
            // first children; this matches the single-root layout LoadDocuments reads back.
            if (Documents.Count == 1 && Documents[0].Roots.Count == 1)
            {
                var root = CfgXml.ToXml(Documents[0].Roots[0], withMeta, withCommentedOut);
                root.AddFirst(blocks);
                return root;
            }
            // Otherwise a pd:Documents wrapper is written with the pd prefix declared, the blocks
            // first, then one pd:Document per document.
            var all = new XElement(_Pd + "Documents", new XAttribute(XNamespace.Xmlns + "pd", CfgNs.Pd), blocks);
            foreach (var document in Documents)
            {
                // Commented-out roots are dropped here unless withCommentedOut is set; in the
                // single-root branch the flag is only handed to ToXml.
                all.Add(new XElement(_Pd + "Document", document.Roots.Where(r => withCommentedOut || !r.CommentedOut).Select(r => CfgXml.ToXml(r, withMeta, withCommentedOut))));
            }
            return all;
        }

        /// <summary>Writes FileName (UTF-8) and one &lt;base&gt;LLL.XLF per language.</summary>
        public void Write()
        {
            // Without a file name nothing is written and WriteFailed is raised.
            if (string.IsNullOrEmpty(FileName))
            {
                throw CfgError.Raise(this, CfgError.WriteFailed, "Write", "No file name is set.");
            }
            try
            {
                new XDocument(new XDeclaration("1.0", "utf-8", null), ToFileXml()).Save(FileName);
                if (Documents.Count > 0)
                {
                    var nls = Documents[0].Nls;
                    // Texts of the other documents are copied into the first document's text list
                    // when their Id is not there yet, so the first text found for an Id wins and
                    // the first document keeps the merged texts afterwards.
                    foreach (var other in Documents.Skip(1))
                    {
                        foreach (var text in other.Nls.Texts.Where(t => nls.Find(t.Id) == null))
                        {
                            nls.Texts.Add(text);
                        }
                    }
                    // The side files come from the first document only, now that it holds every
                    // document's texts.
                    nls.WriteSideFiles(FileName);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // On failure the exception leaves before Changed is cleared, so the manager stays
                // marked as changed.
                throw CfgError.Raise(this, CfgError.WriteFailed, "Write", "The file '%1' cannot be written: %2", FileName, ex.Message);
            }
            Changed = false;
        }

        /// <summary>The standard XML: the elements as plain XML plus one xl:xliff child of the root with the texts.</summary>
        public string Export(bool withCommentedOut)
        {
            // Export writes no meta data and no engine blocks; only the first document's texts are
            // appended, as the last child of the root.
            var root = Compose(false, withCommentedOut, new List<XElement>());
            var nls = Documents.Select(d => d.Nls).FirstOrDefault();
            if (nls != null)
            {
                root.Add(nls.ToStandardXliff());
            }
            // The result is one line with no added indentation.
            return root.ToString(SaveOptions.DisableFormatting);
        }

        #endregion

        #region documents and validation lookup

        public CfgDocument CreateDocument()
        {
            // The new document is empty and appended after the existing ones.
            var document = new CfgDocument(this);
            Documents.Add(document);
            Changed = true;
            return document;
        }

        /// <summary>Every object (manager, documents, elements, attributes) whose own state is the given one.</summary>
        public List<CfgValidatable> FindByState(IValidation.ValidationState state)
        {
            // The list holds the manager, each document, every element and each element's
            // attributes, and is filtered on OwnState, which is the object's own state and not one
            // gathered from its children.
            var all = new List<CfgValidatable> { this };
            foreach (var document in Documents)
            {
                all.Add(document);
                foreach (var e in document.AllElements())
                {
                    all.Add(e);
                    all.AddRange(e.Attributes);
                }
            }
            return all.Where(v => v.OwnState == state).ToList();
        }

        #endregion

        #region validation

        /// <summary>
        /// Info codes passed to AddInfo identify the check that raised a message.
        /// </summary>
        public const int InfoRequired = 1;
        public const int InfoBadValue = 2;
        public const int InfoExpression = 3;
        public const int InfoOccurs = 4;
        public const int InfoUnknownElement = 5;
        public const int InfoNotUnique = 6;
        public const int InfoLink = 7;
        public const int InfoUnknownAttribute = 9;

        /// <summary>Checks every document; each object ends OkState, WarningState or ErrorState.</summary>
        public void Validate()
        {
            // Every object is reset and set to OkState before any check runs, so no message from
            // an earlier run survives.
            ResetValidation();
            OwnState = IValidation.ValidationState.OkState;
            foreach (var document in Documents)
            {
                document.ResetValidation();
                document.OwnState = IValidation.ValidationState.OkState;
                foreach (var e in document.AllElements())
                {
                    e.ResetValidation();
                    e.OwnState = IValidation.ValidationState.OkState;
                    foreach (var a in e.Attributes)
                    {
                        a.ResetValidation();
                        a.OwnState = IValidation.ValidationState.OkState;
                    }
                }
                var description = DescriptionOf(document);
                // Root-level occurrence checks run only when the document's description lists
                // children, and their messages go to the document.
                if (description != null && description.Children.Count > 0)
                {
                    CheckOccurs(document, null, description.Children, document.Roots);
                }
                // An element is skipped when it or any ancestor is commented out.
                foreach (var e in document.AllElements().Where(x => !x.SelfAndAncestors().Any(y => y.CommentedOut)))
                {
                    ValidateElement(e);
                }
            }
        }

        private void ValidateElement(CfgElement e)
        {
            var description = e.Description;
            if (description == null)
            {
                // Without a description an element gets no checks; it is reported as unknown only
                // when at least one description is loaded.
                if (Descriptions.Count > 0)
                {
                    e.AddInfo(true, InfoUnknownElement, "The element '%1' is unknown to the document description.", e.Name);
                }
                return;
            }
            foreach (var ad in description.Attributes)
            {
                var a = e.FindAttribute(ad.Name);
                // A required attribute fails when it is absent or its raw value is null or empty.
                if (ad.AttributeType == AttributeTypeEnum.Required && (a == null || string.IsNullOrEmpty(a.Raw)))
                {
                    e.AddInfo(true, InfoRequired, "The required attribute '%1' of element '%2' is missing.", ad.Name, e.Name);
                }
            }
            // Attributes with no raw value are not checked further.
            foreach (var a in e.Attributes.Where(x => x.Raw != null))
            {
                ValidateAttribute(e, a);
            }
            CheckOccurs(null, e, description.Children, e.Children);
        }

        private void CheckOccurs(CfgDocument document, CfgElement e, List<CfgChildElementDescription> childDescriptions, List<CfgElement> children)
        {
            CfgValidatable target = (CfgValidatable)e ?? document;
            string owner = e == null ? "document" : e.Name;
            // Commented-out children neither count toward occurrences nor are reported as not
            // allowed.
            var active = children.Where(c => !c.CommentedOut).ToList();
            foreach (var cd in childDescriptions)
            {
                // Counting uses Matches, so derived elements count too; with MinOccurs 1 and
                // MaxOccurs 3, four matching children give "'x' holds 4 elements 'y', allowed are
                // 1 to 3."
                int count = active.Count(c => Matches(c, cd));
                if (count < cd.MinOccurs || (cd.MaxOccurs != CfgChildElementDescription.Unbounded && count > cd.MaxOccurs))
                {
                    target.AddInfo(true, InfoOccurs, "'%1' holds %2 elements '%3', allowed are %4 to %5.", owner, count.ToString(CultureInfo.InvariantCulture), cd.Name,
                        cd.MinOccurs.ToString(CultureInfo.InvariantCulture), cd.MaxOccurs == CfgChildElementDescription.Unbounded ? "unbounded" : cd.MaxOccurs.ToString(CultureInfo.InvariantCulture));
                }
            }
            // Children without a description are left out here because ValidateElement already
            // reports them as unknown.
            foreach (var c in active.Where(c => c.Description != null && !childDescriptions.Any(cd => Matches(c, cd))))
            {
                target.AddInfo(true, InfoUnknownElement, "The element '%1' is not allowed in '%2'.", c.Name, owner);
            }
        }

        /// <summary>True when the element is of the child description or derived from it.</summary>
        public bool Matches(CfgElement c, CfgChildElementDescription cd)
        {
            // A child matches by exact local name, or when its own description derives from the
            // named one.
            if (c.LocalName == cd.Name)
            {
                return true;
            }
            var description = c.Description;
            return description != null && description.IsDerivedFrom(cd.Name);
        }

        private void ValidateAttribute(CfgElement e, CfgAttribute a)
        {
            var ad = a.Description;
            if (ad == null)
            {
                // An unknown attribute is only a warning (the first argument is false), and only
                // when its element has a description.
                if (e.Description != null)
                {
                    a.AddInfo(false, InfoUnknownAttribute, "The attribute '%1' is unknown to the description of '%2'.", a.Name, e.Name);
                }
                return;
            }
            string raw = a.Raw;
            // A value that fails its type check gets no further checks.
            if (!CheckValueType(a, ad, raw))
            {
                a.AddInfo(true, InfoBadValue, "The value '%2' of attribute '%1' is no valid %3.", a.Name, raw, ad.ValueType.ToString());
                return;
            }
            // The validation rule is not applied to an empty value.
            if (raw.Length > 0 && !CheckExpression(e, a, ad, raw))
            {
                a.AddInfo(true, InfoExpression, "The value '%2' of attribute '%1' does not meet the %3 rule '%4'.", a.Name, raw, ad.ValidationType.ToString(), ad.Text("ValidationExpression"));
            }
            if (ad.Identifier)
            {
                var comparison = ad.CaseInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                var document = e.Document;
                // Uniqueness is checked across the whole document among elements with the same
                // local name that are not themselves commented out; each duplicate is validated in
                // turn, so every one of them gets the message.
                if (document != null && document.AllElements().Any(o => o != e && o.LocalName == e.LocalName && !o.CommentedOut && o.FindAttribute(a.Name) != null && string.Equals(o.FindAttribute(a.Name).Raw, raw, comparison)))
                {
                    a.AddInfo(true, InfoNotUnique, "The value '%2' of identifier '%1' is not unique.", a.Name, raw);
                }
            }
            // Only non-empty link values are resolved; the candidates come from LinkCandidates.
            if (ad.ValueType == ValueTypeEnum.LinkValue && raw.Length > 0 && FindLinkTarget(a) == null)
            {
                a.AddInfo(true, InfoLink, "The link '%2' of attribute '%1' does not resolve.", a.Name, raw);
            }
        }

        /// <summary>
        /// Dates must match one of these formats exactly, for example "2020-01-31" or
        /// "2020-01-31T08:00:00".
        /// </summary>
        private static readonly string[] _DateFormats = { "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss" };

        /// <summary>True when the raw text parses as the attribute's value type (invariant culture).</summary>
        public bool CheckValueType(CfgAttribute a, CfgAttributeDescription ad, string raw)
        {
            int i;
            uint u;
            double d;
            DateTime t;
            switch (ad.ValueType)
            {
                case ValueTypeEnum.LongValue:
                case ValueTypeEnum.BaseIndexValue:
                    // Long and base-index values must fit a 32-bit signed integer, while index
                    // values below must fit an unsigned one, so "-1" fails there.
                    return int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out i);
                case ValueTypeEnum.IndexValue:
                case ValueTypeEnum.AutoIndexValue:
                    return uint.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out u);
                case ValueTypeEnum.DoubleValue:
                    return double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
                case ValueTypeEnum.BoolValue:
                    // Only the lowercase words and the digits are accepted, so "True" fails.
                    return raw == "true" || raw == "false" || raw == "1" || raw == "0";
                case ValueTypeEnum.EnumValue:
                case ValueTypeEnum.SetValue:
                    // A set value is checked as a single enum value; an enum list is split and
                    // every item must be known, so an empty list passes.
                    return ad.FindEnumValue(raw) != null;
                case ValueTypeEnum.EnumListValue:
                    return SplitList(raw).All(v => ad.FindEnumValue(v) != null);
                case ValueTypeEnum.NlsValue:
                    // An empty text reference passes; otherwise the Id must exist among the texts
                    // of the owning element's document.
                    return raw.Length == 0 || (a.Owner.Document != null && a.Owner.Document.Nls.Find(raw) != null);
                case ValueTypeEnum.DateValue:
                    return DateTime.TryParseExact(raw, _DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out t);
                case ValueTypeEnum.FormulaValue:
                    return CfgFormula.Tokenize(raw) != null;
                default:
                    // Every other value type accepts any text.
                    return true;
            }
        }

        /// <summary>Splits an enum list ("a;b;c").</summary>
        public static List<string> SplitList(string raw)
        {
            // "a; b;;c" gives "a", "b" and "c": empty pieces are dropped and the rest are trimmed.
            return (raw ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
        }

        private bool CheckExpression(CfgElement e, CfgAttribute a, CfgAttributeDescription ad, string raw)
        {
            string expression = ad.Text("ValidationExpression");
            double value;
            switch (ad.ValidationType)
            {
                case ValidationTypeEnum.Regexp:
                    // The expression is wrapped in a group and anchored, so "a|b" must match the
                    // whole value and does not match "ab".
                    return Regex.IsMatch(raw, "^(?:" + expression + ")$");
                case ValidationTypeEnum.Minmax:
                case ValidationTypeEnum.StartAndOffset:
                    {
                        // Minmax reads "min;max"; a bound that is missing or does not parse is not
                        // enforced, so with "1;10" the value 5 passes and 0 fails.
                        var parts = expression.Split(';');
                        if (!double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                        {
                            // A value that is not a number fails a range rule.
                            return false;
                        }
                        double first, second = 0;
                        bool hasFirst = double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out first);
                        bool hasSecond = parts.Length > 1 && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out second);
                        if (ad.ValidationType == ValidationTypeEnum.StartAndOffset)
                        {
                            // StartAndOffset reads "start;offset", so "10;5" allows 10 to 15;
                            // without an offset only the start itself passes, and an unparsable
                            // start leaves both bounds unchecked.
                            second = first + (hasSecond ? second : 0);
                            hasSecond = hasFirst;
                        }
                        return (!hasFirst || value >= first) && (!hasSecond || value <= second);
                    }
                case ValidationTypeEnum.SprintfFormat:
                    {
                        // Only the first conversion in the format is used to check the value, and
                        // a format with no conversion accepts anything; with "%08.3f" the
                        // conversion is "f", so any number passes.
                        var match = Regex.Match(expression, "%[-+ #0]*[0-9]*(\\.[0-9]+)?[hlL]?([diouxXeEfgGs])");
                        if (!match.Success)
                        {
                            return true;
                        }
                        switch (match.Groups[2].Value)
                        {
                            case "d":
                            case "i":
                                return Regex.IsMatch(raw, "^[-+]?[0-9]+$");
                            case "o":
                            case "u":
                                return Regex.IsMatch(raw, "^[0-9]+$");
                            case "x":
                            case "X":
                                // Hex values may carry a 0x or 0X prefix.
                                return Regex.IsMatch(raw, "^(0[xX])?[0-9a-fA-F]+$");
                            case "s":
                                return true;
                            default:
                                return double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                        }
                    }
                case ValidationTypeEnum.Formula:
                    return CfgFormula.Tokenize(raw) != null;
                case ValidationTypeEnum.XPathLinkValue:
                    // The value must equal the raw value of some attribute that the expression
                    // selects, evaluated with the element as context.
                    return e.Document != null && CfgXPath.Select(this, e.Document, e, expression).OfType<CfgAttribute>().Any(t => t.Raw == raw);
                default:
                    return true;
            }
        }

        #endregion

        #region links

        /// <summary>Candidate targets of a link attribute: the attributes its Reference (else its XPathLinkValue expression) selects.</summary>
        public List<CfgAttribute> LinkCandidates(CfgAttribute a)
        {
            var ad = a.Description;
            if (ad == null || a.Owner.Document == null)
            {
                return new List<CfgAttribute>();
            }
            // The Reference text is preferred and ValidationExpression is the fallback; when both
            // are empty there are no candidates.
            string xpath = ad.Text("Reference").Length > 0 ? ad.Text("Reference") : ad.Text("ValidationExpression");
            if (xpath.Length == 0)
            {
                return new List<CfgAttribute>();
            }
            return CfgXPath.Select(this, a.Owner.Document, a.Owner, xpath).OfType<CfgAttribute>().ToList();
        }

        public CfgAttribute FindLinkTarget(CfgAttribute a)
        {
            // An attribute with a null value has no target; otherwise the first candidate with an
            // equal raw value is returned, in selection order.
            return a.Raw == null ? null : LinkCandidates(a).FirstOrDefault(t => t.Raw == a.Raw);
        }

        public void ResolveLinks()
        {
            // Every link attribute gets its target, or null when none resolves.
            foreach (var a in Documents.SelectMany(d => d.AllElements()).SelectMany(e => e.Attributes).Where(x => x.ValueType == ValueTypeEnum.LinkValue))
            {
                a.LinkTarget = FindLinkTarget(a);
            }
        }

        #endregion

        #region generation

        /// <summary>Fills defaults, default elements and the computed index and generated values.</summary>
        public void Generate()
        {
            foreach (var document in Documents)
            {
                var description = DescriptionOf(document);
                // A document without roots gets an empty root element named by its description's
                // RootNode.
                if (document.Roots.Count == 0 && description != null && !string.IsNullOrEmpty(description.Global.RootNode))
                {
                    var root = new CfgElement(this, description.Global.RootNode) { Document = document };
                    document.Roots.Add(root);
                }
                // The snapshot is needed because GenerateElement adds default child elements while
                // the walk runs.
                foreach (var e in document.AllElements().ToList())
                {
                    GenerateElement(e);
                }
                // The running counter is kept per element name across the whole document in
                // document order and holds the count before the current element, so the first
                // "Item" sees 0 and the second sees 1.
                var autoIndex = new Dictionary<string, uint>();
                foreach (var e in document.AllElements())
                {
                    uint running;
                    autoIndex.TryGetValue(e.Name, out running);
                    autoIndex[e.Name] = running + 1;
                    var ed = e.Description;
                    if (ed == null)
                    {
                        continue;
                    }
                    foreach (var ad in ed.Attributes)
                    {
                        string value = null;
                        switch (ad.ValueType)
                        {
                            case ValueTypeEnum.IndexValue:
                                // The index is the element's position among siblings with the same
                                // name, counted from 0.
                                value = e.Siblings.Where(s => s.Name == e.Name).ToList().IndexOf(e).ToString(CultureInfo.InvariantCulture);
                                break;
                            case ValueTypeEnum.AutoIndexValue:
                                value = running.ToString(CultureInfo.InvariantCulture);
                                break;
                            case ValueTypeEnum.BaseIndexValue:
                                {
                                    string baseName = ed.Bases.Count > 0 ? ed.Bases[0].Name : null;
                                    // Base indexes also count siblings derived from the first
                                    // base, so elements of different derived types share one
                                    // sequence.
                                    value = e.Siblings.Where(s => s.Name == e.Name || (baseName != null && s.Description != null && s.Description.IsDerivedFrom(baseName))).ToList().IndexOf(e).ToString(CultureInfo.InvariantCulture);
                                }
                                break;
                            case ValueTypeEnum.GeneratedValue:
                                {
                                    string pattern = ad.Text("DefaultValue");
                                    // A pattern "Item%1" yields "Item0", "Item1" and so on; with
                                    // no pattern the local name is followed by the counter, for
                                    // example "Axis2"; computed values overwrite existing ones on
                                    // every run.
                                    value = pattern.Length > 0 ? pattern.Replace("%1", running.ToString(CultureInfo.InvariantCulture)) : e.LocalName + running.ToString(CultureInfo.InvariantCulture);
                                }
                                break;
                        }
                        if (value != null)
                        {
                            SetRawDirect(e, ad.Name, value);
                        }
                    }
                }
            }
        }

        private static bool IsComputed(ValueTypeEnum type)
        {
            // Computed types are excluded from defaults because Generate overwrites them anyway.
            return type == ValueTypeEnum.IndexValue || type == ValueTypeEnum.AutoIndexValue || type == ValueTypeEnum.BaseIndexValue || type == ValueTypeEnum.GeneratedValue;
        }

        /// <summary>Adds missing default values and, where no such children exist, the default child elements.</summary>
        public void GenerateElement(CfgElement e)
        {
            var ed = e.Description;
            if (ed == null)
            {
                return;
            }
            foreach (var ad in ed.Attributes.Where(x => !IsComputed(x.ValueType) && x.Text("DefaultValue").Length > 0))
            {
                var a = e.FindAttribute(ad.Name);
                // A default is applied only when the attribute is absent or its raw value is null,
                // so an empty string is kept.
                if (a == null || a.Raw == null)
                {
                    SetRawDirect(e, ad.Name, ad.Text("DefaultValue"));
                }
            }
            foreach (var cd in ed.Children.Where(c => c.Defaults.Count > 0))
            {
                // Default children are added only when no child of that description, or of one
                // derived from it, exists yet.
                if (!e.Children.Any(c => Matches(c, cd)))
                {
                    AddDefaults(e, cd.Defaults);
                }
            }
        }

        public void AddDefaults(CfgElement e, List<CfgDefaultElementDescription> defaults)
        {
            foreach (var de in defaults)
            {
                // Each default is created Amount times, given its preset values and nested
                // defaults, and then run through GenerateElement; since the nested defaults are
                // already present, GenerateElement does not add those children a second time.
                for (uint i = 0; i < de.Amount; i++)
                {
                    var child = NewChild(e, de.Name);
                    e.Children.Add(child);
                    foreach (var v in de.Values)
                    {
                        SetRawDirect(child, v.Name, v.Value);
                    }
                    AddDefaults(child, de.Defaults);
                    GenerateElement(child);
                }
            }
        }

        /// <summary>A new element in the parent's namespace.</summary>
        public CfgElement NewChild(CfgElement parent, string name)
        {
            // A child of a null parent has no document.
            var child = new CfgElement(this, name) { Parent = parent, Document = parent == null ? null : parent.Document };
            // A child whose own prefix is empty takes the parent's prefix and namespace URI.
            if (parent != null && child.Prefix.Length == 0)
            {
                child.Prefix = parent.Prefix;
                child.NamespaceUri = parent.NamespaceUri;
            }
            return child;
        }

        /// <summary>Sets a raw value without history (generation).</summary>
        public CfgAttribute SetRawDirect(CfgElement e, string name, string raw)
        {
            var a = e.FindAttribute(name);
            if (a == null)
            {
                // A missing attribute is created and added; in both cases the value is assigned
                // directly, with no history entry and no change to Changed.
                a = new CfgAttribute(this, e, name, raw);
                e.Attributes.Add(a);
            }
            a.Raw = raw;
            return a;
        }

        #endregion
    }
}
