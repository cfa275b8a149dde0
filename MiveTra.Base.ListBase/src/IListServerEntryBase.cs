/*
 * Server entry contract: a read-only id plus a settable lock holder.
 */
namespace MiveTra.Base.ListBase
{
  public interface IListServerEntryBase
  {
    long Id { get; }
    IClientInfo LockedBy { get; set; }
  }
}
