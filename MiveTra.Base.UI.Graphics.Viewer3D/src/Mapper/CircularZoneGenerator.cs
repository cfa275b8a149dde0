/*
 * Maps a CircularZone component to a visual object through the shared conversion function, passing
 * the given transformation group along; any other component gives null.
 */
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Mapper
{
    /// <summary>
    /// Generator for circular zones; returns null for any other component type.
    /// </summary>
    public class CircularZoneGenerator : Object3DGeneratorBase
    {
        public override Object3D GenerateVisualObjectFromComponent3D(Component3DBase component3D, TransformationCollection transformationGroup)
        {
            // The as-cast gives null both for a null component and for any other type, so both
            // reach the null return.
            CircularZone circularZone = component3D as CircularZone;

            if (circularZone != null)
            {
                return Object3DGeneratorFunctions.ConvertCircularZoneToObject3D(circularZone, transformationGroup);
            }

            return null;
        }
    }
}
