using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;

namespace MiveTra.Base.UI.Graphics.Content3D.Content3DBuilder
{
    /// <summary>
    /// Builds the component of an external 3D model; its geometry is loaded from the file named
    /// like the content.
    /// </summary>
    public class LoadedComponentBuilder
    {
        /// <summary>
        /// The name of the content.
        /// </summary>
        private readonly string _ContentName;

        /// <summary>
        /// The transformations placing the content.
        /// </summary>
        private readonly TransformationCollection _Transformations;

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        /// <param name="contentName">The name of the content.</param>
        /// <param name="transformations">The transformations placing the content.</param>
        public LoadedComponentBuilder(string contentName, TransformationCollection transformations)
        {
            _ContentName = contentName;
            _Transformations = transformations;
        }

        /// <summary>
        /// Builds the component.
        /// </summary>
        /// <returns>A <see cref="LoadedComponent"/> named like the content.</returns>
        public Component3DBase Build()
        {
            return new LoadedComponent(_ContentName, _Transformations, string.Empty);
        }
    }
}
