/*
 * A button carrying a view's camera settings: a look direction, an up direction and whether to
 * zoom to extents. Every constructor sets both directions to the zero vector, so they hold no
 * direction until a caller such as DefaultViewButtons assigns one.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using MiveTra.Base.UI.Graphics.Viewer3D.Enums;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ButtonCreation
{
  public class ViewButton : DefaultButton
  {
    public ViewButton(ButtonType buttonType, Visibility visibility)
      : base(buttonType, visibility)
    {
      LookDirection = default(Vector3D);
      UpDirection = default(Vector3D);
    }

    public ViewButton(string name, string toolTip, ButtonType buttonType, Visibility visibility)
      : base(name, toolTip, visibility, buttonType)
    {
      LookDirection = default(Vector3D);
      UpDirection = default(Vector3D);
    }

    public ViewButton(string name, string toolTip)
      : base(name, toolTip)
    {
      LookDirection = default(Vector3D);
      UpDirection = default(Vector3D);
    }

    public bool IsZoomExtents { get; set; }

    public Vector3D LookDirection { get; set; }

    public Vector3D UpDirection { get; set; }
  }
}
