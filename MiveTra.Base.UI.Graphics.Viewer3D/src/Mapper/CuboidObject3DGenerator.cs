#region Using directives

using System.Collections.Generic;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;

#endregion

namespace MiveTra.Base.UI.Graphics.Viewer3D.Mapper
{
    /// <summary>
    /// Class for generation of cuboid Object3D instances
    /// </summary>
    public class CuboidObject3DGenerator : Object3DGeneratorBase
    {
        #region Methods
        
        /// <summary>
        /// Components that are not cuboids return null so that other generators can handle them.
        /// </summary>
        public override Object3D GenerateVisualObjectFromComponent3D(Component3DBase component3D, TransformationCollection transformationGroup)
        {
            var cuboid = component3D as CuboidComponent;
            if (cuboid != null)
            {
                return ConvertCuboidToObject3D(cuboid, transformationGroup);
            }
            return null;
        }

        /// <summary>
        /// Converts the cuboid to object3 d.
        /// </summary>
        /// <param name="cuboid">The cuboid.</param>
        /// <param name="transformationGroup">The transformation group.</param>
        /// <returns></returns>
        private static Object3D ConvertCuboidToObject3D(CuboidComponent cuboid, IEnumerable<Transformation> transformationGroup)
        {
            // A copy is used so the cuboid's own transformation list does not grow with parent
            // transformations on repeated generation.
            var transformations = new TransformationCollection();
            transformations.AddRange(cuboid.TransformationGroup);
            foreach (var transformation in transformationGroup)
            {
                if (!transformations.Contains(transformation))
                {
                    transformations.Add(transformation);
                }
            }
            // The transform is built from the cuboid's own transformations followed by the
            // supplied ones, in that order.
            var cuboidObject3D = new GeneratedCuboidObject3D(
                Helper.TransformationHelper.ConvertModelTransformationsToTransform3DGroup(
                    transformations), cuboid);
            // Content is loaded before the object is returned, so the caller receives an object
            // that is ready to display.
            cuboidObject3D.LoadContent();
            return cuboidObject3D;
        }

        #endregion
    }
}
