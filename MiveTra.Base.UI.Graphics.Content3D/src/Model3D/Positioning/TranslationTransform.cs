namespace MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning
{
    /// <summary>
    /// Moves a component by a vector.
    /// </summary>
    public class TranslationTransform : Transformation
    {
        /// <summary>
        /// Initializes a new instance with a zero offset.
        /// </summary>
        public TranslationTransform()
            : this(new Coordinate3D())
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="vectorOffset">The offset.</param>
        public TranslationTransform(Coordinate3D vectorOffset)
        {
            VectorOffset = vectorOffset;
        }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        public Coordinate3D VectorOffset { get; set; }
    }
}
