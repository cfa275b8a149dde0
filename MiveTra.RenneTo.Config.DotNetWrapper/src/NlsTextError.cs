/*
 * Wraps a native nls text error pointer in the managed INlsTextError interface. The pointer given
 * to the constructor is stored, returned unchanged by GetNlsTextErrorRef, and resolved through
 * Native.Target on every property read, with Source passed straight through and Error wrapped in a
 * LibraryError.
 */
using System;
using MiveTra.RenneTo.Config.Library;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    /// <summary>
    /// opaque type for a nls text error interface
    /// </summary>
    internal class NlsTextError : INlsTextError, IDisposable
    {
        unsafe MiveTra.RenneTo.Config.Library.INlsTextError* _nlsTextErrorRef;
        NlsTextError() { }

        public unsafe NlsTextError(MiveTra.RenneTo.Config.Library.INlsTextError* nlsTextRef)
        {
            _nlsTextErrorRef = nlsTextRef;
        }

        #region metaData
        void getEnabled()
        {
        }

        public unsafe MiveTra.RenneTo.Config.Library.INlsTextError* GetNlsTextErrorRef()
        {
            return _nlsTextErrorRef;
        }
        #endregion metaData

        private CfgNlsTextError X
        {
            // Not cached: each property read calls Native.Target again on the stored pointer.
            get { unsafe { return Native.Target<CfgNlsTextError>(_nlsTextErrorRef); } }
        }

        public string Source
        {
            get { return X.Source; }
        }

        public unsafe IConfigError Error
        {
            // Each read builds a new LibraryError, so two reads never return the same reference.
            get { return new LibraryError(Native.P<Library.IError>(X.Error)); }
        }

        #region dispose
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool s)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion dispose
    }
}
