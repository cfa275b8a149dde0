using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// A text label.
    /// </summary>
    public class LabelComponent : Component3DSingle
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public LabelComponent()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public LabelComponent(string name, TransformationCollection transformationGroup, string layer, string label)
            : base(name, transformationGroup, layer)
        {
            Label = label;
        }

        /// <summary>Gets or sets the text.</summary>
        public string Label { get; set; }

        /// <summary>Gets or sets the distance of the text from its origin.</summary>
        public double LabelOffsetIndirection { get; set; }

        /// <summary>Gets or sets the direction of the offset in degrees.</summary>
        public double LabelDirection { get; set; }
    }
}
