/*
 * Converts degrees to radians as degree × π / 180, so 90 gives π/2.
 */
using System;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Helper
{
  /// <summary>
  /// Angle conversions.
  /// </summary>
  public static class MathHelper
  {
    public static double DegreeToRadian(double degree)
    {
      return degree * Math.PI / 180.0;
    }
  }
}
