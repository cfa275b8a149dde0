/*
 * Turns a loaded component into an ExternalObject3D and returns null for any other component type.
 * The caller's transformations are merged into the component's own group before conversion. After
 * loading, any file name the object reports as not found is recorded in FileNamesNotFound. That
 * list is reached from a static method, so it is shared across generators, and it is cleared at
 * the start of every call.
 */
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;
using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Mapper
{
    public class ExternalObject3DGenerator : Object3DGeneratorBase
    {
        public override Object3D GenerateVisualObjectFromComponent3D(Component3DBase component3D, TransformationCollection transformationGroup)
        {
            // Cleared even when the component is not a LoadedComponent, so after any call the list
            // holds at most the name from that call.
            FileNamesNotFound.Clear();
            LoadedComponent loadedComponent = component3D as LoadedComponent;

            if (loadedComponent != null)
            {
                return ConvertLoadedComponentToObject3D(loadedComponent, transformationGroup);
            }

            return null;
        }

        private static Object3D ConvertLoadedComponentToObject3D(LoadedComponent loadedComponent, IEnumerable<Transformation> transformationGroup)
        {
            foreach (Transformation transformation in transformationGroup)
            {
                if (!loadedComponent.TransformationGroup.Contains(transformation))
                {
                    loadedComponent.TransformationGroup.Add(transformation);
                }
            }

            Transform3DGroup transform3DGroup = TransformationHelper.ConvertModelTransformationsToTransform3DGroup(loadedComponent.TransformationGroup);
            ExternalObject3D externalObject3D = new ExternalObject3D(transform3DGroup, loadedComponent);
            externalObject3D.LoadContent();

            // Read only after LoadContent has run, and an empty name is treated as nothing
            // missing.
            if (!string.IsNullOrEmpty(externalObject3D.FileNameNotFound))
            {
                FileNamesNotFound.Add(externalObject3D.FileNameNotFound);
            }
            return externalObject3D;
        }
    }
}
