using System;

namespace MiveTra.Connectors.WoodScout
{
  /// <summary>
  /// Represents arguments for a message confirmation event.
  /// </summary>
  public class MessageConfirmationEventArgs : EventArgs
  {
    /// <summary>
    /// Gets or sets the source that is confirmed.
    /// </summary>
    public IDiagnoseSource Source { get; set; }
  }
}
