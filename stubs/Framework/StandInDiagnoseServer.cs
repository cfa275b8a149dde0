// Stands in for the framework's WoodScout diagnose server (IDiagnoseServer of MiveTra.Connectors.WoodScout):
// it keeps the messages each architecture object has set and records what the adapters send.
using System.Collections.Generic;
using System.Linq;
using MiveTra.Connectors.WoodScout.Contracts;

namespace MiveTra.Framework.Stubs
{
    /// <summary>
    /// One session of the diagnose server. The callback is the adapter itself.
    /// </summary>
    public sealed class StandInDiagnoseServer : IDiagnoseServer
    {
        public IDiagnoseServerCallback Callback { get; set; }

        /// <summary>
        /// The instance name the adapter registered with; null when none is registered.
        /// </summary>
        public string RegisteredInstance { get; private set; }

        public List<DiagnoseMessage> Pulsed { get; } = new List<DiagnoseMessage>();

        /// <summary>
        /// The set messages that are still active.
        /// </summary>
        public List<DiagnoseMessage> Active { get; } = new List<DiagnoseMessage>();

        public List<string> ResetAllRequests { get; } = new List<string>();

        public void PulseMessages(IEnumerable<DiagnoseMessage> messages)
        {
            Pulsed.AddRange(messages);
        }

        public void SetMessages(IEnumerable<DiagnoseMessage> messages)
        {
            foreach (var message in messages)
            {
                Active.RemoveAll(m => m.Id == message.Id && m.ArchitectureObjectInstanceName == message.ArchitectureObjectInstanceName);
                Active.Add(message);
            }
        }

        public void ResetMessages(IEnumerable<ResetMessage> messages)
        {
            foreach (var message in messages)
                Active.RemoveAll(m => m.Id == message.Id && m.ArchitectureObjectInstanceName == message.ArchitectureObjectInstanceName);
        }

        public void ResetAll(InitResetAllRequest initResetAllRequest)
        {
            ResetAllRequests.Add(initResetAllRequest.ArchitectureObjectInstanceName);
            Active.RemoveAll(m => m.ArchitectureObjectInstanceName == initResetAllRequest.ArchitectureObjectInstanceName);
        }

        public void RegisterCallback(InitResetAllRequest initResetAllRequest)
        {
            RegisteredInstance = initResetAllRequest.ArchitectureObjectInstanceName;
        }

        public void UnregisterCallback()
        {
            RegisteredInstance = null;
        }

        /// <summary>
        /// The operator confirms all messages at the framework.
        /// </summary>
        public void RaiseConfirmAll()
        {
            if (Callback != null && RegisteredInstance != null)
                Callback.OnConfirmAll(new ConfirmAllRequest());
        }
    }
}
