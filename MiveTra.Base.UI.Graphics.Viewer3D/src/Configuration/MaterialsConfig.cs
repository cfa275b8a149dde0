namespace MiveTra.Base.UI.Graphics.Viewer3D.Configuration
{
  /// <summary>
  /// Opacities and colours of the 3D viewer; a colour is any string ColorConverter reads
  /// (a name such as "Red" or "#RRGGBB").
  /// </summary>
  public class MaterialsConfig
  {
    public double StandardOpacity { get; set; } = 1;

    public double FadingOpacity { get; set; } = 0.2;

    public double ZoomZoneOpacity { get; set; } = 0.3;

    public string LastActivatedColor { get; set; } = "CornflowerBlue";

    public string ComponentColor { get; set; } = "LightGray";

    public string DefaultColor { get; set; } = "White";

    public string InsideColor { get; set; } = "LightBlue";

    public string ErrorColor { get; set; } = "Red";

    public string WarningColor { get; set; } = "DarkOrange";

    public string IntermediateStateColor { get; set; } = "Yellow";

    public string SelectableMoveColor { get; set; } = "LightGreen";

    public string SelectableActiveColor { get; set; } = "LightBlue";

    public string SelectableColor { get; set; } = "Orange";
  }
}
