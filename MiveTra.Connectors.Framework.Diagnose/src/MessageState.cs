namespace MiveTra.Connectors.Framework.Diagnose {
  /// <summary>
  /// Represents a messagestate.
  /// </summary>
  public enum MessageState {
    /// <summary>
    /// The message is not active.
    /// </summary>
    NotActive,

    /// <summary>
    /// The message is currently active and already acknowledged.
    /// </summary>
    ActiveAcknowledged,

    /// <summary>
    /// The message is currently active but not acknowledged.
    /// </summary>
    ActiveUnacknowledged,

    /// <summary>
    /// The message is currently not active but is yet unacknowledged.
    /// This state will be released only by acknowleding it.
    /// </summary>
    Unacknowledged
  }
}
