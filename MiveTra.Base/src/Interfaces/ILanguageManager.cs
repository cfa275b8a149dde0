using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Resources;

namespace MiveTra.Base.Interfaces
{
    /// <summary>
    /// Abstraction of language management.
    /// Implements only the "read only" part.
    /// </summary>
    public interface ILanguageManager
    {
        /// <summary>
        /// Gets the currently selected culture.
        /// </summary>
        CultureInfo CurrentCulture { get;  }

        /// <summary>
        /// Gets localized (resource) value by key.
        /// </summary>
        /// <param name="resource">Type of the resource file.</param>
        /// <param name="key">A string key pointing to the value.</param>
        /// <param name="culture">Desired localization language.</param>
        /// <returns>Value of the object associated with provided key.</returns>
        string GetString(ResourceManager resource, string key, CultureInfo culture);

        /// <summary>
        /// Gets object value by key.
        /// </summary>
        /// <param name="resource">Type of the resource file.</param>
        /// <param name="key">Key.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Value associated with the key.</returns>
        object GetValue(ResourceManager resource, string key, CultureInfo culture);

        /// <summary>
        /// This event is called when the culture of the device has been changed.
        /// </summary>
		event EventHandler CultureChanged;
	}
}
