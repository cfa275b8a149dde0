/*
 * Chooses a tree item's template by checking its Text through dynamic binding: a non-null item
 * whose Text is null gets LineTemplate, and anything else gets NodeTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using MiveTra.Base.UserGuidedSystem.UI.DataClasses;

namespace MiveTra.Base.UserGuidedSystem.UI
{
  internal class AggregatLineTemplateSelector : DataTemplateSelector
  {
    /// <summary>
    /// Both templates are static and shared by every selector instance, so they must be assigned
    /// before the first selection; otherwise null is returned.
    /// </summary>
    public static DataTemplate LineTemplate;
    public static DataTemplate NodeTemplate;

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      dynamic treeViewItem = item;
      if (treeViewItem != null && treeViewItem.Text == null)
      {
        return LineTemplate;
      }

      return NodeTemplate;
    }
  }
}
