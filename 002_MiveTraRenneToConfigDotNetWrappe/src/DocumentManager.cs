using System;
using System.Runtime.InteropServices;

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

        private unsafe Library.IDocumentManager* _documentManagerRef = null;

        #endregion


        #region construction / destruction

        // constructor for a wrapper instance (only instantiable in assembly CDocumentManager::dotNETWrapper)
        public unsafe DocumentManager(Library.IDocumentManager* documentManagerRef)
        {
            _documentManagerRef = documentManagerRef;

        } // constructor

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

        #endregion


        #region implementation of IDisposable

        // different access to disposal for finalization and dispose methods
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Cleanup runs only on the explicit Dispose path; with disposing false nothing here is
            // called.
            if( disposing == true )
            {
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
