/*
 * Combines the boolean values of a MultiBinding with a logical OR and is usable directly as a
 * markup extension. Convert returns true at the first true value and false when every value is
 * false; an empty array also gives false. It returns null when the array is null or when any value
 * checked before the first true is null or not a bool. ConvertBack copies one boolean to every
 * source.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace MiveTra.Base.UI.Converter
{
    public class OrBindingConverter :MarkupExtension, IMultiValueConverter
    {
        public OrBindingConverter()
        {
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null)
            {
                bool val = false;
                foreach (var item in values)
                {
                    if (item == null || item.GetType() != typeof(bool))
                    {
                        return null;
                    }
                    val = (bool)item;
                    if ((bool)item == true)
                    {
                        // Stopping here means values after the first true are never checked, so a
                        // later null or non-bool cannot turn the result into null.
                        break;
                    }
                }
                return val;
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            if (value != null && targetTypes != null && value.GetType() == typeof(bool))
            {
                object[] values = new object[targetTypes.Length];
                for (int i = 0; i < targetTypes.Length; i++)
                {
                    values[i] = (bool)value;
                }
                return values;
            }
            return null;
        }

        #endregion
    }
}
