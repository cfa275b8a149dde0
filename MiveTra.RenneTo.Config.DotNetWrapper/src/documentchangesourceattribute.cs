/*
 * Exposes a native change-source attribute to managed code as IDocumentChangeSourceAttribute. The
 * constructor only stores the pointer it is given. Each read of OrgXPath or Name goes through X,
 * which passes that pointer to Native.Target<CfgChangeSource> and reads the field from the result.
 * This class keeps no managed copy of either value.
 */
using System;

using MiveTra.RenneTo.Config.Library;


namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    internal class DocumentChangeSourceAttribute : IDocumentChangeSourceAttribute, IDisposable
    {
        #region member

        // unmanaged reference
        unsafe Library.IDocumentChangeSourceAttribute* _documentChangeSourceAttributeRef;

        #endregion

        #region construction

        unsafe public DocumentChangeSourceAttribute(Library.IDocumentChangeSourceAttribute* documentChangeSourceAttributeRef)
        {
            _documentChangeSourceAttributeRef = documentChangeSourceAttributeRef;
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
        /// X is resolved again on every property read. Both properties therefore go back to the
        /// stored pointer each time.
        /// </summary>
        private CfgChangeSource X
        {
            get { unsafe { return Native.Target<CfgChangeSource>(_documentChangeSourceAttributeRef); } }
        }

        public string OrgXPath
        {
            get { return X.OrgXPath; }
        }

        public string Name
        {
            get { return X.Name; }
        }

        #region IDispose

        /// <summary>
        /// ReallyDelete has an empty body. Disposing only runs that empty call and suppresses
        /// finalization, and it leaves the pointed-to object untouched.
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
