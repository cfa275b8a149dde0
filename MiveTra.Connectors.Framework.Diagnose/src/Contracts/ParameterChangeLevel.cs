namespace MiveTra.Connectors.Framework.Diagnose.Contracts {
  /// <summary>
  /// Represents a parameterchangelevel.
  /// </summary>
  public enum ParameterChangeLevel {
    /// <summary>
    /// No need to change it.
    /// </summary>
    None,

    /// <summary>
    /// Customers can change the parameter.
    /// </summary>
    User,
    
    /// <summary>
    /// Only the service can change it.
    /// </summary>
    Service
  }
}
