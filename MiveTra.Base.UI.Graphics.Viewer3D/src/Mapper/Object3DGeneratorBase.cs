using System.Collections.ObjectModel;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Mapper
{
    /// <summary>
    /// Base of the generators turning one kind of component into a visual object; a generator
    /// returns null for components it does not handle.
    /// </summary>
    public abstract class Object3DGeneratorBase
    {
        /// <summary>
        /// The external files the last generation did not find.
        /// </summary>
        protected static Collection<string> FileNamesNotFound { get; } = new Collection<string>();

        public abstract Object3D GenerateVisualObjectFromComponent3D(Component3DBase component3D, TransformationCollection transformationGroup);
    }
}
