/*
 * Wraps a native metadata item pointer as an IMetaDataItem. Reads resolve the pointer through X on
 * every access. Writes are not applied directly but handed as a callback to the item's manager via
 * EditMetaData, together with the owner's owner, the owner and the item's name.
 */
using System;
using MiveTra.RenneTo.Config.Library;
using MiveTra.RenneTo.Config.DotNetWrapper;
using Module1 = global::DotNetWrapper.Module1;

using HgError = MiveTra.RenneTo.Config.Library.IError;
using HgId = MiveTra.RenneTo.Config.Library.Id;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{   
    internal class MetaDataItem : IMetaDataItem, IDisposable
    {
        private unsafe Library.IMetaDataItem* _metaDataItemRef;

        public unsafe MetaDataItem(Library.IMetaDataItem* metaDataItemRef)
        {
            _metaDataItemRef = metaDataItemRef;
        }
        
        private void
		ReleaseManagedResources()
		{
		}

        public unsafe Library.IMetaDataItem* GetMetaDataItemRef()
        {
            return _metaDataItemRef;
        }

        private CfgMetaDataItem X
        {
            get { unsafe { return Native.Target<CfgMetaDataItem>(_metaDataItemRef); } }
        }

        public string Name
        {
            get { return X.Name; }
            set { var i = X;
                // The name argument is read before the callback runs, so a rename from "a" to "b"
                // passes the old name "a" to EditMetaData.
                i.Mgr.EditMetaData(i.Owner.Owner, i.Owner, i.Name, () => i.Name = value); }
        }

        public string Value
        {
            get { return X.Value; }
            set { var i = X;
                i.Mgr.EditMetaData(i.Owner.Owner, i.Owner, i.Name, () => i.Value = value); }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path does anything; this class has no finalizer, so the false
            // branch is never taken from within the class itself.
            if (disposing)
            {
                // Cleanup managed objects by calling their Dispose() methods.            
                ReleaseManagedResources();
            }
        }
        
        /// <summary>
		/// Dispose the Object, make sure it is destructed
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
            GC.SuppressFinalize(this);
		}
    }
}
