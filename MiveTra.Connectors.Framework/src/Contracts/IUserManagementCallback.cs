/*
 * One-way notice the user management service sends to sessions registered through
 * RegisterCallback.
 */
using System.ServiceModel;

namespace MiveTra.Connectors.Framework.Contracts
{
	public interface IUserManagementCallback
	{
        [OperationContract(Name = "UserChanged", IsOneWay = true)]
		void UserChanged();
	}
}
