/*
 * Converts a model component tree into a flat collection of WPF visual objects, and wires input
 * events and commands onto the objects that can be selected or checked. GetModelObjects is the
 * entry point. A group is first expanded for labels and then arrays, and is then walked
 * recursively by ConvertModelToVisualObjects and CreateVisualComponent. Nested groups inherit
 * their parent's transformations and parent name, while leaf components go to the first registered
 * generator that accepts them. Missing external file names are gathered in a list that is cleared
 * by each GetModelObjects call and read through FilesNotFound.
 */
using MiveTra.Base.UI.Graphics.Content3D.Helper;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace MiveTra.Base.UI.Graphics.Viewer3D.Mapper
{
    public class ModelToVisualObjectMapper
    {
        /// <summary>
        /// Performs the label and array expansion on a group before it is walked.
        /// </summary>
        private readonly Component3DGenerator _Component3DGenerator;

        /// <summary>
        /// Not used directly here; handed to each non-frozen wrapped object in
        /// GenerateModelUIFromObject3D.
        /// </summary>
        private RelayCommand _ActiveObjectCommand;
        private RelayCommand _ZoomObjectsCommand;
        private Collection<string> _FileNamesNotFound;
        /// <summary>
        /// Order matters: FindMapperToCreateObject3D uses the first generator that returns a
        /// non-null object.
        /// </summary>
        private readonly Collection<Object3DGeneratorBase> _Object3DGenerators;

        internal ModelToVisualObjectMapper(Collection<Object3DGeneratorBase> object3DGenerators, RelayCommand activeObjectsCommand, RelayCommand zoomObjectCommand)
        {
            _ActiveObjectCommand = activeObjectsCommand;
            _ZoomObjectsCommand = zoomObjectCommand;
            _Component3DGenerator = new Component3DGenerator();
            _Object3DGenerators = object3DGenerators;
            _FileNamesNotFound = new Collection<string>();
        }

        /// <summary>
        /// Returns an empty collection for null input. A group yields every visual object created
        /// in its tree. A LoadedComponent is converted alone, with no parent transformations. Any
        /// other type is logged and yields an empty collection.
        /// </summary>
        public Collection<Object3D> GetModelObjects(Component3DBase component3D)
        {
            Collection<Object3D> modelObjects = new Collection<Object3D>();
            _FileNamesNotFound.Clear();

            if (component3D != null)
            {
                Component3DGroup mainComponent = component3D as Component3DGroup;

                if (mainComponent != null)
                {
                    // The walk uses the groups returned by these calls, expanded for labels first
                    // and arrays second.
                    mainComponent = _Component3DGenerator.ExpandLabelsToComponent3DGroup(mainComponent);
                    mainComponent = _Component3DGenerator.ExpandArrayToComponent3DGroup(mainComponent);
                    ConvertModelToVisualObjects(mainComponent, modelObjects);
                    return modelObjects;
                }

                LoadedComponent loadedComponent = component3D as LoadedComponent;

                if (loadedComponent != null)
                {
                    // With no parent group, the leaf path passes an empty
                    // TransformationCollection, so only the component's own transformations apply.
                    CreateVisualComponent(component3D, modelObjects);
                }
                else
                {
                    _Logger.Error("ModelToVisualMapper: Model is neither component3D group nor loaded component: " + component3D.Name);
                }
            }

            return modelObjects;
        }

        /// <summary>
        /// Returns the first object created among the group's subcomponents, with later ones
        /// attached to it as SubObjects. Every leaf object is also added to modelObjects. A group
        /// with no subcomponents is passed as its own subcomponent: if its type is exactly
        /// Component3DGroup, the name check skips it and null results; a derived group type goes to
        /// the generators.
        /// </summary>
        private Object3D ConvertModelToVisualObjects(Component3DBase component3D, Collection<Object3D> modelObjects)
        {
            Object3D object3D = null;
            Component3DGroup mainComponent = component3D as Component3DGroup;

            if (mainComponent != null)
            {
                if (mainComponent.Subcomponents.Count > 0)
                {
                    foreach (Component3DBase component3DBase in mainComponent.Subcomponents)
                    {
                        // object3D is threaded through the loop: the first non-null result becomes
                        // the root and later ones are attached to it.
                        object3D = CreateVisualComponent(object3D, mainComponent, component3DBase, modelObjects);
                    }
                }
                else
                {
                    object3D = CreateVisualComponent(mainComponent, mainComponent, modelObjects);
                }
            }

            return object3D;
        }

        private Object3D CreateVisualComponent(Object3D object3D, Component3DGroup mainComponent, Component3DBase mainComponentSub, Collection<Object3D> modelObjects)
        {
            // This is an exact type check, so subclasses of Component3DGroup are treated as leaves
            // and sent to the generators.
            if (mainComponentSub.GetType() == typeof(Component3DGroup))
            {
                // Skipping a child whose name matches its parent's stops an empty group from
                // recursing into itself.
                if (mainComponent != null && !mainComponentSub.Name.Equals(mainComponent.Name))
                {
                    // The model is mutated so that transformations accumulate downward. For
                    // example, group A with [T1] containing group B with [T2] leaves B holding
                    // [T2, T1], and B's leaves then receive [T2, T1].
                    mainComponentSub.TransformationGroup.AddRange(mainComponent.TransformationGroup);
                    mainComponentSub.ParentName = Content3DBuildingHelper.GenerateComponentParentName(mainComponent);

                    if (object3D == null)
                    {
                        object3D = ConvertModelToVisualObjects(mainComponentSub, modelObjects);
                    }
                    else
                    {
                        Object3D childObject = ConvertModelToVisualObjects(mainComponentSub, modelObjects);

                        if (childObject != null)
                        {
                            object3D.SubObjects.Add(childObject);
                        }
                    }
                }
            }
            else
            {
                Object3D childObject;

                if (mainComponent != null)
                {
                    // Receives the immediate group's transformations, which by now include those
                    // of all its ancestors.
                    childObject = FindMapperToCreateObject3D(mainComponentSub, mainComponent.TransformationGroup);
                }
                else
                {
                    childObject = FindMapperToCreateObject3D(mainComponentSub, new TransformationCollection());
                }

                if (childObject != null)
                {
                    // The parent name is filled in only when the generator left it empty.
                    if (string.IsNullOrEmpty(childObject.ParentName) && mainComponent != null)
                    {
                        childObject.ParentName = Content3DBuildingHelper.GenerateComponentParentName(mainComponent);
                    }

                    // Sub-objects are wrapped and added before the child itself, so in the flat
                    // list they come before their parent. The Contains checks keep an object
                    // reached twice from being listed twice.
                    childObject = GenerateModelUIFromObject3D(childObject);

                    for (int i = 0; i < childObject.SubObjects.Count; i++)
                    {
                        if (childObject.SubObjects[i] != null)
                        {
                            childObject.SubObjects[i] = GenerateModelUIFromObject3D(childObject.SubObjects[i]);

                            if (!modelObjects.Contains(childObject.SubObjects[i]))
                            {
                                modelObjects.Add(childObject.SubObjects[i]);
                            }
                        }
                    }

                    if (!modelObjects.Contains(childObject))
                    {
                        modelObjects.Add(childObject);
                    }

                    if (object3D == null)
                    {
                        object3D = childObject;
                    }
                    else
                    {
                        object3D.SubObjects.Add(childObject);
                    }
                }
            }

            return object3D;
        }

        /// <summary>
        /// Entry for a top-level component that has no enclosing group.
        /// </summary>
        private void CreateVisualComponent(Component3DBase component3D, Collection<Object3D> modelObjects)
        {
            CreateVisualComponent(null, null, component3D, modelObjects);
        }

        /// <summary>
        /// Used when an empty group is converted as its own subcomponent.
        /// </summary>
        private Object3D CreateVisualComponent(Component3DGroup mainComponent, Component3DBase component3D, Collection<Object3D> modelObjects)
        {
            return CreateVisualComponent(null, mainComponent, component3D, modelObjects);
        }

        /// <summary>
        /// Returns the same instance it was given, or null for null input. Only objects that have
        /// content and are selectable or checkable get a ModelUIElement3D. Any other object keeps
        /// only its IsInitialInvisible flag.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        public Object3D GenerateModelUIFromObject3D(Object3D component3D)
        {
            // Keep track of initially hidden 3D objects
            if (component3D != null)
            {
                component3D.IsInitialInvisible = !component3D.IsVisible;
                
                if (component3D.Content != null)
                {
                    if (component3D.IsSelectable || component3D.IsCheckable)
                    {
                        // The element is always created Visible; the initial hidden state is kept
                        // in IsInitialInvisible.
                        var component3DModelUI = new ModelUIElement3D { Model = component3D.Content, Transform = component3D.Transform, Visibility = Visibility.Visible };

                        if (component3D.IsFreezable)
                        {
                            // A freezable object gets its model frozen and receives no commands or
                            // event handlers.
                            component3DModelUI.Model.Freeze();
                        }
                        else
                        {
                            component3D.ActiveObjectCommand = _ActiveObjectCommand;

                            // Depending on the selection needs assign the proper selection command
                            if (component3D.IsSelectable)
                            {
                                // Mouse handlers are attached only to selectable objects; an
                                // object that is only checkable gets the active-object command but
                                // no mouse handlers.
                                component3DModelUI.PreviewMouseLeftButtonDown += component3D.PreviewMouseLeftButtonDown;
                                component3DModelUI.PreviewMouseLeftButtonUp += component3D.PreviewMouseLeftButtonUp;
                            }

                            if (component3D.IsSelectableForZoom)
                            {
                                component3D.ZoomObjectsCommand = _ZoomObjectsCommand;
                            }

                            // Drop handling is wired only for drop zones that are not also
                            // selectable for their parent.
                            if (component3D.IsSelectableAsDropZone && !component3D.IsSelectableForParent)
                            {
                                component3DModelUI.Drop += component3D.Drop;
                                component3DModelUI.MouseLeave += component3D.MouseLeave;
                                component3DModelUI.DragEnter += component3D.DragEnter;
                                component3DModelUI.AllowDrop = true;
                            }
                        }

                        // Assigned in both the frozen and the non-frozen cases.
                        component3D.ModelUIElement = component3DModelUI;
                    }
                }

                return component3D;
            }

            return null;
        }

        /// <summary>
        /// Holds the names gathered since the most recent GetModelObjects call.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "used in class above")]
        internal Collection<string> FilesNotFound
        {
            get
            {
                return _FileNamesNotFound;
            }
        }

        /// <summary>
        /// Tries the generators in order and stops at the first non-null result. Returns null when
        /// no generator accepts the component.
        /// </summary>
        private Object3D FindMapperToCreateObject3D(Component3DBase component3D, TransformationCollection transformationCollection)
        {
            foreach (Object3DGeneratorBase mapperBase in _Object3DGenerators)
            {
                Object3D object3D = mapperBase.GenerateVisualObjectFromComponent3D(component3D, transformationCollection);

                if (object3D != null)
                {
                    var ext = object3D as ExternalObject3D;
                    // The name is copied into this mapper's own list because the generators'
                    // shared list is cleared on each generator call.
                    if (ext != null && !string.IsNullOrEmpty(ext.FileNameNotFound))
                    {
                        _FileNamesNotFound.Add(ext.FileNameNotFound);
                    }

                    return object3D;
                }
            }

            return null;
        }

        /// <summary>
        /// Used to report a top-level component that is neither a group nor a loaded component.
        /// </summary>
        private readonly static Base.Logging.ILogger _Logger = Base.Logging.LogManager.GetLogger(typeof(ModelToVisualObjectMapper));
    }
}
