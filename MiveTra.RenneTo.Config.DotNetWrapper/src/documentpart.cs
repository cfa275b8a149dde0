/*
 * Owns a native document part and exposes it as IDocumentPart. Unlike the other wrappers here,
 * both non-default constructors allocate with IDocumentPart.New and then run
 * IDocumentPart.Construct from a source pointer, so each wrapper holds its own native object.
 * ReallyDelete tears that object down with Destroy and then Delete. Create and ToXml act through X
 * on that owned object. Callers must call Dispose to release it, since the class defines no
 * finalizer.
 */
using System;

using MiveTra.RenneTo.Config.Library;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    internal class DocumentPart : IDocumentPart, IDisposable
    {
        #region member

        // handle to unmanaged ptr
        unsafe MiveTra.RenneTo.Config.Library.IDocumentPart* _documentPart;

        #endregion
        
        #region construction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="u_documentPart">unmanaged document part to copy</param>
        unsafe public DocumentPart(MiveTra.RenneTo.Config.Library.IDocumentPart* u_documentPart)
        {
            MiveTra.RenneTo.Config.Library.IDocumentPart* documentPart;

            // check first,
            // maybe there's a unmanaged object
            // that needes to be deleted
            if(_documentPart != null)
            {
                documentPart = _documentPart;
                MiveTra.RenneTo.Config.Library.IDocumentPart.Destroy(documentPart);
                Library.IDocumentPart.Delete((void*)documentPart);
                _documentPart = null;
            }

            // create a new instance
            documentPart = (MiveTra.RenneTo.Config.Library.IDocumentPart*) Library.IDocumentPart.New();

            // Allocation and construction are split so that the raw memory from New can still be
            // freed if Construct fails.
            try
            {
                // When New returns null the constructor returns without throwing, and
                // _documentPart stays null.
                if (documentPart != null)
                {
                    _documentPart = (MiveTra.RenneTo.Config.Library.IDocumentPart*)
                        MiveTra.RenneTo.Config.Library.IDocumentPart.Construct(documentPart, u_documentPart);
                }
                else
                    return;
            }
            catch (System.Exception)
            {
                // Only Delete is called here, not Destroy, because Construct did not complete. The
                // exception is then rethrown unchanged.
                MiveTra.RenneTo.Config.Library.IDocumentPart.Delete((void*)documentPart);
                throw;
            }
        }

        /// <summary>
        /// Builds a second native object from the source wrapper's pointer instead of sharing that
        /// pointer. Disposing either wrapper then destroys only its own object.
        /// </summary>
        unsafe public DocumentPart(DocumentPart documentPart)
        // a sort of copy constructor
        {
            MiveTra.RenneTo.Config.Library.IDocumentPart* u_documentPart, s_documentPart;

            // check first,
            // maybe there's a unmanaged object
            // that needes to be deleted
            if (_documentPart != null)
            {
                u_documentPart = _documentPart;
                MiveTra.RenneTo.Config.Library.IDocumentPart.Destroy(u_documentPart);
                Library.IDocumentPart.Delete((void*)u_documentPart);
                _documentPart = null;
            }

            // take the unmanaged source
            u_documentPart = documentPart._documentPart;

            // create a new instance
            // and construct it
            s_documentPart = (Library.IDocumentPart*)Library.IDocumentPart.New();

            // The same New-then-Construct sequence with cleanup on failure is used as in the
            // pointer constructor.
            try
            {
                if (s_documentPart != null)
                {
                    _documentPart = (Library.IDocumentPart*)
                        Library.IDocumentPart.Construct(s_documentPart, u_documentPart);
                }
                else
                    return;
            }
            catch (System.Exception)
            {
                // Frees the unconstructed allocation before rethrowing, so a failed copy leaves no
                // allocated native memory behind.
                MiveTra.RenneTo.Config.Library.IDocumentPart.Delete((void*)s_documentPart);
                throw;
            }
        }

        /// <summary>
        /// Leaves the wrapper with no native object. GetDocumentPart returns null until the field
        /// is assigned.
        /// </summary>
        unsafe public DocumentPart()
        {
            // init to zero
            _documentPart = null;
        }

       
        #endregion

        #region destruction

        // deconstruction
        private unsafe void ReallyDelete()
        {
            MiveTra.RenneTo.Config.Library.IDocumentPart* documentPartRef;
            
            // pointer to structure
            documentPartRef = _documentPart;

            // The null check plus the reset below make repeated Dispose calls harmless: the second
            // call finds null and does nothing.
            if (documentPartRef != null)
            {
                MiveTra.RenneTo.Config.Library.IDocumentPart.Destroy(documentPartRef);
                Library.IDocumentPart.Delete((void*)documentPartRef);
                // Clearing the field stops GetDocumentPart from handing out a pointer to freed
                // memory after disposal.
                _documentPart = null;
            }
        }

        #endregion

        #region interface

        /// <summary>
        /// The pointer stays owned by this wrapper, and callers must not Destroy or Delete it
        /// themselves.
        /// </summary>
        unsafe public Library.IDocumentPart* GetDocumentPart()
        {
            return _documentPart;
        }

        #endregion

        private CfgDocumentPart X
        {
            get { unsafe { return Native.Target<CfgDocumentPart>(_documentPart); } }
        }

        public void Create(string xmlString)
        {
            // Create receives the part's own manager, X.Mgr, along with the XML text.
            X.Create(X.Mgr, xmlString);
        }

        public string ToXml()
        {
            return X.ToXml();
        }

        #region IDispose

        /// <summary>
        /// With disposing false nothing happens. Native release happens only through the public
        /// Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // get rid of managed resources (call Dispose on member variables here)
                ReallyDelete();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
