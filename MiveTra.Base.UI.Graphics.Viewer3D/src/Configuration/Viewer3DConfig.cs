using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Configuration
{
  /// <summary>
  /// Settings of the 3D viewer, read from the viewer configuration file (see
  /// <see cref="Helper.ConfigHelper"/>); each value not in the file keeps its default here.
  /// </summary>
  public class Viewer3DConfig
  {
    public CameraConfig Camera { get; set; } = new CameraConfig();

    public MaterialsConfig Materials { get; set; } = new MaterialsConfig();

    public bool ShowCoordinateOriginSymbol { get; set; }

    public bool ShowAllViewButtonsDefault { get; set; } = true;

    public bool ShowCoordinateSystemDefault { get; set; }

    public bool IsRotationEnabledDefault { get; set; } = true;

    public bool DeactivateAfterDropDefault { get; set; }

    /// <summary>
    /// Gets or sets the number of divisions of round shapes (greater than 0).
    /// </summary>
    public int ModelPrecision { get; set; } = 36;

    /// <summary>
    /// Gets or sets the divisor giving the frame width of a selection zone from its size (not 0).
    /// </summary>
    public double SelectionZoneFrameDivider { get; set; } = 20;

    /// <summary>
    /// Gets or sets the factor applied to the X of the look direction after zoom extents (0 = off).
    /// </summary>
    public double ZoomExtentsFactorLookDirection { get; set; }

    /// <summary>
    /// Gets or sets the factor applied to the X of the camera position after zoom extents (0 = off).
    /// </summary>
    public double ZoomExtentsFactorPosition { get; set; }

    public string FirstLabelPrefix { get; set; } = "P";
  }

  /// <summary>
  /// Camera settings of the 3D viewer.
  /// </summary>
  public class CameraConfig
  {
    public double AnimationTimeInMilliseconds { get; set; } = 500;

    public Coordinate3D DefaultLookDirection2D { get; set; } = new Coordinate3D(0, 0, -1);

    public Coordinate3D DefaultUpDirection2D { get; set; } = new Coordinate3D(0, 1, 0);

    public Coordinate3D DefaultLookDirection3D { get; set; } = new Coordinate3D(-0.3, 1, -0.3);

    public Coordinate3D DefaultUpDirection3D { get; set; } = new Coordinate3D(0, 0, 1);
  }
}
