namespace MiveTra.Base.UI.Graphics.Content3D.Enums
{
    /// <summary>
    /// Enumeration of the different possible viewer directions for a 2D setting.
    /// </summary>
    public enum View2DDirectionType
    {
        /// <summary>
        /// No direction.
        /// </summary>
        None = 0,

        /// <summary>
        /// Unknown direction (same as <see cref="None"/>).
        /// </summary>
        Unknown = None,

        /// <summary>
        /// Direction on model center part.
        /// </summary>
        Front,

        /// <summary>
        /// Display from the back of a model.
        /// </summary>
        Back,

        /// <summary>
        /// Display from the right of  a model.
        /// </summary>
        Right,

        /// <summary>
        /// Display from the left of a model.
        /// </summary>
        Left,

        /// <summary>
        /// Display from the bottom of a model.
        /// </summary>
        Bottom,
        
        /// <summary>
        /// Display from the top of a model.
        /// </summary>
        Top,

        /// <summary>
        /// Direction not defined by the model: looks along the negative Y axis.
        /// </summary>
        NotDefined
    }
}
