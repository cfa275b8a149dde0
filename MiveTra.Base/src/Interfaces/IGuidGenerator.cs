using System;

namespace MiveTra.Base.Interfaces
{
    /// <summary>
    /// Provides an abstraction for guid generating
    /// </summary>
    public interface IGuidGenerator
    {
        /// <summary>
        /// Creates a new unique Guid
        /// </summary>
        Guid NewGuid();
    }
}
