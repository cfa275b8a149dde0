/*
 * Exposes a native global description as IGlobalDescription. The constructor stores the pointer.
 * Every property resolves it through X into a CfgGlobalDescription: the namespace, root node and
 * node name strings pass straight through, and Version is wrapped through Wrap.Version.
 * DocumentDescription creates instances of this class from its Global part.
 */
using System;

using MiveTra.RenneTo.Config.Library;


namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    internal class GlobalDescription : IGlobalDescription, IDisposable
    {
        #region member

        // unmanaged reference
        unsafe Library.IGlobalDescription* _globalDescriptionRef;

        #endregion

        #region construction

        /// <summary>
        /// The private constructor leaves the pointer null and can be used only inside this class.
        /// </summary>
        private GlobalDescription()
        { }

        unsafe public GlobalDescription(Library.IGlobalDescription* globalDescriptionRef)
        {
            _globalDescriptionRef = globalDescriptionRef;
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
        /// X is resolved on each property access, so no value is cached here.
        /// </summary>
        private CfgGlobalDescription X
        {
            get { unsafe { return Native.Target<CfgGlobalDescription>(_globalDescriptionRef); } }
        }

        public IVersion Version
        {
            // Wrap.Version is applied to X.Version on each read.
            get { return Wrap.Version(X.Version); }
        }

        public string NamespaceName
        {
            get { return X.NamespaceName; }
        }

        public string NamespacePrefix
        {
            get { return X.NamespacePrefix; }
        }

        public string RootNode
        {
            get { return X.RootNode; }
        }

        public string NodeName
        {
            get { return X.NodeName; }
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
