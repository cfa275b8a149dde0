/*
 * Wraps a startup-framework user group, taken either from a contract object or from a raw ID and
 * security level, as a UserGroup, copying both values unchanged.
 */
using MiveTra.Base.Interfaces;

namespace MiveTra.Connectors.Framework
{
    /// <summary>
    /// User group implementation for the external environment.
    /// </summary>
    internal class ExternalUserGroup : UserGroup
    {
        /// <summary>
        /// A null argument throws here, so ExternalUserInfo checks for null before calling.
        /// </summary>
        internal ExternalUserGroup(MiveTra.Connectors.Framework.Contracts.UserGroup userGroup)
        {
            Id = userGroup.Id;
            SecurityLevel = userGroup.SecurityLevel;
        }

        internal ExternalUserGroup(int startupFrameworkGroupId, int startupFrameworkSecurityLevel)
        {
            Id = startupFrameworkGroupId;
            SecurityLevel = startupFrameworkSecurityLevel;
        }
    }
}
