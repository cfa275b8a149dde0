/*
 * Cuts text from the left and puts "..." in front so that its end fits a TextBlock's available
 * width, and optionally its height. Convert takes the text, the TextBlock whose font settings are
 * used for measuring, a width and an optional height. It grows candidate suffixes until IsTooSmall
 * reports an overflow. When it trims, it also changes the TextBlock: it sets UIAdjustments flags
 * and puts the full text into the tooltip.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Globalization;

using MiveTra.Base.Logging;

namespace MiveTra.Base.UI.Converter {
    public class StringTrimLeftConverter : MarkupExtension, IMultiValueConverter {
        static readonly ILogger _Logger = LogManager.GetLogger(typeof(StringTrimLeftConverter));

        private const string _FillingChars = "...";

        #region Override of MarkupExtension

        public override object ProvideValue(IServiceProvider serviceProvider) {
            return this;
        }

        #endregion

        #region IMultiValueConverter Members

        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", Justification = "Exception Messages are kept in English. They are intended for developers and not for end users")]
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if (values == null)
                throw new ArgumentNullException("values");

            // Text, TextBlock and width are required; a fourth value for the height is optional.
            if (values.Length < 3)
                throw new ArgumentOutOfRangeException("values");

            // A target type of object is accepted too, as bindings such as Text or ToolTip may
            // request it.
            if (targetType != typeof(string) &&
                targetType != typeof(object)) {

                if (_Logger.IsWarnEnabled)
                    _Logger.WarnFormat("targetType {0} is not string.", targetType);
                throw new ArgumentException("TargetType must be string", "targetType");
            }

            string text = values[0] as string;
            TextBlock textBlock = values[1] as TextBlock;
            // The "as double?" casts give null for anything that is not a boxed double, such as an
            // unset value, and a null width skips trimming.
            double? width = values[2] as double?;
            double? height = null;
            if (values.Length > 3) {
                height = values[3] as double?;
            }

            if (text != null && 
                textBlock != null &&
                width != null) {

                // The negated comparisons also catch NaN, because NaN > 0 is false. So a
                // non-positive or NaN size, or text that already fits, returns the text unchanged.
                if (!(width > 0) || 
                    (height != null && !(height > 0)) || !IsTooSmall(textBlock, text, width.Value, height)) {

                    return text;
                }

                // Each attempt is "..." plus the last (Length - i) characters, so the candidate
                // grows by one character per step, starting from "..." alone. The first candidate
                // that overflows returns the previous one. For "abcdef", if "...ef" fits but
                // "...def" does not, the result is "...ef". If even "..." overflows, "..." is
                // returned.
                string lastAttempt = _FillingChars, attempt;
                for (int i = text.Length; i > 0; i--) {
                    attempt = _FillingChars + text.Substring(i);
                    if (IsTooSmall(textBlock, attempt, width.Value, height)) {
                        // These settings are a side effect of conversion: once trimmed, the full
                        // text stays available as the tooltip.
                        UIAdjustments.SetIsTextTrimmed(textBlock, true);
                        UIAdjustments.SetUseHyphenation(textBlock, false);
                        UIAdjustments.SetAutomaticToolTip(textBlock, false);
                        textBlock.ToolTip = text;
                        return lastAttempt;
                    }
                    lastAttempt = attempt;
                }
            }
            return text;
        }

        /// <summary>
        /// Returns true when the text measured with the TextBlock's culture, direction, typeface,
        /// size and line height is wider or taller than the limits.
        /// </summary>
        static bool IsTooSmall(TextBlock textBlock, string text, double maxWidth, double? maxHeight) {

            var ft = new FormattedText(text,
                                       textBlock.Language.GetEquivalentCulture(),
                                       textBlock.FlowDirection,
                                       new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                                       textBlock.FontSize,
                                       textBlock.Foreground) {
                                           LineHeight = textBlock.LineHeight
                                       };
            // Only set MaxTextWidth, if there is a maximum height set.
            if (maxHeight != null)
                ft.MaxTextWidth = maxWidth;

            // A null height compares against Double.MaxValue, so only the width decides. When a
            // height is given, MaxTextWidth makes the text wrap, so the height test catches the
            // case where it needs too many lines.
            if (ft.Width > maxWidth ||
                ft.Height > maxHeight.GetValueOrDefault(Double.MaxValue))
                return true;

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

        #endregion
    }
}
