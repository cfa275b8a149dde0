using System;
using System.Windows;

namespace MiveTra.Base.UI {
    /// <summary>
    /// Uses the WeakEventManager pattern, so a NotifyChanged source does not keep its listeners
    /// alive.
    /// </summary>
    class DataChangedEventManager : WeakEventManager {
        private static DataChangedEventManager CurrentManager
        {
            // One manager instance is registered per manager type and created on first use.
            get
            {
                Type managerType = typeof(DataChangedEventManager);
                var manager = (DataChangedEventManager)GetCurrentManager(managerType);

                if (manager == null)
                {
                    manager = new DataChangedEventManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }

        public static void AddListener(
            INotifyDataChangedInfo source,
            IWeakEventListener listener)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (listener == null) throw new ArgumentNullException("listener");

            // The base class calls StartListening only for the first listener on a source and
            // StopListening after the last is removed.
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(
            INotifyDataChangedInfo source,
            IWeakEventListener listener)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (listener == null) throw new ArgumentNullException("listener");

            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        // This method is invoked by the base class when the first listener
        // is added for a source.
        protected override void StartListening(object source)
        {
            ((INotifyDataChangedInfo)source).NotifyChanged += OnDataChanged;
        }
        
        // This method is invoked by the base class when the last listener
        // is removed for a source.
        protected override void StopListening(object source)
        {
            ((INotifyDataChangedInfo)source).NotifyChanged -=
                OnDataChanged;
        }
        
        // Event handler for the NotifyChanged event.
        private void OnDataChanged(object sender, NotifyDataChangedEventArgs args)
        {
            // Deliver the event to all listeners.
            DeliverEvent(sender, args);
        }

        
    }
}
