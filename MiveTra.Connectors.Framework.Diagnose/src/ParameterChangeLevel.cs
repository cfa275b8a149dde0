namespace MiveTra.Connectors.Framework.Diagnose {
  /// <summary>
  /// The ParameterChangeLevel.
  /// </summary>
  public enum ParameterChangeLevel {
    /// <summary>
    /// No need to change it
    /// </summary>
    None,
    /// <summary>
    /// Customers can change the parameter.
    /// </summary>
    User,
    /// <summary>
    /// Only the Service can change it.
    /// </summary>
    Service
  }
}
