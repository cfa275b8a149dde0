namespace MiveTra.Connectors.Framework.Diagnose {
  /// <summary>
  /// The causemodifier.
  /// </summary>
  public enum CauseModifier {
    /// <summary>
    /// The cause is got.
    /// </summary>
    Get,
    /// <summary>
    /// The cause is created.
    /// </summary>
    Create,
    /// <summary>
    /// The cause is modified.
    /// </summary>
    Modify,
    /// <summary>
    /// The cause is deleted.
    /// </summary>
    Delete
  }
}
