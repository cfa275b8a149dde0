// Stands in for the machine framework's user management service (IUserManagement): the current user,
// the user list, the privilege table and the dynamic privileges a client registers.
using System;
using System.Collections.Generic;
using System.Linq;
using MiveTra.Connectors.Framework.Contracts;

namespace MiveTra.Framework.Stubs
{
    /// <summary>
    /// One session of the user management service. The callback is the client itself (a real channel hands it over).
    /// </summary>
    public sealed class StandInUserManagement : IUserManagement
    {
        private readonly Dictionary<string, bool> _Privileges = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        private readonly List<IEnumerable<DynamicNamespace>> _UpdatedDynamicPrivileges = new List<IEnumerable<DynamicNamespace>>();
        private readonly List<IEnumerable<string>> _RemovedDynamicPrivileges = new List<IEnumerable<string>>();

        public StandInUserManagement(UserInfo currentUser, params UserInfo[] otherUsers)
        {
            if (currentUser == null) throw new ArgumentNullException("currentUser");
            User = currentUser;
            Users = new List<UserInfo> { currentUser };
            Users.AddRange(otherUsers);
        }

        /// <summary>
        /// The session's callback channel.
        /// </summary>
        public IUserManagementCallback Callback { get; set; }

        public bool IsCallbackRegistered { get; private set; }
        public UserInfo User { get; set; }
        public List<UserInfo> Users { get; private set; }
        public int PrivilegeQueries { get; private set; }
        public IList<IEnumerable<DynamicNamespace>> UpdatedDynamicPrivileges { get { return _UpdatedDynamicPrivileges; } }
        public IList<IEnumerable<string>> RemovedDynamicPrivileges { get { return _RemovedDynamicPrivileges; } }

        /// <summary>
        /// Grants or denies a privilege; a privilege not set is denied.
        /// </summary>
        public void SetPrivilege(string assemblyNamespace, string privilegeId, bool allowed)
        {
            _Privileges[Key(assemblyNamespace, privilegeId)] = allowed;
        }

        /// <summary>
        /// Changes the current user and tells the registered client.
        /// </summary>
        public void RaiseUserChanged(UserInfo newUser)
        {
            User = newUser;
            if (IsCallbackRegistered && Callback != null)
                Callback.UserChanged();
        }

        public UserInfo CurrentUser()
        {
            return User;
        }

        public IEnumerable<UserInfo> AllUsers()
        {
            return Users.ToArray();
        }

        public PrivilegeResult HasPrivilege(PrivilegeRequest privilege)
        {
            PrivilegeQueries++;
            bool allowed;
            _Privileges.TryGetValue(Key(privilege.AssemblyNamespace, privilege.PrivilegeId), out allowed);
            return new PrivilegeResult { AssemblyNamespace = privilege.AssemblyNamespace, PrivilegeId = privilege.PrivilegeId, Allowed = allowed };
        }

        public IEnumerable<PrivilegeResult> HasPrivileges(IEnumerable<PrivilegeRequest> privileges)
        {
            return privileges.Select(HasPrivilege).ToArray();
        }

        public void UpdateDynamicPrivileges(IEnumerable<DynamicNamespace> dynamicNamespaces)
        {
            _UpdatedDynamicPrivileges.Add(dynamicNamespaces.ToArray());
        }

        public void RemoveDynamicPrivileges(IEnumerable<string> privilegeNamespaces)
        {
            _RemovedDynamicPrivileges.Add(privilegeNamespaces.ToArray());
        }

        public void RegisterCallback()
        {
            IsCallbackRegistered = true;
        }

        public void UnregisterCallback()
        {
            IsCallbackRegistered = false;
        }

        private static string Key(string assemblyNamespace, string privilegeId)
        {
            return assemblyNamespace + "|" + privilegeId;
        }
    }
}
