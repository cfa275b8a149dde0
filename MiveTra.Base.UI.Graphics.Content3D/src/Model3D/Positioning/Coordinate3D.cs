using System;
using System.Xml.Serialization;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning
{
    /// <summary>
    /// A point or vector of the 3D model, held as three plain numbers. Two coordinates are equal
    /// when their X, Y and Z are equal.
    /// </summary>
    public class Coordinate3D : IEquatable<Coordinate3D>
    {
        /// <summary>
        /// Initializes a new instance at the origin.
        /// </summary>
        public Coordinate3D()
        {
        }

        /// <summary>
        /// Initializes a new instance with the given coordinates.
        /// </summary>
        public Coordinate3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Gets or sets the X coordinate.
        /// </summary>
        [XmlAttribute]
        public double X { get; set; }

        /// <summary>
        /// Gets or sets the Y coordinate.
        /// </summary>
        [XmlAttribute]
        public double Y { get; set; }

        /// <summary>
        /// Gets or sets the Z coordinate.
        /// </summary>
        [XmlAttribute]
        public double Z { get; set; }

        /// <inheritdoc />
        public bool Equals(Coordinate3D other)
        {
            return other != null && X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as Coordinate3D);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        }
    }
}
