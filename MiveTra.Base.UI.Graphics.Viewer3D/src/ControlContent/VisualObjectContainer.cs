/*
 * Keeps a registry of 3D reference objects for a viewer and sorts each one into derived lists:
 * visuals to draw, drop zones with their assigned objects, label surfaces, zoom zones and jointed
 * movable objects. AddReferenceObjects is the entry point that fills these lists from each
 * object's flags, and the removal methods take entries back out of them. The observable
 * Model3DObjects list is what gets rendered, and SortModelObjects rebuilds its order whenever an
 * object is re-added through AddToModelObjects(Object3D). Switch states start with one false entry
 * per Viewer3DSwitchType value, so reads and writes only ever touch known keys.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using MiveTra.Base.UI.Graphics.Content3D.Helper;
using MiveTra.Base.UI.Graphics.Viewer3D.ButtonCreation;
using MiveTra.Base.UI.Graphics.Viewer3D.Enums;
using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ControlContent
{
  public class VisualObjectContainer 
  {
    #region Constructor

    public VisualObjectContainer()
    {
      // The collections are created here and never replaced, so callers that hold a reference to
      // Model3DObjects or the other exposed lists keep seeing the live contents.
      _ReferenceObjects = new Collection<Object3D>();
      _Model3DObjects = new ObservableCollection<Visual3D>();
      _DropZonesObjects = new Dictionary<Object3D, Object3D>();
      _ZoomZoneObjects = new Collection<Object3D>();
      _MovableObjects = new Collection<Object3D>();
      _LabelSurfaces = new Collection<Object3D>();

      // Every enum value is present from the start, which is why SetViewer3DSwitch ignores only
      // values outside the enum.
      _Viewer3DSwitchStates = InitializeSwitches();
      MoveUpDownButton = new MoveUpDownButton("MoveUpdown", "move object")
                           {
                            Visibility = Visibility.Collapsed
                           };
    }

    #endregion Constructor

    #region Fields

    /// <summary>
    /// Rendered visuals: either an object's ModelUIElement or the object itself when it has none,
    /// plus lights and other visuals added directly.
    /// </summary>
    private readonly ObservableCollection<Visual3D> _Model3DObjects;
    private readonly Collection<Object3D> _ReferenceObjects;
    private readonly Dictionary<Viewer3DSwitchType, bool> _Viewer3DSwitchStates;
    /// <summary>
    /// Maps each drop zone to the object assigned to it, or to null while the zone is empty.
    /// </summary>
    private readonly Dictionary<Object3D, Object3D> _DropZonesObjects;
    /// <summary>
    /// Objects are only ever added here, so ZoomZones still lists a zone after it has been removed
    /// from the reference list.
    /// </summary>
    private readonly Collection<Object3D> _ZoomZoneObjects;
    /// <summary>
    /// Collects objects whose HasJoint() is true; entries are only added.
    /// </summary>
    private readonly Collection<Object3D> _MovableObjects;
    private readonly Collection<Object3D> _LabelSurfaces;
    /// <summary>
    /// Write-only from outside; GetActiveZoomZone turns it into display text.
    /// </summary>
    private Object3D _ActiveZoomZone;
    
    #endregion Fields

    #region Properties

    internal Object3D ActiveZoomZone
    {
      set { _ActiveZoomZone = value; }
    }

    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "used by facade")]
    public Layer CurrentLayer { get; set; }

    /// <summary>
    /// Builds a fresh list on every read. An object that reports IsCheckable but does not implement
    /// ICheckable makes the cast throw InvalidCastException.
    /// </summary>
    public ObservableCollection<ICheckable> CheckableObjects
    {
      get
      {
        ObservableCollection<ICheckable> checkableReferences = new ObservableCollection<ICheckable>();
        foreach (Object3D referenceObject in _ReferenceObjects)
        {
          if (referenceObject.IsCheckable)
          {
            checkableReferences.Add((ICheckable)referenceObject);
          }
        }
        return checkableReferences;
      }
    }

    public Dictionary<Object3D, Object3D> DropZoneObjects
    {
      get { return _DropZonesObjects; }
    }


    public Collection<Object3D> LabelSurfaces
    {
      get { return _LabelSurfaces; }
    }

    public ObservableCollection<Visual3D> Model3DObjects
    {
      get { return _Model3DObjects; }
    }

    public Collection<Object3D> ReferenceObjects
    {
      get { return _ReferenceObjects; }
    }

    /// <summary>
    /// A new snapshot on each read, in reference order, holding only objects whose IsActivated is
    /// true.
    /// </summary>
    public Collection<Object3D> ActiveObjects
    {
      get
      {
        Collection<Object3D> activeObjects = new Collection<Object3D>();
        foreach (Object3D activeReferenceObject in _ReferenceObjects.Where(
          referenceObject => referenceObject.IsActivated))
        {
          activeObjects.Add(activeReferenceObject);
        }
        return activeObjects;
      }
    }

    /// <summary>
    /// Both this and HasDefaultLight test for a DefaultLights instance among the rendered visuals.
    /// </summary>
    public bool HasLights
    {
      get { return Model3DObjects.OfType<DefaultLights>().Any(); }
    }

    public bool HasDefaultLight
    {
      get
      {
        return Model3DObjects.OfType<DefaultLights>().Any();
      }
    }

    public MoveUpDownButton MoveUpDownButton { get; set; }

    /// <summary>
    /// Only zones whose key is activated are included; a value that is null or not IAssignable
    /// becomes null.
    /// </summary>
    public Dictionary<Object3D, IAssignable> ActiveDropZones
    {
      get
      {
        return GetDropZones(true);
      }
    }

    /// <summary>
    /// Keeps reference objects that implement IAssignable and report IsAssigned, in reference
    /// order.
    /// </summary>
    public Collection<IAssignable> AssignedObjects
    {
      get
      {
        Collection<IAssignable> assignedObjects = new Collection<IAssignable>();
        foreach (Object3D referenceObject in _ReferenceObjects)
        {
          IAssignable assignedInfo = referenceObject as IAssignable;
          if (assignedInfo != null && assignedInfo.IsAssigned)
          {
            assignedObjects.Add(assignedInfo);
          }
        }

        return assignedObjects;
      }
    }

    /// <summary>
    /// Keys are object names, so two zoom-selectable objects with the same name make Dictionary.Add
    /// throw ArgumentException.
    /// </summary>
    public Dictionary<string, Object3D> ZoomZoneDictionary
    {
      get
      {
        Dictionary<string, Object3D> zoneDictionary = new Dictionary<string, Object3D>();

        foreach (Object3D referenceObject in _ReferenceObjects)
        {
          if (referenceObject.IsSelectableForZoom)
          {
            zoneDictionary.Add(referenceObject.Name, referenceObject);
          }
        }
        return zoneDictionary;
      }
    }

    #endregion Properties

    #region Dynamic Properties

    /// <summary>
    /// Returns names in the order the zones were first registered, read from the zoom list rather
    /// than the current references.
    /// </summary>
    public Collection<string> ZoomZones
    {
      get
      {
        Collection<string> result = new Collection<string>();
        foreach (Object3D zoneObject in _ZoomZoneObjects)
        {
          result.Add(zoneObject.Name);
        }
        return result;
      }
    }

    /// <summary>
    /// Only visuals of type LightVisual3D are copied, in their current render order.
    /// </summary>
    public Collection<Visual3D> LightList
    {
      get
      {
        Collection<Visual3D> visual3Ds = new Collection<Visual3D>();
        foreach (LightVisual3D light in Model3DObjects.OfType<LightVisual3D>())
        {
          visual3Ds.Add(light);
        }

        return visual3Ds;
      } 
    }


    public Dictionary<Viewer3DSwitchType, bool> Viewer3DSwitchStates
    {
      get { return _Viewer3DSwitchStates; }
    }

    #endregion Dynamic Properties

    #region Methods

    /// <summary>
    /// Changes at most one label: the first GeneratedRectangleObject3D with that name whose state
    /// differs. Labels already in the requested state are skipped, so if two labels share a name
    /// and the first is already active, a call with true activates the second. A null or empty name
    /// does nothing.
    /// </summary>
    public void ChangeLabelSurfaceState(string labelName, bool isActive)
    {
      if (!string.IsNullOrEmpty(labelName))
      {
        foreach (Object3D label in _LabelSurfaces)
        {
          GeneratedRectangleObject3D labelObject = label as GeneratedRectangleObject3D;
          if (labelObject != null)
          {
            if (!labelObject.IsLabelStateActive.Equals(isActive))
            {
              if (labelObject.Name.Equals(labelName))
              {
                labelObject.IsLabelStateActive = isActive;
                break;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Values outside the enum are ignored because InitializeSwitches only seeded defined members.
    /// </summary>
    public void SetViewer3DSwitch(Viewer3DSwitchType switchType, bool switchState)
    {
      if (_Viewer3DSwitchStates.ContainsKey(switchType))
      {
        _Viewer3DSwitchStates[switchType] = switchState;
      }
    }

    /// <summary>
    /// Unknown switch types read as off rather than throwing.
    /// </summary>
    public bool GetViewer3DSwitch(Viewer3DSwitchType switchType)
    {
      return _Viewer3DSwitchStates.ContainsKey(switchType) && _Viewer3DSwitchStates[switchType];
    }

    /// <summary>
    /// Only the reference and render lists are emptied; drop zones, label surfaces, zoom zones and
    /// movable objects keep their entries.
    /// </summary>
    public void ClearContainer()
    {
      _ReferenceObjects.Clear();
      _Model3DObjects.Clear();
    }

    /// <summary>
    /// Rebuilds the render list in four groups while keeping the relative order inside each group.
    /// First come visuals that are neither ModelUIElement3D nor GeneratedLabelObject3D, then
    /// labels, then other ModelUIElement3D visuals, and last the drop zone visuals. Example:
    /// [dropZoneVisual, light, label] becomes [light, label, dropZoneVisual].
    /// </summary>
    public void SortModelObjects()
    {
      Collection<Visual3D> modelObjects = new Collection<Visual3D>();
      Collection<Visual3D> otherObjects = new Collection<Visual3D>();
      Collection<Visual3D> lightObjects = new Collection<Visual3D>();
      Collection<Visual3D> labelObjects = new Collection<Visual3D>();

      // Materialised once so that each Contains check does not rebuild the drop zone list.
      List<ModelUIElement3D> dropZoneVisuals = VisualDropZones().ToList();
      foreach (Visual3D object3D in _Model3DObjects)
      {
        ModelUIElement3D modelObject = object3D as ModelUIElement3D;
        if (modelObject != null)
        {
          if (dropZoneVisuals.Contains(modelObject))
          {
            modelObjects.Add(object3D);
          }
          else
          {
            otherObjects.Add(object3D);
          }
        }
        else
        {
          GeneratedLabelObject3D labelObject = object3D as GeneratedLabelObject3D;
          if (labelObject != null)
          {
            labelObjects.Add(labelObject);
          }
          else
          {
            lightObjects.Add(object3D);
          }
        }
      }

      // The list is cleared and refilled in place so that observers of the ObservableCollection
      // keep the same instance.
      _Model3DObjects.Clear();
      foreach (Visual3D light in lightObjects)
      {
        _Model3DObjects.Add(light);
      }

      foreach (Visual3D label in labelObjects)
      {
        _Model3DObjects.Add(label);
      }

      foreach (Visual3D other in otherObjects)
      {
        _Model3DObjects.Add(other);
      }

      foreach (Visual3D dropItems in modelObjects)
      {
        _Model3DObjects.Add(dropItems);
      }
    }

    /// <summary>
    /// Adds a raw visual without re-sorting; duplicates are skipped.
    /// </summary>
    public void AddToModelObjects(Visual3D visual3D)
    {
      if (!_Model3DObjects.Contains(visual3D))
      {
        _Model3DObjects.Add(visual3D);
      }
    }

    /// <summary>
    /// Linear search returning the first reference object whose name matches, or null when none
    /// does.
    /// </summary>
    public Object3D GetObject3DFromName(string objectName)
    {
      foreach (Object3D referenceObject in _ReferenceObjects)
      {
        if (referenceObject.Name.Equals(objectName))
        {
          return referenceObject;
        }
      }
      return null;
    }

    /// <summary>
    /// The ModelUIElement is used in place of the object whenever it exists. An entry that is
    /// already present is removed and appended again, and the sort then places it at the end of its
    /// group.
    /// </summary>
    public void AddToModelObjects(Object3D object3D )
    {
      if (object3D != null)
      {
        if (object3D.ModelUIElement != null)
        {
          if (_Model3DObjects.Contains(object3D.ModelUIElement))
          {
            _Model3DObjects.Remove(object3D.ModelUIElement);
            _Model3DObjects.Add(object3D.ModelUIElement);
          }
          else
          {
            _Model3DObjects.Add(object3D.ModelUIElement);
          }
        }
        else
        {
          if (_Model3DObjects.Contains(object3D))
          {
            _Model3DObjects.Remove(object3D);
            _Model3DObjects.Add(object3D);
          }
          else
          {
            _Model3DObjects.Add(object3D);
          }
        }

        SortModelObjects();
      }
    }

    /// <summary>
    /// When the object has a ModelUIElement, only that element is looked for, not the object
    /// itself.
    /// </summary>
    public void RemoveFromModelObjects(Object3D object3D)
    {
      if (object3D != null && object3D.ModelUIElement != null)
      {
        if (_Model3DObjects.Contains(object3D.ModelUIElement))
        {
          _Model3DObjects.Remove(object3D.ModelUIElement);
        }
      }
      else if (object3D != null && _Model3DObjects.Contains(object3D))
      {
        _Model3DObjects.Remove(object3D);
      }
    }

    /// <summary>
    /// Initially invisible objects are shown only when they are visible and isToDetail is true, and
    /// are removed in every other case. All other objects are shown exactly when IsVisible is true.
    /// Example: IsInitialInvisible = true, IsVisible = true, isToDetail = false gives removal.
    /// </summary>
    public void SetVisibilityToModelObject(Object3D referenceObject, bool isToDetail)
    {
      if (referenceObject != null)
      {
        if (referenceObject.IsInitialInvisible)
        {
          if (referenceObject.IsVisible)
          {
            if (isToDetail)
            {
              AddToModelObjects(referenceObject);
              return;
            }
          }
          RemoveFromModelObjects(referenceObject);
        }
        else
        {
          if (referenceObject.IsVisible)
          {
            AddToModelObjects(referenceObject);
            return;
          }
          RemoveFromModelObjects(referenceObject);
        }
      }
    }

    /// <summary>
    /// Each item is resolved by name, so only the first reference object with that name is removed.
    /// </summary>
    public void RemoveAssignedItems(Collection<IAssignable> assignedItems)
    {
      if (assignedItems != null)
      {
        foreach (IAssignable item in assignedItems)
        {
          RemoveVisualItem(item.Name);
        }
      }
    }

    public void RemoveVisualItem(string visualItemName)
    {
      Object3D findVisualItem = GetObject3DFromName(visualItemName);
      if (findVisualItem != null)
      {
        RemoveVisualItem(findVisualItem);
      }
    }

    /// <summary>
    /// Items are gathered first and removed after the loop, because changing ReferenceObjects while
    /// enumerating it throws InvalidOperationException.
    /// </summary>
    public void RemoveComponent(int componentNo)
    {
      List<Object3D> removeItems = new List<Object3D>();
      foreach (Object3D referenceObject in ReferenceObjects)
      {
        GeneratedCircularZone zoneObject = referenceObject as GeneratedCircularZone;
        if (zoneObject != null)
        {
          // For a circular zone of this component, the label surfaces named by the zone are queued
          // along with the zone.
          int AddId1 = zoneObject.AdditionalId1;
          if (AddId1.Equals(componentNo))
          {
            if (!string.IsNullOrEmpty(zoneObject.AssignedSecondLabelSurface))
            {
              Object3D secondLabelSurface =
                GetObject3DFromName(zoneObject.AssignedSecondLabelSurface);
              if (secondLabelSurface != null)
              {
                removeItems.Add(secondLabelSurface);
              }
            }
            if (!string.IsNullOrEmpty(zoneObject.AssignedFirstLabelSurface))
            {
              Object3D firstLabelSurface = GetObject3DFromName(zoneObject.AssignedFirstLabelSurface);
              if (firstLabelSurface != null)
              {
                removeItems.Add(firstLabelSurface);
              }
            }
            RemoveFromModelObjects(referenceObject);
            removeItems.Add(referenceObject);
          }
        }
        // A matching circular zone passes this check too and is queued a second time; the Contains
        // guard in the removal loop absorbs the duplicate.
        if (referenceObject.AdditionalId1.Equals(componentNo))
        {
          RemoveFromModelObjects(referenceObject);
          removeItems.Add(referenceObject);
        }
      }

      // Only ReferenceObjects and Model3DObjects are changed here, and from Model3DObjects only an
      // item's ModelUIElement is removed.
      foreach (Object3D removeItem in removeItems)
      {
        if (ReferenceObjects.Contains(removeItem))
        {
          ReferenceObjects.Remove(removeItem);
        }

        if (removeItem.ModelUIElement != null && Model3DObjects.Contains(removeItem.ModelUIElement))
        {
          Model3DObjects.Remove(removeItem.ModelUIElement);
        }
      }

    }

    /// <summary>
    /// Clears the object from every bookkeeping list except the zoom and movable lists. Any drop
    /// zone that had it assigned stays a drop zone but with a null value.
    /// </summary>
    public void RemoveVisualItem(Object3D visualItem)
    {
      if (visualItem != null)
      {
        if (visualItem.ModelUIElement != null)
        {
          if (_Model3DObjects.Contains(visualItem.ModelUIElement))
          {
            _Model3DObjects.Remove(visualItem.ModelUIElement);
          }
        }
        else if (_Model3DObjects.Contains(visualItem))
        {
          _Model3DObjects.Remove(visualItem);
        }

        if (_ReferenceObjects.Contains(visualItem))
        {
          _ReferenceObjects.Remove(visualItem);
        }

        if (_DropZonesObjects.ContainsKey(visualItem))
        {
          _DropZonesObjects.Remove(visualItem);
        }

        if (_LabelSurfaces.Contains(visualItem))
        {
          _LabelSurfaces.Remove(visualItem);
        }

        // Keys are collected first so that the dictionary is not written while it is being
        // enumerated.
        Collection<Object3D> removeTargetDropZoneItems = new Collection<Object3D>();
        foreach (KeyValuePair<Object3D, Object3D> keyValuePair in _DropZonesObjects)
        {
          if (keyValuePair.Value != null && keyValuePair.Value.Equals(visualItem))
          {
            removeTargetDropZoneItems.Add(keyValuePair.Key);
          }
        }

        foreach (Object3D removeTargetDropZoneItem in removeTargetDropZoneItems)
        {
          _DropZonesObjects[removeTargetDropZoneItem] = null;
        }
      }

    }

    /// <summary>
    /// True only if the object was not already registered. Flag-driven registration still runs
    /// again for an existing object.
    /// </summary>
    public bool AddReferenceObject(Object3D objectToAdd)
    {
      return AddReferenceObjects(new Collection<Object3D> { objectToAdd }) > 0;
    }
    
    /// <summary>
    /// Returns how many objects were newly added to the reference list; nulls and objects already
    /// present add 0. A null collection also returns 0.
    /// </summary>
    public int AddReferenceObjects(Collection<Object3D> referenceObjects)
    {
      if (referenceObjects != null)
      {
        int oldCount = _ReferenceObjects.Count;
        List<Object3D> sameDropZone = new List<Object3D>();

        foreach (Object3D referenceObject in referenceObjects)
        {
          if (referenceObject != null)
          {
            if (!_ReferenceObjects.Contains(referenceObject))
            {
              _ReferenceObjects.Add(referenceObject);
            }

            // A plain drop zone starts empty. A circular zone that names an assigned item is
            // remembered so that the item can be resolved once the whole batch is registered.
            if (referenceObject.IsSelectableAsDropZone && !referenceObject.IsSelectableForParent)
            {
              if (!_DropZonesObjects.ContainsKey(referenceObject))
              {
                GeneratedCircularZone zoneObject = referenceObject as GeneratedCircularZone;
                if (zoneObject != null && !string.IsNullOrEmpty(zoneObject.AssignedItemName))
                {
                  sameDropZone.Add(zoneObject);
                }

                _DropZonesObjects.Add(referenceObject, null);
              }
            }

            // Objects flagged both as drop zone and as selectable for parent are label surfaces,
            // but only if they are GeneratedRectangleObject3D.
            if (referenceObject.IsSelectableAsDropZone && referenceObject.IsSelectableForParent)
            {
              GeneratedRectangleObject3D labelObject = referenceObject as GeneratedRectangleObject3D;
              if (labelObject != null)
              {
                if (!_LabelSurfaces.Contains(labelObject))
                {
                  _LabelSurfaces.Add(labelObject);
                }
              }
            }

            if (referenceObject.IsSelectableForZoom)
            {
              if (!_ZoomZoneObjects.Contains(referenceObject))
              {
                _ZoomZoneObjects.Add(referenceObject);
              }
            }

            if (referenceObject.IsVisible)
            {
              if (referenceObject.ModelUIElement != null)
              {
                if (!_Model3DObjects.Contains(referenceObject.ModelUIElement))
                {
                  _Model3DObjects.Add(referenceObject.ModelUIElement);
                }
              }
              else
              {
                if (!_Model3DObjects.Contains(referenceObject))
                {
                  _Model3DObjects.Add(referenceObject);
                }
              }
            }

            // HasJoint is called on each non-null object, so it must be safe to call on every kind
            // of Object3D.
            if (referenceObject.HasJoint())
            {
              if (!_MovableObjects.Contains(referenceObject))
              {
                _MovableObjects.Add(referenceObject);
              }
            }
          }
        }

        // Resolved in a second pass, so the assigned item may come later in the same batch.
        // Example: batch [zone Z naming "A", object A] gives Z → A, whereas resolving during the
        // first loop would have found nothing. Unknown names map to null.
        foreach (Object3D sameDropZoneObject3D in sameDropZone)
        {
          GeneratedCircularZone zoneObject = sameDropZoneObject3D as GeneratedCircularZone;
          if (zoneObject != null)
          {
            _DropZonesObjects[sameDropZoneObject3D] = GetObject3DFromName(zoneObject.AssignedItemName);
          }
        }
        return _ReferenceObjects.Count - oldCount;
      }

      return 0;
    }

    /// <summary>
    /// A non-zero AdditionalId1 wins as invariant-culture digits, for example 12 gives "12".
    /// Otherwise the last part of the name is used, falling back to the full name when that part is
    /// empty. With no active zone, or a null name, the result is an empty string.
    /// </summary>
    public string GetActiveZoomZone
    {
      get
      {
        string zoneInfo = string.Empty;

        if(_ActiveZoomZone != null)
        {
          if (!_ActiveZoomZone.AdditionalId1.Equals(0))
          {
            zoneInfo = _ActiveZoomZone.AdditionalId1.ToString(CultureInfo.InvariantCulture);
          }

          else
          {
            if (_ActiveZoomZone.Name != null)
            {
              zoneInfo = NamingHelper.GetLastPartOfText(_ActiveZoomZone.Name);
              if (string.IsNullOrEmpty(zoneInfo))
              {
                return _ActiveZoomZone.Name;
              }
            }
          }
        }  
        return zoneInfo;
      }
    }

    #endregion Methods

    #region SuppressMessages

    /// <summary>
    /// A shallow copy: a new list that holds the same Object3D instances.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
    public Collection<Object3D> GetActiveObjectsClone()
    {
      return GetCollectionObjectClone(ActiveObjects);
    }

    /// <summary>
    /// A new dictionary built from the active drop zones; the keys and values are the same
    /// instances.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
    public Dictionary<Object3D, IAssignable> GetActiveDropZonesClone()
    {
      return GetDictionaryObjectClone(ActiveDropZones);
    }
    #endregion SuppressMessages

    /// <summary>
    /// Returns the first IAssignable whose Name equals compareName, or null.
    /// </summary>
    public IAssignable GetAssignedInfoFromReferenceObjects(string compareName)
    {
      foreach (Object3D referenceObject in _ReferenceObjects)
      {
        IAssignable assignedInfo = referenceObject as IAssignable;
        if (assignedInfo != null)
        {
          if (assignedInfo.Name.Equals(compareName))
          {
            return assignedInfo;
          }
        }
      }

      return null;
    }

    private static Collection<Object3D> GetCollectionObjectClone(IEnumerable<Object3D> collectionObject)
    {
      Collection<Object3D> clone = new Collection<Object3D>();

      foreach (Object3D o in collectionObject)
        {
          clone.Add(o);
        }

      return clone;
    }

    /// <summary>
    /// With isActive true, only drop zones whose key is activated are kept. Values that are not
    /// IAssignable, or that are null, come out as null.
    /// </summary>
    private Dictionary<Object3D, IAssignable> GetDropZones(bool isActive)
    {
      Dictionary<Object3D, IAssignable> dropZones = new Dictionary<Object3D, IAssignable>();
      foreach (KeyValuePair<Object3D, Object3D> keyValuePair in _DropZonesObjects)
      {
        if (isActive)
        {
          if (keyValuePair.Key.IsActivated)
          {
            dropZones.Add(keyValuePair.Key, keyValuePair.Value as IAssignable);
          }
        }

        else
        {
          dropZones.Add(keyValuePair.Key, keyValuePair.Value as IAssignable);
        }
      }

      return dropZones;
    }

    /// <summary>
    /// Drop zones without a ModelUIElement have no entry here, so SortModelObjects treats those
    /// zones as ordinary visuals.
    /// </summary>
    private IEnumerable<ModelUIElement3D> VisualDropZones()
    {
      Collection<ModelUIElement3D> dropZoneVisuals = new Collection<ModelUIElement3D>();
      foreach (Object3D dropZone in _DropZonesObjects.Keys)
      {
        if (dropZone.ModelUIElement != null)
        {
          dropZoneVisuals.Add(dropZone.ModelUIElement);
        }
      }
      return dropZoneVisuals;
    }

    private static Dictionary<Object3D, IAssignable> GetDictionaryObjectClone(Dictionary<Object3D, IAssignable> collectionObject)
    {
      Dictionary<Object3D, IAssignable> clone = new Dictionary<Object3D, IAssignable>();

      foreach (KeyValuePair<Object3D, IAssignable> o in collectionObject)
      {
        clone.Add(o.Key, o.Value);
      }

      return clone;
    }
    
    /// <summary>
    /// Reflects over all defined members of Viewer3DSwitchType so that each starts as false.
    /// </summary>
    private static Dictionary<Viewer3DSwitchType, bool> InitializeSwitches()
    {
      Dictionary<Viewer3DSwitchType, bool> switchStates = new Dictionary<Viewer3DSwitchType, bool>();
      foreach (Viewer3DSwitchType item in typeof(Viewer3DSwitchType).GetEnumValues())
      {
        switchStates.Add(item, false);
      }

      return switchStates;
    }

  }
}
