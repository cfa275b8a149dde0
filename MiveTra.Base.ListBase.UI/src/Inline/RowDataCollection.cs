/*
 * Observable list of rows that can raise a Replace event for a row with itself as both old and new
 * item, so bound views re-read that row, for example after a filter change.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace MiveTra.Base.ListBase.UI.Inline
{
    public class RowDataCollection : ObservableCollection<RowData>
    {
        internal void RefreshRowsForFilter(RowData rowData, int index)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, rowData, rowData, index));
        }
    }
}
