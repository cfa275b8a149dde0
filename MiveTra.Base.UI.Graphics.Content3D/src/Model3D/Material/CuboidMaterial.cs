namespace MiveTra.Base.UI.Graphics.Content3D.Model3D.Material
{
    /// <summary>
    /// Names of the materials of each side of a cuboid; an empty side takes the default material.
    /// </summary>
    public class CuboidMaterial : CompositeMaterial
    {
        /// <summary>Gets or sets the front material.</summary>
        public string FrontMaterial { get; set; }

        /// <summary>Gets or sets the back material.</summary>
        public string BackMaterial { get; set; }

        /// <summary>Gets or sets the left material.</summary>
        public string LeftMaterial { get; set; }

        /// <summary>Gets or sets the right material.</summary>
        public string RightMaterial { get; set; }

        /// <summary>Gets or sets the top material.</summary>
        public string TopMaterial { get; set; }

        /// <summary>Gets or sets the bottom material.</summary>
        public string BottomMaterial { get; set; }
    }
}
