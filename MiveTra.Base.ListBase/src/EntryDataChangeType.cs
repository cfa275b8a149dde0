namespace MiveTra.Base.ListBase
{
  /// <summary>
  /// Type of change that occured inside a token list
  /// </summary>
  public enum EntryDataChangeType
  {
    /// <summary>
    /// Start a sync process with all entries from a list
    /// </summary>
    Sync,
    /// <summary>
    /// Clear the entire list
    /// </summary>
    Clear,
    /// <summary>
    /// Modify one entry, must be identified by its id
    /// </summary>
    Modify,
    /// <summary>
    /// Add one entry at the end of the list
    /// </summary>
    Add,
    /// <summary>
    /// Remove one entry, must be identified by its id
    /// </summary>
    Remove,
    /// <summary>
    /// Insert one entry, must be identified by its id
    /// </summary>
    Insert,
    /// <summary>
    /// Same as Modify
    /// </summary>
    Modifiy = Modify
  }
}
