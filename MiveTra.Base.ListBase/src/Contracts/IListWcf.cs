/*
 * Session-based WCF contract the client uses to register its callback channel and to run list
 * functions, with requests and replies carried as serialized bytes.
 */
using System.ServiceModel;

namespace MiveTra.Base.ListBase.Contracts
{
  /// <summary>
  /// List Contract for communication between client and server.
  /// </summary>
  [ServiceContract(Namespace = "http://www.listservice.example/Services/List",
    SessionMode = SessionMode.Required, CallbackContract = typeof(IListWcfCallback))]
  public interface IListWcf
  {
    /// <summary>
    /// Registers a client to the host
    /// </summary>
    [OperationContract(Name = "RegisterCallback")]
    void RegisterCallback(RegisterCallbackRequest request);

    /// <summary>
    /// Takes and returns serialized bytes; the service returns null when there is no result.
    /// </summary>
    [OperationContract(Name = "ExecuteFunc")]
    byte[] ExecuteFunc(string listName, byte[] data);
  }
}
