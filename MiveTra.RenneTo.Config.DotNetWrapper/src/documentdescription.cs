/*
 * Exposes a native document description as IDocumentDescription. The stored pointer is resolved
 * through X into a CfgDocumentDescription. Its parts come back as new managed wrappers:
 * GlobalDescription builds a GlobalDescription around a pointer from Native.P, while the
 * child-element, element and enum-type collections and Nls go through Wrap helpers.
 * GetDocumentDescriptionRef hands the raw pointer back for native calls.
 */
using System;

using MiveTra.RenneTo.Config.Library;


namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    internal class DocumentDescription : IDocumentDescription, IDisposable
    {
        #region member

        // unmanaged reference
        unsafe Library.IDocumentDescription* _documentDescriptionRef;

        #endregion

        #region construction

        /// <summary>
        /// The private parameterless constructor leaves the pointer at its default null and is
        /// reachable only from inside this class.
        /// </summary>
        private DocumentDescription()
        { }

        unsafe public DocumentDescription(Library.IDocumentDescription* documentDescriptionRef)
        {
            _documentDescriptionRef = documentDescriptionRef;
        }

        #endregion

        #region destruction

        // deconstruction
        private unsafe void ReallyDelete()
        {

        }

        #endregion

        #region helpers

        /// <summary>
        /// Returns the same pointer passed to the constructor, with no copy. Disposing this wrapper
        /// does not clear it, because ReallyDelete is empty.
        /// </summary>
        unsafe public Library.IDocumentDescription* GetDocumentDescriptionRef()
        {
            return _documentDescriptionRef;
        }


        #endregion

        private CfgDocumentDescription X
        {
            get { unsafe { return Native.Target<CfgDocumentDescription>(_documentDescriptionRef); } }
        }

        public unsafe IGlobalDescription GlobalDescription
        {
            // Each read builds a new GlobalDescription over the pointer Native.P returns for
            // X.Global. Two reads give two distinct wrapper objects.
            get { return new GlobalDescription(Native.P<Library.IGlobalDescription>(X.Global)); }
        }

        public System.Collections.Generic.IEnumerable<IChildElementDescription> ChildElementDescriptions
        {
            // The three collection properties share one pattern: Wrap.List gets the source list
            // and the per-item wrapping function.
            get { return Wrap.List(X.Children, Wrap.ChildElementDescription); }
        }

        public System.Collections.Generic.IEnumerable<IElementDescription> ElementDescriptions
        {
            get { return Wrap.List(X.Elements, Wrap.ElementDescription); }
        }

        public System.Collections.Generic.IEnumerable<IEnumTypeDescription> EnumTypeDescriptions
        {
            get { return Wrap.List(X.EnumTypes, Wrap.EnumTypeDescription); }
        }

        public INls Nls
        {
            get { return Wrap.Nls(X.Nls); }
        }

        #region IDispose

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
