using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceModel;
using MiveTra.Base.Interfaces;
using MiveTra.Base.Logging;
using MiveTra.Base.Services;
using MiveTra.Connectors.Framework.Contracts;

namespace MiveTra.Connectors.Framework
{
    /// <summary>
    /// The view manager is used to inform the framework of changes about the views.
    /// </summary>
    /// <remarks>
    /// The api of the view manager is thread safe. <see cref="CurrentView"/> hit some internal actions via <see cref="ISynchronizeInvoke.BeginInvoke"/>! Make sure that the calling thread runs an actively pumping message loop.
    /// </remarks>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix",
        Justification = "Diese Klasse soll nicht mit 'Collection' enden!!! ")]
    public sealed class ViewManager : ICollection<ExternalView>, IViewManagerCallback, IDisposable
    {
        private static readonly ILogger _Logger = LogManager.GetLogger(typeof(ViewManager));

        private readonly object _ViewsSemaphore = new object();
        private readonly List<ExternalView> _ActiveViews;

        private IClientProxy<IViewManager> _ClientProxy;
        private readonly string _ParentId;
        private readonly IErrorHandler _ErrorHandler;
        private ExternalView _CurrentExternalView;
        /// <summary>
        /// Read once and sent with every registration, startup request and ViewItem, alongside
        /// _ParentId.
        /// </summary>
        private readonly uint _ProcessId = (uint) Process.GetCurrentProcess().Id;
        private readonly ISynchronizeInvoke _Dispatcher;
        /// <summary>
        /// The startup view is requested only on the first Connected; later reconnects re-announce
        /// _CurrentExternalView instead.
        /// </summary>
        private bool _FirstConnect = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewManager" /> class to register itself in the framework.
        /// </summary>
        /// <param name="errorHandler">The central error handler to log exceptions and fatal errors</param>
        /// <param name="dispatcher">Please provide a dispatcher which is updated in a regularly interval. E.g. window</param>
        /// <param name="parentId">The name of the parent</param>
        /// <param name="externalViews">The list with external views with all defined ids of external views</param>
        /// <param name="startView">When no startup view from wcf is provided this view will be used as <see cref="CurrentView"/></param>
        /// <exception cref="ArgumentNullException">If errorHandler is a null reference</exception>
        /// <exception cref="ArgumentNullException">If the parentId is a null reference or empty</exception>
        /// <exception cref="ArgumentNullException">If dispatcher is a null reference or empty</exception>
        /// <exception cref="ArgumentNullException">If externalViews is a null reference</exception>
        /// <exception cref="ArgumentNullException">If startView is a null reference</exception>
        /// <exception cref="InvalidOperationException">If externalViews contains duplicates of external ids</exception>
        /// <exception cref="ProxyCreationException">If the proxy couldn't be created</exception>
        public ViewManager(IErrorHandler errorHandler, ISynchronizeInvoke dispatcher, string parentId,
            IEnumerable<ExternalView> externalViews,
            ExternalView startView)
            : this(errorHandler, dispatcher, parentId, externalViews, startView, null)
        {
        }

        /// <summary>
        /// A null clientProxy makes this create its own ClientProxy; the public constructor always
        /// passes null.
        /// </summary>
        internal ViewManager(IErrorHandler errorHandler, ISynchronizeInvoke dispatcher, string parentId,
            IEnumerable<ExternalView> externalViews, ExternalView startView, IClientProxy<IViewManager> clientProxy)
        {
            if (errorHandler == null)
                throw new ArgumentNullException("errorHandler");
            _ErrorHandler = errorHandler;
            if (string.IsNullOrEmpty(parentId))
                throw new ArgumentNullException("parentId");
            _ParentId = parentId;
            if (dispatcher == null)
                throw new ArgumentNullException("dispatcher");
            _Dispatcher = dispatcher;
            if (externalViews == null)
                throw new ArgumentNullException("externalViews");
            // Ids are grouped with default string equality, which is ordinal and case-sensitive.
            // For ids "A", "B", "A" this throws "Duplicate ids for A"; only the first duplicate id
            // is named.
            IEnumerable<string> duplicates =
                externalViews.GroupBy(i => i.Id).Where(g => g.Count() > 1).Select(g => g.Key);
            if (duplicates.Any())
                throw new InvalidOperationException("Duplicate ids for " + duplicates.First());
            // The caller's sequence is copied, so later changes to it do not reach this list. The
            // copy is changed only under _ViewsSemaphore.
            _ActiveViews = externalViews.ToList();
            if (startView == null)
                throw new ArgumentNullException("startView");
            // startView is not checked against externalViews here. If it is missing and the
            // framework gives no startup view, SetCurrentSubView throws on connect.
            _CurrentExternalView = startView;
            if (_Logger.IsDebugEnabled)
                _Logger.DebugFormat("Start view manager for parentId = {0}", _ParentId);

            // The handlers are attached before Init so that a Connected raised from within Init
            // still reaches ClientProxyConnected.
            _ClientProxy = clientProxy ?? new ClientProxy<IViewManager>(_Logger, this);
            _ClientProxy.Connected += ClientProxyConnected;
            _ClientProxy.ClosingConnection += ClientProxyClosingConnection;
            _ClientProxy.Init();
        }

        /// <summary>
        /// Gets or sets the current view which should be view by the framework. The framework should route the user here.
        /// </summary>
        /// <value>The ccurent view. <c>null</c> isn't valid!</value>
        /// <exception cref="ArgumentNullException">If value is a null reference</exception>
        public ExternalView CurrentView
        {
            get { return _CurrentExternalView; }
            set { SetCurrentSubView(value); }
        }

        /// <summary>
        /// Gets the wcf instance of the internal connection (<see cref="IViewManager"/>).
        /// </summary>
        public IViewManager ServerInstance
        {
            get
            {
                // Returns null instead of throwing when the proxy cannot be used.
                return _ClientProxy.TryCall(p => p, () => null, 1);
            }
        }

        /// <summary>
        /// Sets the current view by a view tag.
        /// </summary>
        /// <param name="tag">The tag</param>
        /// <exception cref="ArgumentNullException">If tag is a null reference</exception>
        public void SetCurrentViewByTag(object tag)
        {
            if (tag == null) throw new ArgumentNullException("tag");
            ExternalView view;
            lock (_ViewsSemaphore)
                view = _ActiveViews.FirstOrDefault(v => v.Tag != null && ReferenceEquals(tag, v.Tag));
            if (view != null)
            {
                SetCurrentSubView(view);
            }
            else
            {
                _Logger.WarnFormat("None views are associated with {0}", tag);
            }
        }

        /// <summary>
        /// Resends all external views to the framework.
        /// </summary>
        public void SendAllExternalViews()
        {
            IEnumerable<ViewItem> wcfItems;
            ViewItem wcfCurrentItem;
            lock (_ViewsSemaphore)
            {
                // Every view except the current one is reported Running and the current one
                // Active. ToWcf still turns either into NotRunning when the view is not running.
                IEnumerable<ViewItem> inactiveViews =
                    _ActiveViews.Where(v => v != _CurrentExternalView).Select(i => ToWcf(i, ViewState.Running));
                wcfCurrentItem = ToWcf(_CurrentExternalView, ViewState.Active);
                // This is materialized under the lock so the send below works on a fixed snapshot.
                wcfItems = inactiveViews.Union(new[] {wcfCurrentItem}).ToArray();
            }
            // The service call runs outside the lock, so _ViewsSemaphore is not held during the
            // call.
            SendChangesInternal(wcfItems);
        }

        private void ClientProxyConnected(object sender, ClientProxyEventArgs<IViewManager> e)
        {
            // The callback is registered before the parent check, so it stays registered even when
            // the check fails.
            e.Proxy.RegisterCallback(new RegisterRequest {ParentId = _ParentId, ProcessId = _ProcessId});
            if (!e.Proxy.ExistsParent(_ParentId))
            {
                // An unknown parent ends the application, and the return skips the startup view
                // and the state report.
                _ErrorHandler.FatalApplicationExit(_ParentId + " is not a known module for the framework");
                return;
            }
            ViewItem startupView = null;
            if (_FirstConnect)
            {
                startupView = e.Proxy.GetStartupView(new GetStartupViewRequest {ParentId = _ParentId, ProcessId = _ProcessId});
                if (startupView != null)
                {
                    if (_Logger.IsDebugEnabled)
                        _Logger.DebugFormat("StartupView is {0}", startupView.Id);
                }
                else
                {
                    _Logger.Info("StartupView is null!");
                }
            }
            // This is cleared even when GetStartupView returned null, so reconnects never ask
            // again.
            _FirstConnect = false;
            IEnumerable<ViewItem> viewItems;
            lock (_ViewsSemaphore)
                viewItems = _ActiveViews.Select(i => ToWcf(i, ViewState.Running)).ToArray();
            // All views are sent as Running first. The active view is set afterwards, so the
            // framework has the list before the activation.
            e.Proxy.SetSubViewStates(viewItems);
            // A startup view from the framework goes through ActivateView, where
            // CurrentViewChanged may cancel it. Otherwise the locally kept view is re-announced
            // without raising the event.
            if (startupView != null)
            {
                ((IViewManagerCallback) this).ActivateView(startupView);
            }
            else
            {
                SetCurrentSubView(_CurrentExternalView);
            }
        }

        private void ClientProxyClosingConnection(object sender, ClientProxyEventArgs<IViewManager> e)
        {
            if (!e.IsFaulted)
            {
                // Clear reports every view as NotRunning before the callback is unregistered. On a
                // faulted channel neither call is made.
                Clear();
                e.Proxy.UnregisterCallback();
            }
        }

        private void SetCurrentSubView(ExternalView externalView)
        {
            if (externalView == null) throw new ArgumentNullException("externalView");
            // Only views held in this collection can become current. Others are logged and
            // rejected.
            if (!Contains(externalView))
            {
                _Logger.ErrorFormat("{0} is a unknown view id", externalView.Id);
                throw new InvalidOperationException(externalView.Id + " is a unknown view id");
            }
            // The local current view changes before the service call. If that call fails, the
            // change stays and only a warning is logged.
            _CurrentExternalView = externalView;
            _Logger.InfoFormat("Activate this view: {0}", externalView.Id);
            bool called = _ClientProxy.TryCall(
                p =>
                    {
                        p.SetCurrentSubView(ToWcf(externalView, ViewState.Active));
                        return true;
                    },
                () => false,
                1);
            if (!called)
                _Logger.WarnFormat("Couldn't activate view: {0}", externalView.Id);
        }

        private ViewItem ToWcf(ExternalView externalView, ViewState state)
        {
            if (externalView == null) throw new ArgumentNullException("externalView");
            var result = new ViewItem
                {
                    Id = externalView.Id,
                    ParentId = _ParentId,
                    ProcessId = _ProcessId,
                    State = state
                };
            // NotRunning overrides the requested state. A current view with IsNotRunning is sent
            // as NotRunning, not Active.
            if (externalView.IsNotRunning) result.State = ViewState.NotRunning;
            result.IsDeactivated = externalView.IsDeactivated;
            return result;
        }

        private ExternalView FindExistingView(ViewItem viewItem)
        {
            ExternalView existingView;
            lock (_ViewsSemaphore)
                existingView = _ActiveViews.FirstOrDefault(v => string.CompareOrdinal(v.Id, viewItem.Id) == 0);
            return existingView;
        }

        private void SendChangesInternal(IEnumerable<ViewItem> viewItems)
        {
            var called = _ClientProxy.TryCall(p =>
                {
                    p.SetSubViewStates(viewItems);
                    return true;
                },
                                              () => false,
                                              1);
            if (!called)
                _Logger.Warn("Couldn't send changes to the framework");
        }

        #region Implementation of IViewManagerCallback and ICommunicationObject

        /// <summary>
        /// Occurs if CurrentView has been changed.
        /// </summary>
        /// <remarks>
        /// Don't access wpf gui specific stuff here! Use <see cref="ISynchronizeInvoke.BeginInvoke"/> or <see cref="ISynchronizeInvoke.Invoke"/> to update the GUI!
        /// </remarks>
        public event EventHandler<CurrentViewChangedEventArgs> CurrentViewChanged;

        /// <summary>
        /// The delegate is copied first, so an unsubscribe between the null check and the call
        /// cannot leave a null invocation.
        /// </summary>
        private void OnCurrentViewChanged(CurrentViewChangedEventArgs args)
        {
            if (_Logger.IsDebugEnabled)
                _Logger.DebugFormat("OnCurrentViewChanged with id {0}", args.View.Id);
            var handlers = CurrentViewChanged;
            if (handlers != null) handlers(this, args);
        }

        #endregion

        void IViewManagerCallback.ViewListChanged()
        {
        }

        void IViewManagerCallback.ActivateView(ViewItem viewItem)
        {
            if (viewItem == null) throw new ArgumentNullException("viewItem");

            ExternalView view = FindExistingView(viewItem);
            if (view != null)
            {
                // Re-activating the current view only re-sends it as Active, on the calling
                // thread. CurrentViewChanged is not raised, so it cannot be canceled.
                if (string.CompareOrdinal(_CurrentExternalView.Id, viewItem.Id) == 0)
                {
                    SetCurrentSubView(view);
                    return;
                }
                // A real switch raises CurrentViewChanged on the dispatcher thread. BeginInvoke
                // does not wait, so this callback returns before the handlers run.
                if (_Dispatcher.InvokeRequired)
                {
                    _Dispatcher.BeginInvoke(new Action<ExternalView>(InternalActivateView), new object[] {view});
                }
                else
                {
                    InternalActivateView(view);
                }
            }
            else
            {
                _Logger.WarnFormat("Couldn't navigate to unknown external view with the id {0}", viewItem.Id);
            }
        }

        private void InternalActivateView(ExternalView view)
        {
            if (_Logger.IsDebugEnabled)
                _Logger.DebugFormat("Activate this external view {0}", view.Id);

            var args = new CurrentViewChangedEventArgs {View = view};
            OnCurrentViewChanged(args);
            // A handler sets Canceled to refuse the switch. The current view then stays unchanged,
            // and the framework is not told.
            if (!args.Canceled)
            {
                SetCurrentSubView(view);
            }
            else
            {
                if (_Logger.IsInfoEnabled)
                    _Logger.InfoFormat("Navigate to {0} was internally canceled", view.Id);
            }
        }

        #region ICollection<ExternalView> Members

        /// <summary>
        /// Gets an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        IEnumerator<ExternalView> IEnumerable<ExternalView>.GetEnumerator()
        {
            return _ActiveViews.GetEnumerator();
        }

        /// <summary>
        /// Gets an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _ActiveViews.GetEnumerator();
        }

        /// <summary>
        /// Adds an item to the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1"></see>.</param>
        /// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only.</exception>
        public void Add(ExternalView item)
        {
            ViewItem result = null;
            lock (_ViewsSemaphore)
            {
                // Views match by ordinal id. For a known id only the Tag is taken over, the passed
                // instance is not stored, and nothing is sent.
                ExternalView existingItem = _ActiveViews.FirstOrDefault(v => string.CompareOrdinal(item.Id, v.Id) == 0);
                if (existingItem == null)
                {
                    _ActiveViews.Add(item);
                    // A newly added view is reported Running, or NotRunning if it is flagged so.
                    result = ToWcf(item, ViewState.Running);
                }
                else
                {
                    existingItem.Tag = item.Tag;
                }
            }
            if (result != null)
                SendChangesInternal(new[] {result});
        }

        /// <summary>
        /// Removes all items from the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
        /// </summary>
        /// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only. </exception>
        public void Clear()
        {
            ViewItem[] result = null;
            lock (_ViewsSemaphore)
            {
                // An empty collection sends nothing.
                if (_ActiveViews.Any())
                {
                    // The snapshot is taken before clearing, so every removed view can be reported
                    // as NotRunning.
                    result = _ActiveViews.Select(i => ToWcf(i, ViewState.NotRunning)).ToArray();
                    _ActiveViews.Clear();
                }
            }
            if (result != null)
                SendChangesInternal(result);
        }

        /// <summary>
        /// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"></see> contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"></see>.</param>
        /// <returns>
        /// True if item is found in the <see cref="T:System.Collections.Generic.ICollection`1"></see>; otherwise, false.
        /// </returns>
        public bool Contains(ExternalView item)
        {
            lock (_ViewsSemaphore)
                return _ActiveViews.Contains(item);
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">Index of the array.</param>
        void ICollection<ExternalView>.CopyTo(ExternalView[] array, int arrayIndex)
        {
            lock (_ViewsSemaphore)
                _ActiveViews.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1"></see>.</param>
        /// <returns>
        /// true if item was successfully removed from the <see cref="T:System.Collections.Generic.ICollection`1"></see>; otherwise, false. This method also returns false if item is not found in the original <see cref="T:System.Collections.Generic.ICollection`1"></see>.
        /// </returns>
        /// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only. </exception>
        public bool Remove(ExternalView item)
        {
            bool removed = false;
            ViewItem result = null;
            lock (_ViewsSemaphore)
            {
                ExternalView findedItem = _ActiveViews.FirstOrDefault(v => string.CompareOrdinal(item.Id, v.Id) == 0);
                if (findedItem != null)
                {
                    removed = _ActiveViews.Remove(item);
                    result = ToWcf(item, ViewState.NotRunning);
                }
            }
            if (result != null)
                SendChangesInternal(new[] {result});
            return removed;
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
        /// </summary>
        /// <returns>
        /// The number of elements that are contained in the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
        /// </returns>
        public int Count
        {
            get
            {
                lock (_ViewsSemaphore)
                    return _ActiveViews.Count;
            }
        }


        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only.
        /// </summary>
        /// <returns>true if the <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only; otherwise, false.</returns>
        bool ICollection<ExternalView>.IsReadOnly
        {
            // The collection is mutable. Add, Remove and Clear each report their changes to the
            // framework.
            get { return false; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The proxy is set to null afterwards, so a second Dispose does nothing.
            if (disposing && _ClientProxy != null)
            {
                _ClientProxy.Dispose();
                _ClientProxy.ClosingConnection -= ClientProxyClosingConnection;
                _ClientProxy.Connected -= ClientProxyConnected;
                _ClientProxy = null;
            }
        }

        #endregion
    }
}
