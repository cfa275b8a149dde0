/*
 * Turns a cylinder component into a loaded visual object, and returns null for any other component
 * type, so a caller can try several generators in turn and keep the first non-null result. The
 * caller's transformations are merged into the component's own transformation group, and that
 * group is then converted into the single Transform3DGroup the new object is built with.
 */
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;
using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;
using System.Collections.Generic;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Mapper
{
    public class CylinderObject3DGenerator : Object3DGeneratorBase
    {
        public override Object3D GenerateVisualObjectFromComponent3D(Component3DBase component3D, TransformationCollection transformationGroup)
        {
            CylinderComponent cylinderComponent = component3D as CylinderComponent;

            if (cylinderComponent != null)
            {
                return ConvertCylinderComponentToObject3D(cylinderComponent, transformationGroup);
            }

            return null;
        }

        private static Object3D ConvertCylinderComponentToObject3D(CylinderComponent cylinderComponent, IEnumerable<Transformation> transformationGroup)
        {
            foreach (Transformation transformation in transformationGroup)
            {
                // The merge writes into the component itself, so it keeps these transformations
                // after the call. The Contains check stops a transformation already in the group
                // from being added twice.
                if (!cylinderComponent.TransformationGroup.Contains(transformation))
                {
                    cylinderComponent.TransformationGroup.Add(transformation);
                }
            }

            GeneratedCylinderObject3D generatedCylinderObject3D = new GeneratedCylinderObject3D(TransformationHelper.ConvertModelTransformationsToTransform3DGroup(cylinderComponent.TransformationGroup), cylinderComponent);
            generatedCylinderObject3D.LoadContent();
            return generatedCylinderObject3D;
        }
    }
}
