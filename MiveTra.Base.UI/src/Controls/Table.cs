using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MiveTra.Base.UI.Windows;

using Telerik.Windows.Controls;

using ApplicationResources = MiveTra.Base.UI.Properties.Resources;

namespace MiveTra.Base.UI.Controls
{
    /// <summary>
    /// The grid of the theme. Its context menu (shown in the context menu column) offers the row
    /// commands the owner sets: edit in dialog (parameter TableEditRowData), new and new above
    /// (parameter the selected row), copy, cut, paste, paste above (the selected row) and delete
    /// (parameter SelectedItems).
    /// </summary>
    public class Table : RadGridView
    {
        #region Dependency properties

        public static readonly DependencyProperty ExtentProperty =
            DependencyProperty.Register("Extent", typeof(ExtentTable), typeof(Table), new FrameworkPropertyMetadata(ExtentTable.Fit, OnExtentChanged));

        public static readonly DependencyProperty IsContextMenuColumnVisibleProperty =
            DependencyProperty.Register("IsContextMenuColumnVisible", typeof(bool), typeof(Table), new FrameworkPropertyMetadata(false, OnIsContextMenuColumnVisibleChanged));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.RegisterAttached("MinValue", typeof(double?), typeof(Table), new PropertyMetadata(null));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.RegisterAttached("MaxValue", typeof(double?), typeof(Table), new PropertyMetadata(null));

        #endregion

        private readonly ObservableCollection<object> _HierarchyBreadcrumb = new ObservableCollection<object>();
        private ContextMenuColumn _ContextMenuColumn;

        static Table()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Table), new FrameworkPropertyMetadata(typeof(Table)));
        }

        public Table()
        {
            // the first entry stands for the table's own level (home)
            _HierarchyBreadcrumb.Add(this);
            ContextMenu = new ContextMenu();
            ContextMenuOpening += (s, e) => FillContextMenu();
        }

        #region Properties

        public bool IsContextMenuColumnVisible
        {
            get { return (bool)GetValue(IsContextMenuColumnVisibleProperty); }
            set { SetValue(IsContextMenuColumnVisibleProperty, value); }
        }

        /// <summary>
        /// Number of columns frozen at the left.
        /// </summary>
        public int FixedColumnsCount
        {
            get { return FrozenColumnCount; }
            set { FrozenColumnCount = value; }
        }

        /// <summary>
        /// The hierarchy levels shown; the first entry is the table's own level.
        /// </summary>
        public ObservableCollection<object> HierarchyBreadcrumb
        {
            get { return _HierarchyBreadcrumb; }
        }

        public bool CanUserEditInDialog { get; set; }

        /// <summary>
        /// True: the rows are checked for changes before they are left.
        /// </summary>
        public bool CheckForChanges { get; set; }

        public ICommand EditInDialogCommand { get; set; }

        public ICommand NewItemCommand { get; set; }

        public ICommand NewItemAboveCommand { get; set; }

        public ICommand CopyItemCommand { get; set; }

        public ICommand CutItemCommand { get; set; }

        public ICommand PasteItemCommand { get; set; }

        public ICommand PasteItemAboveCommand { get; set; }

        public ICommand DeleteItemCommand { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Lowest value an edit of the column accepts.
        /// </summary>
        public static void SetMinValue(DependencyObject column, double? value)
        {
            column.SetValue(MinValueProperty, value);
        }

        /// <summary>
        /// Highest value an edit of the column accepts.
        /// </summary>
        public static void SetMaxValue(DependencyObject column, double? value)
        {
            column.SetValue(MaxValueProperty, value);
        }

        /// <summary>
        /// Removes all columns but the context menu column.
        /// </summary>
        public void ClearColumns()
        {
            for (int i = Columns.Count - 1; i >= 0; i--)
            {
                if (Columns[i] != _ContextMenuColumn)
                {
                    Columns.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Goes back to the table's own level.
        /// </summary>
        public void HierarchyNavigateHome()
        {
            while (_HierarchyBreadcrumb.Count > 1)
            {
                _HierarchyBreadcrumb.RemoveAt(_HierarchyBreadcrumb.Count - 1);
            }
        }

        private static void OnExtentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var table = (Table)d;
            table.VerticalAlignment = (ExtentTable)e.NewValue == ExtentTable.Fit ? VerticalAlignment.Stretch : VerticalAlignment.Top;
        }

        private static void OnIsContextMenuColumnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var table = (Table)d;
            if ((bool)e.NewValue)
            {
                if (table._ContextMenuColumn == null)
                {
                    table._ContextMenuColumn = new ContextMenuColumn();
                    table.Columns.Insert(0, table._ContextMenuColumn);
                }
            }
            else if (table._ContextMenuColumn != null)
            {
                table.Columns.Remove(table._ContextMenuColumn);
                table._ContextMenuColumn = null;
            }
        }

        /// <summary>
        /// Data for the edit dialog: the selected row and one cell per column.
        /// </summary>
        internal TableEditRowData CreateEditRowData()
        {
            return new TableEditRowData
            {
                SelectedItem = SelectedItem,
                CellInfo = Columns.Select(c => new GridViewCellInfo(SelectedItem, c)).ToList()
            };
        }

        private void FillContextMenu()
        {
            ContextMenu.Items.Clear();
            if (CanUserEditInDialog)
            {
                AddMenuItem(ApplicationResources.EditInDialog, EditInDialogCommand, CreateEditRowData());
            }
            if (CanUserInsertRows)
            {
                AddMenuItem(ApplicationResources.New, NewItemCommand, SelectedItem);
                AddMenuItem(ApplicationResources.New + " (" + ApplicationResources.Above + ")", NewItemAboveCommand, SelectedItem);
            }
            AddMenuItem(ApplicationResources.Copy, CopyItemCommand, SelectedItem);
            AddMenuItem(ApplicationResources.Cut, CutItemCommand, SelectedItem);
            AddMenuItem(ApplicationResources.Paste, PasteItemCommand, SelectedItem);
            AddMenuItem(ApplicationResources.Paste + " (" + ApplicationResources.Above + ")", PasteItemAboveCommand, SelectedItem);
            if (CanUserDeleteRows)
            {
                AddMenuItem(ApplicationResources.Delete, DeleteItemCommand, SelectedItems);
            }
        }

        private void AddMenuItem(string header, ICommand command, object parameter)
        {
            if (command == null)
            {
                return;
            }
            ContextMenu.Items.Add(new MenuItem { Header = header, Command = command, CommandParameter = parameter });
        }

        #endregion
    }

    /// <summary>
    /// The column of a table that opens the table's context menu for its row.
    /// </summary>
    public class ContextMenuColumn : Telerik.Windows.Controls.GridViewColumn
    {
        public ContextMenuColumn()
        {
            IsReadOnly = true;
            Header = string.Empty;
        }
    }

    /// <summary>
    /// A column bound to a member of the row.
    /// </summary>
    public class GridViewDataColumn : GridViewBoundColumnBase
    {
        /// <summary>
        /// Without a template of its own, the column edits its member in an InputField labelled
        /// with the header.
        /// </summary>
        public override DataTemplate CellEditTemplate
        {
            get { return base.CellEditTemplate ?? CreateInputFieldTemplate(); }
            set { base.CellEditTemplate = value; }
        }

        private DataTemplate CreateInputFieldTemplate()
        {
            if (DataMemberBinding == null)
            {
                return null;
            }
            var inputField = new FrameworkElementFactory(typeof(InputField));
            inputField.SetValue(InputField.LabelProperty, System.Convert.ToString(Header, System.Globalization.CultureInfo.CurrentCulture));
            inputField.SetBinding(TextBox.TextProperty, DataMemberBinding.CloneBinding(!IsReadOnly));
            return new DataTemplate { VisualTree = inputField };
        }
    }

    /// <summary>
    /// A column that edits a bool member of the row with a check box.
    /// </summary>
    public class GridViewCheckBoxColumn : GridViewBoundColumnBase
    {
    }

    /// <summary>
    /// A column that picks the member's value from a list.
    /// </summary>
    public class GridViewComboBoxColumn : GridViewBoundColumnBase
    {
        public IEnumerable ItemsSource { get; set; }

        public string DisplayMemberPath { get; set; }

        /// <summary>
        /// Without a template of its own, the cell shows the DisplayMemberPath of the picked item.
        /// </summary>
        public override DataTemplate CellTemplate
        {
            get { return base.CellTemplate ?? CreateTextTemplate(); }
            set { base.CellTemplate = value; }
        }

        /// <summary>
        /// Without a template of its own, the column picks its member from ItemsSource in a ComboBox.
        /// </summary>
        public override DataTemplate CellEditTemplate
        {
            get { return base.CellEditTemplate ?? CreateComboBoxTemplate(); }
            set { base.CellEditTemplate = value; }
        }

        private DataTemplate CreateTextTemplate()
        {
            if (DataMemberBinding == null)
            {
                return null;
            }
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(DisplayMemberPath));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.ContentTemplateProperty, new DataTemplate { VisualTree = text });
            content.SetBinding(ContentPresenter.ContentProperty, DataMemberBinding.CloneBinding(false));
            return new DataTemplate { VisualTree = content };
        }

        private DataTemplate CreateComboBoxTemplate()
        {
            if (DataMemberBinding == null)
            {
                return null;
            }
            var comboBox = new FrameworkElementFactory(typeof(ComboBox));
            comboBox.SetValue(ItemsControl.ItemsSourceProperty, ItemsSource);
            comboBox.SetValue(ItemsControl.DisplayMemberPathProperty, DisplayMemberPath);
            comboBox.SetValue(UIElement.IsEnabledProperty, !IsReadOnly);
            comboBox.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, DataMemberBinding.CloneBinding(!IsReadOnly));
            return new DataTemplate { VisualTree = comboBox };
        }
    }
}
