namespace MiveTra.Base.UserGuidedSystem.UI.DataClasses
{
  /// <summary>
  /// Display properties shared by tree entries and parameters.
  /// </summary>
  public interface IGeneralProperties
  {
    string Text { get; set; }
    string ToolTip { get; set; }
    object Tag { get; set; }
    object DiagnoseInfo { get; set; }
  }

  /// <summary>
  /// Entries that can be confirmed.
  /// </summary>
  public interface IConfirm
  {
    bool IsConfirmAllowed { get; set; }
  }

  /// <summary>
  /// How a parameter is confirmed: by the user or by a sensor.
  /// </summary>
  public enum ConfirmModeType
  {
    Standard,
    BySensor
  }

  public enum ConfirmStateType
  {
    NotConfirmed,
    Confirmed
  }
}
