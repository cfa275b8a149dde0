using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Interfaces
{
    /// <summary>
    /// Allows users to add dynamically privilege namespaces and checking of privileges on this namespaces.
    /// </summary>
    public interface IDynamicPrivileges
    {
        /// <summary>
        /// Updates the dynamic privileges in the registry.
        /// </summary>
        /// <param name="dynamicNamespaces">The namespaces to be updated.</param>
        /// <returns>
        /// <c>true</c> when updated.
        /// </returns>
        bool UpdateDynamicPrivileges(IEnumerable<DynamicNamespace> dynamicNamespaces);

        /// <summary>
        /// Removes the privileges.
        /// </summary>
        /// <param name="privilegeNamespaces">The privilege names to be removed.</param>
        /// <returns>
        /// <c>true</c> when removed.
        /// </returns>
        bool RemoveDynamicPrivileges(IEnumerable<string> privilegeNamespaces);
    }
}
