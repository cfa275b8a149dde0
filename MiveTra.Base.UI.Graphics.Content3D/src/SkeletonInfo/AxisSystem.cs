using System.Xml.Serialization;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.SkeletonInfo
{
    /// <summary>
    /// One axis system of a skeleton: its origin and basis as written in the file, the axis or
    /// point it references, and the values completed from them after loading.
    /// </summary>
    public class AxisSystem
    {
        /// <summary>
        /// The X coordinate of the origin point.
        /// </summary>
        private double _OriginX;

        /// <summary>
        /// The Y coordinate of the origin point.
        /// </summary>
        private double _OriginY;

        /// <summary>
        /// The Z coordinate of the origin point.
        /// </summary>
        private double _OriginZ;

        /// <summary>Gets or sets the name.</summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>Gets or sets the origin as "x,y,z".</summary>
        public string Origin { get; set; }

        /// <summary>Gets or sets the basis: nine comma separated numbers, the rows are the X, Y and Z axis.</summary>
        public string Basis { get; set; }

        /// <summary>Gets or sets the name of the axis this one references.</summary>
        public string ReferenceAxis { get; set; }

        /// <summary>Gets or sets the name of the point this one references.</summary>
        public string ReferencePoint { get; set; }

        /// <summary>Gets or sets the angle in degrees, completed from the basis.</summary>
        public double Angle { get; set; }

        /// <summary>Gets or sets the normal, completed from the basis.</summary>
        public Coordinate3D Normal { get; set; } = new Coordinate3D();

        /// <summary>
        /// Gets or sets the origin as a point, completed from <see cref="Origin"/>.
        /// </summary>
        [XmlIgnore]
        public System.Windows.Media.Media3D.Point3D OriginPoint3D
        {
            get { return new System.Windows.Media.Media3D.Point3D(_OriginX, _OriginY, _OriginZ); }
            set
            {
                _OriginX = value.X;
                _OriginY = value.Y;
                _OriginZ = value.Z;
            }
        }
    }
}
