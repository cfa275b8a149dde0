/*
 * Negates a boolean for WPF bindings and can be used directly in XAML, since ProvideValue returns
 * the same instance. Null or non-boolean input gives false, and ConvertBack applies the same
 * negation.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace MiveTra.Base.UI.Converter
{
    [ValueConversion(typeof(bool?), typeof(bool))]
    public class BoolInvertConverter : MarkupExtension, IValueConverter
    {
        public BoolInvertConverter()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var boolVal = value as bool?;
            if (boolVal.HasValue)
            {
                // Inside this branch the value is present, so the result is simply its negation:
                // true gives false and false gives true.
                return (boolVal == false || !boolVal.HasValue);
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
