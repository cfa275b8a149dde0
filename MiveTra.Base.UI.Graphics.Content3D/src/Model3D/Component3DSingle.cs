using MiveTra.Base.UI.Graphics.Content3D.Model3D.Material;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// A component that is one visible object, with its ids, switches, material and joint.
    /// </summary>
    public abstract class Component3DSingle : Component3DBase
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        protected Component3DSingle()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        protected Component3DSingle(string name, TransformationCollection transformationGroup, string layer)
            : base(name, transformationGroup, layer)
        {
        }

        /// <summary>Gets or sets the first additional id.</summary>
        public int AdditionalId1 { get; set; }

        /// <summary>Gets or sets the second additional id.</summary>
        public int AdditionalId2 { get; set; }

        /// <summary>Gets or sets a value indicating whether the component is visible.</summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>Gets or sets a value indicating whether the component can be frozen.</summary>
        public bool IsFreezable { get; set; }

        /// <summary>Gets or sets a value indicating whether the component shows fault states.</summary>
        public bool IsCheckable { get; set; }

        /// <summary>Gets or sets a value indicating whether the component takes part in multiple selection.</summary>
        public bool IsMultipleSelectable { get; set; }

        /// <summary>Gets or sets a value indicating whether the component is a drop zone.</summary>
        public bool IsSelectableAsDropZone { get; set; }

        /// <summary>Gets or sets a value indicating whether selecting the component selects its parent.</summary>
        public bool IsSelectableForParent { get; set; }

        /// <summary>Gets or sets a value indicating whether the component is a zoom zone.</summary>
        public bool IsSelectableWithZoom { get; set; }

        /// <summary>Gets or sets the material.</summary>
        public CompositeMaterial Material { get; set; }

        /// <summary>Gets or sets the joint; null when the component does not move.</summary>
        public Joint Joint { get; set; }
    }
}
