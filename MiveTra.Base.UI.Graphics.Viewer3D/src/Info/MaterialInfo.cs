/*
 * Supplies the brushes and colors the 3D viewer uses for components and their states. Each is read
 * from the viewer's materials configuration through GetColor, which falls back to a fixed color
 * when the configured string cannot be parsed. Most are created once in static fields;
 * SelectableActiveBrush and SelectableBrush build a value on each read instead.
 */
using System;
using System.Windows;
using System.Windows.Media;
using MiveTra.Base.UI.Graphics.Viewer3D.Configuration;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Info
{
  internal static class MaterialInfo
  {
    #region Static Fields

    /// <summary>
    /// Must stay first: static initializers run in textual order, and every field below reads this
    /// config.
    /// </summary>
    private static readonly MaterialsConfig _MaterialsConfig = ConfigHelper.GetViewer3DConfig().Materials;
    /// <summary>
    /// Public and not readonly, so reassigning one affects every later reader.
    /// </summary>
    public static Brush LastActivatedBrush = new SolidColorBrush(GetColor(_MaterialsConfig.LastActivatedColor, Colors.CornflowerBlue));
    public static Brush ComponentBrush = new SolidColorBrush(GetColor(_MaterialsConfig.ComponentColor, Colors.LightGray));
    /// <summary>
    /// Same config entry as ComponentBrush, kept as a Color.
    /// </summary>
    public static Color ComponentColor = GetColor(_MaterialsConfig.ComponentColor, Colors.LightGray);
    public static Color DefaultColor = GetColor(_MaterialsConfig.DefaultColor, Colors.White);
    public static Brush InsideMaterial = new SolidColorBrush(GetColor(_MaterialsConfig.InsideColor, Colors.LightBlue));
    public static Brush ErrorBrush = new SolidColorBrush(GetColor(_MaterialsConfig.ErrorColor, Colors.Red));
    public static Brush WarningBrush = new SolidColorBrush(GetColor(_MaterialsConfig.WarningColor, Colors.DarkOrange));
    public static Brush LabelStateBrush = new SolidColorBrush(GetColor(_MaterialsConfig.IntermediateStateColor, Colors.Yellow));
    public static Brush SelectableForMoveActiveBrush = new SolidColorBrush(GetColor(_MaterialsConfig.SelectableMoveColor, Colors.LightGreen));

    #endregion Static Fields

    #region Properties

    public static Brush SelectableActiveBrush
    {
      get
      {
        return new SolidColorBrush(GetColor(_MaterialsConfig.SelectableActiveColor, Colors.LightBlue));
      }
    }

    public static Brush SelectableBrush
    {
      get
      {
        if (Application.Current != null)
        {
          // With a running application the theme resource takes precedence over configuration; the
          // result is null if the key is missing or is not a Brush.
          return Application.Current.TryFindResource(Themes.Resources.InternalKeys.InfoBalloonAlarmBrush) as Brush;
        }

        return new SolidColorBrush(GetColor(_MaterialsConfig.SelectableColor, Colors.Orange));
      }
    }

    #endregion Properties

    #region Methods

    private static Color GetColor(string itemColor, Color fallBackColor)
    {
      // ConvertFromString throws on an unparseable string rather than returning null, so the
      // fallback covers both a null result and an unparseable string.
      object color;
      try
      {
        color = ColorConverter.ConvertFromString(itemColor);
      }
      catch (FormatException)
      {
        color = null;
      }
      if (color != null)
      {
        // Unboxes the parsed value, e.g. "Red" or "#FF0000" gives that color.
        return (Color)color;
      }

      return fallBackColor;
    }

    #endregion Methods
  }
}
