/*
 * Builds the 3D viewer's camera view buttons. Every ButtonType value whose name contains "View"
 * becomes a ViewButton with a look direction, an up direction and a zoom-extents flag, stored
 * under its enum name. The constructor must store IsZoomExtents before building, because the
 * directional buttons copy it when they are created. ViewButtonsByName re-keys the same button
 * objects by Name, and SetZoomExtentsAfterPopupClick later overwrites the flag on all of them at
 * once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using MiveTra.Base.UI.Graphics.Viewer3D.Enums;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ButtonCreation
{
  public class DefaultViewButtons
  {
    /// <summary>
    /// Keyed by ButtonType name, e.g. "ViewTop"; filled once in the constructor and exposed as
    /// ViewButtonsByType.
    /// </summary>
    private readonly Dictionary<string, ViewButton> _AllViewButtons;

    public DefaultViewButtons(bool isZoomExtents)
    {
      _AllViewButtons = new Dictionary<string, ViewButton>();
      IsZoomExtents = isZoomExtents;

      SetAllViewButtons();
    }

    /// <summary>
    /// Only read while the buttons are built; setting it afterwards leaves existing buttons
    /// unchanged.
    /// </summary>
    public bool IsZoomExtents { get; set; }

    public Dictionary<string, ViewButton> ViewButtonsByName
    {
      // Builds a new dictionary on every read, so entries added to it are not kept.
      get { return GetViewButtonsByName(); }
    }

    public Dictionary<string, ViewButton> ViewButtonsByType
    {
      get { return _AllViewButtons; }
    }

    /// <summary>
    /// Overwrites every button's flag, including the fixed values SetViewButton gave
    /// ViewZoomExtents and ViewNeutral.
    /// </summary>
    internal void SetZoomExtentsAfterPopupClick(bool value)
    {
      foreach (ViewButton viewButton in _AllViewButtons.Values)
      {
        viewButton.IsZoomExtents = value;
      }
    }

    private Dictionary<string, ViewButton> GetViewButtonsByName()
    {
      // Keys are the "_Btn" names from SetViewButton; ToDictionary throws ArgumentException if two
      // buttons share a Name.
      return _AllViewButtons.Values.ToDictionary(allViewButton => allViewButton.Name);
    }

    private void SetAllViewButtons()
    {
      foreach (ButtonType viewButtonType in typeof(ButtonType).GetEnumValues())
      {
        // Case-sensitive match on the enum name; non-matching ButtonType values get no entry.
        if (!viewButtonType.ToString().Contains("View"))
          continue;
        ViewButton viewButton = SetViewButton(viewButtonType);
        ViewButtonsByType.Add(viewButtonType.ToString(), viewButton);
      }
    }

    private ViewButton SetViewButton(ButtonType viewButtonType)
    {
      var viewButton = new ViewButton(viewButtonType, Visibility.Visible)
                         {Name = "_Btn" + viewButtonType, ToolTip = viewButtonType.ToString()};
      switch (viewButton.ButtonType)
      {
        case ButtonType.ViewFront:
          // Camera looks along +Y with +Z up; the other fixed views reverse or turn this about the
          // same axes.
          viewButton.LookDirection = new Vector3D(0, 1, 0);
          viewButton.UpDirection = new Vector3D(0, 0, 1);
          viewButton.IsZoomExtents = IsZoomExtents;
          break;
        case ButtonType.ViewBack:
          viewButton.LookDirection = new Vector3D(0, -1, 0);
          viewButton.UpDirection = new Vector3D(0, 0, 1);
          viewButton.IsZoomExtents = IsZoomExtents;
          break;
        case ButtonType.ViewTop:
          viewButton.LookDirection = new Vector3D(0, 0, -1);
          viewButton.UpDirection = new Vector3D(0, 1, 0);
          viewButton.IsZoomExtents = IsZoomExtents;
          break;
        case ButtonType.ViewBottom:
          viewButton.LookDirection = new Vector3D(0, 0, 1);
          viewButton.UpDirection = new Vector3D(0, -1, 0);
          viewButton.IsZoomExtents = IsZoomExtents;
          break;
        case ButtonType.ViewLeft:
          viewButton.LookDirection = new Vector3D(1, 0, 0);
          viewButton.UpDirection = new Vector3D(0, 0, 1);
          viewButton.IsZoomExtents = IsZoomExtents;
          break;
        case ButtonType.ViewRight:
          viewButton.LookDirection = new Vector3D(-1, 0, 0);
          viewButton.UpDirection = new Vector3D(0, 0, 1);
          viewButton.IsZoomExtents = IsZoomExtents;
          break;
        case ButtonType.ViewIsoSouthwest:
          // Not a unit vector: mostly along +Y, tilted 0.3 toward -X and 0.3 downward.
          viewButton.LookDirection = new Vector3D(-0.3, 1, -0.3);
          viewButton.UpDirection = new Vector3D(0, 0, 1);
          viewButton.IsZoomExtents = IsZoomExtents;
          break;
        case ButtonType.ViewIsoSoutheast:
          viewButton.LookDirection = new Vector3D(0.3, 1, -0.3);
          viewButton.UpDirection = new Vector3D(0, 0, 1);
          viewButton.IsZoomExtents = IsZoomExtents;
          break;
        case ButtonType.ViewIsoNortheast:
          viewButton.LookDirection = new Vector3D(0.3, -1, -0.3);
          viewButton.UpDirection = new Vector3D(0, 0, 1);
          viewButton.IsZoomExtents = IsZoomExtents;
          break;
        case ButtonType.ViewIsoNorthwest:
          viewButton.LookDirection = new Vector3D(-0.3, -1, -0.3);
          viewButton.UpDirection = new Vector3D(0, 0, 1);
          viewButton.IsZoomExtents = IsZoomExtents;
          break;
        case ButtonType.ViewZoomExtents:
          // Zero vectors, as the constructor already gives, so only the forced flag sets this
          // button apart.
          viewButton.LookDirection = default(Vector3D);
          viewButton.UpDirection = default(Vector3D);
          viewButton.IsZoomExtents = true;
          break;
        case ButtonType.ViewDefault:
          // Same direction as ViewIsoSouthwest, but it always zooms to extents whatever the
          // constructor flag.
          viewButton.LookDirection = new Vector3D(-0.3, 1, -0.3);
          viewButton.UpDirection = new Vector3D(0, 0, 1);
          viewButton.IsZoomExtents = true;
          break;
        case ButtonType.ViewNeutral:
          viewButton.LookDirection = default(Vector3D);
          viewButton.UpDirection = default(Vector3D);
          viewButton.IsZoomExtents = false;
          break;
        case ButtonType.ViewRotate:
          // Directions stay at the zero defaults from the ViewButton constructor.
          viewButton.IsZoomExtents = false;
          break;
        default:
          // Any other "View" type keeps zero directions and IsZoomExtents false.
          break;
      }
      return viewButton;
    }
  }
}
