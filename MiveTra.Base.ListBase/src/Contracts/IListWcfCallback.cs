using System.ServiceModel;

namespace MiveTra.Base.ListBase.Contracts
{
  /// <summary>
  /// Contract of the callback channel.
  /// </summary>
  public interface IListWcfCallback
  {
    #region Callbacks

    /// <summary>
    /// Calls client and notifies about a change of the server list.
    /// </summary>
    [OperationContract]
    void InformClient(string listName, byte[] data);

    #endregion
  }
}
