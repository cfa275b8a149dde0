using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// A cylinder.
    /// </summary>
    public class CylinderComponent : Component3DSingle
    {
        /// <summary>Gets or sets the center of the base.</summary>
        public Coordinate3D Center { get; set; } = new Coordinate3D();

        /// <summary>Gets or sets the direction of the axis.</summary>
        public Coordinate3D Normal { get; set; } = new Coordinate3D(0, 0, 1);

        /// <summary>Gets or sets the radius.</summary>
        public double Radius { get; set; }

        /// <summary>Gets or sets the height.</summary>
        public double Height { get; set; }
    }
}
