using System.Collections.Generic;
using System.Windows;
using MiveTra.Base.UI.Graphics.Viewer3D.ButtonCreation;
using MiveTra.Base.UI.Graphics.Viewer3D.Enums;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ControlContent
{
  /// <summary>
  /// Holds the view buttons of one viewer content and their switches. The same
  /// <see cref="ViewButton"/> objects are kept for the life of the worker, so bindings to them stay
  /// valid; showing or hiding a button sets its Visibility.
  /// </summary>
  internal class Viewer3DViewButtonWorker
  {
    /// <summary>
    /// The switch of each view button that has one.
    /// </summary>
    private static readonly Dictionary<ButtonType, ViewButtonSwitchType> _ButtonSwitches = new Dictionary<ButtonType, ViewButtonSwitchType>
    {
      { ButtonType.ViewBack, ViewButtonSwitchType.ShowViewButtonBack },
      { ButtonType.ViewBottom, ViewButtonSwitchType.ShowViewButtonBottom },
      { ButtonType.ViewDefault, ViewButtonSwitchType.ShowViewButtonDefault },
      { ButtonType.ViewFront, ViewButtonSwitchType.ShowViewButtonFront },
      { ButtonType.ViewIsoNortheast, ViewButtonSwitchType.ShowViewButtonIsoNortheast },
      { ButtonType.ViewIsoNorthwest, ViewButtonSwitchType.ShowViewButtonIsoNorthwest },
      { ButtonType.ViewIsoSoutheast, ViewButtonSwitchType.ShowViewButtonIsoSoutheast },
      { ButtonType.ViewIsoSouthwest, ViewButtonSwitchType.ShowViewButtonIsoSouthwest },
      { ButtonType.ViewLeft, ViewButtonSwitchType.ShowViewButtonLeft },
      { ButtonType.ViewRight, ViewButtonSwitchType.ShowViewButtonRight },
      { ButtonType.ViewTop, ViewButtonSwitchType.ShowViewButtonTop },
      { ButtonType.ViewZoomExtents, ViewButtonSwitchType.ShowZoomButtonExtents },
      { ButtonType.ViewRotate, ViewButtonSwitchType.ShowViewButtonRotate }
    };

    private readonly DefaultViewButtons _DefaultViewButtons;

    private readonly Dictionary<ViewButtonSwitchType, bool> _Switches = new Dictionary<ViewButtonSwitchType, bool>();

    internal Viewer3DViewButtonWorker()
    {
      _DefaultViewButtons = new DefaultViewButtons(false);
    }

    internal bool GetViewButtonSwitch(ViewButtonSwitchType switchType)
    {
      bool value;
      return _Switches.TryGetValue(switchType, out value) && value;
    }

    internal void SetViewButtonSwitch(ViewButtonSwitchType switchType, bool value)
    {
      _Switches[switchType] = value;
    }

    internal void SetZoomExtentsAfterPopupClick(bool value)
    {
      _DefaultViewButtons.SetZoomExtentsAfterPopupClick(value);
    }

    /// <summary>
    /// Leaves only the zoom extents button visible, as a 2D view allows no other view.
    /// </summary>
    internal void Show2DView()
    {
      GenerateAllViewButtons(true);
      ShowViewButton(ButtonType.ViewZoomExtents);
      SetViewButtonSwitch(ViewButtonSwitchType.ShowZoomButtonExtents, true);
    }

    /// <summary>
    /// Shows (hide = false) or hides all view buttons, and sets their switches to match.
    /// </summary>
    internal void GenerateAllViewButtons(bool hide)
    {
      foreach (ViewButton viewButton in _DefaultViewButtons.ViewButtonsByType.Values)
      {
        viewButton.Visibility = hide ? Visibility.Collapsed : Visibility.Visible;

        ViewButtonSwitchType switchType;
        if (_ButtonSwitches.TryGetValue(viewButton.ButtonType, out switchType))
        {
          SetViewButtonSwitch(switchType, !hide);
        }
      }
    }

    internal void ShowViewButton(ButtonType buttonType)
    {
      _DefaultViewButtons.ViewButtonsByType[buttonType.ToString()].Visibility = Visibility.Visible;
    }

    internal void HideViewButton(ButtonType buttonType)
    {
      _DefaultViewButtons.ViewButtonsByType[buttonType.ToString()].Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Gets the view buttons keyed by their control name ("_Btn" + type, e.g. "_BtnViewTop").
    /// </summary>
    internal Dictionary<string, ViewButton> GetDefaultViewButtonsByName()
    {
      return _DefaultViewButtons.ViewButtonsByName;
    }

    /// <summary>
    /// Gets the view buttons keyed by their type name (e.g. "ViewTop").
    /// </summary>
    internal Dictionary<string, ViewButton> GetDefaultViewButtonsByType()
    {
      return _DefaultViewButtons.ViewButtonsByType;
    }
  }
}
