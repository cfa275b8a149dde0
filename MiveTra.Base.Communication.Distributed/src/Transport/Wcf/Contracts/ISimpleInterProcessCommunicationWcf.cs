using System.ServiceModel;

namespace MiveTra.Base.Communication.Distributed.Transport.Wcf.Contracts
{
    /// <summary>
    /// SessionMode.Required gives each client its own session; the callback contract lets the
    /// server call back into that client.
    /// </summary>
    [ServiceContract(Namespace = "http://www.vendor.example/Services/SIPC/1.0",
        SessionMode = SessionMode.Required, CallbackContract = typeof(ISimpleInterProcessCommunicationWcfCallback))]
    public interface ISimpleInterProcessCommunicationWcf
    {
        /// <summary>
        /// Called by client onto server
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>Data</returns>
        [OperationContract(Name = "CallServer")]
        byte[] CallServer(byte[] data);
    }

    /// <summary>
    /// Implemented by the client; server calls arrive over the session's callback channel.
    /// </summary>
    public interface ISimpleInterProcessCommunicationWcfCallback
    {
        /// <summary>
        /// Called by server onto client
        /// </summary>
        /// <param name="data">Data</param>
        /// <returns>Data</returns>
        [OperationContract(Name = "CallClient")]
        byte[] CallClient(byte[] data);
    }
}
