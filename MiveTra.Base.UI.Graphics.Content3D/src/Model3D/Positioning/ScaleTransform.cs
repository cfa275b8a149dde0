namespace MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning
{
    /// <summary>
    /// Scales a component per axis about a center.
    /// </summary>
    public class ScaleTransform : Transformation
    {
        /// <summary>
        /// Initializes a new instance (scale 1).
        /// </summary>
        public ScaleTransform()
            : this(new Coordinate3D(1, 1, 1))
        {
        }

        /// <summary>
        /// Initializes a new instance scaling about the origin.
        /// </summary>
        /// <param name="scale">The scale per axis.</param>
        public ScaleTransform(Coordinate3D scale)
            : this(new Coordinate3D(), scale)
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="center">The scale center.</param>
        /// <param name="scale">The scale per axis.</param>
        public ScaleTransform(Coordinate3D center, Coordinate3D scale)
        {
            Center = center;
            Scale = scale;
        }

        /// <summary>
        /// Gets or sets the scale per axis.
        /// </summary>
        public Coordinate3D Scale { get; set; }

        /// <summary>
        /// Gets or sets the scale center.
        /// </summary>
        public Coordinate3D Center { get; set; }
    }
}
