namespace MiveTra.Connectors.Framework.Contracts
{
    using System.Collections.Generic;
    using System.Runtime;
    using System.ServiceModel;
    using System.Collections;

    /// <summary>
    /// Interface of the client's callback contract for services information
    /// about view changes in the framework.
    /// </summary>
    public interface IViewManagerCallback
    {
        /// <summary>
        /// Gets returned when the list of views changed in the framework.
        /// </summary>
        [OperationContract(Name = "ViewListChanged", IsOneWay = true)]
        void ViewListChanged();

        /// <summary>
        /// Asks the client to activate the given view.
        /// </summary>
        /// <param name="viewItem">The view that should be activated</param>
        [OperationContract(Name = "ActivateView", IsOneWay = true)]
        void ActivateView(ViewItem viewItem);
    }

    /// <summary>
    /// Seervice contract interface of the view manager.
    /// </summary>
    [ServiceContract(Namespace = "http://www.mivetra.com/services/framework/viewmanager",
        Name = "IViewManager",
        SessionMode = SessionMode.Required,
        CallbackContract = typeof(IViewManagerCallback))]
    [MiveTra.Base.Services.InterfaceVersion(1, 0)]
    public interface IViewManager
    {
        /// <summary>
        /// Gets all views known to the manager.
        /// </summary>
        [OperationContract(Name = "AllViews")]
        IEnumerable<ViewItem> AllViews();

        /// <summary>
        /// Gets an indication if a parent view exists or not
        /// </summary>
        [OperationContract(Name = "ExistsParent")]
        bool ExistsParent(string parentId);

        /// <summary>
        /// Gets the views that belong to the given parent view.
        /// </summary>
        [OperationContract(Name = "ViewsByParent")]
        IEnumerable<ViewItem> ViewsByParent(string parentId);

        /// <summary>
        /// Gets the state of a view.
        /// </summary>
        [OperationContract(Name = "ViewState")]
        ViewItem ViewState(string viewId);

        /// <summary>
        /// Gets the current view
        /// </summary>
        /// <returns>The current view</returns>
        [OperationContract(Name = "CurrentView")]
        ViewItem CurrentView();

        /// <summary>
        /// Gets the view that should be initially set when a session is being created
        /// </summary>
        /// <param name="request">
        /// A <see cref="GetStartupViewRequest"/> containing the business view that the client is interested in
        /// </param>
        /// <returns>
        /// The saved view for the specified business view (if any)
        /// </returns>
        [OperationContract(Name = "GetStartupView")]
        ViewItem GetStartupView(GetStartupViewRequest request);

        /// <summary>
        /// Gets set when a new UrlId should be navigated to
        /// </summary>
        [OperationContract(Name = "NavigateTo")]
        void NavigateTo(ViewNavigateItem view);

        /// <summary>
        /// Sets the current sub-view
        /// </summary>
        /// <param name="view">
        /// A <see cref="ViewItem"/> containing the sub-view that should be marked
        /// as current.
        /// </param>
        [OperationContract(Name = "SetCurrentSubView")]
        [FaultContract(typeof(MiveTra.Base.Services.ServerFault))]
        void SetCurrentSubView(ViewItem view);

        /// <summary>
        /// Sets the state for one ore more sub-views
        /// </summary>
        /// <param name="viewItems">
        /// An <see cref="IEnumerable"/>that contains one or more <see cref="ViewItem"/>
        /// </param>
        [FaultContract(typeof(MiveTra.Base.Services.ServerFault))]
        [OperationContract(Name = "SetSubViewStates")]
        void SetSubViewStates(IEnumerable<ViewItem> viewItems);

        /// <summary>
        /// Returns all ids of the views which are deactivated (either in Demo- or expert-App by the customizing)
        /// </summary>
        [OperationContract(Name = "DeactivatedViews")]
        IEnumerable<string> DeactivatedViews();

        /// <summary>
        /// Registers this client's callback to supply view information.
        /// </summary>
        [OperationContract(Name = "RegisterCallback")]
        void RegisterCallback(RegisterRequest registerRequest);

        /// <summary>
        /// Unregister the view-callbacks.
        /// </summary>
        [OperationContract(Name = "UnregisterCallback")]
        void UnregisterCallback();
    }

    /// <summary>
    /// Represent the state of a view
    /// </summary>
    public enum ViewState
    {
        /// <summary>
        /// The view is not running
        /// </summary>
        NotRunning = 0,

        /// <summary>
        /// The view is running but not active
        /// </summary>
        Running,

        /// <summary>
        /// The view is active and running
        /// </summary>
        Active
    };

    /// <summary>
    /// The different states a machine can be in
    /// </summary>
    public enum MachineDeviceState
    {
        /// <summary>
        /// Not connected (there is no connection to the machine)
        /// </summary>
        NotConnected,

        /// <summary>
        /// Off (connection to the machine available but it's turned off)
        /// </summary>
        Off,
        
        /// <summary>
        /// Ok (will be displayed as a light machine light)
        /// </summary>
        Ok,

        /// <summary>
        /// There is a warning waiting for the machine (will be displayed as an orange machine light)
        /// </summary>
        Warning,

        /// <summary>
        /// There is an error waiting for the machine (will be displayed as an red machine light)
        /// </summary>
        Error,

        /// <summary>
        /// There is an alarm waiting for the machine (will be displayed as an red blinking machine light)
        /// </summary>
        Alarm
    }
}
