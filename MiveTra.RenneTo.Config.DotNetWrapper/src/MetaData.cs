/*
 * Exposes native metadata through the IMetaData interface by resolving the stored pointer to a
 * CfgMetaData on each access. Reads return the resolved object's values directly. Every change to
 * Name, Origin or the item list goes through the resolved object's Mgr.EditMetaData. That call
 * receives the owner, the metadata, the affected item name (null for metadata-level edits) and a
 * lambda that carries out the change.
 */
using System;
using MiveTra.RenneTo.Config.Library;
using System.Runtime.InteropServices;

namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    /// <summary>
    /// opaque type for a metadata interface
    /// </summary>
    class MetaData : IMetaData, IDisposable
    {
       /// <summary>
       /// The only state in the class; the constructor assigns it and nothing changes it
       /// afterwards.
       /// </summary>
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

        private CfgMetaData X
        {
            get { unsafe { return Native.Target<CfgMetaData>(_metaDataRef); } }
        }

        public string Name
        {
            get { return X.Name; }
            // Resolving X once into m means the lambda captures that single object rather than
            // resolving the pointer again.
            set { var m = X;
                // Null is passed as the item name because this edit touches the metadata itself,
                // not one of its items.
                m.Mgr.EditMetaData(m.Owner, m, null, () => m.Name = value); }
        }

        public string Origin
        {
            get { return X.Origin; }
            set { var m = X;
                m.Mgr.EditMetaData(m.Owner, m, null, () => m.Origin = value); }
        }

        public System.Collections.Generic.IEnumerable<IMetaDataItem> MetaDataItems
        {
            get { return Wrap.List(X.Items, Wrap.MetaDataItem); }
        }

        public IMetaDataItem AddMetaDataItem(string name, string value)
        {
            var m = X;
            // The new item is linked to the same Mgr and to m as its Owner before it reaches the
            // list.
            var item = new CfgMetaDataItem { Mgr = m.Mgr, Owner = m, Name = name, Value = value };
            m.Mgr.EditMetaData(m.Owner, m, name, () => m.Items.Add(item));
            // The wrapper is built from the local item and returned unconditionally, whatever
            // EditMetaData did with the lambda.
            return Wrap.MetaDataItem(item);
        }

        public void RemoveMetaDataItem(IMetaDataItem metaDataItem)
        {
            var m = X;
            // This call converts the interface argument back into a CfgMetaDataItem.
            var item = Wrap.MetaDataItem(metaDataItem);
            // A null argument, or an item that belongs to another metadata list, is silently
            // ignored with no edit reported.
            if (item != null && m.Items.Contains(item))
            {
                m.Mgr.EditMetaData(m.Owner, m, item.Name, () => m.Items.Remove(item));
            }
        }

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
