using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// A circle line drawn on a plane.
    /// </summary>
    public class CircleOnPlane : Component3DSingle
    {
        /// <summary>Gets or sets the center.</summary>
        public Coordinate3D Center { get; set; } = new Coordinate3D();

        /// <summary>Gets or sets the normal of the plane.</summary>
        public Coordinate3D Normal { get; set; } = new Coordinate3D(0, 0, 1);

        /// <summary>Gets or sets the radius.</summary>
        public double Radius { get; set; }

        /// <summary>Gets or sets the width of the line.</summary>
        public double LineWidth { get; set; }

        /// <summary>Gets or sets the number of segments.</summary>
        public int Resolution { get; set; }
    }
}
