using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Helper
{
  /// <summary>
  /// Places 2D content in the 3D scene.
  /// </summary>
  public static class VisualHelper
  {
    /// <summary>
    /// Shows the border on a quad in the XY plane, as wide and high as the border's desired
    /// size, starting at the origin.
    /// </summary>
    public static Viewport2DVisual3D GetVisual2D(Border border)
    {
      border.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
      double width = border.DesiredSize.Width;
      double height = border.DesiredSize.Height;

      var mesh = new MeshGeometry3D
      {
        Positions = new Point3DCollection { new Point3D(0, 0, 0), new Point3D(width, 0, 0), new Point3D(width, height, 0), new Point3D(0, height, 0) },
        TextureCoordinates = new PointCollection { new System.Windows.Point(0, 1), new System.Windows.Point(1, 1), new System.Windows.Point(1, 0), new System.Windows.Point(0, 0) },
        TriangleIndices = new Int32Collection { 0, 1, 2, 0, 2, 3 }
      };

      var material = new DiffuseMaterial { Brush = Brushes.White };
      Viewport2DVisual3D.SetIsVisualHostMaterial(material, true);
      return new Viewport2DVisual3D { Geometry = mesh, Material = material, Visual = border };
    }
  }
}
