namespace MiveTra.Base.ListBase.UI.Inline
{
    /// <summary>
    /// Beschreibt den Rahmen eines Eintrages.
    /// </summary>
    public enum RowDataInlineEditState
    {
        /// <summary>
        /// Numeric values are explicit; keep them stable when adding states.
        /// </summary>
        Unmodified = 0,
        Modified = 1,
        Added = 2,
        Removed = 3, // Removed without item in list
        AddedAndRemoved=4 // Removed with item in list
    }
}
