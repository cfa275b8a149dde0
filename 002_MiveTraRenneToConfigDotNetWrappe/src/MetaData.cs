using System;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    /// <summary>
    /// opaque type for a metadata interface
    /// </summary>
    class MetaData : IMetaData, IDisposable
    {
       unsafe MiveTra.RenneTo.Config.Library.IMetaData* _metaDataRef;

        public unsafe MetaData(MiveTra.RenneTo.Config.Library.IMetaData* metaDataRef)
        {
            _metaDataRef = metaDataRef;
        }

        #region metaData
        void getEnabled()
        {
        }

        /// <summary>
        /// Returns the stored pointer itself, and disposing this wrapper does not free it.
        /// </summary>
        public unsafe MiveTra.RenneTo.Config.Library.IMetaData* GetMetaDataRef()
        {
            return _metaDataRef;
        }
        #endregion metaData

        #region dispose
        /// <summary>
        /// Only the disposing path calls getEnabled, which is empty, so neither path releases the
        /// native metadata.
        /// </summary>
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool s)
        {
            if (s)
            {
                getEnabled();
            }
        }
        
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion dispose
    }
}
