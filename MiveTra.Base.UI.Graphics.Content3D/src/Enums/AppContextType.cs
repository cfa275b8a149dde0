namespace MiveTra.Base.UI.Graphics.Content3D.Enums
{
    /// <summary>
    /// Contains information about the content to display.
    /// </summary>
    public enum AppContextType
    {
        /// <summary>
        /// Undefined application context.
        /// </summary>
        None = 0,

        /// <summary>
        /// Indicates the toolmanager displayer.
        /// </summary>
        ToolManager,

        /// <summary>
        /// Creates views for the printer diagnostics.
        /// </summary>
        Diagnostic,

        /// <summary>
        /// Creates view for work part allocation.
        /// </summary>
        WorkPartAllocation,
    }
}
