/*
 * Answers position questions about a wizard step for its template. values[0] is the step's
 * ContentPresenter container, values[1] is the current step index, and the string parameter
 * selects the question. The converter finds the owning ItemsControl and the container's index,
 * then returns a bool, or a 1-based number for "ItemIndex". Unmatched input gives false, or an
 * empty string when the target type is string.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace MiveTra.Base.UI.Converter {
    class WizardProgressConverter : MarkupExtension, IMultiValueConverter {
        #region Overrides of MarkupExtension
      
        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #endregion

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if (values == null)
                throw new ArgumentNullException("values");

            // The fallback fits the requested type, which is false for bool-like targets and an
            // empty string for text.
            object defaultReturnValue = false;
            if (targetType == typeof (string)) {
                defaultReturnValue = string.Empty;
            }

            if (values[0] is ContentPresenter && 
                values[1] is int &&
                parameter != null) {

                var stringParameter = parameter.ToString();
                var ctp = values[0] as ContentPresenter;
                var currentIndex = (int)values[1];

                var itemsControl = ItemsControl.ItemsControlFromItemContainer(ctp);
                if (itemsControl == null) {
                    return defaultReturnValue;
                }
                // IndexFromContainer returns -1 for a presenter that the generator did not
                // produce.
                var itemIndex = itemsControl.ItemContainerGenerator.IndexFromContainer(ctp);
                
                switch (stringParameter) {
                    case "IsFirst":
                        return (itemIndex == 0);
                    case "IsCurrent":
                        return (itemIndex == currentIndex);
                    case "IsCurrentOrBefore":
                        return (itemIndex <= currentIndex);
                    case "IsBefore":
                        return (itemIndex < currentIndex);
                    case "ItemIndex":
                        // The count is 1-based for display, so index 0 shows as 1.
                        return itemIndex + 1;
                    case "IsLastItem":
                        // With 5 items, only index 4 gives true.
                        return ((itemIndex + 1) == itemsControl.Items.Count);
                }
            }
            // An unknown parameter string also ends here.
            return defaultReturnValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
        #endregion
    }
}
