using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using MiveTra.Base.Logging;
using MiveTra.Base.UI.Graphics.Content3D.Enums;
using MiveTra.Base.UI.Graphics.Content3D.Helper;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Extensions.Lib3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Material;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.ButtonCreation;
using MiveTra.Base.UI.Graphics.Viewer3D.Camera;
using MiveTra.Base.UI.Graphics.Viewer3D.Enums;
using MiveTra.Base.UI.Graphics.Viewer3D.Globals;
using MiveTra.Base.UI.Graphics.Viewer3D.Helper;
using MiveTra.Base.UI.Graphics.Viewer3D.Mapper;
using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ControlContent
{
  /// <summary>
  /// The <see cref="Viewer3DContent"/>class provides all functionality to
  /// display and interact with 3D models in an instance of the
  /// <see cref="Viewer3D"/> class.
  /// </summary>
  public class Viewer3DContent : IDisposable, IViewer3DContent
  {
    #region Static Fields

    /// <summary>
    /// Orientation, AppContext, AnimationTimeInMilliseconds, the working camera and the global
    /// search paths live in static helpers. Their values are shared by every instance in the
    /// process.
    /// </summary>
    private static readonly ILogger _Logger =
      LogManager.GetLogger(typeof(Viewer3DContent));

    #endregion Static Fields

    #region Instance Fields

    private readonly RelayCommand _ActiveObjectCommand;
    private double _AnimationTimeInMilliseconds;
    private readonly Collection<string> _Component3DSearchPaths;
    private bool _IsLabelSwitched;
    private readonly ModelToVisualObjectMapper _ModelToVisualObjectMapper;
    private double _SelectionZoneHeight;
    private View2DDirectionType _StartDirectionView2D;
    private readonly Viewer3DViewButtonWorker _ViewButtonWorker;
    private readonly Viewer3DContentWorker _Viewer3DContentWorker;
    private readonly VisualObjectContainer _VisualObjectContainer;
    private readonly RelayCommand _ZoomObjectsCommand;

    #endregion Instance Fields

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="T:Viewer3DContent"/> class.
    /// </summary>
    /// <param name="object3DGenerators">
    /// Collection of <see cref="Object3DGeneratorBase"/> objects to generate
    /// 3D Object and visualize it.
    /// </param>
    public Viewer3DContent(Collection<Object3DGeneratorBase> object3DGenerators)
    {
      // Caller generators are placed ahead of the defaults. Null or an empty collection leaves
      // only the defaults, and duplicates are not removed.
      var object3DGeneratorList = new Collection<Object3DGeneratorBase>();

      if ((object3DGenerators != null) && (object3DGenerators.Count > 0))
      {
        object3DGeneratorList.AddRange(object3DGenerators);
      }

      object3DGeneratorList.AddRange(GetDefaultObject3DGenerators());

      _ActiveObjectCommand = new RelayCommand(SetActiveObject);
      _ZoomObjectsCommand = new RelayCommand(SetZoomObjects);

      _ModelToVisualObjectMapper = new ModelToVisualObjectMapper(object3DGeneratorList,
                                                                 _ActiveObjectCommand,
                                                                 _ZoomObjectsCommand);

      _Component3DSearchPaths = new Collection<string>();

      // The container and the view button worker must exist before the property assignments below,
      // since every one of those setters writes through them.
      _VisualObjectContainer = new VisualObjectContainer();
      _Viewer3DContentWorker = new Viewer3DContentWorker();
      _ViewButtonWorker = new Viewer3DViewButtonWorker();

      ShowCoordinateOriginSymbol
        = ConfigHelper.GetViewer3DConfig().ShowCoordinateOriginSymbol;

      // This setter also regenerates the view buttons and, when true, clears ShowNoViewButtons.
      ShowAllViewButtons
        = ConfigHelper.GetViewer3DConfig().ShowAllViewButtonsDefault;

      ShowCoordinateSystem
        = ConfigHelper.GetViewer3DConfig().ShowCoordinateSystemDefault;

      // A false value from the config also hides the view cube through this setter.
      IsRotationEnabled
        = ConfigHelper.GetViewer3DConfig().IsRotationEnabledDefault;

      DeactivateAfterDrop
        = ConfigHelper.GetViewer3DConfig().DeactivateAfterDropDefault;

      // This writes the shared CameraContainer value, so constructing another instance resets the
      // animation time for all of them.
      AnimationTimeInMilliseconds
        = ConfigHelper.GetViewer3DConfig().Camera.AnimationTimeInMilliseconds;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="T:Viewer3DContent"/> class.
    /// </summary>
    public Viewer3DContent()
      : this(new Collection<Object3DGeneratorBase>())
    { }

    #endregion Constructors

    #region Destructors

    /// <summary>
    /// Finalizes an instance of the <see cref="T:Viewer3DContent"/> class.
    /// </summary>
    ~Viewer3DContent()
    {
      Dispose(false);
    }

    #endregion Destructors

    #region Public Events

    /// <summary>
    /// <see cref="EventHandler"/> for issue if MoveUpDownButton is activated
    /// by the user.
    /// </summary>
    public event EventHandler MoveUpDownButtonIsActivated;

    /// <summary>
    /// <see cref="EventHandler"/> for issue if SelectedForDrop is activated by
    /// the user.
    /// </summary>
    public event EventHandler SelectedForDropIsActivated;

    /// <summary>
    /// <see cref="EventHandler"/> for issue if SelectedForZoom is activated by
    /// the user.
    /// </summary>
    public event EventHandler SelectedForZoomIsActivated;

    /// <summary>
    /// <see cref="EventHandler"/> for issues if ZoomExtents is activated by
    /// the user.
    /// </summary>
    public event EventHandler ZoomExtentsIsActivated;

    /// <summary>
    /// <see cref="EventHandler"/> for issue if RemoveDropObject is activated by
    /// the user.
    /// </summary>
    public event EventHandler RemoveDropObjectIsActivated;

    #endregion Public Events

    #region Public Properties

    /// <summary>
    /// Gets the <see cref="ObservableCollection{T}"/> of
    /// <see cref="ICheckable"/> objects which could be used to feed a list box
    /// with <see cref="System.Windows.Controls.CheckBox"/> to show, hide
    /// objects in a GUI.
    /// </summary>
    public ObservableCollection<ICheckable> CheckableObjects
    {
      get { return VisualObjectContainer.CheckableObjects; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether rotation is enabled (true) or disabled (false).
    /// </summary>
    public bool IsRotationEnabled
    {
      get
      {
        return
          VisualObjectContainer.GetViewer3DSwitch(
            Viewer3DSwitchType.IsRotationEnabled);
      }

      set
      {
        VisualObjectContainer.SetViewer3DSwitch(
          Viewer3DSwitchType.IsRotationEnabled,
          value);

        // Rotation off forces the view cube off. Together with the ShowViewCube setter this keeps
        // the rule that a visible cube implies rotation is enabled. Neither setter calls back into
        // the other for the value it sets, so the pair cannot recurse.
        if (value == false)
        {
          ShowViewCube = false;
        }
      }
    }

    /// <summary>
    /// Gets the <see cref="Visual3D"/> objects of the viewer as
    /// <see cref="ObservableCollection{T}"/> to add or remove objects
    /// from GUI.
    /// </summary>
    public ObservableCollection<Visual3D> Model3DObjects
    {
      get { return VisualObjectContainer.Model3DObjects; }
    }

    /// <summary>
    /// Gets or sets the <see cref="MoveUpDownButton"/> to display the buttons for
    /// moving up or down the actual active object.
    /// </summary>
    public MoveUpDownButton MoveUpDownButton
    {
      get { return VisualObjectContainer.MoveUpDownButton; }
      set
      {
        VisualObjectContainer.MoveUpDownButton = value;
        // The event fires on every assignment, even when the same button is set again, with
        // PropertyChangedEventArgs naming the property.
        OnMoveUpDown(new PropertyChangedEventArgs("MoveUpDownButton"));
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the coordinate system is viewable (true)
    /// or hidden (false).
    /// </summary>
    public bool ShowCoordinateSystem
    {
      get
      {
        return
          VisualObjectContainer.GetViewer3DSwitch(
            Viewer3DSwitchType.ShowCoordinateSystem);
      }

      set
      {
        VisualObjectContainer.SetViewer3DSwitch(
          Viewer3DSwitchType.ShowCoordinateSystem,
          value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the cube for rotation view is viewable (true)
    /// or hidden (false).
    /// </summary>
    public bool ShowViewCube
    {
      get
      {
        return
          VisualObjectContainer.GetViewer3DSwitch(
            Viewer3DSwitchType.ShowViewCube);
      }

      set
      {
        VisualObjectContainer.SetViewer3DSwitch(
          Viewer3DSwitchType.ShowViewCube,
          value);

        // A visible view cube needs rotation, so showing it turns rotation on.
        if (value)
        {
          IsRotationEnabled = true;
        }
      }
    }

    /// <summary>
    /// Raises the move up down event.
    /// </summary>
    /// <param name="e">The EventArgs.</param>
    protected virtual void OnMoveUpDown(EventArgs e)
    {
      if (MoveUpDownButtonIsActivated != null)
      {
        MoveUpDownButtonIsActivated(this, e);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether there is defined a deactivation after dragging a
    /// component over the viewer or not.
    /// </summary>
    public bool DeactivateAfterDrop
    {
      get
      {
        return
          VisualObjectContainer.GetViewer3DSwitch(
            Viewer3DSwitchType.DeactivateAfterDrop);
      }

      set
      {
        VisualObjectContainer.SetViewer3DSwitch(
          Viewer3DSwitchType.DeactivateAfterDrop,
          value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether fading in the 3D viewport is viewable
    /// (true) or hidden (false).
    /// </summary>
    public bool IsFadingActive
    {
      get
      {
        return
          VisualObjectContainer.GetViewer3DSwitch(
            Viewer3DSwitchType.IsFadingActive);
      }

      set
      {
        VisualObjectContainer.SetViewer3DSwitch(
          Viewer3DSwitchType.IsFadingActive,
          value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether units that may be added as object
    /// and fit to a specific place.
    /// </summary>
    public bool IsSelectedForDrop
    {
      get
      {
        return
          VisualObjectContainer.GetViewer3DSwitch(
            Viewer3DSwitchType.IsSelectedForDrop);
      }

      set
      {
        VisualObjectContainer.SetViewer3DSwitch(
          Viewer3DSwitchType.IsSelectedForDrop,
          value);

        // SelectedForDropIsActivated is raised on every assignment, including false and unchanged
        // values.
        OnSelectedForDrop(new PropertyChangedEventArgs("IsSelectedForDrop"));
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether there is defined an active object
    /// for zooming or not.
    /// </summary>
    public bool IsSelectedForZoom
    {
      get
      {
        return
          VisualObjectContainer.GetViewer3DSwitch(
            Viewer3DSwitchType.IsSelectedForZoom);
      }

      set
      {
        VisualObjectContainer.SetViewer3DSwitch(
          Viewer3DSwitchType.IsSelectedForZoom,
          value);

        // SelectedForZoomIsActivated is raised on every assignment, including false and unchanged
        // values.
        OnSelectedForZoom(new PropertyChangedEventArgs("IsSelectedForZoom"));
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether units that are not required to
    /// set to invisible in the selection view or set to background.
    /// </summary>
    public bool SetFadeToInvisibility
    {
      get
      {
        return
          VisualObjectContainer.GetViewer3DSwitch(
            Viewer3DSwitchType.SetFadeToInvisibility);
      }

      set
      {
        VisualObjectContainer.SetViewer3DSwitch(
          Viewer3DSwitchType.SetFadeToInvisibility,
          value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the coordinate origin symbol is viewable (true)
    /// or hidden (false).
    /// </summary>
    /// <remarks>This <see cref="Object3D"/> is the only one which cannot be
    /// set to an unvisible state. But it is possible to set
    ///  this one to the lowest order accuracy.
    /// </remarks>
    public bool ShowCoordinateOriginSymbol
    {
      get
      {
        return
          VisualObjectContainer.GetViewer3DSwitch(
            Viewer3DSwitchType.ShowCoordinateOriginSymbol);
      }

      set
      {
        VisualObjectContainer.SetViewer3DSwitch(
          Viewer3DSwitchType.ShowCoordinateOriginSymbol,
          value);
      }
    }

    /// <summary>
    /// Gets or sets a value concern the components orientation in relation to the ground plane.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public Coordinate3D Orientation
    {
      get { return TransformationHelper.Orientation; }
      set { TransformationHelper.Orientation = value; }
    }

    /// <summary>
    /// Gets or sets a value concern the duration time for animated moves and rotations.
    /// </summary>
    public double AnimationTimeInMilliseconds
    {
      get
      {
        // The backing field is refreshed from the shared CameraContainer on every read, so it
        // reflects changes made through other instances.
        _AnimationTimeInMilliseconds
          = CameraContainer.AnimationTimeInMilliseconds;

        return _AnimationTimeInMilliseconds;
      }

      set
      {
        _AnimationTimeInMilliseconds = value;

        CameraContainer.AnimationTimeInMilliseconds
          = _AnimationTimeInMilliseconds;
      }
    }

    /// <summary>
    /// Returns if a component with the specified number is added to the
    /// viewer model objects for visualization.
    /// </summary>
    /// <param name="componentNo">The component no.</param>
    /// <returns>
    /// A Boolean that is true if the first component within the container has the
    /// specified value, false if not.
    /// </returns>
    public bool IsComponentExisting(int componentNo)
    {
      return _Viewer3DContentWorker.IsComponentExisting(componentNo, VisualObjectContainer);
    }

    /// <summary>
    /// Gets or sets a value concerning the allowance of showing popup dialog
    /// for some <see cref="Object3D"/> items.
    /// </summary>
    public bool AllowPopupStayOpen
    {
      get
      {
        return
          VisualObjectContainer.GetViewer3DSwitch(
            Viewer3DSwitchType.AllowPopupStayOpen);
      }

      set
      {
        VisualObjectContainer.SetViewer3DSwitch(
          Viewer3DSwitchType.AllowPopupStayOpen,
          value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the zoom extents will be fired after
    /// a popup for display the content of some <see cref="Object3D"/> items
    /// will be clicked.
    /// </summary>
    /// <value>
    /// <c>true</c> if zoom extents will be fired as default; otherwise, <c>false</c>.
    /// </value>
    public bool IsZoomExtentsAfterPopupClick
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.IsZoomExtentsAfterPopupClick);
      }

      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.IsZoomExtentsAfterPopupClick, value);

        // The switch is stored first and then applied to the worker.
        _ViewButtonWorker.SetZoomExtentsAfterPopupClick(value);
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether only the 2D view is requested.
    /// </summary>
    /// <value><c>true</c> if only the 2D view should be visible; otherwise, <c>false</c>.</value>
    public bool Show2DViewOnly
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.Show2DViewOnly);
      }

      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.Show2DViewOnly, value);

        // These three are turned off for either value; only true also switches to the 2D view.
        // Turning rotation off also hides the view cube.
        ShowCoordinateSystem = false;

        IsRotationEnabled = false;

        ShowAllViewButtons = false;

        if (value)
        {
          _ViewButtonWorker.Show2DView();
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether all view buttons are visible.
    /// </summary>
    /// <value>
    /// <c>true</c> if all view buttons will be viewable; otherwise, <c>false</c>.
    /// </value>
    public bool ShowAllViewButtons
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.ShowAllViewButtons);
      }

      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.ShowAllViewButtons, value);

        // GenerateAllViewButtons takes the opposite flag. For example, ShowAllViewButtons = true
        // calls GenerateAllViewButtons(false), the same call that ShowNoViewButtons = false makes.
        bool inverseValue = value == false;
        _ViewButtonWorker.GenerateAllViewButtons(inverseValue);

        // Only the true branch calls ShowNoViewButtons, and with false, which does not call back
        // here, so the pair cannot recurse.
        if (value)
        {
          ShowNoViewButtons = false;
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether no view buttons are visible.
    /// </summary>
    /// <value>
    /// <c>true</c> if no view buttons will be viewable; otherwise, <c>false</c>.
    /// </value>
    public bool ShowNoViewButtons
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.ShowNoViewButtons);
      }

      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.ShowNoViewButtons, value);

        _ViewButtonWorker.GenerateAllViewButtons(value);

        // Hiding all buttons also clears ShowAllViewButtons, so after either setter the two
        // switches are never both true.
        if (value)
        {
          _ViewButtonWorker.SetViewButtonSwitch(
            ViewButtonSwitchType.ShowAllViewButtons, false);
          ShowAllViewButtons = false;
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the view button back is viewable.
    /// </summary>
    /// <value>
    /// <c>true</c> if view button back is viewable; otherwise, <c>false</c>.
    /// </value>
    public bool ShowViewButtonBack
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.ShowViewButtonBack);
      }

      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.ShowViewButtonBack, value);

        // Each per-button setter stores its switch and then shows or hides just that button.
        // ShowAllViewButtons and ShowNoViewButtons are left as they are.
        if (value)
        {
          _ViewButtonWorker.ShowViewButton(ButtonType.ViewBack);
        }
        else
        {
          _ViewButtonWorker.HideViewButton(ButtonType.ViewBack);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the view button bottom is viewable.
    /// </summary>
    /// <value>
    /// <c>true</c> if view button bottom is viewable; otherwise, <c>false</c>.
    /// </value>
    public bool ShowViewButtonBottom
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.ShowViewButtonBottom);
      }

      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.ShowViewButtonBottom, value);

        if (value)
        {
          _ViewButtonWorker.ShowViewButton(ButtonType.ViewBottom);
        }
        else
        {
          _ViewButtonWorker.HideViewButton(ButtonType.ViewBottom);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the view button default is viewable.
    /// </summary>
    /// <value>
    /// <c>true</c> if view button default is viewable; otherwise, <c>false</c>.
    /// </value>
    public bool ShowViewButtonDefault
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.ShowViewButtonDefault);
      }
      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.ShowViewButtonDefault, value);

        if (value)
        {
          _ViewButtonWorker.ShowViewButton(ButtonType.ViewDefault);
        }
        else
        {
          _ViewButtonWorker.HideViewButton(ButtonType.ViewDefault);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the view button front is viewable.
    /// </summary>
    /// <value>
    /// <c>true</c> if view button front is viewable; otherwise, <c>false</c>.
    /// </value>
    public bool ShowViewButtonFront
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.ShowViewButtonFront);
      }

      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.ShowViewButtonFront, value);

        if (value)
        {
          _ViewButtonWorker.ShowViewButton(ButtonType.ViewFront);
        }
        else
        {
          _ViewButtonWorker.HideViewButton(ButtonType.ViewFront);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the view button iso northeast is viewable.
    /// </summary>
    /// <value>
    /// <c>true</c> if view button iso northeast is viewable; otherwise, <c>false</c>.
    /// </value>
    public bool ShowViewButtonIsoNortheast
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.ShowViewButtonIsoNortheast);
      }

      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.ShowViewButtonIsoNortheast, value);

        if (value)
        {
          _ViewButtonWorker.ShowViewButton(ButtonType.ViewIsoNortheast);
        }
        else
        {
          _ViewButtonWorker.HideViewButton(ButtonType.ViewIsoNortheast);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the view button iso northwest is viewable.
    /// </summary>
    /// <value>
    /// <c>true</c> if view button iso northwest is viewable; otherwise, <c>false</c>.
    /// </value>
    public bool ShowViewButtonIsoNorthwest
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.ShowViewButtonIsoNorthwest);
      }

      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.ShowViewButtonIsoNorthwest, value);

        if (value)
        {
          _ViewButtonWorker.ShowViewButton(ButtonType.ViewIsoNorthwest);
        }
        else
        {
          _ViewButtonWorker.HideViewButton(ButtonType.ViewIsoNorthwest);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the view button iso southeast is viewable.
    /// </summary>
    /// <value>
    /// <c>true</c> if view button iso southeast is viewable; otherwise, <c>false</c>.
    /// </value>
    public bool ShowViewButtonIsoSoutheast
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.ShowViewButtonIsoSoutheast);
      }

      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.ShowViewButtonIsoSoutheast, value);

        if (value)
        {
          _ViewButtonWorker.ShowViewButton(ButtonType.ViewIsoSoutheast);
        }
        else
        {
          _ViewButtonWorker.HideViewButton(ButtonType.ViewIsoSoutheast);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the view button iso southwest is viewable.
    /// </summary>
    /// <value>
    /// <c>true</c> if view button iso southwest is viewable; otherwise, <c>false</c>.
    /// </value>
    public bool ShowViewButtonIsoSouthwest
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.ShowViewButtonIsoSouthwest);
      }
      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.ShowViewButtonIsoSouthwest, value);

        if (value)
        {
          _ViewButtonWorker.ShowViewButton(ButtonType.ViewIsoSouthwest);
        }
        else
        {
          _ViewButtonWorker.HideViewButton(ButtonType.ViewIsoSouthwest);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the view button left is viewable.
    /// </summary>
    /// <value>
    /// <c>true</c> if view button left is viewable; otherwise, <c>false</c>.
    /// </value>
    public bool ShowViewButtonLeft
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.ShowViewButtonLeft);
      }

      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.ShowViewButtonLeft, value);

        if (value)
        {
          _ViewButtonWorker.ShowViewButton(ButtonType.ViewLeft);
        }
        else
        {
          _ViewButtonWorker.HideViewButton(ButtonType.ViewLeft);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the view button right is viewable.
    /// </summary>
    /// <value>
    /// <c>true</c> if view button right is viewable; otherwise, <c>false</c>.
    /// </value>
    public bool ShowViewButtonRight
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.ShowViewButtonRight);
      }

      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.ShowViewButtonRight, value);

        if (value)
        {
          _ViewButtonWorker.ShowViewButton(ButtonType.ViewRight);
        }
        else
        {
          _ViewButtonWorker.HideViewButton(ButtonType.ViewRight);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the view button rotate is viewable.
    /// </summary>
    /// <value>
    /// <c>true</c> if view button rotate is viewable; otherwise, <c>false</c>.
    /// </value>
    public bool ShowViewButtonRotate
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.ShowViewButtonRotate);
      }

      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.ShowViewButtonRotate, value);

        if (value)
        {
          _ViewButtonWorker.ShowViewButton(ButtonType.ViewRotate);
        }
        else
        {
          _ViewButtonWorker.HideViewButton(ButtonType.ViewRotate);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the view button top is viewable.
    /// </summary>
    /// <value>
    /// <c>true</c> if view button top is viewable; otherwise, <c>false</c>.
    /// </value>
    public bool ShowViewButtonTop
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.ShowViewButtonTop);
      }

      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.ShowViewButtonTop, value);

        if (value)
        {
          _ViewButtonWorker.ShowViewButton(ButtonType.ViewTop);
        }
        else
        {
          _ViewButtonWorker.HideViewButton(ButtonType.ViewTop);
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the zoom extents button is viewable.
    /// </summary>
    /// <value>
    /// <c>true</c> if the zoom extents button is viewable; otherwise, <c>false</c>.
    /// </value>
    public bool ShowZoomButtonExtents
    {
      get
      {
        return
          _ViewButtonWorker.GetViewButtonSwitch(
            ViewButtonSwitchType.ShowZoomButtonExtents);
      }

      set
      {
        _ViewButtonWorker.SetViewButtonSwitch(
          ViewButtonSwitchType.ShowZoomButtonExtents, value);

        if (value)
        {
          _ViewButtonWorker.ShowViewButton(ButtonType.ViewZoomExtents);
        }
        else
        {
          _ViewButtonWorker.HideViewButton(ButtonType.ViewZoomExtents);
        }
      }
    }

    /// <summary>
    /// Gets a dictionary with <see cref="ViewButton"/> objects as values  and the
    /// class name of the corresponding button command as keys.
    /// </summary>
    /// <value>A dictionary with view buttons and the class names of their commands.</value>
    public Dictionary<string, ViewButton> ViewButtonsByName
    {
      get { return _ViewButtonWorker.GetDefaultViewButtonsByName(); }
    }

    /// <summary>
    /// Gets a dictionary with <see cref="ViewButton"/> objects as values  and the
    /// type of the button command.
    /// </summary>
    /// <value>A dictionary with view buttons and the type of their commands.</value>
    public Dictionary<string, ViewButton> ViewButtonsByType
    {
      get { return _ViewButtonWorker.GetDefaultViewButtonsByType(); }
    }

    #endregion Public Properties

    #region Public Accessors

    /// <summary>
    /// Gets <see cref="RelayCommand"/> for object activation.
    /// </summary>
    public RelayCommand ActiveObjectCommand
    {
      get { return _ActiveObjectCommand; }
    }

    /// <summary>
    /// Gets <see cref="RelayCommand"/> for zooming in or out to objects.
    /// </summary>
    public RelayCommand ZoomObjectsCommand
    {
      get { return _ZoomObjectsCommand; }
    }

    /// <summary>
    /// Gets the <see cref="ModelToVisualObjectMapper"/> to map 3D models to
    /// <see cref="Object3D"/> objects for visualization.
    /// </summary>
    public ModelToVisualObjectMapper ModelToVisualObjectMapper
    {
      get { return _ModelToVisualObjectMapper; }
    }

    #endregion Public Accessors

    #region Container Properties

    /// <summary>
    /// Gets the actual active drop zone.
    /// </summary>
    public KeyValuePair<Object3D, IAssignable> ActiveDropZone
    {
      get
      {
        // Last() throws InvalidOperationException when no drop zone is active. The entry returned
        // is the last one in the dictionary's enumeration order.
        return VisualObjectContainer.ActiveDropZones.Last();
      }
    }

    /// <summary>
    /// Gets the actual active drop zones.
    /// </summary>
    public Dictionary<Object3D, IAssignable> ActiveDropZones
    {
      get
      {
        return VisualObjectContainer.ActiveDropZones;
      }
    }

    /// <summary>
    /// Gets the name of the active zoom zone.
    /// </summary>
    public string ActiveZoomZone
    {
      get { return VisualObjectContainer.GetActiveZoomZone; }
    }

    /// <summary>
    /// Gets or sets the application context.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "used as facade")]
    public AppContextType AppContext
    {
      get { return FileNameHelper.AppContext; }
      set { FileNameHelper.AppContext = value; }
    }

    /// <summary>
    /// Gets the paths to load Component3D objects from files.
    /// </summary>
    public Collection<string> GetComponent3DSearchPaths
    {
      // This returns the collection itself. Paths added to it directly skip the duplicate check
      // and do not reach FileNameHelper.
      get { return _Component3DSearchPaths; }
    }

    /// <summary>
    /// Gets the height of the selection zone in <see cref="Meter"/>.
    /// </summary>
    public double SelectionZoneHeight
    {
      // This is only updated when a Component3DGroup is added outside undo content, and it stays 0
      // until then.
      get { return _SelectionZoneHeight; }
    }

    /// <summary>
    /// Gets the start direction of the 2D view.
    /// </summary>
    /// <value>The start direction of the 2D view.</value>
    public View2DDirectionType StartDirectionView2D
    {
      // This keeps its default value until a Component3DGroup is added outside undo content.
      get { return _StartDirectionView2D; }
    }

    /// <summary>
    /// Gets a collection of the names of the Zoom zones.
    /// </summary>
    public Collection<string> ZoomZones
    {
      get { return VisualObjectContainer.ZoomZones; }
    }

    /// <summary>
    /// Gets the <see cref="VisualObjectContainer"/> which contains all visual objects to display.
    /// </summary>
    public VisualObjectContainer VisualObjectContainer
    {
      get { return _VisualObjectContainer; }
    }

    #endregion Container Properties

    #region Public Methods And Operators

    /// <summary>
    /// Activates the zoom extents.
    /// </summary>
    public void ActivateZoomExtents()
    {
      // Fading is undone and the zoom zone cleared before the event, so handlers already see the
      // container in its full view state.
      _Viewer3DContentWorker.FadeObjects(false, VisualObjectContainer);
      VisualObjectContainer.ActiveZoomZone = null;
      // False marks this full reset; zone-triggered raises pass true.
      OnZoomExtents(new ZoomExtentsEventArgs(false));
    }

    /// <summary>
    /// Activate drop zones and give them a label with the specific id1.id2
    /// format.
    /// </summary>
    /// <param name="id1">The id1.</param>
    /// <param name="id2">The id2.</param>
    public void ActivateDropZone(int id1, int id2)
    {
      // Activation and deactivation share one worker call and differ only in the last flag.
      _Viewer3DContentWorker.ActivateDropZone(id1, id2, _VisualObjectContainer, true);
    }

    /// <summary>
    /// Deactivates the drop zone.
    /// </summary>
    /// <param name="id1">The id1.</param>
    /// <param name="id2">The id2.</param>
    public void DeactivateDropZone(int id1, int id2)
    {
      _Viewer3DContentWorker.ActivateDropZone(id1, id2, _VisualObjectContainer, false);
    }

    /// <summary>
    /// Adds the specified component by use of his path to the viewer model objects
    /// for visualization.
    /// </summary>
    /// <param name="component3D">A component of the type <see cref="Component3DBase"/>.</param>
    /// <returns>
    /// A collection with component names which file not exists.
    /// </returns>
    public Collection<string> AddComponent3DGroup(Component3DBase component3D)
    {
      return AddComponent3DGroup(component3D, Content3DType.Undefined);
    }

    /// <summary>
    /// Adds the specified component by use of his path to the viewer model objects
    /// for visualization.
    /// </summary>
    /// <param name="component3D">A component of the type <see cref="Component3DBase"/>.</param>
    /// <param name="componentType">Type of the component.</param>
    /// <returns>
    /// A collection with component names which file not exists.
    /// </returns>
    public Collection<string> AddComponent3DGroup(Component3DBase component3D,
                                                  Content3DType componentType)
    {
      // Null is logged and yields an empty list instead of an exception.
      if (component3D == null)
      {
        _Logger.Error("component3D object is necessary!");

        return new Collection<string>();
      }

      var component3DGroup = component3D as Component3DGroup;

      // Only a group outside undo content updates the selection zone height and 2D start direction
      // and gets the coordinate symbol. Other calls keep the values from the last such group.
      if ((component3DGroup != null) &&
          (componentType.Equals(Content3DType.UndoContentNotMachine) == false))
      {
        _SelectionZoneHeight = component3DGroup.SelectionZoneHeight;
        _StartDirectionView2D = component3DGroup.StartDirectionView2D;
        // The worker's returned component replaces the one passed in and is what gets mapped
        // below.
        component3D = _Viewer3DContentWorker.AddCoordinateSymbol(component3DGroup, VisualObjectContainer);
      }

      return ConvertComponentsToVisualContainer(component3D);
    }

    /// <summary>
    /// Assigns the specifies loaded component to the viewer model objects
    /// for visualization.
    /// </summary>
    /// <param name="loadedComponent">Loaded component.</param>
    /// <param name="isAssigned">if set to <c>true</c> [is assigned].</param>
    /// <param name="deactivateActivationState">if set to <c>true</c> [deactivate activation state].</param>
    /// <param name="isInitial">if set to <c>true</c> [is initial].</param>
    /// <param name="secondLabel">The second label.</param>
    /// <param name="showSecondLabel">if set to <c>true</c> [show second label].</param>
    public void AssignComponent(LoadedComponent loadedComponent,
                                bool isAssigned,
                                bool deactivateActivationState,
                                bool isInitial,
                                string secondLabel,
                                bool showSecondLabel)
    {
      // The worker is called on its type, and its parameter order differs from this method's:
      // showSecondLabel comes before secondLabel.
      Viewer3DContentWorker.AssignComponent(isAssigned, deactivateActivationState, isInitial, showSecondLabel, secondLabel, loadedComponent, _VisualObjectContainer, _ModelToVisualObjectMapper);
    }

    /// <summary>
    /// Adds a light with a specific <see cref="LightType"/> to the viewer.
    /// </summary>
    /// <param name="lightType">An element of the <see cref="LightType"/> enum.</param>
    public void AddLight(LightType lightType)
    {
      _Viewer3DContentWorker.SetLightCollectionToModelObjects(VisualObjectContainer, lightType);
    }

    /// <summary>
    /// Clears the content of the viewer.
    /// </summary>
    public void ClearContent()
    {
      VisualObjectContainer.ClearContainer();
    }

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or
    /// resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      // Suppressing finalization after an explicit Dispose keeps the finalizer from running the
      // cleanup a second time.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Fading all objects of the content.
    /// </summary>
    /// <param name="isToFade">if set to <c>true</c> objects will be faded; otherwise backloaded.</param>
    public void FadeObjects(bool isToFade)
    {
      _Viewer3DContentWorker.FadeObjects(isToFade, VisualObjectContainer);
    }

    /// <summary>
    /// Generates the specified 3D model from file.
    /// </summary>
    /// <param name="modelName">The name of the model which is need to load from file.</param>
    /// <param name="content3DType">Type of the content.</param>
    /// <returns>
    /// A collection with component names which file not exists.
    /// </returns>
    public Collection<string> GenerateModel(string modelName, Content3DType content3DType)
    {
      // An empty or null name is logged and yields an empty list.
      if (string.IsNullOrEmpty(modelName))
      {
        _Logger.Error("Content name is necessary!");
      }
      else
      {
        Component3DGroup component3DGroup = _Viewer3DContentWorker.DeSerializeMachine(modelName);

        // If deserialization returns null, AddComponent3DGroup logs it and returns an empty list.
        return AddComponent3DGroup(component3DGroup, content3DType);
      }

      return new Collection<string>();
    }

    /// <summary>
    /// Loads a 3D model from a file.
    /// </summary>
    /// <param name="contentName">The name of the model which is need to load from file.</param>
    /// <returns>A boolean that is true if the model could be loaded; otherwise false.</returns>
    /// <remarks>
    /// In the case that a <see cref="CompositeMaterial"/> for the fading in the
    /// viewer must be defined, the <see cref="Load3DContentFromFile(string, CompositeMaterial)"/>
    /// method will be chosen and a <see cref="CompositeMaterial"/> must be delivered.
    /// </remarks>
    public bool Load3DContentFromFile(string contentName)
    {
      var isError = true;

      if (string.IsNullOrEmpty(contentName))
      {
        _Logger.Error("component name is necessary!");
      }
      else
      {
        isError = Load3DContentFromFile(contentName, null);
      }

      return isError;
    }

    /// <summary>
    /// Loads a 3D model from a file.
    /// </summary>
    /// <param name="contentName">The name of the model which is need to load from file.</param>
    /// <param name="material">The material for the fading in the viewer.</param>
    /// <returns>A boolean that is true if the model could be loaded; otherwise false.</returns>
    public bool Load3DContentFromFile(string contentName, CompositeMaterial material)
    {
      var isError = true;

      if (string.IsNullOrEmpty(contentName))
      {
        _Logger.Error("content name is necessary!");
      }
      else
      {
        LoadedComponent loadedComponent = _Viewer3DContentWorker.Load3DContentFromFile(contentName, material, null);

        Collection<string> filesNotFound = ConvertComponentsToVisualContainer(loadedComponent);

        // The result turns false only when the mapper reports at least one missing file.
        if (filesNotFound.Count > 0)
        {
          isError = false;
        }
      }

      return isError;
    }

    /// <summary>
    /// Moves the actual active dynamic object to a specific distance.
    /// </summary>
    /// <param name="distance">Distance in meters.</param>
    public void MoveObject(double distance)
    {
      // Every active object is passed along with the distance in meters.
      _Viewer3DContentWorker.MoveObject(VisualObjectContainer.ActiveObjects, distance);
    }

    /// <summary>
    /// Removes the object which could be dropped in a drop zone by mouse drag and drop.
    /// </summary>
    public void RemoveDropObject()
    {
      _Viewer3DContentWorker.RemoveDropObject(VisualObjectContainer);
    }

    /// <summary>
    /// Sets the active zoom zone in the viewer by name of the zoom zone.
    /// </summary>
    /// <param name="zoomZoneName">Name of the zoom zone.</param>
    public void SetActiveZoomZone(string zoomZoneName)
    {
      // Unknown names are ignored without logging.
      if (VisualObjectContainer.ZoomZoneDictionary.ContainsKey(zoomZoneName))
      {
        VisualObjectContainer.ZoomZoneDictionary[zoomZoneName].IsActivated = true;
      }
    }

    /// <summary>
    /// Sets the active zoom zone in the viewer by the zoom zone number.
    /// </summary>
    /// <param name="zoomZoneNo">The zoom zone number.</param>
    public void SetActiveZoomZone(int zoomZoneNo)
    {
      // For example, zone 3 gives "SelectionZone" followed by GlobalVariables.StringDivider and
      // "3".
      string zoomZoneName = "SelectionZone" + GlobalVariables.StringDivider + zoomZoneNo;
      SetActiveZoomZone(zoomZoneName);
    }

    /// <summary>
    /// Sets the search path for a component3D to the path collection.
    /// </summary>
    /// <param name="component3DSearchPath">A directory.</param>
    public void SetSearchPathForComponent3D(string component3DSearchPath)
    {
      // Null and empty paths are ignored. The comparison is ordinal and case-sensitive, so paths
      // differing only in case are both kept.
      if (string.IsNullOrEmpty(component3DSearchPath) == false)
      {
        if (_Component3DSearchPaths.Contains(component3DSearchPath) == false)
        {
          _Component3DSearchPaths.Add(component3DSearchPath);

          // The static FileNameHelper list is shared process-wide and is only appended to; paths
          // are never removed from it here.
          if (FileNameHelper.Component3DSearchPaths.Contains(component3DSearchPath) == false)
          {
            FileNameHelper.Component3DSearchPaths.Add(component3DSearchPath);
          }
        }
      }
    }

    /// <summary>
    /// Sets the search paths for component3D objects.
    /// </summary>
    /// <param name="component3DSearchPaths">A directory collection.</param>
    public void SetSearchPathsForComponent3D(Collection<string> component3DSearchPaths)
    {
      // A null collection is ignored, and each entry gets the same filtering as a single path.
      if (component3DSearchPaths != null)
      {
        foreach (var component3DSearchPath in component3DSearchPaths)
        {
          SetSearchPathForComponent3D(component3DSearchPath);
        }
      }
    }

    #endregion Public Methods And Operators

    #region Methods

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or
    /// resetting unmanaged resources.
    /// </summary>
    /// <param name="disposing">if set to <see langword="true"/> the object will be disposed.</param>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // WorkingCamera is static on CameraContainer, so disposing any instance clears the camera
        // for every other instance as well.
        CameraContainer.WorkingCamera = null;

        // Dropping the handlers stops this object from keeping those subscribers reachable.
        ZoomExtentsIsActivated = null;
        SelectedForDropIsActivated = null;
        SelectedForZoomIsActivated = null;
        MoveUpDownButtonIsActivated = null;
      }
    }

    /// <summary>
    /// Called when remove drop object is activated.
    /// </summary>
    protected internal virtual void OnRemoveDropObjectIsActivated(object sender)
    {
      if (RemoveDropObjectIsActivated != null)
      {
        RemoveDropObjectIsActivated(sender, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Raises the SelectedForDrop event.
    /// </summary>
    /// <param name="e">The EventArgs.</param>
    protected virtual void OnSelectedForDrop(EventArgs e)
    {
      if (SelectedForDropIsActivated != null)
      {
        SelectedForDropIsActivated(this, e);
      }
    }

    /// <summary>
    /// Raises the SelectedForZoom event.
    /// </summary>
    /// <param name="e">The EventArgs.</param>
    protected virtual void OnSelectedForZoom(EventArgs e)
    {
      if (SelectedForZoomIsActivated != null)
      {
        SelectedForZoomIsActivated(this, e);
      }
    }

    /// <summary>
    /// Raises the zoom extents event.
    /// </summary>
    /// <param name="e">The <see cref="ZoomExtentsEventArgs"/> instance containing the event data.</param>
    protected virtual void OnZoomExtents(ZoomExtentsEventArgs e)
    {
      if (ZoomExtentsIsActivated != null)
      {
        ZoomExtentsIsActivated(this, e);
      }
    }

    /// <summary>
    /// Sets the zoom objects.
    /// </summary>
    /// <param name="parameters">The parameters.</param>
    protected virtual void SetZoomObjects(object parameters)
    {
      var realParameters = parameters as Object3D;

      // Only zoom-selectable Object3D parameters raise ZoomExtentsIsActivated; anything else,
      // including null, is ignored.
      if ((realParameters != null) && realParameters.IsSelectableForZoom)
      {
        OnZoomExtents(new ZoomExtentsEventArgs(true));
      }
    }

    #endregion Methods

    #region Other Methods

    /// <summary>
    /// Converts the visual objects which are defined in component3D to the visual
    /// container for visualization.
    /// </summary>
    /// <param name="component3D">A component3D object for visualization.</param>
    /// <returns>A list of not found files.</returns>
    private Collection<string> ConvertComponentsToVisualContainer(Component3DBase component3D)
    {
      // Default lights are added only when none exist, so repeated adds do not stack lights.
      if (VisualObjectContainer.HasLights == false)
      {
        _Viewer3DContentWorker.SetLightCollectionToModelObjects(VisualObjectContainer, LightType.None);
      }

      VisualObjectContainer.AddReferenceObjects(_ModelToVisualObjectMapper.GetModelObjects(component3D));
      // Sorting follows every add, so newly mapped objects take their sorted place among the
      // existing ones.
      VisualObjectContainer.SortModelObjects();

      // Every add undoes fading, clears the zoom zone and raises ZoomExtentsIsActivated with
      // false.
      ActivateZoomExtents();

      _Logger.Debug("Components mapped to visual objects and added to container");

      // This returns the mapper's FilesNotFound as it stands after this mapping.
      return _ModelToVisualObjectMapper.FilesNotFound;
    }

    /// <summary>
    /// Gets the default object3D generators.
    /// </summary>
    /// <returns>Default object3D generators.
    /// </returns>
    private static IEnumerable<Object3DGeneratorBase> GetDefaultObject3DGenerators()
    {
      // New generator instances are created on every call.
      return new Collection<Object3DGeneratorBase>
             {
               new CircularZoneGenerator(),
               new CuboidObject3DGenerator(),
               new CylinderObject3DGenerator(),
               new ExternalObject3DGenerator(),
               new LabelObject3DGenerator(),
               new RectangularObject3DGenerator(),
               new RectangularZoneGenerator(),
               new LinesOnPlaneGenerator(),
               new CircleOnPlaneGenerator()
             };
    }

    /// <summary>
    /// Sets the active object.
    /// </summary>
    /// <param name="parameters">The parameters.</param>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "need all in one view")]
    private void SetActiveObject(object parameters)
    {
      // Anything that is not an Object3D, including null, is ignored.
      var realParameters = parameters as Object3D;

      if (realParameters != null)
      {
        if (realParameters.IsActivated == true)
        {
          // A parent-selectable object that is not a drop zone forwards the selection to its
          // parent and is set back to inactive itself. The checks below test other properties, so
          // they still run for it.
          if (realParameters.IsSelectableForParent && (realParameters.IsSelectableAsDropZone == false))
          {
            _Viewer3DContentWorker.ActivateParentOfAssignedTool(realParameters, VisualObjectContainer);
            realParameters.IsActivated = false;
          }

          // This only applies with more than one active drop zone. A single-select object hands
          // all active objects to DeActivateObjects together with itself.
          if ((realParameters.IsMultipleSelectable == false) && (realParameters.IsSelectableForParent == false) &&
              (VisualObjectContainer.ActiveDropZones.Count > 1))
          {
            _Viewer3DContentWorker.DeActivateObjects(VisualObjectContainer.GetActiveObjectsClone(),
                                                     realParameters);
          }

          if (realParameters.IsMultipleSelectable && (realParameters.IsSelectableForParent == false) &&
              (VisualObjectContainer.ActiveDropZones.Count > 1))
          {
            // IsLastActive is set first so it is already in place when ReduceActivationState sees
            // the active objects. Equal drop zones are checked only afterwards.
            realParameters.IsLastActive = true;

            _Viewer3DContentWorker.ReduceActivationState(VisualObjectContainer.GetActiveObjectsClone(),
                                                         realParameters);

            _Viewer3DContentWorker.CheckEqualDropZones(VisualObjectContainer, realParameters);
          }

          if (realParameters.IsMovable)
          {
            // The button values are filled from the joint and its current move distance before the
            // buttons are made visible.
            _Viewer3DContentWorker.SetMoveButtonUpDownValues(realParameters.Joint, realParameters.CurrentMoveDistance,
                                                            VisualObjectContainer);
            VisualObjectContainer.MoveUpDownButton.Visibility = Visibility.Visible;
            _Viewer3DContentWorker.CheckEqualJoints(VisualObjectContainer.GetActiveObjectsClone(), realParameters.Joint);
          }

          if (realParameters.IsSelectableAsDropZone)
          {
            if (realParameters.IsSelectableForParent)
            {
              // A parent-selectable drop zone sets this flag so that the next plain drop-zone
              // activation skips one SwitchLabelSurface call. That activation then clears the flag
              // again.
              _IsLabelSwitched = true;
              _Viewer3DContentWorker.SwitchParentOfLabelSurface(realParameters, VisualObjectContainer);
            }
            else
            {
              // The switch is written directly here and then again through IsSelectedForDrop
              // below. Only the property setter raises SelectedForDropIsActivated.
              VisualObjectContainer.SetViewer3DSwitch(Viewer3DSwitchType.IsSelectedForDrop, true);

              if (_IsLabelSwitched == false)
              {
                _Viewer3DContentWorker.SwitchLabelSurface(realParameters, VisualObjectContainer);
              }

              // The flag is cleared after every plain drop-zone activation, whether or not it was
              // set, so it never carries past one such call.
              _IsLabelSwitched = false;
              IsSelectedForDrop = true;
            }
          }

          if (realParameters.IsSelectableForZoom)
          {
            // Every currently active object is handed to the worker, with null where the drop-zone
            // path passes the selected object.
            _Viewer3DContentWorker.DeActivateObjects(VisualObjectContainer.GetActiveObjectsClone(), null);
            VisualObjectContainer.ActiveZoomZone = realParameters;
            VisualObjectContainer.CurrentLayer = realParameters.DetailLayer;

            VisualObjectContainer.SetViewer3DSwitch(Viewer3DSwitchType.IsSelectedForZoom, true);

            // Only the invisibility path raises ZoomExtentsIsActivated, with true. The fading path
            // raises no zoom event of its own.
            if (VisualObjectContainer.Viewer3DSwitchStates[Viewer3DSwitchType.SetFadeToInvisibility])
            {
              _Viewer3DContentWorker.InvisibleSelectedObjects(true, realParameters, VisualObjectContainer);
              OnZoomExtents(new ZoomExtentsEventArgs(true));
            }
            else
            {
              _Viewer3DContentWorker.FadeSelectedObjects(true, realParameters, VisualObjectContainer);
            }

            IsSelectedForZoom = true;
            // The zoom zone is handed back as inactive once the zoom is set up. From here on the
            // zoom state lives in ActiveZoomZone, CurrentLayer and the IsSelectedForZoom switch.
            realParameters.IsActivated = false;
          }
        }
        else
        {
          if (realParameters.IsSelectableForZoom)
          {
            // Deactivating a zoom zone clears the switch directly. Unlike the activation path, no
            // SelectedForZoomIsActivated event is raised here.
            VisualObjectContainer.SetViewer3DSwitch(Viewer3DSwitchType.IsSelectedForZoom, false);
          }

          if (realParameters.IsSelectableAsDropZone)
          {
            if (realParameters.IsSelectableForParent)
            {
              _Viewer3DContentWorker.SwitchParentOfLabelSurface(realParameters, VisualObjectContainer);
            }
            else
            {
              // Here too the switch is cleared directly first. The later IsSelectedForDrop = false
              // assignment is what raises SelectedForDropIsActivated.
              VisualObjectContainer.SetViewer3DSwitch(Viewer3DSwitchType.IsSelectedForDrop, false);

              if (_IsLabelSwitched == false)
              {
                _IsLabelSwitched = true;
                _Viewer3DContentWorker.SwitchLabelSurface(realParameters, VisualObjectContainer);
              }

              _IsLabelSwitched = false;
              IsSelectedForDrop = false;
            }
          }

          if (realParameters.IsSelectableForParent && realParameters.IsSelectableAsDropZone)
          {
            _Viewer3DContentWorker.SwitchParentOfLabelSurface(realParameters, VisualObjectContainer);
          }
        }

        // Both branches meet here: the move buttons are only reconsidered when the object ended up
        // inactive, is still listed as active and is movable.
        if ((realParameters.IsActivated == false) &&
            VisualObjectContainer.ActiveObjects.Contains(realParameters) && realParameters.IsMovable)
        {
          if (
            !VisualObjectContainer.ActiveObjects.Any(activeObject => activeObject.IsMovable))
          {
            VisualObjectContainer.MoveUpDownButton.Visibility = Visibility.Collapsed;
          }
        }
      }
    }

    #endregion
  }
}
