/*
 * Exercises the configuration wrapper end to end through a Fixture that supplies a document
 * manager, a folder for files and, depending on its arguments, a loaded document description and
 * an imported starting document. Each test drives the manager along an ordered path: read or
 * import, then generate, validate, edit, write, and read back with a second manager from
 * NewManager. It checks both the in-memory tree and the standard XML export. Because one manager
 * writes a file and another reads it, the round trips show what survives persistence. The Machine
 * constant is the shared starting tree for the editing tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using MiveTra.RenneTo.Config.DotNetWrapper;
using Xunit;

namespace MiveTra.RenneTo.Config.DotNetWrapper.Tests
{
    public class ConfigEngineTests
    {
        /// <summary>
        /// Root Machine with five attributes and two Axis children. The Id values X and Y are what
        /// the later XPath, paste and link checks look for, and Speed, Count, Active and Color come
        /// back as double, long, bool and enum attributes.
        /// </summary>
        private const string Machine = "<Machine Name='M1' Speed='2' Count='3' Active='true' Color='Red'><Axis Id='X'/><Axis Id='Y'/></Machine>";

        // the XmlHelper.LoadFile path: Read, Validate, Valid, export.
        [Fact]
        public void ReadsValidatesAndExportsAFileWithoutDescriptions()
        {
            using (var f = new Fixture(false))
            {
                // Mode and MachineNumber are never declared anywhere in this test, yet validation
                // still ends Valid and both values reach the export unchanged.
                File.WriteAllText(f.File("cfg.xml"), "<Config Mode='1'><Global MachineNumber='4711'/><Item>abc</Item></Config>");
                f.Manager.FileName = f.File("cfg.xml");
                f.Manager.Read();
                f.Manager.Validate();

                Assert.Equal(ValidationState.Valid, f.Manager.ValidationState);
                Assert.Empty(f.Manager.FindValidationsByValidationState(ValidationState.Invalid));
                var xml = new XmlDocument();
                xml.LoadXml(f.Manager.ExportToStandardXml(false));
                Assert.Equal("Config", xml.DocumentElement.Name);
                Assert.Equal("4711", xml.SelectSingleNode("/Config/Global/@MachineNumber").Value);
                Assert.Equal("abc", xml.SelectSingleNode("/Config/Item").InnerText);
                // The export appends an xliff element as the root's last child even though no NLS
                // text was created.
                Assert.Equal("xliff", xml.DocumentElement.LastChild.LocalName);
                // Elements report OkState, which is a separate value from the document-level
                // Valid.
                Assert.Equal(ValidationState.OkState, f.Root.ChildElements.First().ValidationState);
            }
        }

        // the XmlHelper.SaveFile path: description, import of serializer output, generate, write, read back.
        [Fact]
        public void ImportsGeneratesWritesAndReadsBack()
        {
            using (var f = new Fixture())
            {
                // The input mimics serializer output, with an XML declaration claiming utf-16 and
                // an xsi:type on the root; both must be accepted.
                f.Manager.ImportFromStandardXml("<?xml version=\"1.0\" encoding=\"utf-16\"?><Machine xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='x' Name='M1'/>");
                // The import carried only Name, so Generate is what supplies the Speed value of
                // 1.5 and the two child elements asserted after reading back.
                f.Manager.Generate();
                f.Manager.IncludeDocumentDescriptionsInFile = true;
                f.Manager.FileName = f.File("cfg.xml");
                f.Manager.Write();

                var back = f.NewManager();
                back.FileName = f.File("cfg.xml");
                back.Read();
                back.Validate();
                Assert.Equal(ValidationState.Valid, back.ValidationState);
                var root = back.Documents.Single().RootElements.Single();
                Assert.Equal("1.5", root.GetAttribute("Speed").RawValueAsString);
                Assert.Equal(2, root.ChildElements.Count());
                // xsi:type is not kept as an ordinary attribute named type, yet the export below
                // restores it in the XMLSchema-instance namespace.
                Assert.Null(root.GetAttribute("type"));
                var export = new XmlDocument();
                export.LoadXml(back.ExportToStandardXml(false));
                Assert.Equal("x", export.DocumentElement.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance"));
                Assert.Single(back.DocumentDescriptions);
            }
        }

        // errors raised by the engine.
        [Fact]
        public void RaisesConfigExceptionsWithErrors()
        {
            using (var f = new Fixture(false))
            {
                f.Manager.FileName = f.File("missing.xml");
                // A missing file must raise a ConfigException carrying exactly one error with id
                // 100. Its message names the file, InternalError contains the id, and ToString
                // starts with it.
                var missing = Assert.ThrowsAny<ConfigException>(() => f.Manager.Read());
                var error = missing.Errors.Single();
                Assert.Equal(100u, error.Id);
                Assert.Contains("missing.xml", missing.Message);
                Assert.Contains("Id: 100", missing.InternalError);
                Assert.StartsWith("100: ", missing.ToString());
                Assert.NotNull(missing.DocumentManager);

                // An unclosed root is malformed XML and gives 101. A description string rooted at
                // Other gives 102, and part XML rooted at NoPart gives 103; each fails with its
                // own single error.
                File.WriteAllText(f.File("bad.xml"), "<Config>");
                f.Manager.FileName = f.File("bad.xml");
                Assert.Equal(101u, Assert.ThrowsAny<ConfigException>(() => f.Manager.Read()).Errors.Single().Id);
                Assert.Equal(102u, Assert.ThrowsAny<ConfigException>(() => f.Manager.AddDocumentDescriptionFromXmlString("<Other/>")).Errors.Single().Id);
                Assert.Equal(103u, Assert.ThrowsAny<ConfigException>(() => f.Manager.FromXml("<NoPart/>")).Errors.Single().Id);
            }
        }

        // tree editing through appendable descriptions.
        [Fact]
        public void EditsTheTree()
        {
            using (var f = new Fixture(true, Machine))
            {
                var root = f.Root;
                // With the default argument only insertable descriptions are offered, in the order
                // Axis, Drill, Saw. Tool, whose InsertCategory is Abstract, is left out.
                var names = root.GetAppendableElementDescriptions().Select(a => a.ElementDescription.Name).ToList();
                Assert.Equal(new[] { "Axis", "Drill", "Saw" }, names);
                Assert.DoesNotContain("Tool", names);

                var firstAxis = root.ChildElements.First();
                // The second argument is the sibling to insert after, so Saw lands between the two
                // Axis elements.
                var saw = root.AddElement(root.GetAppendableElementDescriptions().Single(a => a.ElementDescription.Name == "Saw"), firstAxis);
                Assert.Equal(new[] { "Axis", "Saw", "Axis" }, root.ChildElements.Select(c => c.Name));
                Assert.Equal("Axis", saw.PreviousSiblingElement.Name);

                // MoveElement places saw after the given element, here the last Axis, making it
                // the final child.
                root.MoveElement(saw, root.ChildElements.Last());
                Assert.Equal("Saw", root.ChildElements.Last().Name);

                // Passing false also lists abstract descriptions, which is how Tool can be added
                // at all. Tool is then swapped for Drill, which derives from it, under the same
                // parent.
                var tool = root.AddElement(root.GetAppendableElementDescriptions(false).Single(a => a.ElementDescription.Name == "Tool"));
                var drillDescription = f.Manager.DocumentDescriptions.Single().ElementDescriptions.Single(d => d.Name == "Drill");
                var drill = root.ReplaceAbstractElement(tool, drillDescription);
                Assert.Equal("Drill", drill.Name);
                Assert.Equal(root.Name, drill.ParentElement.Name);
                var axisDescription = f.Manager.DocumentDescriptions.Single().ElementDescriptions.Single(d => d.Name == "Axis");
                // Replacing Drill with Axis, which does not derive from Tool, must fail with a
                // ConfigException.
                Assert.ThrowsAny<ConfigException>(() => root.ReplaceAbstractElement(drill, axisDescription));

                root.RemoveElement(saw);
                // Commented-out elements stay in ChildElements, as the final order shows, but the
                // export omits them unless its argument is true.
                f.Document.SetCommentedOutFromDocument(new[] { drill }, true);
                Assert.True(drill.CommentedOut);
                Assert.DoesNotContain("Drill", f.Manager.ExportToStandardXml(false));
                Assert.Contains("Drill", f.Manager.ExportToStandardXml(true));
                Assert.Equal(new[] { "Axis", "Axis", "Drill" }, root.ChildElements.Select(c => c.Name));
            }
        }

        // typed attributes by value type.
        [Fact]
        public void GetsAndSetsTypedValues()
        {
            using (var f = new Fixture(true, Machine))
            {
                var root = f.Root;
                // Setting 2.5 must write the raw string 2.5 with a dot. Count and Active read back
                // as long 3 and bool true from the Machine raw values.
                var speed = Assert.IsAssignableFrom<IDoubleAttribute>(root.GetAttribute("Speed"));
                speed.Value = 2.5;
                Assert.Equal("2.5", speed.RawValueAsString);
                Assert.Equal(3, Assert.IsAssignableFrom<ILongAttribute>(root.GetAttribute("Count")).Value);
                Assert.True(Assert.IsAssignableFrom<IBoolAttribute>(root.GetAttribute("Active")).Value);

                // The enum's NLS text for Red is Red colour. Assigning the last value description
                // writes its raw value, Blue.
                var color = Assert.IsAssignableFrom<IEnumAttribute>(root.GetAttribute("Color"));
                Assert.Equal("Red colour", color.NlsValue.Text);
                color.Value = color.EnumTypeDescription.EnumTypeValueDescriptions.Last();
                Assert.Equal("Blue", color.RawValueAsString);

                // An attribute name with no description yields an INotDefinedAttribute whose Value
                // is just the raw string.
                var unknown = Assert.IsAssignableFrom<INotDefinedAttribute>(root.SetAttributeRawValue("Extra", "x"));
                Assert.Equal("x", unknown.Value);

                // Generate is what assigns Index attributes; the second Axis ends up with 1.
                f.Manager.Generate();
                var index = Assert.IsAssignableFrom<IIndexAttribute>(root.ChildElements.Last().GetAttribute("Index"));
                Assert.Equal(1u, index.Value);

                // Two Slot attributes cannot hold the same value: copying S1 onto the other
                // throws. Clearing slot0 removes that attribute entirely and lists S1 among
                // slot1's free values.
                var slot0 = Assert.IsAssignableFrom<ISetAttribute>(root.ChildElements.First().SetAttributeRawValue("Slot", "S1"));
                var slot1 = Assert.IsAssignableFrom<ISetAttribute>(root.ChildElements.Last().SetAttributeRawValue("Slot", "S2"));
                Assert.ThrowsAny<ConfigException>(() => slot1.Value = slot0.Value);
                slot0.Clear();
                Assert.Null(root.ChildElements.First().GetAttribute("Slot"));
                Assert.Equal("S1", slot1.FreeSetValues.Single().Value);

                // The parser comparison must treat these two formulas as equal despite different
                // spacing, 2 versus 2.0 and spaced parentheses.
                var calc = Assert.IsAssignableFrom<IFormulaAttribute>(root.SetAttributeRawValue("Calc", "a+ 2*(b)"));
                var other = Assert.IsAssignableFrom<IFormulaAttribute>(root.ChildElements.First().SetAttributeRawValue("Calc", "x"));
                other.Value = "a +2.0 * ( b )";
                Assert.True(calc.CompareFormulasUsingParser(other));
            }
        }

        // description queries.
        [Fact]
        public void AnswersDescriptionQueries()
        {
            using (var f = new Fixture())
            {
                var description = f.Manager.DocumentDescriptions.Single();
                // Version, root node name, element comment, and the value, validation and
                // attribute types all come straight from the loaded description.
                Assert.Equal("1.2.3.4", description.GlobalDescription.Version.ToString());
                Assert.Equal("Machine", description.GlobalDescription.RootNode);
                var machine = description.ElementDescriptions.First();
                Assert.Equal("the machine", machine.Comment);
                var speed = machine.AttributeDescriptions.Single(a => a.Name == "Speed");
                Assert.Equal(ValueTypeEnum.DoubleValue, speed.ValueType);
                Assert.Equal(ValidationTypeEnum.Minmax, speed.ValidationType);
                Assert.Equal(AttributeTypeEnum.Optional, speed.AttributeType);
                Assert.Equal(AttributeTypeEnum.Required, machine.AttributeDescriptions.First().AttributeType);
                var tool = machine.ChildElementDescriptions.Single(c => c.Name == "Tool");
                // Tool's MaxOccurs equals the unbounded marker exposed by the same description.
                Assert.Equal(tool.MaxOccursUnbounded, tool.MaxOccurs);
                // The first child description declares two default elements, matching the two
                // children Generate produced in the import test.
                Assert.Equal(2u, machine.ChildElementDescriptions.First().DefaultElementDescriptions.Single().Amount);
                var drill = description.ElementDescriptions.Single(d => d.Name == "Drill");
                Assert.True(drill.IsDerivedFrom("Tool"));
                Assert.False(drill.IsDerivedFrom("Axis"));
                Assert.Equal(InsertCategoryEnum.Abstract, description.ElementDescriptions.Single(d => d.Name == "Tool").InsertCategory);
                Assert.Equal(new[] { "Red", "Blue" }, description.EnumTypeDescriptions.First().EnumTypeValueDescriptions.Select(v => v.Value));
                // Removing the only description leaves the manager with none.
                f.Manager.RemoveDocumentDescription(description);
                Assert.Empty(f.Manager.DocumentDescriptions);
            }
        }

        // XPath selection and XPath creation.
        [Fact]
        public void SelectsByXPath()
        {
            using (var f = new Fixture(true, Machine))
            {
                // CreateAbsoluteXPath uses positional steps, so selecting with its result returns
                // the same element or attribute. Relative paths and .. are resolved from the
                // element they are called on.
                Assert.Equal(2, f.Document.SelectElements("/Machine/Axis").Count());
                var second = f.Root.ChildElements.Last();
                Assert.Equal("Y", f.Document.SelectElement(second.CreateAbsoluteXPath()).GetAttribute("Id").RawValueAsString);
                var id = second.GetAttribute("Id");
                Assert.Equal("Y", f.Document.SelectAttribute(id.CreateAbsoluteXPath()).RawValueAsString);
                Assert.Equal("M1", second.SelectAttribute("../@Name").RawValueAsString);
                Assert.Equal("X", f.Root.SelectAttribute(f.Root.CreateRelativeXPath(f.Root.ChildElements.First().GetAttribute("Id"))).RawValueAsString);
                // SelectPossibleAttributes lists what the description allows, so Code appears
                // although the Machine XML never sets it.
                var possible = f.Root.SelectPossibleAttributes("@*").Select(a => a.Name).ToList();
                Assert.Contains("Code", possible);
                Assert.Contains("Speed", possible);
                Assert.Equal(2, f.Document.SelectAttributes("//Axis/@Id").Count());
            }
        }

        // NLS texts and the XLIFF side files.
        [Fact]
        public void WritesAndReadsXliffSideFiles()
        {
            using (var f = new Fixture(false, "<Config/>"))
            {
                var nls = f.Document.Nls;
                // The NLS object maps two-letter ISO 639-1 codes to the three-letter upper-case
                // codes used for languages, and back again.
                Assert.Equal("DEU", nls.Iso639_1ToIso639_2("de"));
                Assert.Equal("de", nls.Iso639_2ToIso639_1("DEU"));
                var text = nls.CreateNlsText("t1", "Hello");
                text.SetText("DEU", "Hallo");
                f.Manager.FileName = f.File("cfg.xml");
                // Write stores the texts in side files named after the file stem plus a language
                // code and XLF: cfgENG.XLF for the source text and cfgDEU.XLF for the translation.
                f.Manager.Write();
                Assert.True(File.Exists(f.File("cfgENG.XLF")));
                Assert.True(File.Exists(f.File("cfgDEU.XLF")));

                var back = f.NewManager();
                back.FileName = f.File("cfg.xml");
                back.Read();
                // Reading cfg.xml picks the side files up again. Text is the ENG source and
                // GetText(DEU) is the translation.
                var readText = back.Documents.Single().Nls.NlsTexts.Single();
                Assert.Equal("Hallo", readText.GetText("DEU"));
                Assert.Equal("Hello", readText.Text);
                var xml = new XmlDocument();
                xml.LoadXml(back.ExportToStandardXml(false));
                var ns = new XmlNamespaceManager(xml.NameTable);
                ns.AddNamespace("xl", "urn:oasis:names:tc:xliff:document:1.1");
                // In the export, the source-language file has no target-language attribute, while
                // the DEU file's trans-unit t1 holds Hallo in its source element.
                Assert.Equal("ENG", xml.SelectSingleNode("/Config/xl:xliff/xl:file[not(@target-language)]/@source-language", ns).Value);
                Assert.Equal("Hallo", xml.SelectSingleNode("/Config/xl:xliff/xl:file[@target-language='DEU']//xl:trans-unit[@id='t1']/xl:source", ns).InnerText);
            }
        }

        // metadata, also through a write and read.
        [Fact]
        public void StoresMetaData()
        {
            using (var f = new Fixture(false, "<Config><Item/></Config>"))
            {
                var item = f.Root.ChildElements.Single();
                var meta = item.AddMetaData("Source", "Import");
                // After Line is removed only Column=3 must remain. The metadata round-trips
                // through the file without becoming an attribute of Item.
                var entry = meta.AddMetaDataItem("Line", "12");
                meta.AddMetaDataItem("Column", "3");
                meta.RemoveMetaDataItem(entry);
                f.Manager.FileName = f.File("cfg.xml");
                f.Manager.Write();

                var back = f.NewManager();
                back.FileName = f.File("cfg.xml");
                back.Read();
                var readMeta = back.Documents.Single().RootElements.Single().ChildElements.Single().MetaDatas.Single();
                Assert.Equal("Import", readMeta.Origin);
                Assert.Equal("Column=3", string.Join(",", readMeta.MetaDataItems.Select(i => i.Name + "=" + i.Value)));
                Assert.Empty(back.Documents.Single().RootElements.Single().ChildElements.Single().Attributes);
            }
        }

        // header and versions.
        [Fact]
        public void KeepsHeaderAndVersion()
        {
            using (var f = new Fixture(false, "<Config/>"))
            {
                f.Manager.Header.Name = "Line 1";
                // The version parses as four dot-separated numbers, the fourth of which is Patch,
                // 7 here.
                f.Manager.Header.Version.SetVersionFromString("2.1.0.7");
                Assert.Equal("2.1.0.7", f.Manager.Header.Version.ToString());
                f.Manager.FileName = f.File("cfg.xml");
                f.Manager.Write();

                var back = f.NewManager();
                back.FileName = f.File("cfg.xml");
                back.Read();
                Assert.Equal("Line 1", back.Header.Name);
                Assert.Equal(7u, back.Header.Version.Patch);
                // The header is written to the file and read back, but it never appears in the
                // standard XML export.
                Assert.DoesNotContain("Header", back.ExportToStandardXml(false));
            }
        }

        // undo and redo over several edit kinds.
        [Fact]
        public void UndoesAndRedoesEdits()
        {
            using (var f = new Fixture(true, Machine))
            {
                // Undo is enabled before any edit, and the fresh state has nothing to undo.
                f.Manager.UndoRedoEnabled = true;
                var root = f.Root;
                // The snapshot includes commented-out elements, so the comparison also covers the
                // comment-out edit.
                string before = f.Manager.ExportToStandardXml(true);
                Assert.False(f.Manager.CanUndo());

                // Seven edits of different kinds follow: attribute value, add, remove, comment
                // out, metadata, NLS text and attribute clear. Each one must be undoable.
                root.GetAttribute("Speed").RawValueAsString = "7";
                root.AddElement(root.GetAppendableElementDescriptions().Single(a => a.ElementDescription.Name == "Drill"));
                root.RemoveElement(root.ChildElements.First());
                root.ChildElements.First().CommentedOut = true;
                root.AddMetaData("m", "o");
                f.Document.Nls.CreateNlsText("t", "x");
                root.GetAttribute("Count").Clear();

                // Undoing until CanUndo is false must restore the exact original export and drop
                // the added metadata.
                while (f.Manager.CanUndo())
                {
                    f.Manager.Undo();
                }
                Assert.Equal(before, f.Manager.ExportToStandardXml(true));
                Assert.Empty(root.MetaDatas);
                Assert.True(f.Manager.CanRedo());
                f.Manager.Redo();
                Assert.Equal("7", root.GetAttribute("Speed").RawValueAsString);
                // A fresh edit after Redo discards the remaining redo history.
                root.GetAttribute("Speed").RawValueAsString = "8";
                Assert.False(f.Manager.CanRedo());
            }
        }

        // change log and comments.
        [Fact]
        public void LogsChangesAndComments()
        {
            using (var f = new Fixture(true, Machine))
            {
                // Logging and commenting are both switched on before the edit so that it gets
                // recorded.
                f.Manager.LogEnabled = true;
                f.Manager.CommentEnabled = true;
                var axis = f.Root.ChildElements.First();
                axis.GetAttribute("Id").RawValueAsString = "Z";
                var change = f.Document.DocumentChanges.Single();
                Assert.Equal(DocumentChangeType.TypeAttribute, change.Type);
                // ResolvedText spells out the change, and OrgXPath names the element by its
                // position.
                Assert.Equal("Attribute Id set to 'Z'.", change.ResolvedText);
                var source = Assert.IsAssignableFrom<IDocumentChangeSourceAttribute>(change.Source);
                Assert.Equal("Id", source.Name);
                Assert.Equal("/Machine[1]/Axis[1]", source.OrgXPath);
                Assert.True(axis.HasDocumentChanges);

                f.Document.AddDocumentComment(new[] { change.Id }, "me", "why");
                var comment = f.Document.DocumentComments.Single();
                Assert.Equal(new[] { change.Id }, comment.ChangeIds);
                // AddDocumentChangeIds accepts id 9 even though no such change was logged, which
                // grows ChangeIds to two.
                comment.AddDocumentChangeIds(new uint[] { 9 });
                Assert.Equal(2, comment.ChangeIds.Count());

                f.Manager.RemoveAllDocumentChanges();
                f.Manager.RemoveAllComments();
                Assert.Empty(f.Document.DocumentChanges);
                Assert.Empty(f.Document.DocumentComments);
                // With logging off, later edits add no changes.
                f.Manager.LogEnabled = false;
                axis.GetAttribute("Id").RawValueAsString = "W";
                Assert.Empty(f.Document.DocumentChanges);
            }
        }

        // recording sets, played back from a file on another manager.
        [Fact]
        public void RecordsAndPlaysEdits()
        {
            using (var f = new Fixture(true, Machine))
            {
                // Only edits between Start and Stop are recorded. The later change of Count to 5
                // is not in the file, so the replay leaves Count at 3.
                f.Manager.RecordingEnabled = true;
                var set = f.Manager.CreateRecordingSet();
                set.Start();
                f.Root.GetAttribute("Speed").RawValueAsString = "9";
                f.Root.AddElement(f.Root.GetAppendableElementDescriptions().Single(a => a.ElementDescription.Name == "Saw"));
                set.Stop();
                f.Root.GetAttribute("Count").RawValueAsString = "5";
                set.Filename = f.File("rec.xml");
                set.WriteFile();

                var other = f.NewManager();
                // The other manager imports the same Machine XML, so the recorded edits are
                // replayed on an identical starting tree.
                other.ImportFromStandardXml(Machine);
                var replay = other.CreateRecordingSet();
                replay.Filename = f.File("rec.xml");
                replay.ReadFile();
                replay.Play();
                var root = other.Documents.Single().RootElements.Single();
                Assert.Equal("9", root.GetAttribute("Speed").RawValueAsString);
                Assert.Equal("Saw", root.ChildElements.Last().Name);
                Assert.Equal("3", root.GetAttribute("Count").RawValueAsString);
                // RemoveFile deletes the recording file from disk.
                replay.RemoveFile();
                Assert.False(File.Exists(f.File("rec.xml")));
            }
        }

        // copy, cut and paste of document parts.
        [Fact]
        public void CopiesCutsAndPastes()
        {
            using (var f = new Fixture(true, Machine))
            {
                var root = f.Root;
                string xml;
                // Copy, FromXml and Cut return parts that are disposed after use. ToXml and
                // FromXml let a copied part travel as a string.
                using (var part = (IDisposable)f.Manager.Copy(root.ChildElements.First()))
                {
                    xml = ((IDocumentPart)part).ToXml();
                }
                using (var part = (IDisposable)f.Manager.FromXml(xml))
                {
                    // Paste with a reference element inserts after it and returns the pasted
                    // elements, giving X, X, Y.
                    var pasted = root.Paste((IDocumentPart)part, root.ChildElements.First()).Single();
                    Assert.Equal("X", pasted.GetAttribute("Id").RawValueAsString);
                    Assert.Equal(new[] { "X", "X", "Y" }, root.ChildElements.Select(c => c.GetAttribute("Id").RawValueAsString));
                }
                // Cut removes the element at once. Pasting without a reference appends it back at
                // the end.
                using (var cut = (IDisposable)f.Manager.Cut(root.ChildElements.Last()))
                {
                    Assert.Equal(2, root.ChildElements.Count());
                    root.Paste((IDocumentPart)cut);
                    Assert.Equal("Y", root.ChildElements.Last().GetAttribute("Id").RawValueAsString);
                }
            }
        }

        // link attributes.
        [Fact]
        public void ResolvesLinks()
        {
            using (var f = new Fixture(true, Machine))
            {
                // Main set to an empty raw value becomes a link attribute whose candidate targets
                // are the two Axis Id attributes.
                var link = Assert.IsAssignableFrom<ILinkAttribute>(f.Root.SetAttributeRawValue("Main", ""));
                Assert.Equal(new[] { "X", "Y" }, link.GetAttributes().Select(a => a.RawValueAsString));
                link.ValueAsString = "Y";
                // ValueAsString picks the target by its value. ResolveLinkAttributes then fills
                // ResolvedValueAsString with the target attribute's absolute XPath.
                Assert.Equal("/Machine[1]/Axis[2]", link.Value.OwnerElement.CreateAbsoluteXPath());
                f.Manager.ResolveLinkAttributes();
                Assert.Equal("/Machine[1]/Axis[2]/@Id", link.ResolvedValueAsString);

                // A value that matches no target makes the link Invalid at the next Validate, with
                // one validation info of id 7.
                link.ValueAsString = "Q";
                f.Manager.Validate();
                Assert.Equal(ValidationState.Invalid, link.ValidationState);
                Assert.Equal(7, link.ValidationInfo.Single().Id);
            }
        }

        // NLS checks.
        [Fact]
        public void ChecksNlsTexts()
        {
            using (var f = new Fixture(true, Machine))
            {
                var nls = f.Document.Nls;
                // t1 has no DEU text, and Title holds t2, which was never created. CheckNlsTexts
                // reports them in that order: 200 naming DEU in its text, then 201 with the
                // attribute XPath as source.
                nls.AddLanguage("DEU");
                nls.CreateNlsText("t1", "Hello");
                f.Root.SetAttributeRawValue("Title", "t2");
                var errors = f.Manager.CheckNlsTexts().ToList();
                Assert.Equal(2, errors.Count);
                Assert.Equal("t1", errors[0].Source);
                Assert.Equal(200u, errors[0].Error.Id);
                Assert.Contains("DEU", errors[0].Error.ResolvedText);
                Assert.Equal("/Machine[1]/@Title", errors[1].Source);
                Assert.Equal(201u, errors[1].Error.Id);
            }
        }
    }
}
