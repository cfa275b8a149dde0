/*
 * Maps RectangularZone components to GeneratedRectangularZone objects with loaded content, and
 * returns null for any other type. The conversion edits the zone's own TransformationGroup. It
 * appends a detail-offset translation, then each caller transform not yet present, and builds the
 * object from the combined list. A static weak table remembers which offset translation was added
 * to each zone, so repeated conversions add it only once while it remains in the list.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Mapper
{
    public class RectangularZoneGenerator : Object3DGeneratorBase
    {
        /// <summary>
        /// The table is static, so every generator instance shares it. Keys are compared by
        /// reference, and an entry disappears once its zone is garbage collected, so the table does
        /// not keep zones alive.
        /// </summary>
        private static readonly ConditionalWeakTable<RectangularZone, TranslationTransform> AddedOffsetTranslations =
            new ConditionalWeakTable<RectangularZone, TranslationTransform>();
        public override Object3D GenerateVisualObjectFromComponent3D(Component3DBase component3D,
            TransformationCollection transformationGroup)
        {
            var rectangularZone = component3D as RectangularZone;
            if (rectangularZone != null)
            {
                return ConvertRectangularZoneToObject3D(rectangularZone, transformationGroup);
            }

            return null;
        }

        /// <summary>
        /// Changes the zone's own TransformationGroup. The detail offset translation instance that
        /// was added is remembered per zone, so converting the same zone again does not apply the
        /// offset a second time.
        /// </summary>
        private static Object3D ConvertRectangularZoneToObject3D(
            RectangularZone rectangularZone,
            IEnumerable<Transformation> transformationGroup)
        {
            TranslationTransform addedTranslation;
            // A translation is added when the offset is nonzero and either none is recorded for
            // this zone or the recorded one is no longer in the zone's list, for example after the
            // list was cleared. If the offset later becomes zero, a translation added earlier
            // stays in the list.
            if (!rectangularZone.OffsetToDetail.Equals(new Coordinate3D()) &&
                (!AddedOffsetTranslations.TryGetValue(rectangularZone, out addedTranslation) ||
                 !rectangularZone.TransformationGroup.Contains(addedTranslation)))
            {
                var translationTransform = new TranslationTransform(new Coordinate3D(
                    rectangularZone.OffsetToDetail.X,
                    rectangularZone.OffsetToDetail.Y,
                    rectangularZone.OffsetToDetail.Z));
                rectangularZone.TransformationGroup.Add(translationTransform);
                // ConditionalWeakTable.Add throws if the key already exists. Removing first
                // replaces a stale entry whose translation was taken out of the list.
                AddedOffsetTranslations.Remove(rectangularZone);
                AddedOffsetTranslations.Add(rectangularZone, translationTransform);
            }

            // Caller transforms come after the offset translation. Ones already present are
            // skipped, so repeated calls leave the list unchanged.
            foreach (var transformation in transformationGroup)
            {
                if (!rectangularZone.TransformationGroup.Contains(transformation))
                {
                    rectangularZone.TransformationGroup.Add(transformation);
                }
            }

            var generatedRectangularZone =
                new GeneratedRectangularZone(
                    rectangularZone.TransformationGroup
                        .ConvertModelTransformationsToTransform3DGroup(), rectangularZone);
            generatedRectangularZone.LoadContent();
            return generatedRectangularZone;
        }
    }
}
