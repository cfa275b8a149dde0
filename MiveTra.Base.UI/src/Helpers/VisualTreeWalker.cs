using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MiveTra.Base.UI.Helpers
{
    /// <summary>
    /// Walks the visual tree (falling back to the logical tree where an element has no visual
    /// parent, e.g. inside a popup).
    /// </summary>
    public static class VisualTreeWalker
    {
        /// <summary>
        /// The parent of the element: visual parent, else logical parent.
        /// </summary>
        public static DependencyObject GetParent(DependencyObject child)
        {
            if (child == null)
            {
                return null;
            }
            DependencyObject parent = null;
            if (child is Visual || child is System.Windows.Media.Media3D.Visual3D)
            {
                parent = VisualTreeHelper.GetParent(child);
            }
            if (parent == null)
            {
                var frameworkElement = child as FrameworkElement;
                if (frameworkElement != null)
                {
                    parent = frameworkElement.Parent;
                }
                var contentElement = child as FrameworkContentElement;
                if (contentElement != null)
                {
                    parent = contentElement.Parent;
                }
            }
            return parent;
        }

        /// <summary>
        /// All visual descendants of type T, depth first.
        /// </summary>
        public static IEnumerable<T> GetDescendants<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null || !(parent is Visual || parent is System.Windows.Media.Media3D.Visual3D))
            {
                yield break;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                var match = child as T;
                if (match != null)
                {
                    yield return match;
                }
                foreach (var descendant in GetDescendants<T>(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
