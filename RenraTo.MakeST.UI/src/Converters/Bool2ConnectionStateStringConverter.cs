/*
 * Turns a bool into the localized Connected or Disconnected text for one-way bindings. Any
 * non-bool value, including null, throws ArgumentException, and converting back always throws
 * NotImplementedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using RenraTo.MakeST.UI.Properties;

namespace RenraTo.MakeST.UI.Converters
{
    public class Bool2ConnectionStateStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                var state = (bool)value;

                return (state) ? Resources.Connected : Resources.Disconnected;
            }

            throw new ArgumentException("Argument must be of type bool", "value");
        }

		/// <summary>
		/// Because this always throws, bindings using the converter must not write back to their
		/// source.
		/// </summary>
		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			throw new NotImplementedException("Converting a localized text to a boolean value is not supported!");
		}
    }
}
