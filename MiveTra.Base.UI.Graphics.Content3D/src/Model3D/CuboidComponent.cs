using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// A box.
    /// </summary>
    public class CuboidComponent : Component3DSingle
    {
        /// <summary>Gets or sets the center.</summary>
        public Coordinate3D Center { get; set; } = new Coordinate3D();

        /// <summary>Gets or sets the size along X, Y and Z.</summary>
        public Coordinate3D Size { get; set; } = new Coordinate3D();
    }
}
