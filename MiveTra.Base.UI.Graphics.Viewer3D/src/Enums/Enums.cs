namespace MiveTra.Base.UI.Graphics.Viewer3D.Enums
{
    /// <summary>
    /// Defines types of Buttons 
    /// </summary>
    public enum ButtonType
    {
        /// <summary>
        /// The none
        /// </summary>
        None = 0,
        /// <summary>
        /// The view front
        /// </summary>
        ViewFront,
        /// <summary>
        /// The view right
        /// </summary>
        ViewRight,
        /// <summary>
        /// The view left
        /// </summary>
        ViewLeft,
        /// <summary>
        /// The view back
        /// </summary>
        ViewBack,
        /// <summary>
        /// The view top
        /// </summary>
        ViewTop,
        /// <summary>
        /// The view bottom
        /// </summary>
        ViewBottom,
        /// <summary>
        /// The view iso southeast
        /// </summary>
        ViewIsoSoutheast,
        /// <summary>
        /// The view iso southwest
        /// </summary>
        ViewIsoSouthwest,
        /// <summary>
        /// The view iso northeast
        /// </summary>
        ViewIsoNortheast,
        /// <summary>
        /// The view iso northwest
        /// </summary>
        ViewIsoNorthwest,
        /// <summary>
        /// The view default
        /// </summary>
        ViewDefault,
        /// <summary>
        /// The view zoom extents
        /// </summary>
        ViewZoomExtents,
        /// <summary>
        /// The view neutral
        /// </summary>
        ViewNeutral,
        /// <summary>
        /// The view rotate
        /// </summary>
        ViewRotate,
        /// <summary>
        /// The move up down
        /// </summary>
        MoveUpDown
    }

    /// <summary>
    /// Defines lightiong types for 3D scene.
    /// </summary>
    public enum LightType
    {
        /// <summary>
        /// The none
        /// </summary>
        None = 0,
        /// <summary>
        /// The ambient light
        /// </summary>
        AmbientLight,
        /// <summary>
        /// The sunlight
        /// </summary>
        Sunlight,
        /// <summary>
        /// The three point lights
        /// </summary>
        ThreePointLights,
        /// <summary>
        /// The directional light
        /// </summary>
        DirectionalLight,
        /// <summary>
        /// The point light
        /// </summary>
        PointLight
    }


    /// <summary>
    /// Defines manipulation types for view buttons.
    /// </summary>
    internal enum ViewButtonSwitchType
    {
        /// <summary>
        /// Switch, only display 2D ViewButtons.
        /// </summary>
        Show2DViewOnly = 1,

        /// <summary>
        /// Switch, display all ViewButtons.
        /// </summary>
        ShowAllViewButtons = 2,

        /// <summary>
        /// Switch, do not display any ViewButtons.
        /// </summary>
        ShowNoViewButtons = 3,

        /// <summary>
        /// Switch, do not display the Back ViewButton.
        /// </summary>
        ShowViewButtonBack = 4,

        /// <summary>
        /// Switch, do not display the Bottom ViewButton.
        /// </summary>
        ShowViewButtonBottom = 5,

        /// <summary>
        /// Switch, do not display the Default ViewButton.
        /// </summary>
        ShowViewButtonDefault = 6,

        /// <summary>
        /// Switch, do not display the Front ViewButton.
        /// </summary>
        ShowViewButtonFront = 7,

        /// <summary>
        /// Switch, do not display the IsoNortheast ViewButton.
        /// </summary>
        ShowViewButtonIsoNortheast = 8,

        /// <summary>
        /// Switch, do not display the IsoNorthwest ViewButton.
        /// </summary>
        ShowViewButtonIsoNorthwest = 9,

        /// <summary>
        /// Switch, do not display the IsoSoutheast ViewButton.
        /// </summary>
        ShowViewButtonIsoSoutheast = 10,

        /// <summary>
        /// Switch, do not display the IsoSouthwest ViewButton.
        /// </summary>
        ShowViewButtonIsoSouthwest = 11,

        /// <summary>
        /// Switch, do not display the Left ViewButton.
        /// </summary>
        ShowViewButtonLeft = 12,

        /// <summary>
        /// Switch, do not display the Right ViewButton.
        /// </summary>
        ShowViewButtonRight = 13,

        /// <summary>
        /// Switch, do not display the Top ViewButton.
        /// </summary>
        ShowViewButtonTop = 14,

        /// <summary>
        /// Switch, do not display the Zoom Extents ViewButton.
        /// </summary>
        ShowZoomButtonExtents = 15,

        /// <summary>
        /// Switch, do not display the Rotate ViewButton.
        /// </summary>
        ShowViewButtonRotate = 16,

        /// <summary>
        /// Switch, automatically zim to extend after pop up was clicked
        /// </summary>
        IsZoomExtentsAfterPopupClick = 0xB0
    }

    /// <summary>
    /// Defines switches by whom the 3d view behaviour can be changed.
    /// </summary>
    public enum Viewer3DSwitchType
    {
        /// <summary>
        /// Switches on/off fading all 3D objects.
        /// </summary>
        IsFadingActive,

        /// <summary>
        /// Switches on/off whether rotation of viewer is enabled or not.
        /// </summary>
        IsRotationEnabled,

        /// <summary>
        /// Switches on/off whether dropping an object should be enabled or not.
        /// </summary>
        IsSelectedForDrop,

        /// <summary>
        /// Switches on/off whether selection for zooming should be enabled or not.
        /// </summary>
        IsSelectedForZoom,

        /// <summary>
        /// Switches  on/off whether popup should stay open or not.
        /// </summary>
        AllowPopupStayOpen,

        /// <summary>
        /// Switches on/off whether ViewCube will be visible or not.
        /// </summary>
        ShowViewCube,

        /// <summary>
        /// Switches on/off whether coordinateOriginSymbol should be visible or not.
        /// </summary>
        ShowCoordinateOriginSymbol,

        /// <summary>
        /// Switches on/off whether the coordinate system will be visible or not.
        /// </summary>
        ShowCoordinateSystem,

        /// <summary>
        /// Switches on/off whether dropping an object should be deactivated automaticly or not.
        /// </summary>
        DeactivateAfterDrop,
        /// <summary>
        /// Switches on/off whether obscured objects should be fade or not.
        /// </summary>
        SetFadeToInvisibility

    }
}
