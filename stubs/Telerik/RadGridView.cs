// Stand-in for the Telerik RadGridView (a commercial grid control that cannot be had here): a plain WPF
// control holding the items, selection, columns and edit events that the callers use. It draws its rows in
// a WPF ListView whose GridView has one column per visible entry of Columns (the header, and each cell the
// column's CellTemplate or CellTemplateSelector or else its bound value); one row is selected at a time,
// two-way with SelectedItem. Double-click or F2 starts editing a cell (BeginningEdit, the column's
// CellEditTemplate), Enter commits and Esc cancels it (CellEditEnded); Del deletes the selected rows
// (Deleting). Grouping, sorting, hierarchy rows, widths and frozen columns are not drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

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
            DependencyProperty.Register("ShowColumnHeaders", typeof(bool), typeof(GridViewDataControl),
                new PropertyMetadata(true, (d, e) => ((GridViewDataControl)d).BuildColumns()));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(GridViewDataControl), new PropertyMetadata(false));

        private readonly GridViewColumnCollection _Columns = new GridViewColumnCollection();
        private readonly ObservableCollection<object> _SelectedItems = new ObservableCollection<object>();
        private readonly GridViewItemCollection _Items;
        private readonly ListView _View = new ListView { SelectionMode = SelectionMode.Single };

        public GridViewDataControl()
        {
            _Items = new GridViewItemCollection(this);
            _View.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ItemsSource") { Source = this });
            _View.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedItem") { Source = this, Mode = BindingMode.TwoWay });
            _View.MouseDoubleClick += (s, e) =>
            {
                var cell = FindCell(e.OriginalSource as DependencyObject);
                if (cell != null)
                {
                    BeginEditCell(cell.Content, ((CellTemplateSelector)cell.ContentTemplateSelector).Column);
                }
            };
            _View.PreviewKeyDown += OnViewKeyDown;
            _Columns.CollectionChanged += (s, e) =>
            {
                foreach (var column in e.NewItems == null ? new GridViewColumn[0] : e.NewItems.Cast<GridViewColumn>())
                {
                    column.IsVisibleChanged += (c, a) => BuildColumns();
                }
                BuildColumns();
            };
            BuildColumns();
            AddLogicalChild(_View);
            AddVisualChild(_View);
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

        #region Drawing

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _View;
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new object[] { _View }.GetEnumerator(); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _View.Measure(constraint);
            return _View.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _View.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        /// <summary>
        /// One ListView column per visible grid column; the header row is hidden without ShowColumnHeaders.
        /// </summary>
        private void BuildColumns()
        {
            var view = new System.Windows.Controls.GridView();
            if (!ShowColumnHeaders)
            {
                view.ColumnHeaderContainerStyle = new Style(typeof(GridViewColumnHeader));
                view.ColumnHeaderContainerStyle.Setters.Add(new Setter(VisibilityProperty, Visibility.Collapsed));
            }
            foreach (var column in _Columns.Where(c => c.IsVisible))
            {
                var viewColumn = new System.Windows.Controls.GridViewColumn { CellTemplateSelector = new CellTemplateSelector(this, column) };
                BindingOperations.SetBinding(viewColumn, System.Windows.Controls.GridViewColumn.HeaderProperty, new Binding("Header") { Source = column });
                view.Columns.Add(viewColumn);
            }
            _View.View = view;
        }

        /// <summary>
        /// F2 starts editing the selected row, Enter commits, Esc cancels, Del deletes the selected rows.
        /// </summary>
        private void OnViewKeyDown(object sender, KeyEventArgs e)
        {
            if (CurrentCell == null && e.Key == Key.F2)
            {
                e.Handled = BeginEditCell(SelectedItem, _Columns.FirstOrDefault(c => c.IsVisible && !c.IsReadOnly && c.CellEditTemplate != null));
            }
            else if (CurrentCell != null && (e.Key == Key.Enter || e.Key == Key.Escape))
            {
                var box = Keyboard.FocusedElement as TextBox;
                var expression = box == null ? null : box.GetBindingExpression(TextBox.TextProperty);
                if (expression != null && e.Key == Key.Enter)
                {
                    expression.UpdateSource();
                }
                else if (expression != null)
                {
                    expression.UpdateTarget();
                }
                e.Handled = e.Key == Key.Enter ? CommitEdit() : CancelEdit();
            }
            else if (CurrentCell == null && e.Key == Key.Delete && CanUserDeleteRows && SelectedItems.Count > 0)
            {
                Delete(SelectedItems.ToList());
                e.Handled = true;
            }
        }

        /// <summary>
        /// The cell of a row that holds source, or null.
        /// </summary>
        private static ContentPresenter FindCell(DependencyObject source)
        {
            while (source != null && !(source is ContentPresenter && ((ContentPresenter)source).ContentTemplateSelector is CellTemplateSelector))
            {
                source = source is Visual ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }
            return (ContentPresenter)source;
        }

        private bool BeginEditCell(object item, GridViewColumn column)
        {
            return CurrentCell == null && item != null && column != null && BeginEdit(item, column);
        }

        /// <summary>
        /// Redraws the rows so that the edited cell shows its edit template, and focuses the editor.
        /// </summary>
        private void RedrawRows()
        {
            var editedItem = CurrentCell == null ? null : CurrentCell.DataContext;
            _View.Items.Refresh();
            if (editedItem != null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    var row = _View.ItemContainerGenerator.ContainerFromItem(editedItem) as UIElement;
                    if (row != null)
                    {
                        row.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                    }
                }), System.Windows.Threading.DispatcherPriority.Loaded);
            }
        }

        /// <summary>
        /// Picks a cell's template: the edit template for the cell being edited, else the column's
        /// template, else a text of the column's bound value.
        /// </summary>
        private class CellTemplateSelector : DataTemplateSelector
        {
            private readonly GridViewDataControl _Owner;

            public CellTemplateSelector(GridViewDataControl owner, GridViewColumn column)
            {
                _Owner = owner;
                Column = column;
            }

            public GridViewColumn Column { get; private set; }

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                var current = _Owner.CurrentCell;
                if (current != null && current.Column == Column && Equals(current.DataContext, item) && Column.CellEditTemplate != null)
                {
                    return Column.CellEditTemplate;
                }
                if (Column.CellTemplate != null || Column.CellTemplateSelector == null)
                {
                    return Column.CellTemplate ?? CreateValueTemplate();
                }
                return Column.CellTemplateSelector.SelectTemplate(item, container);
            }

            private DataTemplate CreateValueTemplate()
            {
                var text = new FrameworkElementFactory(typeof(TextBlock));
                var bound = Column as GridViewBoundColumnBase;
                if (bound != null && bound.DataMemberBinding != null)
                {
                    text.SetBinding(TextBlock.TextProperty, bound.DataMemberBinding);
                }
                return new DataTemplate { VisualTree = text };
            }
        }

        #endregion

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
            RedrawRows();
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
            RedrawRows();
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

        public void ScrollIntoView(object dataItem)
        {
            _View.ScrollIntoView(dataItem);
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
    /// Cell selection is made by the user in the drawn grid; this stand-in selects rows, not cells, so
    /// the event that carries these is never raised.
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
