using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Settings
{
    /// <summary>
    /// Provides query facilities and access to all registered Settings.
    /// </summary>
    public interface IQuerySettings
    {
        /// <summary>
        /// Gets the applications identifiers for the specified scope.
        /// </summary>
        /// <param name="userScope">The scope to be inspected.</param>
        IEnumerable<string> GetApplicationIds(Scope userScope);

        /// <summary>
        /// Gets the application instances for the specified user scope and application id.
        /// </summary>
        /// <param name="userScope">The scope to be inspected.</param>
        /// <param name="applicationId">The application to be inspected.</param>
        IEnumerable<string> GetInstances(Scope userScope, string applicationId);

        /// <summary>
        /// Gets all framework users for the specified scope or null, if there is only one user.
        /// </summary>
        /// <param name="applicationId">The application id to be inspected.</param>
        /// <param name="instance">The application instance used for the application.</param>
        IEnumerable<string> GetFrameworkUsers(string applicationId, string instance);

        /// <summary>
        /// Gets settings for given scope.
        /// </summary>
        /// <param name="scope">All user registered settings for the specified scope</param>
        /// <param name="applicationId">The id of the registering application</param>
        /// <param name="instance">The desired instance</param>
        /// <param name="frameworkUser">The desired Framework-User. Can be null for lookup only.</param>
        /// <returns>A List of settings.</returns>
        IEnumerable<ISettingObject> GetSettings(Scope scope, string applicationId,
                                                          string instance, string frameworkUser);

        /// <summary>
        /// Sets settings for given scope.
        /// </summary>
        /// <param name="scope">All user registered settings for the specified scope</param>
        /// <param name="applicationId">The id of the registering application</param>
        /// <param name="instance">The desired instance</param>
        /// <param name="frameworkUser">The desired Framework-User. Can't be null.</param>
        /// <param name="changedSettings">List if settings using the interface ISettingObject.</param>
        bool SetSettings(Scope scope, string applicationId, string instance, string frameworkUser,
                            IEnumerable<ISettingObject> changedSettings);

        /// <summary>
        /// Deletes settings for given scope and framework user.
        /// </summary>
        /// <param name="scope">All user registered settings for the specified scope</param>
        /// <param name="applicationId">The id of the registering application</param>
        /// <param name="instance">The desired instance</param>
        /// <param name="frameworkUser">The desired Framework-User. Can't be null.</param>
        /// <param name="settingsToDelete">List of settings using the interface ISettingObject. Provide null to delete all settings inside the given framework user.</param>
        /// <returns>True if all settings could be deleted, otherwise false.</returns>
        bool DeleteSettings(Scope scope, string applicationId, string instance, string frameworkUser,
                            IEnumerable<ISettingObject> settingsToDelete);
    }
}
