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
    Pessimistic
  }
}
