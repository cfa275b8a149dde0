// The configuration engine: home, managers, documents, elements, attributes and their stores.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using MiveTra.RenneTo.Config.DotNetWrapper;

namespace MiveTra.RenneTo.Config.Library
{
    /// <summary>Namespaces of the engine's own blocks in config files and exports.</summary>
    internal static class CfgNs
    {
        public const string Xliff = "urn:oasis:names:tc:xliff:document:1.1";
        public const string Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        public const string Pd = "http://www.fentavan.de/prodef";
        public const string Dc = "http://www.fentavan.de/documentChanges";
        public const string Meta = "http://www.fentavan.de/metadata";
        public const string Ph = "http://www.fentavan.de/proresultHeader";

        /// <summary>Invariant date/time text used for changes and comments.</summary>
        public static string Now()
        {
            // The format has whole seconds and no time-zone offset, and it uses local time. The
            // invariant culture keeps the digits and separators the same whatever the thread's
            // culture is.
            return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>Inserts the filling words into %1..%n of a raw text.</summary>
        public static string Resolve(string rawText, IList<string> fillingWords)
        {
            // A null raw text becomes empty, so callers always get a string back. A null
            // fillingWords list is not handled and throws on Count.
            string text = rawText ?? string.Empty;
            // Placeholders are replaced from the highest number down so that %10 is handled before
            // %1. Going upward, %1 would match the start of "%10" and leave a stray "0". Example
            // with ten words a..j and the text "%10 %1": i=10 gives "j %1", then i=1 gives "j a".
            for (int i = fillingWords.Count; i >= 1; i--)
            {
                text = text.Replace("%" + i.ToString(CultureInfo.InvariantCulture), fillingWords[i - 1]);
            }
            return text;
        }
    }

    /// <summary>The engine's root; owns the document managers.</summary>
    internal sealed class CfgHome : CfgObject
    {
        /// <summary>
        /// DestroyManager only acts on managers in this list, so a manager created elsewhere is
        /// never freed here.
        /// </summary>
        public readonly List<CfgManager> Managers = new List<CfgManager>();
        public readonly CfgErrorSink Sink = new CfgErrorSink();

        public CfgManager CreateManager()
        {
            var manager = new CfgManager();
            Managers.Add(manager);
            return manager;
        }

        /// <summary>Frees every struct handed out for the manager and drops it.</summary>
        public void DestroyManager(CfgManager manager)
        {
            // Remove returns false for a manager that is already destroyed or not in the list, so
            // a second call returns early and frees nothing twice.
            if (!Managers.Remove(manager))
            {
                return;
            }
            // The loop runs over a snapshot, so changes that Native.Free might make to Allocated
            // cannot break the enumeration.
            foreach (var o in manager.Allocated.ToList())
            {
                Native.Free(o);
            }
            // Clearing afterwards leaves the dropped manager with no references to structs that
            // were already freed.
            manager.Allocated.Clear();
        }

        public void DestroyAll()
        {
            // The copy is needed because DestroyManager removes entries from Managers. Enumerating
            // the live list while it shrinks would throw InvalidOperationException.
            foreach (var manager in Managers.ToList())
            {
                DestroyManager(manager);
            }
            // This runs only after every manager has been destroyed and its allocations freed.
            Native.FreeOrphans(this);
        }
    }

    /// <summary>The engine's error sink (held by the wrapper's ErrorHandler).</summary>
    internal sealed class CfgErrorSink
    {
    }

    /// <summary>One engine error (the data behind LibraryError).</summary>
    internal sealed class CfgError : CfgObject
    {
        /// <summary>
        /// The defaults mark a new error as a user-facing message of category Error. Function, File
        /// and Line are filled by the constructor.
        /// </summary>
        public IError.ErrorCategory Category = IError.ErrorCategory.Error;
        public uint Id;
        public bool UserMessage = true;
        public string RawText;
        public List<string> FillingWords = new List<string>();
        public string Function;
        public string File;
        public uint Line;

        /// <summary>
        /// The text is resolved on every read, so later edits to RawText or FillingWords show up in
        /// it.
        /// </summary>
        public string ResolvedText { get { return CfgNs.Resolve(RawText, FillingWords); } }

        public CfgError(uint id, string function, string rawText, params string[] fillingWords)
        {
            Id = id;
            Function = function;
            RawText = rawText;
            // Null filling words are stored as empty strings, so FillingWords never holds null.
            FillingWords.AddRange(fillingWords.Select(w => w ?? string.Empty));
            // File is always this fixed text, and Line stays 0.
            File = "CfgEngine";
        }

        public const uint FileNotFound = 100;
        public const uint NotWellFormed = 101;
        public const uint BadDescription = 102;
        public const uint BadDocumentPart = 103;
        public const uint BadRecordingSet = 104;
        public const uint WriteFailed = 105;
        public const uint InvalidEdit = 106;
        public const uint InvalidValue = 107;

        /// <summary>Builds the exception the engine throws.</summary>
        public static ConfigException Raise(CfgManager manager, uint id, string function, string rawText, params string[] fillingWords)
        {
            // The exception is only built and returned, so the caller must throw it. It always
            // carries exactly one error.
            return new ConfigEngineException(manager, new[] { new CfgError(id, function, rawText, fillingWords) });
        }
    }

    /// <summary>One entry of a validation result.</summary>
    internal sealed class CfgValidationInfo : CfgObject
    {
        public int Id;
        public string RawText;
        public List<string> FillingWords = new List<string>();
        public string ResolvedText { get { return CfgNs.Resolve(RawText, FillingWords); } }
    }

    /// <summary>An object with its own validation state and entries.</summary>
    internal abstract class CfgValidatable : CfgObject
    {
        /// <summary>
        /// The state starts at NoState. AddInfo can only raise it, and only ResetValidation brings
        /// it back down.
        /// </summary>
        public IValidation.ValidationState OwnState = IValidation.ValidationState.NoState;
        public readonly List<CfgValidationInfo> Infos = new List<CfgValidationInfo>();

        /// <summary>Objects whose states count into this one's aggregate state.</summary>
        public abstract IEnumerable<CfgValidatable> ValidationChildren { get; }

        public void ResetValidation()
        {
            OwnState = IValidation.ValidationState.NoState;
            Infos.Clear();
        }

        /// <summary>
        /// Each call appends one entry and raises OwnState to Error or Warning, but never lowers
        /// it. Example: a warning and then an error give ErrorState, and a later warning leaves
        /// ErrorState in place.
        /// </summary>
        public void AddInfo(bool error, int id, string rawText, params string[] fillingWords)
        {
            // The entry shares its owner's manager.
            var info = new CfgValidationInfo { Mgr = Mgr, Id = id, RawText = rawText };
            info.FillingWords.AddRange(fillingWords.Select(w => w ?? string.Empty));
            Infos.Add(info);
            var state = error ? IValidation.ValidationState.ErrorState : IValidation.ValidationState.WarningState;
            if (Rank(state) > Rank(OwnState))
            {
                OwnState = state;
            }
        }

        /// <summary>
        /// Rank orders the states Error &gt; Warning &gt; Ok &gt; NoState. NoState and any other
        /// value map to 0, so any explicit state outranks no state.
        /// </summary>
        private static int Rank(IValidation.ValidationState state)
        {
            switch (state)
            {
                case IValidation.ValidationState.ErrorState: return 3;
                case IValidation.ValidationState.WarningState: return 2;
                case IValidation.ValidationState.OkState: return 1;
                default: return 0;
            }
        }

        /// <summary>The worst state of this object and its children.</summary>
        public IValidation.ValidationState State
        {
            get
            {
                // The aggregate is computed on every read by walking the whole subtree
                // recursively. Example: an element that is Ok, with one attribute at Warning and
                // one child at Error, reports Error.
                var state = OwnState;
                foreach (var child in ValidationChildren)
                {
                    var childState = child.State;
                    if (Rank(childState) > Rank(state))
                    {
                        state = childState;
                    }
                }
                return state;
            }
        }
    }

    /// <summary>A version number Major.Minor.Build.Patch.</summary>
    internal sealed class CfgVersion : CfgObject
    {
        public uint Major, Minor, Build, Patch;

        public void Set(string text)
        {
            var parts = (text ?? string.Empty).Split('.');
            uint[] values = new uint[4];
            for (int i = 0; i < 4 && i < parts.Length; i++)
            {
                uint.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out values[i]);
            }
            Major = values[0];
            Minor = values[1];
            Build = values[2];
            Patch = values[3];
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", Major, Minor, Build, Patch);
        }
    }

    /// <summary>The header of a manager's file.</summary>
    internal sealed class CfgHeader : CfgObject
    {
        /// <summary>
        /// These are the known header keys. Set does not check names against this list, so Values
        /// can hold other keys too.
        /// </summary>
        public static readonly string[] Names = { "CompanyId", "Name", "Creator", "Created", "Modifier", "Modified", "Info1", "Info2", "Info3", "Info4", "Info5", "Type" };
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public CfgVersion ModelVersion;
        public CfgVersion Version;

        /// <summary>
        /// Both version objects share the given manager. Set relies on Mgr being non-null.
        /// </summary>
        public CfgHeader(CfgManager manager)
        {
            Mgr = manager;
            ModelVersion = new CfgVersion { Mgr = manager };
            Version = new CfgVersion { Mgr = manager };
        }

        public string Get(string name)
        {
            string value;
            // A missing key returns empty text, so callers cannot tell an absent value from an
            // empty one.
            return Values.TryGetValue(name, out value) ? value : string.Empty;
        }

        public void Set(string name, string value)
        {
            // Null is stored as empty text, and the manager is marked changed even when the value
            // is unchanged.
            Values[name] = value ?? string.Empty;
            Mgr.Changed = true;
        }

        public bool IsEmpty
        {
            // The header counts as empty when every stored value is null or empty and both
            // versions print as 0.0.0.0. A dictionary with no entries passes the first test.
            get { return Values.Values.All(string.IsNullOrEmpty) && ModelVersion.ToString() == "0.0.0.0" && Version.ToString() == "0.0.0.0"; }
        }
    }

    /// <summary>One document: ordered root elements, texts, changes and comments.</summary>
    internal sealed class CfgDocument : CfgValidatable
    {
        /// <summary>
        /// The list order is document order, and AllElements and validation follow it.
        /// </summary>
        public readonly List<CfgElement> Roots = new List<CfgElement>();
        public readonly CfgNls Nls;
        public readonly List<CfgDocumentChange> Changes = new List<CfgDocumentChange>();
        public readonly List<CfgDocumentComment> Comments = new List<CfgDocumentComment>();

        public CfgDocument(CfgManager manager)
        {
            Mgr = manager;
            // The text store is created with a back reference to this document.
            Nls = new CfgNls(manager, this);
        }

        /// <summary>
        /// Only the roots are listed here. Deeper elements are reached through each element's own
        /// ValidationChildren.
        /// </summary>
        public override IEnumerable<CfgValidatable> ValidationChildren { get { return Roots; } }

        /// <summary>Every element of the document in document order.</summary>
        public IEnumerable<CfgElement> AllElements()
        {
            // This is a depth-first pre-order walk: every parent comes before its children, and
            // commented-out elements are included.
            foreach (var root in Roots)
            {
                foreach (var e in root.SelfAndDescendants())
                {
                    yield return e;
                }
            }
        }
    }

    /// <summary>One element: attributes, children and metadata.</summary>
    internal sealed class CfgElement : CfgValidatable
    {
        public string Prefix = string.Empty;
        public string LocalName;
        public string NamespaceUri = string.Empty;
        public CfgDocument Document;
        public CfgElement Parent;
        public readonly List<CfgElement> Children = new List<CfgElement>();
        public readonly List<CfgAttribute> Attributes = new List<CfgAttribute>();
        public readonly List<CfgMetaData> MetaDatas = new List<CfgMetaData>();
        /// <summary>
        /// Commented-out elements are left out of validation but stay in Children and in the
        /// document walks.
        /// </summary>
        public bool CommentedOut;

        /// <summary>xsi:* attributes (xsi:type, xsi:nil): no config attributes, but written back so that typed XmlSerializer content survives.</summary>
        public readonly List<System.Xml.Linq.XAttribute> XsiAttributes = new List<System.Xml.Linq.XAttribute>();

        /// <summary>Text content of the element (null when it has none); kept so that text-valued elements survive a round trip.</summary>
        public string Text;

        public CfgElement(CfgManager manager, string name)
        {
            Mgr = manager;
            SetName(name);
        }

        /// <summary>
        /// The name is split at the first colon only, so "a:b:c" gives prefix "a" and local name
        /// "b:c". A name with no colon gets an empty prefix. NamespaceUri is not changed here.
        /// </summary>
        public void SetName(string name)
        {
            int colon = name.IndexOf(':');
            Prefix = colon < 0 ? string.Empty : name.Substring(0, colon);
            LocalName = colon < 0 ? name : name.Substring(colon + 1);
        }

        /// <summary>
        /// This rebuilds the name in the same form SetName accepts, so reading Name and passing it
        /// back to SetName gives the same parts.
        /// </summary>
        public string Name { get { return Prefix.Length == 0 ? LocalName : Prefix + ":" + LocalName; } }

        public override IEnumerable<CfgValidatable> ValidationChildren
        {
            // Attributes come first, then the children that are not commented out.
            get { return Attributes.Cast<CfgValidatable>().Concat(Children.Where(c => !c.CommentedOut)); }
        }

        /// <summary>
        /// The description is looked up by the local name alone, ignoring prefix and namespace, and
        /// it is recomputed on every read.
        /// </summary>
        public CfgElementDescription Description { get { return Mgr.FindElementDescription(LocalName); } }

        public IEnumerable<CfgElement> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in Children)
            {
                foreach (var e in child.SelfAndDescendants())
                {
                    yield return e;
                }
            }
        }

        public CfgAttribute FindAttribute(string name)
        {
            // The match is on the full name including the prefix. With duplicate names, the first
            // attribute wins.
            return Attributes.FirstOrDefault(a => a.Name == name);
        }

        /// <summary>
        /// The parent's child list or the document's root list is returned live, so editing it
        /// edits the tree. A detached element with no document gets a fresh one-item list, and
        /// changes to that list reach nothing.
        /// </summary>
        public List<CfgElement> Siblings { get { return Parent == null ? (Document == null ? new List<CfgElement> { this } : Document.Roots) : Parent.Children; } }
    }

    /// <summary>One attribute with its raw text value (null when cleared).</summary>
    internal sealed class CfgAttribute : CfgValidatable
    {
        public string Prefix = string.Empty;
        public string LocalName;
        public string NamespaceUri = string.Empty;
        /// <summary>
        /// A null Raw means the value was cleared, and Resolved then returns null.
        /// </summary>
        public string Raw;
        public CfgElement Owner;

        /// <summary>Target found by the last link resolution.</summary>
        public CfgAttribute LinkTarget;

        public CfgAttribute(CfgManager manager, CfgElement owner, string name, string raw)
        {
            Mgr = manager;
            Owner = owner;
            // The name is split at the first colon, in the same way as CfgElement.SetName.
            int colon = name.IndexOf(':');
            Prefix = colon < 0 ? string.Empty : name.Substring(0, colon);
            LocalName = colon < 0 ? name : name.Substring(colon + 1);
            Raw = raw;
        }

        public string Name { get { return Prefix.Length == 0 ? LocalName : Prefix + ":" + LocalName; } }

        /// <summary>
        /// An attribute is a leaf, so its aggregate state equals its own state.
        /// </summary>
        public override IEnumerable<CfgValidatable> ValidationChildren { get { return Enumerable.Empty<CfgValidatable>(); } }

        public CfgAttributeDescription Description
        {
            get
            {
                // With no owner, or an owner element that has no description, the result is null.
                // ValueType then reports NotDefinedValue.
                var description = Owner == null ? null : Owner.Description;
                return description == null ? null : description.FindAttribute(LocalName);
            }
        }

        public ValueTypeEnum ValueType
        {
            get
            {
                var description = Description;
                return description == null ? ValueTypeEnum.NotDefinedValue : description.ValueType;
            }
        }

        /// <summary>The raw value with texts and links resolved.</summary>
        public string Resolved
        {
            get
            {
                var description = Description;
                // With no value or no description, the raw value is returned unchanged.
                if (Raw == null || description == null)
                {
                    return Raw;
                }
                switch (description.ValueType)
                {
                    case ValueTypeEnum.NlsValue:
                        {
                            // The raw value is the key into the document's texts. A missing text,
                            // or an owner with no document, falls back to the raw value.
                            var text = Owner.Document == null ? null : Owner.Document.Nls.Find(Raw);
                            return text == null ? Raw : text.Text;
                        }
                    case ValueTypeEnum.EnumValue:
                    case ValueTypeEnum.SetValue:
                    case ValueTypeEnum.EnumModifiableValue:
                        {
                            // The whole raw string is looked up as one enum value, and this
                            // applies to set values as well. An unknown value falls back to the
                            // raw value.
                            var value = description.FindEnumValue(Raw);
                            return value == null ? Raw : value.ResolvedNlsValueAsString;
                        }
                    case ValueTypeEnum.LinkValue:
                        // The absolute path of the last resolved target is shown. Until a link is
                        // resolved, the raw value is returned.
                        return LinkTarget == null ? Raw : CfgXPath.Absolute(LinkTarget);
                    default:
                        return Raw;
                }
            }
        }
    }

    /// <summary>Metadata of an element.</summary>
    internal sealed class CfgMetaData : CfgObject
    {
        public string Name;
        public string Origin;
        public CfgElement Owner;
        public readonly List<CfgMetaDataItem> Items = new List<CfgMetaDataItem>();
    }

    /// <summary>One name/value item of a metadata.</summary>
    internal sealed class CfgMetaDataItem : CfgObject
    {
        public string Name;
        public string Value;
        public CfgMetaData Owner;
    }

    /// <summary>A copied set of elements (document part).</summary>
    internal sealed class CfgDocumentPart : CfgObject
    {
        /// <summary>The elements in file form, one XML string per element.</summary>
        public readonly List<string> Elements = new List<string>();

        /// <summary>
        /// Only the element strings are copied, into a new list. Later edits to either list do not
        /// affect the other.
        /// </summary>
        public CfgDocumentPart Clone()
        {
            var clone = new CfgDocumentPart();
            clone.Elements.AddRange(Elements);
            return clone;
        }
    }
}
