/*
 * Expands a group of 3D components in place: array components become concrete copies of their
 * template, and label components are added beside circular zones. ExpandArrayToComponent3DGroup
 * walks the subcomponents and calls GenerateArray for each array. It then removes the arrays,
 * appends the generated items and recurses into nested groups. ExpandLabelsToComponent3DGroup
 * makes the same walk to add labels for zones that carry one. Linear and angular arrays clone the
 * array's CircularZone template through CloneComponent3D and CompleteComponent3D, place a per-item
 * translation or rotation ahead of the array's own transformations, and pair each copy with a
 * LabelComponent from GenerateLabel. Only CircularZone templates are copied; other kinds give null
 * from the cloning and labelling steps.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.Globals;

#endregion

namespace MiveTra.Base.UI.Graphics.Viewer3D.Mapper
{
    /// <summary>
    /// Class for generating 3d components depending on the source 3d component.
    /// It can generate single components from a base component (like a circular zone), arrays (linear and radial), group or label components
    /// </summary>
    internal class Component3DGenerator
    {
        #region Methods
        
        #region public methods

        /// <summary>
        /// Expands for labels to component3D group.
        /// </summary>
        /// <param name="component3DGroup">The component3d group.</param>
        /// <returns></returns>
        internal Component3DGroup ExpandLabelsToComponent3DGroup(Component3DGroup component3DGroup)
        {
            // Labels are gathered here and added only after the loop, so the subcomponent
            // collection is not changed while it is being enumerated.
            var labelList = new List<Component3DBase>();

            foreach (var component3DBase in component3DGroup.Subcomponents)
            {
                if (component3DBase is Component3DGroup)
                {
                    // The nested group is expanded in place and the method returns the same object
                    // it was given, so the result need not be stored.
                    ExpandLabelsToComponent3DGroup(component3DBase as Component3DGroup);
                }
                if (component3DBase is CircularZone)
                    {
                        var cZone = (CircularZone)component3DBase;
                        // A label is made only when the zone has both an offset and text; the
                        // two-argument GenerateLabel passes an empty label, so the zone's
                        // FirstLabel becomes the label text, and the label is given the zone's own
                        // transformation group.
                        if (!cZone.LabelOffset.Equals(0) && !string.IsNullOrEmpty(cZone.FirstLabel))
                        {
                            labelList.Add(GenerateLabel(cZone, cZone.TransformationGroup));
                        }
                    }
            }

            // New labels go at the end of the group, after all existing subcomponents.
            foreach (var label in labelList)
            {
                component3DGroup.Subcomponents.Add(label);
            }

            return component3DGroup;
        }

        /// <summary>
        /// Expands for array to component3D group.
        /// </summary>
        /// <param name="component3DGroup">The component3d group.</param>
        /// <returns></returns>
        internal Component3DGroup ExpandArrayToComponent3DGroup(Component3DGroup component3DGroup)
        {
            var generatedComponents3D = new List<Component3DBase>();
            var component3DUsedForArrays = new List<Component3DBase>();
            var component3DIndexWithArray = new List<int>();
            var index = 0;

            foreach (var component3D in component3DGroup.Subcomponents)
            {
                // Each array is kept for later removal, and its place is taken by the flat list
                // that GenerateArray returns, which is never null.
                var componentAngularArray = component3D as Component3DArray;
                if (componentAngularArray != null)
                {
                    component3DUsedForArrays.Add(componentAngularArray);
                    generatedComponents3D.AddRange(GenerateArray(componentAngularArray));
                }
                var componentGroup = component3D as Component3DGroup;
                if (componentGroup != null)
                {
                    // This records positions of nested groups as they will be after arrays are
                    // removed, since array components are not counted.
                    component3DIndexWithArray.Add(index);
                    ExpandArrayToComponent3DGroup(componentGroup);
                }
                // For subcomponents [A, Arr, G], A is at index 0, Arr does not advance the index,
                // and G is recorded at 1; after Arr is removed and its items are appended, the
                // list is [A, G, generated...], so position 1 is still G.
                if (componentAngularArray == null)
                    index++;
            }

            // Arrays are removed only after enumeration ends and before the generated items are
            // appended, so the recorded indexes line up with the shortened list.
            foreach (var component3D in component3DUsedForArrays)
            {
                component3DGroup.Subcomponents.Remove(component3D);
            }

            // Generated copies and labels are appended after all remaining subcomponents, so they
            // never shift the recorded group positions.
            component3DGroup.Subcomponents.AddRange(generatedComponents3D);
            // The second pass re-fetches each recorded index and applies the cast check again.
            foreach (var index1 in component3DIndexWithArray)
            {
                // The group at each recorded position is passed through the expansion once more
                // and stored back in the same slot.
                var componentGroup = component3DGroup.Subcomponents[index1] as Component3DGroup;
                if (componentGroup != null)
                    component3DGroup.Subcomponents[index1] = ExpandArrayToComponent3DGroup((componentGroup));
            }


            return component3DGroup;
        }

                /// <summary>
        /// Generates the array.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <returns></returns>
        internal static List<Component3DBase> GenerateArray(Component3DArray array)
        {
           // Linear arrays are tried first. A null from either generator, which happens when the
           // array has no template component, falls through to the empty list, as does an array of
           // neither type, so callers always get a list.
           var linearArray = array as Component3DLinearArray;
            if (linearArray != null)
            {
                var componentList = GenerateLinearArray(linearArray);
                if (componentList != null)
                    return componentList;
            }
            var radalArray = array as Component3DAngularArray;
            if (radalArray != null)
            {
                var componentList = GenerateAngualarArray(radalArray);
                if (componentList != null)
                    return componentList;
            }
            return new List<Component3DBase>();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Completes the component3 d.
        /// </summary>
        /// <param name="component3D">The component3d.</param>
        /// <param name="name">The name.</param>
        /// <param name="transformationGroup">The transformation group.</param>
        /// <param name="label">The label.</param>
        /// <returns></returns>
        private static Component3DBase CompleteComponent3D(Component3DBase component3D, string name, IEnumerable<Transformation> transformationGroup, string label)
        {
            // The clone starts with its own copy of the template's transformation list, so the
            // array transformations appended below do not change the template.
            Component3DBase cloned = CloneComponent3D(component3D);
            var componentWithLabel = cloned as CircularZone;
            // Only a CircularZone clone is completed; CloneComponent3D returns null for any other
            // type, which makes this method return null too.
            if (componentWithLabel != null)
            {
                // The per-item transformations are appended after those copied from the template.
                foreach (var transformation in transformationGroup)
                {
                    componentWithLabel.TransformationGroup.Add(transformation);
                }
                componentWithLabel.Name = name;
                componentWithLabel.FirstLabel = label;
                // The label is parsed as an integer with the invariant culture; the array
                // generators pass the 1-based item number as text, so "3" gives AdditionalId2 = 3,
                // while non-numeric text would make int.Parse throw.
                componentWithLabel.AdditionalId2 = int.Parse(label, CultureInfo.InvariantCulture);
                return componentWithLabel;
            }
            return null;
        }

        /// <summary>
        /// Generates the angualar array.
        /// </summary>
        /// <param name="angularArray">The angular array.</param>
        /// <returns></returns>
        private static List<Component3DBase> GenerateAngualarArray(Component3DAngularArray angularArray)
        {
            // Without a template nothing can be copied, so null is returned and GenerateArray
            // falls back to an empty list.
            if (angularArray.Component3DForArray != null)
            {
                var generatedArray = new List<Component3DBase>();

                // Each item yields two entries, the copy and its label, so the list holds two
                // entries per item.
                for (var columnIndex = 0; columnIndex < angularArray.ItemCount; columnIndex++)
                {
                    var correctedColumnIndex = columnIndex + 1;
                    var origin = angularArray.Origin;
                    var axis = angularArray.Axis;
                    var rotationAngle = 0d;

                    // The angle stays zero when ItemCount × columnIndex + StartAngle is zero, as
                    // for the first item with StartAngle 0; otherwise it is an even share of
                    // RotationAngle per step plus StartAngle. With ItemCount 4, RotationAngle 360
                    // and StartAngle 0, items are turned by 0, 90, 180 and 270 and labelled 1 to
                    // 4.
                    if (!((angularArray.ItemCount*columnIndex) + angularArray.StartAngle).Equals(0))
                    {
                        rotationAngle = ((angularArray.RotationAngle/angularArray.ItemCount)*(columnIndex)) +
                                         angularArray.StartAngle;
                    }

                    var rotationTransform = new RotationTransform(axis, rotationAngle, origin);
                    // The item's rotation comes first in the collection, followed by the array's
                    // own transformations.
                    var arrayTransformationGroup = new TransformationCollection {rotationTransform};
                    arrayTransformationGroup.AddRange(angularArray.TransformationGroup);
                    var arrayLabel = correctedColumnIndex.ToString(CultureInfo.InvariantCulture);
                    // Copies are named after the template, with the 1-based item number appended
                    // after GlobalVariables.StringDivider.
                    var name = (angularArray.Component3DForArray).Name + GlobalVariables.StringDivider +
                                arrayLabel;

                    (angularArray.Component3DForArray).ParentName = angularArray.ParentName;
                    // The line above writes the array's ParentName onto the shared template
                    // itself, not onto the copy, on every item.
                    var component33D = CompleteComponent3D(angularArray.Component3DForArray, name, arrayTransformationGroup,
                                                            arrayLabel);
                    generatedArray.Add(component33D);
                    // This label is built from the template rather than the copy, so its name uses
                    // the template's unnumbered name plus "PlaceLabel" and the item number, and
                    // its AdditionalId2 is the template's, not the parsed item number.
                    var componentLabel3D = GenerateLabel(angularArray.Component3DForArray, arrayTransformationGroup, arrayLabel);
                    generatedArray.Add(componentLabel3D);
                }
                return generatedArray;
            }
            return null;
        }

        /// <summary>
        /// Generates the label.
        /// </summary>
        /// <param name="circularZone">The circular zone.</param>
        /// <param name="transformationGroup">The transformation group.</param>
        /// <returns></returns>
        private static Component3DBase GenerateLabel(CircularZone circularZone, TransformationCollection transformationGroup)
        {
            // Passing an empty label makes the three-argument overload fall back to the zone's
            // FirstLabel.
            return GenerateLabel(circularZone, transformationGroup, string.Empty);
        }

        /// <summary>
        /// Generates the label.
        /// </summary>
        /// <param name="component3D">The component3d.</param>
        /// <param name="transformationGroup">The transformation group.</param>
        /// <param name="label">The label.</param>
        /// <returns></returns>
        private static Component3DBase GenerateLabel(Component3DBase component3D, TransformationCollection transformationGroup, string label)
        {
            // Accepts any component but labels only a CircularZone; other types give null. The
            // call below binds to the CircularZone overload because the argument's static type is
            // CircularZone, so it does not recurse into this method.
            var circularZone = component3D as CircularZone;
            if (circularZone != null)
            {
                return GenerateLabel(circularZone, transformationGroup, label);
            }
            return null;
        }

        /// <summary>
        /// Generates the label.
        /// </summary>
        /// <param name="circularZone">The circular zone.</param>
        /// <param name="transformationGroup">The transformation group.</param>
        /// <param name="label">The label.</param>
        /// <returns></returns>
        private static Component3DBase GenerateLabel(CircularZone circularZone, TransformationCollection transformationGroup, string label)
        {
            // Null or empty label text is replaced by FirstLabel; the array generators always pass
            // the item number instead.
            if (string.IsNullOrEmpty(label))
            {
                label = circularZone.FirstLabel;
            }
            // A zone named Z with label 2 gives Z, "PlaceLabel" and 2 joined by
            // GlobalVariables.StringDivider.
            var labelName = circularZone.Name + GlobalVariables.StringDivider + "PlaceLabel" +
                             GlobalVariables.StringDivider + label;
            var labelComponent = new LabelComponent(labelName,
                                                      transformationGroup, circularZone.Layer, label);
            // Display properties and both additional ids are copied from the zone, the zone's
            // LabelOffset becomes LabelOffsetIndirection, and IsFreezable is set to true whatever
            // the zone's own value.
            labelComponent.DetailLayer = circularZone.DetailLayer;
            labelComponent.LabelOffsetIndirection = circularZone.LabelOffset;
            labelComponent.LabelDirection = circularZone.FirstLabelDirection;
            labelComponent.IsVisible = circularZone.IsVisible;
            labelComponent.IsFreezable = true;
            labelComponent.AdditionalId1 = circularZone.AdditionalId1;
            labelComponent.AdditionalId2 = circularZone.AdditionalId2;

            return labelComponent;
        }

        /// <summary>
        /// Generates the linear array.
        /// </summary>
        /// <param name="linearArray">The linear array.</param>
        /// <returns></returns>
        private static List<Component3DBase> GenerateLinearArray(Component3DLinearArray linearArray)
        {
            // Columns and rows form two separate runs, not a grid: columns step along X at
            // Origin.Y and rows step along Y at Origin.X, giving |ColumnCount| + |RowCount|
            // copies, each followed by its label.
            if (linearArray.Component3DForArray != null)
            {
                var generatedArray = new List<Component3DBase>();
                var componentName = (linearArray.Component3DForArray).Name;
                var xPosition = linearArray.Origin.X;
                // The sign of ColumnCount only chooses the label order; its absolute value is the
                // number of columns, and zero yields none.
                for (var columnIndex = 0;
                      columnIndex < Math.Abs(linearArray.ColumnCount);
                      columnIndex++)
                {
                    var correctedColumnIndex = columnIndex + 1;
                    var columnLabel = correctedColumnIndex.ToString(CultureInfo.InvariantCulture);
                    // Negative counts number labels in reverse: ColumnCount −3 gives labels 3, 2,
                    // 1, while positions still advance from the origin.
                    if (linearArray.ColumnCount < 0)
                    {
                        columnLabel = (Math.Abs(linearArray.ColumnCount) - columnIndex).ToString(CultureInfo.InvariantCulture);
                    }
                    
                        // Only X changes between columns; Y and Z stay at the array origin.
                        var origin = new Coordinate3D(xPosition, linearArray.Origin.Y, linearArray.Origin.Z);
                    var translationTransform = new TranslationTransform(origin);
                    var rotationTransform = new RotationTransform(new Coordinate3D(), linearArray.StartAngle);
                    // Each copy is translated to its position, then rotated by StartAngle, then
                    // given the array's own transformations.
                    var arrayTransformationGroup = new TransformationCollection { translationTransform, rotationTransform };
                    arrayTransformationGroup.AddRange(linearArray.TransformationGroup);
                    // Column and row copies share this naming scheme, so when both runs exist,
                    // column n and row n get the same name.
                    var numberedName = componentName + GlobalVariables.StringDivider + columnLabel;
                    
                    (linearArray.Component3DForArray).ParentName = linearArray.ParentName;
                    var component3D = CompleteComponent3D(linearArray.Component3DForArray, numberedName, arrayTransformationGroup,
                                                            columnLabel);
                    generatedArray.Add(component3D);
                    // Unlike in the angular generator, the label is made from the numbered copy,
                    // so its name includes the numbered name and its AdditionalId2 is the parsed
                    // label.
                    var componentWithLabel = GenerateLabel(component3D, arrayTransformationGroup,
                                                            columnLabel);
                    generatedArray.Add(componentWithLabel);

                    // Spacing is added when StartAngle is exactly 0 or 90 and subtracted for any
                    // other angle: Origin.X 10, DistanceBetweenColumns 5 and StartAngle 0 place
                    // three columns at X 10, 15 and 20, while StartAngle 180 places them at 10, 5
                    // and 0.
                    if (linearArray.StartAngle.Equals(0) || linearArray.StartAngle.Equals(90))
                        {
                            xPosition += linearArray.DistanceBetweenColumns;
                        }
                        else
                        {
                            xPosition -= linearArray.DistanceBetweenColumns;
                        }
                    }
                // The row run restarts from the array origin and repeats the column logic along Y,
                // with the same sign rule for labels and for the step direction.
                var yPosition = linearArray.Origin.Y;
                for (var rowIndex = 0; rowIndex < Math.Abs(linearArray.RowCount); rowIndex++)
                    {
                    var correctedRowIndex = rowIndex + 1;
                    var rowLabel = correctedRowIndex.ToString(CultureInfo.InvariantCulture);
                    if (linearArray.RowCount < 0)
                    {
                        rowLabel = (Math.Abs(linearArray.RowCount) - rowIndex).ToString(CultureInfo.InvariantCulture);
                    }

                    var origin = new Coordinate3D(linearArray.Origin.X, yPosition, linearArray.Origin.Z);
                    var translationTransform = new TranslationTransform(origin);
                    var rotationTransform = new RotationTransform(new Coordinate3D(),
                                                                    linearArray.StartAngle);
                    var arrayTransformationGroup = new TransformationCollection {translationTransform, rotationTransform};
                    arrayTransformationGroup.AddRange(linearArray.TransformationGroup);
                    var numberedName = componentName + GlobalVariables.StringDivider + rowLabel;

                    (linearArray.Component3DForArray).ParentName = linearArray.ParentName;
                    var component3D = CompleteComponent3D(linearArray.Component3DForArray, numberedName, arrayTransformationGroup,
                                                            rowLabel);
                    generatedArray.Add(component3D);
                    var componentWithLabel = GenerateLabel(component3D, arrayTransformationGroup,
                                                            rowLabel);
                    generatedArray.Add(componentWithLabel);

                    if (linearArray.StartAngle.Equals(0) || linearArray.StartAngle.Equals(90))
                    {
                        yPosition += linearArray.DistanceBetweenRows;
                    }
                    else
                    {
                        yPosition -= linearArray.DistanceBetweenRows;
                    }
                }
                // Column entries come first, followed by row entries.
                return generatedArray;
            }
            return null;
        }

        /// <summary>
        /// Clones the component3 d.
        /// </summary>
        /// <param name="component3DToClone">The component3d to clone.</param>
        /// <returns></returns>
        private static Component3DBase CloneComponent3D(Component3DBase component3DToClone)
        {
            // Stays null unless the source is a CircularZone, the only type this method copies.
            Component3DBase clonedComponent3D = null;
            // A new list receives the source's transformations, so later appends to the clone's
            // list leave the source's list unchanged.
            var transformationCollection = new TransformationCollection();
            foreach (var transformation in component3DToClone.TransformationGroup)
            {
                transformationCollection.Add(transformation);
            }
            var componentZone = component3DToClone as CircularZone;
            if (componentZone != null)
            {
                // Name, layer and the listed zone properties are copied; CompleteComponent3D then
                // overwrites Name and FirstLabel and sets AdditionalId2 from the label.
                clonedComponent3D = new CircularZone(componentZone.Name, transformationCollection, componentZone.Layer)
                                        {
                                            Center = componentZone.Center,
                                            DetailLayer = componentZone.DetailLayer,
                                            OffsetToDetail = componentZone.OffsetToDetail,
                                            Diameter = componentZone.Diameter,
                                            FirstLabel = componentZone.FirstLabel,
                                            LabelOffset = componentZone.LabelOffset,
                                            FirstLabelDirection = componentZone.FirstLabelDirection,
                                            AdditionalId1 = componentZone.AdditionalId1,
                                            AdditionalId2 = componentZone.AdditionalId2,
                                            IsSelectableForParent = componentZone.IsSelectableForParent,
                                            IsFreezable = componentZone.IsFreezable,
                                            IsVisible = componentZone.IsVisible,
                                            IsSelectableAsDropZone = componentZone.IsSelectableAsDropZone,
                                            IsCheckable = componentZone.IsCheckable,
                                            IsMultipleSelectable = componentZone.IsMultipleSelectable,
                                            IsSelectableWithZoom = componentZone.IsSelectableWithZoom
                                        };
            }
            return clonedComponent3D;
        }

        #endregion

        #endregion
    }
}
