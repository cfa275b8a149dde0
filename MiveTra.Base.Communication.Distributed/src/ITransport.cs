using MiveTra.Base.Communication.Distributed.Transport;

namespace MiveTra.Base.Communication.Distributed
{
    /// <summary>
    /// Provides the properties needed to establish a distributed connection using IPC or sockets.
    /// </summary>
    public interface ITransport
    {
        /// <summary>
        /// Create the Client.
        /// </summary>
        /// <returns>Client</returns>
        IClientTransport CreateClient();

        /// <summary>
        /// Create the Server
        /// </summary>
        /// <returns>Server</returns>
        IServerTransport CreateServer();
    }
}
