using System.Xml.Serialization;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// Base of every part of the 3D scene: a named component on a layer, placed by its
    /// transformations.
    /// </summary>
    [XmlInclude(typeof(Component3DGroup))]
    [XmlInclude(typeof(Component3DLinearArray))]
    [XmlInclude(typeof(Component3DAngularArray))]
    [XmlInclude(typeof(CircularZone))]
    [XmlInclude(typeof(RectangularZone))]
    [XmlInclude(typeof(LabelComponent))]
    [XmlInclude(typeof(LoadedComponent))]
    [XmlInclude(typeof(CuboidComponent))]
    [XmlInclude(typeof(CylinderComponent))]
    [XmlInclude(typeof(RectangularComponent))]
    [XmlInclude(typeof(LinesOnPlane))]
    [XmlInclude(typeof(CircleOnPlane))]
    public abstract class Component3DBase
    {
        /// <summary>
        /// Initializes a new instance with no transformations.
        /// </summary>
        protected Component3DBase()
        {
            TransformationGroup = new TransformationCollection();
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="transformationGroup">The transformations.</param>
        /// <param name="layer">The layer.</param>
        protected Component3DBase(string name, TransformationCollection transformationGroup, string layer)
        {
            Name = name;
            TransformationGroup = transformationGroup;
            Layer = layer;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the parent. Not stored in the file: rebuilt after loading.
        /// </summary>
        [XmlIgnore]
        public string ParentName { get; set; }

        /// <summary>
        /// Gets or sets the layer.
        /// </summary>
        [XmlAttribute]
        public string Layer { get; set; }

        /// <summary>
        /// Gets or sets the layer shown in the detail view.
        /// </summary>
        [XmlAttribute]
        public string DetailLayer { get; set; }

        /// <summary>
        /// Gets or sets the transformations placing the component.
        /// </summary>
        public TransformationCollection TransformationGroup { get; set; }
    }
}
