using System;

namespace MiveTra.Connectors.Framework.Diagnose.Contracts {
  /// <summary>
  /// Represents messagechanges of a message.
  /// </summary>
  [Flags]
  public enum MessageStateChanges {
    /// <summary>
    /// Nothing has changed.
    /// </summary>
    None = 0,

    /// <summary>
    /// The state activity (Active/Inactive) of a message has changed.
    /// </summary>
    Active = 1,
    
    /// <summary>
    /// The state acknowledge (Unknowledged/Acknowleged) of a message has changed.
    /// </summary>
    Acknowledge = 2,
    
    /// <summary>
    /// The state disable (Disabled/Enabled) of a message has changed.
    /// </summary>
    Disabled = 4,

    /// <summary>
    /// The state text (Original/Alternative) of a message has changed.
    /// </summary>
    Text = 8,
    
    /// <summary>
    /// The state priority (Normal/Highperiority) of a message has changed.
    /// </summary>
    Priority = 16,
    
    /// <summary>
    /// The state for parameters of a message have changed.
    /// </summary>
    Parameter = 32
  }
}
