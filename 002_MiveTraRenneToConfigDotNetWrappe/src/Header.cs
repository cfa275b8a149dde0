using System;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    /// <summary>
    /// Holds the native header pointer exactly as given; Dispose(bool) is empty, so disposing
    /// releases nothing native.
    /// </summary>
    internal class Header : IHeader, IDisposable
    {
        unsafe MiveTra.RenneTo.Config.Library.IHeader* _headerRef;
        Header() { }

        public unsafe Header(MiveTra.RenneTo.Config.Library.IHeader* attributeRef)
        {
            _headerRef = attributeRef;
        }

        #region dispose
        void getEnabled()
        {
        }

        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool s)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            // No finalizer is declared here, so this only matters for derived types that add one.
            System.GC.SuppressFinalize(this);
        }
        #endregion dispose
    }
}
