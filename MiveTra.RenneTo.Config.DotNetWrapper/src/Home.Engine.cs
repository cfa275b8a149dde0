using System;
using System.Runtime.InteropServices;
using MiveTra.RenneTo.Config.Library;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    public partial class Home
    {
        /// <summary>
        /// Creates the engine's root object and its error sink.
        /// </summary>
        public unsafe Home()
        {
            _u_home = Native.P<Library.IHome>(new CfgHome());
            _errorHandler = (ErrorHandler*)Marshal.AllocHGlobal(sizeof(ErrorHandler));
            _errorHandler->Handle = GCHandle.Alloc(Native.Target<CfgHome>(_u_home).Sink);
        }

        /// <summary>
        /// Creates a document manager owned by this home; DestroyDocumentManager or Dispose releases it.
        /// </summary>
        public unsafe IDocumentManager CreateAndAddDocumentManager()
        {
            return Wrap.Manager(Native.Target<CfgHome>(_u_home).CreateManager());
        }

        /// <summary>
        /// Destroys the remaining managers and frees every handle; a second call does nothing.
        /// </summary>
        private unsafe void ReleaseUnmanagedResources()
        {
            if (_u_home != null)
            {
                Native.Target<CfgHome>(_u_home).DestroyAll();
                _u_home = null;
            }
            if (_errorHandler != null)
            {
                _errorHandler->Handle.Free();
                Marshal.FreeHGlobal((IntPtr)_errorHandler);
                _errorHandler = null;
            }
        }
    }
}
