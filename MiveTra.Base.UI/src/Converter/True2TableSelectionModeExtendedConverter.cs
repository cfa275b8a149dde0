/*
 * Maps a bound boolean to a SelectionMode, for use inline in XAML bindings: true gives Extended,
 * and anything else gives Single. That includes false, null and values that are not booleans, such
 * as the string "true". Any target type other than SelectionMode is logged and rejected with an
 * exception. Converting back is not supported.
 */
using System;
using System.Windows.Controls;

namespace MiveTra.Base.UI.Converter
{ 
  internal class True2TableSelectionModeExtendedConverter : System.Windows.Markup.MarkupExtension,
                                                               System.Windows.Data.IValueConverter
  {
    private static readonly MiveTra.Base.Logging.ILogger _Logger =
    MiveTra.Base.Logging.LogManager.GetLogger(typeof(True2TableSelectionModeExtendedConverter));
    public True2TableSelectionModeExtendedConverter()
    {
    }

    #region Overrides of MarkupExtensionBase

    /// <summary>
    /// Returning the instance itself lets the converter be written directly inside a binding in
    /// XAML.
    /// </summary>
    public override object ProvideValue(System.IServiceProvider serviceProvider)
    {
      return this;
    }
    #endregion

    #region Implementation of IValueConverter

    public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (targetType != typeof(SelectionMode))
        {
          _Logger.WarnFormat("targetType is {0}. SelectionMode expected.", targetType);
          throw new ArgumentOutOfRangeException("targetType", 
                                                "True2TableSelectionModeExtendedConverter can only convert to SelectionMode");
        }
      // A boxed bool unboxes through the as-cast, while a non-bool value becomes null and falls
      // through to Single.
      bool? b = value as bool?;
      if (b != null)
        {
          if (b.GetValueOrDefault() && b.HasValue)
            {
              return SelectionMode.Extended;
            }
        }
      return SelectionMode.Single;
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Converting back always throws, so the binding must be one-way.
      throw new NotImplementedException();
    }

    #endregion
  }
}
