/*
 * Exposes a native recording set through IRecordingSet by forwarding each call to the
 * CfgRecordingSet that Native.Target resolves from the stored pointer on every access. Start and
 * Stop only toggle the Recording flag, Clear empties Ops, and Play hands the set to its own Mgr.
 * Filename is write-only, and WriteFile, ReadFile and RemoveFile take no arguments and delegate
 * straight to the native object.
 */
using System;
using MiveTra.RenneTo.Config.Library;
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

        public unsafe RecordingSet(MiveTra.RenneTo.Config.Library.IRecordingSet* recordingSetRef)
        {
            _recordingSetRef = recordingSetRef;
        }

        #region metaData
        void getEnabled()
        {
        }

        public unsafe MiveTra.RenneTo.Config.Library.IRecordingSet* GetRecordingSetRef()
        {
            return _recordingSetRef;
        }
        #endregion metaData

        private CfgRecordingSet X
        {
            get { unsafe { return Native.Target<CfgRecordingSet>(_recordingSetRef); } }
        }

        public void Start()
        {
            X.Recording = true;
        }

        public void Stop()
        {
            X.Recording = false;
        }

        public void Clear()
        {
            X.Ops.Clear();
        }

        public void Play()
        {
            // The set passes itself back into its own manager, so Mgr plays this same set's data.
            X.Mgr.Play(X);
        }

        public string Filename
        {
            // Write-only: with no getter, the current name cannot be read back through this
            // wrapper.
            set { X.FileName = value; }
        }

        public void WriteFile()
        {
            X.WriteFile();
        }

        public void ReadFile()
        {
            X.ReadFile();
        }

        public void RemoveFile()
        {
            X.RemoveFile();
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
