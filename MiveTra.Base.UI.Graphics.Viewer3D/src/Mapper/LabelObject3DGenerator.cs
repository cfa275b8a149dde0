/*
 * Builds a label visual object from a LabelComponent and returns null for other types. It differs
 * from the cylinder and external generators: the label's transformations are copied into a fresh
 * collection, so the component's own group is left unchanged. The caller's transformations are
 * then appended when not already present. An optional angle adds a final rotation about the Z
 * axis.
 */
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;
using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Mapper
{
    public class LabelObject3DGenerator : Object3DGeneratorBase
    {
        public override Object3D GenerateVisualObjectFromComponent3D(Component3DBase component3D, TransformationCollection transformationGroup)
        {
            LabelComponent label = component3D as LabelComponent;

            if (label != null)
            {
                return ConvertLabelToObject3D(label, transformationGroup);
            }

            return null;
        }

        /// <summary>
        /// With the default angle of 0, no rotation is added.
        /// </summary>
        private static Object3D ConvertLabelToObject3D(LabelComponent label, IEnumerable<Transformation> transformationGroup, double angle = 0)
        {
            TransformationCollection transformations = new TransformationCollection();
            transformations.AddRange(label.TransformationGroup);

            foreach (Transformation transformation in transformationGroup)
            {
                if (!transformations.Contains(transformation))
                {
                    transformations.Add(transformation);
                }
            }

            Transform3DGroup transform3DGroup = TransformationHelper.ConvertModelTransformationsToTransform3DGroup(transformations);

            // This is an exact comparison, so any nonzero angle, however small, adds a rotation.
            if (!angle.Equals(0))
            {
                Rotation3D rotation3D = new AxisAngleRotation3D(new Vector3D(0, 0, 1), angle);
                // The rotation centre is the translation part of the group's combined matrix, so
                // the label turns about its placed position. For example, offsets (5, 2, 0) with
                // angle 90 rotate it 90 degrees about the point (5, 2, 0). The rotation is added
                // as the last child, so it applies after the existing transforms.
                RotateTransform3D rotateTransform3D = new RotateTransform3D(rotation3D, transform3DGroup.Value.OffsetX, transform3DGroup.Value.OffsetY, transform3DGroup.Value.OffsetZ);
                transform3DGroup.Children.Add(rotateTransform3D);
            }

            GeneratedLabelObject3D labelObject3D = new GeneratedLabelObject3D(transform3DGroup, label);
            labelObject3D.LoadContent();
            return labelObject3D;
        }
    }
}
