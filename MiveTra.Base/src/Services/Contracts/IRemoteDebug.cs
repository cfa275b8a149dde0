using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace MiveTra.Base.Services.Contracts
{
    /// <summary>
    /// RemoteDebug contract for WcfHost
    /// </summary>
    [ServiceContract(Name="IRemoteDebug", Namespace="http://www.vendor.example/services/remotedebug")]
    [InterfaceVersion(1, 0)]
    public interface IRemoteDebug
    {
        /// <summary>
        /// Gets all registered WcfClients
        /// </summary>
        [OperationContract(Name="Clients")]
        IEnumerable<RemoteDebugInfo> Clients();

        /// <summary>
        /// Kills all sessions
        /// </summary>
        [OperationContract(Name = "KillSessions")]
        void KillSessions(IEnumerable<string> sessionIds);

        /// <summary>
        /// Clears all settings on clients
        /// Registers all sessions on clients
        /// </summary>
        [OperationContract(Name = "ClearAndSyncSessions")]
        void ClearAndSyncSessions(IEnumerable<string> sessionIds);

        /// <summary>
        /// Ping sessions
        /// </summary>
        [OperationContract(Name = "PingClients")]
        IEnumerable<bool> PingClients(IEnumerable<string> sessionIds);

        /// <summary>
        /// Gets all commands from given session
        /// </summary>
        [OperationContract(Name="Commands")]
        IEnumerable<string> Commands(string sessionId);

        /// <summary>
        /// Runs command
        /// </summary>
        [OperationContract(Name="RunCommand")]
        string RunCommand(string sessionId, string command);

        /// <summary>
        /// Gets statistics of sessions
        /// </summary>
        [OperationContract(Name = "Statistics")]
        IEnumerable<StatisticsInfo> Statistics(IEnumerable<string> sessionIds);

        /// <summary>
        /// Clears statistics on given sessions
        /// </summary>
        [OperationContract(Name = "ClearStatistics")]
        void ClearStatistics(IEnumerable<string> sessionIds);

        /// <summary>
        /// Gets host's local time in UTC
        /// </summary>
        [OperationContract(Name="ServerTimeUtc")]
        DateTime ServerTimeUtc();
    }
}
