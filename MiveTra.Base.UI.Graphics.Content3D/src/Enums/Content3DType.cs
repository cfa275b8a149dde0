using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.UI.Graphics.Content3D.Enums
{
    /// <summary>
    /// Contains the different 3D contents.
    /// </summary>
    public enum Content3DType
    {
        /// <summary>
        /// None content type.
        /// </summary>
        None = 0,

        /// <summary>
        /// Undefined content type (same as <see cref="None"/>).
        /// </summary>
        Undefined = None,
        
        /// <summary>
        /// 3D content of the Raumaster machine.
        /// </summary>
        ThroughFeedMachine,

        /// <summary>
        /// 3D content of the Powerline machine.
        /// </summary>
        CncMachine,

        /// <summary>
        /// 3D content of a drill head.
        /// </summary>
        DrillHead,

        /// <summary>
        /// Special 3D content to visualize a defined component (e.g. 3D Envelope).
        /// </summary>
        ContentVrml,

        /// <summary>
        /// Special 3D content to visualize a defined component (e.g. CCU).
        /// -&gt; Autodesk 3ds (*.3ds)
        /// -&gt; Max 3D Studio (*.max)
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "ds", Justification = "necessary file format")]
        Content3ds,

        /// <summary>
        /// Special 3D content to visualize a defined component (e.g. CCU).
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Stl", Justification = "necessary file format")]
        ContentStl,

        /// <summary>
        /// Content added on top of the machine (e.g. undo content), not a machine itself.
        /// </summary>
        UndoContentNotMachine
    }
}
