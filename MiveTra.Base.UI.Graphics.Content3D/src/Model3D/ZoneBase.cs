using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// A selectable zone with up to two labels.
    /// </summary>
    public abstract class ZoneBase : Component3DSingle
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        protected ZoneBase()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        protected ZoneBase(string name, TransformationCollection transformationGroup, string layer)
            : base(name, transformationGroup, layer)
        {
        }

        /// <summary>Gets or sets the center.</summary>
        public Coordinate3D Center { get; set; } = new Coordinate3D();

        /// <summary>Gets or sets the offset to the detail view.</summary>
        public Coordinate3D OffsetToDetail { get; set; } = new Coordinate3D();

        /// <summary>Gets or sets the first label.</summary>
        public string FirstLabel { get; set; }

        /// <summary>Gets or sets the second label.</summary>
        public string SecondLabel { get; set; }

        /// <summary>Gets or sets the distance of the labels from the center.</summary>
        public double LabelOffset { get; set; }

        /// <summary>Gets or sets the direction of the first label in degrees.</summary>
        public double FirstLabelDirection { get; set; }
    }
}
