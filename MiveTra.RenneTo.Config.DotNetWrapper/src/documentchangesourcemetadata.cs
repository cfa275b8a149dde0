/*
 * Wraps a native change-source metadata pointer as IDocumentChangeSourceMetaData. The constructor
 * keeps the pointer without copying anything. OrgXPath, Name and Origin each resolve it through X
 * into a CfgChangeSource and return the matching field. This mirrors the attribute wrapper and
 * adds Origin.
 */
using System;

using MiveTra.RenneTo.Config.Library;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    internal class DocumentChangeSourceMetaData : IDocumentChangeSourceMetaData, IDisposable
    {
        #region member

        // unmanaged reference
        unsafe Library.IDocumentChangeSourceMetaData* _documentChangeSourceMetaDataRef;

        #endregion

        #region construction

        unsafe public DocumentChangeSourceMetaData(Library.IDocumentChangeSourceMetaData* documentChangeSourceMetaDataRef)
        {
            _documentChangeSourceMetaDataRef = documentChangeSourceMetaDataRef;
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
        /// Each of the three properties calls X separately. Reading all three resolves the pointer
        /// three times.
        /// </summary>
        private CfgChangeSource X
        {
            get { unsafe { return Native.Target<CfgChangeSource>(_documentChangeSourceMetaDataRef); } }
        }

        public string OrgXPath
        {
            get { return X.OrgXPath; }
        }

        public string Name
        {
            get { return X.Name; }
        }

        public string Origin
        {
            get { return X.Origin; }
        }

        #region IDispose

        /// <summary>
        /// Only the disposing path does anything, and what it calls has an empty body. The native
        /// target is not freed here.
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
