namespace MiveTra.Connectors.Framework.Diagnose {
  /// <summary>
  /// The localized type.
  /// </summary>
  public enum LocalizedType {
    /// <summary>
    /// Type is not specified.
    /// </summary>
    None,
    /// <summary>
    /// The type is an acknowledgment.
    /// </summary>
    Acknowledgment,
    /// <summary>
    /// The localized type is a message.
    /// </summary>
    Message,
    /// <summary>
    /// The type is an parameter.
    /// </summary>
    Parameter,
    /// <summary>
    /// The type is a source.
    /// </summary>
    Source,
    /// <summary>
    /// The type is a sourceclass.
    /// </summary>
    SourceClass
  }
}
