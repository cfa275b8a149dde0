using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.UI.Graphics.Content3D.Enums
{
    /// <summary>
    /// Contains the different material types.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
    public enum MaterialType
    {
        /// <summary>
        /// No material.
        /// </summary>
        None = 0,
        
        /// <summary>
        /// Default material.
        /// </summary>
        Default,
        
        /// <summary>
        /// Material to use on the inside of an object.
        /// </summary>
        Inside,
        
        /// <summary>
        /// Material to use on the right side of an object.
        /// </summary>
        Right,
        
        /// <summary>
        /// Material to use on the left side of an object.
        /// </summary>
        Left,
        
        /// <summary>
        /// Material to use on the front side of an object.
        /// </summary>
        Front,
        
        /// <summary>
        /// Material to use on the back of an object.
        /// </summary>
        Back,

        /// <summary>
        /// Material to use on the bottom of an object.
        /// </summary>
        Bottom,
        
        /// <summary>
        /// Material to use on the top of an object.
        /// </summary>
        Top,
        
        /// <summary>
        /// Material to use on the right or left side of an object.
        /// </summary>
        Side
    }
}
