/*
 * Works on a VisualObjectContainer passed into each call and holds no state of its own apart from
 * a static logger. It assigns loaded components to circular drop zones and removes them, keeps the
 * activation of drop zones, label surfaces and movable objects in step, adds lights, fades or
 * hides reference objects, and aims the shared working camera at an object. In an assignment,
 * AssignComponent chooses the zones. LoadAssignedExternalObject then maps the component into
 * visual objects placed by each zone's transform, and the container receives those objects. The
 * zone-to-item links in DropZoneObjects are written only after every zone has been handled, and
 * the model objects are re-sorted last. Several methods read switches from Viewer3DSwitchStates,
 * such as DeactivateAfterDrop and SetFadeToInvisibility, so the same call can act differently
 * depending on the container's settings.
 */
namespace MiveTra.Base.UI.Graphics.Viewer3D.ControlContent {
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Media.Media3D;

    using HelixToolkit.Wpf;

    using MiveTra.Base.Logging;
    using MiveTra.Base.UI.Graphics.Content3D.Content3DBuilder;
    using MiveTra.Base.UI.Graphics.Content3D.Enums;
    using MiveTra.Base.UI.Graphics.Content3D.Helper;
    using MiveTra.Base.UI.Graphics.Content3D.IOWorker;
    using MiveTra.Base.UI.Graphics.Content3D.Model3D;
    using MiveTra.Base.UI.Graphics.Content3D.Model3D.Material;
    using MiveTra.Base.UI.Graphics.Viewer3D.Camera;
    using MiveTra.Base.UI.Graphics.Viewer3D.Enums;
    using MiveTra.Base.UI.Graphics.Viewer3D.Helper;
    using MiveTra.Base.UI.Graphics.Viewer3D.Mapper;
    using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;

    using Type = System.Type;
    using Component3DBase = MiveTra.Base.UI.Graphics.Content3D.Model3D.Component3DBase;
    using LoadedComponent = MiveTra.Base.UI.Graphics.Content3D.Model3D.LoadedComponent;
    using View2DDirectionType = MiveTra.Base.UI.Graphics.Content3D.Enums.View2DDirectionType;
    using CircularZone = MiveTra.Base.UI.Graphics.Content3D.Model3D.CircularZone;
    using Component3DGroup = MiveTra.Base.UI.Graphics.Content3D.Model3D.Component3DGroup;
    using Component3DSingle = MiveTra.Base.UI.Graphics.Content3D.Model3D.Component3DSingle;
    using TransformationCollection = MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning.TransformationCollection;
    using Transformation = MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning.Transformation;
    using LinearJoint = MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning.LinearJoint;
    using AngularJoint = MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning.AngularJoint;
    using Joint = MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning.Joint;
    using Coordinate3D = MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning.Coordinate3D;
    using ScaleTransform = MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning.ScaleTransform;

    /// <summary>
    /// Class for handling the content
    /// </summary>
    internal class Viewer3DContentWorker {
        /// <summary>
        /// The _ logger.
        /// </summary>
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(Viewer3DContentWorker));

        /// <summary>
        /// Activates the drop zone.
        /// </summary>
        /// <param name="additionalId1">The parameter Id1.</param>
        /// <param name="additionalId2">The parameter Id2.</param>
        /// <param name="visualObjectContainer">The visual object container.</param>
        /// <param name="isToActivate">if set to <c>true</c> [is activate].</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        internal void ActivateDropZone(int additionalId1, int additionalId2, VisualObjectContainer visualObjectContainer, bool isToActivate) {
            // Only GeneratedCircularZone keys are considered. A zone matches when both of its
            // additional ids equal the given ids. The loop stops at the first match, so at most
            // one zone changes, and nothing changes when no zone matches.
            foreach (KeyValuePair<Object3D, Object3D> dropZoneObject in visualObjectContainer.DropZoneObjects) {
                Object3D object3D = dropZoneObject.Key;
                GeneratedCircularZone circularZone = object3D as GeneratedCircularZone;

                if (circularZone != null && circularZone.AdditionalId1.Equals(additionalId1)) {
                    if (circularZone.AdditionalId2.Equals(additionalId2)) {
                        dropZoneObject.Key.IsActivated = isToActivate;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The parameter are assigned at the moment?
        /// </summary>
        /// <param name="isAssigned">The is assigned param.</param>
        /// <param name="deactivateActivationState">if set to <c>true</c> [deactivate activation state].</param>
        /// <param name="isInitial">if set to <c>true</c> [is initial].</param>
        /// <param name="showSecondLabel">if set to <c>true</c> [show second label].</param>
        /// <param name="secondLabel">The second label.</param>
        /// <param name="loadedComponent">The loaded component.</param>
        /// <param name="visualObjectContainer">The visual object container.</param>
        /// <param name="modelToVisualObjectMapper">The model to visual object mapper.</param>
        internal static void AssignComponent(bool isAssigned, bool deactivateActivationState, bool isInitial, bool showSecondLabel, string secondLabel, LoadedComponent loadedComponent, VisualObjectContainer visualObjectContainer, ModelToVisualObjectMapper modelToVisualObjectMapper) {
            // Collects each handled zone together with its newly mapped object. These pairs are
            // copied into DropZoneObjects only after the loops end, so the dictionary being
            // enumerated in the first branch is not changed during that walk.
            Dictionary<Object3D, Object3D> replacingCircularZones = new Dictionary<Object3D, Object3D>();

            // When true, the target is the single zone whose two ids match the loaded component.
            // When false, the component goes to every currently active drop zone.
            if (isAssigned) {
                foreach (KeyValuePair<Object3D, Object3D> dropZoneObject in visualObjectContainer.DropZoneObjects) {
                    GeneratedCircularZone circularZone = dropZoneObject.Key as GeneratedCircularZone;

                    // Zones with a zero id on either side are never matched here, so a component
                    // whose first id is 0 cannot be placed through this branch. The first id is
                    // tested here and the second one on the next condition.
                    if (circularZone != null && circularZone.AdditionalId1 != 0 && circularZone.AdditionalId2 != 0 &&
                        circularZone.AdditionalId1.Equals(loadedComponent.AdditionalId1)) {
                        // search for a circular zone with same id's as the tool
                        if (circularZone.AdditionalId2.Equals(loadedComponent.AdditionalId2)) {
                            // Found the spindle, now check for existing tool.
                            string previousItemName = circularZone.AssignedItemName;
                            Collection<Object3D> externalObjects = LoadAssignedExternalObject(circularZone, loadedComponent, modelToVisualObjectMapper);

                            // A non-null value means the zone already holds an item. That item is
                            // removed by the name the zone carried before the load call, because
                            // the load call may already have replaced that name with the new
                            // component's name.
                            if (dropZoneObject.Value != null) {
                                visualObjectContainer.RemoveVisualItem(previousItemName);
                            }

                            // The new objects are added after the old item is removed;
                            // the removal uses the name the zone held before the load call.
                            visualObjectContainer.AddReferenceObjects(externalObjects);

                            // save the replacing circular Zones to lists
                            foreach (Object3D info in externalObjects) {
                                // The new objects take the zone's detail layer and start hidden,
                                // so they only appear when that detail layer is shown.
                                info.DetailLayer = circularZone.DetailLayer;
                                info.IsInitialInvisible = true;
                                replacingCircularZones.Add(dropZoneObject.Key, info);
                            }

                            // Stored on the zone before AddSecondLabel runs, because
                            // AddSecondLabel reads the text from circularZone.SecondLabel.
                            circularZone.SecondLabel = secondLabel;

                            // On the initial assignment the label surfaces are left as they are.
                            // Otherwise both surfaces are switched to the inverse of
                            // deactivateActivationState, so passing true switches them off.
                            if (!isInitial) {
                                visualObjectContainer.ChangeLabelSurfaceState(circularZone.AssignedFirstLabelSurface, !deactivateActivationState);
                                visualObjectContainer.ChangeLabelSurfaceState(circularZone.AssignedSecondLabelSurface, !deactivateActivationState);
                            }

                            // This switch decides whether a zone stays selected after something
                            // has been dropped on it.
                            if (visualObjectContainer.Viewer3DSwitchStates[Viewer3DSwitchType.DeactivateAfterDrop]) {
                                dropZoneObject.Key.IsActivated = false;
                            }

                            // Both exits end the search after the first matching zone. When
                            // showSecondLabel is set, the second label is built first and the loop
                            // then stops.
                            if (!showSecondLabel) {
                                break;
                            }

                            AddSecondLabel(circularZone, visualObjectContainer);
                            break;
                        }
                    }
                }
            } else {
                // The active zones are copied into a list first, so changes made during the loop,
                // such as removals and deactivation, do not alter the sequence being walked.
                List<KeyValuePair<Object3D, IAssignable>> dropClones = visualObjectContainer.GetActiveDropZonesClone().ToList();

                // Every active drop zone receives the same loaded component, placed by that zone's
                // transformations alone.
                foreach (KeyValuePair<Object3D, IAssignable> dropZone in dropClones) {
                    // for all activated spindels
                    GeneratedCircularZone circularZone = dropZone.Key as GeneratedCircularZone;

                    // Keys that are not circular zones get no component, but they are still
                    // deactivated further down when the DeactivateAfterDrop switch is on.
                    if (circularZone != null) {
                        string previousItemName = circularZone.AssignedItemName;
                        Collection<Object3D> externalObjects = LoadAssignedExternalObject(circularZone, loadedComponent, modelToVisualObjectMapper);

                        // Here the value is the zone's assigned IAssignable. A non-null value
                        // means an earlier item is removed by the name captured before loading.
                        if (dropZone.Value != null) {
                            visualObjectContainer.RemoveVisualItem(previousItemName);
                        }

                        visualObjectContainer.AddReferenceObjects(externalObjects);

                        // save the replacing circular Zones to lists
                        foreach (Object3D info in externalObjects) {
                            info.DetailLayer = circularZone.DetailLayer;
                            info.IsInitialInvisible = true;
                            replacingCircularZones.Add(dropZone.Key, info);
                        }

                        circularZone.SecondLabel = secondLabel;

                        if (!isInitial) {
                            visualObjectContainer.ChangeLabelSurfaceState(circularZone.AssignedFirstLabelSurface, !deactivateActivationState);
                            visualObjectContainer.ChangeLabelSurfaceState(circularZone.AssignedSecondLabelSurface, !deactivateActivationState);
                        }

                        // Unlike the id-matched branch, there is no break here, so every active
                        // zone is handled and each can receive its own second label.
                        if (showSecondLabel) {
                            AddSecondLabel(circularZone, visualObjectContainer);
                        }
                    }

                    if (visualObjectContainer.Viewer3DSwitchStates[Viewer3DSwitchType.DeactivateAfterDrop]) {
                        dropZone.Key.IsActivated = false;
                    }
                }
            }

            // Each handled zone now points at its newly mapped object, replacing any earlier link.
            foreach (KeyValuePair<Object3D, Object3D> pair in replacingCircularZones) {
                visualObjectContainer.DropZoneObjects[pair.Key] = pair.Value;
            }

            // Re-sorts once, after all removals and additions are done.
            visualObjectContainer.SortModelObjects();
        }

        /// <summary>
        /// Loads the assigned external object.
        /// </summary>
        /// <param name="circularZone">The circular zone.</param>
        /// <param name="loadedComponent">The assigned component.</param>
        /// <param name="modelToVisualObjectMapper">The model to visual object mapper.</param>
        /// <returns>A collection of loaded external objects.</returns>
        private static Collection<Object3D> LoadAssignedExternalObject(GeneratedCircularZone circularZone, LoadedComponent loadedComponent, ModelToVisualObjectMapper modelToVisualObjectMapper) {
            // The scale is added before the zone's own transformations, so a component on a zone
            // with a frame diameter of 1 or more is enlarged by 1000 first and then placed. For
            // example, a part 0.05 units long becomes 50 units long before the zone's offset is
            // applied.
            // The zone's transformations go into a copy, and the component's own list is put back
            // after mapping, so the next zone starts from the component's own transformations.
            TransformationCollection ownTransformations = loadedComponent.TransformationGroup;
            // A fresh collection is made so that the zone-specific entries added below never go
            // into the component's own list. That list is kept in ownTransformations and restored
            // after mapping.
            loadedComponent.TransformationGroup = new TransformationCollection();
            loadedComponent.TransformationGroup.AddRange(ownTransformations);
            // Example: a zone with FrameDiameter 0.5 adds no scale, while a zone with
            // FrameDiameter 1 or 2 adds the factor 1000 on all three axes.
            if (circularZone.FrameDiameter >= 1)
            {
                ScaleTransform scaleTransform = new ScaleTransform(new Coordinate3D(1000, 1000, 1000));
                loadedComponent.TransformationGroup.Add(scaleTransform);
            }

            // The zone's WPF Transform3D is turned into model transformations. These are appended
            // after the component's own entries and the optional scale, so they act last.
            TransformationCollection transformations = TransformationHelper.ConvertTransform3DToModelTransformations(circularZone.Transform);

            foreach (Transformation transformation in transformations) {
                loadedComponent.TransformationGroup.Add(transformation);
            }

            // Parent name and layer are taken from the zone before mapping, so the mapped objects
            // are built under the zone's parent and layer. These two properties stay set on the
            // component after the call returns.
            loadedComponent.ParentName = circularZone.ParentName;
            loadedComponent.Layer = circularZone.Layer.Name;
            Collection<Object3D> returnObjects = modelToVisualObjectMapper.GetModelObjects(loadedComponent);
            // Restores the component's own transformation list, so the next zone in a multi-zone
            // assignment starts from the same base.
            loadedComponent.TransformationGroup = ownTransformations;

            // The zone's assigned name changes only when mapping produced at least one object. If
            // mapping produced nothing, the zone keeps its previous name.
            if (returnObjects.Any()) {
                circularZone.AssignedItemName = loadedComponent.Name;
            }

            return returnObjects;
        }

        /// <summary>
        /// Replaces the zone's second label. It removes any existing second label surface, creates
        /// a new surface and a text path from circularZone.SecondLabel, adds both objects to the
        /// container, and switches the new surface on.
        /// </summary>
        private static void AddSecondLabel(GeneratedCircularZone circularZone, VisualObjectContainer visualObjectContainer) {
            if (!string.IsNullOrEmpty(circularZone.AssignedSecondLabelSurface)) {
                visualObjectContainer.RemoveVisualItem(circularZone.AssignedSecondLabelSurface);
            }

            // set the second label
            GeneratedRectangleObject3D labelSurfaceSecond = Object3DGeneratorFunctions.CreateLabelSurfaceForGeneratedCircularZone(circularZone, true);

            // The surface name is recorded on the zone, so later calls, such as RemoveDropObject
            // or the next AddSecondLabel, can find and remove this surface by that name.
            circularZone.AssignedSecondLabelSurface = labelSurfaceSecond.Name;
            // The path is generated from the zone's Component3D viewed as a CircularZone, with an
            // empty transformation collection.
            var pathLabelSecond = Object3DGeneratorFunctions.GenerateLabelForCircularZone(circularZone.Component3D as CircularZone, new TransformationCollection(), circularZone.SecondLabel, 0);

            var returnObjectsSecondLabel = new Collection<Object3D> { labelSurfaceSecond, pathLabelSecond };
            visualObjectContainer.AddReferenceObjects(returnObjectsSecondLabel);
            visualObjectContainer.ChangeLabelSurfaceState(circularZone.AssignedSecondLabelSurface, true);
        }

        /// <summary>
        /// Loads the 3D content from file.
        /// </summary>
        /// <param name="contentName">The name of the content.</param>
        /// <param name="material">The material.</param>
        /// <param name="transformationCollection">The transformation collection.</param>
        /// <returns>A loaded component.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Used by facacde")]
        internal LoadedComponent Load3DContentFromFile(string contentName, CompositeMaterial material, TransformationCollection transformationCollection = null) {
            // A missing collection is replaced with an empty one, so the builder always receives a
            // collection.
            if (transformationCollection == null) {
                transformationCollection = new TransformationCollection();
            }

            // The builder's result is cast with as. A result that is null or is not a
            // LoadedComponent leads to the error log below and a null return value.
            var loader = new LoadedComponentBuilder(contentName, transformationCollection);
            var component = loader.Build() as LoadedComponent;

            if (component != null) {
                // A component loaded this way cannot be selected by zoom, as a drop zone or for
                // its parent, and it is neither freezable nor checkable.
                component.IsSelectableWithZoom = false;
                component.IsSelectableAsDropZone = false;
                component.IsFreezable = false;
                component.IsSelectableForParent = false;
                component.IsCheckable = false;

                // A null material leaves whatever material the builder assigned.
                if (material != null) {
                    component.Material = material;
                }
            } else {
                _Logger.Error("content3D not found: " + contentName);
            }

            return component;
        }

        /// <summary>
        /// Removes activated drop items.
        /// </summary>
        /// <param name="visualObjectContainer">The visual object container.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "used by facade")]
        internal void RemoveDropObject(VisualObjectContainer visualObjectContainer) {
            // Works on a snapshot of the active drop zones.
            var circularZonesWithLightClone = visualObjectContainer.GetActiveDropZonesClone();
            foreach (KeyValuePair<Object3D, IAssignable> zone in circularZonesWithLightClone) {
                // Only zones that currently hold an item are cleared. Zones without an item can
                // still be deactivated at the end of the loop.
                if (zone.Value != null) {
                    visualObjectContainer.RemoveVisualItem(zone.Value.Name);

                    GeneratedCircularZone generatedCircularZone = zone.Key as GeneratedCircularZone;
                    // If the zone carries a second label surface, that surface is removed and its
                    // name on the zone is cleared. The state of the label surfaces is then set
                    // again, using the now empty second name and the first label's name.
                    if (generatedCircularZone != null && !string.IsNullOrEmpty(generatedCircularZone.AssignedSecondLabelSurface)) {
                        visualObjectContainer.RemoveVisualItem(generatedCircularZone.AssignedSecondLabelSurface);
                        generatedCircularZone.AssignedSecondLabelSurface = string.Empty;
                        visualObjectContainer.ChangeLabelSurfaceState(generatedCircularZone.AssignedSecondLabelSurface, true);
                        visualObjectContainer.ChangeLabelSurfaceState(generatedCircularZone.AssignedFirstLabelSurface, true);
                    }
                }

                // Applies to every active zone in the snapshot, whether or not it held an item.
                if (visualObjectContainer.Viewer3DSwitchStates[Viewer3DSwitchType.DeactivateAfterDrop]) {
                    zone.Key.IsActivated = false;
                }
            }
        }

        /// <summary>
        /// Checks the joints are equal.
        /// </summary>
        /// <param name="activeObjects">The activeobjects.</param>
        /// <param name="joint">The param.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "used by facade")]
        internal void CheckEqualJoints(IEnumerable<Object3D> activeObjects, Joint joint) {
            // Only movable objects are checked. An object is deactivated when it and the given
            // joint are both linear, or both angular, and AreJointsEqual reports them as
            // different.
            foreach (Object3D activeObject in activeObjects) {
                if (activeObject.IsMovable) {
                    // check if a linear joint exists
                    LinearJoint activeLinearJoint = activeObject.Joint as LinearJoint;
                    LinearJoint inactiveLinearJoint = joint as LinearJoint;
                    // If either side is not a LinearJoint, the check falls through to the angular
                    // test. If the types are mixed, for example an angular active joint against a
                    // linear given joint, neither test applies and the object stays active. A null
                    // joint also leaves every object active.
                    if (activeLinearJoint != null && inactiveLinearJoint != null && !TransformationHelper.AreJointsEqual(inactiveLinearJoint, activeLinearJoint)) {
                        activeObject.IsActivated = false;
                    } else {
                        AngularJoint activeAngularJoint = activeObject.Joint as AngularJoint;
                        AngularJoint inactiveAngularJoint = joint as AngularJoint;

                        if (activeAngularJoint != null && inactiveAngularJoint != null && !TransformationHelper.AreJointsEqual(inactiveAngularJoint, activeAngularJoint)) {
                            activeObject.IsActivated = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deacivates the active objects.
        /// </summary>
        /// <param name="activeObjects">The active objects.</param>
        /// <param name="objectToExclude">The object to exclude.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "used by facade")]
        internal void DeActivateObjects(IEnumerable<Object3D> activeObjects, Object3D objectToExclude = null) {
            // With no object to exclude, every object is deactivated. Otherwise every object
            // except the one equal to objectToExclude is deactivated.
            foreach (Object3D activeObject in activeObjects) {
                if (objectToExclude != null) {
                    if (!activeObject.Equals(objectToExclude)) {
                        activeObject.IsActivated = false;
                    }
                } else {
                    activeObject.IsActivated = false;
                }
            }
        }

        /// <summary>
        /// Reduces the state of the activation.
        /// </summary>
        /// <param name="activeObjects">The active objects.</param>
        /// <param name="objectToExclude">The object to exclude.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "used by facade")]
        internal void ReduceActivationState(IEnumerable<Object3D> activeObjects, Object3D objectToExclude) {
            // Only the IsLastActive flag is cleared, and IsActivated is left as it is. Unlike
            // DeActivateObjects, a null objectToExclude makes this call change nothing.
            foreach (Object3D activeObject in activeObjects) {
                if (objectToExclude != null && !activeObject.Equals(objectToExclude)) {
                    activeObject.IsLastActive = false;
                }
            }
        }

        /// <summary>
        /// Looks up the first reference object with an exactly equal name and removes that object
        /// from Model3DObjects. ReferenceObjects itself is not changed. If no object has that name,
        /// nothing happens.
        /// </summary>
        internal static void RemoveComponent3D(string name, VisualObjectContainer visualObjectContainer) {
            foreach (Object3D object3D in visualObjectContainer.ReferenceObjects) {
                if (object3D.Name.Equals(name)) {
                    visualObjectContainer.Model3DObjects.Remove(object3D);
                    break;
                }
            }
        }

        /// <summary>
        /// Deserializes the machine.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        /// The 3D content group.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "is used within instance, mark as static not possible")]
        internal Component3DGroup DeSerializeMachine(string name) {
            // Returns null in three cases: the name is empty, the file is missing, or the
            // deserialized result is not a Component3DGroup after parent names have been added.
            Component3DGroup content3D = null;

            if (!string.IsNullOrEmpty(name)) {
                // The name is turned into the file location by FileNameHelper. The XML at that
                // location is deserialized into a Component3DGroup.
                var file = FileNameHelper.GetFileInfoForSerializationOutput(name);

                if (file.Exists) {
                    var xmlWorker = new XmlWorker();
                    content3D = xmlWorker.DeserializeXml<Component3DGroup>(file);
                    // Parent names are filled into the deserialized tree before it is returned.
                    // The result is cast back with as.
                    content3D = Content3DBuildingHelper.AddParentNamesToComponent3D(content3D) as Component3DGroup;

                    _Logger.Debug("Content deserialized: " + name);
                } else {
                    _Logger.Info("File not found: " + file.FullName);
                }
            } else {
                _Logger.Error("No name for deserialization!");
            }

            return content3D;
        }

        /// <summary>
        /// Adds the coordinate symbol.
        /// </summary>
        /// <param name="generatedContent">The generated content.</param>
        /// <param name="visualObjectContainer">The visual object container.</param>
        /// <returns>returns the 3D content group </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "is used within instance, mark as static not possible")]
        internal Component3DGroup AddCoordinateSymbol(Component3DGroup generatedContent, VisualObjectContainer visualObjectContainer) {
            // The same group instance that came in is returned, changed in place. The coordinate
            // origin symbol is added as a subcomponent only when the ShowCoordinateOriginSymbol
            // switch is on. A null group is logged and returned as null.
            if (generatedContent != null) {
                // option via setting
                if (visualObjectContainer.GetViewer3DSwitch(Viewer3DSwitchType.ShowCoordinateOriginSymbol)) {
                    generatedContent.Subcomponents.Add(Content3DBuildingHelper.GenerateCoordinateOriginSymbol());
                }
            } else {
                _Logger.Error("Viewer3DContentWorker->AddCoordinateSymbol: Content not found: ");
            }

            return generatedContent;
        }

        /// <summary>
        /// Sets the light collection to model objects.
        /// </summary>
        /// <param name="visualObjectContainer">The visual object container.</param>
        /// <param name="lightType">The param type.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "is used within instance, mark as static not possible")]
        internal void SetLightCollectionToModelObjects(VisualObjectContainer visualObjectContainer, LightType lightType = LightType.None) {
            // When the container has no lights, a DefaultLights visual and an ambient light are
            // added directly to Model3DObjects. The switch below uses AddToModelObjects instead.
            if (visualObjectContainer.LightList.Count.Equals(0)) {
                visualObjectContainer.Model3DObjects.Add(new DefaultLights());
                visualObjectContainer.Model3DObjects.Add(new LightVisual3D { Light = new AmbientLight(ColorHelper.HexToColor("#101010")) });
            }

            // This is a separate check from the empty-light-list case above, so one call can add
            // DefaultLights in both places.
            if (!visualObjectContainer.HasDefaultLight) {
                visualObjectContainer.Model3DObjects.Add(new DefaultLights());
            }

            // Adds at most one extra light of the requested type. None and any unlisted value add
            // nothing. The ambient and directional lights use the same color value as the ambient
            // light above.
            switch (lightType) {
                case LightType.None:
                    break;
                case LightType.AmbientLight:
                    visualObjectContainer.AddToModelObjects(new LightVisual3D { Light = new AmbientLight(ColorHelper.HexToColor("#101010")) });
                    break;
                case LightType.DirectionalLight:
                    visualObjectContainer.AddToModelObjects(new LightVisual3D { Light = new DirectionalLight(ColorHelper.HexToColor("#101010"), new Vector3D(-1, -0.3, -0.3)) });
                    break;
                case LightType.PointLight:
                    visualObjectContainer.AddToModelObjects(new LightVisual3D { Light = new PointLight(System.Windows.Media.Colors.Transparent, new Point3D()) });
                    break;
                case LightType.Sunlight:
                    visualObjectContainer.AddToModelObjects(new SunLight());
                    break;
                case LightType.ThreePointLights:
                    visualObjectContainer.AddToModelObjects(new ThreePointLights());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Switches the parent of label surface.
        /// </summary>
        /// <param name="child">The child.</param>
        /// <param name="visualObjectContainer">The visual object container.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Used by facade")]
        internal void SwitchParentOfLabelSurface(Object3D child, VisualObjectContainer visualObjectContainer) {
            // Copies a label surface's activation onto its zone. It looks for the first circular
            // zone whose first or second label surface name equals the child's name and whose
            // activation differs from the child's. Zones whose state already matches are skipped,
            // and the search continues past them.
            foreach (KeyValuePair<Object3D, Object3D> dropZoneObject in visualObjectContainer.DropZoneObjects) {
                GeneratedCircularZone circularZone = dropZoneObject.Key as GeneratedCircularZone;

                if (circularZone != null &&
                    ((circularZone.AssignedFirstLabelSurface.Equals(child.Name) || circularZone.AssignedSecondLabelSurface.Equals(child.Name)) &&
                     !dropZoneObject.Key.IsActivated.Equals(child.IsActivated))) {
                    dropZoneObject.Key.IsActivated = child.IsActivated;
                    break;
                }
            }
        }

        /// <summary>
        /// Switches the label surface.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="visualObjectContainer">The visual object container.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Used by facade")]
        internal void SwitchLabelSurface(Object3D parent, VisualObjectContainer visualObjectContainer) {
            // Does the reverse of SwitchParentOfLabelSurface: it copies the zone's activation onto
            // its label surfaces. The loop stops after the first surface it changes, so when both
            // surfaces differ from the zone, one call updates only one of them.
            GeneratedCircularZone circularZone = parent as GeneratedCircularZone;

            if (circularZone != null) {
                foreach (Object3D labelSurface in visualObjectContainer.LabelSurfaces) {
                    if ((circularZone.AssignedFirstLabelSurface.Equals(labelSurface.Name) || circularZone.AssignedSecondLabelSurface.Equals(labelSurface.Name)) &&
                        !labelSurface.IsActivated.Equals(parent.IsActivated)) {
                        labelSurface.IsActivated = parent.IsActivated;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Fades the objects.
        /// </summary>
        /// <param name="isToFade">if set to <c>true</c> [is to fade].</param>
        /// <param name="visualObjectContainer">The visual object container.</param>
        internal void FadeObjects(bool isToFade, VisualObjectContainer visualObjectContainer) {
            // The SetFadeToInvisibility switch chooses between hiding and fading. No object is
            // excluded, so every reference object is affected.
            if (visualObjectContainer.Viewer3DSwitchStates[Viewer3DSwitchType.SetFadeToInvisibility]) {
                this.InvisibleSelectedObjects(isToFade, null, visualObjectContainer);
            } else {
                this.FadeSelectedObjects(isToFade, null, visualObjectContainer);
            }
        }

        /// <summary>
        /// Zooms to object.
        /// </summary>
        /// <param name="object3D">The object3 D.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "not possible because is used by facade")]
        internal void ZoomToObject(Object3D object3D) {
            // Objects without content are ignored, and so is the call when no working camera
            // exists. The camera is taken from the static CameraContainer, which all viewers of
            // this process share.
            if (object3D.Content != null) {
                ProjectionCamera camera = CameraContainer.WorkingCamera;
                if (camera != null) {
                    // The scale factor is read from the object's transform as a Point3D, one value
                    // per axis. It scales the bounding-box sizes and the detail offset.
                    var scaleFactor = TransformationHelper.GetScaleFactorFromTransform(object3D.Transform);

                    Vector3D direction;
                    Vector3D vector;
                    var center = GetCenterFromBoundingBox(object3D, scaleFactor);

                    // In 2D-only mode, the five named directions aim at the origin along a fixed
                    // axis, each with its own up vector. Only an unlisted direction value uses the
                    // object's size.
                    if (CameraContainer.IsView2DOnly) {
                        switch (object3D.View2DDirection) {
                            case View2DDirectionType.Front: // front right
                                direction = new Vector3D(0, 0, 1);
                                vector = new Vector3D(0, -1, 0);
                                center = new Point3D();
                                break;
                            case View2DDirectionType.Right: // right
                                direction = new Vector3D(1, 0, 0);
                                vector = new Vector3D(0, 0, 1);
                                center = new Point3D();
                                break;
                            case View2DDirectionType.Back: // back left
                                direction = new Vector3D(-1, 0, 0);
                                vector = new Vector3D(0, 0, 1);
                                center = new Point3D();
                                break;
                            case View2DDirectionType.Left: // left
                                direction = new Vector3D(0, 1, 0);
                                vector = new Vector3D(0, 0, 1);
                                center = new Point3D();
                                break;
                            case View2DDirectionType.NotDefined: // back
                                direction = new Vector3D(0, -1, 0);
                                vector = new Vector3D(0, 0, 1);
                                center = new Point3D();
                                break;
                            default:
                                // Example: with Bounds.SizeX 0.4 and scale 1, the look direction
                                // is (0, 0, -1.2), which looks down the Z axis from three times
                                // the object's width.
                                direction = new Vector3D(0, 0, object3D.Content.Bounds.SizeX * scaleFactor.X * -3.0);
                                vector = new Vector3D(0, 1, 0);
                                // Objects smaller than 1 on every axis have the target moved by
                                // half their width and height and raised by twice their depth.
                                // Larger objects above Y = 0 only have the target lowered by half
                                // their height.
                                if (object3D.Content.Bounds.SizeX < 1 && object3D.Content.Bounds.SizeY < 1 && object3D.Content.Bounds.SizeZ < 1) {
                                    center = new Point3D(center.X - (object3D.Content.Bounds.SizeX / 2) * scaleFactor.X, center.Y - (object3D.Content.Bounds.SizeY / 2) * scaleFactor.Y, center.Z + (object3D.Content.Bounds.SizeZ * 2) * scaleFactor.Z);
                                } else {
                                    if (center.Y > 0) {
                                        center = new Point3D(center.X, center.Y - (object3D.Content.Bounds.SizeY / 2) * scaleFactor.Y, center.Z);
                                    }
                                }

                                break;
                        }
                    } else {
                        // The bounding-box axes are crossed here: Z size feeds the X component and
                        // X size feeds the Z component. Example: sizes X 2, Y 1, Z 4 at scale 1
                        // give the direction (-12, 1, -2), with Z as the up vector.
                        direction = new Vector3D(object3D.Content.Bounds.SizeZ * scaleFactor.X * -3.0, object3D.Content.Bounds.SizeY * scaleFactor.Y, object3D.Content.Bounds.SizeX * scaleFactor.Z * -1.0);
                        vector = new Vector3D(0, 0, 1);
                    }

                    // Hands the target point, look direction and up vector to the HelixToolkit
                    // camera helper, which moves the camera over the configured animation time.
                    CameraHelper.LookAt(camera, center, direction, vector, CameraContainer.AnimationTimeInMilliseconds);
                }
            }
        }

        /// <summary>
        /// On each axis the center is the box location, minus the scaled detail offset, plus half
        /// the scaled size, plus the transform's translation. Example on X: location 10, detail
        /// offset 2, size 4, scale 1, transform offset 5 gives 10 - 2 + 2 + 5 = 15. The location
        /// itself is not scaled.
        /// </summary>
        private static Point3D GetCenterFromBoundingBox(Object3D object3D, Point3D scaleFactor) {
            var center = object3D.Content.Bounds.Location;
            return new Point3D(center.X - object3D.OffsetToDetail.X * scaleFactor.X + (object3D.Content.Bounds.SizeX * scaleFactor.X) / 2 + object3D.Transform.Value.OffsetX, object3D.Content.Bounds.Location.Y - object3D.OffsetToDetail.Y * scaleFactor.Y + (object3D.Content.Bounds.SizeY * scaleFactor.Y) / 2 + object3D.Transform.Value.OffsetY, object3D.Content.Bounds.Location.Z - object3D.OffsetToDetail.Z * scaleFactor.Z + (object3D.Content.Bounds.SizeZ * scaleFactor.Z) / 2 + object3D.Transform.Value.OffsetZ);
        }

        /// <summary>
        /// Fades the selected objects.
        /// </summary>
        /// <param name="isToFade">if set to <c>true</c> [is to fade].</param>
        /// <param name="objectToExclude">The object to exclude.</param>
        /// <param name="visualObjectContainer">The visual object container.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "is used within instance, mark as static not possible")]
        internal void FadeSelectedObjects(bool isToFade, Object3D objectToExclude, VisualObjectContainer visualObjectContainer) {
            // Objects on the excluded object's layer get the opposite of isToFade, and all other
            // objects get isToFade. Example: with isToFade true and an excluded object on layer A,
            // layer A stays unfaded while every other layer fades. With no excluded object, every
            // object gets isToFade.
            foreach (Object3D object3D in visualObjectContainer.ReferenceObjects) {
                if (objectToExclude != null && object3D.Layer.Name.Equals(objectToExclude.Layer.Name)) {
                    object3D.IsFaded = !isToFade;
                } else {
                    object3D.IsFaded = isToFade;
                }
            }
        }

        /// <summary>
        /// Invisible selected objects.
        /// </summary>
        /// <param name="isToFade">if set to <c>true</c> [is to fade].</param>
        /// <param name="objectToExclude">The object to exclude.</param>
        /// <param name="visualObjectContainer">The visual object container.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "is used within instance, mark as static not possible")]
        internal void InvisibleSelectedObjects(bool isToFade, Object3D objectToExclude, VisualObjectContainer visualObjectContainer) {
            // Records in the container whether hiding is currently in effect, before any
            // visibility is changed.
            visualObjectContainer.Viewer3DSwitchStates[Viewer3DSwitchType.IsFadingActive] = isToFade;

            foreach (Object3D object3D in visualObjectContainer.ReferenceObjects) {
                if (objectToExclude != null) {
                    // set visibilty of selected objects
                    if (objectToExclude.DetailLayer != null && !string.IsNullOrEmpty(objectToExclude.DetailLayer.Name)) {
                        if (object3D.Layer.Name.Equals(objectToExclude.DetailLayer.Name)) {
                            // Matching objects get isToFade as their visibility. A visibility
                            // saved under the CurrentVisibility key then overrides this value,
                            // restoring the object's earlier state.
                            object3D.IsVisible = isToFade;

                            if (object3D.AdditionalProperties.ContainsKey("CurrentVisibility")) {
                                // restore previous used visibility
                                object3D.IsVisible = (bool)object3D.AdditionalProperties["CurrentVisibility"];
                            }

                            visualObjectContainer.SetVisibilityToModelObject(object3D, true);
                        } else {
                            // Objects outside the chosen layer get the opposite value, so with
                            // isToFade true only the chosen layer stays visible.
                            object3D.IsVisible = !isToFade;
                            visualObjectContainer.SetVisibilityToModelObject(object3D, false);
                        }
                    } else {
                        // set visibilty of selected objects
                        if (object3D.Layer.Name.Equals(objectToExclude.Layer.Name)) {
                            object3D.IsVisible = isToFade;
                            visualObjectContainer.SetVisibilityToModelObject(object3D, true);
                        } else {
                            object3D.IsVisible = !isToFade;
                            visualObjectContainer.SetVisibilityToModelObject(object3D, false);
                        }
                    }
                } else {
                    // With nothing excluded, all objects are hidden when isToFade is true and
                    // shown when it is false.
                    object3D.IsVisible = !isToFade;
                    visualObjectContainer.SetVisibilityToModelObject(object3D, false);
                }
            }

            // Re-sorts once, after every visibility has been updated.
            visualObjectContainer.SortModelObjects();
        }

        /// <summary>
        /// Moves the object.
        /// </summary>
        /// <param name="activeObjects">The active objects.</param>
        /// <param name="distance">The distance.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "is used within instance, mark as static not possible")]
        internal void MoveObject(IEnumerable<Object3D> activeObjects, double distance) {
            // Every movable active object is moved by the same distance. Objects that are not
            // movable are skipped.
            foreach (Object3D activeObject in activeObjects) {
                if (activeObject.IsMovable) {
                    activeObject.Move(distance);
                }
            }
        }

        /// <summary>
        /// Sets the move button up down values.
        /// </summary>
        /// <param name="joint">The joint.</param>
        /// <param name="currentValue">The current value.</param>
        /// <param name="visualObjectContainer">The visual object container.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "is used within instance, mark as static not possible")]
        internal void SetMoveButtonUpDownValues(Joint joint, double currentValue, VisualObjectContainer visualObjectContainer) {
            // Nothing happens without a move button. Only linear and angular joints change its
            // values, and any other joint, or null, leaves the button as it is.
            if (visualObjectContainer.MoveUpDownButton != null) {
                LinearJoint linearJoint = joint as LinearJoint;

                if (linearJoint != null) {
                    // For a linear joint, the lower limit, upper limit and step size all come from
                    // TransformationHelper.
                    visualObjectContainer.MoveUpDownButton.MinValue = TransformationHelper.GetMinValueFromLinearJoint(linearJoint);
                    visualObjectContainer.MoveUpDownButton.MaxValue = TransformationHelper.GetMaxValueFromLinearJoint(linearJoint);
                    visualObjectContainer.MoveUpDownButton.Increment = TransformationHelper.CalculateMoveIncrementFromLinearJoint(linearJoint);
                    visualObjectContainer.MoveUpDownButton.NumericalValue = currentValue;
                }

                AngularJoint angularJoint = joint as AngularJoint;
                if (angularJoint != null) {
                    // For an angular joint, the start angle is the lower limit and the rotation
                    // angle is the upper limit, with a fixed step of 1.
                    visualObjectContainer.MoveUpDownButton.MinValue = angularJoint.StartAngle;
                    visualObjectContainer.MoveUpDownButton.MaxValue = angularJoint.RotationAngle;
                    visualObjectContainer.MoveUpDownButton.Increment = 1;
                    visualObjectContainer.MoveUpDownButton.NumericalValue = currentValue;
                }
            }
        }

        /// <summary>
        /// Determines whether [is component existing] [the specified component no].
        /// </summary>
        /// <param name="componentNo">The component no.</param>
        /// <param name="visualObjectContainer">The visual object container.</param>
        /// <returns>
        /// <c>true</c> if [is component existing] [the specified component no]; otherwise, <c>false</c>.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "not possible because is used by facade")]
        internal bool IsComponentExisting(int componentNo, VisualObjectContainer visualObjectContainer) {
            // Returns true on the first reference object that refers to componentNo. An external
            // object counts when its first id equals componentNo and either its name contains
            // "Changer" or its second id is 0. A rectangular zone counts when its first id
            // matches.
            foreach (Object3D reference in visualObjectContainer.ReferenceObjects) {
                var externalObject = reference as ExternalObject3D;

                if (externalObject != null) {
                    // Example with componentNo 5: an object with ids (5, 3) whose name contains
                    // "Changer" counts, the same ids with any other name do not, and ids (5, 0)
                    // count whatever the name is.
                    if ((externalObject.Name.Contains("Changer")
                         || (externalObject.AdditionalId1 == componentNo &&
                         externalObject.AdditionalId2 == 0)) && componentNo.Equals(externalObject.AdditionalId1)) {
                        return true;
                    }
                }

                var rectangularZone = reference as GeneratedRectangularZone;

                if (rectangularZone != null) {
                    if (rectangularZone.AdditionalId1 == componentNo) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if the active drop zones have the same type.
        /// </summary>
        /// <param name="visualObjectContainer">The visual object container.</param>
        /// <param name="activatedObject">The activatedObject.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "used by facade")]
        internal void CheckEqualDropZones(VisualObjectContainer visualObjectContainer, Object3D activatedObject) {
            // Works on a snapshot of the active objects. Nothing happens unless the newly
            // activated object is a circular zone with an assigned item whose info and Component3D
            // can be found.
            var clone = visualObjectContainer.GetActiveObjectsClone();
            var activeCircularZone = activatedObject as GeneratedCircularZone;

            if (activeCircularZone != null && !string.IsNullOrEmpty(activeCircularZone.AssignedItemName)) {
                IAssignable activeStorageInfo = visualObjectContainer.GetAssignedInfoFromReferenceObjects(activeCircularZone.AssignedItemName);

                if (activeStorageInfo != null && activeStorageInfo.Component3D != null) {
                    foreach (Object3D currentDropZone in clone) {
                        // Every other active circular zone whose assigned component is of a
                        // different runtime type is deactivated. Zones without an assignment, and
                        // zones holding the same type, stay active.
                        if (!currentDropZone.Equals(activatedObject)) {
                            var circularZone = currentDropZone as GeneratedCircularZone;

                            if (circularZone != null && !string.IsNullOrEmpty(circularZone.AssignedItemName)) {
                                IAssignable currentStorageInfo = visualObjectContainer.GetAssignedInfoFromReferenceObjects(circularZone.AssignedItemName);

                                if (currentStorageInfo != null && currentStorageInfo.Component3D != null && currentStorageInfo.Component3D.GetType() != activeStorageInfo.Component3D.GetType()) {
                                    currentDropZone.IsActivated = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Activates the parent of assigned tool.
        /// </summary>
        /// <param name="child">The child.</param>
        /// <param name="visualObjectContainer">The visual object container.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Used by facade")]
        internal void ActivateParentOfAssignedTool(Object3D child, VisualObjectContainer visualObjectContainer) {
            // Finds the first drop zone whose assigned object has the same name as the child and
            // flips that zone's activation. Comparing IsActivated with false yields its negation,
            // so true becomes false and false becomes true.
            foreach (KeyValuePair<Object3D, Object3D> currentDropZone in visualObjectContainer.DropZoneObjects) {
                if (currentDropZone.Value != null && currentDropZone.Value.Name.Equals(child.Name)) {
                    currentDropZone.Key.IsActivated = currentDropZone.Key.IsActivated.Equals(false);
                    break;
                }
            }
        }
    }
}
