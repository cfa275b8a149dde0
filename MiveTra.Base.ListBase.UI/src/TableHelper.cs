using System;
using System.Windows;

using MiveTra.Base.UI.Controls;
using System.Windows.Controls;

namespace MiveTra.Base.ListBase.UI
{
    /// <summary>
    /// Diese Klasse stellt die Properties für das einfache Binden an einen Table zur Verfügung.
    /// </summary>
    public static class TableHelper
    {
        #region AttachTableAdapter

        // Using a DependencyProperty as the backing store for AttachAdapter.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty AttachTableAdapterProperty =
            DependencyProperty.RegisterAttached("AttachTableAdapter",
                typeof(TableAdapter), typeof(TableHelper),
                new FrameworkPropertyMetadata((TableAdapter)null,
                    new PropertyChangedCallback(OnAttachTableAdapterChanged)));

        /// <summary>
        /// Attached-property setter used by XAML; the element must not be null, while a null value
        /// is allowed and unlinks the table.
        /// </summary>
        public static void SetAttachTableAdapter(DependencyObject element, TableAdapter value)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            element.SetValue(AttachTableAdapterProperty, value);
        }

        public static TableAdapter GetAttachTableAdapter(DependencyObject element)
        {
            if (element == null)
                throw new ArgumentNullException("element");
            return (TableAdapter)element.GetValue(AttachTableAdapterProperty);
        }

        /// <summary>
        /// Wenn Value auf null gesetzt wird, werden der Columns und SrcList auf null gesetzt.
        /// </summary>
        private static void OnAttachTableAdapterChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            // Only Table controls react; on any other element the value is stored but nothing is
            // attached.
            Table Table = depObj as Table;

            if (Table == null)
                return;

            // Re-setting the same adapter instance does nothing, so the table is not detached and
            // attached again.
            if (!Object.ReferenceEquals(e.NewValue, e.OldValue))
            {
                // 1. Alten TableAdapter entfernen                
                if (e.OldValue != null)
                {
                    // The old adapter is detached first so it no longer drives this table before
                    // the new one takes over or the table is cleared.
                    TableAdapter TableAdapter = e.OldValue as TableAdapter;
                    if (TableAdapter != null)
                        TableAdapter.DetachTable(Table);
                }


                // 2. Wenn e.NewValue == null ist, dann müssen die ItemsSource.Columns des Tables entfernt werden.
                if (e.NewValue == null)
                {
                    // Without an adapter the table keeps no stale rows or columns and is disabled;
                    // attaching a new adapter does not re-enable it here.
                    Table.ItemsSource = null;
                    Table.ClearColumns();

                    Table.IsEnabled = false;
                }
                else
                {
                    // 3. Neuen TableAdapter setzen
                    TableAdapter TableAdapter = e.NewValue as TableAdapter;
                    // A value that is not a TableAdapter is ignored.
                    if (TableAdapter != null)
                        TableAdapter.AttachToTable(Table);
                }
            }
        }

        #endregion AttachTableAdapter  
    }
}
