namespace MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning
{
    /// <summary>
    /// Rotates a component by an angle in degrees about an axis through a center.
    /// </summary>
    public class RotationTransform : Transformation
    {
        /// <summary>
        /// Initializes a new instance (no rotation).
        /// </summary>
        public RotationTransform()
            : this(new Coordinate3D(), 0)
        {
        }

        /// <summary>
        /// Initializes a new instance rotating about the origin.
        /// </summary>
        /// <param name="axis">The rotation axis.</param>
        /// <param name="angle">The angle in degrees.</param>
        public RotationTransform(Coordinate3D axis, double angle)
            : this(axis, angle, new Coordinate3D())
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="axis">The rotation axis.</param>
        /// <param name="angle">The angle in degrees.</param>
        /// <param name="center">The rotation center.</param>
        public RotationTransform(Coordinate3D axis, double angle, Coordinate3D center)
        {
            Axis = axis;
            Angle = angle;
            Center = center;
        }

        /// <summary>
        /// Gets or sets the rotation axis.
        /// </summary>
        public Coordinate3D Axis { get; set; }

        /// <summary>
        /// Gets or sets the angle in degrees.
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// Gets or sets the rotation center.
        /// </summary>
        public Coordinate3D Center { get; set; }
    }
}
