namespace MiveTra.Connectors.Framework.Diagnose.Contracts {
  /// <summary>
  /// Represents the type of a parameter.
  /// </summary>
  public enum ParameterType {
    /// <summary>
    /// Contains string.
    /// </summary>
    Unknown,
    
    /// <summary>
    /// Contains string.
    /// </summary>
    Text,
    
    /// <summary>
    /// Contains unsigned long value.
    /// </summary>
    LocalizableText,

    /// <summary>
    /// Contains signed long value.
    /// </summary>
    Integer,

    /// <summary>
    /// Contains double value.
    /// </summary>
    Decimal,

    /// <summary>
    /// Contains RIFF icon data.
    /// </summary>
    Icon,

    /// <summary>
    /// Contains RIFF image data.
    /// </summary>
    Image,

    /// <summary>
    /// Contains image position.
    /// </summary>
    ImagePosition,

    /// <summary>
    /// Contains name of a video sequence.
    /// </summary>
    Video,

    /// <summary>
    /// Contains XML 3D data.
    /// <para>Used in ACM 1.0.</para>
    /// </summary>
    Visualization,

    /// <summary>
    /// Used for comments in cause editor.
    /// </summary>
    Comment,

    /// <summary>
    /// Contains the Serialization of a WPF FlowDocument.
    /// </summary>
    FlowDocument
  }
}
