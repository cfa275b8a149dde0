/*
 * Builds a lines-on-plane visual object from a LinesOnPlane component and returns null for other
 * types. The component's transformations are first copied into a new collection and the caller's
 * are appended after them, so the component's own group stays as it was. The merged list becomes
 * one Transform3DGroup, and the object's content is loaded before it is returned.
 */
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;
using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Mapper
{
    public class LinesOnPlaneGenerator : Object3DGeneratorBase
    {
        public override Object3D GenerateVisualObjectFromComponent3D(Component3DBase component3D, TransformationCollection transformationGroup)
        {
            LinesOnPlane linesOnPlane = component3D as LinesOnPlane;

            if (linesOnPlane != null)
            {
                return ConvertLinesOnPlaneToObject3D(linesOnPlane, transformationGroup);
            }

            return null;
        }

        private static Object3D ConvertLinesOnPlaneToObject3D(LinesOnPlane lines, IEnumerable<Transformation> transformationGroup)
        {
            TransformationCollection transformations = new TransformationCollection();
            transformations.AddRange(lines.TransformationGroup);

            foreach (Transformation transformation in transformationGroup)
            {
                // A transformation already present in the copy, as judged by Contains, is not
                // added a second time.
                if (!transformations.Contains(transformation))
                {
                    transformations.Add(transformation);
                }
            }

            Transform3DGroup transform3DGroup = TransformationHelper.ConvertModelTransformationsToTransform3DGroup(transformations);
            GeneratedLinesOnPlane linesOnPlane = new GeneratedLinesOnPlane(transform3DGroup, lines);
            linesOnPlane.LoadContent();
            return linesOnPlane;
        }
    }
}
