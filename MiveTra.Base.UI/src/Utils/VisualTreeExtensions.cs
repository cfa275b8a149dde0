/*
 * Exposes VisualTreeWalker.GetDescendants as an extension method, so any DependencyObject can list
 * its visual descendants of type T.
 */
using System.Collections.Generic;
using System.Windows;

using MiveTra.Base.UI.Helpers;

namespace MiveTra.Base.UI.Utils
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// All visual descendants of type T.
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            return VisualTreeWalker.GetDescendants<T>(parent);
        }
    }
}
