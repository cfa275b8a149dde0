namespace MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning
{
    /// <summary>
    /// A joint moving a component along its connector.
    /// </summary>
    public class LinearJoint : Joint
    {
        /// <summary>
        /// Gets or sets the connector the component moves along.
        /// </summary>
        public JointAxis Connector { get; set; } = new JointAxis();
    }
}
