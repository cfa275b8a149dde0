/*
 * Gives read-only access to a native set description. The pointer passed to the constructor is
 * kept, and Name, NamespacePrefix and EnumName each resolve it through Native.Target and return
 * the matching CfgSetDescription string.
 */
using System;
using MiveTra.RenneTo.Config.Library;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    /// <summary>
    /// opaque type for a set description interface
    /// </summary>
    class SetDescription : ISetDescription, IDisposable
    {
        unsafe MiveTra.RenneTo.Config.Library.ISetDescription* _setDescriptionRef;

        /// <summary>
        /// Being private, this constructor stops callers from making an instance without a native
        /// pointer.
        /// </summary>
        SetDescription() { }

        public unsafe SetDescription(MiveTra.RenneTo.Config.Library.ISetDescription* setDescriptionRef)
        {
            _setDescriptionRef = setDescriptionRef;
        }
        #region metaData
        void getEnabled()
        {
        }
        #endregion metaData

        private CfgSetDescription X
        {
            get { unsafe { return Native.Target<CfgSetDescription>(_setDescriptionRef); } }
        }

        public string Name
        {
            get { return X.Name; }
        }

        public string NamespacePrefix
        {
            get { return X.NamespacePrefix; }
        }

        public string EnumName
        {
            get { return X.EnumName; }
        }

        #region dispose
        /// <summary>
        /// Has no body here, so disposing leaves the native description untouched; the public
        /// Dispose only pairs it with GC.SuppressFinalize.
        /// </summary>
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool s)
        {
        }
        
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion dispose
    }
}
