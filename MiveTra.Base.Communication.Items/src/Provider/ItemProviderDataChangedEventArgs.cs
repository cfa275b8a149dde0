using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MiveTra.Base.Communication.Items.Provider
{
    /// <summary>
    /// Object to transport the item value results on data changed event. Changes are collected while external event loop is working.
    /// The change is first added to the change list (this) and after processing the external event loop is informed.
    /// </summary>
    public class ItemProviderDataChangedEventArgs : EventArgs
    {
        /// <summary>
        /// List with the item value changes.
        /// </summary>
        private readonly ReadOnlyCollection<ItemValueResult> _ValueResults;

        /// <summary>
        /// Constructor of ItemProviderDataChangedEventArgs
        /// </summary>
        /// <param name="results">Item value results with changed values.</param>
        public ItemProviderDataChangedEventArgs(IEnumerable<ItemValueResult> results)
        {
            // The input is copied into a new list before wrapping, so later changes to the
            // caller's sequence do not show up in ValueResults. A null results argument throws
            // here.
            _ValueResults = new ReadOnlyCollection<ItemValueResult>(new List<ItemValueResult>(results));
        }

        /// <summary>
        /// Returns list of item value results to the caller.
        /// </summary>
        public ReadOnlyCollection<ItemValueResult> ValueResults
        {
            // The same read-only instance is returned on every call, so handlers cannot add or
            // remove results.
            get { return _ValueResults; }
        }
    }
}
