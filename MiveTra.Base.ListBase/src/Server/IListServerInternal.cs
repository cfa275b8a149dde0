/*
 * Internal list operations used by the manager: running client actions, syncing one client,
 * tracking client connection and activity, and detaching. IListServerManager lets a list push
 * ActionData to chosen clients.
 */
namespace MiveTra.Base.ListBase.Server
{
  internal interface IListServerInternal : IListServer
  {
    ActionData OnExecuteFunc(ActionData data);

    void SyncClient(IClientInfo clientInfo);

    void DetachManager(IListServerManager manager);

    void ClientChanged(IClientInfo clientInfo, bool connected);

    void ActiveChanged(IClientInfo clientInfo, bool active, bool forceSync);
  }

  internal interface IListServerManager
  {
    void NotifyClient(string listName, ActionData data, IClientInfo[] clientInfo);
  }

  internal delegate void InformClientCallback(string list, byte[] data, IClientInfo[] clients);
}
