/*
 * Converts a bound string into a Visibility, for use inline in XAML bindings: Visible when the
 * value is a string with at least one character, and Collapsed otherwise. A null, an empty string
 * or any non-string value such as the integer 5 gives Collapsed, and a string made only of spaces
 * still gives Visible. Any target type other than Visibility or nullable Visibility is logged as a
 * warning and rejected with an exception. Converting back is not supported.
 */
using System;

namespace MiveTra.Base.UI.Converter
{
  public class NullOrEmptyString2CollapsedConverter : System.Windows.Markup.MarkupExtension,
                                                      System.Windows.Data.IValueConverter
  {
    private static readonly MiveTra.Base.Logging.ILogger _Logger =
    MiveTra.Base.Logging.LogManager.GetLogger(typeof(NullOrEmptyString2CollapsedConverter));
    public NullOrEmptyString2CollapsedConverter()
    {
    }

    #region Overrides of MarkupExtensionBase

    /// <summary>
    /// Returning the instance itself lets the converter be written inline as a markup extension in
    /// a binding, with no separate resource.
    /// </summary>
    public override object ProvideValue(System.IServiceProvider serviceProvider)
    {
      return this;
    }
    #endregion

    #region Implementation of IValueConverter
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Nullable Visibility is accepted as well, so the converter also works on properties typed
      // Visibility?.
      if (targetType != typeof(System.Windows.Visibility) && targetType != typeof(Nullable<System.Windows.Visibility>))
        {
          _Logger.WarnFormat("targetType is {0}. Visibility expected.", targetType);
          throw new ArgumentOutOfRangeException("targetType",
                                                "NullOrEmptyString2CollapsedConverter can only convert to Visibility");
        }

      string s = value as string;
      if (s != null)
        {
          if (!String.IsNullOrEmpty(s))
            {
              return System.Windows.Visibility.Visible;
            }
        }
      return System.Windows.Visibility.Collapsed;
   }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Only one-way bindings can use this converter, because converting back always throws.
      throw new NotImplementedException();
    }
    #endregion
  }
}
