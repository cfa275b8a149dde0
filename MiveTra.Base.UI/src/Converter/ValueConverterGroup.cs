/*
 * Chains value converters so that each converter's output feeds the next. Convert walks the
 * Converters list from front to back, and ConvertBack walks it from back to front. Either
 * direction stops early when a converter returns Binding.DoNothing. The target type passed to each
 * step comes from the neighbouring converter's ValueConversionAttribute, which is looked up by
 * reflection and cached per instance. As a multi-value converter, the group first combines the
 * inputs with MultipleConverter and then runs the chain, and converting back reverses that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace MiveTra.Base.UI.Converter {
    [ContentProperty("Converters")]
    public class ValueConverterGroup : IValueConverter, IMultiValueConverter {
        /// <summary>
        /// The cache is keyed by converter instance, so reflection runs once per converter and not
        /// on every conversion.
        /// </summary>
        readonly Dictionary<IValueConverter, ValueConversionAttribute>
          _CachedAttributes = new Dictionary<IValueConverter, ValueConversionAttribute>();


        /// <summary>
        /// The list reference cannot be replaced, but its contents can change; XAML fills it
        /// through the ContentProperty.
        /// </summary>
        public IList<IValueConverter> Converters {
            get { return _Converters; }
        }

        /// <summary>
        /// This must be set before the group is used as a multi-value converter, because both
        /// multi-value methods call it directly.
        /// </summary>
        public IMultiValueConverter MultipleConverter { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            object result = value;
            for (int i = 0; i < Converters.Count; i++) {
                IValueConverter converter = Converters[i];
                // With converters A, B, C and a final type of string, A is given B's SourceType, B
                // is given C's SourceType, and C is given string.
                Type currentTargetType = GetTargetType(i, targetType, true);
                result = converter.Convert(result, currentTargetType, parameter, culture);

                // DoNothing is passed on unchanged, so the binding leaves its target as it is.
                if (result == System.Windows.Data.Binding.DoNothing)
                    break;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            object result = value;
            for (int i = Converters.Count - 1; i > -1; i--) {
                IValueConverter converter = Converters[i];
                // Going back, converter i is given converter i-1's TargetType, and converter 0 is
                // given the type the caller passed.
                Type currentTargetType = GetTargetType(i, targetType, false);
                result = converter.ConvertBack(result, currentTargetType, parameter, culture);

                if (result == System.Windows.Data.Binding.DoNothing)
                    break;
            }

            return result;
        }

        #region IMultiValueConverter Members

        object IMultiValueConverter.Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            object result = MultipleConverter.Convert(values, targetType, parameter, culture);

            return Convert(result, targetType, parameter, culture);
        }

            object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            // Only the first of the target types is used for the chain; the whole array goes to
            // MultipleConverter for the final split.
            object result = ConvertBack(value, targetTypes.FirstOrDefault(), parameter, culture);

            return MultipleConverter.ConvertBack(result, targetTypes, parameter, culture);
        }

        #endregion

        /// <summary>
        /// In the convert direction this returns the next converter's SourceType, and going back it
        /// returns the previous converter's TargetType. At the end of the chain it returns
        /// finalTargetType. A null neighbour throws.
        /// </summary>
        protected virtual Type GetTargetType(int converterIndex, Type finalTargetType, bool convert) {
            IValueConverter targetConverter = null;

            if (convert) {
                if (converterIndex < Converters.Count - 1) {
                    targetConverter = Converters[converterIndex + 1];

                    if (targetConverter == null)
                        throw new InvalidOperationException("The Converter list contains a null reference at index: " + (converterIndex + 1));
                }
            } else if (converterIndex > 0) {
                targetConverter = Converters[converterIndex - 1];

                if (targetConverter == null)
                    throw new InvalidOperationException("The Converter list contains a null reference at index: " + (converterIndex - 1));
            }

            if (targetConverter != null) {
                ValueConversionAttribute attr = GetConverterAttributes(targetConverter);

                return convert ? attr.SourceType : attr.TargetType;
            }

            return finalTargetType;
        }

        [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "ValueConversionAttribute")]
        ValueConversionAttribute GetConverterAttributes(IValueConverter converter) {
            if (_CachedAttributes.ContainsKey(converter))
                return _CachedAttributes[converter];

            object[] attrs =
                converter.GetType().GetCustomAttributes(typeof(ValueConversionAttribute), false);

            // A converter with no ValueConversionAttribute, or with more than one, makes the group
            // throw rather than guess a type.
            if (attrs.Length != 1)
                throw new InvalidOperationException(
                    "All value converters added to a Group must be decorated with the ValueConversionAttribute attribute exactly once.");

            _CachedAttributes.Add(converter, attrs[0] as ValueConversionAttribute);

            return attrs[0] as ValueConversionAttribute;
        }

        /// <summary>
        /// The chain is stored in list order, and index 0 runs first when converting.
        /// </summary>
        readonly List<IValueConverter> _Converters = new List<IValueConverter>();

    }
}
