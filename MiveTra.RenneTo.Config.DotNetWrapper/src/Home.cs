/*
 * Owns the native home handle and an error handler pointer, and tears down document managers
 * created under that home. Disposal has two entry points: Dispose() takes the managed path and
 * suppresses finalization, while the finalizer takes the unmanaged path; both end in
 * ReleaseUnmanagedResources.
 */
using System;
using MiveTra.RenneTo.Config.DotNetWrapper;
using Module1 = global::DotNetWrapper.Module1;

using HgError = MiveTra.RenneTo.Config.Library.IError;
using HgId = MiveTra.RenneTo.Config.Library.Id;

using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{   
    public partial class Home : IDisposable
    {
        internal unsafe Library.IHome* _u_home;
        unsafe internal ErrorHandler* _errorHandler;

        ~Home()
		{
			Dispose(false);
		}

        private void
		ReleaseManagedResources()
		{
			ReleaseUnmanagedResources();
		}
		
        public unsafe void DestroyDocumentManager(IDocumentManager documentManager)
        {
            // Only the concrete DocumentManager wrapper carries a native reference, so any other
            // IDocumentManager implementation, or null, is ignored without error.
            DocumentManager _documentManager = documentManager as DocumentManager;
            if (_documentManager != null)
            {
                global::DotNetWrapper.Module1.LSL_destroyDocMan(_u_home, _documentManager.GetDocumentManagerRef());
            }
        }


        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cleanup managed objects by calling their Dispose() methods.            
                ReleaseManagedResources();
            }
            else
            {
                ReleaseUnmanagedResources();
            }
        }

        /// <summary>
		/// Dispose the Object, make sure it is destructed
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
            // Suppressing finalization after an explicit dispose stops the finalizer from calling
            // ReleaseUnmanagedResources a second time.
            GC.SuppressFinalize(this);
		}
    }
}
