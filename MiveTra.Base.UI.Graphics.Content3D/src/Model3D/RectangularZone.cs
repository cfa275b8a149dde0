using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// A rectangular zone, e.g. a zoom zone.
    /// </summary>
    public class RectangularZone : ZoneBase
    {
        /// <summary>Gets or sets the length.</summary>
        public double Length { get; set; }

        /// <summary>Gets or sets the width.</summary>
        public double Width { get; set; }

        /// <summary>Gets or sets the normal of the zone's plane.</summary>
        public Coordinate3D Normal { get; set; } = new Coordinate3D(0, 0, 1);
    }
}
