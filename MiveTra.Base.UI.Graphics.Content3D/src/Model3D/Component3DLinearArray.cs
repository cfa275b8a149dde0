using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// A template repeated in columns (along X) and rows (along Y); a negative count numbers
    /// the copies in reverse.
    /// </summary>
    public class Component3DLinearArray : Component3DArray
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public Component3DLinearArray()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public Component3DLinearArray(string name, TransformationCollection transformationGroup, string layer)
            : base(name, transformationGroup, layer)
        {
        }

        /// <summary>Gets or sets the position of the first copy.</summary>
        public Coordinate3D Origin { get; set; } = new Coordinate3D();

        /// <summary>Gets or sets the number of columns.</summary>
        public int ColumnCount { get; set; }

        /// <summary>Gets or sets the number of rows.</summary>
        public int RowCount { get; set; }

        /// <summary>Gets or sets the distance between columns.</summary>
        public double DistanceBetweenColumns { get; set; }

        /// <summary>Gets or sets the distance between rows.</summary>
        public double DistanceBetweenRows { get; set; }

        /// <summary>Gets or sets the rotation of each copy in degrees.</summary>
        public double StartAngle { get; set; }
    }
}
