using System.Collections.ObjectModel;

namespace MiveTra.Base.ListBase.UI
{
    /// <summary>
    /// The ItemsSource the <see cref="TableAdapter"/> gives an attached table: one <see cref="RowData"/> per list entry.
    /// </summary>
    public class RowDataCollection : ObservableCollection<RowData>
    {
    }
}
