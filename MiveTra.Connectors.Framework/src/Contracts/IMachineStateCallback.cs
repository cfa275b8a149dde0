/*
 * Calls the machine state service makes back to sessions registered through RegisterCallback.
 */
using System.Collections.Generic;
using System.ServiceModel;

namespace MiveTra.Connectors.Framework.Contracts
{
	public interface IMachineStateCallback
	{
        /// <summary>
        /// Neither call is one-way, so the service waits for each reply.
        /// </summary>
        [OperationContract(Name = "MachineStateChanged")]
        void MachineStateChanged(MachineStateResult state);

        [OperationContract(Name = "LampStatesChanged")]
        void LampStatesChanged(IEnumerable<SoftKeyStatesResult> allStates);
	}
}
