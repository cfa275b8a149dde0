using System;
using MiveTra.Base.Interfaces;

namespace MiveTra.Base {
    /// <summary>
    /// Session based/sequential GUID generator thats that fit for partitioned and orderd storage like SQL Server or SQLite
    /// </summary>
    public class SessionSequentialGuidGenerator : IGuidGenerator {
        /// <summary>
        /// Creates a new session based/sequential GUID
        /// </summary>
        /// <returns>GUID</returns>
        public Guid NewGuid() {
            Guid guid;
            // UuidCreateSequential returns nonzero also for the local-only status. Any nonzero
            // result falls back to a random GUID, so ordering is not guaranteed then.
            if (NativeMethods.UuidCreateSequential(out guid) != 0) {
                guid = Guid.NewGuid();
            }
            return guid;
        }

    }
}
