using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Model3D
{
    /// <summary>
    /// A component repeated from a template.
    /// </summary>
    public abstract class Component3DArray : Component3DBase
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        protected Component3DArray()
        {
        }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        protected Component3DArray(string name, TransformationCollection transformationGroup, string layer)
            : base(name, transformationGroup, layer)
        {
        }

        /// <summary>Gets or sets the template that is repeated.</summary>
        public Component3DSingle Component3DForArray { get; set; }
    }
}
