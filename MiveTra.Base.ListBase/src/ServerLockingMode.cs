namespace MiveTra.Base.ListBase
{
  /// <summary>
  /// Mode of data-locking for server lists
  /// </summary>
  public enum ServerLockingMode
  {
    /// <summary>
    /// None
    /// </summary>
    None,

    /// <summary>
    /// Pessimistic
    /// </summary>
    Pessimistic,

    /// <summary>
    /// The client locks a row before editing it (same as Pessimistic)
    /// </summary>
    AllowEdit = Pessimistic,

    /// <summary>
    /// The client locks rows explicitly (same as Pessimistic)
    /// </summary>
    Explicit = Pessimistic
  }
}
