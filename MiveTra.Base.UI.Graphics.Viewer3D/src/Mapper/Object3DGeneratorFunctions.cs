/*
 * Builds viewer 3D objects from model components. It handles circular zones together with their
 * label surfaces, text labels, and angular arrays that expand into one selection zone per item,
 * and it also fills new linear and angular array components from a template component. Each
 * conversion merges the component's own transformations with the caller's, skipping any already
 * present, then turns the list into a Transform3DGroup and calls LoadContent on the generated
 * object. For angular arrays, CreateSelectionZoneFromArray temporarily rewrites the shared
 * template zone before passing it to ConvertCircularZoneToObject3D. The label surface and text
 * label for that item are then built from the same template.
 */
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.Configuration;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;
using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media.Media3D;
using static MiveTra.Base.UI.Graphics.Viewer3D.Globals.GlobalVariables;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Mapper
{
    public static class Object3DGeneratorFunctions
    {
        /// <summary>
        /// Returns null if either argument is null. Otherwise it returns a GeneratedCircularZone
        /// whose content is loaded and which holds a first label surface as a sub-object when one
        /// could be built.
        /// </summary>
        public static Object3D ConvertCircularZoneToObject3D(CircularZone circularZone,
            IEnumerable<Transformation> transformationGroup)
        {
            if (circularZone != null)
            {
                if (transformationGroup != null)
                {
                    // A new collection is built so the zone's own TransformationGroup stays
                    // untouched. The order is the zone's transforms, then the detail offset, then
                    // the caller's transforms.
                    var modelTransformations = new TransformationCollection();
                    modelTransformations.AddRange(circularZone.TransformationGroup);
                    // A default Coordinate3D means no detail offset. Any other value adds a
                    // translation after the zone's own transforms.
                    if (!circularZone.OffsetToDetail.Equals(new Coordinate3D()))
                    {
                        var translationTransform = new TranslationTransform(circularZone.OffsetToDetail);
                        modelTransformations.Add(translationTransform);
                    }

                    foreach (var transformation in transformationGroup)
                    {
                        // Caller transformations already in the list are skipped, so a transform
                        // shared by the zone and the caller is applied once.
                        if (!modelTransformations.Contains(transformation))
                        {
                            modelTransformations.Add(transformation);
                        }
                    }

                    var generatedCircularZone =
                        new GeneratedCircularZone(
                            modelTransformations.ConvertModelTransformationsToTransform3DGroup(),
                            circularZone);
                    generatedCircularZone.LoadContent();

                    var leftLabelSurface =
                        CreateLabelSurfaceForGeneratedCircularZone(
                            generatedCircularZone, false);
                    if (leftLabelSurface != null)
                    {
                        generatedCircularZone.SubObjects.Add(leftLabelSurface);
                        // The zone records the surface's name, which links it to its first label
                        // surface.
                        generatedCircularZone.AssignedFirstLabelSurface = leftLabelSurface.Name;
                    }

                    return generatedCircularZone;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the zone is null or its LabelOffset is zero or negative. Otherwise it
        /// builds a square label surface whose side is half the zone diameter (diameter 10 gives 5
        /// by 5). The surface sits at the first or second label origin, uses the zone's Transform,
        /// and copies the zone's layer, material, visibility and selection flags.
        /// </summary>
        public static GeneratedRectangleObject3D CreateLabelSurfaceForGeneratedCircularZone(
            GeneratedCircularZone generatedCircularZone, bool isSecondLabel)
        {
            var label = string.Empty;
            var viewer3DConfig = ConfigHelper.GetViewer3DConfig();
            if (generatedCircularZone != null)
            {
                if (generatedCircularZone.LabelOffset > 0)
                {
                    Point3D origin;
                    if (isSecondLabel)
                    {
                        // The second label always shows the first label prefix and the assigned
                        // item name, and it is placed at the second label origin.
                        label = viewer3DConfig.FirstLabelPrefix + StringDivider +
                                generatedCircularZone.AssignedItemName;
                        origin = generatedCircularZone.CalculatedSecondLabelOrigin;
                    }
                    else
                    {
                        // An AdditionalId2 of 0 or -1 means there is no second id. In that case
                        // the text is the prefix plus the item name, or the prefix, AdditionalId1
                        // and FirstLabel when the item name is empty. Otherwise the text is the
                        // prefix, AdditionalId1 and AdditionalId2: for ids 3 and 5 that is the
                        // prefix, 3 and 5 joined by StringDivider.
                        if (generatedCircularZone.AdditionalId2 == 0 ||
                            generatedCircularZone.AdditionalId2 == -1)
                        {
                            if (!string.IsNullOrEmpty(generatedCircularZone.AssignedItemName))
                            {
                                label = viewer3DConfig.FirstLabelPrefix + StringDivider +
                                        generatedCircularZone.AssignedItemName;
                            }
                            else
                            {
                                label = viewer3DConfig.FirstLabelPrefix + StringDivider +
                                        generatedCircularZone.AdditionalId1 + StringDivider +
                                        generatedCircularZone.FirstLabel;
                            }
                        }
                        else
                        {
                            label = viewer3DConfig.FirstLabelPrefix + StringDivider +
                                    generatedCircularZone.AdditionalId1 + StringDivider +
                                    generatedCircularZone.AdditionalId2;
                        }

                        origin = generatedCircularZone.CalculatedFirstLabelOrigin;
                    }

                    // The surface gets an empty transformation list of its own. Its placement
                    // comes from the origin coordinate plus the zone's Transform, which is passed
                    // to GeneratedRectangleObject3D below. IsSelectableForParent lets a selection
                    // of the surface count for the parent zone.
                    var labelSurface = new RectangularComponent(label, new TransformationCollection(),
                        generatedCircularZone.Component3D.Layer, TransformationHelper.GetCoordinate3DFromPoint3D(origin),
                        generatedCircularZone.Diameter / 2,
                        generatedCircularZone.Diameter / 2)
                    {
                        ParentName = generatedCircularZone.Name,
                        Material = generatedCircularZone.Material,
                        DetailLayer = generatedCircularZone.Component3D.DetailLayer,
                        IsVisible = generatedCircularZone.IsVisible,
                        IsSelectableAsDropZone =
                            generatedCircularZone.IsSelectableAsDropZone,
                        IsMultipleSelectable =
                            generatedCircularZone.IsMultipleSelectable,
                        IsSelectableForParent = true
                    };

                    var rectangularComponent = labelSurface;

                    // Reusing the zone's computed Transform makes the surface follow every move of
                    // the zone.
                    var generatedRectangleObject3D = new GeneratedRectangleObject3D(
                        generatedCircularZone.Transform, rectangularComponent);

                    generatedRectangleObject3D.LoadContent();
                    return generatedRectangleObject3D;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns an empty list for a null array. For item index i from 0 to ItemCount - 1, it
        /// creates a rotation about Axis through Origin and a selection zone named baseName,
        /// StringDivider and i + 1. When the template is a circular zone and a label surface
        /// exists, it also adds that surface and a text label. The template component is shared and
        /// is modified on every pass.
        /// </summary>
        public static IEnumerable<Object3D> GenerateObject3DCollectionFromAngularArray(
            Component3DAngularArray angularArray)
        {
            var object3DCollection = new List<Object3D>();
            if (angularArray != null)
            {
                var baseName = angularArray.Component3DForArray?.Name;
                for (var arrayObjectIndex = 0;
                    arrayObjectIndex < angularArray.ItemCount;
                    arrayObjectIndex++)
                {
                    // add basic selection object (either with label or without, simple generic)
                    // transform arrayObjectIndex to readable number (starting with natural number '1')
                    var arrayObjectIndexReadableNumber = arrayObjectIndex + 1;
                    var origin = angularArray.Origin;
                    Coordinate3D axis = angularArray.Axis;
                    double rotationAngle = 0;
                    // The condition is false only when ItemCount * i + StartAngle is 0, for
                    // example for the first item with StartAngle 0, and the angle then stays 0.
                    // Otherwise the angle is RotationAngle / ItemCount * i + StartAngle. With
                    // RotationAngle 360, ItemCount 4 and StartAngle 10, the items get 10, 100, 190
                    // and 280.
                    if (!(angularArray.ItemCount * arrayObjectIndex +
                          angularArray.StartAngle).Equals(0))
                    {
                        rotationAngle = (angularArray.RotationAngle / angularArray.ItemCount) *
                                        arrayObjectIndex + angularArray.StartAngle;
                    }

                    var rotation = new RotationTransform(axis,
                        rotationAngle, origin);
                    // Each item gets a fresh collection that starts with its rotation. The label
                    // path below extends the same collection.
                    var transformationGroup = new TransformationCollection {rotation};

                    var arrayObjectIndexReadableNumberString =
                        arrayObjectIndexReadableNumber.ToString(
                            CultureInfo.InvariantCulture);

                    var name = baseName + StringDivider +
                               arrayObjectIndexReadableNumberString;

                    // The array's ParentName is copied onto the template before the template is
                    // converted, so the generated zone carries it.
                    angularArray.Component3DForArray.ParentName = angularArray.ParentName;

                    // Only circular templates produce a zone here. The call leaves the template's
                    // Name, FirstLabel and AdditionalId2 set to this item's values.
                    var connectedSelectionZone = CreateSelectionZoneFromArray(
                        angularArray,
                        name, transformationGroup, arrayObjectIndexReadableNumberString);

                    object3DCollection.Add(connectedSelectionZone);
                    var circularZone = angularArray.Component3DForArray as CircularZone;
                    var generatedCircularZone =
                        connectedSelectionZone as GeneratedCircularZone;

                    // if array object is circular zone, add label dependend on selection object
                    if (circularZone != null || generatedCircularZone != null)
                    {
                        // The text label is built only when a label surface exists. Its transforms
                        // are the item rotation, then the template's own transforms (already
                        // restored by CreateSelectionZoneFromArray), then the array's transforms.
                        var leftLabelSurface =
                            CreateLabelSurfaceForGeneratedCircularZone(generatedCircularZone, false);
                        if (leftLabelSurface != null)
                        {
                            object3DCollection.Add(leftLabelSurface);
                            transformationGroup.AddRange(angularArray.Component3DForArray
                                .TransformationGroup);
                            transformationGroup.AddRange(angularArray.TransformationGroup);

                            // The template still carries this item's name, so the label is named
                            // "PlaceLabel", StringDivider and the item name.
                            var connectedLabel = GenerateLabelForCircularZone(circularZone,
                                transformationGroup, arrayObjectIndexReadableNumberString);
                            if (connectedLabel != null)
                            {
                                object3DCollection.Add(connectedLabel);
                            }
                        }
                    }
                }
            }

            return object3DCollection;
        }

        /// <summary>
        /// Returns null unless the array's template is a CircularZone. The label must parse as an
        /// integer, because int.Parse throws on anything else; the angular array passes the item
        /// number as text. The template is changed for the length of the conversion.
        /// </summary>
        public static Object3D CreateSelectionZoneFromArray(Component3DArray component3DArray, string name,
            IEnumerable<Transformation> transformationGroup, string label)
        {
            if (component3DArray != null)
            {
                // This snapshot of the template's own transforms is used twice: to build the
                // item's list and to restore the template afterwards.
                var modelTransformations = new TransformationCollection();
                modelTransformations.AddRange(component3DArray.Component3DForArray
                    .TransformationGroup);
                var circularZone = component3DArray.Component3DForArray as CircularZone;
                if (circularZone != null)
                {
                    // The item transforms (the rotation) come first, then the template's original
                    // transforms.
                    circularZone.TransformationGroup.Clear();
                    circularZone.TransformationGroup.AddRange(transformationGroup);
                    circularZone.TransformationGroup.AddRange(modelTransformations);

                    circularZone.Name = name;
                    circularZone.FirstLabel = label;
                    // Item numbers from the angular array start at 1, so AdditionalId2 is never 0
                    // or -1 here. The label surface therefore uses the AdditionalId1 and
                    // AdditionalId2 text.
                    circularZone.AdditionalId2 = int.Parse(label,
                        CultureInfo.InvariantCulture);
                    // The array's own transforms are passed as caller transforms and end up after
                    // any detail offset.
                    var generatedCircularZoneFromArray =
                        ConvertCircularZoneToObject3D(circularZone, component3DArray.TransformationGroup);
                    // Only the transformations are restored. Name, FirstLabel and AdditionalId2
                    // keep this item's values until the next call overwrites them.
                    circularZone.TransformationGroup.Clear();
                    circularZone.TransformationGroup.AddRange(modelTransformations);
                    return generatedCircularZoneFromArray;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the zone or the group is null. An empty label falls back to the zone's
        /// FirstLabel. The label copies the zone's label offset, direction, visibility and ids, and
        /// is created with IsFreezable set.
        /// </summary>
        public static Object3D GenerateLabelForCircularZone(ZoneBase circularZone,
            TransformationCollection transformationGroup, string label, double angle = 0)
        {
            if (circularZone != null)
            {
                if (transformationGroup != null)
                {
                    if (string.IsNullOrEmpty(label))
                    {
                        label = circularZone.FirstLabel;
                    }
                    var firstName = "PlaceLabel" + StringDivider +
                                    circularZone.Name;
                    Transformation firstTranslation =
                        new TranslationTransform(new Coordinate3D(0, 0, -1));
                    // A translation of -1 on Z is appended to the caller's own collection, so that
                    // collection grows by one entry on every call.
                    transformationGroup.Add(firstTranslation);
                    var firstLeftLabel = new LabelComponent(firstName,
                        transformationGroup, circularZone.Layer, label)
                    {
                        DetailLayer = circularZone.DetailLayer,
                        LabelOffsetIndirection =
                            circularZone.LabelOffset,
                        LabelDirection = circularZone.FirstLabelDirection,
                        IsVisible = circularZone.IsVisible,
                        IsFreezable = true,
                        AdditionalId1 = circularZone.AdditionalId1,
                        AdditionalId2 = circularZone.AdditionalId2
                    };

                    var convertedLabel = firstLeftLabel;
                    return ConvertLabelToObject3D(convertedLabel, transformationGroup,
                        angle);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the label or the group is null. It merges the label's transforms with
        /// the caller's, skipping duplicates, and converts the result into one Transform3DGroup. A
        /// nonzero angle, in degrees as AxisAngleRotation3D expects, appends a rotation about the Z
        /// direction.
        /// </summary>
        public static Object3D ConvertLabelToObject3D(LabelComponent label,
            IEnumerable<Transformation> transformationGroup, double angle = 0)
        {
            var modelTransformations = new TransformationCollection();
            if (label != null)
            {
                if (transformationGroup != null)
                {
                    modelTransformations.AddRange(label.TransformationGroup);
                    foreach (var transformation in transformationGroup)
                    {
                        if (!modelTransformations.Contains(transformation))
                        {
                            modelTransformations.Add(transformation);
                        }
                    }

                    var transformation3DGroup =
                        modelTransformations.ConvertModelTransformationsToTransform3DGroup();

                    if (!angle.Equals(0))
                    {
                        // The rotation center is the translation part of the combined matrix, so
                        // the label turns about a Z-parallel line through its own position rather
                        // than the world origin. For example, an offset of (5, 2, 0) with angle 90
                        // turns the label in place about (5, 2, 0). The rotation is added last, so
                        // it applies after all other transforms.
                        var rotation = new AxisAngleRotation3D(new Vector3D(0, 0, 1),
                            angle);
                        var transformAroundLocalZ =
                            new RotateTransform3D(rotation,
                                transformation3DGroup.Value.OffsetX,
                                transformation3DGroup.Value.OffsetY,
                                transformation3DGroup.Value.OffsetZ);
                        transformation3DGroup.Children.Add(transformAroundLocalZ);
                    }

                    var generatedLabelObject3D = new GeneratedLabelObject3D(transformation3DGroup,
                        label);
                    generatedLabelObject3D.LoadContent();
                    return generatedLabelObject3D;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when either argument is null. The array takes the component's name, layer,
        /// parent name and detail layer, and holds the component itself as its template. Counts and
        /// distances are stored as given, without any checks.
        /// </summary>
        public static Component3DLinearArray CreateLinearArrayComponent(
            Component3DSingle component3D, TransformationCollection transformationGroup,
            int columnCount, int rowCount, double distanceBetweenColumns,
            double distanceBetweenRows)
        {
            if (component3D != null)
            {
                if (transformationGroup != null)
                {
                    var linearArray = new Component3DLinearArray(component3D.Name, transformationGroup,
                        component3D.Layer);

                    linearArray.ParentName = component3D.ParentName;
                    linearArray.Component3DForArray = component3D;
                    linearArray.DetailLayer = component3D.DetailLayer;
                    linearArray.ColumnCount = columnCount;
                    linearArray.RowCount = rowCount;
                    linearArray.DistanceBetweenColumns = distanceBetweenColumns;
                    linearArray.DistanceBetweenRows = distanceBetweenRows;
                    return linearArray;
                }
            }

            return null;
        }

        /// <summary>
        /// Only the component is checked for null, so a null transformation group is passed to the
        /// constructor unchanged. Origin, axis, item count and angles are stored as given for
        /// GenerateObject3DCollectionFromAngularArray to use.
        /// </summary>
        public static Component3DAngularArray CreateAngularArrayComponent(
            Component3DSingle component3D, TransformationCollection transformationGroup,
            Coordinate3D axis, Coordinate3D origin, int itemCount, double startAngle,
            double rotationAngle)
        {
            if (component3D != null)
            {
                var angularArray = new Component3DAngularArray(component3D.Name,
                    transformationGroup, component3D.Layer);

                angularArray.ParentName = component3D.ParentName;
                angularArray.Component3DForArray = component3D;
                angularArray.Origin = origin;
                angularArray.DetailLayer = component3D.DetailLayer;
                angularArray.Axis = axis;
                angularArray.ItemCount = itemCount;
                angularArray.StartAngle = startAngle;
                angularArray.RotationAngle = rotationAngle;
                return angularArray;
            }

            return null;
        }
    }
}
