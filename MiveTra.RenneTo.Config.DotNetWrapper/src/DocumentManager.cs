/*
 * Wraps the native document manager pointer and forwards each member to the CfgManager that M
 * resolves from it. This covers reading and writing, XML import and export, undo and redo,
 * generation, validation, copy and cut into document parts, and the description and recording-set
 * collections. Arguments and results cross between managed interfaces and native objects through
 * the Wrap helpers. A few members edit M's collections directly instead of calling a manager
 * method. Header builds a fresh wrapper on every read. Disposal runs the empty DestroyInstance
 * only on the explicit path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MiveTra.RenneTo.Config.Library;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    #region class DocumentManager

    /// <summary>
    /// Managed view of the native document manager; the raw pointer stays reachable through
    /// GetDocumentManagerRef.
    /// </summary>
    internal class DocumentManager : IDocumentManager, IDisposable
    {
        #region variables

        /// <summary>
        /// This pointer is both the source for M and the value GetDocumentManagerRef hands out
        /// unchanged.
        /// </summary>
        private unsafe Library.IDocumentManager* _documentManagerRef = null;

        #endregion


        #region construction / destruction

        // constructor for a wrapper instance (only instantiable in assembly CDocumentManager::dotNETWrapper)
        public unsafe DocumentManager(Library.IDocumentManager* documentManagerRef)
        {
            _documentManagerRef = documentManagerRef;

        } // constructor

        /// <summary>
        /// The body is empty, so calling Dispose releases no native resources.
        /// </summary>
        private void DestroyInstance()
        {
        } // DestroyInstance

        #endregion


        #region other public functions

        // query instance reference method
        public unsafe Library.IDocumentManager* GetDocumentManagerRef()
        {
            // Returns the stored pointer itself; a wrapper built with null yields null here.
            return _documentManagerRef;

        } // GetDocumentManagerRef

        #endregion


        #region implementation of IDocumentManager

        private CfgManager M
        {
            // The target is resolved again on every access, so setters and getters always act on
            // the current native object behind the pointer.
            get { unsafe { return Native.Target<CfgManager>(_documentManagerRef); } }
        }

        public ValidationState ValidationState
        {
            get { return DotNetHelper.ConvertValidationState(M.State); }
        }

        public IEnumerable<IValidationInfo> ValidationInfo
        {
            get { return Wrap.List(M.Infos, Wrap.ValidationInfo); }
        }

        public IEnumerable<IDocument> Documents
        {
            get { return Wrap.List(M.Documents, Wrap.Document); }
        }

        public IEnumerable<IDocumentDescription> DocumentDescriptions
        {
            get { return Wrap.List(M.Descriptions, Wrap.DocumentDescription); }
        }

        public IHeader Header
        {
            // Each read creates a new Header wrapper over the pointer obtained with Native.P. Two
            // reads therefore give two distinct managed objects.
            get { unsafe { return new Header(Native.P<Library.IHeader>(M.Header)); } }
        }

        public IDocument CreateDocument()
        {
            return Wrap.Document(M.CreateDocument());
        }

        public void Read(bool readDocumentDescriptions)
        {
            M.Read(readDocumentDescriptions);
        }

        public void Read()
        {
            // The parameterless Read is the same as Read(true), so document descriptions are
            // loaded as well.
            M.Read(true);
        }

        public void Write()
        {
            M.Write();
        }

        public string ExportToStandardXml(bool exportCommentedOutElements)
        {
            // The flag decides whether commented-out elements are included in the exported XML
            // string.
            return M.Export(exportCommentedOutElements);
        }

        public void ImportFromStandardXml(string xmlString)
        {
            M.Import(xmlString);
        }

        public string FileName
        {
            get { return M.FileName; }
            set { M.FileName = value; }
        }

        public bool IncludeDocumentDescriptionsInFile
        {
            get { return M.IncludeDescriptionsInFile; }
            set { M.IncludeDescriptionsInFile = value; }
        }

        public void AddDocumentDescription(IDocumentDescription documentDescription)
        {
            var description = Wrap.DocumentDescription(documentDescription);
            // Null and already-present descriptions are skipped. Adding the same description twice
            // leaves a single entry, judged by the collection's Contains.
            if (description != null && !M.Descriptions.Contains(description))
            {
                M.Descriptions.Add(description);
            }
        }

        public void AddDocumentDescription(string filename)
        {
            // A file name is handed straight to the manager. Unlike the overload above, no
            // duplicate check is made here.
            M.AddDescriptionFile(filename);
        }

        public void RemoveDocumentDescription(IDocumentDescription documentDescription)
        {
            // The wrapped description is removed directly from the collection, and the result of
            // Remove is ignored, so an absent entry is not reported.
            M.Descriptions.Remove(Wrap.DocumentDescription(documentDescription));
        }

        public IEnumerable<IValidation> FindValidationsByValidationState(ValidationState validationState)
        {
            // The state is converted from managed to native for the query. Each match is then
            // wrapped as an IValidation.
            return Wrap.List(M.FindByState(DotNetHelper.ConvertValidationState(validationState)), Wrap.Validation);
        }

        public bool CanUndo()
        {
            return M.CanUndo;
        }

        public bool CanRedo()
        {
            return M.CanRedo;
        }

        public void Undo()
        {
            M.Undo();
        }

        public void Redo()
        {
            M.Redo();
        }

        public bool Changed
        {
            get { return M.Changed; }
            set { M.Changed = value; }
        }

        public bool AutoGenerateEnabled
        {
            get { return M.AutoGenerate; }
            set { M.AutoGenerate = value; }
        }

        public void Generate()
        {
            M.Generate();
        }

        public bool AutoValidateEnabled
        {
            get { return M.AutoValidate; }
            set { M.AutoValidate = value; }
        }

        public void Validate()
        {
            M.Validate();
        }

        public IDocumentPart Copy(IElement element)
        {
            // The single element is put into a one-element array so that both Copy overloads share
            // the same Wrap.Elements path.
            return Wrap.DocumentPart(M.Copy(Wrap.Elements(new[] { element })));
        }

        public IDocumentPart Copy(IEnumerable<IElement> elements)
        {
            return Wrap.DocumentPart(M.Copy(Wrap.Elements(elements)));
        }

        public IDocumentPart Cut(IElement element)
        {
            // Cut uses the same one-element array pattern as Copy. The native Cut receives the
            // same kind of collection as the batch overload.
            return Wrap.DocumentPart(M.Cut(Wrap.Elements(new[] { element })));
        }

        public IDocumentPart Cut(IEnumerable<IElement> elements)
        {
            return Wrap.DocumentPart(M.Cut(Wrap.Elements(elements)));
        }

        public IDocumentPart FromXml(string xmlString)
        {
            return Wrap.DocumentPart(M.FromXml(xmlString));
        }

        public void AddDocumentDescriptionFromXmlString(string xmlDocumentDescriptionString)
        {
            M.AddDescriptionXml(xmlDocumentDescriptionString);
        }

        public bool AutoResolveLinkAttributesEnabled
        {
            get { return M.AutoResolveLinks; }
            set { M.AutoResolveLinks = value; }
        }

        public void ResolveLinkAttributes()
        {
            M.ResolveLinks();
        }

        public bool UndoRedoEnabled
        {
            get { return M.UndoRedoEnabled; }
            set { M.UndoRedoEnabled = value; }
        }

        public bool LogEnabled
        {
            get { return M.LogEnabled; }
            set { M.LogEnabled = value; }
        }

        public void RemoveAllDocumentChanges()
        {
            M.RemoveAllChanges();
        }

        public bool CommentEnabled
        {
            get { return M.CommentEnabled; }
            set { M.CommentEnabled = value; }
        }

        public void RemoveAllComments()
        {
            M.RemoveAllComments();
        }

        public bool RecordingEnabled
        {
            get { return M.RecordingEnabled; }
            set { M.RecordingEnabled = value; }
        }

        public IRecordingSet CreateRecordingSet()
        {
            return Wrap.RecordingSet(M.CreateRecordingSet());
        }

        public void RemoveRecordingSet(IRecordingSet recordingSet)
        {
            // Like RemoveDocumentDescription, this edits the manager's collection directly and
            // ignores whether anything was removed.
            M.RecordingSets.Remove(Wrap.RecordingSet(recordingSet));
        }

        public IEnumerable<INlsTextError> CheckNlsTexts()
        {
            // Each native NLS text error is wrapped as an INlsTextError.
            return Wrap.List(M.CheckNlsTexts(), Wrap.NlsTextError);
        }

        #endregion


        #region implementation of IDisposable

        // different access to disposal for finalization and dispose methods
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Cleanup runs only on the explicit Dispose path; with disposing false nothing here is
            // called.
            if( disposing == true )
            {
                // This is currently a no-op, because DestroyInstance has an empty body.
                DestroyInstance(); // Destructor of this instance
            } // if
        } // Dispose


        public void Dispose()
        {
            // Dispose(true) runs first, so a throwing cleanup leaves finalization unsuppressed.
            Dispose(true);
            GC.SuppressFinalize(this); // disable the destruction of C# objects, it needs to be done by hand
        } // Dispose

        #endregion


    } // class DocumentManager

    #endregion


} // namespace MiveTra.RenneTo.Config.DotNetWrapper
