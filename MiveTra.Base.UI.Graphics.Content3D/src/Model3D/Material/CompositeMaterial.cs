using System.Xml.Serialization;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D.Material
{
    /// <summary>
    /// Names of the materials (images or colours) of a component.
    /// </summary>
    [XmlInclude(typeof(CuboidMaterial))]
    public class CompositeMaterial
    {
        /// <summary>
        /// Gets or sets the material of the outside.
        /// </summary>
        public string DefaultMaterial { get; set; }

        /// <summary>
        /// Gets or sets the material of the inside.
        /// </summary>
        public string InsideMaterial { get; set; }
    }
}
