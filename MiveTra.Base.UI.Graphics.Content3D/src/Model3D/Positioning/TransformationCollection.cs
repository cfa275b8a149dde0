using System.Collections.Generic;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning
{
    /// <summary>
    /// Ordered list of transformations; the first is applied first.
    /// </summary>
    public class TransformationCollection : List<Transformation>
    {
    }
}
