using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// A flat rectangle.
    /// </summary>
    public class RectangularComponent : Component3DSingle
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public RectangularComponent()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public RectangularComponent(string name, TransformationCollection transformationGroup, string layer, Coordinate3D origin, double length, double width)
            : base(name, transformationGroup, layer)
        {
            Origin = origin;
            Length = length;
            Width = width;
        }

        /// <summary>Gets or sets the origin.</summary>
        public Coordinate3D Origin { get; set; } = new Coordinate3D();

        /// <summary>Gets or sets the length.</summary>
        public double Length { get; set; }

        /// <summary>Gets or sets the width.</summary>
        public double Width { get; set; }
    }
}
