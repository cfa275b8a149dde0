/*
 * Maps a group-box background enum value to a brush for bindings. Each enum case picks a theme
 * resource key and a fallback system color. When an application is running the brush is looked up
 * in its resources; otherwise the fallback color is used. Only the forward direction is supported.
 */
namespace MiveTra.Base.UI.SoftKeys.Converter
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using MiveTra.Base.UI.SoftKeys.Controls;
    using MiveTra.Base.UI.SoftKeys.Themes.Resources;

    /// <summary>
    /// converts the SoftKeyGroupBoxBackColor enum value to a specific brush
    /// </summary>
    internal class SoftKeyGroupBoxColorToBrushConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a SoftKeyGroupBoxBackColor, including null, yields null.
            if (!(value is SoftKeyGroupBoxBackColor))
            {
                return null;
            }
            // ColorA and any value without its own case keep these defaults: the ColorA resource
            // key and AliceBlue.
            ResourceKey solidBrushSpecified = SoftKeyPublic.SoftKeyGroupColorABrush;
            SolidColorBrush solidBrush = new SolidColorBrush(Colors.AliceBlue);
            SoftKeyGroupBoxBackColor colorType = (SoftKeyGroupBoxBackColor)value;
            switch (colorType)
            {
                case SoftKeyGroupBoxBackColor.ColorB:
                    solidBrush = new SolidColorBrush(Colors.AntiqueWhite);
                    solidBrushSpecified = SoftKeyPublic.SoftKeyGroupColorBBrush;
                    break;
                case SoftKeyGroupBoxBackColor.ColorC:
                    solidBrush = new SolidColorBrush(Colors.Aqua);
                    solidBrushSpecified = SoftKeyPublic.SoftKeyGroupColorCBrush;
                    break;
                case SoftKeyGroupBoxBackColor.ColorD:
                    solidBrush = new SolidColorBrush(Colors.Aquamarine);
                    solidBrushSpecified = SoftKeyPublic.SoftKeyGroupColorDBrush;
                    break;
                case SoftKeyGroupBoxBackColor.ColorE:
                    solidBrush = new SolidColorBrush(Colors.Azure);
                    solidBrushSpecified = SoftKeyPublic.SoftKeyGroupColorEBrush;
                    break;
            }

            // With an application present, the lookup result alone is returned, so a key that is
            // missing or does not resolve to a SolidColorBrush yields null rather than the
            // fallback color.
            if (Application.Current != null)
            {
                object specifiedResource = Application.Current.TryFindResource(solidBrushSpecified);
                return specifiedResource as SolidColorBrush;
            }
            return solidBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter; binding back from a brush throws.
            throw new NotSupportedException();
        }
        #endregion
    }
}
