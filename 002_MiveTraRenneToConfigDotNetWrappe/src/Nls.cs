using System;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    #region class Nls

    /// <summary>
    /// Wraps the native language-text object; it keeps only the pointer handed to the constructor.
    /// </summary>
    internal class Nls : INls, IDisposable
    {
        private unsafe Library.INls* _nlsRef;


        // constructor for a wrapper instance (only instantiable in assembly CConfig::DotNetWrapper)
        public unsafe Nls(Library.INls* nlsRef)
        {
            _nlsRef = nlsRef;
        } // constructor


        // different access to finalization disposal
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        } // Dispose


        public void Dispose()
        {
            // Dispose(true) precedes SuppressFinalize, so a failed disposal stays finalizable.
            Dispose(true);
            GC.SuppressFinalize(this);  // disable the destruction of C# objects, it needs to be done by hand
        } // Dispose

    } // class Nls

    #endregion
}
