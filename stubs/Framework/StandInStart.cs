// Stands in for the starter process's service (IStart): it records the process notices the applications send;
// shutdown, terminate and log-off requests are accepted but not carried out.
using System.Collections.Generic;
using MiveTra.Connectors.Framework.Contracts;

namespace MiveTra.Framework.Stubs
{
    /// <summary>
    /// Records each process notice with the process id it came from.
    /// </summary>
    public sealed class StandInStart : IStart
    {
        public List<int> Started { get; } = new List<int>();
        public List<int> Canceled { get; } = new List<int>();
        public List<int> Terminated { get; } = new List<int>();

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
        }

        public void Terminate(TerminateRequest terminateRequest)
        {
        }

        public void LogOff(LogOffRequest logOffRequest)
        {
        }
    }
}
