using MiveTra.Base.UI.Graphics.Content3D.Helper;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Globals
{
  /// <summary>
  /// Values shared by the viewer.
  /// </summary>
  public static class GlobalVariables
  {
    /// <summary>
    /// The divider between the parts of generated names (the same as the content's
    /// <see cref="NamingHelper.Divider"/>).
    /// </summary>
    public const string StringDivider = NamingHelper.Divider;
  }
}
