/*
 * Translates a key inside a XAML MultiBinding and formats the result with the values of the child
 * bindings. The private converter reads Key and Resource from its parent binding each time it
 * converts. It first asks the current thread's language manager, then falls back to the
 * ResourceManager. The translated text is used as a composite format string with the bound values
 * as arguments. If formatting fails, the converter returns the unformatted text, and if no text is
 * found it returns a placeholder for the missing key.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Resources;

namespace MiveTra.Base.UI.Language
{
  /// <summary>
  /// Translate a key to a label based on the current Language (<see cref="LanguageManager"/>).
  /// </summary>
  public class TranslationFormat : MultiBinding
  {
    private static readonly Logging.ILogger _Logger =
      Logging.LogManager.GetLogger(typeof(TranslationFormat));

    #region Constructor

    /// <summary>
    /// Create new TranslationFormat
    /// </summary>
    public TranslationFormat()
      : this(null, null)
    {
    }

    /// <summary>
    /// Create new TranslationFormat
    /// </summary>
    public TranslationFormat(string key)
      : this(key, null)
    {
    }

    /// <summary>
    /// Create new TranslationFormat
    /// </summary>
    public TranslationFormat(string key, ResourceManager resource)
    {
      Key = key;
      Resource = resource;

      // The converter keeps a reference to this binding rather than copies of its values, so a Key
      // or Resource set after construction, for example by XAML, is still used. OneWay is needed
      // because ConvertBack throws.
      Converter = new StringFormatConverter(this);
      Mode = BindingMode.OneWay;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Key to Translate.
    /// </summary>
    [System.Windows.Markup.ConstructorArgument("key")]
    public string Key
    { get; set; }

    /// <summary>
    /// Resource to be used.
    /// </summary>
    [System.Windows.Markup.ConstructorArgument("resource")]
    public ResourceManager Resource
    { get; set; }

    #endregion

    private class StringFormatConverter : IMultiValueConverter
    {
      private readonly TranslationFormat _Parent;
      /// <summary>
      /// The manager is cached the first time it is non-null, and a call that finds none tries
      /// again on the next conversion.
      /// </summary>
      private Interfaces.ILanguageManager _LanguageManager;

      public StringFormatConverter(TranslationFormat parent)
      {
        _Parent = parent;
      }

      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
        // The culture passed in by WPF is discarded: the manager's culture wins, otherwise
        // CurrentUICulture is used.
        culture = null;
        if (_LanguageManager == null)
        {
          _LanguageManager = UIAdjustments.CurrentThreadLanguageManager;
        }
        string text = null;
        if (_LanguageManager != null)
        {
          culture = _LanguageManager.CurrentCulture;
          text = _LanguageManager.GetString(_Parent.Resource, _Parent.Key, culture);
        }
        else
        {
          culture = CultureInfo.CurrentUICulture;
        }
        // The ResourceManager is consulted when there is no manager or when the manager returned
        // null.
        if (_LanguageManager == null || text == null)
        {
          if (_Parent.Resource != null)
          {
            text = _Parent.Resource.GetString(_Parent.Key, culture);
          }
        }
        if (text != null)
        {
          if (values != null)
          {
            try
            {
              // With the text "{0} of {1}" and bound values 3 and 10, the result is "3 of 10". A
              // text with no placeholders comes back unchanged.
              string s = String.Format(culture, text, values);
              return s;
            }
            catch (FormatException e)
            {
              if (_Logger.IsWarnEnabled)
              {
                _Logger.Warn("string.Format fails with" + text, e);
              }
            }
          }
          return text;
        }
        // Reached when no source supplied text, including when both the manager and Resource are
        // null.
        return LanguageManager.NotFoundKey(_Parent.Key);
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
        throw new NotImplementedException();
      }
    }
  }
}
