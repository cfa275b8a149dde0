using System;

namespace MiveTra.Base.Communication.Distributed.Castle.Core.Internal
{
    /// <summary>
    /// Holds a lock on an <see cref="IUpgradeableLock"/> object.
    /// Disposing the lock holder releases the lock.
    /// </summary>
    internal interface ILockHolder : IDisposable
    {
        /// <summary>
        /// Determines whether the lock was acquired.
        /// </summary>
        /// <remarks>The lock will until it is either acquired or disposed.</remarks>
        bool LockAcquired { get; }
    }
}
