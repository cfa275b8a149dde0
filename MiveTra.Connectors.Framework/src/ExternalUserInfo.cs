using MiveTra.Base.Interfaces;

namespace MiveTra.Connectors.Framework
{
    /// <summary>
    /// User info class for the external environment.
    /// </summary>
    internal class ExternalUserInfo : UserInfo
    {
        internal ExternalUserInfo(MiveTra.Connectors.Framework.Contracts.UserInfo userInfo)
        {
            Name = userInfo.Name;
            // A null group from the contract leaves UserGroup unset instead of creating an empty
            // group.
            if (userInfo.UserGroup != null) UserGroup = new ExternalUserGroup(userInfo.UserGroup);
            // Only this constructor marks the data as coming from the framework; the value-based
            // constructor leaves it false.
            DataFromFramework = true;
        }

        internal ExternalUserInfo(string startupFrameworkUser, int startupFrameworkGroupId, int startupFrameworkSecurityLevel)
        {
            Name = startupFrameworkUser;
            // A group is always created here, even for zero or default values.
            UserGroup = new ExternalUserGroup(startupFrameworkGroupId, startupFrameworkSecurityLevel);
        }

        /// <summary>
        /// <c>true</c> when the data from the startup framework, <c>false</c> when not.
        /// </summary>
        internal bool DataFromFramework { get; private set; }
    }
}
