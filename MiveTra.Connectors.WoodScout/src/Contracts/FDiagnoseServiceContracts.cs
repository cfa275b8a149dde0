#region MiveTra.Connectors.WoodScout

namespace MiveTra.Connectors.WoodScout.Contracts
{
    using System.Collections.Generic;
    using System.Security.Principal;
    using System.ServiceModel;

    using MiveTra.Base.Services;

    /// <summary>
    /// Each client holds its own session, so callbacks reach only the channel that registered;
    /// OnConfirmAll is delivered through IDiagnoseServerCallback.
    /// </summary>
    [ServiceContract(Namespace = "http://www.machine-vendor.example/services/woodscout/adapter", Name = "IDiagnoseServer",
        SessionMode = SessionMode.Required, CallbackContract = typeof(IDiagnoseServerCallback))]
    [InterfaceVersion(1, 0)]
    public interface IDiagnoseServer
    {
        /// <summary>
        /// Pulses the messages.
        /// </summary>
        /// <param name="messages">The messages to pulse.</param>
        [OperationContract(Name = "PulseMessages")]
        void PulseMessages(IEnumerable<DiagnoseMessage> messages);

        /// <summary>
        /// Sets the messages.
        /// </summary>
        /// <param name="messages">The messages to set.</param>
        [OperationContract(Name = "SetMessages")]
        void SetMessages(IEnumerable<DiagnoseMessage> messages);

        /// <summary>
        /// Resets the messages.
        /// </summary>
        /// <param name="messages">The messages to reset.</param>
        [OperationContract(Name = "ResetMessages")]
        void ResetMessages(IEnumerable<ResetMessage> messages);

        /// <summary>
        /// Resets all messages.
        /// </summary>
        [OperationContract(Name = "ResetAll")]
        void ResetAll(InitResetAllRequest initResetAllRequest);

        /// <summary>
        /// Registers for callbacks.
        /// </summary>
        /// <param name="initResetAllRequest">The request.</param>
        [OperationContract(Name = "RegisterCallback")]
        void RegisterCallback(InitResetAllRequest initResetAllRequest);

        /// <summary>
        /// Unregisters for callbacks.
        /// </summary>
        [OperationContract(Name = "UnregisterCallback")]
        void UnregisterCallback();
    }

    /// <summary>
    /// Implemented on the client side; the server calls it over the session channel opened through
    /// IDiagnoseServer.
    /// </summary>
    public interface IDiagnoseServerCallback
    {
        /// <summary>
        /// Indicates that all messages have been confirmed.
        /// </summary>
        /// <param name="confirmAllRequest">The request.</param>
        [OperationContract(Name = "OnConfirmAll")]
        void OnConfirmAll(ConfirmAllRequest confirmAllRequest);
    }

    /// <summary>
    /// Values are explicit because they cross the wire; renumbering breaks clients and servers
    /// built against the old numbers.
    /// </summary>
    public enum DiagnoseCategory
    {
        Error = 0,
        Warning = 1,
        UserInstruction = 2
    }
}
#endregion
