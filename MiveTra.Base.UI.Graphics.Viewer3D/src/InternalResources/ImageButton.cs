using System.Windows.Controls;

namespace MiveTra.Base.UI.Graphics.Viewer3D.InternalResources
{
  /// <summary>
  /// A view button of the viewer; its name selects the view (see ViewButtonsByName).
  /// </summary>
  public class ImageButton : Button
  {
    public ImageButton()
    {
      Width = 32;
      Height = 32;
      Margin = new System.Windows.Thickness(1);
    }
  }
}
