// Stands in for the starter process's service (IStart): it records the notices the applications send.
using System.Collections.Generic;
using MiveTra.Connectors.Framework.Contracts;

namespace MiveTra.Framework.Stubs
{
    /// <summary>
    /// Records every notice with the process id it came from.
    /// </summary>
    public sealed class StandInStart : IStart
    {
        public List<int> Started { get; } = new List<int>();
        public List<int> Canceled { get; } = new List<int>();
        public List<int> Terminated { get; } = new List<int>();
        public List<object> Requests { get; } = new List<object>();

        public void ProcessStarted(ProcessRequest processRequest)
        {
            Started.Add(processRequest.ProcessId);
        }

        public void ProcessCanceled(ProcessRequest processRequest)
        {
            Canceled.Add(processRequest.ProcessId);
        }

        public void ProcessTerminated(ProcessRequest processRequest)
        {
            Terminated.Add(processRequest.ProcessId);
        }

        public void Shutdown(ShutdownRequest shutdownRequest)
        {
            Requests.Add(shutdownRequest);
        }

        public void Terminate(TerminateRequest terminateRequest)
        {
            Requests.Add(terminateRequest);
        }

        public void LogOff(LogOffRequest logOffRequest)
        {
            Requests.Add(logOffRequest);
        }
    }
}
