/*
 * Loads a XAML resource dictionary once per resolved URI and shares it with every later instance
 * that asks for the same URI. Setting Source replaces "{theme}" in the given URI with the theme
 * from the application arguments. The first instance to see that URI loads it and registers itself
 * in a static cache. Later instances merge the cached dictionary instead of loading it again. If
 * loading throws an IOException, the error is logged and the "default" theme is tried.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace MiveTra.Base.UI.Themes.Resources
{
    //Technique used in order to load shared resource dictionary just once in the overall application;
    public class SharedResourceDictionary : ResourceDictionary
    {
        #region members
        private static readonly Logging.ILogger _Logger = Logging.LogManager.GetLogger(typeof(SharedResourceDictionary));

        /// <summary>
        /// Keyed by the resolved URI and holds the first instance that loaded it.
        /// </summary>
        private static readonly Dictionary<Uri, ResourceDictionary> _SharedDictionaries = new Dictionary<Uri, ResourceDictionary>();

        private Uri _SourceUri;
        #endregion

        #region properties
        /// <summary>
        /// Read by the Source setter when the theme is "invertUI", so it must be assigned before
        /// Source.
        /// </summary>
        public bool IsResource { get; set; }

        /// <summary>
        /// Local member of the source uri
        /// </summary>
        public new Uri Source
        {
            get { return this._SourceUri; }

            set
            {
                string theme = BaseArguments.Arguments.Theme;
                if (String.IsNullOrEmpty(theme))
                {
                    theme = "default";
                }

                this._SourceUri = this.GetThemeUri(theme, value);

                if (!_SharedDictionaries.ContainsKey(_SourceUri))
                {
                    try
                    {
                        base.Source = _SourceUri;
                    }
                    catch (IOException ex)
                    {
                        _Logger.Error(ex.Message);
                        // If the default dictionary is already cached, it is merged and this
                        // instance is not registered.
                        _SourceUri = GetThemeUri("default", value);
                        if (_SharedDictionaries.ContainsKey(_SourceUri))
                        {
                            this.MergedDictionaries.Add(_SharedDictionaries[_SourceUri]);
                            return;
                        }
                        base.Source = _SourceUri;
                    }
                    // With "{theme}/Colors.xaml" and the theme "dark", the key is
                    // "dark/Colors.xaml".
                    _SharedDictionaries.Add(_SourceUri, this);
                }
                else
                {
                    this.MergedDictionaries.Add(_SharedDictionaries[_SourceUri]);
                }
            }
        }
        #endregion

        #region methods

        private Uri GetThemeUri(string theme, Uri value)
        {
            string str = value.ToString();

            // The comparison ignores case, so "InvertUI" is handled the same way.
            if (String.Compare(theme, "invertUI", StringComparison.OrdinalIgnoreCase) == 0)
            {
                theme = this.GetOnlyThemeResourcesFromInvertUi();
            }

            str = str.Replace("{theme}", theme);
            return new Uri(str, UriKind.Relative);
        }

        private string GetOnlyThemeResourcesFromInvertUi()
        {
            string theme = null;
            if (this.IsResource)
            {
                theme = "invertUI";
            }
            else
            {
                theme = "default";
            }
            return theme;
        }
        #endregion
    }
}
