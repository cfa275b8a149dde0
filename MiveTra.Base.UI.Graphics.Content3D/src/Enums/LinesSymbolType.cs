namespace MiveTra.Base.UI.Graphics.Content3D.Enums
{
    /// <summary>
    /// Contains the different line symbols.
    /// </summary>
    public enum LinesSymbolType
    {
        /// <summary>
        /// No line symbol.
        /// </summary>
        None = 0,

        /// <summary>
        /// Cross line symbol.
        /// </summary>
        Cross,
        
        /// <summary>
        /// Plus (shape) line symbol.
        /// </summary>
        Plus,

        /// <summary>
        /// Both diagonal lines (same as <see cref="Cross"/>).
        /// </summary>
        Both = Cross,

        /// <summary>
        /// Vertical and horizontal line (same as <see cref="Plus"/>).
        /// </summary>
        Vertical = Plus,

        /// <summary>
        /// Horizontal line symbol, drawn like <see cref="Both"/>.
        /// </summary>
        Horizontal
    }
}
