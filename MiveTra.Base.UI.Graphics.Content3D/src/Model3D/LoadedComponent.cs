using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// A component whose geometry is loaded from an external 3D file named like the component.
    /// </summary>
    public class LoadedComponent : Component3DSingle
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public LoadedComponent()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public LoadedComponent(string name, TransformationCollection transformationGroup, string layer)
            : base(name, transformationGroup, layer)
        {
        }
    }
}
