// Stands in for the machine framework's view manager service (IViewManager): the known parents, the views the
// applications register, the startup view and the navigation that activates a view.
using System;
using System.Collections.Generic;
using System.Linq;
using MiveTra.Connectors.Framework.Contracts;

namespace MiveTra.Framework.Stubs
{
    /// <summary>
    /// One session of the view manager service. The callback is the client itself.
    /// </summary>
    public sealed class StandInViewManager : IViewManager
    {
        private readonly HashSet<string> _Parents = new HashSet<string>(StringComparer.Ordinal);
        private readonly Dictionary<string, ViewItem> _Views = new Dictionary<string, ViewItem>(StringComparer.Ordinal);
        private readonly List<string> _Deactivated = new List<string>();
        private ViewItem _CurrentView;

        public StandInViewManager(params string[] parentIds)
        {
            foreach (var parentId in parentIds)
                _Parents.Add(parentId);
        }

        public IViewManagerCallback Callback { get; set; }
        public RegisterRequest Registration { get; private set; }

        /// <summary>
        /// The view the framework names at the first start; null means none.
        /// </summary>
        public string StartupViewId { get; set; }

        public IEnumerable<ViewItem> AllViews()
        {
            return _Views.Values.ToArray();
        }

        public bool ExistsParent(string parentId)
        {
            return _Parents.Contains(parentId);
        }

        public IEnumerable<ViewItem> ViewsByParent(string parentId)
        {
            return _Views.Values.Where(v => string.CompareOrdinal(v.ParentId, parentId) == 0).ToArray();
        }

        public ViewItem ViewState(string viewId)
        {
            ViewItem view;
            return _Views.TryGetValue(viewId, out view) ? view : null;
        }

        public ViewItem CurrentView()
        {
            return _CurrentView;
        }

        public ViewItem GetStartupView(GetStartupViewRequest request)
        {
            if (StartupViewId == null)
                return null;
            return new ViewItem { Id = StartupViewId, ParentId = request.ParentId, ProcessId = request.ProcessId, State = MiveTra.Connectors.Framework.Contracts.ViewState.Active };
        }

        /// <summary>
        /// The user picks a view in the framework: the registered application is asked to activate it.
        /// </summary>
        public void NavigateTo(ViewNavigateItem view)
        {
            ViewItem item;
            if (!_Views.TryGetValue(view.Id, out item))
                throw new InvalidOperationException(view.Id + " is not registered");
            if (Callback != null && Registration != null)
                Callback.ActivateView(new ViewItem { Id = item.Id, ParentId = item.ParentId, ProcessId = item.ProcessId, State = item.State, Parameters = view.Parameters, IsDeactivated = item.IsDeactivated });
        }

        public void SetCurrentSubView(ViewItem view)
        {
            if (_CurrentView != null && _Views.ContainsKey(_CurrentView.Id) && _Views[_CurrentView.Id].State == MiveTra.Connectors.Framework.Contracts.ViewState.Active)
                _Views[_CurrentView.Id].State = MiveTra.Connectors.Framework.Contracts.ViewState.Running;
            _Views[view.Id] = view;
            _CurrentView = view;
        }

        public void SetSubViewStates(IEnumerable<ViewItem> viewItems)
        {
            foreach (var item in viewItems)
            {
                _Views[item.Id] = item;
                if (item.IsDeactivated && !_Deactivated.Contains(item.Id))
                    _Deactivated.Add(item.Id);
                else if (!item.IsDeactivated)
                    _Deactivated.Remove(item.Id);
            }
        }

        public IEnumerable<string> DeactivatedViews()
        {
            return _Deactivated.ToArray();
        }

        public void RegisterCallback(RegisterRequest registerRequest)
        {
            Registration = registerRequest;
        }

        public void UnregisterCallback()
        {
            Registration = null;
        }
    }
}
