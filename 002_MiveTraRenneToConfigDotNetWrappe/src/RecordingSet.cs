using System;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    /// <summary>
    /// opaque type for a recording set interface
    /// </summary>
    class RecordingSet : IRecordingSet, IDisposable
    {
        unsafe MiveTra.RenneTo.Config.Library.IRecordingSet* _recordingSetRef;
        RecordingSet() { }

        /// <summary>
        /// Stores the pointer without copying it or taking a reference count, so the native object
        /// must outlive this wrapper.
        /// </summary>
        public unsafe RecordingSet(MiveTra.RenneTo.Config.Library.IRecordingSet* recordingSetRef)
        {
            _recordingSetRef = recordingSetRef;
        }

        #region metaData
        void getEnabled()
        {
        }

        /// <summary>
        /// Returns the stored pointer itself, and disposing this wrapper does not free it.
        /// </summary>
        public unsafe MiveTra.RenneTo.Config.Library.IRecordingSet* GetRecordingSetRef()
        {
            return _recordingSetRef;
        }
        #endregion metaData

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
