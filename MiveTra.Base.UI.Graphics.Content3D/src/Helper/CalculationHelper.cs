using System;

namespace MiveTra.Base.UI.Graphics.Content3D.Helper
{
    /// <summary>
    /// Angle conversions.
    /// </summary>
    public static class CalculationHelper
    {
        /// <summary>
        /// Converts radians to degrees.
        /// </summary>
        public static double RadianToDegree(double radian)
        {
            return radian * 180.0 / Math.PI;
        }
    }
}
