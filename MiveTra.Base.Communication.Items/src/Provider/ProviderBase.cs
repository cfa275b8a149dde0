/*
 * Defines the abstract base that a data provider derives from. Derived classes supply
 * initialization from string parameters, a browser, a state, and batched connect, disconnect,
 * read, write and auto-update operations over Item arrays, which return ItemResults or
 * ItemValueResults. Listeners get two events: DataChanged, which carries no reasons, and
 * StateChanged. Static helpers let derived providers read, attach and clear the provider-side
 * object held by an Item, and raise that item's change notifications. The standard dispose pattern
 * routes both explicit disposal and finalization into one abstract Dispose(bool).
 */
using System;
using System.Collections.Generic;
using MiveTra.Base.Communication.Items.Browse;

namespace MiveTra.Base.Communication.Items.Provider {
    public abstract class ProviderBase : IDisposable {

        #region Abstract properties & methods

        protected internal abstract void Initialize( IDictionary<string, string> parameters );

        public abstract IItemBrowser CreateBrowser( string entryNode = null );

        public abstract string HostName { get; }

        #endregion Abstract properties & methods


        #region Data access interface

        protected internal abstract ItemResults Connect( Item[] items );

        protected internal abstract ItemResults Disconnect( Item[] items );

        protected internal abstract ItemValueResults Read( Item[] items );

        protected internal abstract ItemResults Write( Item[] items, Object[] values );

        protected internal abstract ItemResults ChangeAutoUpdate( Item[] items, Boolean[] autoUpdate );

        #endregion Data access interface


        #region Events

        protected internal event EventHandler<ItemProviderDataChangedEventArgs> DataChanged;

        /// <summary>
        /// Passes null event args, so subscribers must not read members of e.
        /// </summary>
        protected void OnDataChanged() {
            if ( DataChanged != null ) {
                DataChanged( this, null );  // we do not want to provide any reasons
            }
        }

        public event EventHandler<ProviderStateChangedEventArgs> StateChanged;

        protected void OnStateChanged( ProviderStateChangedEventArgs eventArgs ) {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a NullReferenceException.
            EventHandler<ProviderStateChangedEventArgs> handler = StateChanged;
            if ( handler != null ) {
                handler( this, eventArgs );
            }
        }

        #endregion Events


        #region Provider state

        protected internal abstract ProviderState State { get; }

        #endregion Provider state


        #region IDisposable implementation

        /// <summary>
        /// Runs only if Dispose() did not suppress finalization, and passes false to mark a call
        /// from the finalizer rather than from Dispose().
        /// </summary>
        ~ProviderBase() {
            Dispose( false );
        }

        public void Dispose() {
            Dispose( true );
            // Suppressing finalization after cleanup stops the finalizer from running
            // Dispose(false) a second time.
            GC.SuppressFinalize( this );
        }

        protected abstract void Dispose( bool disposing );

        #endregion IDisposable implementation


        #region Provider support methods (since properties and methods are intended to be protected)

        protected internal static IProviderItem GetProviderItem( Item item ) {
            if ( item == null ) {
                throw new ArgumentNullException( "item" );
            }

            return item.ProviderItem;
        }

        protected internal static void AttachProviderItem( Item item, IProviderItem providerItem ) {
            if ( item == null ) {
                throw new ArgumentNullException( "item" );
            }

            if ( providerItem == null ) {
                throw new ArgumentNullException( "providerItem" );
            }

            // Overwrites any provider object already attached to the item.
            item.ProviderItem = providerItem;
        }

        protected internal static void DetachProviderItem( Item item, IProviderItem providerItem ) {
            if ( item == null ) {
                throw new ArgumentNullException( "item" );
            }

            if ( providerItem == null ) {
                throw new ArgumentNullException( "providerItem" );
            }

            // Clears the item's link whatever object it held, because providerItem is only checked
            // for null.
            item.ProviderItem = null;
        }

        protected internal static void OnItemChanged( Item item, ItemChangedEventArgs args ) {
            if ( item == null ) {
                throw new ArgumentNullException( "item" );
            }

            // Changing is raised before Changed, and both get the same args object.
            item.OnChanging( args );
            item.OnChanged( args );
        }

        #endregion Provider support methods
    }
}
