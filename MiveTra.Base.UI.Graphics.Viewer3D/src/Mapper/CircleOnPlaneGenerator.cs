using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;
using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Mapper
{
    /// <summary>
    /// Generator for circles on a plane; returns null for any other component type.
    /// </summary>
    public class CircleOnPlaneGenerator : Object3DGeneratorBase
    {
        public override Object3D GenerateVisualObjectFromComponent3D(Component3DBase component3D, TransformationCollection transformationGroup)
        {
            CircleOnPlane circle = component3D as CircleOnPlane;

            if (circle == null)
            {
                return null;
            }

            // A copy is used so the component's own transformation list does not grow.
            TransformationCollection transformations = new TransformationCollection();
            transformations.AddRange(circle.TransformationGroup);
            foreach (Transformation transformation in transformationGroup)
            {
                if (!transformations.Contains(transformation))
                {
                    transformations.Add(transformation);
                }
            }

            GeneratedCircleOnPlane circleOnPlane = new GeneratedCircleOnPlane(TransformationHelper.ConvertModelTransformationsToTransform3DGroup(transformations), circle);
            circleOnPlane.LoadContent();
            return circleOnPlane;
        }
    }
}
