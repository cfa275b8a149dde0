/*
 * Wraps an observable collection of Column objects created once in the constructor.
 */
using System.Collections.ObjectModel;

namespace MiveTra.Base.UserGuidedSystem.UI.DataClasses
{
  public class ColumnList
  {
    public ColumnList()
    {
      _Items = new ObservableCollection<Column>();
    }

    private ObservableCollection<Column> _Items;
    /// <summary>
    /// Only the getter is exposed, so the collection reference never changes, though its contents
    /// can.
    /// </summary>
    public ObservableCollection<Column> Items
    {
      get
      {
        return _Items;
      }
    }
  }
}
