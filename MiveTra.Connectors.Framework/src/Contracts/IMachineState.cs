using System.Collections.Generic;
using System.ServiceModel;
using MiveTra.Base.Services;

namespace MiveTra.Connectors.Framework.Contracts
{
	/// <summary>
	/// Sessions are required because the duplex callback is bound to the client's session channel.
	/// </summary>
	[ServiceContract(Namespace = "http://www.mivetra.com/services/framework/machineState", Name = "IMachineState",
		SessionMode = SessionMode.Required, CallbackContract = typeof(IMachineStateCallback))]
    [InterfaceVersion(1, 0)]
	public interface IMachineState
	{
		/// <summary>
		/// This method returns the state of the machine.
		/// </summary>
		/// <returns>The state of the machine.</returns>
		[OperationContract(Name="MachineState")]
		MachineStateResult MachineState();

		/// <summary>
		/// This method returns a collection of states of the soft keys (lamps).
		/// </summary>
		/// <returns>A collection of states of the soft keys (lamps).</returns>
		[OperationContract(Name = "LampStates")]
		IEnumerable<SoftKeyStatesResult> LampStates();

		/// <summary>
		/// This method returns the bytes of requested icon.
		/// </summary>
		/// <param name="iconName">Name of the icon.</param>
		/// <returns>Bytes of the requested icon.</returns>
		[OperationContract(Name = "LoadContent")]
		IEnumerable<byte> LoadContent(string iconName);

		/// <summary>
		/// This method registers calbacks at the Machine state manager.
		/// </summary>
		[OperationContract(Name = "RegisterCallback")]
		void RegisterCallback();

		/// <summary>
		/// This method unregisters calbacks from the Machine state manager.
		/// </summary>
		[OperationContract(Name = "UnregisterCallback")]
		void UnregisterCallback();
	}
}
