using System.Collections.Generic;
using System.ServiceModel;
using MiveTra.Base.Services;

namespace MiveTra.Connectors.Framework.Contracts
{
	/// <summary>
	/// Requires a session because the callback is tied to it; interface version is 1.1, so changing
	/// operations affects versioned clients.
	/// </summary>
	[ServiceContract(Namespace = "http://www.mivetra.com/services/framework/usermanagement", Name = "IUserManagement",
		SessionMode = SessionMode.Required, CallbackContract = typeof (IUserManagementCallback))]
    [InterfaceVersion(1, 1)]
	public interface IUserManagement
	{
		/// <summary>
		/// Info of the current user.
		/// </summary>
		/// <returns>Info about the current user.</returns>
		[OperationContract(Name = "CurrentUser")]
		UserInfo CurrentUser();

		/// <summary>
		/// Info about all known users.
		/// </summary>
		/// <returns>Info about users.</returns>
		[OperationContract(Name = "AllUsers")]
		IEnumerable<UserInfo> AllUsers();

		/// <summary>
		/// Tests, if current user has this privilege.
		/// </summary>
		/// <param name="privilege">The privilege.</param>
		/// <returns>The result.</returns>
		[OperationContract(Name = "HasPrivilege")]
		PrivilegeResult HasPrivilege(PrivilegeRequest privilege);

		/// <summary>
		/// Tests, if current user has these privileges.
		/// </summary>
		/// <param name="privileges">The privileges.</param>
		/// <returns>The result.</returns>
		[OperationContract(Name = "HasPrivileges")]
		IEnumerable<PrivilegeResult> HasPrivileges(IEnumerable<PrivilegeRequest> privileges);

		/// <summary>
		/// Updates the dynamic privileges.
		/// </summary>
        /// <param name="dynamicNamespaces">Dynamic privileges to be added or updated.</param>
		[OperationContract(Name = "UpdateDynamicPrivileges")]
        [ObjectGraphDataContractSerializer(MaxItemsInObjectGraph = 9999999)]
		void UpdateDynamicPrivileges(IEnumerable<DynamicNamespace> dynamicNamespaces);

		/// <summary>
		/// Removes dynamic namespaces.
		/// </summary>
        /// <param name="privilegeNamespaces">Privilege namespaces to be removed.</param>
		[OperationContract(Name = "RemoveDynamicPrivileges")]
        void RemoveDynamicPrivileges(IEnumerable<string> privilegeNamespaces);

		/// <summary>
		/// Registers calbacks at UserManagement service.
		/// </summary>
		[OperationContract(Name = "RegisterCallback")]
		void RegisterCallback();

		/// <summary>
		/// Unregisters callbacks from UserManagement service.
		/// </summary>
		[OperationContract(Name = "UnregisterCallback")]
		void UnregisterCallback();
	}
}
