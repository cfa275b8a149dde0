using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// A template repeated about an axis.
    /// </summary>
    public class Component3DAngularArray : Component3DArray
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public Component3DAngularArray()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public Component3DAngularArray(string name, TransformationCollection transformationGroup, string layer)
            : base(name, transformationGroup, layer)
        {
        }

        /// <summary>Gets or sets the rotation center.</summary>
        public Coordinate3D Origin { get; set; } = new Coordinate3D();

        /// <summary>Gets or sets the rotation axis.</summary>
        public Coordinate3D Axis { get; set; } = new Coordinate3D(0, 0, 1);

        /// <summary>Gets or sets the number of copies.</summary>
        public int ItemCount { get; set; }

        /// <summary>Gets or sets the angle of the first copy in degrees.</summary>
        public double StartAngle { get; set; }

        /// <summary>Gets or sets the angle all copies are spread over in degrees.</summary>
        public double RotationAngle { get; set; }
    }
}
