using System;
using System.Windows;

using MiveTra.Base.Interfaces;

namespace MiveTra.Base.UI.Language
{
    /// <summary>
    /// Weak event manager for ILanguageManager.CultureChanged.
    /// </summary>
    public class LanguageManagerCultureChangedEventManager : WeakEventManager
    {
        private static LanguageManagerCultureChangedEventManager CurrentManager
        {
            get
            {
                Type managerType = typeof(LanguageManagerCultureChangedEventManager);
                var manager = (LanguageManagerCultureChangedEventManager)GetCurrentManager(managerType);
                if (manager == null)
                {
                    manager = new LanguageManagerCultureChangedEventManager();
                    SetCurrentManager(managerType, manager);
                }
                return manager;
            }
        }

        public static void AddListener(ILanguageManager source, IWeakEventListener listener)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (listener == null) throw new ArgumentNullException("listener");
            CurrentManager.ProtectedAddListener(source, listener);
        }

        protected override void StartListening(object source)
        {
            ((ILanguageManager)source).CultureChanged += OnCultureChanged;
        }

        protected override void StopListening(object source)
        {
            ((ILanguageManager)source).CultureChanged -= OnCultureChanged;
        }

        private void OnCultureChanged(object sender, EventArgs e)
        {
            DeliverEvent(sender, e);
        }
    }
}
