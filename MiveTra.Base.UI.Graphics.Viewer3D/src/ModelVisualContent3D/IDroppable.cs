using System;

using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Enums;
using System.Windows.Media.Media3D;


namespace MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D
{
    /// <summary>
    /// Defines the functionality of a drop-object.
    /// </summary>
    interface IDroppable
    {
        #region public properties in alphabetic order ====================

        /// <summary>
        /// Gets or sets the content of the drop.
        /// </summary>
        /// <value>The content of the drop.</value>
        IAssignable DropContent { get; set; }

        /// <summary>
        /// Gets or sets the drop model visual3D.
        /// </summary>
        /// <value>The drop model visual3D.</value>
        Visual3D DropModelVisual3D { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [has dropped].
        /// </summary>
        /// <value><c>true</c> if [has dropped]; otherwise, <c>false</c>.</value>
        bool HasDropped { get; set; }

        /// <summary>
        /// Gets the ID.
        /// </summary>
        /// <value>The ID.</value>
        Guid Id { get; }


        /// <summary>
        /// Gets or sets the name of the 3D part, i.e. Component3DHole.
        /// </summary>
        /// <value>The part name.</value>
        string Name { get; set; }


        /// <summary>
        /// Gets or sets the name of the parent component of a 3D part, i.e. Component3DPanelDrilling_AH: 
		/// name of Component3DHole is component3DPanelDrilling_AH.
        /// The name must be a unique name on a part level.
        /// </summary>
        /// <value>The name of the partgroup.</value>
        string ParentName { get; set; }

        /// <summary>
        /// Gets or sets the tool tip of the drop object.
        /// </summary>
        /// <value>The tool tip.</value>
        string ToolTip { get; set; }

        #endregion
    }
}
