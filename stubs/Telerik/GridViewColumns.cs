// Stand-in for the column types of the Telerik RadGridView (a commercial grid control that cannot be had
// here): plain dependency objects that keep what the callers set; only the members the code uses.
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
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(GridViewColumn), new PropertyMetadata(true));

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

        public DataTemplate CellTemplate { get; set; }

        public DataTemplateSelector CellTemplateSelector { get; set; }

        public virtual DataTemplate CellEditTemplate { get; set; }

        public DataTemplateSelector CellEditTemplateSelector { get; set; }
    }

    /// <summary>
    /// A column bound to a member of the row item.
    /// </summary>
    public class GridViewBoundColumnBase : GridViewColumn
    {
        public Binding DataMemberBinding { get; set; }

        public Type DataType { get; set; }

        public string DataFormatString { get; set; }

        public GridView.GridViewEditTriggers EditTriggers { get; set; } = GridView.GridViewEditTriggers.Default;

        public bool AutoSelectOnEdit { get; set; }
    }

    /// <summary>
    /// The grid's columns; keeps <see cref="GridViewColumn.DisplayIndex"/> equal to the position.
    /// </summary>
    public class GridViewColumnCollection : ObservableCollection<GridViewColumn>
    {
        public void AddRange(IEnumerable<GridViewColumn> columns)
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }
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
            Item = item;
            Column = column;
        }

        public object Item { get; private set; }

        public GridViewColumn Column { get; private set; }
    }

    public enum GridViewLengthUnitType
    {
        Auto,
        Pixel,
        SizeToCells,
        SizeToHeader,
        Star
    }

    /// <summary>
    /// Width of a grid column.
    /// </summary>
    [TypeConverter(typeof(GridView.GridViewLengthConverter))]
    public struct GridViewLength : IEquatable<GridViewLength>
    {
        private readonly double _Value;
        private readonly GridViewLengthUnitType _UnitType;

        public GridViewLength(double value)
            : this(value, GridViewLengthUnitType.Pixel)
        {
        }

        public GridViewLength(double value, GridViewLengthUnitType unitType)
        {
            _Value = value;
            _UnitType = unitType;
        }

        public static GridViewLength Auto
        {
            get { return new GridViewLength(1, GridViewLengthUnitType.Auto); }
        }

        public double Value { get { return _Value; } }

        public GridViewLengthUnitType UnitType { get { return _UnitType; } }

        public bool IsAuto { get { return _UnitType == GridViewLengthUnitType.Auto; } }

        public bool IsStar { get { return _UnitType == GridViewLengthUnitType.Star; } }

        public bool IsAbsolute { get { return _UnitType == GridViewLengthUnitType.Pixel; } }

        public bool Equals(GridViewLength other)
        {
            return _UnitType == other._UnitType && _Value.Equals(other._Value);
        }

        public override bool Equals(object obj)
        {
            return obj is GridViewLength && Equals((GridViewLength)obj);
        }

        public override int GetHashCode()
        {
            return _Value.GetHashCode() ^ (int)_UnitType;
        }

        /// <summary>
        /// "Auto", "SizeToCells", "SizeToHeader", "2*" or a number of pixels.
        /// </summary>
        public override string ToString()
        {
            switch (_UnitType)
            {
                case GridViewLengthUnitType.Auto:
                case GridViewLengthUnitType.SizeToCells:
                case GridViewLengthUnitType.SizeToHeader:
                    return _UnitType.ToString();
                case GridViewLengthUnitType.Star:
                    return _Value == 1 ? "*" : _Value.ToString(CultureInfo.InvariantCulture) + "*";
                default:
                    return _Value.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Converts <see cref="GridViewLength"/> from and to its text form (see GridViewLength.ToString).
    /// </summary>
    public class GridViewLengthConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(double) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is double)
            {
                return new GridViewLength((double)value);
            }
            var text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            text = text.Trim();
            GridViewLengthUnitType unitType;
            if (Enum.TryParse(text, true, out unitType) && !char.IsDigit(text[0]))
            {
                return new GridViewLength(1, unitType);
            }
            if (text.EndsWith("*", StringComparison.Ordinal))
            {
                string number = text.Substring(0, text.Length - 1);
                return new GridViewLength(number.Length == 0 ? 1 : double.Parse(number, CultureInfo.InvariantCulture), GridViewLengthUnitType.Star);
            }
            return new GridViewLength(double.Parse(text, CultureInfo.InvariantCulture));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is GridViewLength)
            {
                return value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    [Flags]
    public enum GridViewEditTriggers
    {
        None = 0,
        CellClick = 1,
        CurrentCellClick = 2,
        F2 = 4,
        TextInput = 8,
        PrimaryTap = 16,
        Default = CellClick | F2 | TextInput
    }
}
