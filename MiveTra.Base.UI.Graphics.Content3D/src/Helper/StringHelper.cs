using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Helper
{
    /// <summary>
    /// Parses coordinates written as comma separated numbers (invariant culture).
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// Parses "x,y,z" into a point.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The point.</returns>
        public static System.Windows.Media.Media3D.Point3D GetPoint3DFromCommaDelimitedString(string text)
        {
            double[] values = GetNumbers(text);
            return new System.Windows.Media.Media3D.Point3D(values[0], values[1], values[2]);
        }

        /// <summary>
        /// Parses a matrix written row by row as comma separated numbers, three per row, into one
        /// coordinate per row; an incomplete last row is dropped.
        /// </summary>
        /// <param name="text">The text, e.g. "1,0,0,0,1,0,0,0,1".</param>
        /// <returns>The rows.</returns>
        public static ReadOnlyCollection<Coordinate3D> GetCoordinatesFromCommaDelimitedMatrixString(string text)
        {
            double[] values = GetNumbers(text);
            var rows = new List<Coordinate3D>();
            for (int i = 0; i + 2 < values.Length; i += 3)
            {
                rows.Add(new Coordinate3D(values[i], values[i + 1], values[i + 2]));
            }

            return rows.AsReadOnly();
        }

        /// <summary>
        /// Splits the text at the commas and parses each part.
        /// </summary>
        private static double[] GetNumbers(string text)
        {
            string[] parts = text.Split(',');
            var values = new double[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                values[i] = double.Parse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            return values;
        }
    }
}
