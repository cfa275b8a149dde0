using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// A round zone, e.g. a place a tool can be assigned to.
    /// </summary>
    public class CircularZone : ZoneBase
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public CircularZone()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public CircularZone(string name, TransformationCollection transformationGroup, string layer)
            : base(name, transformationGroup, layer)
        {
        }

        /// <summary>Gets or sets the diameter.</summary>
        public double Diameter { get; set; }

        /// <summary>Gets or sets the name of the item assigned to the zone.</summary>
        public string AssignedItemName { get; set; }
    }
}
