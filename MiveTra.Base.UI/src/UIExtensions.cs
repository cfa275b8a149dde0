/*
 * Helpers for WPF element trees and bindings. TryFindParent climbs the tree one step at a time
 * through VisualTreeWalker.GetParent and stops at the first ancestor of the wanted type.
 * CloneBinding copies the path, conversion, formatting, validation and update settings of a
 * Binding into a new one whose mode the caller picks.
 */
using System.Windows;
using System.Windows.Data;

using MiveTra.Base.UI.Helpers;

namespace MiveTra.Base.UI
{
    public static class UIExtensions
    {
        /// <summary>
        /// The nearest ancestor of type T, or null.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            // The search starts at the parent, so the child itself is never returned, even when it
            // is of type T.
            DependencyObject parent = VisualTreeWalker.GetParent(child);
            while (parent != null)
            {
                // A match is the first ancestor that is T or derives from T; further ancestors are
                // not visited.
                var match = parent as T;
                if (match != null)
                {
                    return match;
                }
                parent = VisualTreeWalker.GetParent(parent);
            }
            return null;
        }

        /// <summary>
        /// A copy of the binding; TwoWay when twoWay is true, else OneWay.
        /// </summary>
        public static Binding CloneBinding(this Binding binding, bool twoWay)
        {
            if (binding == null)
            {
                return null;
            }
            // The mode of the source binding is not copied; only twoWay decides between TwoWay and
            // OneWay.
            var clone = new Binding
            {
                Path = binding.Path,
                Converter = binding.Converter,
                ConverterParameter = binding.ConverterParameter,
                ConverterCulture = binding.ConverterCulture,
                StringFormat = binding.StringFormat,
                FallbackValue = binding.FallbackValue,
                TargetNullValue = binding.TargetNullValue,
                UpdateSourceTrigger = binding.UpdateSourceTrigger,
                ValidatesOnDataErrors = binding.ValidatesOnDataErrors,
                ValidatesOnExceptions = binding.ValidatesOnExceptions,
                NotifyOnValidationError = binding.NotifyOnValidationError,
                Mode = twoWay ? BindingMode.TwoWay : BindingMode.OneWay
            };
            // Only one binding source is copied, tried in the order Source, RelativeSource,
            // ElementName, because WPF rejects a binding with more than one of them set.
            if (binding.Source != null)
            {
                clone.Source = binding.Source;
            }
            else if (binding.RelativeSource != null)
            {
                clone.RelativeSource = binding.RelativeSource;
            }
            else if (binding.ElementName != null)
            {
                clone.ElementName = binding.ElementName;
            }
            return clone;
        }
    }
}
