/*
 * Wraps a native change-source NLS text pointer as IDocumentChangeSourceNlsText. The pointer is
 * stored at construction. The single Id property resolves it through X into a CfgChangeSource and
 * returns that object's Id string. Nothing else is read or written.
 */
using System;

using MiveTra.RenneTo.Config.Library;



namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    internal class DocumentChangeSourceNlsText : IDocumentChangeSourceNlsText, IDisposable
    {
        #region member

        // unmanaged reference
        unsafe Library.IDocumentChangeSourceNlsText* _documentChangeSourceNlsTextRef;

        #endregion

        #region construction

        unsafe public DocumentChangeSourceNlsText(Library.IDocumentChangeSourceNlsText* documentChangeSourceNlsTextRef)
        {
            _documentChangeSourceNlsTextRef = documentChangeSourceNlsTextRef;
        }


        #endregion

        #region destruction

        // deconstruction
        private unsafe void ReallyDelete()
        {

        }

        #endregion

        #region helpers

        #endregion

        /// <summary>
        /// The target type here is CfgChangeSource, the same one the other change-source wrappers
        /// resolve to.
        /// </summary>
        private CfgChangeSource X
        {
            get { unsafe { return Native.Target<CfgChangeSource>(_documentChangeSourceNlsTextRef); } }
        }

        public string Id
        {
            get { return X.Id; }
        }

        #region IDispose

        /// <summary>
        /// Disposing runs an empty ReallyDelete, so the referenced native object is not released by
        /// this class.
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
