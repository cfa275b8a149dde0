using System;
using System.Collections;
using System.Collections.Generic;

namespace MiveTra.Base.Interfaces
{
	/// <summary>
	/// Provides a way to get and change users.
	/// </summary>
	public interface IUserManager
	{
		/// <summary>
		/// Returns the currently logged on user.
		/// </summary>
		UserInfo CurrentUser { get; }

		/// <summary>
		/// Return all current (known) users.
		/// </summary>
	    IEnumerable<UserInfo> AllUsers { get; }

		/// <summary>
		/// Determines whether the user has the specified privilege.
		/// </summary>
		/// <param name="assemblyNamespace">The privilege namespace as found in the assembly, in which the privilege is looked for.</param>
		/// <param name="privilegeId">The privilege ID.</param>
		/// <returns>
		///		<c>true</c> if the user has the privilege; otherwise, <c>false</c>.
		/// </returns>
		bool HasPrivilege(string assemblyNamespace, string privilegeId);

		/// <summary>
		/// This event is called when then current user is changing.
		/// </summary>
		event EventHandler UserChanged;
	}
}
