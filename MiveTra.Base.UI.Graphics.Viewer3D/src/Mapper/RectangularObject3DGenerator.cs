/*
 * Maps a RectangularComponent to a GeneratedRectangleObject3D built from the component's own
 * transformation list after the caller's transforms are merged into it. Any other component type
 * yields null.
 */
using System.Collections.Generic;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Mapper
{
    public class RectangularObject3DGenerator : Object3DGeneratorBase
    {
        public override Object3D GenerateVisualObjectFromComponent3D(Component3DBase component3D,
            TransformationCollection transformationGroup)
        {
            var rectangularComponent = component3D as RectangularComponent;
            if (rectangularComponent != null)
            {
                return ConvertRectangularComponentToObject3D(rectangularComponent,
                    transformationGroup);
            }

            return null;
        }

        /// <summary>
        /// Each caller transformation not already present is appended directly to the component's
        /// own TransformationGroup. This changes the component, but converting it again with the
        /// same transforms adds no duplicates.
        /// </summary>
        private static Object3D ConvertRectangularComponentToObject3D(
            RectangularComponent rectangularComponent,
            IEnumerable<Transformation> transformationCollection)
        {
            foreach (var transformation in transformationCollection)
            {
                if (!rectangularComponent.TransformationGroup.Contains(transformation))
                {
                    rectangularComponent.TransformationGroup.Add(transformation);
                }
            }

            return new GeneratedRectangleObject3D(
                rectangularComponent.TransformationGroup.ConvertModelTransformationsToTransform3DGroup(),
                rectangularComponent);
        }
    }
}
