namespace MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning
{
    /// <summary>
    /// A joint turning a component about an axis.
    /// </summary>
    public class AngularJoint : Joint
    {
        /// <summary>
        /// Gets or sets the rotation axis.
        /// </summary>
        public JointAxis Axis { get; set; } = new JointAxis();

        /// <summary>
        /// Gets or sets the largest rotation angle in degrees.
        /// </summary>
        public double RotationAngle { get; set; }

        /// <summary>
        /// Gets or sets the start angle in degrees.
        /// </summary>
        public double StartAngle { get; set; }
    }
}
