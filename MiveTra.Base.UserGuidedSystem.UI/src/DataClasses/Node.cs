/*
 * A tree node that holds child entries and resolves the column list for its subtree.
 */
using System.Collections.ObjectModel;

namespace MiveTra.Base.UserGuidedSystem.UI.DataClasses
{
  public class Node : BaseNode
  {
    #region Constructor

    /// <summary>
    /// A non-null parent receives this node in its Items during construction.
    /// </summary>
    public Node(Node parent)
      : base(parent)
    {
      _Items = new ObservableCollection<BaseNode>();
      if (parent != null)
        parent.Items.Add(this);
    }

    #endregion

    #region Items

    private ObservableCollection<BaseNode> _Items;
    public ObservableCollection<BaseNode> Items
    {
      get
      {
        return _Items;
      }
    }

    private ColumnList _ColumnList;
    public ColumnList ColumnList
    {
      // With nothing assigned, the parent's getter is used, which never returns null. Every level
      // above therefore resolves the same way, and with no list set anywhere the root creates and
      // keeps one. Setting null restores this inherited lookup.
      get
      {
        if (_ColumnList == null)
        {
          var parent = Parent;
          while (parent != null)
          {
            if (parent.ColumnList != null)
              return parent.ColumnList;

            parent = parent.Parent;
          }

          _ColumnList = new ColumnList();
          return _ColumnList;
        }
        else
        {
          return _ColumnList;
        }
      }
      set
      {
        _ColumnList = value;
      }
    }

    #endregion
  }
}
