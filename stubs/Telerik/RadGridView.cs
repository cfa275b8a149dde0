// Stand-in for the Telerik RadGridView (a commercial grid control that cannot be had here): a plain WPF
// control holding the items, selection, columns and edit events that the callers use. It draws no rows
// of its own; its members keep and report what the callers set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    public enum GridViewValidationMode
    {
        Default,
        InEditMode
    }

    /// <summary>
    /// The items of a grid: the collection set as ItemsSource.
    /// </summary>
    public class GridViewItemCollection
    {
        private readonly GridViewDataControl _Owner;

        internal GridViewItemCollection(GridViewDataControl owner)
        {
            _Owner = owner;
        }

        public IEnumerable SourceCollection
        {
            get { return _Owner.ItemsSource; }
        }
    }

    /// <summary>
    /// Base of the grid: items, selection, columns and editing.
    /// </summary>
    public class GridViewDataControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(GridViewDataControl), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(GridViewDataControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemChanged));

        public static readonly DependencyProperty ShowColumnHeadersProperty =
            DependencyProperty.Register("ShowColumnHeaders", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(true));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(false));

        private readonly GridViewColumnCollection _Columns = new GridViewColumnCollection();
        private readonly ObservableCollection<object> _SelectedItems = new ObservableCollection<object>();
        private readonly GridViewItemCollection _Items;

        public GridViewDataControl()
        {
            _Items = new GridViewItemCollection(this);
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public GridViewItemCollection Items
        {
            get { return _Items; }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public ObservableCollection<object> SelectedItems
        {
            get { return _SelectedItems; }
        }

        public GridViewColumnCollection Columns
        {
            get { return _Columns; }
        }

        public bool ShowColumnHeaders
        {
            get { return (bool)GetValue(ShowColumnHeadersProperty); }
            set { SetValue(ShowColumnHeadersProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public bool AutoGenerateColumns { get; set; } = true;

        public bool? IsSynchronizedWithCurrentItem { get; set; }

        public bool CanUserSortColumns { get; set; } = true;

        public bool CanUserInsertRows { get; set; }

        public bool CanUserDeleteRows { get; set; }

        public GridViewValidationMode ValidatesOnDataErrors { get; set; }

        public DataTemplate HierarchyChildTemplate { get; set; }

        /// <summary>
        /// The cell being edited, or null.
        /// </summary>
        public GridViewCell CurrentCell { get; protected set; }

        public event EventHandler<SelectionChangeEventArgs> SelectionChanged;

        public event EventHandler<GridViewSelectedCellsChangingEventArgs> SelectedCellsChanging;

        public event EventHandler<GridViewBeginningEditRoutedEventArgs> BeginningEdit;

        public event EventHandler<GridViewCellEditEndedEventArgs> CellEditEnded;

        public event EventHandler<GridViewDeletingEventArgs> Deleting;

        /// <summary>
        /// Keeps SelectedItems in line with SelectedItem and raises SelectionChanged.
        /// </summary>
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridViewDataControl)d;
            grid._SelectedItems.Clear();
            if (e.NewValue != null)
            {
                grid._SelectedItems.Add(e.NewValue);
            }
            var selectionChanged = grid.SelectionChanged;
            if (selectionChanged != null)
            {
                selectionChanged(grid, new SelectionChangeEventArgs());
            }
        }

        /// <summary>
        /// Starts editing a cell of the row item; false when a BeginningEdit handler cancels it.
        /// </summary>
        public bool BeginEdit(object item, GridViewColumn column)
        {
            if (IsReadOnly || (column != null && column.IsReadOnly))
            {
                return false;
            }
            var row = new GridViewRow { DataContext = item };
            var cell = new GridViewCell(this, row, column);
            var args = new GridViewBeginningEditRoutedEventArgs(row, cell);
            var beginningEdit = BeginningEdit;
            if (beginningEdit != null)
            {
                beginningEdit(this, args);
            }
            if (args.Cancel)
            {
                return false;
            }
            CurrentCell = cell;
            return true;
        }

        /// <summary>
        /// Ends the edit of the current cell and raises CellEditEnded with the action.
        /// </summary>
        internal bool EndEdit(GridViewCell cell, GridViewEditAction action)
        {
            if (cell == null || cell != CurrentCell)
            {
                return false;
            }
            CurrentCell = null;
            var cellEditEnded = CellEditEnded;
            if (cellEditEnded != null)
            {
                cellEditEnded(this, new GridViewCellEditEndedEventArgs(cell, action));
            }
            return true;
        }

        public bool CommitEdit()
        {
            return CurrentCell == null || EndEdit(CurrentCell, GridViewEditAction.Commit);
        }

        public bool CancelEdit()
        {
            return CurrentCell == null || EndEdit(CurrentCell, GridViewEditAction.Cancel);
        }

        /// <summary>
        /// Removes the items from an IList ItemsSource unless a Deleting handler cancels it.
        /// </summary>
        public void Delete(IEnumerable<object> items)
        {
            var args = new GridViewDeletingEventArgs(new List<object>(items));
            var deleting = Deleting;
            if (deleting != null)
            {
                deleting(this, args);
            }
            var list = ItemsSource as IList;
            if (args.Cancel || list == null)
            {
                return;
            }
            foreach (var item in args.Items)
            {
                list.Remove(item);
            }
        }

        /// <summary>
        /// This stand-in draws no rows, so there is nothing to scroll.
        /// </summary>
        public void ScrollIntoView(object dataItem)
        {
        }
    }

    /// <summary>
    /// The grid control.
    /// </summary>
    public class RadGridView : GridViewDataControl
    {
        public bool CanUserGroupRows { get; set; } = true;

        public int FrozenColumnCount { get; set; }
    }

    /// <summary>
    /// A row; its DataContext is the row item.
    /// </summary>
    public class GridViewRow : Control
    {
    }

    /// <summary>
    /// A cell of a row.
    /// </summary>
    public class GridViewCell : Control
    {
        private readonly GridViewDataControl _Owner;

        public GridViewCell(GridViewDataControl owner, GridViewRow parentRow, GridViewColumn column)
        {
            _Owner = owner;
            ParentRow = parentRow;
            Column = column;
            if (parentRow != null)
            {
                DataContext = parentRow.DataContext;
            }
        }

        public GridViewRow ParentRow { get; private set; }

        public GridViewColumn Column { get; private set; }

        public bool CommitEdit()
        {
            return _Owner != null && _Owner.EndEdit(this, GridViewEditAction.Commit);
        }

        public bool CancelEdit()
        {
            return _Owner != null && _Owner.EndEdit(this, GridViewEditAction.Cancel);
        }
    }

    public class SelectionChangeEventArgs : EventArgs
    {
    }

    public class GridViewBeginningEditRoutedEventArgs : EventArgs
    {
        public GridViewBeginningEditRoutedEventArgs(GridViewRow row, GridViewCell cell)
        {
            Row = row;
            Cell = cell;
        }

        public GridViewRow Row { get; private set; }

        public GridViewCell Cell { get; private set; }

        public bool Cancel { get; set; }
    }

    public class GridViewCellEditEndedEventArgs : EventArgs
    {
        public GridViewCellEditEndedEventArgs(GridViewCell cell, GridViewEditAction editAction)
        {
            Cell = cell;
            EditAction = editAction;
        }

        public GridViewCell Cell { get; private set; }

        public GridViewEditAction EditAction { get; private set; }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public enum GridViewEditAction
    {
        Commit,
        Cancel
    }

    /// <summary>
    /// Cell selection is made by the user in the drawn grid; this stand-in draws none, so the
    /// event that carries these is never raised.
    /// </summary>
    public class GridViewSelectedCellsChangingEventArgs : EventArgs
    {
    }

    public class GridViewDeletingEventArgs : CancelEventArgs
    {
        public GridViewDeletingEventArgs(IEnumerable<object> items)
        {
            Items = items;
        }

        public IEnumerable<object> Items { get; private set; }
    }
}

namespace Telerik.Windows.Data
{
    /// <summary>
    /// The grid's observable collection (its namespace is imported by the callers).
    /// </summary>
    public class RadObservableCollection<T> : ObservableCollection<T>
    {
    }
}
