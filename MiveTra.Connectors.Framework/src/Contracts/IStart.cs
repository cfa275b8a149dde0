using System.ServiceModel;
using MiveTra.Base.Services;

namespace MiveTra.Connectors.Framework.Contracts
{
	/// <summary>
	/// Sessions are not allowed and every operation is one-way, so the host gets no reply, fault or
	/// return value from these notices.
	/// </summary>
	[ServiceContract(Namespace = "http://www.mivetra.com/services/startup", Name = "IStart",
		SessionMode = SessionMode.NotAllowed)]
    [InterfaceVersion(1, 0)]
	public interface IStart
	{
		/// <summary>
		/// This method is called when the specified external process is started.
		/// </summary>
		/// <param name="processRequest">Name of the process that was started.</param>
		[OperationContract(Name = "ProcessStarted", IsOneWay = true)]
		void ProcessStarted(ProcessRequest processRequest);

		/// <summary>
		/// This method is called when the specified external process is canceled.
		/// </summary>
		/// <param name="processRequest">Name of the process that was canceled.</param>
		[OperationContract(Name = "ProcessCanceled", IsOneWay = true)]
		void ProcessCanceled(ProcessRequest processRequest);

		/// <summary>
		/// This method is called when the specified external process is terminated.
		/// </summary>
		/// <param name="processRequest">Name of the process that was terminated.</param>
		[OperationContract(Name = "ProcessTerminated", IsOneWay = true)]
		void ProcessTerminated(ProcessRequest processRequest);

		/// <summary>
		/// This method is called when the kernel is shutting down.
		/// </summary>
        /// <param name="shutdownRequest">Parameter containing the shutdown phase.</param>
		[OperationContract(Name = "Shutdown", IsOneWay = true)]
		void Shutdown(ShutdownRequest shutdownRequest);

        /// <summary>
        /// This method is called when the specified external process is running and terminate request has arrived.
        /// </summary>
        [OperationContract(Name = "Terminate", IsOneWay = true)]
        void Terminate(TerminateRequest terminateRequest);

		/// <summary>
		/// Notification that logoff is requested.
		/// </summary>
		/// <param name="logOffRequest">The logoff request.</param>
		[OperationContract(Name = "LogOff", IsOneWay = true)]
		void LogOff(LogOffRequest logOffRequest);
	}
}
