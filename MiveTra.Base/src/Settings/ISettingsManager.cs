using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Settings
{
    /// <summary>
    /// Manages the access to application specific settings inside the Framework
    /// </summary>
    public interface ISettingsManager
    {
        /// <summary>
        /// Gets the value with the requested path and key from the machine database.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="path">The path of the setting(i.g. Manufacturer/Product/Feature).</param>
        /// <param name="key">The key of the setting.</param>
        /// <param name="scope">The scope.</param>
        /// <param name="defaultValue">The default value that should be returned if nothing was specified in the container.</param>
        T GetGlobalValue<T>(string path, string key, Scope scope, T defaultValue);

        /// <summary>
        /// Gets the value with the requested path and key from the machine database.
        /// </summary>
        /// <param name="path">The path of the setting(i.g. Manufacturer/Product/Feature).</param>
        /// <param name="key">The key of the setting.</param>
        /// <param name="scope">The scope.</param>
        object GetGlobalValue(string path, string key, Scope scope);

        /// <summary>
        /// Gets an object, that provides access to writable global settings within the container.
        /// </summary>
        /// <remarks>
        /// This setter does not persist the new value. To persist the new value call the IPersistencSettings.Save() method.
        /// </remarks>
        /// <typeparam name="T">The expected data type.</typeparam>
        /// <param name="path">The application defined settings path.</param>
        /// <param name="key">The unique key, that describes the setting</param>
        /// <param name="scope">Describes the scope for the specified setting.</param>
        /// <param name="defaultValue">The default value that will be used if no explicit value for this settings is available.</param>
        IGlobalSetting<T> GetGlobalSetting<T>(string path, string key, Scope scope, T defaultValue);

        /// <summary>
        /// Retrieves a container for persisting application specific settings.
        /// </summary>
        /// <remarks>
        /// If the container for the application already exists, it is <b>not</b> reinitialized with any data!
        /// </remarks>
        /// <param name="instance">An additional value for an application to differentiate multiple instances.<paramref name="instance"/> may be null.</param>
        /// <returns>An IPersitenceSettings instance to persist and read simple data.</returns>
        IApplicationSettings CreateApplicationSettings(string instance = null);

        /// <summary>
        /// Retrieves a container for persisting application specific settings.
        /// </summary>
        /// <remarks>
        /// If this method is called multiple times with the same applicationId and instance, the request is delegated to the
        /// CreateApplicationSettings() method!
        /// </remarks>
        /// <param name="instance">An additional value for an application to differentiate multiple instances.<paramref name="instance"/> may be null.</param>
        /// <returns>An IPersitenceSettings instance to persist and read simple data.</returns>
        IApplicationSettings GetOrCreateApplicationSettings(string instance = null);

        /// <summary>
        /// Creates a settings query interface.
        /// </summary>
        IQuerySettings CreateQueryInterface();
    }   
}
