using MiveTra.Base.UI.Graphics.Content3D.Enums;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// A line symbol (cross or plus) drawn on a plane.
    /// </summary>
    public class LinesOnPlane : Component3DSingle
    {
        /// <summary>Gets or sets the symbol.</summary>
        public LinesSymbolType LinesSymbolType { get; set; }

        /// <summary>Gets or sets the center.</summary>
        public Coordinate3D Center { get; set; } = new Coordinate3D();

        /// <summary>Gets or sets the width of a line.</summary>
        public double LineWeight { get; set; }

        /// <summary>Gets or sets the length of a line.</summary>
        public double LineLength { get; set; }
    }
}
