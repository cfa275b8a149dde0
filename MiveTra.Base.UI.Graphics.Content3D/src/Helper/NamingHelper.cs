namespace MiveTra.Base.UI.Graphics.Content3D.Helper
{
    /// <summary>
    /// Reads the parts of component names; a name's parts are joined by <see cref="Divider"/>,
    /// e.g. "SelectionZone_3".
    /// </summary>
    public static class NamingHelper
    {
        /// <summary>
        /// The divider between the parts of a name (the viewer's StringDivider).
        /// </summary>
        public const string Divider = "_";

        /// <summary>
        /// Gets the part after the last divider; empty when there is none.
        /// </summary>
        /// <param name="text">The text, e.g. "SelectionZone_3".</param>
        /// <returns>The last part, e.g. "3".</returns>
        public static string GetLastPartOfText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            int index = text.LastIndexOf(Divider, System.StringComparison.Ordinal);
            return index < 0 ? string.Empty : text.Substring(index + Divider.Length);
        }
    }
}
