// Stand-in for the column types of the Telerik RadGridView (a commercial grid control that cannot be had
// here): plain dependency objects that keep what the callers set and that the grid draws; only the members
// the code uses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A column of <see cref="GridViewDataControl"/>.
    /// </summary>
    public class GridViewColumn : FrameworkContentElement
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(GridViewColumn), new PropertyMetadata(null));

        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(GridViewColumn),
                new PropertyMetadata(true, (d, e) => ((GridViewColumn)d).IsVisibleChanged?.Invoke(d, EventArgs.Empty)));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(GridViewColumn), new PropertyMetadata(false));

        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(GridViewLength), typeof(GridViewColumn), new PropertyMetadata(GridViewLength.Auto));

        public static readonly DependencyProperty MinWidthProperty =
            DependencyProperty.Register("MinWidth", typeof(double), typeof(GridViewColumn), new PropertyMetadata(0d));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public GridViewLength Width
        {
            get { return (GridViewLength)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public double MinWidth
        {
            get { return (double)GetValue(MinWidthProperty); }
            set { SetValue(MinWidthProperty, value); }
        }

        public string ColumnGroupName { get; set; }

        /// <summary>
        /// Position among the grid's columns; -1 until the column belongs to a grid.
        /// </summary>
        public int DisplayIndex { get; set; } = -1;

        public virtual DataTemplate CellTemplate { get; set; }

        public DataTemplateSelector CellTemplateSelector { get; set; }

        public virtual DataTemplate CellEditTemplate { get; set; }

        public DataTemplateSelector CellEditTemplateSelector { get; set; }

        /// <summary>
        /// Raised when IsVisible changes, so that the grid redraws its columns.
        /// </summary>
        internal event EventHandler IsVisibleChanged;
    }

    /// <summary>
    /// A column bound to a member of the row item.
    /// </summary>
    public class GridViewBoundColumnBase : GridViewColumn
    {
        public Binding DataMemberBinding { get; set; }

        public Type DataType { get; set; }

        public string DataFormatString { get; set; }

        public GridView.GridViewEditTriggers EditTriggers { get; set; }

        public bool AutoSelectOnEdit { get; set; }
    }

    /// <summary>
    /// The grid's columns; keeps <see cref="GridViewColumn.DisplayIndex"/> equal to the position.
    /// </summary>
    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
        public void AddRange(IEnumerable<GridViewColumn> columns)
        {
            foreach (var column in columns)
            {
                Add(column);
            }
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].DisplayIndex = i;
            }
            base.OnCollectionChanged(e);
        }
    }

    /// <summary>
    /// A cell, named by its row item and column.
    /// </summary>
    public class GridViewCellInfo
    {
        public GridViewCellInfo(object item, GridViewColumn column)
        {
            Column = column;
        }

        public GridViewColumn Column { get; private set; }
    }

    public enum GridViewLengthUnitType
    {
        Auto,
        Star
    }

    /// <summary>
    /// Width of a grid column.
    /// </summary>
    public struct GridViewLength
    {
        private readonly double _Value;
        private readonly GridViewLengthUnitType _UnitType;

        public GridViewLength(double value, GridViewLengthUnitType unitType)
        {
            _Value = value;
            _UnitType = unitType;
        }

        public static GridViewLength Auto
        {
            get { return new GridViewLength(1, GridViewLengthUnitType.Auto); }
        }

        /// <summary>
        /// "Auto", "*" or "2*".
        /// </summary>
        public override string ToString()
        {
            if (_UnitType == GridViewLengthUnitType.Auto)
            {
                return _UnitType.ToString();
            }
            return _Value == 1 ? "*" : _Value.ToString(CultureInfo.InvariantCulture) + "*";
        }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Converts <see cref="GridViewLength"/> to its text (TypeConverter's default: GridViewLength.ToString).
    /// </summary>
    public class GridViewLengthConverter : TypeConverter
    {
    }

    [Flags]
    public enum GridViewEditTriggers
    {
        CurrentCellClick = 2,
        PrimaryTap = 16
    }
}
