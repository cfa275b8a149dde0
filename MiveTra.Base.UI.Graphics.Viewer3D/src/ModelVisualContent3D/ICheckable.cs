namespace MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D
{
    /// <summary>
    /// Defines interface for a class whose attribute value can be changed in app level
    /// </summary>
    public interface ICheckable
    {
        #region public properties in alphabetic order ====================

        /// <summary>
        /// Gets or sets a value indicating whether this instance has fault.
        /// </summary>
        /// <value><c>true</c> if this instance has fault; otherwise, <c>false</c>.</value>
        bool HasFault { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has warning.
        /// </summary>
        /// <value><c>true</c> if this instance has warning; otherwise, <c>false</c>.</value>
        bool HasWarning { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is activated.
        /// </summary>
        /// <value><c>true</c> if this instance is activated; otherwise, <c>false</c>.</value>
        bool IsActivated { get; set; }

        /// <summary>
        /// Gets or sets the name of the part.
        /// </summary>
        /// <value>The name of the part.</value>
        string Name { get; set; }

        #endregion
    }
}
