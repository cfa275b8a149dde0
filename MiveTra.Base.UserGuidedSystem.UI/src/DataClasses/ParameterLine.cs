/*
 * A tree entry that holds a row of parameters instead of child nodes.
 */
using System.Collections.ObjectModel;

namespace MiveTra.Base.UserGuidedSystem.UI.DataClasses
{
  public class ParameterLine : BaseNode
  {
    #region Constructor

    /// <summary>
    /// A non-null parent receives this line in its Items, and the Items collection can be filled
    /// but never replaced.
    /// </summary>
    public ParameterLine(Node parent)
      : base(parent)
    {
      Items = new ObservableCollection<Parameter>();
      if (parent != null)
        parent.Items.Add(this);
    }

    #endregion

    #region Items

    public ObservableCollection<Parameter> Items { get; private set; }

    #endregion
  }
}
