using System;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    #region class Document

    /// <summary>
    /// Managed view of one native document; callers outside this assembly see it only as IDocument.
    /// </summary>
    internal class Document : IDocument, IDisposable
    {
        #region variables

        private unsafe Library.IDocument* _documentRef = null;

        #endregion


        #region construction / destruction

        // constructor for a wrapper instance (only instantiable in assembly CDocument::dotNETWrapper)
        public unsafe Document(Library.IDocument* documentRef)
        {
            // Kept as given, null included; the native document must stay alive while this wrapper
            // is used.
            _documentRef = documentRef;

        } // constructor

        #endregion


        #region implementation of IDocument

        #endregion


        #region implementation of IDisposable

        // different access to finalization disposal
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        } // Dispose


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this); // disable the destruction of C# objects, it needs to be done by hand
        } // Dispose

        #endregion


    } // class Document

    #endregion


} // namespace MiveTra.RenneTo.Config.DotNetWrapper
