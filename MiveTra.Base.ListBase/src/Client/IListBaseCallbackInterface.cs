/*
 * Callback contract through which data for a named list reaches the client.
 */
namespace MiveTra.Base.ListBase.Client
{
  public interface IListBaseCallbackInterface
  {
    void CallClient(string listName, ActionData data);
  }
}
