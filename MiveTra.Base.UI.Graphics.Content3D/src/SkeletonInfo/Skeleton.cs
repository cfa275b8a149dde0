using System.Collections.Generic;

namespace MiveTra.Base.UI.Graphics.Content3D.SkeletonInfo
{
    /// <summary>
    /// The axis systems of a CAD skeleton, read from a skeleton XML file.
    /// </summary>
    public class Skeleton
    {
        /// <summary>
        /// Gets or sets the axis systems.
        /// </summary>
        public List<AxisSystem> AxisSystems { get; set; } = new List<AxisSystem>();
    }
}
