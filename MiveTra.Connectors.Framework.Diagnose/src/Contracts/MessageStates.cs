using System;

namespace MiveTra.Connectors.Framework.Diagnose.Contracts {
  /// <summary>
  /// Represents messagestate of a message.
  /// </summary>
  [Flags]
  public enum MessageStates {
    /// <summary>
    /// The message has no following states.
    /// </summary>
    None = 0,

    /// <summary>
    /// The message is active.
    /// </summary>
    Active = 1,
    
    /// <summary>
    /// The message is not yet acknowleged.
    /// </summary>
    Unacknowledged = 2,

    /// <summary>
    /// The acknowledge bit; the same flag as <see cref="Unacknowledged"/>.
    /// </summary>
    Acknowledge = Unacknowledged,

    /// <summary>
    /// The message was disabled.
    /// </summary>
    Disabled = 4,

    /// <summary>
    /// The message is suppressed by another message.
    /// </summary>
    Suppressed = 8
  }
}
