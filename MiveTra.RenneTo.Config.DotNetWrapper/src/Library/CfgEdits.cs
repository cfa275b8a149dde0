// Edits of the document tree with undo/redo, change log, comments, recording sets and copy/paste.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using MiveTra.RenneTo.Config.DotNetWrapper;

namespace MiveTra.RenneTo.Config.Library
{
    /// <summary>
    /// Says where a logged change happened. Edit fills OrgXPath for element edits, OrgXPath and
    /// Name for attributes, OrgXPath, Name, Origin and ItemName for metadata, and Id for texts.
    /// Fields that are not used stay empty strings, so ChangesToXml can write every attribute
    /// without a null check.
    /// </summary>
    internal sealed class CfgChangeSource : CfgObject
    {
        /// <summary>
        /// Set by Edit and by ReadChanges to the same value as the owning change's Type.
        /// </summary>
        public IDocumentChange.Type Type;
        public string OrgXPath = string.Empty, Name = string.Empty, Origin = string.Empty, ItemName = string.Empty, Id = string.Empty;
    }

    /// <summary>
    /// One entry of a document's change log. Edit creates it when LogEnabled is on, and ReadChanges
    /// creates it when a saved log is loaded.
    /// </summary>
    internal sealed class CfgDocumentChange : CfgObject
    {
        /// <summary>
        /// Comes from the manager's _nextChangeId counter, so ids do not repeat across all
        /// documents of one manager.
        /// </summary>
        public uint Id;
        public string DateTime;
        public IDocumentChange.Type Type;
        public uint TextId;
        /// <summary>
        /// Words for the %n placeholders of the text, in order. Edit stores null words as empty
        /// strings.
        /// </summary>
        public readonly List<string> FillingWords = new List<string>();
        public CfgChangeSource Source;

        public string ResolvedText
        {
            get
            {
                string raw;
                // A TextId missing from ChangeTexts resolves from an empty string. The filling
                // words are always passed on.
                return CfgNs.Resolve(CfgManager.ChangeTexts.TryGetValue(TextId, out raw) ? raw : string.Empty, FillingWords);
            }
        }
    }

    /// <summary>
    /// A user note that points to change-log entries by id. ChangeIds are not checked against the
    /// document's Changes.
    /// </summary>
    internal sealed class CfgDocumentComment : CfgObject
    {
        public uint Id;
        public readonly List<uint> ChangeIds = new List<uint>();
        /// <summary>
        /// Created and Modified hold CfgNs.Now text. AddComment sets both to the same value.
        /// </summary>
        public string User, Text, Created, Modified;
    }

    /// <summary>One recorded edit in replayable form.</summary>
    internal sealed class CfgRecordedOp
    {
        /// <summary>
        /// The meaning of the fields depends on Kind. For InsertElement, XPath is the parent path
        /// and Name the insert index. For NlsText, XPath holds the language and Name the text id. A
        /// null Value is not written to the file, so it stays null after reading. An empty Xml
        /// means there is no payload.
        /// </summary>
        public string Kind, XPath = string.Empty, Name = string.Empty, Value, Xml = string.Empty;
        /// <summary>
        /// Index into the manager's Documents. Edit sets it and turns -1 into 0.
        /// </summary>
        public int Document;
    }

    /// <summary>
    /// A list of replayable edits. Edit appends to every set whose Recording flag is true, and Play
    /// replays them. FileName is used for saving, loading and deleting.
    /// </summary>
    internal sealed class CfgRecordingSet : CfgObject
    {
        public bool Recording;
        public string FileName;
        /// <summary>
        /// Edit adds one CfgRecordedOp instance to every set that is recording, so sets recorded
        /// together share op objects.
        /// </summary>
        public readonly List<CfgRecordedOp> Ops = new List<CfgRecordedOp>();

        public void WriteFile()
        {
            // Each op becomes an Operation element. The Value attribute is written only when it is
            // non-null, and a non-empty Xml payload is parsed and nested as a child element rather
            // than stored as text.
            var root = new XElement((XNamespace)CfgNs.Pd + "RecordingSet",
                Ops.Select(o => new XElement((XNamespace)CfgNs.Pd + "Operation",
                    new XAttribute("Kind", o.Kind), new XAttribute("Document", o.Document), new XAttribute("XPath", o.XPath), new XAttribute("Name", o.Name),
                    o.Value == null ? null : new XAttribute("Value", o.Value),
                    o.Xml.Length == 0 ? null : XElement.Parse(o.Xml))));
            // Only the save is wrapped. IO, access and argument failures become BadRecordingSet
            // errors that carry the file name and message, and other exceptions pass through
            // unchanged.
            try
            {
                new XDocument(new XDeclaration("1.0", "utf-8", null), root).Save(FileName);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                throw CfgError.Raise(Mgr, CfgError.BadRecordingSet, "WriteFile", "The recording set file '%1' cannot be written: %2", FileName, ex.Message);
            }
        }

        public void ReadFile()
        {
            XDocument xml;
            try
            {
                xml = XDocument.Load(FileName);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is XmlException || ex is ArgumentException)
            {
                throw CfgError.Raise(Mgr, CfgError.BadRecordingSet, "ReadFile", "The recording set file '%1' cannot be read: %2", FileName, ex.Message);
            }
            // Only the local name of the root is compared, so the root's namespace is not checked.
            if (xml.Root.Name.LocalName != "RecordingSet")
            {
                throw CfgError.Raise(Mgr, CfgError.BadRecordingSet, "ReadFile", "The file '%1' holds no recording set.", FileName);
            }
            // Ops is cleared only after the file has loaded and passed the root check, so a failed
            // read leaves the current ops in place.
            Ops.Clear();
            // Every child of the root is read as an op, whatever its name. A missing Document
            // gives 0, missing XPath or Name give empty strings, Value stays null, and Xml takes
            // the first child element or an empty string.
            foreach (var x in xml.Root.Elements())
            {
                Ops.Add(new CfgRecordedOp
                {
                    Kind = (string)x.Attribute("Kind"),
                    Document = (int?)x.Attribute("Document") ?? 0,
                    XPath = (string)x.Attribute("XPath") ?? string.Empty,
                    Name = (string)x.Attribute("Name") ?? string.Empty,
                    Value = (string)x.Attribute("Value"),
                    Xml = x.Elements().Select(c => c.ToString()).FirstOrDefault() ?? string.Empty,
                });
            }
        }

        /// <summary>
        /// Does nothing, and raises no error, when no file name is set or the file does not exist.
        /// </summary>
        public void RemoveFile()
        {
            if (!string.IsNullOrEmpty(FileName) && File.Exists(FileName))
            {
                File.Delete(FileName);
            }
        }
    }

    internal sealed partial class CfgManager
    {
        /// <summary>
        /// An undo entry made of the apply and revert closures built by an edit method. Both act on
        /// the captured element and list objects, not on paths.
        /// </summary>
        private sealed class Step
        {
            public Action Apply, Revert;
        }

        /// <summary>
        /// Edit pushes onto _undo and clears _redo. Undo and Redo move the top step between the two
        /// stacks.
        /// </summary>
        private readonly Stack<Step> _undo = new Stack<Step>();
        private readonly Stack<Step> _redo = new Stack<Step>();
        public readonly List<CfgRecordingSet> RecordingSets = new List<CfgRecordingSet>();
        /// <summary>
        /// UndoRedoEnabled controls whether Edit pushes steps, LogEnabled whether it writes change
        /// entries, CommentEnabled whether AddComment works, and RecordingEnabled whether ops are
        /// built for recording sets.
        /// </summary>
        public bool UndoRedoEnabled, LogEnabled, CommentEnabled, RecordingEnabled;
        /// <summary>
        /// Both counters start at 1. ReadChanges raises them past the highest id it loads, so new
        /// ids never repeat loaded ones.
        /// </summary>
        private uint _nextChangeId = 1, _nextCommentId = 1;
        /// <summary>
        /// True only while Play runs, so replayed edits are not recorded again.
        /// </summary>
        private bool _playing;

        /// <summary>Texts of the change log (TextId → raw text with %n filling words).</summary>
        public static readonly Dictionary<uint, string> ChangeTexts = new Dictionary<uint, string>
        {
            { 1, "Element %1 added." },
            { 2, "Element %1 removed." },
            { 3, "Element %1 replaced by %2." },
            { 4, "Element %1 moved." },
            { 5, "Element %1 commented out: %2." },
            { 6, "Attribute %1 set to '%2'." },
            { 7, "Attribute %1 cleared." },
            { 8, "Meta data %1 changed." },
            { 9, "Text %1 set to '%2' (%3)." },
        };

        #region edit infrastructure

        /// <summary>
        /// Every undoable edit goes through here. The recorded op is built first, then apply runs,
        /// then the undo step, the log entry and the recording are stored, and the automatic passes
        /// run last. Because the source and filling-word callbacks run only after apply, they see
        /// the tree as it is after the edit.
        /// </summary>
        private void Edit(CfgDocument document, IDocumentChange.Type type, Func<CfgChangeSource> source, uint textId, Func<string[]> fillingWords, Action apply, Action revert, Func<CfgRecordedOp> op)
        {
            // op() runs only when recording is on, no replay is in progress, and at least one set
            // is recording. It runs before apply, so it describes the tree from before the edit.
            CfgRecordedOp recorded = RecordingEnabled && !_playing && RecordingSets.Any(s => s.Recording) ? op() : null;
            apply();
            Changed = true;
            if (UndoRedoEnabled)
            {
                // Redo re-runs this same apply delegate, so every apply closure must be able to
                // run again after its revert.
                _undo.Push(new Step { Apply = apply, Revert = revert });
                // A new edit drops the redo history.
                _redo.Clear();
            }
            // With a null document there is no log entry, and neither source() nor fillingWords()
            // is called.
            if (LogEnabled && document != null)
            {
                var change = new CfgDocumentChange { Mgr = this, Id = _nextChangeId++, DateTime = CfgNs.Now(), Type = type, TextId = textId, Source = source() };
                change.Source.Mgr = this;
                change.Source.Type = type;
                // A null word, such as the raw value when an attribute is cleared, is stored as an
                // empty string.
                change.FillingWords.AddRange(fillingWords().Select(w => w ?? string.Empty));
                document.Changes.Add(change);
            }
            if (recorded != null)
            {
                // A document that is not in Documents gives IndexOf -1, which is stored as 0.
                recorded.Document = Math.Max(0, Documents.IndexOf(document));
                foreach (var set in RecordingSets.Where(s => s.Recording))
                {
                    set.Ops.Add(recorded);
                }
            }
            // Runs after every edit, undo and redo, in this order: generate, resolve links,
            // validate, each only when its Auto flag is set.
            AfterEdit();
        }

        private void AfterEdit()
        {
            if (AutoGenerate)
            {
                Generate();
            }
            if (AutoResolveLinks)
            {
                ResolveLinks();
            }
            if (AutoValidate)
            {
                Validate();
            }
        }

        public bool CanUndo { get { return _undo.Count > 0; } }

        public bool CanRedo { get { return _redo.Count > 0; } }

        /// <summary>
        /// Undo reverts the last step and makes it redoable. It writes no log entry and records
        /// nothing, and existing log entries stay.
        /// </summary>
        public void Undo()
        {
            if (_undo.Count == 0)
            {
                return;
            }
            var step = _undo.Pop();
            step.Revert();
            _redo.Push(step);
            Changed = true;
            AfterEdit();
        }

        /// <summary>
        /// The mirror of Undo: it re-applies the last undone step and moves it back onto the undo
        /// stack.
        /// </summary>
        public void Redo()
        {
            if (_redo.Count == 0)
            {
                return;
            }
            var step = _redo.Pop();
            step.Apply();
            _undo.Push(step);
            Changed = true;
            AfterEdit();
        }

        /// <summary>
        /// A null element gives an empty path. SelectOne turns an empty path back into null when an
        /// op is replayed.
        /// </summary>
        private static string PathOf(CfgElement e)
        {
            return e == null ? string.Empty : CfgXPath.Absolute(e);
        }

        private static CfgChangeSource ElementSource(string xpath)
        {
            return new CfgChangeSource { OrgXPath = xpath };
        }

        #endregion

        #region element edits

        /// <summary>Inserts the element after previous (at the end when previous is null) below parent or as a root.</summary>
        public void InsertElement(CfgDocument document, CfgElement parent, CfgElement element, CfgElement previous, bool atEnd)
        {
            // Without a parent the element becomes a root of the document.
            var list = parent == null ? document.Roots : parent.Children;
            // Inserts after previous when previous is in the list, otherwise at the end (atEnd) or
            // at the front. For example, with [A,B,C], previous B gives 2, and a previous that is
            // not in the list gives 3 with atEnd and 0 without.
            int index = previous != null && list.Contains(previous) ? list.IndexOf(previous) + 1 : (atEnd ? list.Count : 0);
            // Taken before the edit, for the recorded op.
            string parentPath = PathOf(parent);
            // The source path is computed lazily, after apply, so the log shows the element's new
            // absolute path.
            Edit(document, IDocumentChange.Type.TypeElement, () => ElementSource(PathOf(element)), 1, () => new[] { element.Name },
                () =>
                {
                    element.Parent = parent;
                    CfgXml.SetDocument(element, document);
                    // Math.Min keeps the index in range if the list is shorter when the step is
                    // redone.
                    list.Insert(Math.Min(index, list.Count), element);
                },
                () => list.Remove(element),
                () => new CfgRecordedOp { Kind = "InsertElement", XPath = parentPath, Name = index.ToString(CultureInfo.InvariantCulture), Xml = CfgXml.ToXml(element, true, true).ToString() });
        }

        /// <summary>
        /// The element's place is taken from its current sibling list. An element not found in that
        /// list is left alone, with no log entry or undo step.
        /// </summary>
        public void RemoveElement(CfgElement element)
        {
            var document = element.Document;
            var list = element.Siblings;
            int index = list.IndexOf(element);
            if (index < 0)
            {
                return;
            }
            // The path is taken before removal, because it cannot be computed for a detached
            // element.
            string path = PathOf(element);
            Edit(document, IDocumentChange.Type.TypeElement, () => ElementSource(path), 2, () => new[] { element.Name },
                () => list.Remove(element),
                () => list.Insert(Math.Min(index, list.Count), element),
                () => new CfgRecordedOp { Kind = "RemoveElement", XPath = path });
        }

        /// <summary>Puts newElement in the place of oldElement (newElement leaves its own place first).</summary>
        public CfgElement ReplaceElement(CfgElement oldElement, CfgElement newElement)
        {
            var document = oldElement.Document;
            var list = oldElement.Siblings;
            var parent = oldElement.Parent;
            int index = list.IndexOf(oldElement);
            // An element with no document counts as detached: newIndex stays -1, so apply removes
            // it from nothing and revert puts it back nowhere.
            var newList = newElement.Document != null ? newElement.Siblings : null;
            int newIndex = newList == null ? -1 : newList.IndexOf(newElement);
            var newParent = newElement.Parent;
            var newDocument = newElement.Document;
            string path = PathOf(oldElement);
            Edit(document, IDocumentChange.Type.TypeElement, () => ElementSource(path), 3, () => new[] { oldElement.Name, newElement.Name },
                () =>
                {
                    if (newIndex >= 0)
                    {
                        newList.Remove(newElement);
                    }
                    // The slot is looked up again after newElement leaves its old list, because
                    // that list can be the same one. For example, in [N,O], removing N moves O
                    // from 1 to 0.
                    int at = list.IndexOf(oldElement);
                    list[at] = newElement;
                    newElement.Parent = parent;
                    CfgXml.SetDocument(newElement, document);
                },
                () =>
                {
                    // oldElement's Parent is never changed by apply, so putting it back in its
                    // slot is enough. newElement gets its former parent, document and index back.
                    list[list.IndexOf(newElement)] = oldElement;
                    newElement.Parent = newParent;
                    CfgXml.SetDocument(newElement, newDocument);
                    if (newIndex >= 0)
                    {
                        newList.Insert(Math.Min(newIndex, newList.Count), newElement);
                    }
                },
                () => new CfgRecordedOp { Kind = "ReplaceElement", XPath = path, Xml = CfgXml.ToXml(newElement, true, true).ToString() });
            return newElement;
        }

        /// <summary>Replaces the element by a new one of the appendable description; keepChildren copies the old children into it.</summary>
        public CfgElement ReplaceElement(CfgElement oldElement, CfgAppendable appendable, bool keepChildren)
        {
            if (oldElement == null || appendable == null || appendable.Element == null)
            {
                throw CfgError.Raise(this, CfgError.InvalidEdit, "ReplaceElement", "No element or element description is given.");
            }
            var element = CreateElement(oldElement.Parent, appendable.Element, appendable.NamedDefault);
            if (keepChildren)
            {
                CopyChildren(oldElement, element);
            }
            return ReplaceElement(oldElement, element);
        }

        /// <summary>Replaces an abstract element by one of a derived description, keeping its attributes and children.</summary>
        public CfgElement ReplaceAbstractElement(CfgElement abstractElement, CfgElementDescription description)
        {
            if (abstractElement == null || description == null || !description.IsDerivedFrom(abstractElement.LocalName))
            {
                throw CfgError.Raise(this, CfgError.InvalidEdit, "ReplaceAbstractElement", "The description '%1' is not derived from '%2'.",
                    description == null ? string.Empty : description.Name, abstractElement == null ? string.Empty : abstractElement.Name);
            }
            var element = CreateElement(abstractElement.Parent, description, null);
            // Only attributes with a raw value are copied. SetRawDirect bypasses Edit, so these
            // copies are not logged or recorded on their own.
            foreach (var a in abstractElement.Attributes.Where(a => a.Raw != null))
            {
                SetRawDirect(element, a.Name, a.Raw);
            }
            CopyChildren(abstractElement, element);
            return ReplaceElement(abstractElement, element);
        }

        /// <summary>
        /// Replaces any children that generation put into the target with deep copies of the
        /// source's children. The XML round trip leaves the originals with their old parent.
        /// </summary>
        private void CopyChildren(CfgElement from, CfgElement to)
        {
            to.Children.Clear();
            foreach (var child in from.Children)
            {
                // Each copy is built with the target's document and the target as its parent.
                to.Children.Add(CfgXml.FromXml(this, CfgXml.ToXml(child, true, true), to.Document, to));
            }
        }

        /// <summary>Drops the texts that no Nls attribute of the document names.</summary>
        public void RemoveUnusedNlsTexts(CfgDocument document)
        {
            var used = new HashSet<string>(document.AllElements().SelectMany(e => e.Attributes).Where(a => a.ValueType == ValueTypeEnum.NlsValue && a.Raw != null).Select(a => a.Raw));
            if (document.Nls.Texts.RemoveAll(t => !used.Contains(t.Id)) > 0)
            {
                Changed = true;
            }
        }

        /// <summary>Moves the element directly after newPrevious (to the first place of its list when newPrevious is null).</summary>
        public void MoveElement(CfgElement element, CfgElement newPrevious)
        {
            var document = element.Document;
            var oldList = element.Siblings;
            int oldIndex = oldList.IndexOf(element);
            var oldParent = element.Parent;
            var newList = newPrevious == null ? oldList : newPrevious.Siblings;
            var newParent = newPrevious == null ? oldParent : newPrevious.Parent;
            string path = PathOf(element);
            string previousPath = PathOf(newPrevious);
            Edit(document, IDocumentChange.Type.TypeElement, () => ElementSource(path), 4, () => new[] { element.Name },
                () =>
                {
                    // The element is removed before the target index is computed, so moves inside
                    // one list come out right. For example, moving A after B in [A,B,C] gives
                    // [B,C], B at 0, insert at 1, which is [B,A,C].
                    oldList.Remove(element);
                    newList.Insert(newPrevious == null ? 0 : newList.IndexOf(newPrevious) + 1, element);
                    element.Parent = newParent;
                },
                () =>
                {
                    newList.Remove(element);
                    oldList.Insert(Math.Min(oldIndex, oldList.Count), element);
                    element.Parent = oldParent;
                },
                () => new CfgRecordedOp { Kind = "MoveElement", XPath = path, Value = previousPath });
        }

        /// <summary>
        /// Does nothing when the flag already has the requested value, so no log entry or undo step
        /// is made.
        /// </summary>
        public void SetCommentedOut(CfgElement element, bool commentedOut)
        {
            bool old = element.CommentedOut;
            if (old == commentedOut)
            {
                return;
            }
            string path = PathOf(element);
            Edit(element.Document, IDocumentChange.Type.TypeElement, () => ElementSource(path), 5, () => new[] { element.Name, commentedOut ? "true" : "false" },
                () => element.CommentedOut = commentedOut,
                () => element.CommentedOut = old,
                () => new CfgRecordedOp { Kind = "CommentOut", XPath = path, Value = commentedOut ? "true" : "false" });
        }

        /// <summary>Sets (raw != null) or clears (raw == null) an attribute; a detached attribute joins its element.</summary>
        public CfgAttribute SetAttribute(CfgElement element, CfgAttribute attribute, string name, string raw)
        {
            var a = attribute ?? element.FindAttribute(name);
            // Checked by list membership, so an attribute object passed in but not yet attached
            // counts as new.
            bool existed = a != null && element.Attributes.Contains(a);
            if (a == null)
            {
                // A fresh attribute object; apply adds it to the element.
                a = new CfgAttribute(this, element, name, null);
            }
            string old = existed ? a.Raw : null;
            string path = PathOf(element);
            var target = a;
            // Text 7 logs a clear and text 6 logs a set. The logged value is the raw text.
            Edit(element.Document, IDocumentChange.Type.TypeAttribute, () => new CfgChangeSource { OrgXPath = path, Name = target.Name }, raw == null ? 7u : 6u, () => new[] { target.Name, raw },
                () =>
                {
                    if (!element.Attributes.Contains(target))
                    {
                        element.Attributes.Add(target);
                    }
                    target.Raw = raw;
                },
                () =>
                {
                    target.Raw = old;
                    if (!existed)
                    {
                        element.Attributes.Remove(target);
                    }
                },
                () => new CfgRecordedOp { Kind = raw == null ? "ClearAttribute" : "SetAttribute", XPath = path, Name = target.Name, Value = raw });
            // Returns the attribute object even when it was cleared.
            return a;
        }

        #endregion

        #region metadata and texts

        /// <summary>Runs a metadata change as one edit whose undo restores the element's metadata as before.</summary>
        public void EditMetaData(CfgElement element, CfgMetaData metaData, string itemName, Action change)
        {
            var before = SnapshotMeta(element);
            string path = PathOf(element);
            // A non-null itemName marks a change to one item rather than to the whole metadata.
            var type = itemName == null ? IDocumentChange.Type.TypeMetaData : IDocumentChange.Type.TypeMetaDataItem;
            change();
            var after = SnapshotMeta(element);
            Edit(element.Document, type, () => new CfgChangeSource { OrgXPath = path, Name = metaData.Name ?? string.Empty, Origin = metaData.Origin ?? string.Empty, ItemName = itemName ?? string.Empty }, 8, () => new[] { metaData.Name },
                () => RestoreMeta(element, after),
                () => RestoreMeta(element, before),
                () => new CfgRecordedOp { Kind = "MetaData", XPath = path, Xml = new XElement((XNamespace)CfgNs.Meta + "MetaDatas", element.MetaDatas.Select(CfgXml.MetaToXml)).ToString() });
        }

        /// <summary>
        /// Snapshots each metadata object together with its Name and Origin, and each item object
        /// with its Name and Value. Restoring reuses these same objects, so references that callers
        /// hold stay valid.
        /// </summary>
        private static List<Tuple<CfgMetaData, string, string, List<Tuple<CfgMetaDataItem, string, string>>>> SnapshotMeta(CfgElement element)
        {
            return element.MetaDatas.Select(m => Tuple.Create(m, m.Name, m.Origin, m.Items.Select(i => Tuple.Create(i, i.Name, i.Value)).ToList())).ToList();
        }

        private static void RestoreMeta(CfgElement element, List<Tuple<CfgMetaData, string, string, List<Tuple<CfgMetaDataItem, string, string>>>> state)
        {
            // Rebuilds the list in snapshot order. Metadata or items removed by the change come
            // back, and ones it added are dropped.
            element.MetaDatas.Clear();
            foreach (var m in state)
            {
                m.Item1.Name = m.Item2;
                m.Item1.Origin = m.Item3;
                m.Item1.Items.Clear();
                foreach (var i in m.Item4)
                {
                    i.Item1.Name = i.Item2;
                    i.Item1.Value = i.Item3;
                    m.Item1.Items.Add(i.Item1);
                }
                element.MetaDatas.Add(m.Item1);
            }
        }

        /// <summary>Sets one language of a text (creating the text when needed).</summary>
        public CfgNlsText SetText(CfgNls nls, CfgNlsText text, string language, string id, string value)
        {
            // An empty or null language means the main language.
            string lang = string.IsNullOrEmpty(language) ? nls.MainLanguage : language;
            bool created = text == null;
            if (created)
            {
                text = nls.Create(lang, id, value);
                // The new text is taken out of Texts again so that only the edit's apply adds it.
                // This lets undo and redo control whether it is present.
                nls.Texts.Remove(text);
            }
            var target = text;
            string old = null;
            // Tells whether this language already had a value, which decides what revert does.
            bool had = !created && target.Values.TryGetValue(lang, out old);
            Edit(nls.Document, IDocumentChange.Type.TypeNlsText, () => new CfgChangeSource { Id = target.Id }, 9, () => new[] { target.Id, value, lang },
                () =>
                {
                    if (!nls.Texts.Contains(target))
                    {
                        nls.Texts.Add(target);
                    }
                    nls.AddLanguage(lang);
                    // A null value is stored as an empty string.
                    target.Values[lang] = value ?? string.Empty;
                },
                () =>
                {
                    // Undo removes a text this call created, puts back an earlier value, or drops
                    // a language value that did not exist before.
                    if (created)
                    {
                        nls.Texts.Remove(target);
                    }
                    else if (had)
                    {
                        target.Values[lang] = old;
                    }
                    else
                    {
                        target.Values.Remove(lang);
                    }
                },
                () => new CfgRecordedOp { Kind = "NlsText", XPath = lang, Name = target.Id, Value = value });
            return target;
        }

        #endregion

        #region change log and comments

        /// <summary>
        /// Clears every document's log without undo, and leaves the id counters and Changed as they
        /// are.
        /// </summary>
        public void RemoveAllChanges()
        {
            foreach (var document in Documents)
            {
                document.Changes.Clear();
            }
        }

        public void RemoveAllComments()
        {
            foreach (var document in Documents)
            {
                document.Comments.Clear();
            }
        }

        /// <summary>
        /// Silently does nothing when comments are disabled. The change ids are copied without a
        /// check, and a null sequence makes AddRange throw.
        /// </summary>
        public void AddComment(CfgDocument document, IEnumerable<uint> changeIds, string user, string text)
        {
            if (!CommentEnabled)
            {
                return;
            }
            var comment = new CfgDocumentComment { Mgr = this, Id = _nextCommentId++, User = user, Text = text, Created = CfgNs.Now() };
            comment.Modified = comment.Created;
            comment.ChangeIds.AddRange(changeIds);
            document.Comments.Add(comment);
            Changed = true;
        }

        /// <summary>
        /// Writes one DocumentChanges block per document, changes first and then comments. Type is
        /// written by enum name so ReadChanges can parse it back, and ChangeIds are space-separated
        /// invariant numbers.
        /// </summary>
        private XElement ChangesToXml(CfgDocument document)
        {
            XNamespace dc = CfgNs.Dc;
            return new XElement(dc + "DocumentChanges",
                document.Changes.Select(c => new XElement(dc + "Change",
                    new XAttribute("Id", c.Id), new XAttribute("DateTime", c.DateTime), new XAttribute("Type", c.Type.ToString()), new XAttribute("TextId", c.TextId),
                    c.FillingWords.Select(w => new XElement(dc + "FillingWord", w)),
                    new XElement(dc + "Source", new XAttribute("OrgXPath", c.Source.OrgXPath), new XAttribute("Name", c.Source.Name), new XAttribute("Origin", c.Source.Origin),
                        new XAttribute("ItemName", c.Source.ItemName), new XAttribute("Id", c.Source.Id)))),
                document.Comments.Select(c => new XElement(dc + "Comment",
                    new XAttribute("Id", c.Id), new XAttribute("User", c.User ?? string.Empty), new XAttribute("Text", c.Text ?? string.Empty),
                    new XAttribute("Created", c.Created), new XAttribute("Modified", c.Modified),
                    new XAttribute("ChangeIds", string.Join(" ", c.ChangeIds.Select(i => i.ToString(CultureInfo.InvariantCulture)))))));
        }

        /// <summary>
        /// Appends to the document's existing lists rather than replacing them. A missing or
        /// unknown Type makes Enum.Parse throw, and the explicit uint casts throw when Id or TextId
        /// is missing.
        /// </summary>
        private void ReadChanges(CfgDocument document, XElement block)
        {
            XNamespace dc = CfgNs.Dc;
            foreach (var x in block.Elements(dc + "Change"))
            {
                var type = (IDocumentChange.Type)Enum.Parse(typeof(IDocumentChange.Type), (string)x.Attribute("Type"));
                // A missing Source element is replaced by an empty one, so all its fields read as
                // empty strings.
                var s = x.Element(dc + "Source") ?? new XElement("Source");
                var change = new CfgDocumentChange
                {
                    Mgr = this, Id = (uint)x.Attribute("Id"), DateTime = (string)x.Attribute("DateTime"), Type = type, TextId = (uint)x.Attribute("TextId"),
                    Source = new CfgChangeSource { Mgr = this, Type = type, OrgXPath = (string)s.Attribute("OrgXPath") ?? string.Empty, Name = (string)s.Attribute("Name") ?? string.Empty, Origin = (string)s.Attribute("Origin") ?? string.Empty, ItemName = (string)s.Attribute("ItemName") ?? string.Empty, Id = (string)s.Attribute("Id") ?? string.Empty },
                };
                change.FillingWords.AddRange(x.Elements(dc + "FillingWord").Select(w => w.Value));
                document.Changes.Add(change);
                // Keeps new ids above all loaded ones. For example, with the counter at 1, reading
                // ids 3 and 7 leaves it at 8.
                _nextChangeId = Math.Max(_nextChangeId, change.Id + 1);
            }
            foreach (var x in block.Elements(dc + "Comment"))
            {
                var comment = new CfgDocumentComment { Mgr = this, Id = (uint)x.Attribute("Id"), User = (string)x.Attribute("User"), Text = (string)x.Attribute("Text"), Created = (string)x.Attribute("Created"), Modified = (string)x.Attribute("Modified") };
                // Empty parts are dropped, so a missing attribute gives no ids and "4  9" gives 4
                // and 9.
                comment.ChangeIds.AddRange(((string)x.Attribute("ChangeIds") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(i => uint.Parse(i, CultureInfo.InvariantCulture)));
                document.Comments.Add(comment);
                _nextCommentId = Math.Max(_nextCommentId, comment.Id + 1);
            }
        }

        #endregion

        #region recording

        /// <summary>
        /// The new set is not recording and has no file. Edit also needs RecordingEnabled before it
        /// adds ops to the set.
        /// </summary>
        public CfgRecordingSet CreateRecordingSet()
        {
            var set = new CfgRecordingSet { Mgr = this };
            RecordingSets.Add(set);
            return set;
        }

        /// <summary>Re-applies the recorded edits to this manager's documents.</summary>
        public void Play(CfgRecordingSet set)
        {
            _playing = true;
            try
            {
                // Iterates over a copy of Ops. Replayed edits still go through Edit, so they are
                // undoable, logged and followed by AfterEdit.
                foreach (var op in set.Ops.ToList())
                {
                    Apply(op);
                }
            }
            finally
            {
                // Reset even when an op throws. Ops applied before the failure stay applied.
                _playing = false;
            }
        }

        private CfgElement SelectOne(CfgDocument document, string xpath)
        {
            // An empty path gives null. Otherwise the first element match is taken and non-element
            // results are ignored.
            return xpath.Length == 0 ? null : CfgXPath.Select(this, document, null, xpath).OfType<CfgElement>().FirstOrDefault();
        }

        private void Apply(CfgRecordedOp op)
        {
            // Ops for document indexes beyond Documents are skipped.
            if (op.Document >= Documents.Count)
            {
                return;
            }
            var document = Documents[op.Document];
            // NlsText ops keep a language in XPath, so no element is looked up for them. For the
            // other kinds, a path that matches nothing makes the case do nothing.
            var element = op.Kind == "NlsText" ? null : SelectOne(document, op.XPath);
            switch (op.Kind)
            {
                case "InsertElement":
                    {
                        var list = element == null ? document.Roots : element.Children;
                        int index = int.Parse(op.Name, CultureInfo.InvariantCulture);
                        var inserted = CfgXml.FromXml(this, XElement.Parse(op.Xml), document, element);
                        // Turns the recorded index back into previous and atEnd. With three
                        // children, 2 gives previous list[1] and an insert at 2, 0 gives the
                        // front, and 5 gives no previous but atEnd, so the end.
                        InsertElement(document, element, inserted, index > 0 && index <= list.Count ? list[index - 1] : null, index > 0);
                    }
                    break;
                case "RemoveElement":
                    if (element != null)
                    {
                        RemoveElement(element);
                    }
                    break;
                case "ReplaceElement":
                    if (element != null)
                    {
                        // The replacement is built detached, so the edit has no former place of
                        // its own to remove or restore.
                        ReplaceElement(element, CfgXml.FromXml(this, XElement.Parse(op.Xml), null, null));
                    }
                    break;
                case "MoveElement":
                    if (element != null)
                    {
                        // An empty previous path selects nothing, which moves the element to the
                        // front.
                        MoveElement(element, SelectOne(document, op.Value ?? string.Empty));
                    }
                    break;
                case "CommentOut":
                    if (element != null)
                    {
                        // Only the exact string "true" comments the element out; any other value
                        // comments it back in.
                        SetCommentedOut(element, op.Value == "true");
                    }
                    break;
                case "SetAttribute":
                case "ClearAttribute":
                    if (element != null)
                    {
                        SetAttribute(element, null, op.Name, op.Kind == "SetAttribute" ? op.Value : null);
                    }
                    break;
                case "MetaData":
                    if (element != null)
                    {
                        // Each child of the recorded MetaDatas block becomes a metadata object of
                        // this element. The whole list is then replaced inside one EditMetaData,
                        // and the first entry, or an empty one, names the log entry.
                        var metaDatas = XElement.Parse(op.Xml).Elements().Select(x => CfgXml.MetaFromXml(this, element, x)).ToList();
                        EditMetaData(element, metaDatas.FirstOrDefault() ?? new CfgMetaData(), null, () =>
                        {
                            element.MetaDatas.Clear();
                            element.MetaDatas.AddRange(metaDatas);
                        });
                    }
                    break;
                case "NlsText":
                    // An unknown text id gives null, so SetText creates the text.
                    SetText(document.Nls, document.Nls.Find(op.Name), op.XPath, op.Name, op.Value);
                    break;
            }
        }

        #endregion

        #region appendable descriptions

        /// <summary>What may be added below parent (or as a root when parent is null).</summary>
        public List<CfgAppendable> Appendables(CfgDocument document, CfgElement parent, bool resolveAbstract, bool minMaxCheck)
        {
            var result = new List<CfgAppendable>();
            List<CfgChildElementDescription> childDescriptions;
            if (parent == null)
            {
                var description = DescriptionOf(document);
                childDescriptions = description == null ? new List<CfgChildElementDescription>() : description.Children;
            }
            else
            {
                childDescriptions = parent.Description == null ? new List<CfgChildElementDescription>() : parent.Description.Children;
            }
            var children = parent == null ? document.Roots : parent.Children;
            foreach (var cd in childDescriptions)
            {
                // Skips a child description once its active matching children reach MaxOccurs. For
                // example, MaxOccurs 1 with one matching child is skipped, and a commented-out
                // match does not count. Unbounded is never skipped.
                if (minMaxCheck && cd.MaxOccurs != CfgChildElementDescription.Unbounded && children.Count(c => !c.CommentedOut && Matches(c, cd)) >= cd.MaxOccurs)
                {
                    continue;
                }
                // Child descriptions whose names are unknown are not offered.
                var ed = FindElementDescription(cd.Name);
                if (ed == null)
                {
                    continue;
                }
                // An abstract description is replaced by its non-abstract derived descriptions
                // only when resolveAbstract is set. Otherwise it is offered as it is.
                var candidates = ed.InsertCategory == IElementDescription.InsertCategory.INSERTCATEGORY_ABSTRACT && resolveAbstract
                    ? ed.Derived().Where(d => d.InsertCategory != IElementDescription.InsertCategory.INSERTCATEGORY_ABSTRACT).ToList()
                    : new List<CfgElementDescription> { ed };
                foreach (var candidate in candidates.Where(c => c.InsertCategory != IElementDescription.InsertCategory.INSERTCATEGORY_NOTINSERTABLE))
                {
                    if (candidate.InsertCategory == IElementDescription.InsertCategory.INSERTCATEGORY_TRANSPARENT)
                    {
                        // A transparent element is looked through: its own children are offered and land in it.
                        foreach (var inner in candidate.Children.Select(c => FindElementDescription(c.Name)).Where(c => c != null && c.InsertCategory != IElementDescription.InsertCategory.INSERTCATEGORY_NOTINSERTABLE))
                        {
                            // Named defaults are not offered for these looked-through children.
                            result.Add(new CfgAppendable { Mgr = this, Element = inner, Via = candidate });
                        }
                        continue;
                    }
                    result.Add(new CfgAppendable { Mgr = this, Element = candidate });
                    // One plain entry plus one entry per named default. For example, two named
                    // defaults give three entries for the candidate.
                    result.AddRange(cd.NamedDefaults.Select(n => new CfgAppendable { Mgr = this, Element = candidate, NamedDefault = n }));
                }
            }
            return result;
        }

        /// <summary>Creates and inserts an element of the appendable description.</summary>
        public CfgElement AddElement(CfgDocument document, CfgElement parent, CfgAppendable appendable, CfgElement previous, bool atEnd)
        {
            if (appendable == null || appendable.Element == null)
            {
                throw CfgError.Raise(this, CfgError.InvalidEdit, "AddElement", "No element description is given.");
            }
            if (appendable.Via != null)
            {
                // Reuses the first existing container child with the Via name. Otherwise it
                // creates one at the end, as a separate undo step.
                var container = (parent == null ? document.Roots : parent.Children).FirstOrDefault(c => c.LocalName == appendable.Via.Name);
                if (container == null)
                {
                    container = NewChild(parent, appendable.Via.Name);
                    InsertElement(document, parent, container, null, true);
                }
                parent = container;
                // An anchor outside the container cannot be used, so the element is placed by
                // atEnd alone.
                if (previous != null && previous.Parent != container)
                {
                    previous = null;
                }
            }
            var element = CreateElement(parent, appendable.Element, appendable.NamedDefault);
            InsertElement(document, parent, element, previous, atEnd);
            return element;
        }

        /// <summary>
        /// Builds an element but does not insert it and does not go through Edit. Named-default
        /// values are set raw, then its defaults are added, and generation runs last.
        /// </summary>
        public CfgElement CreateElement(CfgElement parent, CfgElementDescription description, CfgNamedDefaultElementDescription namedDefault)
        {
            var element = NewChild(parent, description.Name);
            if (namedDefault != null)
            {
                foreach (var v in namedDefault.Values)
                {
                    SetRawDirect(element, v.Name, v.Value);
                }
                AddDefaults(element, namedDefault.Defaults);
            }
            GenerateElement(element);
            return element;
        }

        #endregion

        #region copy and paste

        /// <summary>
        /// Stores each element as an XML string, so the part does not change with later edits of
        /// the tree.
        /// </summary>
        public CfgDocumentPart Copy(IEnumerable<CfgElement> elements)
        {
            var part = new CfgDocumentPart { Mgr = this };
            part.Elements.AddRange(elements.Select(e => CfgXml.ToXml(e, true, true).ToString()));
            return part;
        }

        public CfgDocumentPart Cut(IEnumerable<CfgElement> elements)
        {
            // The elements are listed before removal, so a sequence over the live tree is not
            // changed while it is read. Every removal is its own undo step.
            var list = elements.ToList();
            var part = Copy(list);
            foreach (var e in list)
            {
                RemoveElement(e);
            }
            return part;
        }

        /// <summary>
        /// Create checks that the root is pd:DocumentPart before any element is taken.
        /// </summary>
        public CfgDocumentPart FromXml(string xml)
        {
            var part = new CfgDocumentPart { Mgr = this };
            part.Create(this, xml);
            return part;
        }

        /// <summary>Inserts copies of the part's elements after previous (at the end when null) and returns them.</summary>
        public List<CfgElement> Paste(CfgDocument document, CfgElement parent, CfgDocumentPart part, CfgElement previous)
        {
            var result = new List<CfgElement>();
            // Decided once from the caller's anchor. With no anchor, every pasted element goes to
            // the end, in order.
            bool atEnd = previous == null;
            foreach (var xml in part.Elements)
            {
                // Each paste parses a fresh element, so pasting one part twice gives distinct
                // elements.
                var element = CfgXml.FromXml(this, XElement.Parse(xml), document, parent);
                InsertElement(document, parent, element, previous, atEnd);
                // The anchor moves forward to keep the part's order. For example, pasting [X,Y]
                // after B in [A,B,C] gives [A,B,X,Y,C].
                previous = element;
                result.Add(element);
            }
            return result;
        }

        #endregion

        #region NLS checks

        /// <summary>
        /// Error ids used by CheckNlsTexts for its three kinds of finding.
        /// </summary>
        public const uint NlsMissingTranslation = 200;
        public const uint NlsUnknownText = 201;
        public const uint NlsUnknownEnumText = 202;

        /// <summary>One error per text without a text in a language (while translatable), per Nls attribute with an unknown text id, per enum value with an unknown text id.</summary>
        public List<CfgNlsTextError> CheckNlsTexts()
        {
            var result = new List<CfgNlsTextError>();
            foreach (var document in Documents)
            {
                foreach (var text in document.Nls.Texts)
                {
                    // Only texts marked Translate are checked, and each document language with a
                    // null or empty value gives one error.
                    foreach (var language in document.Nls.Languages.Where(l => text.Translate && string.IsNullOrEmpty(text.Get(l))))
                    {
                        result.Add(NlsError(text.Id, NlsMissingTranslation, "The text '%1' has no '%2' translation.", text.Id, language));
                    }
                }
                foreach (var a in document.AllElements().SelectMany(e => e.Attributes).Where(a => a.ValueType == ValueTypeEnum.NlsValue && a.Raw != null && document.Nls.Find(a.Raw) == null))
                {
                    // The source of this error is the attribute's absolute path.
                    result.Add(NlsError(CfgXPath.Absolute(a), NlsUnknownText, "The attribute '%1' refers to the unknown text '%2'.", a.Name, a.Raw));
                }
            }
            foreach (var description in Descriptions)
            {
                foreach (var type in description.EnumTypes)
                {
                    // An enum value that names a text which does not resolve is reported with the
                    // source "type/value".
                    foreach (var value in type.Values.Where(v => !string.IsNullOrEmpty(v.NlsValue) && v.ResolvedNlsValue == null))
                    {
                        result.Add(NlsError(type.Name + "/" + value.Value, NlsUnknownEnumText, "The enum value '%1' refers to the unknown text '%2'.", value.Value, value.NlsValue));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Every NLS finding is a warning-category error paired with its source string.
        /// </summary>
        private CfgNlsTextError NlsError(string source, uint id, string rawText, params string[] fillingWords)
        {
            var error = new CfgError(id, "CheckNlsTexts", rawText, fillingWords) { Mgr = this, Category = IError.ErrorCategory.Warning };
            return new CfgNlsTextError { Mgr = this, Source = source, Error = error };
        }

        #endregion
    }

    internal static class CfgDocumentPartExtensions
    {
        /// <summary>
        /// The pd namespace, used both for reading and for writing document parts.
        /// </summary>
        private static readonly XNamespace _Pd = CfgNs.Pd;

        /// <summary>Fills the part from its XML form (a pd:DocumentPart root holding the elements).</summary>
        public static void Create(this CfgDocumentPart part, CfgManager manager, string xml)
        {
            XElement root;
            try
            {
                root = XElement.Parse(xml ?? string.Empty);
            }
            catch (XmlException ex)
            {
                throw CfgError.Raise(manager, CfgError.BadDocumentPart, "FromXml", "The document part is not well-formed: %1", ex.Message);
            }
            if (root.Name != _Pd + "DocumentPart")
            {
                throw CfgError.Raise(manager, CfgError.BadDocumentPart, "FromXml", "The XML is no document part (root '%1').", root.Name.LocalName);
            }
            part.Elements.Clear();
            part.Elements.AddRange(root.Elements().Select(e => e.ToString()));
        }

        public static string ToXml(this CfgDocumentPart part)
        {
            // Declares the pd prefix on the root and parses each stored string back into a child
            // element.
            return new XElement(_Pd + "DocumentPart", new XAttribute(XNamespace.Xmlns + "pd", CfgNs.Pd), part.Elements.Select(XElement.Parse)).ToString();
        }
    }
}
