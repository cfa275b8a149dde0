using MiveTra.Base.UI.Graphics.Content3D.Model3D;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D
{
    /// <summary>
    /// Defines an interface for a class that is assignable
    /// </summary>
    public interface IAssignable
    {
        #region public properties in alphabetic order ====================

        /// <summary>
        /// Gets or sets an AdditionalId1 of assigned content.
        /// </summary>
        /// <value>The additional identifier1.</value>
        int AdditionalId1 { get; set; }

        /// <summary>
        /// Gets or sets an AdditionalId2 of assigned content.
        /// </summary>
        /// <value>The additional identifier2.</value>
        int AdditionalId2 { get; set; }


        /// <summary>
        /// Gets or sets the assigned content.
        /// </summary>
        /// <value>The assigned content.</value>
        object AssignedContent { get; set; }

        /// <summary>
        /// Gets or sets the 3D component.
        /// </summary>
        /// <value>The 3D component.</value>
        Component3DSingle Component3D { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is assigned.
        /// </summary>
        /// <value><c>true</c> if this instance is assigned; otherwise, <c>false</c>.</value>
        bool IsAssigned { get; set; }

        /// <summary>
        /// Gets or sets the name of the component.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the parent component.
        /// </summary>
        /// <value>The name of the parent.</value>
        string ParentName { get; set; }

        #endregion
    }
}
