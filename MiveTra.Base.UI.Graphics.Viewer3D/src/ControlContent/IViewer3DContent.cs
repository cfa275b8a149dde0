using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using HelixToolkit.Wpf;
using MiveTra.Base.UI.Graphics.Content3D.Enums;
using MiveTra.Base.UI.Graphics.Content3D.Model3D;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Material;
using MiveTra.Base.UI.Graphics.Content3D.Model3D.Positioning;
using MiveTra.Base.UI.Graphics.Viewer3D.ButtonCreation;
using MiveTra.Base.UI.Graphics.Viewer3D.Enums;
using MiveTra.Base.UI.Graphics.Viewer3D.ModelVisualContent3D;
using System.Windows;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ControlContent
{
    /// <summary>
    /// Defines commands and properties of the 3D application.
    /// </summary>
    public interface IViewer3DContent
    {
        #region public properties in alphabetic order ====================

        /// <summary>
        /// Gets the zoom zone that is active.
        /// </summary>
        /// <value>Name of the active zoom zone.</value>
        string ActiveZoomZone { get; }

        /// <summary>
        /// Gets or sets a value indicating whether popup stays open after viewer was clicked.
        /// </summary>
        bool AllowPopupStayOpen { get; set; }

        /// <summary>
        /// Gets or sets the animation time for view buttons in milliseconds.
        /// </summary>
        /// <value>The animation time for view buttons in milliseconds.</value>
        double AnimationTimeInMilliseconds { get; set; }

        /// <summary>
        /// Gets or sets the application context type.
        /// </summary>
        /// <value>The application context type.</value>
        AppContextType AppContext { get; set; }

        /// <summary>
        /// Gets a collection of all objects whose attribute value can be changed in application level.
        /// </summary>
        /// <value>A collection o objects that are checkable in application.</value>
        ObservableCollection<ICheckable> CheckableObjects { get; }

        /// <summary>
        /// Gets or sets a value indicating whether mouse selection should be deactivated after drop.
        /// </summary>
        bool DeactivateAfterDrop { get; set; }

        /// <summary>
        /// Gets a collection of all searchpaths of the available component 3Ds.
        /// </summary>
        /// <value>The search paths for component3Ds.</value>
        Collection<string> GetComponent3DSearchPaths { get; }


        /// <summary>
        /// Gets or sets a value indicating whether visibility of objects is faded.
        /// </summary>
        bool IsFadingActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether rotation of 3D object is active or not.
        /// </summary>
        bool IsRotationEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether mouse selection is selected for a 3D object drop.
        /// </summary>
        bool IsSelectedForDrop { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether mouse selection is selected for a 3D zoom action.
        /// </summary>
        bool IsSelectedForZoom { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether zoom extents mode is activated after popup was clicked.
        /// </summary>
        bool IsZoomExtentsAfterPopupClick { get; set; }

        /// <summary>
        /// Gets or sets the orientation of coordinate system that defines the current front and view direction.
        /// </summary>
        Coordinate3D Orientation { get; set; }

        /// <summary>
        /// Gets the height of the selection zone.
        /// </summary>
        double SelectionZoneHeight { get; }

        /// <summary>
        /// Gets or sets a value indicating whether visibility superfluous objects should be faded to invsivibility.
        /// </summary>
        bool SetFadeToInvisibility { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether only the 2D View buttons are visible.
        /// </summary>
        bool Show2DViewOnly { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether all View buttons are visible.
        /// </summary>
        bool ShowAllViewButtons { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether coordinateOriginSymbol is visible.
        /// </summary>
        bool ShowCoordinateOriginSymbol { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the coordinate system is visible or not.
        /// </summary>
        bool ShowCoordinateSystem { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether no views buttons are visible. Only the views buttons are hidden, not the 2D View buttons.
        /// </summary>
        bool ShowNoViewButtons { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether viewButton Back is visible.
        /// </summary>
        bool ShowViewButtonBack { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether viewButton Bottom is visible.
        /// </summary>
        bool ShowViewButtonBottom { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether viewButton Default is visible. The name matches
        /// the ViewButtonSwitchType member ShowViewButtonDefault, and the button is the one of
        /// ButtonType ViewDefault. If a new view button is added, it needs a property here, a
        /// ButtonType member and a switch member, and the three names should line up the same way.
        /// </summary>
        bool ShowViewButtonDefault { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether viewButton Front is visible. It pairs with
        /// ButtonType ViewFront and the switch ShowViewButtonFront.
        /// </summary>
        bool ShowViewButtonFront { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether viewButton IsoNortheast is visible. It pairs
        /// with ButtonType ViewIsoNortheast and the switch ShowViewButtonIsoNortheast.
        /// </summary>
        bool ShowViewButtonIsoNortheast { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether viewButton IsoNorthwest is visible. It pairs
        /// with ButtonType ViewIsoNorthwest and the switch ShowViewButtonIsoNorthwest.
        /// </summary>
        bool ShowViewButtonIsoNorthwest { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether viewButton IsoSoutheast is visible. It pairs
        /// with ButtonType ViewIsoSoutheast and the switch ShowViewButtonIsoSoutheast.
        /// </summary>
        bool ShowViewButtonIsoSoutheast { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether viewButton IsoSouthwest is visible. It pairs
        /// with ButtonType ViewIsoSouthwest and the switch ShowViewButtonIsoSouthwest.
        /// </summary>
        bool ShowViewButtonIsoSouthwest { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether viewButton Left is visible. It pairs with
        /// ButtonType ViewLeft and the switch ShowViewButtonLeft.
        /// </summary>
        bool ShowViewButtonLeft { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether viewButton Right is visible. It pairs with
        /// ButtonType ViewRight and the switch ShowViewButtonRight.
        /// </summary>
        bool ShowViewButtonRight { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether viewButton Rotate is visible. This only covers
        /// the button of ButtonType ViewRotate. Whether the viewer may rotate at all is the
        /// separate IsRotationEnabled switch, so hiding this button does not by itself stop
        /// rotation.
        /// </summary>
        bool ShowViewButtonRotate { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether viewButton Top is visible. It pairs with
        /// ButtonType ViewTop and the switch ShowViewButtonTop.
        /// </summary>
        bool ShowViewButtonTop { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether ViewCube is visible or not.
        /// </summary>
        bool ShowViewCube { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether zoom extents button is visible.
        /// </summary>
        bool ShowZoomButtonExtents { get; set; }


        /// <summary>
        /// Gets the start direction of 2d view.
        /// </summary>
        View2DDirectionType StartDirectionView2D { get; }

        /// <summary>
        /// Gets a dictionary for all view buttons by their names.
        /// </summary>
        /// <value>The view button dictionary by name.</value>
        Dictionary<string, ViewButton> ViewButtonsByName { get; }

        /// <summary>
        /// Gets a dictionary for all view buttons by their view types.
        /// </summary>
        Dictionary<string, ViewButton> ViewButtonsByType { get; }

        /// <summary>
        /// Gets a collection of all zoom zones.
        /// </summary>
        /// <value>A collection of all zoom zones.</value>
        Collection<string> ZoomZones { get; }

        #endregion ==================================================


        /// <summary>
        /// Occurs when a 3D object on the viewer should be selected for a drop action.
        /// </summary>
        event EventHandler SelectedForDropIsActivated;

        /// <summary>
        /// Occurs when a 3D object on the viewer should be selected for zooming action.
        /// </summary>
        event EventHandler SelectedForZoomIsActivated;

        /// <summary>
        /// Occurs when the zoom extents mode is activated.
        /// </summary>
        event EventHandler ZoomExtentsIsActivated;

        #region interface methods ========================================

        /// <summary>
        /// Activates zoom mode of all objects in group content3D.
        /// </summary>
        void ActivateZoomExtents();

        /// <summary>
        /// Adds a component3D for component3D list incl. group content.
        /// </summary>
        /// <param name="component3D">The component3D.</param>
        Collection<string> AddComponent3DGroup(Component3DBase component3D);

        /// <summary>
        /// Adds a component3D for component3D list incl. type information. It is used if the type is not part of the search path.
        /// </summary>
        /// <param name="component3D">The component3D.</param>
        /// <param name="componentType">Type of the component3D.</param>
        Collection<string> AddComponent3DGroup(Component3DBase component3D, Content3DType componentType);

        /// <summary>
        /// Adds the light.
        /// </summary>
        /// <param name="lightType">Type of the light.</param>
        void AddLight(LightType lightType);

        /// <summary>
        /// Clears the content of the 3D data from Helix3DViewport.
        /// </summary>
        void ClearContent();

        /// <summary>
        /// Fades all 3D objects.
        /// </summary>
        /// <param name="isToFade">if set to <c>true</c> [is to fade].</param>
        void FadeObjects(bool isToFade);

        /// <summary>
        /// Generates the model group.
        /// </summary>
        /// <param name="modelName">Name of the model.</param>
        /// <param name="content3DType">Type of the content3 D.</param>
        Collection<string> GenerateModel(string modelName, Content3DType content3DType);

        /// <summary>
        /// Determines whether a component exists in the searchpath of component3D.
        /// </summary>
        /// <param name="componentNo">The component no.</param>
        bool IsComponentExisting(int componentNo);

        /// <summary>
        /// Defines a 3D and 2D object for a drop content.
        /// </summary>
        /// <param name="contentName">Name of the content.</param>
        bool Load3DContentFromFile(string contentName);

        /// <summary>
        /// Defines a 3D and 2D object for a drop content. Used for changing material  of the component.
        /// </summary>
        /// <param name="contentName">Name of the content.</param>
        /// <param name="material">The material.</param>
        bool Load3DContentFromFile(string contentName, CompositeMaterial material);

        /// <summary>
        /// Moves the object.
        /// </summary>
        /// <param name="distance">The distance.</param>
        void MoveObject(double distance);

        /// <summary>
        /// Removes the drop object.
        /// </summary>
        void RemoveDropObject();

        /// <summary>
        /// Activates the zone zoom.
        /// </summary>
        /// <param name="zoomZoneName">Name of the zoom zone.</param>
        void SetActiveZoomZone(string zoomZoneName);

        /// <summary>
        /// Activates the zone zoom.
        /// </summary>
        /// <param name="zoomZoneNo">Number of the zoom zone.</param>
        void SetActiveZoomZone(int zoomZoneNo);


        /// <summary>
        /// Set search path for additional model source, e.g. component3D.
        /// </summary>
        /// <param name="component3DSearchPath">The component3D search path.</param>
        void SetSearchPathForComponent3D(string component3DSearchPath);


        /// <summary>
        /// Set search paths for additional model source, e.g. component3D.
        /// </summary>
        /// <param name="component3DSearchPaths">The component3D search paths.</param>
        void SetSearchPathsForComponent3D(Collection<string> component3DSearchPaths);

        #endregion
    }
}
