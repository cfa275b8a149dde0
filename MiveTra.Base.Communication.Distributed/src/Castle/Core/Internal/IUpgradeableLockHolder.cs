using System;
using System.Linq;

namespace MiveTra.Base.Communication.Distributed.Castle.Core.Internal
{
    /// <summary>
    /// Holds an upgradeable lock which may be upgraded to a write-lock at a later
    /// point upon clearance from the potential readers on the lock.
    /// </summary>
    internal interface IUpgradeableLockHolder : ILockHolder, IDisposable
    {
        /// <summary>
        /// Upgrades to a write lock; the returned holder releases it when disposed.
        /// </summary>
        ILockHolder Upgrade();
        ILockHolder Upgrade(bool waitForLock);
    }
}
