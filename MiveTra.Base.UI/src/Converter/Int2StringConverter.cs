/*
 * Shows an int binding value as text and turns text back into an int, and is usable directly as a
 * markup extension. Any non-int value displays as "0", and ConvertBack returns 0 for non-string
 * input.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;
using MiveTra.Base.UI.Converter;

namespace MiveTra.Base.UI.Converter
{
    public class Int2StringConverter : MarkupExtension, IValueConverter
    {
        public Int2StringConverter()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is int)
            {
                // The conversion uses int.ToString with the thread culture, not the culture
                // argument.
                return value.ToString();
            }

            return "0";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is string)
            {
                var intVal = Converters.TryToInt32(value);
                // A null result from TryToInt32 becomes 0, so the binding source always receives
                // an int.
                return intVal ?? 0;
            }
            return 0;
        }
    }
}
