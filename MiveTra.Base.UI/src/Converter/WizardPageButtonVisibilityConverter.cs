/*
 * Picks the visibility of a wizard button. An explicit value in values[1], when set, takes
 * priority; otherwise the current page's own visibility in values[0] is returned, and that may be
 * UnsetValue. ProvideValue returns the instance itself for inline XAML use, and ConvertBack is
 * unsupported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace MiveTra.Base.UI.Converter {
    class WizardPageButtonVisibilityConverter : MarkupExtension, IMultiValueConverter {
        #region Overrides of MarkupExtension

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #endregion

        #region IMultiValueConverter Members

        /// <summary>
        /// values[0] is the page's own visibility, a Visibility or UnsetValue, which is passed on.
        /// values[1] is an explicit override.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if (values == null)
                throw new ArgumentNullException("values");

            // Anything in values[0] other than UnsetValue must be a boxed Visibility, or the cast
            // throws InvalidCastException.
            var visibilityOnCurrentPage = values[0] == DependencyProperty.UnsetValue ? DependencyProperty.UnsetValue : (object) (Visibility) values[0];
            Visibility? explicitVisibility = null;
            // UnsetValue means no override was given; a null values[1] also casts to an empty
            // Visibility?, so it falls through as well.
            if (values[1] != DependencyProperty.UnsetValue) {
                explicitVisibility = (Visibility?) values[1];
            }
            if (explicitVisibility.HasValue) {
                return explicitVisibility.Value;
            }
            // Returning UnsetValue lets the binding fall back to its FallbackValue or the property
            // default.
            return visibilityOnCurrentPage;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

        #endregion
    }
}
