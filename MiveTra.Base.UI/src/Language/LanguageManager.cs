using System;
using System.Globalization;
using System.Resources;
using System.Threading;

using MiveTra.Base.Interfaces;

namespace MiveTra.Base.UI.Language
{
    /// <summary>
    /// Looks up texts in resource managers for the current culture. Its culture is the UI culture
    /// of the thread; SetCulture changes it and raises CultureChanged.
    /// </summary>
    public class LanguageManager : ILanguageManager
    {
        /// <summary>
        /// Registers the new manager as UIAdjustments.CurrentThreadLanguageManager.
        /// </summary>
        public LanguageManager()
        {
            UIAdjustments.CurrentThreadLanguageManager = this;
        }

        public event EventHandler CultureChanged;

        public virtual CultureInfo CurrentCulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
        }

        /// <summary>
        /// The text shown for a key that no resource holds: the key in brackets, e.g. "[Title]".
        /// </summary>
        public static string NotFoundKey(string key)
        {
            return "[" + key + "]";
        }

        /// <summary>
        /// Sets the thread's culture and UI culture and raises CultureChanged.
        /// </summary>
        public virtual void SetCulture(CultureInfo culture)
        {
            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            OnCultureChanged();
        }

        protected void OnCultureChanged()
        {
            var handler = CultureChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The text of the key in the given resource manager, or, without one, in the texts of this
        /// library; null when none holds it. A null culture means CurrentCulture.
        /// </summary>
        public virtual string GetString(ResourceManager resource, string key, CultureInfo culture)
        {
            return GetValue(resource, key, culture) as string;
        }

        /// <summary>
        /// As GetString, for any resource object.
        /// </summary>
        public virtual object GetValue(ResourceManager resource, string key, CultureInfo culture)
        {
            if (key == null)
            {
                return null;
            }
            return (resource ?? Properties.Resources.ResourceManager).GetObject(key, culture ?? CurrentCulture);
        }
    }

    /// <summary>
    /// A language manager whose culture can be set for this application alone: a local culture,
    /// when set, overrides the thread's UI culture, and SetCulture changes only that local culture
    /// (the thread's cultures stay as they are) before it raises CultureChanged.
    /// </summary>
    public class LanguageManagerWithLocalOverride : LanguageManager
    {
        private CultureInfo _LocalCulture;

        /// <param name="localCulture">the local culture; null follows the thread's UI culture</param>
        public LanguageManagerWithLocalOverride(CultureInfo localCulture)
        {
            _LocalCulture = localCulture;
        }

        public override CultureInfo CurrentCulture
        {
            get { return _LocalCulture ?? base.CurrentCulture; }
        }

        public override void SetCulture(CultureInfo culture)
        {
            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }
            _LocalCulture = culture;
            OnCultureChanged();
        }
    }
}
