using System.Collections.Generic;
using MiveTra.Base.UI.Graphics.Content3D.Enums;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// A group of components; the root of a machine file.
    /// </summary>
    public class Component3DGroup : Component3DBase
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public Component3DGroup()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public Component3DGroup(string name, TransformationCollection transformationGroup, string layer)
            : base(name, transformationGroup, layer)
        {
        }

        /// <summary>Gets or sets the components of the group.</summary>
        public List<Component3DBase> Subcomponents { get; set; } = new List<Component3DBase>();

        /// <summary>Gets or sets the height of the selection zones.</summary>
        public double SelectionZoneHeight { get; set; }

        /// <summary>Gets or sets the direction of the first 2D view.</summary>
        public View2DDirectionType StartDirectionView2D { get; set; }
    }
}
