namespace MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning
{
    /// <summary>
    /// A line of a joint, from an origin to a direction point: the connector of a linear joint
    /// or the axis of an angular joint.
    /// </summary>
    public class JointAxis
    {
        /// <summary>
        /// Gets or sets the origin.
        /// </summary>
        public Coordinate3D Origin { get; set; } = new Coordinate3D();

        /// <summary>
        /// Gets or sets the direction.
        /// </summary>
        public Coordinate3D Direction { get; set; } = new Coordinate3D();
    }
}
