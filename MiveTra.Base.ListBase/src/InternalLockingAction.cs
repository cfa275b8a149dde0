/*
 * Names the two lock operations: acquiring a lock and releasing it.
 */
namespace MiveTra.Base.ListBase
{
  internal enum InternalLockingAction
  {
    /// <summary>
    /// TryLock
    /// </summary>
    TryLock,
    /// <summary>
    /// Unlock
    /// </summary>
    Unlock
  }
}
