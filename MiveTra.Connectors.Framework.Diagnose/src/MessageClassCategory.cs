namespace MiveTra.Connectors.Framework.Diagnose {
  /// <summary>
  /// Represents the category of a message.
  /// <para>
  /// Messages are categorized to send its messages to the
  /// right addressee.
  /// </para>
  /// </summary>
  public enum MessageClassCategory {
    /// <summary>
    /// An operator problem.
    /// - Kunde kann es nicht mehr beheben.
    /// </summary>
    Error,

    /// <summary>
    /// An operator problem.
    /// - Anruf Hotline notwendig.
    /// </summary>
    Warning,

    /// <summary>
    /// An operator problem.
    /// - Kunde kann es beheben.
    /// </summary>
    Maintenance,

    /// <summary>
    /// For the Machine designer IOD, DTU, DWS.
    /// </summary>
    UserInstruction,

    /// <summary>
    /// Not use it.
    /// </summary>
    Mda,

    /// <summary>
    /// For debugging issues.
    /// </summary>
    Info
  }
}
