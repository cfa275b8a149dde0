/*
 * Maps an int status to a Brush by looking the status up in a dictionary passed as the binding's
 * ConverterParameter. Non-int values, a missing or differently typed parameter, or an unknown key
 * all give null. ProvideValue returns the instance itself, so it can be used inline in XAML, and
 * ConvertBack is unsupported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace MiveTra.Base.UI.Converter {
    [ValueConversion(typeof(int), typeof(Brush))]
    class StatusImageConverter : MarkupExtension, IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value != null && value is int && parameter != null) {
                var statusMapping = parameter as IDictionary<int, Brush>;
                // For example, value 2 with a mapping that holds key 2 returns that brush, while
                // value 5 with no such key gives null.
                if (statusMapping != null && statusMapping.ContainsKey((int) value)) {
                    var brushResult = statusMapping[(int) value];
                    return brushResult;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

        #region Overrides of MarkupExtension

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #endregion
    }
}
