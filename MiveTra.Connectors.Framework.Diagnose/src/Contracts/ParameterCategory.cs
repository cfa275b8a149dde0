namespace MiveTra.Connectors.Framework.Diagnose.Contracts {
  /// <summary>
  /// Represents a parametercategory.
  /// </summary>
  public enum ParameterCategory {
    /// <summary>
    /// Not specified.
    /// </summary>
    None,

    /// <summary>
    /// A filling word.
    /// </summary>
    FillingWord,
    
    /// <summary>
    /// Informations for experts.
    /// </summary>
    ExpertKnowledge,
    
    /// <summary>
    /// Informations for a machine operator.
    /// </summary>
    UserKnowledge,
    
    /// <summary>
    /// All other information.
    /// </summary>
    Miscellaneous,
    
    /// <summary>
    /// Used to describe the behavior of UI controls.
    /// </summary>
    UserInterfaceInfo
  }
}
