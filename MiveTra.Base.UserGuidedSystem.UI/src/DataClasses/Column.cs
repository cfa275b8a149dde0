/*
 * A column header with a text and an optional icon, raising a change notification whenever either
 * is set.
 */
using MiveTra.Base.UI;
using System.Windows.Media;

namespace MiveTra.Base.UserGuidedSystem.UI.DataClasses
{
  public class Column : NotifyPropertyChangedBase
  {
    private string _Text;
    private Brush _Icon;

    /// <summary>
    /// Text starts as an empty string rather than null; Icon stays null until assigned.
    /// </summary>
    public Column()
    {
      Text = string.Empty;
    }

    public string Text
    {
      get { return _Text; }
      set
      {
        _Text = value;
        RaisePropertyChanged(() => Text);
      }
    }
    
    public Brush Icon
    {
      get { return _Icon; }
      set
      {
        _Icon = value;
        RaisePropertyChanged(() => Icon);
      }
    }
  }
}
