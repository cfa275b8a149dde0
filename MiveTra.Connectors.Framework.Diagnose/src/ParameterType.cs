namespace MiveTra.Connectors.Framework.Diagnose {
  /// <summary>
  /// The parametertype.
  /// </summary>
  public enum ParameterType {
    /// <summary>
    /// The parameter is of text type.
    /// </summary>
    Text,
    /// <summary>
    /// The parameter is of localized text type.
    /// </summary>
    LocalizableText,
    /// <summary>
    /// The parameter is of integer type.
    /// </summary>
    Integer,
    /// <summary>
    /// The parameter is of decimal type.
    /// </summary>
    Decimal,
    /// <summary>
    /// The parameter is of multimedia type.
    /// </summary>
    Multimedia,
    /// <summary>
    /// The parameter is of imageposition type.
    /// </summary>
    ImagePosition,
    /// <summary>
    /// The parameter is of visualization type.
    /// </summary>
    Visualization,
    /// <summary>
    /// The parameter is of comment type.
    /// </summary>
    Comment,
    /// <summary>
    /// The parameter is of flow doc type.
    /// </summary>
    FlowDocument
  }
}
