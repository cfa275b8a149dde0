namespace MiveTra.Connectors.Framework.Diagnose {
  /// <summary>
  /// The parametercategory.
  /// </summary>
  public enum ParameterCategory {
    /// <summary>
    /// Category is not specified.
    /// </summary>
    None,
    /// <summary>
    /// The category is a fillingword.
    /// </summary>
    FillingWord,
    /// <summary>
    /// The category is an expertknowledge.
    /// </summary>
    ExpertKnowledge,
    /// <summary>
    /// The category is an userknowledge.
    /// </summary>
    UserKnowledge,
    /// <summary>
    /// The category is a miscellaneous.
    /// </summary>
    Miscellaneous,
    /// <summary>
    /// The category is an userinterfaceinfo.
    /// </summary>
    UserInterfaceInfo
  }
}
