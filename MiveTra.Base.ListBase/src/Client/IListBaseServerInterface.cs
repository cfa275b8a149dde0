/*
 * Client-to-server contract: register once, then run actions against a named list and get result
 * data back.
 */
namespace MiveTra.Base.ListBase.Client
{
  /// <summary>
  /// Interface that realizes the client to server communication
  /// </summary>
  public interface IListBaseServerInterface
  {
    void Register(RegisterActionData data);
    ActionData Execute(string listName, ActionData data);
  }
}
